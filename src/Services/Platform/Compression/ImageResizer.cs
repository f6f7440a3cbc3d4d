/*
 * ResizeImage takes image bytes and float width and height, returning bytes.
 */
namespace commerce.Services.Platform.Compression
{
    public interface ImageResizer
    {
        byte[] ResizeImage (byte[] imageData, float width, float height);
    }
}
