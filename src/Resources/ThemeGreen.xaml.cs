/*
 * Resource dictionary whose entries come from compiled XAML markup.
 */
namespace commerce.Resources
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ThemeGreen : ResourceDictionary
	{
		public ThemeGreen ()
		{
			// Populates the dictionary from its XAML.
			InitializeComponent ();
		}
	}
}
