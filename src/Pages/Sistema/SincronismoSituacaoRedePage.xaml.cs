/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema {
	public partial class SincronismoSituacaoRedePage : commerce.Controls.BasePage {
		public SincronismoSituacaoRedePage () => InitializeComponent ();
	}
}
