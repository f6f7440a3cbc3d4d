/*
 * A standalone SQLiteObject rather than a PEDIDO_PRODUTO subclass, so it keeps its own column
 * list: it holds a subset of PEDIDO_PRODUTO's fields, adds IDX_PRODUTO, ID_REPRES, ID_PRODGRPESP
 * and FLEX, and stores CONTROLAFLEX as an int where PEDIDO_PRODUTO uses a bool. Code that moves
 * rows between the two tables has to account for each of these differences.
 */
using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Esta tabela é utilizada para reabrir um pedido.
    /// O usuário terá acesso total aos dados, facilitando assim quaisquer
    /// alterações necessárias que possam aparecer no momento da edição.
    /// </summary>
    public class PEDIDO_PRODUTO_TMP : SQLiteObject
    {
        /// <summary>
        /// Has the same name and Guid type as PEDIDO_PRODUTO's key, so the key value maps field to
        /// field between the two tables.
        /// </summary>
        [PrimaryKey]
        public Guid PEDIDO_PRODUTO_ID { get; set; }

        public Guid ID_PEDIDO { get; set; }

        public Guid ID_PRODUTO { get; set; }

        /// <summary>
        /// PEDIDO_PRODUTO has no IDX_PRODUTO, so a copy that matches fields by name leaves this at
        /// 0.
        /// </summary>
        public int IDX_PRODUTO { get; set; }

        /// <summary>
        /// ID_REPRES and ID_PRODGRPESP below also exist only in this table, not in PEDIDO_PRODUTO.
        /// </summary>
        public Guid ID_REPRES { get; set; }

        public Guid ID_PRODGRPESP { get; set; }

        public Guid ID_TABPRECO { get; set; }

        public decimal QUANTIDADE { get; set; }

        public decimal PRECOTAB { get; set; }

        public decimal PRECOUNIT { get; set; }

        public decimal PRECOVEN { get; set; }

        public Guid ID_GRADE { get; set; }

        public decimal DESCABS { get; set; }

        /// <summary>
        /// DESC1 to DESC10 match PEDIDO_PRODUTO's ten DESC fields, but DESCGRP has no counterpart
        /// here.
        /// </summary>
        public decimal DESC1 { get; set; }

        public decimal DESC2 { get; set; }

        public decimal DESC3 { get; set; }

        public decimal DESC4 { get; set; }

        public decimal DESC5 { get; set; }

        public decimal DESC6 { get; set; }

        public decimal DESC7 { get; set; }

        public decimal DESC8 { get; set; }

        public decimal DESC9 { get; set; }

        public decimal DESC10 { get; set; }

        public Guid ID_PEDPRODOPERACAO { get; set; }

        public decimal QNTATEND { get; set; }

        /// <summary>
        /// PEDIDO_PRODUTO has no FLEX field, while both tables carry PRECOFLEX.
        /// </summary>
        public decimal FLEX { get; set; }

        public decimal MULT { get; set; }

        [MaxLength(12)]
        public string CODPROMO { get; set; }

        public decimal BONIF { get; set; }

        public decimal SUBST { get; set; }

        public decimal PRECOVENST { get; set; }

        public decimal PRECOREPOSICAO { get; set; }

        public decimal PRECOCUSTO { get; set; }

        public Guid ID_KITPROM { get; set; }

        /// <summary>
        /// This is an int here but a bool in PEDIDO_PRODUTO, so a copy must convert, for example
        /// true to 1. The other CONTROLAFLEX variants do not exist here.
        /// </summary>
        public int CONTROLAFLEX { get; set; }

        public Guid ID_CLIDSCGPRD { get; set; }

        public Guid ID_PRODGRPDESC { get; set; }

        public int SUBPEDIDO { get; set; }

        /// <summary>
        /// QNT_1 to QNT_20 mirror PEDIDO_PRODUTO's twenty QNT fields, and QUANTIDADE is kept
        /// separately above.
        /// </summary>
        public decimal QNT_1 { get; set; }
        public decimal QNT_2 { get; set; }
        public decimal QNT_3 { get; set; }
        public decimal QNT_4 { get; set; }
        public decimal QNT_5 { get; set; }
        public decimal QNT_6 { get; set; }
        public decimal QNT_7 { get; set; }
        public decimal QNT_8 { get; set; }
        public decimal QNT_9 { get; set; }
        public decimal QNT_10 { get; set; }
        public decimal QNT_11 { get; set; }
        public decimal QNT_12 { get; set; }
        public decimal QNT_13 { get; set; }
        public decimal QNT_14 { get; set; }
        public decimal QNT_15 { get; set; }
        public decimal QNT_16 { get; set; }
        public decimal QNT_17 { get; set; }
        public decimal QNT_18 { get; set; }
        public decimal QNT_19 { get; set; }
        public decimal QNT_20 { get; set; }

        /// <summary>
        /// Quantidade do produto dentro do Kit
        /// </summary>
        public decimal QNTKIT { get; set; }

        public decimal PRECOTAB_ORIGINAL { get; set; }

        public decimal DESCCLI { get; set; }

        public decimal PRECOFLEX { get; set; }

        /// <summary>
        /// Declared with the same 500 MaxLength as PEDIDO_PRODUTO.OBS.
        /// </summary>
        [MaxLength(500)]
        public string OBS { get; set; }
    }
}
