/*
 * Carousel page that binds to a new Principal view model and calls its carga method each time the
 * page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;

using Nextdata.Extensions;
using commerce.ViewModels;

namespace commerce.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrincipalPageP : CarouselPage {

		#region PrincipalPage

		public PrincipalPageP() {
			InitializeComponent();
			this.BindingContext = new Principal();
		}
		
		protected override void OnAppearing() {
			// If the BindingContext has been replaced by something other than a Principal, the
			// cast yields null and carga is skipped.
			var principal = (this.BindingContext as Principal);
			if(principal != null)
				principal.carga();
		}
	}
	#endregion PrincipalPage
}
