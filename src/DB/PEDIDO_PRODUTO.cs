using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Base item table; its subclasses share every column, including the cached order and product
    /// fields.
    /// </summary>
    public class PEDIDO_PRODUTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDO_PRODUTO_ID { get; set; }

        public Guid ID_PRODUTO { get; set; }

        public Guid ID_TABPRECO { get; set; }

        public Guid ID_GRADE { get; set; }

        [Ignore]
        public string ID_GRADE_DESC
        {
            // Looked up on every read by ID_GRADE; falls back to AppResources.ND.
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<PRODGRADE>(Final.CONN, ID_GRADE, false) ?? AppResources.ND; }
        }

        public Guid ID_KITPROM { get; set; }

        public Guid ID_PEDIDO { get; set; }

        public Guid ID_ESTOQUELOC { get; set; }

        public Guid ID_PEDPRODOPERACAO { get; set; }

        public Guid ID_TPPEDIDOSTATUS { get; set; }

        public Guid ID_PRODGRPDESC { get; set; }

        /// <summary>
        /// Campo para comparação na escolha de PRODGRUPO x CLIDSCGPRD
        /// </summary>
        public Guid ID_CLIDSCGPRD { get; set; }

        public DateTime DATA { get; set; }

        public decimal BONIF { get; set; }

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

        public decimal DESCGRP { get; set; }

        public decimal DESCABS { get; set; }

        public decimal MULT { get; set; }

        public decimal PRECOTAB { get; set; }

        public decimal PRECOCUSTO { get; set; }

        public decimal PRECOREPOSICAO { get; set; }

        public decimal PRECOUNIT { get; set; }

        public decimal PRECOVEN { get; set; }

        public decimal PRECOVENST { get; set; }

        public decimal QNTATEND { get; set; }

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

        public decimal QUANTIDADE { get; set; }

        public decimal SUBST { get; set; }

        public decimal PRECOTAB_ORIGINAL { get; set; }
        public decimal DESCCLI { get; set; }

        public decimal PRECOFLEX { get; set; }

        public bool CONTROLAFLEX { get; set; }

        public bool CONTROLAFLEXBOIF { get; set; }

        /// <summary>
        /// CONTROLAFLEXBOIF and CONTROLAFLEXBONIF both exist as separate columns; keep them apart
        /// when mapping.
        /// </summary>
        public bool CONTROLAFLEXBONIF { get; set; }

        public bool CONTROLAFLEXBRINDE { get; set; }

        public bool CONTROLAFLEXCOMODATO { get; set; }

        public bool CONTROLAFLEXTROCA { get; set; }

        public bool CONTROLAFLEXKIT { get; set; }

        public int SUBPEDIDO { get; set; }

        /// <summary>
        /// Produto Origem na geração do Kit
        /// </summary>
        public Guid ID_PRODORIGEM { get; set; }

        /// <summary>
        /// Quantidade do produto dentro do Kit
        /// </summary>
        public decimal QNTKIT { get; set; }

        /// <summary>
        /// Verifica se as quantidades e valores de kit foram validadas
        /// </summary>
        public bool KITVALIDADO { get; set; }

        [MaxLength(12)]
        public string CODPROMO { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }

        #region Cache
        /* Referente ao pedido, poderiamos buscar em memoria, mas precisaria recriar a instancia de PedidoBean pedido para buscar os dados basicos.
         * Devido a importação de 680 itens que já estavam gerando lentidão, achei melhor guardar os dados básicos de pedido no item.
         * Informações basicas do Pedido dentro do PEDIDO_PRODUTO */
        [Indexed]
        public Guid ID_CLIENTE { get; set; }    // Campo necessário para filtros nas consultas com items de outros pedidos
        [MaxLength(500)]
        public string PEDIDO_OBS { get; set; }

        [MaxLength(16)]
        public string ORDEMC { get; set; }
        public Guid ID_COND_PGTO { get; set; }
        public Guid ID_PORTADOR { get; set; }
        /// <summary>
        /// Named DATAFAT here but DATA_FAT in PEDIDO, so copying by name misses it.
        /// </summary>
        public DateTime DATAFAT { get; set; }
        public uint DATASEMANAFAT { get; set; }
        public int FATPROG_ANOMES { get; set; }
        /// <summary>
        /// A bool here, while PEDIDO.PEDINCOMPLETO is an int.
        /// </summary>
        public bool PEDINCOMPLETO { get; set; }
        public Guid ID_SUPERVISOR { get; set; }
        public Guid ID_VENDEDOR { get; set; }

        /* Campos adicionado em 31/08/2018 para trazer funcionalidade de Pagamento Gateway equiparando-se ao B2B*/
        public Models.Sistema.Pagamentos.Gateway PAGAMENTOGATEWAY { get; set; }
        public string PAGAMENTOTOKEN { get; set; }
        public DateTime PAGAMENTOTOKENDATA { get; set; }

        /* Campo cache para consultar nome do produto */
        public string PROD_NOME { get; set; }

        /* Campo cache para consultar codigo do produto */
        public string PROD_CODIGO { get; set; }

        /* Campo cache para consultar referencia do produto */
        public string PROD_REFERENCIA { get; set; }

        /* Campo cache para consultar foto do produto */
        public Guid ID_PRODGRUPO { get; set; }
        public Guid ID_PRODSUBGRUPO { get; set; }
        public string PROD_GRADE_DESCRICAO { get; set; }
        public Guid ID_PRODCOR1 { get; set; }
        public Guid ID_PRODCOR2 { get; set; }
        public string PROD_FOTOHASH { get; set; }
        #endregion
    }
}
