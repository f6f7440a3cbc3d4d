/*
 * User name, password, device token, device name and model, and app version, held as six settable
 * strings.
 */
namespace commerce.Services.Messages
{
    public class DeviceAuth
    {
        public string Username
        { get; set; }
        public string Password
        { get; set; }
        public string DeviceToken
        { get; set; }
        public string DeviceName
        { get; set; }
        public string DeviceModel
        { get; set; }
        public string AppVersion
        { get; set; }
    }
}
