/*
 * Maps a minimum order value for a representative, scoped by stock location, state id and city
 * name. It carries PEDMIN and PEDMININI decimals, like the VLPEDMIN pair on REPRES.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class REPRESPEDMIN : SQLiteObject
    {
        [PrimaryKey]
        public Guid REPRESPEDMIN_ID { get; set; }

        public Guid ID_REPRES { get; set; }

        public Guid ID_ESTOQUELOC { get; set; }

        public Guid ID_UF { get; set; }

        [MaxLength(100)]
        public string CIDADE { get; set; }

        public decimal PEDMIN { get; set; }

        public decimal PEDMININI { get; set; }
    }
}
