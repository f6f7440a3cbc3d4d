using commerce.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfDataGrid.XForms;
using System.ComponentModel;

namespace commerce.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipalPageT : ContentPage
	{
		public PrincipalPageT ()
		{
			InitializeComponent ();

            BindingContext = new Principal();

            chart.SelectionChanging += Chart_SelectionChanging;
        }

        /// <summary>
        /// Runs each time the page appears, so the dashboard data reloads on every return to this
        /// screen.
        /// </summary>
        protected override void OnAppearing()
        {
			(BindingContext as Principal)?.Loaded();
		}

        /// <summary>
        /// A chart segment selection opens the report, acting on the selection change before it
        /// completes.
        /// </summary>
        private void Chart_SelectionChanging(object sender, ChartSelectionChangingEventArgs e)
        {
            (BindingContext as Principal)?.RedirecionaRelatorio();
        }

        void BannersListView_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                // Column 1 takes the remaining width only while the banner list is shown; a zero
                // width lets the other columns fill the grid instead of leaving an empty gap.
                PrincipalGrid.ColumnDefinitions[1].Width = BannersListView.IsVisible ? GridLength.Star : new GridLength(0);
            }
        }    
    }
}
