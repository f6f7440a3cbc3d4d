// Stands in for the Android platform's isolated storage and Application.Properties store, over a real folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    sealed class PhoneStorage : IIsolatedStorageFile
    {
        readonly string root;

        public PhoneStorage(string root) => this.root = root;

        string Full(string path)
        {
            var full = Path.GetFullPath(Path.Combine(root, path));
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new UnauthorizedAccessException("Outside the application's storage: " + path);
            return full;
        }

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    // Keeps Application.Properties in PropertyStore.forms in the storage folder.
    sealed class PhonePropertiesStore : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        static string FilePath => Path.Combine(Forms.StorageFolder, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = null;
            if (File.Exists(FilePath))
                using (var stream = File.OpenRead(FilePath))
                    result = (IDictionary<string, object>)serializer.ReadObject(stream);
            return Task.FromResult(result ?? new Dictionary<string, object>());
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var temp = FilePath + ".tmp";
            using (var stream = File.Create(temp))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            File.Move(temp, FilePath, true);
            return Task.CompletedTask;
        }
    }
}
