/*
 * create returns a Stream from a stream and a compress flag; one overload takes a MemoryStream by
 * ref.
 */
using System.IO;
namespace commerce.Services.Platform.Compression
{
    public interface IGZipStream
    {
        Stream create(Stream compressedStream, bool compress);
        Stream create(ref MemoryStream compressedStream, bool compress);
    }
}
