/*
 * Maps two promotion tables: PROMO holds a price promotion of one product within one price table
 * over a date range, and PROMOQNT holds the same columns plus QNTMIN. Both carry a composite index
 * on ID_TAB then ID_PROD, which suits lookups by table and product. TABPRECO.PROMOS reads PROMO
 * rows through the same ID_TAB key. The date window and limits are only stored here; nothing in
 * these classes checks them.
 */
using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// PROMOÇÃO DE UM PRODUTO
    /// </summary>
    public class PROMO : SQLiteObject
    {
        public PROMO() { }

        [PrimaryKey]
        public Guid PROMO_ID { get; set; }

        [Indexed("IDX_PROMO_IDTAB_IDPROD", 1)]
        public Guid ID_TAB { get; set; }

        [Indexed("IDX_PROMO_IDTAB_IDPROD", 2)]
        public Guid ID_PROD { get; set; }

        public DateTime DATA_INI { get; set; }

        public DateTime DATA_FIM { get; set; }

        public decimal VALOR { get; set; }

        public decimal SUBST { get; set; }

        public decimal MULT { get; set; }

        public Guid ID_ITEM_GRADE { get; set; }

        public decimal DESCMAX { get; set; }

        public decimal ACRESMAX { get; set; }

        public decimal DESCAUT { get; set; }

        /// <summary>
        /// CONTROLAFLEX is stored as an int here, while PRODUTO keeps its CONTROLAFLEX flags as
        /// bool.
        /// </summary>
        public int CONTROLAFLEX { get; set; }
    }

    /// <summary>
    /// PROMOÇÃO DE UM PRODUTO (POR QUANTIDADE MINIMA)
    /// </summary>
    public class PROMOQNT : SQLiteObject
    {
        public PROMOQNT() { }

        [PrimaryKey]
        public Guid PROMOQNT_ID { get; set; }

        [Indexed("IDX_PROMO_IDTAB_IDPROD", 1)]
        public Guid ID_TAB { get; set; }

        [Indexed("IDX_PROMO_IDTAB_IDPROD", 2)]
        public Guid ID_PROD { get; set; }

        public DateTime DATA_INI { get; set; }

        public DateTime DATA_FIM { get; set; }

        /// <summary>
        /// QNTMIN is the extra column that sets PROMOQNT apart from PROMO.
        /// </summary>
        public decimal QNTMIN { get; set; }

        public decimal VALOR { get; set; }

        public decimal SUBST { get; set; }

        public decimal MULT { get; set; }

        public Guid ID_ITEM_GRADE { get; set; }

        public decimal DESCMAX { get; set; }

        public decimal ACRESMAX { get; set; }

        public decimal DESCAUT { get; set; }

        public int CONTROLAFLEX { get; set; }

    }
}
