/*
 * Signs a user in by posting the device's credentials and identity to a remote service. On
 * success, it saves the connection settings the service returns and opens the main and sync pages.
 * Login_Execute does all the work behind a tap lock and a loading dialog: it builds a DeviceAuth
 * and posts it as JSON. It then either stores the returned DeviceInfo in UserConfig or shows an
 * alert for a refused login or an unreachable server. Version comes from the assembly and is sent
 * with each request.
 */
using Acr.UserDialogs;
using commerce.Models.Sistema;
using commerce.ViewModels.Services;
using commerce.Services;
using commerce.Services.Messages;
using commerce.Util;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using Nextdata.Extensions.Tasks;
using Microsoft.AppCenter;
using commerce.Pages.Sistema;
using commerce.Services.Platform.Device;
using commerce.Resources;
using commerce.Infrastructure.IoC;
using System.Threading.Tasks;
using commerce.Common;

namespace commerce.ViewModels.Sistema
{
    public class Login : Base
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Version { get; set; }

        public ICommand LoginCommand { get; set; }
        /// <summary>
        /// Cleared while a login request is in progress and set back to true when it ends, whether
        /// the request succeeds, is refused or throws.
        /// </summary>
        public bool LoginCommandIsEnabled { get; set; } = true;

        public ICommand LostPasswordCommand { get; set; }
        internal Login()
        {
            LoginCommand = new Command(Login_Execute);
            LostPasswordCommand = new Command(LostPassword_Execute);
            var assembleName = new System.Reflection.AssemblyName(IntrospectionExtensions.GetTypeInfo(typeof(Login)).Assembly.FullName);
            Version = assembleName.Version.ToString();
        }

        private async void Login_Execute(object args)
        {
            if (AcquireTapLock())
            {
                using (var progresso = UserDialogs.Instance.Loading(AppResources.AguardeElipsis))
                {
                    LoginCommandIsEnabled = false;
                    // Cookies are turned off, so the handler neither stores nor sends them; a new
                    // client is created for each attempt.
                    var handler = new HttpClientHandler() { UseCookies = false };
                    HttpClient client = new HttpClient(handler);
                    var _DeviceAuth = new DeviceAuth();
                    // Both fields get the same substitution as the values saved later on success,
                    // and a null entry is sent as an empty string.
                    _DeviceAuth.Username = Username?.Replace(aka.bje.gz(), aka.bje.G()) ?? string.Empty;
                    _DeviceAuth.Password = Password?.Replace(aka.bje.gz(), aka.bje.G()) ?? string.Empty;
                    // Device identity comes from the IoC resolver; its Id is sent as the device
                    // token.
                    var _device = Resolver.Resolve<IDevice>();
                    _DeviceAuth.DeviceToken = _device.Id;
                    _DeviceAuth.DeviceName = _device.DeviceName;
                    _DeviceAuth.DeviceModel = _device.Name;
                    _DeviceAuth.AppVersion = Version;
                    client.BaseAddress = new Uri(aka.bje.qg());
                    client.DefaultRequestHeaders.Accept.Clear();
                    // The Accept header is reset so only this one media type is requested; the
                    // body below is sent with the same media type in UTF-8.
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(aka.bje.Jg()));
                    try
                    {
                        using (HttpResponseMessage response = await client.PostAsync(aka.bje.ahk(), new StringContent(JsonConvert.SerializeObject(_DeviceAuth), Encoding.UTF8, aka.bje.Jg())))
                        {
                            // Any non-success status is treated as wrong credentials, while
                            // network or parsing failures land in the catch instead.
                            if (response.IsSuccessStatusCode)
                            {
                                DeviceInfo _DeviceInfo = JsonConvert.DeserializeObject<DeviceInfo>(await response.Content.ReadAsStringAsync());
                                // Saves the sign-in credentials and every connection setting the
                                // server returned, with the port as text, so other code can read
                                // them from UserConfig.
                                UserConfig.Instance.setParam(aka.bje.qe(), Username.Replace(aka.bje.gz(), aka.bje.G()));
                                UserConfig.Instance.setParam(aka.bje.qF(), Password.Replace(aka.bje.gz(), aka.bje.G()));
                                UserConfig.Instance.setParam(aka.bje.ED(), _DeviceInfo.LocalUsername);
                                UserConfig.Instance.setParam(aka.bje.Ed(), _DeviceInfo.LocalPassword);
                                UserConfig.Instance.setParam(aka.bje.EE(), _DeviceInfo.ServerName);
                                UserConfig.Instance.setParam(aka.bje.Ee(), _DeviceInfo.PortNumber.ToString());
                                UserConfig.Instance.setParam(aka.bje.EF(), _DeviceInfo.Path);
                                UserConfig.Instance.setParam(aka.bje.Ef(), _DeviceInfo.Database);
                                UserConfig.Instance.setParam(aka.bje.qf(), _DeviceInfo.ActivationID);
                                UserConfig.Instance.setParam(aka.bje.oA(), _DeviceInfo.UserInfo);
                                UserConfig.Instance.setParam(aka.bje.EG(), _DeviceInfo.Theme);

                                // The returned theme is applied right away, and the saved username
                                // becomes the AppCenter user id.
                                commerce.Models.Sistema.App.Current.SetTheme(_DeviceInfo.Theme);
                                AppCenter.SetUserId(UserConfig.Instance.getString(aka.bje.qe()));

                                // Sync is called before navigation and is not awaited here.
                                DataSync.Instance.Sync();

                                // The main page replaces the navigation root. Then, after a
                                // two-second wait, the sync page is pushed on top with a new
                                // Sincronismo view model.
                                await _Navigation().SetMainPageAsync(PageName.PrincipalPage);
                                await Task.Delay(TimeSpan.FromSeconds(2));
                                await _Navigation().PushAsync(PageName.SincronismoPage, new Sincronismo());
                            }
                            else
                            {
                                // The alert is not awaited, so the flag reset and tap-lock release
                                // below run while it is still showing.
                                _View().DisplayAlert(aka.bje.aAn(), AppResources.UsuarioSenhaInvalidos, AppResources.Ok).Forget();
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        _View().DisplayAlert(aka.bje.aAn(), AppResources.ServidorNaoEncontrado, AppResources.Ok).Forget();
                        // Only the exception message is logged, after the alert has been started.
                        Log.AppendLog(e.Message, aka.bje.ahL(), aka.bje.ahl(), 120);
                    }
                    LoginCommandIsEnabled = true;
                    ReleaseTapLock();
                }
            }
        }

        private void LostPassword_Execute(object args)
        {

        }
    }
}
