/*
 * Resource dictionary whose entries come from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Resources {
	public partial class Theme : ResourceDictionary {
		
		public Theme ()
		{
			// Without this call the dictionary has no entries.
			InitializeComponent();
		}
	}
}
