/*
 * Checks and, when allowed, requests the runtime permissions for location, storage and camera
 * through the Plugin.Permissions cross-platform API, and returns whether the caller may go on.
 * Each of the three methods follows the same order: read the current status, and if it is not
 * Granted, either return false at once (when mostraMensagens is false) or show an optional
 * rationale alert, then request the permission and re-read the result. A status that is still
 * refused after that leads to an alert offering the app settings, and the method returns false.
 * The location check also starts the shared geolocator listening once permission is granted. Any
 * exception in a method is caught, and the method then returns true.
 */
using System.Threading.Tasks;
using commerce.Infrastructure.IoC;
using commerce.Services.Platform.Device;
using commerce.ViewModels;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace commerce.Views
{
    /// <summary>
    /// The class holds no fields of its own. Each call reads the permission status afresh from
    /// CrossPermissions.Current, so the methods can be called in any order and more than once.
    /// </summary>
    internal class Permissoes : Base
    {
        /// <summary>
        /// Returns true when location is granted, when the final status is Unknown, or when any
        /// call throws. Returns false when silent mode finds the permission missing, or when it is
        /// still refused after asking. With mostraMensagens false, no dialog or request is ever
        /// shown.
        /// </summary>
        internal async Task<bool> VerificaPermissaoGps(bool mostraMensagens)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                if (status != PermissionStatus.Granted)
                {
                    // The switch has only a default label, so every status other than Granted,
                    // including Unknown, takes the same path.
                    switch (status)
                    {
                        default:
                            if (mostraMensagens)
                            {
                                // The rationale alert appears only when the platform reports that
                                // an explanation should come before the request. The request
                                // itself is made either way.
                                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                                {
                                    await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGPSAlerta, commerce.Resources.AppResources.PermissoesGPSNecessario, commerce.Resources.AppResources.Ok);
                                }

                                var requestStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                                // The request returns a dictionary keyed by permission. Replacing
                                // status here makes the checks below judge the user's answer, not
                                // the state before asking.
                                status = requestStatus[Permission.Location];
                            }
                            else
                            {
                                // Silent mode never prompts, so a missing permission simply yields
                                // false.
                                return false;
                            }
                            break;
                    }
                }

                // For example, a status of Denied that the user then grants in the dialog becomes
                // Granted here, so listening starts and the method returns true.
                if (status == PermissionStatus.Granted)
                {
                    var permiteDados = CrossGeolocator.Current;

                    // Skips starting when the shared geolocator is already listening, so repeated
                    // calls do not start it twice.
                    if (!permiteDados.IsListening)
                    {
                        // Asks for updates at least 10 seconds apart and after at least 50 meters
                        // of movement, without heading.
                        await permiteDados.StartListeningAsync(System.TimeSpan.FromSeconds(10), 50, false);
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Reached for any final status other than Granted and Unknown. Unknown skips
                    // this branch and falls through to return true.
                    var permGps = await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGPSNegado, commerce.Resources.AppResources.PermissoesGPSNegadoSettings, commerce.Resources.AppResources.Configuracoes, commerce.Resources.AppResources.Cancelar);

                    // DisplayAlert with accept and cancel labels yields true only when the accept
                    // (settings) button is chosen. Only then is the settings screen opened, and
                    // false is returned either way.
                    if (permGps)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }

                    return false;
                }
            }
            catch
            {

            }

            // Reached on Granted, on a final Unknown, and after any caught exception.
            return true;
        }

        /// <summary>
        /// Checks what gallery access needs: storage alone on Android API 23 and above, and storage
        /// plus camera everywhere else. The return rules match the location check, but nothing is
        /// started.
        /// </summary>
        internal async Task<bool> VerificaPermissaoGaleria(bool mostraMensagens)
        {
            try
            {
                var platform = Resolver.Resolve<IDevice>();

                // API 23 is the Android level that introduced runtime permission prompts. The
                // device service resolved from the IoC container supplies the platform and the SDK
                // level.
                if (platform.Platform == Device.Android && platform.Sdk >= 23)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                    if (status != PermissionStatus.Granted)
                    {
                        if (status != PermissionStatus.Granted)
                        {
                            if (mostraMensagens)
                            {
                                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                                {
                                    await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaAlerta, commerce.Resources.AppResources.PermissoesGaleriaNecessario, commerce.Resources.AppResources.Ok);
                                }

                                var requestStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                                // The storage entry of the request result replaces the earlier
                                // status before the final test.
                                status = requestStatus[Permission.Storage];
                            }
                            else
                            {
                                return false;
                            }
                        }

                        // Unknown after the request counts as success and returns true. Any other
                        // status that is not Granted leads to the settings alert.
                        if (status != PermissionStatus.Granted && status != PermissionStatus.Unknown)
                        {
                            var permGps = await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaNegado, commerce.Resources.AppResources.PermissoesGaleraNegadoSettings, commerce.Resources.AppResources.Configuracoes, commerce.Resources.AppResources.Cancelar);

                            if (permGps)
                            {
                                CrossPermissions.Current.OpenAppSettings();
                            }

                            return false;
                        }
                    }
                }
                else
                {
                    // Other platforms, and Android below API 23, check storage and camera together
                    // and ask for both in one request.
                    var cc = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    var cs = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                    if (cc != PermissionStatus.Granted || cs != PermissionStatus.Granted)
                    {
                        if (mostraMensagens)
                        {
                            // Only one rationale alert is shown: for storage when it is missing,
                            // otherwise for camera. Both use the same gallery texts.
                            if (cc != PermissionStatus.Granted)
                            {

                                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                                {
                                    await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaAlerta, commerce.Resources.AppResources.PermissoesGaleriaNecessario, commerce.Resources.AppResources.Ok);
                                }
                            }
                            else
                            {
                                if (cs != PermissionStatus.Granted)
                                {

                                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                                    {
                                        await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaAlerta, commerce.Resources.AppResources.PermissoesGaleriaNecessario, commerce.Resources.AppResources.Ok);
                                    }
                                }
                            }

                            // Both permissions are requested even if one was already granted, and
                            // the result replaces both statuses.
                            var requestStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage, Permission.Camera);
                            cc = requestStatus[Permission.Storage];
                            cs = requestStatus[Permission.Camera];
                        }
                        else
                        {
                            return false;
                        }

                        // Taken as a whole, this is true whenever either status is not Granted,
                        // because the last two clauses are covered by the first two. For example,
                        // cc Granted and cs Unknown still shows the settings alert, unlike the
                        // single-permission branch above.
                        if (cc != PermissionStatus.Granted || cs != PermissionStatus.Granted || (cc != PermissionStatus.Granted && cs != PermissionStatus.Unknown) || (cc != PermissionStatus.Unknown && cs != PermissionStatus.Granted))
                        {
                            var permGps = await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaNegado, commerce.Resources.AppResources.PermissoesGaleraNegadoSettings, commerce.Resources.AppResources.Configuracoes, commerce.Resources.AppResources.Cancelar);

                            if (permGps)
                            {
                                CrossPermissions.Current.OpenAppSettings();
                            }

                            return false;
                        }
                    }
                }
            }
            catch
            {

            }

            return true;
        }

        /// <summary>
        /// Checks camera access. On Android API 23 and above, a final Unknown counts as success,
        /// while on other platforms only Granted does.
        /// </summary>
        internal async Task<bool> VerificaPermissaoCamera(bool mostraMensagens)
        {
            try
            {
                var platform = Resolver.Resolve<IDevice>();

                if (platform.Platform == Device.Android && platform.Sdk >= 23)
                {
                    // Only the camera is checked on this branch. Storage plays no part in this
                    // method.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                    if (status != PermissionStatus.Granted)
                    {
                     
                            if (status != PermissionStatus.Granted)
                            {
                                if (mostraMensagens)
                                {
                                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                                    {
                                        // The camera prompts reuse the gallery alert texts.
                                        await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaAlerta, commerce.Resources.AppResources.PermissoesGaleriaNecessario, commerce.Resources.AppResources.Ok);
                                    }

                                    var requestStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                                    status = requestStatus[Permission.Camera];
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            // For example, if the status is Denied and stays Denied after asking,
                            // the settings alert is shown and false is returned. A final Unknown
                            // returns true instead.
                            if (status != PermissionStatus.Granted && status != PermissionStatus.Unknown)
                            {
                                var permGps = await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaNegado, commerce.Resources.AppResources.PermissoesGaleraNegadoSettings, commerce.Resources.AppResources.Configuracoes, commerce.Resources.AppResources.Cancelar);

                                if (permGps)
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }

                                return false;
                            }
                        
                    }
                }
                else
                {
                    // Outside Android API 23 and above, only the camera is checked and requested.
                    var cs = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                    if ( cs != PermissionStatus.Granted)
                    {
                        if (mostraMensagens)
                        {
                          

                                    if (cs != PermissionStatus.Granted)
                                    {

                                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                                        {
                                            await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaAlerta, commerce.Resources.AppResources.PermissoesGaleriaNecessario, commerce.Resources.AppResources.Ok);
                                        }
                                    
                                }

                            // A single-permission request. Its result replaces cs, so the final
                            // test judges the user's answer.
                            var requestStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                         
                            cs = requestStatus[Permission.Camera];
                        }
                        else
                        {
                            return false;
                        }

                        // Unlike the Android branch, Unknown here also shows the settings alert
                        // and returns false.
                        if ( cs != PermissionStatus.Granted )
                        {
                            var permGps = await B().DisplayAlert(commerce.Resources.AppResources.PermissoesGaleriaNegado, commerce.Resources.AppResources.PermissoesGaleraNegadoSettings, commerce.Resources.AppResources.Configuracoes, commerce.Resources.AppResources.Cancelar);

                            if (permGps)
                            {
                                CrossPermissions.Current.OpenAppSettings();
                            }

                            return false;
                        }
                    }
                }
            }
            catch
            {

            }

            // Reached when the camera is granted on the first check or after the request, on a
            // final Unknown in the Android branch, or after a caught exception.
            return true;
        }
    }
}
