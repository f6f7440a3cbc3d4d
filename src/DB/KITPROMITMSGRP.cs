/*
 * Matches KITPROMITMGRP column for column, with ID_PRODSUBGRUPO in place of ID_PRODGRUPO. Each row
 * attaches that id to an ID_KITPROM with the same limit, flag, operation and SKU columns.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMITMSGRP : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMITMSGRP_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_PRODSUBGRUPO { get; set; }
        public decimal DESCMAX { get; set; }
        public decimal ACRESMAX { get; set; }
        public decimal QNTMIN { get; set; }
        public decimal PORCENTAGEM { get; set; }
        public bool REQUISITO { get; set; }
        public bool BENEFICIO { get; set; }
        public Guid ID_PEDPRODOPERACAO { get; set; }
        public decimal QNTMAXBENEF { get; set; }
        public int SKU { get; set; }
    }
};
