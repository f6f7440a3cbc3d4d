/*
 * SQLite row keyed by TRANSP_ID, with NOME, CODIGO and TELEFONE text capped at 30, 12 and 20
 * characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class TRANSP : SQLiteObject
    {
        [PrimaryKey]
        public Guid TRANSP_ID { get; set; }

        [MaxLength(30)]
        public string NOME { get; set; }
        [MaxLength(12)]
        public string CODIGO { get; set; }
        [MaxLength(20)]
        public string TELEFONE { get; set; }
    }
}
