/*
 * Holds a fixed snapshot of one file's download progress; the completion fraction and finished
 * flag are worked out from the two byte counts each time they are read.
 */
namespace commerce.Util
{
    /// <summary>
    /// Encapsula o progresso individual do download de um arquivo.
    /// </summary>
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
        {
            Filename = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public int TotalBytes
        {
            get;
            private set;
        }

        public int BytesReceived
        {
            get;
            private set;
        }

        public float PercentComplete
        {
            get
            {
                // This is a fraction, not a percentage: 512 of 2048 bytes gives 0.25. With
                // TotalBytes zero, the float division yields NaN or infinity instead of throwing.
                return (float)BytesReceived / (float)TotalBytes;
            }
        }

        public string Filename { get; private set; }

        public bool IsFinished { get { return BytesReceived == TotalBytes; } }
    }
}
