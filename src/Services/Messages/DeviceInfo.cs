/*
 * Activation ID, local credentials, database, server name, port and path, theme, device model, app
 * version and user info for one device.
 */
namespace commerce.Services.Messages
{
    public class DeviceInfo
    {
        public string ActivationID
        { get; set; }
        public string LocalUsername
        { get; set; }
        public string LocalPassword
        { get; set; }
        public string Database
        { get; set; }
        /// <summary>
        /// An int, so it reads 0 when it was never set.
        /// </summary>
        public int PortNumber
        { get; set; }
        public string Path
        { get; set; }
        public string ServerName
        { get; set; }
        public string Theme
        { get; set; }
        public string DeviceModel
        { get; set; }
        public string AppVersion
        { get; set; }
        public string UserInfo
        {
            get; set;
        }
    }
}
