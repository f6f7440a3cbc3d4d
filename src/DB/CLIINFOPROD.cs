/*
 * Maps figures for one ID_CLIENTE and ID_PRODUTO pair: the last price, quantity and sale date,
 * plus decimal _ANT and _ATUAL columns. ID_CLIENTE and ID_PRODUTO form the composite index idx1 in
 * that order, so lookups by ID_CLIENTE, or by both columns, can use it. The product properties
 * fetch the product through Database.GetConnection on every read, trying PRODUTO first and
 * PRODUTO_INAT second, so a single row can cost up to two queries per property.
 */
using System;
using commerce.Resources;
using SQLite;

namespace commerce.DB
{
    public class CLIINFOPROD : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIINFOPROD_ID { get; set; }

        /// <summary>
        /// Order = 1 makes ID_CLIENTE the leading column of idx1, and Unique = false allows
        /// repeated pairs.
        /// </summary>
        [Indexed(Name = "idx1", Unique = false, Order = 1)]
        public Guid ID_CLIENTE { get; set; }


        /// <summary>
        /// Second column of idx1, given through the name-and-order constructor.
        /// </summary>
        [Indexed("idx1", 2)]
        public Guid ID_PRODUTO { get; set; }

        [Ignore]
        public string REFERENCIA_PRODUTO
        {
            get
            {
                // Find returns null for an unknown key, so ?. yields null and the PRODUTO_INAT
                // lookup runs next; AppResources.ND appears only if both miss. A PRODUTO whose
                // REFERENCIA is null also falls through to PRODUTO_INAT.
                string r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO>(ID_PRODUTO)?.REFERENCIA;
                if (r == null)
                {
                    r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO_INAT>(ID_PRODUTO)?.REFERENCIA ?? AppResources.ND;
                }
                return r;
            }
        }

        public string NOME_PRODUTO
        {
            get
            {
                string r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO>(ID_PRODUTO)?.NOME;
                if (r == null)
                {
                    // When neither table has the product, this returns
                    // AppResources.ProdutoNaoEncontrado rather than ND.
                    r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO_INAT>(ID_PRODUTO)?.NOME ?? AppResources.ProdutoNaoEncontrado;
                }
                return r;
            }
        }

        [Ignore]
        public string CODIGO_PRODUTO
        {
            get
            {
                // Same two-table fallback as REFERENCIA_PRODUTO, ending in ND.
                string r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO>(ID_PRODUTO)?.CODIGO;
                if (r == null)
                {
                    r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO_INAT>(ID_PRODUTO)?.CODIGO ?? AppResources.ND;
                }
                return r;
            }
        }

        [Ignore]
        public string CODB_PRODUTO
        {
            get
            {
                string r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO>(ID_PRODUTO)?.CODB;
                if (r == null)
                {
                    r = ((SQLiteConnection)Util.Database.GetConnection(false)).Find<PRODUTO_INAT>(ID_PRODUTO)?.CODB ?? AppResources.ND;
                }
                return r;
            }
        }

        [MaxLength(8)]
        public decimal ULTPRECO { get; set; }

        [MaxLength(8)]
        public decimal ULTQUANT { get; set; }

        [MaxLength(4)]
        public DateTime ULTVENDA { get; set; }

        [MaxLength(8)]
        public decimal ANO_ANT { get; set; }

        [MaxLength(8)]
        public decimal SEMESTRE1_ANT { get; set; }

        [MaxLength(8)]
        public decimal SEMESTRE2_ANT { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE1_ANT { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE2_ANT { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE3_ANT { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE4_ANT { get; set; }

        [MaxLength(8)]
        public decimal MES_ANT { get; set; }

        [MaxLength(8)]
        public decimal MEDIA_ANT { get; set; }

        [MaxLength(8)]
        public decimal ANO_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal SEMESTRE1_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal SEMESTRE2_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE1_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE2_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE3_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal TRIMESTRE4_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal MES_ATUAL { get; set; }

        [MaxLength(8)]
        public decimal MEDIA_ATUAL { get; set; }


    }
}
