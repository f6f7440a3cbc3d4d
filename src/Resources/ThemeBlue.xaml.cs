/*
 * Resource dictionary filled from its XAML markup, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class ThemeBlue : ResourceDictionary 
    {
        public ThemeBlue()
		{
			// Adds the entries defined in the XAML to this dictionary.
			InitializeComponent ();
		}
	}
}
