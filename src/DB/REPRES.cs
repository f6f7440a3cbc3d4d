/*
 * Maps a representative row with a description of up to 30 characters and three decimal amounts.
 * PRODUTO.REPRES_DESC looks rows up by REPRES_ID.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class REPRES : SQLiteObject
    {
        [PrimaryKey]
        public Guid REPRES_ID { get; set; }

        [MaxLength(30)]
        public string DESCRICAO { get; set; }

        public decimal VLPEDMIN { get; set; }

        public decimal VLPEDMININI { get; set; }

        public decimal PARCELA_MINIMA { get; set; }
    }
}
