/*
 * Backs the order-closing screen for one sub-order. It shows the sub-order's discount, purchase
 * order, seller, supervisor, notes and totals, and uses configuration flags to decide which rows
 * are visible. Change events from several model objects are re-raised here so bound fields
 * refresh. The row commands open option pages. Grava checks the permitted-hours and lunch-hour
 * rules and validates the order, then runs any payment gateway, stamps the signature image, saves
 * and discards the working instance. It then runs the post-save steps and returns to the main
 * page, and can also start a sync.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Models.Sistema;
using commerce.Models.Sistema.Pagamentos;
using commerce.Models.Sistema.Pagamentos.Moip.V2.Model;
using commerce.Pages.Pedidos;
using commerce.Pages.Sistema;
using commerce.Pages.Sistema.Payment;
using commerce.Resources;
using commerce.Services;
using commerce.ViewModels.Sistema;
using Nextdata.Extensions;
using Nextdata.Extensions.Tasks;
using SignaturePad.Forms;
using SkiaSharp;
using Xamarin.Forms;
using A;
using commerce.Common;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// Keeps one sub-order reference taken at construction, while many rows read and write
    /// S.Instance directly. Only the Ok/Gravar flags hold their own state; every other getter
    /// re-reads its source on each access.
    /// </summary>
    public class PedidoFechamento : Base
    {
        /// <summary>
        /// AppConfig key shared by the closing-hours warning and the lunch-hour warning. This class
        /// only ever sets it to true, so once either warning has been shown, neither is shown again
        /// from here.
        /// </summary>
        private const string AvisoLiberacaoExibidoKey = "AvisoLiberacaoExibido";

        private PedidoSubpedido SubPedido;

        /// <summary>
        /// Set by the owner of the signature pad. When it is null, or when it returns a null
        /// stream, Grava saves without a signature image.
        /// </summary>
        internal Func<SignatureImageFormat, ImageConstructionSettings, Task<Stream>> ObterImagemAssinaturaAsync;

        /// <summary>
        /// With the default argument, the sub-order stored under key 1 in S.Instance.H() is the one
        /// bound.
        /// </summary>
        internal PedidoFechamento(int SubPedidoID = 1)
        {
            // Looked up once, so every sub-order-based property and command below works on this
            // same object.
            SubPedido = S.Instance.H()[SubPedidoID];

            // Each command wraps an async void handler, and each handler begins by taking the tap
            // lock.
            FaturamentoCommand = new Command(Faturamento);
            EntregaCommand = new Command(Entrega);
            TransporteCommand = new Command(Transporte);
            DescontoGrpCommand = new Command(DescontoGrp);
            GravaCommand = new Command(Grava);
            TotaisCommand = new Command(Totais);

            // Observa alterações em properties no model
            S.Instance.PropertyChanged += this.PropertyChanged;
            S.Instance.OpcoesDeEntrega.PropertyChanged += this.PropertyChanged;
            S.Instance.OpcoesDeTransporte.PropertyChanged += this.PropertyChanged;

            // Subscribing before CalculaTotal means any notifications the recalculation raises on
            // these objects are already forwarded to the screen.
            S.Instance.Totais.PropertyChanged += this.PropertyChanged;
            S.Instance.CalculaTotal();

            SubPedido.PropertyChanged += this.PropertyChanged;
            SubPedido.OpcoesDeFaturamento().PropertyChanged += this.PropertyChanged;
            SubPedido.Negociacao().PropertyChanged += this.PropertyChanged;
        }

        /// <summary>
        /// Re-raises each event under the same property name, so a view-model property named like
        /// the model's refreshes with it. For example, a TotalFinal change on the sub-order's
        /// Negociacao refreshes TotalFinal here.
        /// </summary>
        private void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.NotifyPropertyChanged(e.PropertyName);
            // When the billing options object on S.Instance changes, the Gravar/Ok button flags
            // are announced again as well.
            if (e.PropertyName == nameof(S.Instance.OpcoesDeFaturamento))
            {
                NotifyPropertyChanged(nameof(GravarIsVisible));
                NotifyPropertyChanged(nameof(OkIsVisible));
            }            
        }

        /// <summary>
        /// Read on every access, so it always follows the sub-order's current billing options.
        /// </summary>
        public PedidoOpcoesDeFaturamento OpcoesDeFaturamento => SubPedido.OpcoesDeFaturamento();

        public ICommand FaturamentoCommand { get; private set; }
        /// <summary>
        /// Opens the billing options page modally for this sub-order. The lock is released only
        /// after the push task finishes.
        /// </summary>
        private async void Faturamento(object o)
        {

            if (!AcquireTapLock()) return;

            PedidoOptFaturamento PedidoOptFaturamento = new PedidoOptFaturamento(){
                SubPedido = this.SubPedido
            };
            
            await this.PushModalAsync(PageName.PedidoOptFaturamentoPage, PedidoOptFaturamento);

            ReleaseTapLock();
        }
    
        /// <summary>
        /// The billing row shows when at least one of these holds: payment condition is editable,
        /// carrier is editable, the billing-date config flag is on, or any sub-order's stock
        /// controller uses a billing date.
        /// </summary>
        public bool FaturamentoIsVisible
        {
            get
            {
                bool OptFinanceiro_CondPgto_IsVisible = S.Instance.Config().OptFinanceiro_CondPgto; //Módulo Financeiro\Condição de pagamento = True
                bool OptFinanceiro_Portador_IsVisible = S.Instance.Config().OptFinanceiro_Portador; //Módulo Financeiro\Portador da cobrança = True

                //somente se a operação é venda que podemos editar as condições de pagamento e portador
                if (!S.Instance.PedProdOperacaoID.In(new Guid[] { Guid.Empty, Operacao.Venda }))
                {
                    OptFinanceiro_CondPgto_IsVisible = false;
                    OptFinanceiro_Portador_IsVisible = false;
                }

                var isVisible = false;
                //precisamos ver qual operação é, com base nisso que iremos verificar se cada uma estão habilitadas.
                if (S.Instance.Config().OptPedido_UsarTroca || S.Instance.Config().OptPedido_UsarBonif || S.Instance.Config().OptPedido_UsarComodato || S.Instance.Config().OptPedido_UsarBrinde)
                {
                    if (S.Instance.PedProdOperacaoID == Operacao.Comodato)
                        isVisible |= OptFinanceiro_CondPgto_IsVisible && S.Instance.Config().OptComodato_CondPagto;
                    else
                        isVisible |= OptFinanceiro_CondPgto_IsVisible;
                }
                else { isVisible |= OptFinanceiro_CondPgto_IsVisible; }

                // Flags are OR-ed in, so a single true flag is enough to show the row.
                isVisible |= OptFinanceiro_Portador_IsVisible;
                isVisible |= S.Instance.Config().OptFinanceiro_DataFaturamento; //Módulo Financeiro\Atualiza data de faturamento = True

                // Checks every sub-order, not just the bound one. A billing date required by any
                // of them shows the row.
                foreach (PedidoSubpedido sub in S.Instance.H())
                {
                    isVisible |= sub.EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento;
                }

                return isVisible;
            }
        }

        public PedidoOpcoesDeEntrega OpcoesDeEntrega => S.Instance.OpcoesDeEntrega;

        public ICommand EntregaCommand { get; private set; }
        /// <summary>
        /// Pushes the delivery options page inside a NavigationPage straight through the App, with
        /// the same lock handling as the other commands.
        /// </summary>
        private async void Entrega(object o)
        {
            if (!AcquireTapLock()) return;

            PedidoOptEntregaPage pgOptEntrega = new PedidoOptEntregaPage();
            await ((App)Application.Current).PushModalAsync(new NavigationPage(pgOptEntrega));

            ReleaseTapLock();
        }

        /// <summary>
        /// Visible when any one of the four delivery options (date, time, delivery address, urgent)
        /// is enabled.
        /// </summary>
        public bool EntregaIsVisible
        {
            get
            {
                return ( 
                         //Entrega Comercial\Data = True
                         S.Instance.Config().OptEntrega_Data || 

                         //Entrega Comercial\Hora = True
                         S.Instance.Config().OptEntrega_Hora || 

                         //Entrega Comercial\Endereço de entrega = True
                         S.Instance.Config().OptEntrega_EnderecoEntrega ||  
                     
                         //Entrega Comercial\Pedido Urgente = True
                         S.Instance.Config().OptEntrega_PedUrgente          
                       );
            }
        }

        public PedidoOpcoesDeTransporte OpcoesDeTransporte => S.Instance.OpcoesDeTransporte;

        public ICommand TransporteCommand { get; private set; }
        private async void Transporte(object o)
        {
            if (!AcquireTapLock()) return;

            PedidoOptTranspPage PedidoOptTranspPage = new PedidoOptTranspPage();
            await ((App)Application.Current).PushModalAsync(new NavigationPage(PedidoOptTranspPage));

            ReleaseTapLock();
        }

        /// <summary>
        /// Visible when either carrier or freight editing is enabled.
        /// </summary>
        public bool TransporteIsVisible => S.Instance.Config().OptEntrega_Transp || S.Instance.Config().OptEntrega_Frete;

        /// <summary>
        /// Reads and writes S.Instance directly and raises its own notification in addition to any
        /// forwarded one.
        /// </summary>
        public decimal DescontoValor
        {
            get => S.Instance.DescontoValor;
            set {
                S.Instance.DescontoValor = value; OnPropertyChanged(nameof(DescontoValor));
            }
        }
        /// <summary>
        /// The free-value discount and the list discount exclude each other. With
        /// OptEditarPreco_UsarDescPedLst on, this is false and DescontoLstIsVisible is true.
        /// </summary>
        public bool DescontoIsVisible => !S.Instance.Config().OptEditarPreco_UsarDescPedLst && S.Instance.Config().OptEditarPreco_PermiteDescPed;

        public DESCONTO Desconto
        {
            get => S.Instance.Desconto;
            set { 
                S.Instance.Desconto = value; OnPropertyChanged(nameof(Desconto)); 
            }
        }
        public bool DescontoLstIsVisible => S.Instance.Config().OptEditarPreco_UsarDescPedLst;

        public bool DescontoGrpIsVisible
        {
            get
            {
                // Shown only when the bound sub-order has at least one product-group discount.
                return SubPedido.DescontosPorGrupoDeProdutos().Count > 0;
            }
        }

        public ICommand DescontoGrpCommand { get; private set; }
        private async void DescontoGrp(object o)
        {
            if (!AcquireTapLock()) return;
            // The page receives the sub-order's SUBPEDIDO value, not the sub-order object itself.
            await this.PushModalAsync(PageName.PedidoDescGrupoProdPage, new PedidoDescGrupoProd(SubPedido.SUBPEDIDO), true);
            ReleaseTapLock();
        }

        public string OrdemDeCompra
        {
            get => SubPedido.OrdemDeCompraDoSubpedido();
            set
            {
                // Values longer than 12 characters are not stored, but the notification is still
                // raised. The field then re-reads the stored value, so typing a 13th character
                // leaves the previous 12-character text.
                if (value.Length <= 12)//qtd max de caracteres que iremos armazenar no banco de dados pedido.ORDEMCOMPRA
                    SubPedido.AtualizaOrdemDeCompra(value);

                OnPropertyChanged(nameof(OrdemDeCompra));
            }
        }
        public bool OrdemDeCompraIsVisible => S.Instance.Config().OptPedido_OrdemC;

        public VENDEDOR Vendedor
        {
            get => SubPedido.VendedorComumDoSubpedido();
            set
            {
                SubPedido.AtualizaVendedor(value);
                OnPropertyChanged(nameof(Vendedor));
            }
        }
        public bool VendedorIsVisible
        {
            get
            {
                // Needs the config flag and at least one VENDEDOR row. The count runs on every
                // getter call, under that table's lock.
                if (!S.Instance.Config().OptPedido_SuperEnvPedVend)
                    return false;

                SQLiteConnectionWithLock conn = commerce.Util.Database.GetConnection(false);
                using (conn.Lock(nameof(DB.VENDEDOR))) {
                    return conn.Table<VENDEDOR>().Count() > 0;
                }
            }
        }

        public SUPERVISOR Supervisor
        {
            get => SubPedido.SupervisorComumDoSubpedido();
            set
            {
                SubPedido.AtualizaSupervisor(value);
                OnPropertyChanged(nameof(Supervisor));
            }
        }
        public bool SupervisorIsVisible
        {
            get
            {
                // Visibility depends on a quote-supervisor flag, and also needs at least one
                // SUPERVISOR row, counted under its table lock.
                if (!S.Instance.Config().OptCotacao_SupervisorAutCot)
                    return false;

                SQLiteConnectionWithLock conn = commerce.Util.Database.GetConnection(false);
                using (conn.Lock(nameof(SUPERVISOR)))
                {
                    return conn.Table<SUPERVISOR>().Count() > 0;
                }
            }
        }

        public string Observacoes
        {
            get => SubPedido.ObservacoesDoSubpedido();
            set
            {
                SubPedido.AtualizaObservacoes(value);
                OnPropertyChanged(nameof(Observacoes));
            }
        }
        public bool ObservacoesIsVisible => !S.Instance.Config().OptPedido_NaoUtilObsPed;

        /// <summary>
        /// Signature capture is offered only when enabled and the order has exactly one sub-order.
        /// </summary>
        public bool AssinaturaIsVisible => S.Instance.Config().OptPedido_UsaAssinatura && S.Instance.H().Count() == 1;

        /// <summary>
        /// Element 1 of OptPedido_MostrarMenusFech decides whether the total row shows a disclosure
        /// indicator.
        /// </summary>
        public bool TotalShowDisclousure => S.Instance.Config().OptPedido_MostrarMenusFech[1];

        /// <summary>
        /// The totals come from the bound sub-order's Negociacao, not from S.Instance.Totais.
        /// </summary>
        public decimal TotalFinal => SubPedido.Negociacao().TotalFinal;

        public decimal Total_IPI => SubPedido.Negociacao().Total_IPI;

        public bool TotalIPIIsVisible => S.Instance.Config().OptFinanceiro_CalcImpostos;

        public ICommand TotaisCommand { get; private set; }
        /// <summary>
        /// Opens the totals page for this sub-order on the navigation stack, not modally.
        /// </summary>
        private async void Totais(object o)
        {
            if (!AcquireTapLock()) return;

            await this.PushAsync(PageName.PedidoFechamentoTotaisPage, new PedidoFechamentoTotais(SubPedido));

            ReleaseTapLock();
        }

        /// <summary>
        /// The two flags start as Gravar shown and Ok hidden.
        /// </summary>
        bool _OkIsVisible = false;
        public bool OkIsVisible
        {
            get => _OkIsVisible;
            set => SetProperty(ref _OkIsVisible, value);
        }

        bool _GravarIsVisible = true;
        public bool GravarIsVisible
        {
            get => _GravarIsVisible;
            set
            {
                // Only when the value actually changes is Ok set to its opposite. Setting
                // OkIsVisible directly does not touch GravarIsVisible.
                if(SetProperty(ref _GravarIsVisible, value))
                    OkIsVisible = !GravarIsVisible;
            }
        }
        

        public ICommand GravaCommand { get; private set; }
        /// <summary>
        /// Runs in one of two modes, chosen by OkIsVisible. Ok mode only checks discount rules and
        /// closes the page. Otherwise it runs the full save.
        /// </summary>
        private async void Grava(object o)
        {

            if (!AcquireTapLock()) return;

            #region Validar se o aplicativo esta liberado para uso

            // Checked first with 0 and then with 10. If the first fails but the second passes, a
            // one-time warning is queued and saving continues. If both fail, the working instance
            // is discarded and the app goes back to the main page without saving.
            if (!global::A.Validacoes.VerificaHorarioPermitido(0))
            {
                if (global::A.Validacoes.VerificaHorarioPermitido(10))
                {
                    if (!commerce.Util.AppConfig.Instance.getBoolean(AvisoLiberacaoExibidoKey))
                    {
                        commerce.Util.AppConfig.Instance[AvisoLiberacaoExibidoKey] = bool.TrueString;
                        // The warning is posted to the main thread and not awaited, so the save
                        // goes on while it shows.
                        Device.BeginInvokeOnMainThread(AvisoOperacaoBloqueada);
                    }
                }
                else
                {
                    S.DisposeInstance();
                    await this.SetMainPageAsync(PageName.PrincipalPage, null);
                    ReleaseTapLock();
                    return;
                }
            }

            // Same pattern for the lunch-hour rule, awaited this time, and using the same
            // shown-once key.
            if (!await global::A.Validacoes.VerificaHorarioAlmoco(0))
            {
                if (await global::A.Validacoes.VerificaHorarioAlmoco(10))
                {
                    if (!commerce.Util.AppConfig.Instance.getBoolean(AvisoLiberacaoExibidoKey))
                    {
                        commerce.Util.AppConfig.Instance[AvisoLiberacaoExibidoKey] = bool.TrueString;
                        Device.BeginInvokeOnMainThread(AvisoHorarioDeAlmoco);
                    }
                }
                else
                {
                    S.DisposeInstance();
                    await this.SetMainPageAsync(PageName.PrincipalPage, null);
                    ReleaseTapLock();
                    return;
                }
            }
            #endregion

            // Nothing is written in this branch; it only checks the sub-order's discount rules
            // before closing the page.
            if (OkIsVisible)
            {

                #region [Verificação pedido sem itens]

                string Error;
                // On failure, Error holds the text shown to the user, and the page stays open.
                if (!SubPedido.ValidaRegrasDeDescontoDoSubpedido(out Error))
                {
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, Error, commerce.Resources.AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                await this.PopAsync();
                return;

                #endregion

            }
            else
            {

                #region Verificar se admin impede de gravar pedido/orcamento negativo/zerado

                // These are administrator rules, such as refusing orders with a negative or zero
                // total, and the order's validation. The block message comes from the same rule
                // object; it is empty when the validation has already shown why.
                if (!await S.Instance.RegrasDeGravacao().PermiteGravarAsync())
                {
                    var mensagem = S.Instance.RegrasDeGravacao().MensagemBloqueio();
                    if (!string.IsNullOrEmpty(mensagem))
                        await this.DisplayAlert(AppResources.Atencao, mensagem, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                #endregion

                #region Valida se tem alguma Condição de pagamento com integração moip ativa
                // Declared outside the loop, so a card entered for one Moip sub-order is passed to
                // the card page as the starting value for the next one.
                CartaoCredito cartaoCredito = null;
                foreach (PedidoSubpedido sp in S.Instance.H())
                {
                    // A null condition or a false flag skips gateway handling for that sub-order.
                    if (sp.OpcoesDeFaturamento().Condicao?.REQUERGATEWAYPAGAMENTO ?? false)
                    {
                        bool gatewayConectado = false;
                        // A gateway value not listed here leaves gatewayConectado false, so the
                        // save stops with the payment-failure alert.
                        switch ((Gateway)sp.OpcoesDeFaturamento().Condicao.GATEWAYPAGAMENTO)
                        {
                            case Gateway.PagSeguro:
                                gatewayConectado = await PagSeguroPedido.CriePedido(sp);
                                break;
                            // PayPal always stops the save with an alert.
                            case Gateway.PayPal:
                                await DisplayAlert(AppResources.Atencao, AppResources.IntegracaoPayPalEmBreve, AppResources.Ok);
                                ReleaseTapLock();
                                return;
                            case Gateway.Moip:
                                // Moip needs the customer's e-mail; without it, the card page is
                                // never opened.
                                if (string.IsNullOrEmpty(S.Instance.Cliente.EMAIL))
                                {
                                    await DisplayAlert(AppResources.Atencao, AppResources.IntegracaoMoipClienteSemEmail, AppResources.Ok);
                                    ReleaseTapLock();
                                    return;
                                }
                                MoipCartaoCreditoPage MoipCartaoCreditoPage = new MoipCartaoCreditoPage(cartaoCredito);
                                await ((App)Application.Current).PushModalAsync(new NavigationPage(MoipCartaoCreditoPage));
                                // The card page result is awaited after the modal push. Null means
                                // no usable card was entered.
                                cartaoCredito = await MoipCartaoCreditoPage.Result();

                                if (cartaoCredito == null)
                                {
                                    await DisplayAlert(AppResources.Atencao, AppResources.IntegracaoMoipSemPagamentoCanceladoPlasticoIncorreto, AppResources.Ok);
                                    ReleaseTapLock();
                                    return;
                                }
                                gatewayConectado = await MoipPedido.CrieePedidoCarteaoCredito(sp, cartaoCredito);
                                break;
                        }
                        // A failure on any one sub-order stops the whole save, including for the
                        // sub-orders not yet visited.
                        if (!gatewayConectado)
                        {
                            await DisplayAlert(AppResources.Atencao, AppResources.IntegracaoFalhaAoTentarRealizarOpagamento, AppResources.Ok);
                            ReleaseTapLock();
                            return;
                        }
                    }
                }

                #endregion

                #region "CAPTURAR A ASSINATURA"
                if (ObterImagemAssinaturaAsync != null)
                {
                    // Asks for a black, 1-wide stroke on a white background, which is the JPEG
                    // that gets stamped below.
                    var ImgSettings = new ImageConstructionSettings
                    {
                        StrokeColor = Color.Black,
                        BackgroundColor = Color.White,
                        StrokeWidth = 1
                    };

                    System.IO.Stream streamImage = await ObterImagemAssinaturaAsync(SignatureImageFormat.Jpeg, ImgSettings);

                    if (streamImage != null)
                    {
                        // All three are disposed at the end of the block, including the stream
                        // handed back by the callback.
                        using (var stream = streamImage)
                        using (var bitmap = SKBitmap.Decode(stream))
                        using (var canvas = new SKCanvas(bitmap))
                        {
                            var typeface = SKTypeface.FromFamilyName("Helvetica");
                            var paint = new SKPaint
                            { Typeface = typeface, TextSize = 12, IsAntialias = true, Color = new SKColor(0, 0, 0, 255) };

                            // Text is size 12, with baselines at y 15 and y 30. The coordinates
                            // line is drawn only when coordinates exist and neither latitude nor
                            // longitude is zero.
                            canvas.DrawText("Date: " + DateTime.Now.ToShortDateString() + " : " + DateTime.Now, 0, 15, paint);
                            if (commerce.Models.Sistema.App.Current.Coords != null && !commerce.Models.Sistema.App.Current.Coords.Latitude.IsZero() &&
                               !commerce.Models.Sistema.App.Current.Coords.Longitude.IsZero())
                                canvas.DrawText("LAT: " + commerce.Models.Sistema.App.Current.Coords.Latitude + " LNG: " + commerce.Models.Sistema.App.Current.Coords.Longitude, 0, 30, paint);

                            // Flushed before the bitmap is copied into an image, so the drawn text
                            // is included.
                            canvas.Flush();

                            // Re-encoded as JPEG at quality 90, and the bytes are stored on
                            // S.Instance before grava runs.
                            using (var image = SKImage.FromBitmap(bitmap))
                            using (var encoded = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                                S.Instance.Assinatura = encoded.ToArray();

                        }
                    }

                }
                #endregion

                // The order is written first, then the working instance is released, and only
                // after that do the post-save steps run; what they need is read before.
                bool orcamento = S.Instance.Orcamento;
                var config = S.Instance.Config();
                S.Instance.grava();
                S.DisposeInstance();
                PosGravacao.Executar();

                // A quote uses the configured singular name for quotes, and anything else uses the
                // generic order word.
                string MensagemArmazenadoSucesso = $"{AppResources.Pedido}{AppResources.ArmazenadoSucesso}";
                if (orcamento)
                    MensagemArmazenadoSucesso = $"{config.OptOrcamento_NomeSingMai}{AppResources.ArmazenadoSucesso}";

                // Not awaited, so navigation carries on while the alert is on screen.
                DisplayAlert(AppResources.Atencao, MensagemArmazenadoSucesso, AppResources.Ok).Forget(); //dont await it

                //Na opção de "Sincronizar pedido armazenado", habilitadapor padrão em Configuração geral\Gerais\Configuração de Tabelas"             
                if (config.OptPedido_SincAposPedido)
                {
                    // Called without await; the sync page is pushed afterwards.
                    DataSync.Instance.Sync();

                    // The main page is reset first so that the sync page sits on top of it.
                    await this.SetMainPageAsync(PageName.PrincipalPage, null);
                    await Task.Delay(50);
                    await this.PushAsync(PageName.SincronismoPage, new Sincronismo());
                }
                else
                {
                    await this.SetMainPageAsync(PageName.PrincipalPage, null);
                }
            }

            ReleaseTapLock();
        }

        /// <summary>
        /// Recomputes totals every time the screen appears, for example after coming back from an
        /// options page. The results then reach the screen through the forwarded events.
        /// </summary>
        internal override void OnAppearing()
        {
            S.Instance.CalculaTotal();
        }

        /// <summary>
        /// Takes no parameters, so it can be passed as the Action to
        /// Device.BeginInvokeOnMainThread.
        /// </summary>
        private async void AvisoOperacaoBloqueada()
        {
            await DisplayAlert(AppResources.msgAlertTitle, AppResources.OperacaoDoSistemaBloqueadaEmBreve, AppResources.Ok);
        }

        /// <summary>
        /// Lunch-hour counterpart of AvisoOperacaoBloqueada, queued the same way from Grava.
        /// </summary>
        private async void AvisoHorarioDeAlmoco()
        {
            await DisplayAlert(AppResources.msgAlertTitle, AppResources.HorarioDeAlmocoEmBreve, AppResources.Ok);
        }
    }
}
