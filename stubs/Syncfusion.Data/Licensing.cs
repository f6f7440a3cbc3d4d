// Stand-in for Syncfusion.Licensing (Syncfusion.Data assembly): the app registers its vendor key here at start.
// The key is only recorded; the stand-in controls do not check it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        internal static string RegisteredKey;

        public static void RegisterLicense(string licenseKey)
        {
            RegisteredKey = licenseKey;
        }
    }
}
