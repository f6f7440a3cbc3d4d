/*
 * Backs one row of an order list. It holds the summary fields of an order or quote and derives
 * display values from them, such as the status seal image, a sort priority and which action
 * buttons show. The email, approve/reject and cancel commands are wired in the constructor. The
 * email and approve/reject commands guard their work with the base tap lock and release it on each
 * exit path. PedidoDetalhe and Produtos rebuild their data on every read, either from the local
 * SQLite connection under a named lock or, for B2B quotes, from the in-memory lists in
 * PedidosViewModel.Pedidos_B2B; the approve flow reads both before pushing the approval page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

using A;

using Acr.UserDialogs;

using commerce.DB;
using commerce.Infrastructure;
using commerce.Models.Sistema.Pagamentos;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;

using Microsoft.AppCenter.Analytics;

using Nextdata.Extensions;

using Xamarin.Forms;

using static commerce.SQLiteObject;
using commerce.Common;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// TIPO_PEDIDO decides which table or in-memory list the detail and product reads use.
    /// </summary>
    public class PedidoGeral : Base
    {
        public TipoPedido TIPO_PEDIDO { get; set; }
        public Guid ID_PEDIDO { get; set; }
        public Guid ID_VENDEDOR { get; set; }
        public Guid ID_SUPERVISOR { get; set; }
        public Guid ID_TPPEDIDOSTATUS { get; set; }
        public enuAttrib ATTRIB { get; set; }
        /// <summary>
        /// Status as shown for quotes. An Orcamento or OrcamentoB2B with Normal ATTRIB and no
        /// status yet reads as 1.ToGuid(), and one with any other ATTRIB reads as 0.ToGuid(). Every
        /// other order type returns the stored status unchanged.
        /// </summary>
        public Guid ID_TPPEDIDOSTATUS2
        {
            get
            {
                if (this.TIPO_PEDIDO == TipoPedido.Orcamento || this.TIPO_PEDIDO == TipoPedido.OrcamentoB2B)
                {
                    if(this.ATTRIB == enuAttrib.Normal)
                    {
                        if (this.ID_TPPEDIDOSTATUS == Guid.Empty)
                        {
                            return 1.ToGuid();
                        }

                        return ID_TPPEDIDOSTATUS;
                    }
                    return 0.ToGuid();
                }

                return ID_TPPEDIDOSTATUS;
            }
        }
        /// <summary>
        /// Picks the seal from the numeric form of ID_TPPEDIDOSTATUS2, testing top down so the
        /// first match wins. 85 gives Liberado, 35 Atendido, 25 Faturado, exactly 10 Aprovado, 15
        /// Atendido again, 4 Pendente and 0 Orcamento. Anything else, such as 5 or 1, gives
        /// EmAnalise.
        /// </summary>
        public ImageSource ID_TPPEDIDOSTATUS3
        {
            get
            {
                var lID_TPPEDIDOSTATUS = this.ID_TPPEDIDOSTATUS2.ToLong();

                if (lID_TPPEDIDOSTATUS >= 80)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloLiberado);
                }
                else if (lID_TPPEDIDOSTATUS >= 30)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloAtendido);
                }
                else if (lID_TPPEDIDOSTATUS >= 20)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloFaturado);
                }
                else if (lID_TPPEDIDOSTATUS == 10)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloAprovado);
                }
                else if (lID_TPPEDIDOSTATUS > 10)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloAtendido);
                }
                else if (lID_TPPEDIDOSTATUS == 4)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloPendente);
                }
                else if (lID_TPPEDIDOSTATUS == 0)
                {
                    return ImageSource.FromFile(AppConfig.pedidoSeloOrcamento);
                }

                return ImageSource.FromFile(AppConfig.pedidoSeloEmAnalise);
            }
        }
        public DateTime DATA { get; set; }
        public DateTime DATA_FAT { get; set; }
        public string CODIGO { get; set; }
        public Guid ID_CLIENTE { get; set; }
        public string CLIENTE_NOME { get; set; }
        public string CLIENTE_RSOCIAL { get; set; }
        public Guid ID_CLIENTE_HOLDING { get; set; }
        public string CLIENTE_HOLDING { get; set; }
        public long ID_REPRES { get; set; }
        public double VALOR_TOTAL { get; set; }
        public int PODEEDITAR { get; set; }
        public long SINCID { get; set; }
        public Gateway PAGAMENTO_GATEWAY { get; set; }
        public bool PEDIDO_B2B { get; set; }

        /// <summary>
        /// Set when the row is shown inside a modal page. It hides the approve/reject button,
        /// except for B2B quotes, and shows the cancel button.
        /// </summary>
        public bool mbModalPage;

        /// <summary>
        /// Sort rank. An Orcamento ranks 1 from status 20 up and 0 below, and a PedidoPalm is
        /// always 0. Any other type, OrcamentoB2B included, ranks 2 when its status is not in
        /// vTPPEDIDOSTATUS and 1 when it is.
        /// </summary>
        public int PRIORIDADE
        {
            get
            {
                if (this.TIPO_PEDIDO == TipoPedido.Orcamento)
                {
                    if (this.ID_TPPEDIDOSTATUS.ToLong() >= 20)
                    {
                        return 1;
                    }
                    return 0;
                }

                if (this.TIPO_PEDIDO == TipoPedido.PedidoPalm)
                {
                    return 0;
                }
                if (!this.vTPPEDIDOSTATUS.Contains(this.ID_TPPEDIDOSTATUS))
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// Shown only for PedidoAnt with the email option enabled, and only when the status number
        /// appears in the configured list. The list has sStrSep replaced by Constants.S and is
        /// split on commas, so a list reading 20,30 shows the button for status 30 but not 25.
        /// Entries are compared as text and not trimmed, so spaces around them prevent a match.
        /// </summary>
        public bool EmailIsVisible
        {
            get
            {
                if (this.TIPO_PEDIDO == TipoPedido.PedidoAnt && TerminalParams.Instance.getBoolean(AppConfig.enablePedidoEnviarEmail, false))
                {
                    return TerminalParams.Instance.getString(UserConfig.emailStatusEnviarPedido)
                        .Replace(Constants.sStrSep, Constants.S)
                        .Split(',')
                        .Contains(this.ID_TPPEDIDOSTATUS.ToLong().ToString());
                }

                return false;
            }
        }

        public Command EmailCommand { get; private set; }
        /// <summary>
        /// Asks who should receive the order by email, resolves the address, calls the configured
        /// web service and reports the outcome. The seller-only choice sends no address. The client
        /// choices use the client's stored email after confirmation, or one typed in
        /// DigitarEmailPage.
        /// </summary>
        private async void OnEmail(object parameter)
        {
            if (!this.AcquireTapLock())
            {
                return;
            }

            var webService = TerminalParams.Instance.getString(AppConfig.urlWsEnvioEmailPedido);
            string toEmail = string.Empty;

            // Xamarin.Forms returns the text of the pressed button, so tapping Cancelar yields
            // that text rather than null. That text matches no branch below and is stopped by the
            // empty-address check.
            var result = await this.PageCurrent().DisplayActionSheet(commerce.Resources.AppResources.enviarEmail, commerce.Resources.AppResources.Cancelar, null, commerce.Resources.AppResources.emailPedCli, commerce.Resources.AppResources.emailPedVen, commerce.Resources.AppResources.emailPedVenCli);
            if (string.IsNullOrEmpty(result))
            {
                this.ReleaseTapLock();
                return;
            }
            else if (result.Equals(commerce.Resources.AppResources.emailPedCli) || result.Equals(commerce.Resources.AppResources.emailPedVenCli))
            {
                // A missing client record is treated like one with no stored email, through the
                // null-conditional check below.
                var cliente = await commerce.Util.Database.GetAsyncConnection(false).FindAsync<CLIENTE>(this.ID_CLIENTE);

                if (!string.IsNullOrEmpty(cliente?.EMAIL))
                {
                    var resposta = await this.PageCurrent().DisplayActionSheet(commerce.Resources.AppResources.enviarEmailPara + cliente.EMAIL + Constants.sStrInterrog, null, null, commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);
                    if (resposta == commerce.Resources.AppResources.sim)
                    {
                        toEmail = cliente.EMAIL;
                    }
                    else
                    {
                        // The stored address was declined, so the user types another. A null
                        // result from the modal leaves toEmail empty, which ends the flow below.
                        var digitarEmailModal = new DigitarEmailPage();
                        await ((commerce.App)Xamarin.Forms.Application.Current).PushModalAsync(new Xamarin.Forms.NavigationPage(digitarEmailModal));
                        var emailDigitado = await digitarEmailModal.Result();
                        if (emailDigitado != null)
                        {
                            toEmail = emailDigitado;
                        }
                        digitarEmailModal = null;
                    }
                }
                else
                {
                    // No stored email: a yes opens the same typing modal, and a no leaves toEmail
                    // empty.
                    var resposta = await this.PageCurrent().DisplayActionSheet(commerce.Resources.AppResources.semRegistroEmail, null, null, commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);
                    if (resposta == commerce.Resources.AppResources.sim)
                    {
                        var digitarEmailModal = new DigitarEmailPage();
                        await ((commerce.App)Xamarin.Forms.Application.Current).PushModalAsync(new Xamarin.Forms.NavigationPage(digitarEmailModal));
                        var emailDigitado = await digitarEmailModal.Result();
                        if (emailDigitado != null)
                        {
                            toEmail = emailDigitado;
                        }
                        digitarEmailModal = null;
                    }
                }
                cliente = null;
            }
            else if (result.Equals(commerce.Resources.AppResources.emailPedVen))
            {
                toEmail = "";
            }

            // Ends here whenever no address was resolved, including a cancelled modal and a "no"
            // on the missing-e-mail prompt; the seller-only choice goes on with no address.
            if (string.IsNullOrWhiteSpace(toEmail) && !result.Equals(commerce.Resources.AppResources.emailPedVen))
            {
                this.ReleaseTapLock();
                return;
            }

            var tenant = UserConfig.Instance.getString(UserConfig.tenant);
            var user = UserConfig.Instance.getString(UserConfig.user);

            // The seller-plus-client choice uses envelope2. The client-only and seller-only
            // choices use envelope1, the latter with an empty address.
            string envelope = result.Equals(commerce.Resources.AppResources.emailPedVenCli)
                ? Util.Util.envelope2(tenant, user, this.ID_PEDIDO, toEmail)
                : Util.Util.envelope1(tenant, user, this.ID_PEDIDO, toEmail);
            // Only the switch below assigns the final message. Every path that returns before it
            // shows its own alert instead.
            var Result = Constants.S;

            // The loading dialog is disposed on every exit from this block, including the early
            // returns after a connection alert.
            using (var progress = UserDialogs.Instance.Loading(commerce.Resources.AppResources.AguardeElipsis)) {
                string reply = await Util.Util.chamaWebService(webService, envelope);
                if (string.IsNullOrEmpty(reply))
                {
                    UserDialogs.Instance.Alert(commerce.Resources.AppResources.ErrConectarComServidor);
                    this.ReleaseTapLock();
                    return;
                }

                // The reply is expected to be XML whose root text is a status token. A reply that
                // is not XML is handled like an empty one.
                string replyValue;
                try
                {
                    replyValue = XDocument.Parse(reply).Root?.Value;
                }
                catch (System.Xml.XmlException)
                {
                    UserDialogs.Instance.Alert(commerce.Resources.AppResources.ErrConectarComServidor);
                    this.ReleaseTapLock();
                    return;
                }

                // Maps each known status token to a localized message. Any other root text, or a
                // missing root that leaves replyValue null, falls to the generic server-failure
                // message.
                switch (replyValue)
                {
                    case Constants.sStrUserOuSenhaErrado:
                        Result = commerce.Resources.AppResources.ErroUsuarioSenha;
                        break;
                    case Constants.sStrEmailEnviado:
                        Result = commerce.Resources.AppResources.EmailSucesso;
                        break;
                    case Constants.sStrPedidoNaoEncontrado:
                        Result = commerce.Resources.AppResources.PedidoNaoEncontrado;
                        break;
                    case Constants.sStrEmailNaoCadastradoCliente:
                        Result = commerce.Resources.AppResources.EmailNaoCadastradoCliente;
                        break;
                    case Constants.sReplyError2Enviar:
                        Result = commerce.Resources.AppResources.EmailFalhaEnvio;
                        break;
                    case Constants.sStrEmailErrado:
                        Result = commerce.Resources.AppResources.EmailInvalido;
                        break;
                    case Constants.sStrVendNaoInformadoEmail:
                        Result = commerce.Resources.AppResources.EmailNaoEspecificadoVendedor;
                        break;
                    default:
                        Result = commerce.Resources.AppResources.FalhaConectarServidor;
                        break;
                }
            }

            await this.PageCurrent().DisplayAlert(AppResources.Email, Result, AppResources.Ok);
            this.ReleaseTapLock();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so an OrcamentoB2B row is always visible, even in a
        /// modal page. Other rows need all of these: not modal, the approval option on, type
        /// Orcamento, status below 10, and the current user's id as a Guid equal to ID_SUPERVISOR.
        /// </summary>
        public bool AprovarReprovarIsVisible
        {
            get
            {
                return !this.mbModalPage
                && TerminalParams.Instance.getBoolean(AppConfig.approveOrNotEnabled, false) && this.TIPO_PEDIDO == TipoPedido.Orcamento && this.ID_TPPEDIDOSTATUS.ToLong() < 10
                && this.ID_SUPERVISOR == TerminalParams.Instance.getLong(TerminalParams.ID_USUARIO).ToGuid()
                || this.TIPO_PEDIDO == TipoPedido.OrcamentoB2B;
            }
        }
        public decimal PrecoCustoPerc
        {
            get
            {
                return Decimal.MinusOne;
            }
        }

        public Command AprovarReprovarCommand { get; private set; }
        /// <summary>
        /// Runs from the approve/reject button. The B2B path reads the parameter as the tapped
        /// row's PedidoGeral; the other paths use this instance.
        /// </summary>
        private async void OnAprovarReprovar(object arg)
        {
            if (!this.AcquireTapLock())
            {
                return;
            }

            bool sendToServer = false;

            // B2B quotes get an action sheet with approve and with move-to-cancelled, whose label
            // embeds the configured cancelled-status name. The cancel choice is detected by that
            // name appearing in the chosen text, and it is tested before approve.
            if ((arg as PedidoGeral)?.TIPO_PEDIDO == TipoPedido.OrcamentoB2B)
            {
                string statusCancelado = ((string)TerminalParams.Instance.getString(AppConfig.orcamentoB2BStatusCancelado));

                var result = await this.PageCurrent().DisplayActionSheet(commerce.Resources.AppResources.OrcamentoB2B, commerce.Resources.AppResources.Cancelar, null, commerce.Resources.AppResources.Aprovar, string.Format (commerce.Resources.AppResources.BaixarPara, statusCancelado));

                // -10 marks that no update was made, for instance after Cancelar, and then no
                // result alert is shown. A return of 1 from UpdateOrderStatus shows success, 0 the
                // approval error, and any other value the network error text.
                int retVal = -10;
                if (result != null && result.Contains(statusCancelado))
                {
                    sendToServer = true;
                    retVal = await B2BService.UpdateOrderStatus((arg as PedidoGeral).ID_PEDIDO, (long)AppConstant.EnumTPPEDIDOSTATUS.CANCELADO, (arg as PedidoGeral).SINCID, string.Format(AppConfig.orcamentoB2BMotivoCancelamento, DateTime.Now));
                }
                else if (result != null && result == commerce.Resources.AppResources.Aprovar)
                {
                    retVal = await B2BService.UpdateOrderStatus((arg as PedidoGeral).ID_PEDIDO, (long)AppConstant.EnumTPPEDIDOSTATUS.APROVADO, (arg as PedidoGeral).SINCID, string.Format(AppConfig.orcamentoB2BMotivoAprovacao, DateTime.Now));
                }
                if (retVal != -10)
                {
                    if (retVal == 1)
                    {
                        // Only a cancellation sets sendToServer, so only it shows the message
                        // asking the user to synchronize with the configured B2B service.
                        if (sendToServer)
                        {
                            await this.PageCurrent().DisplayAlert(commerce.Resources.AppResources.OrcamentoB2B, string.Format(commerce.Resources.AppResources.SincronizeDadosPedidoB2B, TerminalParams.Instance.getString(AppConfig.orcamentoB2BService)), commerce.Resources.AppResources.Ok);
                        }
                        else
                        {
                            await this.PageCurrent().DisplayAlert(commerce.Resources.AppResources.OrcamentoB2B, commerce.Resources.AppResources.OperacaoRealizadaComSucesso, commerce.Resources.AppResources.Ok);
                        }
                    }
                    else if (retVal == 0)
                    {
                        await this.PageCurrent().DisplayAlert(commerce.Resources.AppResources.OrcamentoB2B, commerce.Resources.AppResources.ErroAprovacaoB2B, commerce.Resources.AppResources.Ok);
                    }
                    else
                    {
                        await this.PageCurrent().DisplayAlert(commerce.Resources.AppResources.OrcamentoB2B, commerce.Resources.AppResources.ErroAprovacaoB2BRede, commerce.Resources.AppResources.Ok);
                    }
                }
            }
            else if (this.ID_TPPEDIDOSTATUS.ToLong() >= 20)
            {
                string labelOrcamento2 = TerminalParams.Instance.getString(AppConfig.nomeOrcamentoEditar);
                labelOrcamento2 = labelOrcamento2 == Constants.S ? commerce.Resources.AppResources.Orcamento : labelOrcamento2;
                await this.PageCurrent().DisplayAlert(commerce.Resources.AppResources.Atencao, string.Format(commerce.Resources.AppResources.NaoPermNovaAprovOrc, labelOrcamento2), commerce.Resources.AppResources.Ok);
                this.ReleaseTapLock();
                return;
            }
            else
            {
                // Produtos runs a database query on every read, so it is checked here once before
                // navigating. PedidoDetalhe is null when the header record is missing.
                if (this.Produtos == null || this.Produtos.Length == 0 || this.PedidoDetalhe == null)
                {
                    await this.PageCurrent().DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.ErroAprov, commerce.Resources.AppResources.Ok);

                    this.ReleaseTapLock();
                    return;
                }

                // PedidoDetalhe is also rebuilt on every read, so this log line and the push below
                // each repeat its database lookups.
                Log.AppendLog(string.Format(AppResources.AberturaFormAprov, this.PedidoDetalhe.PEDIDO_ID), commerce.Resources.AppResources.AprovReprov, Constants.sStrNomeArquivo, 1106);

                await this.PageCurrent().PushAsync(PageName.Orcamentos_AprovaPage, this.PedidoDetalhe);
            }

            this.ReleaseTapLock();
        }

        /// <summary>
        /// Status ids parsed in the constructor from the vTPPEDIDOSTATUS_BLOQ setting. PRIORIDADE
        /// ranks a non-quote, non-Palm row 1 when its status is in this list.
        /// </summary>
        internal List<Guid> vTPPEDIDOSTATUS
        {
            get
            {
                return this._vTPPEDIDOSTATUS;
            }
            set
            {
                this._vTPPEDIDOSTATUS = value;
            }
        }

        private List<Guid> _vTPPEDIDOSTATUS = new List<Guid>();

        public PedidoGeral()
        {
            this.AprovarReprovarCommand = new Command(OnAprovarReprovar);
            this.EmailCommand = new Command(OnEmail);
            this.CancelarCommand = new Command(OnCancelar);

            // Entries that do not parse as long are dropped before conversion. A setting of
            // 20,abc,30 keeps 20 and 30 as Guids, and an empty setting gives an empty list.
            var lAppConfig_vTPPEDIDOSTATUS_BLOQ = TerminalParams.Instance.getString(AppConfig.vTPPEDIDOSTATUS_BLOQ).Split(',');
            long iaux = 0;
            this.vTPPEDIDOSTATUS = lAppConfig_vTPPEDIDOSTATUS_BLOQ.Where(w => long.TryParse(w, out iaux)).Select(s => long.Parse(s).ToGuid()).ToList();
        }

        /// <summary>
        /// Builds a new PedidoDetalheVM on each read from the stored header, the client and lookup
        /// tables. The header comes from the table matching TIPO_PEDIDO, or from the in-memory list
        /// for B2B quotes, and an unknown type throws. When no header is found it logs an analytics
        /// event and returns null.
        /// </summary>
        public PedidoDetalheVM PedidoDetalhe
        {
            get
            {
                PEDIDO lPEDIDO = null;
                CLIENTE lCLIENTE = null;
                CLIENTE_INAT lCLIENTE_INAT = null;
                var db = commerce.Util.Database.GetConnection(false);
                // The header and client reads share one named lock. An inactive client is looked
                // up only when no active one exists.
                using (db.Lock(nameof(PedidoDetalhe)))
                {
                    switch (this.TIPO_PEDIDO)
                    {
                        case TipoPedido.PedidoPalm:
                            lPEDIDO = db.Find<PEDIDO>(this.ID_PEDIDO);
                            break;
                        case TipoPedido.PedidoAnt:
                            lPEDIDO = db.Find<PEDIDO_ANT>(this.ID_PEDIDO);
                            break;
                        case TipoPedido.PedidoPnd:
                            lPEDIDO = db.Find<PEDIDO_PND>(this.ID_PEDIDO);
                            break;
                        case TipoPedido.Orcamento:
                            lPEDIDO = db.Find<ORCAMENT>(this.ID_PEDIDO);
                            break;
                        case TipoPedido.OrcamentoB2B:
                            lPEDIDO = PedidosViewModel.Pedidos_B2B.ORCAMENTOS.Find(f => f.PEDIDO_ID == this.ID_PEDIDO);
                            break;
                        default:
                            throw new Exception(AppResources.indefinidoTipoPed);
                    }

                    lCLIENTE = db.Find<CLIENTE>(this.ID_CLIENTE);
                    if (lCLIENTE == null)
                    {
                        lCLIENTE_INAT = db.Find<CLIENTE_INAT>(this.ID_CLIENTE);
                    }
                }

                // Sent as the record-status value of the not-found event, together with the order
                // id, its type and the current stack trace.
                string msg = "O registro do pedido não foi encontrado.";
                if (lPEDIDO == null)
                {
                    Analytics.TrackEvent(AppResources.pedidoNaoEncontrado, new Dictionary<string, string> { { AppResources.statusRegistro, msg }, { nameof(this.ID_PEDIDO), this.ID_PEDIDO.ToString() }, { nameof(TIPO_PEDIDO), TIPO_PEDIDO.ToString() }, { nameof(Environment.StackTrace), Environment.StackTrace } });
                    return null;
                }

                var pedDetaVM = new PedidoDetalheVM(this.TIPO_PEDIDO) { Title = this.Title, SELECTPEDIDOBLOQ = lPEDIDO.PEDINCOMPLETO == 1, PEDIDOSHOWROOM = lPEDIDO.PEDIDOSHOWROOM, KMSUSERINFO = lPEDIDO.KMSUSERINFO, PEDIDO_ID = lPEDIDO.PEDIDO_ID };
                pedDetaVM.CODIGO = lPEDIDO.CODIGO ?? AppResources.ND;
                pedDetaVM.DATA = lPEDIDO.DATA;
                // Description fields fall back in order: the active lookup table, then the
                // inactive table where one exists, then the ND text.
                pedDetaVM.ESTOQUELOC = (string)commerce.Util.Database.GetPropertyValueFromId<ESTOQUELOC>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_ESTOQUELOC, false) ?? (string)commerce.Util.Database.GetPropertyValueFromId<ESTOQUELOC_INAT>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_ESTOQUELOC, false) ?? AppResources.ND;
                pedDetaVM.CLIENTE_CODIGO = lCLIENTE?.CODIGO ?? lCLIENTE_INAT?.CODIGO ?? AppResources.ND;
                // Name and corporate name prefer the text stored on the order itself over the
                // current client record.
                pedDetaVM.CLIENTE_NOME = lPEDIDO.NOMECLIENTE ?? lCLIENTE?.NOME ?? lCLIENTE_INAT?.NOME ?? AppResources.ND;
                pedDetaVM.CLIENTE_RSOCIAL = lPEDIDO.RSOCIALCLIENTE ?? lCLIENTE?.RSOCIAL ?? lCLIENTE_INAT?.RSOCIAL ?? AppResources.ND;
                pedDetaVM.CLIENTE_HOLDING = lCLIENTE?.ID_HOLDING_NOME ?? AppResources.ND;
                pedDetaVM.CLIENTE_CIDADE = lCLIENTE?.CIDADE ?? lCLIENTE_INAT?.CIDADE ?? AppResources.ND;
                pedDetaVM.CLIENTE_ESTADO = (string)commerce.Util.Database.GetPropertyValueFromId<UF>(AppConfig.poupancaTopCamposEstados, lCLIENTE?.ID_UF ?? lCLIENTE_INAT?.ID_UF ?? Guid.Empty, false) ?? AppResources.ND;
                pedDetaVM.CLIENTE_CATCLI = (string)commerce.Util.Database.GetPropertyValueFromId<CATCLIENTE>(AppConfig.poupancaTopCamposLojasEstoques, lCLIENTE?.ID_CATCLI ?? lCLIENTE_INAT?.ID_CATCLI ?? Guid.Empty, false) ?? AppResources.ND;
                pedDetaVM.REPRES = (string)commerce.Util.Database.GetPropertyValueFromId<REPRES>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_REPRES, false) ?? AppResources.ND;
                pedDetaVM.DATA_FAT = lPEDIDO.DATA_FAT;
                pedDetaVM.STATUS = lPEDIDO.STATUS;
                pedDetaVM.TABPRECO = (string)commerce.Util.Database.GetPropertyValueFromId<TABPRECO>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_TABPRECO, false) ?? AppResources.ND;
                pedDetaVM.CONDPGTO = string.IsNullOrEmpty(lPEDIDO.CONDPGTO) ? (string)commerce.Util.Database.GetPropertyValueFromId<COND_PGTO>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_COND_PGTO, false) ?? AppResources.ND : lPEDIDO.CONDPGTO;
                pedDetaVM.PORTADOR = (string)commerce.Util.Database.GetPropertyValueFromId<PORTADOR>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_PORTADOR, false) ?? AppResources.ND;
                pedDetaVM.VENDEDOR = (string)commerce.Util.Database.GetPropertyValueFromId<VENDEDOR>(AppConfig.poupancaTopCamposEstados, lPEDIDO.ID_VENDEDOR, false) ?? AppResources.ND;
                pedDetaVM.DESCONTO = lPEDIDO.DESCONTO;
                pedDetaVM.IPI = lPEDIDO.VALOR_IPI;
                pedDetaVM.VALOR_TOTAL = lPEDIDO.VALOR_TOTAL;
                pedDetaVM.VALOR_TOTAL_ITENS = lPEDIDO.VALOR_TOTAL_ITENS;
                pedDetaVM.VALOR_TOTAL_NF = lPEDIDO.VALOR_TOTAL_NF;
                pedDetaVM.VALOR_TOTAL_PCUSTO = lPEDIDO.VALOR_TOTAL_PCUSTO;
                pedDetaVM.VALOR_TOTAL_PREPOSICAO = lPEDIDO.VALOR_TOTAL_PREPOSICAO;
                // Markup is total divided by cost, minus one: a total of 150 on a cost of 100
                // gives 0.5. A cost of zero or less gives 0 and avoids dividing by zero.
                pedDetaVM.MARKUP_PCUSTO = lPEDIDO.VALOR_TOTAL_PCUSTO > 0M
                    ? (lPEDIDO.VALOR_TOTAL / lPEDIDO.VALOR_TOTAL_PCUSTO) - 1
                    : 0M;
                pedDetaVM.MARKUP_PREPOSICAO = lPEDIDO.VALOR_TOTAL_PREPOSICAO > 0M
                    ? (lPEDIDO.VALOR_TOTAL / lPEDIDO.VALOR_TOTAL_PREPOSICAO) - 1
                    : 0M;
                pedDetaVM.COMISSAO = lPEDIDO.COMISSAO;
                pedDetaVM.FLEX = lPEDIDO.FLEX;
                pedDetaVM.OBS = lPEDIDO.OBS;
                pedDetaVM.TRANSPORTADORA = (string)commerce.Util.Database.GetPropertyValueFromId<TRANSP>(AppConfig.poupancaTopCamposEstados, lPEDIDO.ID_TRANSP, false) ?? AppResources.ND;
                pedDetaVM.FRETE = (string)commerce.Util.Database.GetPropertyValueFromId<FRETE>(AppConfig.poupancaTopCamposLojasEstoques, lPEDIDO.ID_FRETE, false) ?? AppResources.ND;
                pedDetaVM.ENTREGA_DATA = lPEDIDO.DATA_ENT;
                pedDetaVM.ENTREGA_ENDERECO = lPEDIDO.ENDERECO_ENT;
                pedDetaVM.ENTREGA_BAIRRO = lPEDIDO.BAIRRO_ENT;
                pedDetaVM.ENTREGA_CIDADE = lPEDIDO.CIDADE_ENT;
                pedDetaVM.ENTREGA_UF = (string)commerce.Util.Database.GetPropertyValueFromId<UF>(AppConfig.descriptionField, lPEDIDO.ID_UF_ENT, false) ?? AppResources.ND;
                pedDetaVM.ENTREGA_CEP = lPEDIDO.CEP_ENT;
                pedDetaVM.ENTREGA_TELEFONE = lPEDIDO.TELEFONE_ENT;
                pedDetaVM.ENTREGA_EMAIL = lPEDIDO.EMAIL_ENT;
                pedDetaVM.ENTREGA_FAX = lPEDIDO.FAX_ENT;
                // FLEXVENDEDOR falls back to 0 when no seller or no FLEX value comes back.
                pedDetaVM.FLEXVENDEDOR = db.FindOrCreate<VENDEDOR>(lPEDIDO.ID_VENDEDOR)?.FLEX ?? 0M;

                return pedDetaVM;
            }
        }

        /// <summary>
        /// Product lines of the order, read again on each access. B2B quotes come from the
        /// in-memory list, matched on Item17 against ID_PEDIDO. Other types come from a SQL query
        /// on the product table for the order type.
        /// </summary>
        public Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid>[] Produtos
        {
            get
            {
                if (this.TIPO_PEDIDO == TipoPedido.OrcamentoB2B)
                {
                    // New tuples are built, so the later edits to Item7 and Item11 change copies
                    // and not the entries of the shared B2B list.
                    var produtosOrcamentoB2BCP = PedidosViewModel.Pedidos_B2B.ORCAMENTOS_PRODUTOS
                        .Where(p => p.Item17 == this.ID_PEDIDO)
                        .Select(p => new Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid>(p.Item1, p.Item2, p.Item3, p.Item4, p.Item5, p.Item6, p.Item7, p.Item8, p.Item9, p.Item10, p.Item11, p.Item12, p.Item13, p.Item14, p.Item15, p.Item16, p.Item17, p.Item18, p.Item19))
                        .ToArray();

                    foreach (var produtoOrcamentoB2B in produtosOrcamentoB2BCP)
                    {
                        // Item7 becomes the grade and price text built from Item13 to Item16, or
                        // ND. Item11 then becomes a photo path.
                        produtoOrcamentoB2B.Item7 = ProdutoDetalheDescricaoPolicitaEGradeIsVisibleFoto(produtoOrcamentoB2B.Item13, produtoOrcamentoB2B.Item14, produtoOrcamentoB2B.Item15, produtoOrcamentoB2B.Item16) ?? AppResources.ND;
                        ProdutoDetalheFotoFromURI(produtoOrcamentoB2B);
                    }

                    return produtosOrcamentoB2BCP;
                }

                // Indexed by the numeric value of TIPO_PEDIDO minus one. Value 1 selects
                // PEDIDO_PRODUTO, and value 5 selects the repeated ORCAMENT_PRODUTO entry.
                var tableName = new string[] { nameof(PEDIDO_PRODUTO), nameof(PEDIDO_PRODUTO_ANT), nameof(PEDIDO_PRODUTO_PND), nameof(ORCAMENT_PRODUTO), nameof(ORCAMENT_PRODUTO) };
                const string marcadorFoto = "__foto__";
                // Combining with a marker and then removing it yields the folder with its trailing
                // separator: a folder fotos gives fotos/ where paths use slashes. Single quotes
                // are then doubled so the prefix can sit inside a SQL literal.
                string prefixoFoto = Path.Combine(AppConfig.Instance[AppConfig.pedidoFotoProdutoFolder], marcadorFoto)
                    .Replace(marcadorFoto, string.Empty);
                string prefixoFotoSql = prefixoFoto.Replace("'", "''");
                // In the query, {7} is the product table, {3} the photo-folder prefix removed from
                // stored photo paths, and {0} and {5} the ND text. The order id is bound through
                // the ? parameter. Each stock COALESCE wraps a sum, so a product missing from
                // either stock table reports 0.
                var script = string.Format(@"
SELECT 
    {7}.PROD
    ,COALESCE(PROD16.DESCRICAO, {7}.PRODUTO, '') PRODUTO
    ,COALESCE(CATEG.DESCRICAO, '{0}') CATEGORIA
    ,{7}.QTD
    ,{7}.PRECO
    ,{7}.VALOR_TOTAL
    ,REPLACE(COALESCE(PROD17.FOTO, PROD_INAT.FOTO, ''), '{3}', '') FOTO
    ,COALESCE(EST.QTDE_ATUAL + EST_INAT.QTDE_ATUAL, 0) ESTOQUE
    ,COALESCE(EST.QTDE_DISPO + EST_INAT.QTDE_DISPO, 0) ESTOQUE_DISPO
    ,COALESCE(EST.QTDE_RESERV + EST_INAT.QTDE_RESERV, 0) ESTOQUE_RESERV
    ,{7}.REFCLIENTE
    ,{7}.VEND
    ,{7}.ID_TABELA_PRECO
    ,{7}.PEDIDO_ID
    ,{7}.ID_CATSCRIPT 
FROM {7}
LEFT JOIN PRODUTO PROD16 ON PROD16.PROD = {7}.PROD
left join FOTOPROD on user_id = {7}.USER_ID
left join PRODUTO PROD17 on PROD17.PROD = {7}.PROD and substr(substr(PROD17.FOTO, 0, (instr(PROD17.FOTO, '.')<>0)*instr(PROD17.FOTO, '.') + ((instr(PROD17.FOTO, '.')=0)*length(PROD17.FOTO)+1)), 11, 5) = '{5}' and (LENGTH(PROD17.FOTO) < 20 or substr(PROD17.FOTO, 13, 4) = 'CATS')
LEFT JOIN ESTOQPROD EST ON EST.USER_ID = {7}.USER_ID
LEFT JOIN ESTOQPROD_INAT EST_INAT ON EST_INAT.ID_PRODUTO = {7}.ID_PRODUTO
LEFT JOIN PRODUTO_INAT PROD_INAT ON PROD_INAT.PROD = {7}.PROD
LEFT JOIN CATS CATEG ON CATEG.ID_CATS = {7}.ID_CATS
WHERE {7}.PEDIDO_ID = ?
ORDER BY 
    CASE WHEN fotoprod.foto LIKE '%\_Prio%'
        THEN 0
        else CASE WHEN FOTOPROD.FOTO LIKE '%DETALHES_%'
            THEN 1 --ORDINALIDADE FOTO(1)
            else 100
            END
        END
    ,{7}.ID_GRADE2 / 1, {7}.ID_GRADE2 % 1
",
                    commerce.Resources.AppResources.ND, commerce.Resources.AppResources.ND, commerce.Resources.AppResources.ND
                    , prefixoFotoSql, prefixoFotoSql
                    , commerce.Resources.AppResources.ND, commerce.Resources.AppResources.ND
                    , tableName[(int)this.TIPO_PEDIDO - 1]
                    );
                Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid>[] lProdutos = null;
                var db = commerce.Util.Database.GetConnection(false);
                using (db.Lock(AppResources.getProdOrc))
                {
                    // The rows are turned into an array while the named lock is still held.
                    lProdutos = db.Query<Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid>>(script, this.ID_PEDIDO).ToArray();
                }
                foreach (var item in lProdutos)
                {
                    // Grade text wins. Otherwise the queried Item7 is kept, and ND is used when
                    // that is null too.
                    item.Item7 = ProdutoDetalheDescricaoPolicitaEGradeIsVisibleFoto(item.Item13, item.Item14, item.Item15, item.Item16) ?? item.Item7 ?? AppResources.ND;
                }

                return lProdutos;
            }
        }

        /// <summary>
        /// Builds an item's grade and price text from two §-separated lists. With ID_GRADE1 zero
        /// nothing is appended. Otherwise the one-based entries ID_GRADE1 and, when non-zero,
        /// ID_GRADE2 of TABPRECO_PRECO_DE are joined by sStrVirg. Then sStrParent and each positive
        /// price of TABPRECO_PRECO, formatted by ValoresProdutoMask, are appended. Null is returned
        /// when the text is empty.
        /// </summary>
        private string ProdutoDetalheDescricaoPolicitaEGradeIsVisibleFoto(string TABPRECO_PRECO, string TABPRECO_PRECO_DE, int ID_GRADE1, int ID_GRADE2)
        {
            string gradeText = Constants.S;
            const string todosSeparador = "§";

            if (ID_GRADE1 != 0)
            {
                if (!string.IsNullOrEmpty(TABPRECO_PRECO_DE))
                {
                    string[] listaPrecoDe = TABPRECO_PRECO_DE.Split(Convert.ToChar(todosSeparador));

                    // Both grades must fall within the list; a zero ID_GRADE2 means the item has
                    // only the first grade.
                    if (listaPrecoDe.Length >= Math.Max(ID_GRADE1, ID_GRADE2))
                    {
                        // With P§M§G, ID_GRADE1 2 and ID_GRADE2 3, the second and third entries
                        // are added. With ID_GRADE1 4 the length check fails and no grade is
                        // added.
                        gradeText += listaPrecoDe[ID_GRADE1 - 1];
                        if (ID_GRADE2 != 0)
                        {
                            gradeText += !string.IsNullOrEmpty(gradeText) ? Constants.sStrVirg : Constants.S;
                            gradeText += listaPrecoDe[ID_GRADE2 - 1];
                        }
                    }
                }

                if (!string.IsNullOrEmpty(TABPRECO_PRECO))
                {
                    gradeText += Constants.sStrParent;

                    var listaPreco = TABPRECO_PRECO.Split(Convert.ToChar(todosSeparador));

                    if (listaPreco != null)
                    {
                        foreach (string preco in listaPreco)
                        {
                            // Prices are parsed in invariant culture, so 10.5 reads as ten and a
                            // half. Zero or negative prices are skipped. An entry that is not a
                            // number throws FormatException out through the Produtos getter.
                            Double valPreco = Convert.ToDouble(preco, CultureInfo.InvariantCulture);
                            if (valPreco > 0)
                            {
                                gradeText += string.Format(commerce.Resources.AppResources.ValoresProdutoMask, valPreco);
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(gradeText))
            {
                return gradeText;
            }
            return null;
        }

        /// <summary>
        /// Replaces Item11, a photo name, in place with its path in the product-photo folder plus
        /// the uriFotoProdSufixFormat suffix. An empty name gives the no-photo image instead. So
        /// does a failure while building the path, which is logged.
        /// </summary>
        private void ProdutoDetalheFotoFromURI(Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid> _object)
        {
            string fotoPath = commerce.Resources.AppResources.imgDestaqueSemFotoPoupanca;
            if (!string.IsNullOrEmpty(_object.Item11))
            {
                try
                {
                    string fotoProdName = _object.Item11 + commerce.Resources.AppResources.uriFotoProdSufixFormat;
                    fotoPath = Path.Combine(AppConfig.Instance[AppConfig.pedidoFotoProdutoFolder], fotoProdName);
                }
                catch (Exception ex)
                {
                    Log.AppendError(ex.Message, AppResources.Infra_SQLite_ExecutaRotina, Constants.sStrNomeArquivo, 1419);
                }
            }
            _object.Item11 = fotoPath;
        }

        /// <summary>
        /// Only modal instances show the cancel button, whose command closes that modal.
        /// </summary>
        public bool CancelarIsVisible
        {
            get
            {
                return this.mbModalPage;
            }
        }

        private Command m_CancelarCommand;
        public Command CancelarCommand
        {
            get
            {
                return this.m_CancelarCommand;
            }
            set
            {
                this.m_CancelarCommand = value;
            }
        }
        /// <summary>
        /// Closes the modal page this row was shown in.
        /// </summary>
        private async void OnCancelar(object parameter)
        {
            await this.PopModalAsync();
        }
    }
}
