/*
 * Maps the PRECO table, whose rows, keyed by PRECO_ID, attach VALOR and related decimal and int
 * columns to an ID_TAB and ID_PROD pair. An ID_TAB_DESC property is also exposed; it is never
 * stored and is looked up each time it is read.
 */
using SQLite;
using System;
using commerce.Terminal;

namespace commerce.DB
{
	public class PRECO : SQLiteObject
	{
        [PrimaryKey]
        public Guid PRECO_ID { get; set; }
        /// <summary>
        /// ID_TAB leads the composite index and ID_PROD follows. A lookup on both columns, or on
        /// ID_TAB alone, can use the index; a lookup on ID_PROD alone cannot use it as a leading
        /// column.
        /// </summary>
        [Indexed("IDX_PRECO_IDTAB_IDPROD", 1)]
        public Guid ID_TAB { get; set; }
        /// <summary>
        /// Not stored: each read passes ID_TAB to
        /// Util.Database.GetPropertyValueFromId&lt;TABPRECO&gt; against the terminal's database,
        /// casts the result to string and returns AppResources.ND when that result is null.
        /// </summary>
        [SQLite.Ignore]
        public string ID_TAB_DESC
        {
            get
            {
                return (string)Util.Database.GetPropertyValueFromId<TABPRECO>(TerminalParams.Instance.db(), ID_TAB, false) ?? Resources.AppResources.ND;
            }
        }
        [Indexed("IDX_PRECO_IDTAB_IDPROD", 2)]        
        public Guid ID_PROD { get; set; }    
        public decimal VALOR { get; set; }
        public decimal SUBST { get; set; }
        /// <summary>
        /// Spelt ID_IEM_GRADE here but ID_ITEM_GRADE in PRECOQNT; column names follow property
        /// names, so each table must be queried with its own spelling.
        /// </summary>
        public Guid ID_IEM_GRADE { get; set; }
        public decimal DESCMAX { get; set; }
        public decimal DESCAUT { get; set; }
        public decimal ACRESMAX { get; set; }
        public int ATRIB { get; set; }
        public decimal FATORDESC { get; set; }
        public decimal MULT { get; set; }
        public decimal FLEX { get; set; }
        public decimal COMIS { get; set; }
        public decimal QNTMAX { get; set; }
        public int COR { get; set; }
        // The base price table the catalogue's price-table order reads (A.ProdutosViewModel).
        public Guid PrecoBase_TabPreco { get; set; }
    }
}
