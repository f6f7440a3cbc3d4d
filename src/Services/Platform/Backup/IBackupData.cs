/*
 * BackupDatabase takes a database name and returns a string.
 */
namespace commerce.Services.Platform.Backup
{
    public interface IBackupData
    {
        string BackupDatabase(string dbName);
    }
}
