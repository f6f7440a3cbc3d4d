/*
 * Maps a SQLite row that holds a decimal QUANT for an ID_PRODUTO and an ID_ESTOQUELOC, with
 * ID_PRODUTO indexed for lookups. An unstored property turns ID_ESTOQUELOC into display text by
 * way of the database and the resource strings.
 */
using commerce.Resources;
using SQLite;
using System;
using commerce.Util;

namespace commerce.DB
{
    public class ESTOQUE : SQLiteObject
    {
        [PrimaryKey]
        [Indexed]
        public Guid ESTOQUE_ID { get; set; }

        [Indexed]
        public Guid ID_PRODUTO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }

        /// <summary>
        /// Computed on every access. An empty ID_ESTOQUELOC returns naodisponivel without calling
        /// the database. Otherwise the value that Database.GetPropertyValueFromId returns for that
        /// ESTOQUELOC id is cast to string, and a null result falls back to ND.
        /// </summary>
        [Ignore]
        public string ESTOQUELOC_DESC
        {
            get
            {
                if (this.ID_ESTOQUELOC == default(Guid))
                {
                    return AppResources.naodisponivel;
                }
                return (string)Database.GetPropertyValueFromId<ESTOQUELOC>(DbCAT.Sqlite_db(), this.ID_ESTOQUELOC, false) ?? AppResources.ND;
            }
        }
        public decimal QUANT  { get; set; }
        // The fractional quantities the catalogue's stock order adds to QUANT (A.ProdutosViewModel).
        public decimal PvrQtdFrAltDec { get; set; }
        public decimal PvrQtdFrAltInt { get; set; }
    }
};
