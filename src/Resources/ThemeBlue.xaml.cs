using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    [XamlFilePath("Resources/ThemeBlue.xaml")]
    public partial class ThemeBlue : ResourceDictionary 
    {
        /// <summary>
        /// InitializeComponent must run first, since PrimaryColor is defined before styles
        /// reference it.
        /// </summary>
        public ThemeBlue()
		{
			InitializeComponent ();
		}
	}
}
