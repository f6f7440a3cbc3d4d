/*
 * Maps rows that point to a PRECO row through ID_PRECO and hold QNTMIN and VALORMIN next to price
 * columns like PRECO's, though COMIS and QNTMAX are absent. They also carry ID_TAB and ID_PROD,
 * indexed together, so they can be found by table and product without reading PRECO.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRECOQNT : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRECOQNT_ID { get; set; }
        public Guid ID_PRECO { get; set; }
        /// <summary>
        /// This composite index is separate from PRECO's, with ID_TAB first and ID_PROD second, so
        /// a filter on ID_PROD alone gets no help from it.
        /// </summary>
        [Indexed("IDX_PRECOQNT_IDTAB_IDPROD", 1)]
        public Guid ID_TAB { get; set; }
        [Indexed("IDX_PRECOQNT_IDTAB_IDPROD", 2)]
        public Guid ID_PROD { get; set; }
        public decimal QNTMIN { get; set; }
        public decimal VALORMIN { get; set; }
        public decimal VALOR { get; set; }
        public decimal SUBST { get; set; }
        public Guid ID_ITEM_GRADE { get; set; }
        public decimal DESCMAX { get; set; }
        public decimal DESCAUT { get; set; }
        public decimal ACRESMAX { get; set; }
        public int ATRIB { get; set; }
        public decimal FATORDESC { get; set; }
        public decimal MULT { get; set; }
        public decimal FLEX { get; set; }
        public int COR { get; set; }
    }
}
