/*
 * Name and version strings for one entry of HardwareInfo.INSTALLEDAPPS.
 */
namespace commerce.Services.Messages
{
    public class AppInfo
    {
        public string
        Name
        { get; set; }
        public string
        Version
        { get; set; }
    }
}
