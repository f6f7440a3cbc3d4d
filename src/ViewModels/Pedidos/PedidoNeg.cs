/*
 * Records a PEDIDO_NEG entry for a visit: the user picks a reason from a filtered list, may type a
 * note and attach photos stamped with date and position, then confirms or cancels. The constructor
 * starts PopulaCollections without waiting for it; that method reloads any earlier entry for the
 * visit with its reason and photos and builds the reason list. Toolbar_OkCommand checks the
 * reason, the photo count and, when the reason asks, the GPS position. It then writes the entry,
 * schedules or removes a follow-up visit through AgendaVisita, updates the visit and saves its
 * photos. Callers await Result(), which gives true after a save and false on cancel or back.
 */
using Acr.UserDialogs;
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Models.Sistema;
using commerce.Resources;
using commerce.Util;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using A;
using aka;
using Nextdata.Extensions;
using commerce.Terminal;
using commerce.Common;


namespace commerce.ViewModels.Pedidos
{
    using App = commerce.Models.Sistema.App;
    public class PedidoNeg : Base 
    {
        private VISITA _visita;
        private PEDIDO_NEG _pedidoNeg;
        /// <summary>
        /// Photos the user removed from FOTOS. They are deleted from the database only inside
        /// Toolbar_OkCommand, so cancelling leaves stored photos untouched.
        /// </summary>
        private List<VISITA_FOTO> _fotosApagadas = new List<VISITA_FOTO>();

        private bool _iSVISIBLE_TOOLBARITENS = true;
        public bool ISVISIBLE_TOOLBARITENS
        {
            get { return _iSVISIBLE_TOOLBARITENS; }
            set { _iSVISIBLE_TOOLBARITENS = value; }
        }

        private bool _enableObservacao = true;
        public bool ENABLE_OBSERVACAO
        {
            get{ return _enableObservacao; }
            set{ SetProperty(ref _enableObservacao, value); }
        }

        private bool _enableMotivo = true;
        public bool ENABLE_MOTIVO
        {
            get{ return _enableMotivo; }
            set{ SetProperty(ref _enableMotivo, value); }
        }

        private string _observacao;
        public string OBSERVACAO
        {
            get { return _observacao; }
            set { SetProperty(ref _observacao, value); }
        }

        private PEDIDO_NEGOBS _motivo;
        public PEDIDO_NEGOBS MOTIVO
        {
            get { return _motivo; }
            set { SetProperty(ref _motivo, value); NotifyPropertyChanged(nameof(MostrarFotos)); }
        }

        /// <summary>
        /// The photos tab shows while the chosen reason asks for photos (MINFOTOS, checked on OK).
        /// </summary>
        public bool MostrarFotos => MOTIVO?.MINFOTOS > 0;


        private List<PEDIDO_NEGOBS> _motivosLista;
        public List<PEDIDO_NEGOBS> MOTIVOSLIST
        {
            get { return _motivosLista; }
            set{
                SetProperty(ref _motivosLista, value);
            }
        }

        
        /// <summary>
        /// Completed with false by Toolbar_CancelCommand or with true after Toolbar_OkCommand has
        /// saved; the opener awaits Result() to learn which.
        /// </summary>
        TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
        public Task<bool> Result() {
            return result.Task;
        }

        public PedidoNeg(VISITA visita, bool editar = true, int tipoLocal = 2) 
        {
            CrossMedia.Current.Initialize().Wait();
            FotoTappedCommand = new Command(FotoTapped);
            NovaFotoCommand = new Command(NovaFoto);
            ApagarFotoCommand = new Command(ApagarFoto);
            FOTOS = new ObservableCollection<VISITA_FOTO>();
            // PopulaCollections is async void, so the constructor returns before the saved entry
            // and the reason list are loaded; the bound properties raise change notifications as
            // they fill.
            PopulaCollections(visita, editar, tipoLocal);

        }



