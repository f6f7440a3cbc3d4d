/*
 * Shows a client's ENDEALT address rows, sorted by NOME, in a list whose row height is fixed
 * before the data loads. The query runs off the UI thread and its result is handed to the main
 * thread. Tapping a row opens the detail page for that row's ENDEALT_ID.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Infrastructure.SQLite;
using System.Linq;
using commerce.Helpers;
using commerce.Infrastructure;
using System.Threading.Tasks;
using commerce.DB;

namespace commerce.Pages.Clientes
{
    public partial class Cliente_EnderecosPage : ContentPage
    {
     
        public Cliente_EnderecosPage(Guid CLIENTE_ID)
        {
            InitializeComponent();
            GetRowHeight();
            GetDataSource(CLIENTE_ID);
        }

        void GetDataSource(Guid CLIENTE_ID)
        {
            // The query runs as a background task so the page appears at once; the list is
            // assigned inside BeginInvokeOnMainThread because the view must be changed on the UI
            // thread.
            _ = Task.Factory.StartNew(async () => {
                var data = await Util.Database.GetAsyncConnection(false).
                    Table<ENDEALT>().
                    Where(a => a.ID_CLIENTE == CLIENTE_ID).
                    OrderBy(a => a.NOME).ToListAsync();
                Device.BeginInvokeOnMainThread(() => {
                    ENDERECOSListView.ItemsSource = data;
                });
            });
        }

        void CONTATOSListView_HandleItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // The cast holds because ItemsSource is only ever the ENDEALT list built in
            // GetDataSource.
            Navigation.PushAsync(new Cliente_EnderecosDetPage( ((ENDEALT)e.Item).ENDEALT_ID));
        }

        private void GetRowHeight()
        {
            var l = new StackLayout();
            int spacing = (int)l.Spacing;
            int rowHeight = 0;
            Label NOME = new Label { Text = "A", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };
            // A one-letter line measured with a 4000 width never wraps, so this gives one line's
            // height. For example, with spacing 6 and heights of 22 and 16, the row is 6+22+6+16+6
            // = 56.
            rowHeight += spacing + (int)DependencyService.Get<TextMeter>().MeasureTextSize(NOME.Text, 4000, NOME.FontSize, NOME.FontFamily).Height;
            Label ENDE = new Label { Text = "A", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
            int pADRAO = (int)DependencyService.Get<TextMeter>().MeasureTextSize(ENDE.Text, 4000, ENDE.FontSize, ENDE.FontFamily).Height;
            rowHeight += spacing + pADRAO;
            ENDERECOSListView.RowHeight = rowHeight + spacing;
        }
    }
}
