using aka;
using commerce.Models;
using commerce.Models.Sistema;
using commerce.Models.Sistema.Pagamentos;
using commerce.Resources;
using commerce.Services;
using commerce.Util;
using SQLite;
using System;
using Xamarin.Forms;

namespace commerce.DB
{
    /// <summary>
    /// Base order table; ORCAMENT, PEDIDO_BCK, PEDIDO_PND and PEDIDO_ANT inherit every column, so a
    /// column added here appears in all of those tables too.
    /// </summary>
    public class PEDIDO : SQLiteObject
    {

        [PrimaryKey]
        public Guid PEDIDO_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        [MaxLength(20)]
        public string CNPJ { get; set; }

        [MaxLength(70)]
        public string RSOCIALCLIENTE { get; set; }

        [MaxLength(70)]
        public string NOMECLIENTE { get; set; }


        /// <summary>
        /// Ignored by SQLite-net, so no column exists; each read looks up the client NOME by
        /// ID_CLIENTE and falls back to AppResources.ND when nothing comes back.
        /// </summary>
        [Ignore]
        public string CLIENTE_NOME
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<CLIENTE>(NdUtils.PropNome, ID_CLIENTE, false) ?? AppResources.ND; }
        }

        public Guid ID_CLIENTEPND { get; set; }

        public Guid ID_TABPRECO { get; set; }

        /// <summary>
        /// Computed on every get through a database lookup; binding this in long lists costs one
        /// query per row.
        /// </summary>
        [Ignore]
        public string ID_TABPRECO_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<TABPRECO>(Final.CONN, ID_TABPRECO, false) ?? AppResources.ND; }
        }

        public Guid ID_COND_PGTO { get; set; }

        [Ignore]
        public string ID_COND_PGTO_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<COND_PGTO>(Final.CONN, ID_COND_PGTO, false) ?? AppResources.ND; }
        }

        public Guid ID_PORTADOR { get; set; }

        [Ignore]
        public string ID_PORTADOR_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<PORTADOR>(Final.CONN, ID_PORTADOR, false) ?? AppResources.ND; }
        }

        public Guid ID_TRANSP { get; set; }

        [Ignore]
        public string ID_TRANSP_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<TRANSP>(NdUtils.PropNome, ID_TRANSP, false) ?? AppResources.ND; }
        }

        public Guid ID_FRETE { get; set; }

        [Ignore]
        public string ID_FRETE_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<FRETE>(Final.CONN, ID_FRETE, false) ?? AppResources.ND; }
        }

        public Guid ID_REPRES { get; set; }

        [Ignore]
        public string ID_REPRES_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<REPRES>(Final.CONN, ID_REPRES, false) ?? AppResources.ND; }
        }

        [MaxLength(12)]
        public string CODIGO { get; set; }

        /// <summary>
        /// Orders sharing this value belong to the same grouping, so changing it on one order
        /// detaches it from its group.
        /// </summary>
        [MaxLength(36)]
        public string CODIGOAGRUP { get; set; }          //Conecta pedidos nos agrupadores e desagrupadores

        public DateTime DATA { get; set; }

        /// <summary>
        /// For grouped orders this is read as the invoice issue date.
        /// </summary>
        public DateTime DATA_FAT { get; set; }          // Era usado inicialmente para previsão do obter tabelapreco do televendas, hoje só é usado como data de emissão da fatura em caso de pedidos agrupados

        public decimal DESCONTO { get; set; }

        public bool NAOCALCULARFLEXSUPERVISOR { get; set; }

        public DateTime DATA_ENT { get; set; }

        public decimal VALOR_TOTAL { get; set; }

        /// <summary>
        /// Real sum of the items, kept apart from VALOR_TOTAL, which may include other adjustments.
        /// </summary>
        public decimal VALOR_TOTAL_ITENS { get; set; }          // Valor real dos itens (AcHSoma)

        /// <summary>
        /// Must match the value of the issued invoice.
        /// </summary>
        public decimal VALOR_TOTAL_NF { get; set; }          // Deve Bater com a Nota Emitida 

        public decimal VALOR_TOTAL_PCUSTO { get; set; }

        public decimal VALOR_TOTAL_PREPOSICAO { get; set; }

        public decimal VALOR_IPI { get; set; }

        public short IMPRESSO { get; set; }

        [MaxLength(60)]
        public string STATUS { get; set; }

        public decimal COMISSAO { get; set; }

        /// <summary>
        /// Also read as a control message elsewhere, so its text is not only an address.
        /// </summary>
        [MaxLength(50)]
        public string ENDERECO_ENT { get; set; }          //Pode ser preenchido de duas formas - 1-Carrega o endereco e depois edita - 2- Seleciona o endereco que ja esta cadastrado   // hoje age tbm como mensagem controladora, no cod ativasc

        [MaxLength(30)]
        public string CIDADE_ENT { get; set; }

        public Guid ID_UF_ENT { get; set; }

        [Ignore]
        public string ID_UF_ENT_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<UF>(NdUtils.PropNome, ID_UF_ENT, false) ?? AppResources.ND; }
        }


        [MaxLength(20)]
        public string BAIRRO_ENT { get; set; }

        [MaxLength(16)]
        public string CEP_ENT { get; set; }

        public Guid ID_ENDEALT { get; set; }

        [MaxLength(20)]
        public string TELEFONE_ENT { get; set; }

        [MaxLength(60)]
        public string EMAIL_ENT { get; set; }

        [MaxLength(16)]
        public string FAX_ENT { get; set; }

        /// <summary>
        /// Unlike OUTBOX.ATRIB, which is an int, this ATRIB is a Guid.
        /// </summary>
        public Guid ATRIB { get; set; }

        public decimal FLEX { get; set; }

        public decimal FLEXNEG { get; set; }

        public decimal FLEXPOS { get; set; }

        public decimal FLEXSALDO { get; set; }

        public decimal FLEXSALDOACUM { get; set; }

        [MaxLength(16)]
        public string ORDEMC { get; set; }

        public Guid ID_PREDPRODOPERACAO { get; set; }

        public DateTime HORA_ENT { get; set; }  // é a hora de entrega

        public Guid ID_TPPEDIDOSTATUS { get; set; }

        /// <summary>
        /// Always returns black regardless of ID_TPPEDIDOSTATUS; not stored, since it is marked
        /// Ignore.
        /// </summary>
        [Ignore]
        public string ID_TPPEDIDOSTATUS_COR
        {
            get { return Color.Black.ToString(); }
        }

        public Guid ID_VENDEDOR { get; set; }

        public Guid ID_PREPOSTO { get; set; }

        public int ID_CONDICAO_COMERCIAL { get; set; }

        public Guid ID_TIPO_PEDIDO { get; set; }

        [Ignore]
        public string ID_VENDEDOR_DESC
        {
            get { return (string)commerce.Util.Database.GetPropertyValueFromId<VENDEDOR>(NdUtils.PropNome, ID_VENDEDOR, false) ?? AppResources.ND; }
        }

        public Guid ID_ESTOQUELOC { get; set; }

        public double LATITUDE { get; set; }

        public double LONGITUDE { get; set; }


        /// <summary>
        /// 0 - O pedido nao pode ser editado
        /// 1 - O pedido pode ser/está sendo editado //FLAG PARA NOVA IMPLANTAÇÃO DE REABRIR PEDIDO, carrinho NÃO USA, POIS A EDIÇÃO ACONTECE INDIRETAMENTE
        /// 2 - Controle de Edicao - Inicio
        /// 3 - Controle de Edicao - Em edicao
        /// 4 - Controle de Edicao - Termino
        /// </summary>
        public int PODEEDITAR { get; set; }

        public Guid ID_DESCONTO { get; set; }

        public Guid ID_SUPERVISOR { get; set; }

        [MaxLength(24)]
        public string MOTIVORECUSA { get; set; }

        /// <summary>
        /// Unsigned, so it cannot hold negative values.
        /// </summary>
        public uint DATASEMANAFAT { get; set; }

        /// <summary>
        /// Year and month packed into one integer.
        /// </summary>
        public int FATPROG_ANOMES { get; set; }

        public DateTime DATAORIGINAL { get; set; }

        public Guid PEDORIGINAL { get; set; }

        public Guid ID_VISITA { get; set; }

        [MaxLength(20)]
        public string CONDPGTO { get; set; }

        public int URGENTE { get; set; }

        public int CATALOGO { get; set; }

        public int PEDINCOMPLETO { get; set; }

        public bool PEDIDOSHOWROOM { get; set; }

        public Guid ID_PEDPRODOPERACAO { get; set; }

        [MaxLength(500)]

        public string OBS { get; set; }

        public Guid ID_PEDIDOANT { get; set; }

        public int COTACAO { get; set; }

        public Guid PEDIDOORIGEM { get; set; }

        public bool PEDIDO_B2B { get; set; }

        public int PEDIDO_B2B_STATUS { get; set; }

        /// <summary>
        /// Time spent typing the order, kept alongside the start time in HORAINIDIGITACAO.
        /// </summary>
        public TimeSpan TEMPODIGITACAO { get; set; }

        /// <summary>
        /// Hora que o iniciou a digitação do pedido
        /// </summary>
        public DateTime HORAINIDIGITACAO { get; set; }

        // Pagamento Gateway
        public int PAGAMENTO_GATEWAY { get; set; }
        /// <summary>
        /// No MaxLength, unlike most strings here; it holds the gateway token issued at
        /// PAGAMENTO_TOKENDATA.
        /// </summary>
        public string PAGAMENTO_TOKEN { get; set; }
        public DateTime PAGAMENTO_TOKENDATA { get; set; }
        // FIM Pagamento Gateway

        /* // Origem Pedido
        * 0 = Pedido Normal
        * 1 = Concorrência
        * 2 = Convite | Criar pedido com novo cliente no B2B Multimarcas.
        */
        public int ORIGEM_PEDIDO { get; set; }

        /**
         * ID PEDIDO_B2B
         */
        public Guid ID_PEDIDO_B2B { get; set; }

        /// <summary>
        /// No MaxLength, while the other KMS fields are capped.
        /// </summary>
        public string KMSID { get; set; }

        [MaxLength(40)]
        public string KMSDEVICESERIAL { get; set; }

        [MaxLength(20)]
        public string KMSUSERINFO { get; set; }

        [MaxLength(20)]
        public string KMSDEVICENAME { get; set; }

        /// <summary>
        /// Indica o modo de operação com a tabela de preço fixa: true (aplica a tabela de preço selecionada)  ; false (aplica a tabela de preço ao alterar a condição de pagamento) 
        /// </summary>
        public bool TABPRECOTABFIXA { get; set; }

        /// <summary>
        /// Indica o modo de operação com o cliente: true (se o representante utilizar tabela de preço fixa, aplica a tabela de preço da condição de pagamento selecionada ; false (aplica a tabela de preço selecionada) 
        /// </summary>
        public bool TABPRECOCLIENTE { get; set; }

        /// <summary>
        /// Raw signature bytes, stored as a blob.
        /// </summary>
        public byte[] ASSINATURA { get; set; }
    }
}