        internal async void PopulaCollections(VISITA visita, bool editar = true, int tipoLocal = 2)
        {
            _visita = visita;
            var connection = Database.GetAsyncConnection(false);
                
            // Guid.Empty means the visit has no earlier entry, so _pedidoNeg stays null and
            // Toolbar_OkCommand will create one.
            if(_visita.ID_PEDIDONEG != Guid.Empty)
                _pedidoNeg = await connection.FindAsync<PEDIDO_NEG>(_visita.ID_PEDIDONEG);
            if(_pedidoNeg != null){
                // INFORMACOES SOBRE O MOTIVO SELECIONADO.
                OBSERVACAO = _pedidoNeg.MOTIVO;
                // The stored entry keeps the typed note in its MOTIVO field and the chosen
                // reason's key in ID_PEDIDONEGOBS, so the note goes back to OBSERVACAO and the
                // reason is looked up by that key.
                MOTIVO = await connection.FindAsync<PEDIDO_NEGOBS>(_pedidoNeg.ID_PEDIDONEGOBS);
                // The photos stored with this visit on an earlier OK (AssociaVisita).
                foreach (var foto in await connection.Table<VISITA_FOTO>().Where(w => w.ID_VISITA == _visita.VISITA_ID).ToListAsync())
                    FOTOS.Add(foto);
            }
            // VERIFICANDO FUNCIONALIDADE DE EDIÇÃO DE INFORMAÇÕES DA VISITA.
            if(!editar){
                // Only the read-only case changes anything; with editar true both inputs keep
                // their enabled default and the toolbar items stay visible.
                ENABLE_OBSERVACAO = editar;
                ENABLE_MOTIVO = editar;
                ISVISIBLE_TOOLBARITENS = false;
            }

            // CARREGANDO LISTA DE MOTIVOS PARA POP LIST.

            MOTIVOSLIST = await connection.Table<PEDIDO_NEGOBS>()
                            .Where(w => w.LOCAL == tipoLocal || w.LOCAL == 2)
                            .OrderBy(o => o.OBS).ToListAsync();
            
            // The list just loaded holds reasons whose LOCAL equals tipoLocal or 2, sorted by OBS.
            // The client is read only when some reason sets MINDIASPED.
            if (MOTIVOSLIST.Any(a => a.MINDIASPED > 0) )
            {
                var cli = await connection.FindAsync<CLIENTE>(_visita.ID_CLIENTE);
                // A reason stays when MINDIASPED is 0 or the client's last order is older than
                // that many days. E.g. with MINDIASPED 30, an order 40 days ago keeps it, while
                // one 10 days ago drops it.
                MOTIVOSLIST = MOTIVOSLIST.Where(a => a.MINDIASPED == 0 || System.DateTime.Now.AddDays((-a.MINDIASPED)) > cli.DTULTPED).ToList();
            }
        }

        /// <summary>
        /// idVisita carries the previously scheduled visit in and the resulting one out. Type 0
        /// removes the scheduled visit and clears the id; any other type creates or updates a visit
        /// for the same client.
        /// </summary>
        internal void AgendaVisita(ref Guid idVisita, int tipo)
        {
            var connection = Database.GetAsyncConnection(false);
            if (tipo == 0)
            {
                if (idVisita != Guid.Empty)
                    connection.ExecuteAsync(bje.aGk(), idVisita);
                idVisita = Guid.Empty;
                return;
            }

            // An already scheduled visit is reused when found, so confirming again moves that
            // visit instead of adding a second one.
            VISITA visita = connection.FindAsync<VISITA>(idVisita).Result;
            if (visita == null)
            {
                visita = new VISITA();
                visita.GeneratePrimaryKey();
            }
            visita.ID_CLIENTE = _visita.ID_CLIENTE;
            visita.ESTADO = bje.fc();
            visita.ORDEM = 999;
            visita.DATA = DateTime.Today;
            // Type 2 moves to the next weekday. From Friday, +1 gives Saturday, the Saturday check
            // gives Sunday and the Sunday check gives Monday; from Saturday it ends on Monday too.
            // Other non-zero types keep today's date.
            if (tipo == 2)
            {
                visita.DATA = visita.DATA.AddDays(1);
                if (visita.DATA.DayOfWeek == DayOfWeek.Saturday)
                    visita.DATA = visita.DATA.AddDays(1);
                if (visita.DATA.DayOfWeek == DayOfWeek.Sunday)
                    visita.DATA = visita.DATA.AddDays(1);
            }
            idVisita = visita.VISITA_ID;
            connection.InsertOrReplaceAsync(visita);
        }

