/*
 * JSON body of a backup upload: credentials, device identifier and gzip-compressed database bytes,
 * which Json.NET writes as base64.
 */
namespace commerce.Services.Backup
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    public class BackupFile
    {
        public string UserName
        { get; set; }
        public string Password
        { get; set; }
        public string DeviceId
        { get; set; }
        public byte[] Data
        { get; set; }
    }
}
