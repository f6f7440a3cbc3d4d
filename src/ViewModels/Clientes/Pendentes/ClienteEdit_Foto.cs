/*
 * Manages the photo list of a pending client. FOTOS is filled by LoadData from the local database
 * for the current ClientePndId. The commands add photos from the camera or gallery, remove them,
 * or open one in a modal detail page. Removed photos wait in _DELETED until Save, which deletes
 * them and then writes the remaining photos under the given client id. Validate checks the photo
 * count against terminal parameters and the selected brands' minimums.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using commerce.Controls;
using commerce.DB;
using commerce.Infrastructure.Mvvm;
using commerce.Resources;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;

#endregion

namespace commerce.ViewModels.Clientes.Pendentes
{
    public class ClienteEdit_Foto : Base
    {
        #region Properties

        private bool _IsVisible;
        private Guid _ClientePndId;

        public bool IsVisible
        {
            get => _IsVisible;
            internal set => SetProperty(ref _IsVisible, value);
        }
        public Guid ClientePndId
        {
            get => _ClientePndId;
            internal set
            {
                SetProperty(ref _ClientePndId, value);
                // Changing the id invalidates FOTOS, so the next read runs LoadData again for the
                // new id.
                Property.Invalidate(nameof(FOTOS));
            }
        }
        /// <summary>
        /// Can be null, because LoadData returns null when loading throws.
        /// </summary>
        public ObservableCollection<CLIENTE_PND_FOTO> FOTOS => Property.Get(LoadData);
        /// <summary>
        /// Photos removed from FOTOS are kept here and only deleted from the database in Save.
        /// </summary>
        private List<CLIENTE_PND_FOTO> _DELETED = new List<CLIENTE_PND_FOTO>();

        #endregion

        #region Constructor

        public ClienteEdit_Foto(Guid clientePndId)
        {
            FotoTappedCommand = new Command(OnFotoTapped);
            NovaFotoCommand = new Command(OnNovaFoto);
            ApagarCommand = new Command(OnApagarCommand);
            // Blocks the constructor until the media plugin is initialized, so the camera and
            // gallery checks in the commands see a ready plugin.
            CrossMedia.Current.Initialize()
                      .Wait();
            // Set through the property, so FOTOS is invalidated for this id.
            ClientePndId = clientePndId;
        }

        #endregion

        #region Command

        public ICommand FotoTappedCommand { get; private set; }
        public ICommand NovaFotoCommand { get; private set; }
        public ICommand ApagarCommand { get; private set; }

        #endregion

        #region Private Method

        private void OnApagarCommand(object args)
        {
            // The tap lock ignores taps while a previous one is still being handled, and each
            // branch releases it when it finishes.
            if (AcquireTapLock())
            {
                FOTOS.Remove(args as CLIENTE_PND_FOTO);
                _DELETED.Add(args as CLIENTE_PND_FOTO);
                // Notifies bindings after the collection is changed in place.
                OnPropertyChanged(nameof(FOTOS));
                ReleaseTapLock();
            }
        }

        private async void OnNovaFoto(object args)
        {
            if (AcquireTapLock())
            {
                Plugin.Media.Abstractions.MediaFile img = null;
                // Captured once so the camera file name and the record's NOME use the same
                // timestamp.
                DateTime dt = DateTime.Now;

                // Maps each action-sheet label to the source it opens. When the submenu parameter
                // is off, the camera option is used without asking.
                var opt = new Dictionary<String, string>();
                opt.Add(AppResources.Fotos, AppResources.AbrirCamara);
                opt.Add(AppResources.Galeria, AppResources.AbrirGaleria);

                // For submenus
                var action = TerminalParams.Instance.getBoolean(AppResources.Variavel_PedirSubmenu)
                           ? await GetPage().DisplayActionSheet(AppResources.QueroAdicionar, AppResources.Cancelar, null, opt.Keys.ToArray())
                           : AppResources.Fotos;

                // The lock is released inside this callback, not after scheduling it, so it stays
                // held until the camera or picker has returned.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A dismissed sheet gives a null action, and Cancelar also skips straight to
                    // releasing the lock without adding anything.
                    if (action != null && action != AppResources.Cancelar)
                    {
                        if (opt[action] == AppResources.AbrirCamara)
                            img = await TakePhoto(dt);

                        else if (opt[action] == AppResources.AbrirGaleria)
                        {
                            if (!CrossMedia.Current.IsPickPhotoSupported)
                            {
                                // This early return skips the release at the end of the callback,
                                // so it must release the lock itself.
                                ReleaseTapLock();
                                return;
                            }

                            img = await PickPhoto();
                        }
                    }

                    // img stays null when there is no camera, permission is denied or no photo was
                    // chosen.
                    if (img != null)
                    {
                        CLIENTE_PND_FOTO foto = new CLIENTE_PND_FOTO();
                        foto.NOME = string.Format(AppResources.FotoFormat, dt);
                        // The whole image is copied into bytes on the record. ID_CLIENTEPND is
                        // left unset until Save assigns it.
                        using (var memoryStream = new MemoryStream())
                        {
                            await img.GetStream().CopyToAsync(memoryStream);
                            foto.FOTO = memoryStream.ToArray();
                        }

                        FOTOS.Add(foto);
                    }

                    ReleaseTapLock();
                });
            }
        }

        private async void OnFotoTapped(object args)
        {
            if (AcquireTapLock())
            {
                // Opens the detail page modally with the tapped photo's IMG, and keeps the lock
                // until the push completes.
                await GetNavigation().PushModalAsync(PageName.ClienteEdit_FotoDet, new ClienteEdit_FotoDet(((args as ItemTappedEventArgs).Item as CLIENTE_PND_FOTO).IMG), true);
                ReleaseTapLock();
            }
        }

        private async Task<ObservableCollection<CLIENTE_PND_FOTO>> LoadData()
        {
            ObservableCollection<CLIENTE_PND_FOTO> ret = null;
            try
            {
                var db = Util.Database.GetAsyncConnection();
                // For an existing client, IsVisible is only set when its record is New; otherwise
                // it keeps its previous value. A client with an empty id always takes the
                // FotosDepois parameter.
                if (ClientePndId != Guid.Empty)
                {
                    var c = await db.FindAsync<CLIENTE_PND>(ClientePndId);
                    if (c.__ATTRIB__ == DB.CLIENTE_PND.enuAttrib.New)
                        IsVisible = TerminalParams.Instance.getBoolean(AppResources.Variavel_FotosDepois);
                }
                else
                    IsVisible = TerminalParams.Instance.getBoolean(AppResources.Variavel_FotosDepois);

                // Ordered by CLIENTEPNDFOTO_ID so photos show in a stable order.
                var list = await db.Table<CLIENTE_PND_FOTO>()
                    .Where(i => i.ID_CLIENTEPND == ClientePndId)
                    .OrderBy(i => i.CLIENTEPNDFOTO_ID)
                    .ToListAsync();

                ret = new ObservableCollection<CLIENTE_PND_FOTO>(list);

            }
            catch (Exception ex)
            {
                // Errors are logged and null is returned instead of a collection.
                Util.Log.AppendError(ex, "cliente_pnd_foto", "loaddata");
            }

            return ret;
        }

        /// <summary>
        /// Example: with FotosDepois on and NumFotosDepois 3, two photos show the alert and return
        /// false. With three photos and a selected brand whose MINFOTOS is 4, the brand query
        /// counts 1 and the result is false. A null brand list skips the brand check.
        /// </summary>
        internal async Task<bool> Validate(List<Guid> MarcasSelecionadas)
        {
            // Verifica se o mínimo de fotos foi atingido
            if (TerminalParams.Instance.getBoolean(AppResources.Variavel_FotosDepois) && 
                FOTOS.Count < TerminalParams.Instance.getInt(AppResources.Variavel_NumFotosDepois))
            {
                await GetPage().DisplayAlert(AppResources.Variavel_MensagemFotosTitulo, AppResources.Variavel_MensagemFotos, AppResources.Ok);

                return false;
            }

            if (MarcasSelecionadas != null)
            {
                var db = Util.Database.GetAsyncConnection();
                // The count is taken into a local, so the query compares against a fixed value.
                var n = FOTOS.Count;
                var c = await db.Table<MARCA>()
                    .Where(i => 
                        i.MINFOTOS > n &&
                        MarcasSelecionadas.Contains(i.MARCA_ID))
                    .CountAsync();

                if (c > 0)
                {
                    await GetPage().DisplayAlert(AppResources.Variavel_MensagemFotosTitulo, AppResources.Variavel_MensagemFotosMarca, AppResources.Ok);
                    return false;
                }
            }

            return true;
        }

        internal async Task Save(Guid CLIENTEPND_ID)
        {
            // Removed photos are deleted before the remaining ones are written.
            var db = Util.Database.GetAsyncConnection();
            
            // apagar as fotos
            foreach (var aux in _DELETED)
                await db.DeleteAsync(aux);

            // actualizar
            if (FOTOS != null)
            {
                // Select assigns the client id to each photo in place, and ToList forces this
                // before the write.
                var list = FOTOS
                    .Select(f =>
                    {
                        f.ID_CLIENTEPND = CLIENTEPND_ID;
                        return f;
                    })
                    .ToList();

                // Inserts new photos and replaces existing rows with the same key.
                await db.InsertOrReplaceAllAsync(list);
            }
        }

        /// <summary>
        /// Returns null when no camera is available or permission is denied. Otherwise it takes a
        /// medium-size rear-camera photo named with the same timestamp format, also saved to the
        /// album.
        /// </summary>
        private async Task<MediaFile> TakePhoto(DateTime dt)
        {
            await CrossMedia.Current.Initialize();
            if (CrossMedia.Current.IsCameraAvailable)
            {

                var h = new Views.Permissoes();
                var granted = await h.VerificaPermissaoCamera(true);

                if (granted)
                {
                    return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        DefaultCamera = CameraDevice.Rear,
                        PhotoSize = PhotoSize.Medium,
                        Name = string.Format(AppResources.FotoFormat, dt),
                        SaveToAlbum = true
                    });
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when picking is unsupported or gallery permission is denied. Otherwise it
        /// returns the picked photo resized to medium.
        /// </summary>
        private async Task<MediaFile> PickPhoto()
        {
            await CrossMedia.Current.Initialize();
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                var h = new Views.Permissoes();
                var granted = await h.VerificaPermissaoGaleria(true);

                if (granted)
                {
                    return await CrossMedia.Current.PickPhotoAsync(
                        new Plugin.Media.Abstractions.PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium
                        });
                }
            }

            return null;
        }
        #endregion
    }
}