        protected async override void Toolbar_CancelCommand(object args)
        {
            if(AcquireTapLock()){
                // The modal is popped only when the navigation stack holds more than one page; the
                // result is set either way.
                if(Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                    await a().PopModalAsync();
                result.SetResult(false);
            }
        }

        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            // Routes the hardware back button through the same path as the cancel button, so
            // Result() also gives false there.
            Toolbar_CancelCommand(null);
            return true;
        }


        protected async override void Toolbar_OkCommand(object args)
        {
            if (AcquireTapLock())
            {
                // A reason is required when none is chosen and either the note is empty or the
                // terminal flag demands a reason. E.g. no reason, note "x" and the flag off lets
                // the save go on.
                if (MOTIVO == null && (string.IsNullOrEmpty(OBSERVACAO) || TerminalParams.Instance.getBoolean(bje.aJc(), false)))
                {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.VoceDeveInformarUmMotivo, AppResources.Ok);
                    ReleaseTapLock();
                }
                else if (MOTIVO != null && MOTIVO.MINFOTOS > FOTOS.Count)
                {
                    // Reached when the chosen reason needs more photos than FOTOS holds; MINFOTOS
                    // 2 with one photo stops here.
                    await B().DisplayAlert(AppResources.Atencao, AppResources.NumFotosInferiorMotivo, AppResources.Ok);
                    ReleaseTapLock();
                }
                else
                {
                    SQLiteAsyncConnection connection = Database.GetAsyncConnection(false);
                    if(MOTIVO != null && MOTIVO.VALIDALOCGPS){
                        CLIENTE cli = await connection.FindAsync<CLIENTE>(_visita.ID_CLIENTE);
                        // The distance check runs only when the client has both coordinates set; a
                        // client at zero latitude or longitude skips it and the save goes ahead.
                        // With no position fix yet the distance counts as out of range.
                        if(!cli.LATITUDE.IsZero() && !cli.LONGITUDE.IsZero()){
                            // Util.Util.A gets the client and current coordinates; with no current
                            // fix the value is double.MaxValue, which always exceeds the limit.
                            double distancia = App.Current.Coords == null ? double.MaxValue : Util.Util.A(cli.LATITUDE, cli.LONGITUDE, App.Current.Coords.Latitude, App.Current.Coords.Longitude);
                            // A non-zero client TOLERANCIA_GPS wins; otherwise the terminal
                            // parameter is divided by 1000, so a setting of 500 gives a limit of
                            // 0.5.
                            double distanciaMaxMetros = cli.TOLERANCIA_GPS.IsZero() ? TerminalParams.Instance.getDouble(bje.aJD()) / 1000 : cli.TOLERANCIA_GPS;
                            if(distancia > distanciaMaxMetros){
                                await B().DisplayAlert(bje.aAn(), bje.aJd(), AppResources.Ok);
                                ReleaseTapLock();
                                return;
                            }
                        }
                    }
                    
                    // The first save creates the entry with a new key. Later saves for the same
                    // visit reuse the entry loaded in PopulaCollections, so InsertOrReplaceAsync
                    // overwrites it.
                    if (_pedidoNeg == null)
                    {
                        _pedidoNeg = new PEDIDO_NEG
                        {
                            ID_CLIENTE = _visita.ID_CLIENTE
                        };
                        _pedidoNeg.GeneratePrimaryKey();
                    }
                    _pedidoNeg.DATA = DateTime.Now;
                    _pedidoNeg.MOTIVO = OBSERVACAO;
                    // With no reason chosen the key is Guid.Empty and only the note is kept.
                    _pedidoNeg.ID_PEDIDONEGOBS = MOTIVO?.PEDIDONEGOBS_ID ?? Guid.Empty;
                    // Without a position fix the coordinates from an earlier save are left as they
                    // were.
                    if (App.Current.Coords != null) 
                    {
                        _pedidoNeg.LATITUDE = App.Current.Coords.Latitude;
                        _pedidoNeg.LONGITUDE = App.Current.Coords.Longitude;
                    }

                    var idVisitaAgendada = _pedidoNeg.ID_VISITA_AGENDADA;

                    // The reason's TIPO picks the scheduling rule. With no reason, type 0 removes
                    // any follow-up visit scheduled by an earlier save.
                    if(MOTIVO != null)
                        AgendaVisita(ref idVisitaAgendada, MOTIVO.TIPO);
                    else
                        AgendaVisita(ref idVisitaAgendada, 0);

                    _pedidoNeg.ID_VISITA_AGENDADA = idVisitaAgendada;

                    // This test reads the visit's ESTADO before it is overwritten a few lines
                    // below, so it must stay ahead of that assignment.
                    if (_visita.ZONA == 1 && _visita.ESTADO == bje.fc()) 
                    {
                        TerminalParams.Instance.setParam(bje.aaq(), _visita.ID_CLIENTE.ToLong());
                    }
         
                    // The closing time is stamped unless the terminal flag is set.
                    if (!TerminalParams.Instance.getBoolean(bje.rY(), false)) 
                    {
                        _visita.DATA_FECHAMENTO = DateTime.Now;
                    }

                    _visita.ID_PEDIDONEG = _pedidoNeg.PEDIDO_NEG_ID;
                    _visita.ESTADO = bje.JO();

                    // Writes go in this order: the entry, then the photos removed from the list,
                    // then the visit (now pointing at the entry), then every photo still in FOTOS.
                    await connection.InsertOrReplaceAsync(_pedidoNeg);

                    foreach (var item in _fotosApagadas)
                        await connection.DeleteAsync(item);

                    await connection.InsertOrReplaceAsync(_visita);
                    // AssociaVisita stamps the visit id on every photo in FOTOS, both new photos
                    // and those reloaded, before they are saved together.
                    var lstObj = FOTOS.Select(AssociaVisita).ToList();
                    await connection.InsertOrReplaceAllAsync(lstObj);

                    if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                        await a().PopModalAsync();
                    // The result is set only after all writes have been awaited, so a caller that
                    // sees true can read the saved data.
                    result.SetResult(true);
                }
            }
        }

