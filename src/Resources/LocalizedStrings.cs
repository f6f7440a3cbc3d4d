namespace commerce.Resources
{
    using System.Reflection;
    using Util;

    /// <summary>
    /// The texts and setting names of the device activation and the version check
    /// (Extentions/DeviceAuthChecker, Extentions/VersionChecker). The company server's addresses
    /// are read from the settings under their own names, so a setting points them at a server.
    /// </summary>
    internal static class LocalizedStrings
    {
        // Settings keys; the theme the server sends is the one the app starts with.
        internal const string Root_Username = nameof(Root_Username), Root_Password = nameof(Root_Password), Options_Code = nameof(Options_Code);
        internal const string LocalUsername = nameof(LocalUsername), LocalPassword = nameof(LocalPassword);
        internal const string ServerAddress = nameof(ServerAddress), ServerPort = nameof(ServerPort), ServicePath = nameof(ServicePath), ServerDatabase = nameof(ServerDatabase);
        internal const string ThemeApp = Constants.THEME, InfoUser = nameof(InfoUser);

        internal static string RootUrl => UserConfig.Instance.getString(nameof(RootUrl));
        internal static string PostDeviceAuthUrl => UserConfig.Instance.getString(nameof(PostDeviceAuthUrl));
        internal static string VersionUrlAddress => UserConfig.Instance.getString(nameof(VersionUrlAddress));
        internal static string GetVersionUrl => UserConfig.Instance.getString(nameof(GetVersionUrl));
        internal const string GetStringMediaType = "application/json";

        // Log texts: message, member and file.
        internal const string SuccessEvent = "Dispositivo autorizado", ErrorResponseEvent = "Autorização do dispositivo recusada";
        internal const string DeviceAuth = "DeviceAuthChecker.Authorization", VersionChecker_Check = "VersionChecker.Check";

        internal static class FileStrings
        {
            internal const string AppDevice = "Extentions/DeviceAuthChecker.cs", AppVersionChecker = "Extentions/VersionChecker.cs";
        }

        internal static class AppInfo
        {
            internal static string Version => typeof(LocalizedStrings).GetTypeInfo().Assembly.GetName().Version.ToString();
        }
    }
}
