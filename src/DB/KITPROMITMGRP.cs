/*
 * Maps a SQLite row that attaches an ID_PRODGRUPO to an ID_KITPROM. It holds DESCMAX, ACRESMAX,
 * QNTMIN, PORCENTAGEM, the REQUISITO and BENEFICIO flags, ID_PEDPRODOPERACAO, QNTMAXBENEF and an
 * integer SKU. Unlike KITPROMITM it has no VALOR, QNTMINBENEF, CONTROLAFLEX, ID_ESTOQUELOC or OBS.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMITMGRP : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMITMGRP_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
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
