/*
 * Loads the customer record on a background task and puts its OBS text into OBSLabel on the main
 * thread. If no record is found, the label text is set to null.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace commerce.Pages.Clientes
{
    public partial class Cliente_ObsPage : ContentPage
    {
        public Cliente_ObsPage(Guid CLIENTE_ID)
        {
            this.InitializeComponent();

            Task.Run(async () =>
            {
                var cliente = await Util.Database.GetAsyncConnection(false).FindAsync<DB.CLIENTE>(CLIENTE_ID);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.OBSLabel.Text = cliente?.OBS;
                });
            });
        }
    }
}
