/*
 * Single method; SetTheme receives the theme as a string.
 */
namespace commerce.Services.Platform.Device
{
    public interface ITheme
    {
        void SetTheme(string theme);
    }
}
