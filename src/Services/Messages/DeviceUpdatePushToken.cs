/*
 * Credentials and device identity as in DeviceAuthKey but without DeviceName, plus a push server
 * number and a push token.
 */
namespace commerce.Services.Messages
{
    public class DeviceUpdatePushToken
    {
        public string ActivationID
        { get; set; }
        public string Username
        { get; set; }
        public string Password
        { get; set; }
        public string DeviceToken
        { get; set; }
        /// <summary>
        /// No push server values are defined here; when unset it reads 0.
        /// </summary>
        public int PushServer
        { get; set; }
        public string PushToken
        { get; set; }
        public string DeviceModel
        { get; set; }
        public string AppVersion
        { get; set; }
    }
}
