/*
 * Backs the detail page where a quote is approved or refused. It holds the quote's header fields,
 * totals and delivery data as bindable properties. The discount percentage and the fixed discount
 * amount stay in step with each other, and the markup and flex figures are recomputed whenever the
 * discount or its label changes. The constructor picks the approve and refuse handlers for a
 * regular or a B2B quote. Approving a regular quote checks the discount, stamps the quote and
 * copies it with its products, instalments and answers into new order rows in one batch insert;
 * the handlers then sync, refresh the order list and pop two pages.
 */
using Acr.UserDialogs;
using Nextdata.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using SettingsKeys = commerce.Terminal.TerminalParams;
using Xamarin.Forms;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// View model for one quote, whose fields are filled by its creator. PEDIDO_ID must be set
    /// before a command runs, because every handler loads the ORCAMENT row by that key.
    /// </summary>
    public class PedidoDetalheVM : Base
    {
        #region Properties

        /// <summary>
        /// Backing field of NAOCALCULARFLEXSUPERVISOR. It starts true, so FLEXVENDEDORCALCULADO
        /// includes the discount term until the user clears the option.
        /// </summary>
        private bool NAOCALCULARFLEXSUPERVISOR_FieldSet = true;
        /// <summary>
        /// Re-entrancy guard shared by the DESCONTO and DESCONTO_VALORFIXO setters. While one
        /// setter writes the other, the guard stops the second setter from writing back, so the two
        /// never recurse into each other.
        /// </summary>
        private bool desconto_Invert;
        /// <summary>
        /// The setter raises no change notification, so the visibility properties that read the
        /// quote type are only correct if it is set before binding, as the constructor does.
        /// </summary>
        private TipoPedido _TIPO_PEDIDO;
        public TipoPedido TIPO_PEDIDO
        {
            get => _TIPO_PEDIDO;
            set => _TIPO_PEDIDO = value;
        }

        private Guid _PEDIDO_ID;
        public Guid PEDIDO_ID
        {
            get => _PEDIDO_ID;
            set => SetProperty(ref _PEDIDO_ID, value);
        }

        private string _CODIGO;
        public string CODIGO
        {
            get => _CODIGO;
            set => SetProperty(ref _CODIGO, value);
        }

        private DateTime _DATA;
        public DateTime DATA
        {
            get => _DATA;
            set => SetProperty(ref _DATA, value);
        }

        private string _ESTOQUELOC;
        public string ESTOQUELOC
        {
            get => _ESTOQUELOC;
            set => SetProperty(ref _ESTOQUELOC, value);
        }

        private string _CLIENTE_CODIGO;
        public string CLIENTE_CODIGO
        {
            get => _CLIENTE_CODIGO;
            set => SetProperty(ref _CLIENTE_CODIGO, value);
        }

        private string _CLIENTE_NOME;
        public string CLIENTE_NOME
        {
            get => _CLIENTE_NOME;
            set => SetProperty(ref _CLIENTE_NOME, value);
        }

        private string _CLIENTE_RSOCIAL;
        public string CLIENTE_RSOCIAL
        {
            get => _CLIENTE_RSOCIAL;
            set => SetProperty(ref _CLIENTE_RSOCIAL, value);
        }

        private string _CLIENTE_HOLDING;
        public string CLIENTE_HOLDING
        {
            get => _CLIENTE_HOLDING;
            set => SetProperty(ref _CLIENTE_HOLDING, value);
        }

        private string _CLIENTE_ESTADO;
        public string CLIENTE_ESTADO
        {
            get => _CLIENTE_ESTADO;
            set => SetProperty(ref _CLIENTE_ESTADO, value);
        }

        private string _CLIENTE_CIDADE;
        public string CLIENTE_CIDADE
        {
            get => _CLIENTE_CIDADE;
            set => SetProperty(ref _CLIENTE_CIDADE, value);
        }

        private string _CLIENTE_UF;
        public string CLIENTE_UF
        {
            get => _CLIENTE_UF;
            set => SetProperty(ref _CLIENTE_UF, value);
        }

        private string _CLIENTE_CATCLI;
        public string CLIENTE_CATCLI
        {
            get => _CLIENTE_CATCLI;
            set => SetProperty(ref _CLIENTE_CATCLI, value);
        }

        private string _REPRES;
        public string REPRES
        {
            get => _REPRES;
            set => SetProperty(ref _REPRES, value);
        }

        private DateTime _DATA_FAT;
        public DateTime DATA_FAT
        {
            get => _DATA_FAT;
            set => SetProperty(ref _DATA_FAT, value);
        }

        private string _STATUS;
        public string STATUS
        {
            get => _STATUS;
            set => SetProperty(ref _STATUS, value);
        }

        private string _TABPRECO;
        public string TABPRECO
        {
            get => _TABPRECO;
            set => SetProperty(ref _TABPRECO, value);
        }

        private string _CONDPGTO;
        public string CONDPGTO
        {
            get => _CONDPGTO;
            set => SetProperty(ref _CONDPGTO, value);
        }

        private string _PORTADOR;
        public string PORTADOR
        {
            get => _PORTADOR;
            set => SetProperty(ref _PORTADOR, value);
        }

        private string _VENDEDOR;
        public string VENDEDOR
        {
            get => _VENDEDOR;
            set => SetProperty(ref _VENDEDOR, value);
        }

        #region Totais
        /// <summary>
        /// Discount as a percentage. It is kept as a positive number; DESCONTOLabel decides whether
        /// it acts as a discount or a surcharge.
        /// </summary>
        private decimal _DESCONTO;
        public decimal DESCONTO
        {
            get => _DESCONTO;
            set
            {
                // When SetProperty reports a change, the three figures computed from the discount
                // are announced again so the page redraws them.
                if (SetProperty(ref _DESCONTO, value))
                {
                    RaisePropertyChanged(nameof(MARKUP_PCUSTO));
                    RaisePropertyChanged(nameof(MARKUP_PREPOSICAO));
                    RaisePropertyChanged(nameof(FLEXVENDEDORCALCULADO));
                    if (desconto_Invert == false)
                    {
                        desconto_Invert = true;
                        // Derives the fixed amount from the percentage and the current total. For
                        // example, 10% of a total of 250 gives 25.00. The guard set just above
                        // stops DESCONTO_VALORFIXO from recomputing the percentage in turn.
                        DESCONTO_VALORFIXO = Math.Round(DESCONTO / 100m * VALOR_TOTAL, 2);
                        desconto_Invert = false;
                    }
                }
            }
        }

        private decimal _DESCONTO_VALORFIXO;
        public decimal DESCONTO_VALORFIXO
        {
            get => _DESCONTO_VALORFIXO;
            set
            {
                if (SetProperty(ref _DESCONTO_VALORFIXO, value))
                {
                    // Inverse of the DESCONTO setter. A fixed amount of 30 on a total of 200 gives
                    // 15.00%.
                    if (desconto_Invert == false)
                    {
                        desconto_Invert = true;
                        // With a zero total no percentage can be derived, so the percentage keeps
                        // its old value.
                        if (VALOR_TOTAL != 0m)
                            DESCONTO = Math.Round(DESCONTO_VALORFIXO / VALOR_TOTAL * 100m, 2);
                        desconto_Invert = false;
                    }
                }
            }
        }

        private decimal _IPI;
        public decimal IPI
        {
            get => _IPI;
            set => SetProperty(ref _IPI, value);
        }

        private decimal _VALOR_TOTAL;
        public decimal VALOR_TOTAL
        {
            get => _VALOR_TOTAL;
            set => SetProperty(ref _VALOR_TOTAL, value);
        }

        private decimal _VALOR_TOTAL_PCUSTO;
        public decimal VALOR_TOTAL_PCUSTO
        {
            get => _VALOR_TOTAL_PCUSTO;
            set => SetProperty(ref _VALOR_TOTAL_PCUSTO, value);
        }

        private decimal _VALOR_TOTAL_PREPOSICAO;
        public decimal VALOR_TOTAL_PREPOSICAO
        {
            get => _VALOR_TOTAL_PREPOSICAO;
            set => SetProperty(ref _VALOR_TOTAL_PREPOSICAO, value);
        }

        /// <summary>
        /// Stored markup over cost. The getter returns it adjusted by the discount: a surcharge
        /// label flips the sign so the factor rises instead of falls.
        /// </summary>
        private decimal _MARKUP_PCUSTO;
        public decimal MARKUP_PCUSTO
        {
            // Example with a stored value of 0.5 and DESCONTO of 10. Under the discount label the
            // result is 1.5 × 0.9 − 1 = 0.35. Under any other label it is 1.5 × 1.1 − 1 = 0.65.
            get => 
                ((1m + _MARKUP_PCUSTO) * ((100m - DESCONTO * (DESCONTOLabel == AppResources.Desconto ? 1m : -1m)) / 100m)) - 1m;
            set => SetProperty(ref _MARKUP_PCUSTO, value);
        }

        private decimal _MARKUP_PREPOSICAO;
        public decimal MARKUP_PREPOSICAO
        {
            // Same adjustment as MARKUP_PCUSTO, applied to the stored markup over the reposition
            // price.
            get => 
                ((1m + _MARKUP_PREPOSICAO) * ((100m - DESCONTO * (DESCONTOLabel == AppResources.Desconto ? 1m : -1m)) / 100m)) - 1m;
            set => SetProperty(ref _MARKUP_PREPOSICAO, value);
        }

        private decimal _VALOR_TOTAL_ITENS;
        public decimal VALOR_TOTAL_ITENS
        {
            get => _VALOR_TOTAL_ITENS;
            set => SetProperty(ref _VALOR_TOTAL_ITENS, value);
        }

        private decimal _VALOR_TOTAL_NF;
        public decimal VALOR_TOTAL_NF
        {
            get => _VALOR_TOTAL_NF;
            set => SetProperty(ref _VALOR_TOTAL_NF, value);
        }

        private decimal _COMISSAO;
        public decimal COMISSAO
        {
            get => _COMISSAO;
            set => SetProperty(ref _COMISSAO, value);
        }

        private decimal _FLEX;
        public decimal FLEX
        {
            get => _FLEX;
            set => SetProperty(ref _FLEX, value);
        }
        #endregion

        #region Entrega

        private string _TRANSPORTADORA;
        public string TRANSPORTADORA
        {
            get => _TRANSPORTADORA;
            set => SetProperty(ref _TRANSPORTADORA, value);
        }

        private string _FRETE;
        public string FRETE
        {
            get => _FRETE;
            set => SetProperty(ref _FRETE, value);
        }

        private DateTime _ENTREGA_DATA;
        public DateTime ENTREGA_DATA
        {
            get => _ENTREGA_DATA;
            set => SetProperty(ref _ENTREGA_DATA, value);
        }

        private string _ENTREGA_ENDERECO;
        public string ENTREGA_ENDERECO
        {
            get => _ENTREGA_ENDERECO;
            set => SetProperty(ref _ENTREGA_ENDERECO, value);
        }

        private string _ENTREGA_BAIRRO;
        public string ENTREGA_BAIRRO
        {
            get => _ENTREGA_BAIRRO;
            set => SetProperty(ref _ENTREGA_BAIRRO, value);
        }

        private string _ENTREGA_CIDADE;
        public string ENTREGA_CIDADE
        {
            get => _ENTREGA_CIDADE;
            set => SetProperty(ref _ENTREGA_CIDADE, value);
        }

        private string _ENTREGA_UF;
        public string ENTREGA_UF
        {
            get => _ENTREGA_UF;
            set => SetProperty(ref _ENTREGA_UF, value);
        }

        private string _ENTREGA_CEP;
        public string ENTREGA_CEP
        {
            get => _ENTREGA_CEP;
            set => SetProperty(ref _ENTREGA_CEP, value);
        }

        private string _ENTREGA_TELEFONE;
        public string ENTREGA_TELEFONE
        {
            get => _ENTREGA_TELEFONE;
            set => SetProperty(ref _ENTREGA_TELEFONE, value);
        }

        private string _ENTREGA_EMAIL;
        public string ENTREGA_EMAIL
        {
            get => _ENTREGA_EMAIL;
            set => SetProperty(ref _ENTREGA_EMAIL, value);
        }

        private string _ENTREGA_FAX;
        public string ENTREGA_FAX
        {
            get => _ENTREGA_FAX;
            set => SetProperty(ref _ENTREGA_FAX, value);
        }

        #endregion

        private string _OBS;
        public string OBS
        {
            get => _OBS;
            set => SetProperty(ref _OBS, value);
        }

        private string _MOTIVORECUSA;
        public string MOTIVORECUSA
        {
            get => _MOTIVORECUSA;
            set => SetProperty(ref _MOTIVORECUSA, value);
        }

        private bool _SELECTPEDIDOBLOQ;
        public bool SELECTPEDIDOBLOQ
        {
            get => _SELECTPEDIDOBLOQ;
            set => SetProperty(ref _SELECTPEDIDOBLOQ, value);
        }

        private bool _PEDIDOSHOWROOM;
        public bool PEDIDOSHOWROOM
        {
            get => _PEDIDOSHOWROOM;
            set => SetProperty(ref _PEDIDOSHOWROOM, value);
        }

        private string _KMSUSERINFO;
        public string KMSUSERINFO
        {
            get => _KMSUSERINFO;
            set => SetProperty(ref _KMSUSERINFO, value);
        }

        private decimal _FLEXVENDEDOR;
        public decimal FLEXVENDEDOR
        {
            get => _FLEXVENDEDOR;
            set => SetProperty(ref _FLEXVENDEDOR, value);
        }

        /// <summary>
        /// Seller flex plus, when NAOCALCULARFLEXSUPERVISOR is set, the amount the discount or
        /// surcharge moves the total. Example with VALOR_TOTAL of 1000 and DESCONTO of 5: under the
        /// discount label the term is 1000 − 1050 = −50; under a surcharge label it is 1000 − 950 =
        /// +50. When the option is off, only FLEXVENDEDOR is returned.
        /// </summary>
        public decimal FLEXVENDEDORCALCULADO =>
            FLEXVENDEDOR + (NAOCALCULARFLEXSUPERVISOR ? (VALOR_TOTAL - (VALOR_TOTAL * (1m + ((DESCONTO * (DESCONTOLabel == AppResources.Desconto ? 1m : -1m)) / 100m))))
            : 0m);

        public bool NAOCALCULARFLEXSUPERVISOR
        {
            get => NAOCALCULARFLEXSUPERVISOR_FieldSet;
            set 
            { 
                // Only the computed flex depends on this flag, so only that property is announced
                // again.
                if (SetProperty(ref NAOCALCULARFLEXSUPERVISOR_FieldSet, value))
                {
                    RaisePropertyChanged(nameof(FLEXVENDEDORCALCULADO));
                }
            }
        }

        /// <summary>
        /// Defaults to the discount caption. Comparing it with AppResources.Desconto is how the
        /// markup, flex and approval code tell a discount from a surcharge.
        /// </summary>
        private string _DESCONTOLabel = AppResources.Desconto;
        public string DESCONTOLabel
        {
            get => _DESCONTOLabel;
            set 
            { 
                // Switching between discount and surcharge reverses the sign used by every figure
                // computed from the discount, so all three are announced again.
                if (SetProperty(ref _DESCONTOLabel, value))
                {
                    RaisePropertyChanged(nameof(MARKUP_PCUSTO));
                    RaisePropertyChanged(nameof(MARKUP_PREPOSICAO));
                    RaisePropertyChanged(nameof(FLEXVENDEDORCALCULADO));
                }
            }
        }

        #endregion
        #region Visibility Triggers
        /// <summary>
        /// These visibility flags are computed on read from TIPO_PEDIDO and terminal parameters;
        /// nothing here raises their change notifications.
        /// </summary>
        public bool DescontoIsVisible => TIPO_PEDIDO == TipoPedido.Orcamento;
        /// <summary>
        /// The option toggle appears only on a regular quote, and only when the terminal parameter
        /// forcing that option is switched on.
        /// </summary>
        public bool NaoCalculaFlexSupervisorIsVisible => DescontoIsVisible && TerminalParams.Instance.getBoolean(SettingsKeys.ForcarNaoCalcularFlexSupervisor, defaultValue: false);
        public bool CopiarObsIsVisible => TIPO_PEDIDO == TipoPedido.Orcamento;
        /// <summary>
        /// Needs both the terminal setting and a non-empty KMSUSERINFO.
        /// </summary>
        public bool PrepostoIsVisible => TerminalParams.Instance.getBoolean(SettingsKeys.VisibilidadePrepostoPedido, defaultValue: false) && !string.IsNullOrEmpty(KMSUSERINFO);
        public bool CondicaoPagamentoIsVisible
        {
            get
            {
                // Reads a boolean array from the quote configuration parameter. The section shows
                // when either of the flags at positions 6 and 29 is set.
                var configuracao = TerminalParams.Instance.getBooleanArray(SettingsKeys.ConfiguracaoOrcamento);
                return configuracao[6] || configuracao[29];
            }
        }
        #endregion

        public Command AprovarCommand { get; private set; }
        /// <summary>
        /// Approves a regular quote. It checks the discount and applies it to the total, then loads
        /// the quote and its children. If the status and product checks pass, it writes the
        /// approved quote plus a new order copy in one InsertOrReplaceAll. Every early exit
        /// releases the tap lock after its alert.
        /// </summary>
        async void Aprovar_Button_Clicked()
        {
            // Ignores the tap if another one already holds the lock, so a double tap cannot
            // approve twice.
            if (!AcquireTapLock()) { return; }

            Log.AppendLog(string.Format("Pedido {0} - Botão aprovar pressionado.", PEDIDO_ID), "Pedido_Detalhe_Aprovar_Button_Clicked");

            // Signed working copy of the discount. It stays positive for a discount and is negated
            // for a surcharge before it is applied to the total.
            var descontoAuxiliar = DESCONTO;

            // Negative values are refused. A discount is checked against the maximum discount
            // parameter; anything under another label is checked against the maximum surcharge
            // parameter and then negated.
            if (DESCONTO != 0m)
            {
                if (DESCONTO < 0m)
                {
                    Log.AppendLog(string.Format("!!! Aprovação Barrada: {0} !!!", AppResources.ValorDeveSerPositivo), "Pedido_Detalhe_Aprovar_Button_Clicked");
                    await GetPage().DisplayAlert(AppResources.Atencao, AppResources.ValorDeveSerPositivo, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }
                else if (DESCONTOLabel == AppResources.Desconto)
                {
                    if (DESCONTO > TerminalParams.Instance.getDecimal(SettingsKeys.DescontoMaximoPedidos))
                    {
                        Log.AppendLog(string.Format("!!! Aprovação Barrada: {0} !!!", AppResources.DescMaiorPerm), "Pedido_Detalhe_Aprovar_Button_Clicked");
                        await GetPage().DisplayAlert(AppResources.Atencao, AppResources.DescMaiorPerm, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }
                }
                else if (DESCONTO > TerminalParams.Instance.getDecimal(SettingsKeys.AcrescimoMaximoPedidos))
                {
                    Log.AppendLog(string.Format("!!! Aprovação Barrada: {0} !!!", AppResources.AcrescMaiorPerm), "Pedido_Detalhe_Aprovar_Button_Clicked");
                    await GetPage().DisplayAlert(AppResources.Atencao, AppResources.AcrescMaiorPerm, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }
                else descontoAuxiliar *= -1m;
            }

            // Applies the percentage to the total. A total of 1000 becomes 900 with a 10%
            // discount, and 1100 with a 10% surcharge because the working copy is then −10.
            // VALOR_TOTAL's setter does not refresh DESCONTO_VALORFIXO.
            if (descontoAuxiliar != 0m)
                VALOR_TOTAL = VALOR_TOTAL * (1m - (descontoAuxiliar / 100m));

            // If the automatic note parameter is set, it is put in front of the existing note,
            // with a line break only when a note already exists. For example, "A" and "B" give
            // "A\nB".
            var OBSAuxiliar = TerminalParams.Instance.getString(SettingsKeys.OBSAutomaticaPedidosIPI);
            
            if (!string.IsNullOrWhiteSpace(OBSAuxiliar))
            {
                OBS = OBSAuxiliar + (string.IsNullOrWhiteSpace(OBS) ? "" : "\n") + OBS;
            }

            List<SQLiteObject> SQLObjectList = new List<SQLiteObject>();

            var db = Database.GetConnection(false);

            ORCAMENT O;
            IEnumerable<ORCAMENT_PRODUTO> Produtos;
            IEnumerable<ORCAMENT_PARCELA> Parcelas;
            IEnumerable<ORCRESPOSTA> Respostas;

            // The quote and its products, instalments and answers are read under one lock. ToList
            // materialises each query so the rows can be used after the lock is released.
            using (db.Lock("Pedido_Detalhe_Aprovar_Button_Clicked"))
            {
                O = db.Find<ORCAMENT>(this.PEDIDO_ID);
                Produtos = db.Table<ORCAMENT_PRODUTO>().Where(Z => Z.ID_PEDIDO == this.PEDIDO_ID).ToList();
                Parcelas = db.Table<ORCAMENT_PARCELA>().Where(Z => Z.ID_PEDIDO == this.PEDIDO_ID).ToList();
                Respostas = db.Table<ORCRESPOSTA>().Where(Z => Z.ID_PEDIDO == this.PEDIDO_ID).ToList();
            }


            // Approval itself writes status 20, so a quote already at 20 or above is refused. This
            // stops a second approval of the same quote. The message names the quote with the
            // configured nomenclature, or the default quote caption when that parameter is empty.
            if (O.ID_TPPEDIDOSTATUS.ToLong() >= 20)
            {
                Log.AppendLog("Aprovação de pedido inválida.", "Pedido_Detalhe_Aprovar_Button_Clicked");
                var auxiliar = TerminalParams.Instance.getString(SettingsKeys.NomenclaturaPreposto);
                auxiliar = auxiliar == string.Empty ? AppResources.Orcamento : auxiliar;
                await GetPage().DisplayAlert(AppResources.Atencao, string.Format(AppResources.NaoPermNovaAprovOrc, auxiliar), AppResources.Ok);
                ReleaseTapLock();
                return;
            }
            else if (!Produtos.Any())
            {
                Log.AppendLog("Erro ao Aprovar.", "Pedido_Detalhe_Aprovar_Button_Clicked");
                await GetPage().DisplayAlert(AppResources.Atencao, AppResources.ErroAprov, AppResources.Ok);
                ReleaseTapLock();
                return;
            }

            // The values edited on the page are copied onto the quote row before it is cloned, so
            // the order inherits the final date, total, notes and discount.
            O.DATA = this.DATA;
            O.ID_TPPEDIDOSTATUS = 20.ToGuid();
            O.VALOR_TOTAL = this.VALOR_TOTAL;
            O.OBS = this.OBS;
            O.MOTIVORECUSA = this.MOTIVORECUSA;
            // The discount is stored signed: positive for a discount, negative for a surcharge.
            O.DESCONTO = DESCONTOLabel == AppResources.Desconto ? DESCONTO : (DESCONTO * -1m);
            O.NAOCALCULARFLEXSUPERVISOR = NAOCALCULARFLEXSUPERVISOR;
            O.PEDINCOMPLETO = SELECTPEDIDOBLOQ ? 1 : 0;
            O.PEDIDOSHOWROOM = PEDIDOSHOWROOM;
            SQLObjectList.Add(O);
            
            Log.AppendLog("Adicionando aprovação na lista.", "Pedido_Detalhe_Aprovar_Button_Clicked");

            Log.AppendLog("Convertendo ORCAMENTO para Pedido", "Pedido_Detalhe_Aprovar_Button_Clicked");
            PEDIDO P = new PEDIDO();

            // Copies each persisted property of the quote onto the order property with the same
            // name. It skips [Ignore] properties, the Id property and the primary key. Names with
            // no match on PEDIDO are skipped by the null-conditional call. The same pattern is
            // used for products, instalments and answers below.
            foreach (var Prop in typeof(ORCAMENT).GetRuntimeProperties())
            {
                if (Prop.GetCustomAttribute(typeof(IgnoreAttribute)) == null && Prop.Name != "Id" && Prop.GetCustomAttribute(typeof(PrimaryKeyAttribute)) == null)
                {
                    typeof(PEDIDO).GetRuntimeProperty(Prop.Name)
                        ?.SetValue(P, Prop.GetValue(O));
                }
            }
            
            // Marks orders that came from a B2B quote with origin 1.
            if (O.PEDIDO_B2B)
                P.ORIGEM_PEDIDO = 1;
            // The primary key was excluded from the copy. Clearing it and generating a new one
            // makes the order a new row rather than a replacement of an existing one.
            P.PrimaryKey = Guid.Empty;
            P.GeneratePrimaryKey();
            // Clears the status copied from the quote, which was just set to 20, so the order
            // starts without it.
            P.ID_TPPEDIDOSTATUS = Guid.Empty;
            SQLObjectList.Add(P);

            Log.AppendLog(string.Format("Adicionado Orçamento com novo ID : {0}", P.PrimaryKey), "Pedido_Detalhe_Aprovar_Button_Clicked");

            Log.AppendLog(string.Format("Adicionando {0} produtos do Orcamento", Produtos.Count()), "Pedido_Detalhe_Aprovar_Button_Clicked");

            // Each product becomes a new order product with a fresh key, linked to the new order
            // through ID_PEDIDO.
            foreach (ORCAMENT_PRODUTO Op in Produtos)
            {
                PEDIDO_PRODUTO Pp = new PEDIDO_PRODUTO();
                foreach (var Prop in typeof(ORCAMENT_PRODUTO).GetRuntimeProperties())
                {
                    if (Prop.GetCustomAttribute(typeof(IgnoreAttribute)) == null && Prop.Name != "Id" && Prop.GetCustomAttribute(typeof(PrimaryKeyAttribute)) == null)
                    {
                        typeof(PEDIDO_PRODUTO).GetRuntimeProperty(Prop.Name)
                            ?.SetValue(Pp, Prop.GetValue(Op));
                    }
                }
                Pp.PrimaryKey = Guid.Empty;
                Pp.GeneratePrimaryKey();
                Pp.ID_PEDIDO = P.PEDIDO_ID;
                SQLObjectList.Add(Pp);
            }

            Log.AppendLog("Adicionando Parcelas.", "Pedido_Detalhe_Aprovar_Button_Clicked");

            Log.AppendLog(string.Format("Adicionando {0} parcelas do Orcamento", Parcelas.Count()), "Pedido_Detalhe_Aprovar_Button_Clicked");

            // Instalments are cloned the same way and linked to the same new order.
            foreach (ORCAMENT_PARCELA Op in Parcelas)
            {
                PEDIDO_PARCELA Pp = new PEDIDO_PARCELA();
                foreach(var Prop in typeof(ORCAMENT_PARCELA).GetRuntimeProperties())
                {
                    if (Prop.GetCustomAttribute(typeof(IgnoreAttribute)) == null && Prop.Name != "Id" && Prop.GetCustomAttribute(typeof(PrimaryKeyAttribute)) == null)
                    {
                        typeof(PEDIDO_PARCELA).GetRuntimeProperty(Prop.Name)
                            ?.SetValue(Pp, Prop.GetValue(Op));
                    }
                }
                Pp.PrimaryKey = Guid.Empty;
                Pp.GeneratePrimaryKey();
                Pp.ID_PEDIDO = P.PEDIDO_ID;
                SQLObjectList.Add(Pp);
            }

            Log.AppendLog("Convertendo tabelas de resposta.", "Pedido_Detalhe_Aprovar_Button_Clicked");

            Log.AppendLog(string.Format("Adicionando {0} respostas do Orcamento", Respostas.Count()), "Pedido_Detalhe_Aprovar_Button_Clicked");

            // Quote answers are cloned into order answers and linked to the new order.
            foreach (ORCRESPOSTA Or in Respostas)
            {
                PEDRESPOSTA Pr = new PEDRESPOSTA();
                foreach (var Prop in typeof(ORCRESPOSTA).GetRuntimeProperties())
                {
                    if (Prop.GetCustomAttribute(typeof(IgnoreAttribute)) == null && Prop.Name != "Id" && Prop.GetCustomAttribute(typeof(PrimaryKeyAttribute)) == null)
                    {
                        typeof(PEDRESPOSTA).GetRuntimeProperty(Prop.Name)
                            ?.SetValue(Pr, Prop.GetValue(Or));
                    }
                }
                Pr.PrimaryKey = Guid.Empty;
                Pr.GeneratePrimaryKey();
                Pr.ID_PEDIDO = P.PEDIDO_ID;
                SQLObjectList.Add(Pr);
            }

            Log.AppendLog("Inserindo objetos.", "Pedido_Detalhe_Aprovar_Button_Clicked");

            Log.AppendLog(string.Format("Inserindo valores na base de dados. Valores a serem inseridos: {0}", SQLObjectList.Count), "Pedido_Detalhe_Aprovar_Button_Clicked");

            int InsertResult = 0;

            // The quote, the order and all its children are written in a single call, in the order
            // they were added to the list.
            using (db.Lock("Pedido_Detalhe_Aprovar_Button_Clicked"))
                InsertResult = db.InsertOrReplaceAll(SQLObjectList);

            Log.AppendLog(string.Format("Inserção {0}", InsertResult), "Pedido_Detalhe_Aprovar_Button_Clicked");

            // Sync is started only after the insert, so the new rows are there to be sent.
            commerce.Services.DataSync.Instance.Sync();

            // Reloads the order list page while it is still in the navigation stack, before the
            // two pops below remove this page and the one under it.
            RefreshDataSource();
            await GetNavigation().PopAsync();
            await GetNavigation().PopAsync();

            Log.AppendLog("[FIM]", "Pedido_Detalhe_Aprovar_Button_Clicked");
        }

        public Command ReprovarCommand { get; private set; }
        /// <summary>
        /// Refuses a regular quote. It copies the page values onto the quote, sets status 99 and
        /// saves it. For a B2B quote it also creates a refused order copy through
        /// Pedido_Detalhe_AtualizarNoServidor.
        /// </summary>
        async void Reprovar_Button_Clicked()
        {
            if (AcquireTapLock())
            {
                Log.AppendLog("Pressionado.", "Pedido_Detalhe_Reprovar_Button_Clicked");

                var db = Database.GetConnection(false);

                ORCAMENT O;

                using(db.Lock("Pedido_Detalhe_Reprovar_Button_Clicked"))
                    O = db.Find<ORCAMENT>(this.PEDIDO_ID);

                O.DATA = DATA;
                O.ID_TPPEDIDOSTATUS = 99.ToGuid();
                O.VALOR_TOTAL = VALOR_TOTAL;
                O.OBS = OBS;
                O.MOTIVORECUSA = MOTIVORECUSA;
                // Same signed storage of the discount as on approval.
                O.DESCONTO = DESCONTOLabel == AppResources.Desconto ? DESCONTO : (DESCONTO * -1m);

                using(db.Lock("Pedido_Detalhe_Reprovar_Button_Clicked"))
                    db.InsertOrReplace(O);

                // Only B2B quotes get an order record for the refusal. Other quotes are refused by
                // the status change alone.
                if (O.PEDIDO_B2B)
                {
                    IEnumerable<ORCAMENT_PRODUTO> Produtos;
                    using (db.Lock("Pedido_Detalhe_Reprovar_Button_Clicked"))
                        Produtos = db.Table<ORCAMENT_PRODUTO>().Where(Z => Z.ID_PEDIDO == this.PEDIDO_ID);

                    await Pedido_Detalhe_AtualizarNoServidor(O, Produtos, db, false);
                }

                commerce.Services.DataSync.Instance.Sync();
                RefreshDataSource();
                await GetNavigation().PopAsync();
                await GetNavigation().PopAsync();

                Log.AppendLog("[FIM]", "Pedido_Detalhe_Reprovar_Button_Clicked");
            }
        }

        /// <summary>
        /// Builds an order from a quote and its products and writes them in one batch. When aprovar
        /// is false, the order carries status 99, the "Em aberto" text, origin 1, PODEEDITAR 0 and
        /// a note prefixed with the rejection text. When aprovar is true, the order has an empty
        /// status. The products are linked to the order's PrimaryKey.
        /// </summary>
        async Task Pedido_Detalhe_AtualizarNoServidor(ORCAMENT orcamento, IEnumerable<ORCAMENT_PRODUTO> Produtos, Infrastructure.SQLite.SQLiteConnectionWithLock db, bool aprovar)
        {
            List<SQLiteObject> SQLObjectList = new List<SQLiteObject>();

            PEDIDO P = new PEDIDO();

            foreach (var Prop in typeof(ORCAMENT).GetRuntimeProperties())
            {
                if (Prop.GetCustomAttribute(typeof(IgnoreAttribute)) == null && Prop.Name != "Id" && Prop.GetCustomAttribute(typeof(PrimaryKeyAttribute)) == null)
                {
                    typeof(PEDIDO).GetRuntimeProperty(Prop.Name)
                        ?.SetValue(P, Prop.GetValue(orcamento));
                }
            }
            
            // A fresh key, so the order never overwrites an existing row.
            P.PrimaryKey = Guid.Empty;
            P.GeneratePrimaryKey();
            P.ID_TPPEDIDOSTATUS = Guid.Empty;

            if (!aprovar)
            {
                P.ID_TPPEDIDOSTATUS = 99.ToGuid();
                P.STATUS = "Em aberto";
                P.OBS = string.Format("REJEITADO PELO VENDEDOR! MOTIVO: {0}", P.OBS);
                P.ORIGEM_PEDIDO = 1;
                P.PODEEDITAR = 0;
            }
            SQLObjectList.Add(P);

            List<ORCAMENT_PRODUTO> Produtos_Ativos = Produtos.ToList();

            // With no products the alert is shown and the method goes on. The loop below then adds
            // nothing, and only the order header is inserted.
            if (!Produtos_Ativos.Any())
            {
                await GetPage().DisplayAlert(AppResources.Atencao, AppResources.ErroAprov, AppResources.Ok);
            }

            foreach (ORCAMENT_PRODUTO Op in Produtos_Ativos)
            {
                PEDIDO_PRODUTO Pp = new PEDIDO_PRODUTO();
                foreach (var Prop in typeof(ORCAMENT_PRODUTO).GetRuntimeProperties())
                {
                    if (Prop.GetCustomAttribute(typeof(IgnoreAttribute)) == null && Prop.Name != "Id" && Prop.GetCustomAttribute(typeof(PrimaryKeyAttribute)) == null)
                    {
                        typeof(PEDIDO_PRODUTO).GetRuntimeProperty(Prop.Name)
                            ?.SetValue(Pp, Prop.GetValue(Op));
                    }
                }
                Pp.PrimaryKey = Guid.Empty;
                Pp.GeneratePrimaryKey();
                // Links each product to the newly generated order key.
                Pp.ID_PEDIDO = P.PrimaryKey;
                SQLObjectList.Add(Pp);
            }
            
            using (db.Lock("Pedido_Detalhe_Aprovar_Button_Clicked/Servidor"))
                db.InsertOrReplaceAll(SQLObjectList);
        }

        public Command CopiarObsCommand { get; private set; }
        /// <summary>
        /// Appends the note to the refusal reason. A line break goes in front when a reason exists,
        /// and one goes after when the note is not blank. For example, reason "a" and note "b" give
        /// "a\nb\n". When the sender is an Editor it gets focus. When it is a Label and the note is
        /// not empty, the label is hidden.
        /// </summary>
        private void CopiarObs_Button_Clicked(object sender)
        {
            MOTIVORECUSA += (string.IsNullOrWhiteSpace(MOTIVORECUSA) ? "" : "\n") + OBS + (string.IsNullOrWhiteSpace(OBS) ? "" : "\n");
            (sender as Editor)?.Focus();
            if (OBS?.Length > 0 && sender is Label)
            {
                (sender as Label).IsVisible = false;
            }
            // The property is raised explicitly after the change.
            RaisePropertyChanged(nameof(MOTIVORECUSA));
        }

        /// <summary>
        /// The quote type decides which handlers the approve and refuse commands run. For any type
        /// other than the two in the switch, those commands stay null.
        /// </summary>
        public PedidoDetalheVM(TipoPedido Tipo)
        {
            TIPO_PEDIDO = Tipo;

            switch (TIPO_PEDIDO)
            {
                case TipoPedido.Orcamento:
                    AprovarCommand = new Command(Aprovar_Button_Clicked);
                    ReprovarCommand = new Command(Reprovar_Button_Clicked);
                    break;
                case TipoPedido.OrcamentoB2B:
                    AprovarCommand = new Command(Aprovar_Button_Clicked_B2B);
                    ReprovarCommand = new Command(Reprovar_Button_Clicked_B2B);
                    break;
            }

            CopiarObsCommand = new Command(CopiarObs_Button_Clicked);
        }

        /// <summary>
        /// Cancel on the approval page leaves it, approving and refusing nothing.
        /// </summary>
        protected override async void Toolbar_CancelCommand(object args) => await GetNavigation().PopAsync();

        /// <summary>
        /// Approves a B2B quote. It sets status 20 and the refusal text on the quote, saves it,
        /// then writes an order copy with an empty status. It makes no discount check and starts no
        /// sync.
        /// </summary>
        async void Aprovar_Button_Clicked_B2B()
        {
            if (!AcquireTapLock()) { return; }

            var db = Database.GetConnection(false);

            ORCAMENT orcamento;

            using (db.Lock("Pedido_Detalhe_B2B_Aprovar_Button_Clicked"))
                orcamento = db.Find<ORCAMENT>(this.PEDIDO_ID);

            orcamento.ID_TPPEDIDOSTATUS = 20.ToGuid();
            orcamento.MOTIVORECUSA = MOTIVORECUSA;

            IEnumerable<ORCAMENT_PRODUTO> Produtos;
            // The products query is built and the quote is saved under the same lock. Both happen
            // before the order copy is written.
            using (db.Lock("Pedido_Detalhe_B2B_Aprovar_Button_Clicked"))
            {
                Produtos = db.Table<ORCAMENT_PRODUTO>().Where(Z => Z.ID_PEDIDO == this.PEDIDO_ID);
                db.InsertOrReplace(orcamento);
            }

            await Pedido_Detalhe_AtualizarNoServidor(orcamento, Produtos, db, true);

            RefreshDataSource();
            await GetNavigation().PopAsync();
            await GetNavigation().PopAsync();
        }

        /// <summary>
        /// Refuses a B2B quote through the async connection. It only saves status 99 and the
        /// refusal text, and creates no order record.
        /// </summary>
        async void Reprovar_Button_Clicked_B2B()
        {
            if (AcquireTapLock())
            {
                var db = Database.GetAsyncConnection(false);

                ORCAMENT Orcamento = await db.FindAsync<ORCAMENT>(this.PEDIDO_ID);

                Orcamento.ID_TPPEDIDOSTATUS = 99.ToGuid();
                Orcamento.MOTIVORECUSA = MOTIVORECUSA;
                await db.InsertOrReplaceAsync(Orcamento);

                RefreshDataSource();
                await GetNavigation().PopAsync();
                await GetNavigation().PopAsync();

                db = null;
            }
        }

        /// <summary>
        /// Finds the first PedidosPage in the main page's navigation stack and asks its view model
        /// to reload. It does nothing when no such page exists or when its binding context is not a
        /// PedidosViewModel.
        /// </summary>
        public void RefreshDataSource()
        {
            var navList = Application.Current.MainPage.Navigation.NavigationStack.ToList();
            var prevPage = navList?.Find((Page analyze) => analyze is PedidosPage);
            if (prevPage != null && prevPage is PedidosPage)
            {
                if ((prevPage as PedidosPage).BindingContext is PedidosViewModel PVM)
                    PVM.RefreshDataSource();
            }
        }
    }
}
