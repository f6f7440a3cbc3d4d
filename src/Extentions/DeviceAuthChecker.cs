/*
 * Posts the stored login, password and activation code, along with device details, to a remote
 * endpoint in a background task. On a successful reply it copies connection settings, theme and
 * user info from the JSON body into the user configuration. The request is sent only when
 * Database.IsLoaded is true and an activation code is stored. Authorization returns before the
 * request completes, and its outcome reaches only the log. Each setting is written only when it
 * differs from the value already stored.
 */
namespace commerce.Extentions
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using Infrastructure;
    using IoC = Infrastructure.IoC;
    using Newtonsoft.Json;
    using Services.Platform.Device;
    using DeviceAuthKey = Services.Messages.DeviceAuthKey;
    using DeviceInfo = Services.Messages.DeviceInfo;
    using Util;

    using static commerce.Resources.LocalizedStrings;

    internal class DeviceAuthChecker
    {
        /// <summary>
        /// Authorization device with check login and password
        /// </summary>
        internal static void Authorization()
        {
            if (Database.IsLoaded)
            {
                // The task is neither awaited nor kept, so callers cannot wait for it or see its
                // result.
                Task.Run(async () =>
                {
                    // With UseCookies off, the handler neither stores nor sends cookies.
                    HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

                    DeviceAuthKey model = new DeviceAuthKey
                    {
                        Username = UserConfig.Instance.getString(Root_Username),
                        Password = UserConfig.Instance.getString(Root_Password),
                        ActivationID = UserConfig.Instance.getString(Options_Code)
                    };

                    // With no activation code nothing is sent and no configuration changes; this
                    // is checked before the device is resolved.
                    if (string.IsNullOrEmpty(model.ActivationID))
                        return;

                    IDevice appDevice = IoC.Resolver.Resolve<IDevice>();

                    model.DeviceToken = appDevice.Id;
                    model.DeviceModel = appDevice.Name;
                    model.AppVersion = new AssemblyName(typeof(DeviceAuthChecker).GetTypeInfo().Assembly.FullName).Version.ToString();

                    try
                    {
                        // PostDeviceAuthUrl is resolved relative to this base address.
                        client.BaseAddress = new Uri(RootUrl);
                        client.DefaultRequestHeaders.Accept.Clear();
                        // The Accept header and the request body use the same media type.
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(GetStringMediaType));

                        JsonConvert.SerializeObject(model);

                        HttpResponseMessage response = await client.PostAsync(PostDeviceAuthUrl,
                            new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, GetStringMediaType));

                        // A non-success status skips every configuration update and writes only an
                        // error log entry.
                        if (response.IsSuccessStatusCode)
                        {
                            Log.AppendLog(SuccessEvent, DeviceAuth, FileStrings.AppDevice, 52);

                            // A body that fails to parse as DeviceInfo throws here and is handled
                            // by the catch below.
                            DeviceInfo deviceInfo = JsonConvert.DeserializeObject<DeviceInfo>(await response.Content.ReadAsStringAsync());

                            if (deviceInfo.LocalUsername != UserConfig.Instance.getString(LocalUsername))
                            {
                                UserConfig.Instance.setParam(LocalUsername, deviceInfo.LocalUsername);
                            }
                            if (deviceInfo.LocalPassword != UserConfig.Instance.getString(LocalPassword))
                            {
                                UserConfig.Instance.setParam(LocalPassword, deviceInfo.LocalPassword);
                            }
                            if (deviceInfo.ServerName != UserConfig.Instance.getString(ServerAddress))
                            {
                                UserConfig.Instance.setParam(ServerAddress, deviceInfo.ServerName);
                            }
                            // The port is compared as text, so PortNumber 8080 against a stored
                            // "8080" causes no write.
                            if (deviceInfo.PortNumber.ToString() != UserConfig.Instance.getString(ServerPort))
                            {
                                UserConfig.Instance.setParam(ServerPort, deviceInfo.PortNumber.ToString());
                            }
                            if (deviceInfo.Path != UserConfig.Instance.getString(ServicePath))
                            {
                                UserConfig.Instance.setParam(ServicePath, deviceInfo.Path);
                            }
                            if (deviceInfo.Database != UserConfig.Instance.getString(ServerDatabase))
                            {
                                UserConfig.Instance.setParam(ServerDatabase, deviceInfo.Database);
                            }
                            if (deviceInfo.Theme != UserConfig.Instance.getString(ThemeApp))
                            {
                                UserConfig.Instance.setParam(ThemeApp, deviceInfo.Theme);
                            }
                            if (deviceInfo.UserInfo != UserConfig.Instance.getString(InfoUser))
                            {
                                UserConfig.Instance.setParam(InfoUser, deviceInfo.UserInfo);
                            }
                        }
                        else
                            Log.AppendLog(ErrorResponseEvent, DeviceAuth, FileStrings.AppDevice);
                    }
                    catch (Exception error)
                    {
                        // Network and JSON errors are logged and swallowed. Settings written
                        // before the failure stay written.
                        Log.AppendError(error, DeviceAuth, FileStrings.AppDevice);
                    }
                });
            }
        }
    }
}
