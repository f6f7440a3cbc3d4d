/*
 * Maps a row for a product whose active flag is unset, holding a subset of the PRODUTO columns
 * under the same names. NOME here is limited to 50 characters, against 100 on PRODUTO. It keeps
 * the grid and colour ids but none of the tax, price-rule or computed description members.
 */
using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// PRODUTO INATIVADO (FLAG DE ATIVO DESMARCADA)
    /// </summary>
    public class PRODUTO_INAT : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODUTO_ID { get; set; }

        [MaxLength(30)]
        public string CODIGO { get; set; }

        [MaxLength(50)]
        public string NOME { get; set; }

        [MaxLength(10)]
        public string UNIDADEMEDIDA { get; set; }

        [MaxLength(30)]
        public string REFERENCIA { get; set; }

        public Guid ID_GRUPO { get; set; }

        public Guid ID_SUBG { get; set; }

        [MaxLength(16)]
        public string CODB { get; set; }

        public decimal PLIQ { get; set; }

        [MaxLength(20)]
        public string DIMENSOES { get; set; }

        public decimal PBRUTO { get; set; }

        public Guid ID_PRODGRADE { get; set; }

        public Guid ID_PRODCOR1 { get; set; }

        public Guid ID_PRODCOR2 { get; set; }

        public int OCINICIAL { get; set; }

        public int OCFINAL { get; set; }
    }
}