        #region IMAGENS //--------------------- FOTOS ------------------------

        private ICommand _fotoTappedCommand;
        public ICommand FotoTappedCommand
        {
            get{
                return _fotoTappedCommand;
            }
            private set{
                _fotoTappedCommand = value;
            }
        }

        private ICommand _novaFotoCommand;
        public ICommand NovaFotoCommand
        {
            get{
                return _novaFotoCommand;
            }
            private set{
                _novaFotoCommand = value;
            }
        }

        private ICommand _apagarFotoCommand;
        public ICommand ApagarFotoCommand
        {
            get{
                return _apagarFotoCommand;
            }
            private set{
                _apagarFotoCommand = value;
            }
        }

        private ObservableCollection<VISITA_FOTO> _fotos;
        public ObservableCollection<VISITA_FOTO> FOTOS
        {
            get{
                return _fotos;
            }
            set{
                _fotos = value;
            }
        }

        private void ApagarFoto(object arg)
        {
            if (AcquireTapLock())
            {
                // The photo leaves the list at once but is deleted from the database only when OK
                // saves.
                FOTOS.Remove(arg as VISITA_FOTO);
                _fotosApagadas.Add(arg as VISITA_FOTO);
                NotifyPropertyChanged(bje.WC());
                ReleaseTapLock();
            }
        }

        private async void FotoTapped(object arg)
        {
            if (AcquireTapLock())
            {
                // The argument is expected to be the list's ItemTappedEventArgs; the detail page
                // receives the tapped photo's IMG.
                await a().PushModalAsync(PageName.PedidoNegFotoDetPage, new PedidoNegFotoDet(((arg as ItemTappedEventArgs).Item as VISITA_FOTO).IMG), true);
                ReleaseTapLock();
            }
        }

