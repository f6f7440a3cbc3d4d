/*
 * Reads the current CultureInfo and sets the locale from one.
 */
using System.Globalization;

namespace commerce.Services.Platform.Localization
{
    public interface ICultureInfo
    {
        CultureInfo GetCurrentCultureInfo();
        void         SetLocale(CultureInfo ci);
    }
}
