/*
 * Holds the same six strings as DeviceAuth plus an ActivationID, all as settable properties.
 */
namespace commerce.Services.Messages
{
    public class DeviceAuthKey
    {
        public string ActivationID
        { get; set; }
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