        private async void NovaFoto(object arg)
        {
            if (AcquireTapLock())
            {
                MediaFile img = null;
                DateTime dt = DateTime.Now;

                // Maps each localized label shown to the user to a fixed key, so the later choice
                // is tested by key rather than by label text.
                var opt = new Dictionary<string, string>();
                opt.Add(AppResources.Fotos, bje.aiq());
                opt.Add(AppResources.Galeria, bje.aiR());
                // The action sheet appears only when the terminal flag is set; otherwise the
                // camera is used directly. A null or cancel answer adds no photo.
                var action = (TerminalParams.Instance.getBoolean(bje.air(), false) ? await B().DisplayActionSheet(bje.aiS(), AppResources.Cancelar, null, opt.Keys.ToArray()) : AppResources.Fotos);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (action != null && action != AppResources.Cancelar)
                    {
                        if (opt[action] == bje.aiq())
                            img = await CapturaFoto(dt);
                        else if (opt[action] == bje.aiR())
                        {
                            if (CrossMedia.Current.IsPickPhotoSupported)
                                img = await SelecionaFoto();
                            else
                                ReleaseTapLock();
                        }
                    }
                    // img stays null when the user cancels, the camera is unavailable, permission
                    // is refused or picking is not supported.
                    if (img != null)
                    {
                        VISITA_FOTO itm = new VISITA_FOTO();
                        // The photo is named from dt, the same moment used for the camera file
                        // name in CapturaFoto.
                        itm.NOME = string.Format(bje.ais(), dt);
                        
                        // Gravando GPS
                        using(var bitmap = SKBitmap.Decode(img.GetStream())){
                            using(var canvas = new SKCanvas(bitmap)){
                                SKTypeface fonte = SKTypeface.FromFamilyName(bje.aiy());   // Font, aka SKTypeface

                                var brush = new SKPaint{
                                                    Typeface = fonte,
                                                    TextSize = 12.0f,
                                                    IsAntialias = true,
                                                    Color = new SKColor(255,255,255, 255)
                                                    };
                                // Datahora GPS Em X, Y
                                canvas.DrawText(string.Format(bje.aiZ(), System.DateTime.Now.ToShortDateString(), System.DateTime.Now), 0, 15f, brush);
                                // The coordinates line at y 30 is drawn only with a fix whose
                                // latitude and longitude are both non-zero.
                                if(App.Current.Coords != null && 
                                    !App.Current.Coords.Latitude.IsZero() &&
                                    !App.Current.Coords.Longitude.IsZero()){

                                    canvas.DrawText(string.Format(bje.aiz(), App.Current.Coords.Latitude, App.Current.Coords.Longitude), 0, 30f, brush);
                                }
                                canvas.Flush();

                                using(var image = SKImage.FromBitmap(bitmap)){
                                    using(var data = image.Encode(SKEncodedImageFormat.Jpeg, 90)){
                                        itm.FOTO = data.ToArray();
                                    }
                                }
                            }
                        }

                        FOTOS.Add(itm);



                    }
                });
                ReleaseTapLock();
            }
        }


        /// <summary>
        /// Returns null when there is no camera or camera permission is refused; otherwise it takes
        /// a medium-size photo with the rear camera and also saves it to the album.
        /// </summary>
        async Task<MediaFile> CapturaFoto(DateTime dt)
        {
            await CrossMedia.Current.Initialize();
            if (CrossMedia.Current.IsCameraAvailable && (await new commerce.Views.Permissoes().VerificaPermissaoCamera(true)))
            {
                return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                {
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                    SaveToAlbum = true,
                    Name = string.Format(bje.ais(), dt)
                });
            } 
            return null;
        }

        /// <summary>
        /// Returns null when picking is not supported or gallery permission is refused; otherwise
        /// the chosen photo is scaled to medium size.
        /// </summary>
        async Task<MediaFile> SelecionaFoto()
        {
            await CrossMedia.Current.Initialize();
            if (CrossMedia.Current.IsPickPhotoSupported && (await new commerce.Views.Permissoes().VerificaPermissaoGaleria(true))) {
                return await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                });
            } 
            return null;
        }


        /// <summary>
        /// Used as the Select projection in Toolbar_OkCommand; it sets ID_VISITA in place and
        /// returns the same object.
        /// </summary>
        VISITA_FOTO AssociaVisita(VISITA_FOTO foto)
        {
            foto.ID_VISITA = _visita.VISITA_ID;
            return foto;
        }

        #endregion
    }
}
