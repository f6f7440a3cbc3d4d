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
        // Settings keys: the names Login stores the same settings under; the theme the server sends is the one the app starts with.
        internal static string Root_Username => aka.bje.qe(); internal static string Root_Password => aka.bje.qF(); internal static string Options_Code => aka.bje.qf();
        internal static string LocalUsername => aka.bje.ED(); internal static string LocalPassword => aka.bje.Ed();
        internal static string ServerAddress => aka.bje.EE(); internal static string ServerPort => aka.bje.Ee(); internal static string ServicePath => aka.bje.EF(); internal static string ServerDatabase => aka.bje.Ef();
        internal static string ThemeApp => Constants.THEME; internal static string InfoUser => aka.bje.oA();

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
