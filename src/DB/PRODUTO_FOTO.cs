/*
 * Maps one product photo row: a file name of up to 60 characters per product plus an availability
 * flag. A two-column index on ID_PRODUTO then ORDEM serves reading a product's photos in their
 * order.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class PRODUTO_FOTO : SQLiteObject
    {
        public PRODUTO_FOTO() { }

        [PrimaryKey]
        public Guid PRODUTOFOTO_ID { get; set; }

        [Indexed("IX_PRODUTO_FOTO_ID_PRODUTO_ORDEM", 1)]
        public Guid ID_PRODUTO { get; set; }

        [MaxLength(60)]
        public string ARQUIVO { get; set; }

        public bool ARQUIVODISPONIVEL { get; set; }

        [Indexed("IX_PRODUTO_FOTO_ID_PRODUTO_ORDEM", 2)]
        public int ORDEM { get; set; }
    }
}
