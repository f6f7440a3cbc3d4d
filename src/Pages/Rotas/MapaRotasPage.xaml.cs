/*
 * Loads the page's XAML, then centres its map on a fixed point with a wide view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;

namespace commerce.Pages.Rotas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapaRotasPage : ContentPage
	{
		public MapaRotasPage ()
		{
			InitializeComponent();

			// This must follow InitializeComponent, which creates customMap from the XAML; the
			// 2300 km radius sets how much area shows.
			customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(-13, -54),Distance.FromKilometers(2300)));
		}
	}
}
