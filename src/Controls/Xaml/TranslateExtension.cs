/*
 * Markup extension that looks up Text in a resource manager for the culture resolved when the
 * extension is created. It falls back to Text itself when no translation is found and formats the
 * result with StringFormat when one is set.
 */
using commerce.Infrastructure.IoC;
using commerce.Services.Platform.Localization;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Controls.Xaml
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        private const string ResourceId = "commerce.Resources.AppResources"; 
        public TranslateExtension()
        {
            ci = Resolver.Resolve<ICultureInfo>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }
        public string StringFormat { get; set; }

        /// <summary>
        /// Lazy builds a single ResourceManager on first use and shares it across all instances; it
        /// reads this assembly's resources.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(aka.bje.aCE(), typeof(TranslateExtension).GetTypeInfo().Assembly));

        public object ProvideValue(IServiceProvider serviceProvider)
        {

            if (Text == null)
            {
                // With no Text, the aka.bje.G() value is returned, passed through StringFormat
                // when one is set.
                if (string.IsNullOrEmpty(StringFormat))
                    return aka.bje.G();
                else
                {
                    return string.Format(StringFormat, aka.bje.G());
                    
                }
            }

            var translation = resmgr.Value.GetString(Text, ci);
            if (translation == null)
                translation = Text;

            if (string.IsNullOrEmpty(StringFormat))
                return translation;
            else
            {
                // StringFormat takes the translation as argument zero, e.g. "Total: {0}" with
                // "Price" gives "Total: Price".
                return string.Format(StringFormat, translation);
                
            }
        }
    }
}
