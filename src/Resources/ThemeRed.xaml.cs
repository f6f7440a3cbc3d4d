/*
 * Code-behind that loads a XAML resource dictionary compiled at build time.
 */
namespace commerce.Resources
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ThemeRed : ResourceDictionary
	{
		public ThemeRed ()
		{
			InitializeComponent ();
		}
	}
}
