/*
 * Lets XAML set an image from an embedded resource by name, with the name given as the extension's
 * content; a null name yields a null image source.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
    [ContentProperty("Source")]
	public class FileImageSourceExtension : IMarkupExtension
    {
        string source;
        public string Source
        {
            get => source;
            set
            {
                source = value;
            }
        }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source, (System.Reflection.Assembly)null);
        }
    }
}
