/*
 * Maps a SQLite row that links an ID_CLIENTE and an ID_PRODUTO to a date DT_ULT_CONT and three
 * decimal quantities, MEDIA, MINIMO and ATUAL. Nothing in the mapping makes that pair unique.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ESTOQCLI : SQLiteObject
    {
        [PrimaryKey]
        public Guid ESTOQCLI_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public DateTime DT_ULT_CONT { get; set; }

        public decimal MEDIA { get; set; }
        public decimal MINIMO { get; set; }
        public decimal ATUAL { get; set; }
    }
};
