/*
 * SQLite row storing one value for an ID_CLIENTE and ID_CLICAMPO pair, with separate date,
 * integer, decimal and text columns, text up to 500 characters.
 */
using System;
using SQLite;
namespace commerce.DB
{
    public class CLICAMPOVAL : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLICAMPOVAL_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public Guid ID_CLICAMPO { get; set; }

        public DateTime VAL_DATA { get; set; }

        public int VAL_INTEGER { get; set; }

        public decimal VAL_DECIMAL { get; set; }

        [MaxLength(500)]
        public string VAL_TEXTO { get; set; }


    }
}
