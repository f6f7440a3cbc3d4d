/*
 * Loads a client's bank-detail rows synchronously and binds them to the list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;

namespace commerce.Pages.Clientes
{

    public partial class Cliente_InfoBancPage : ContentPage
    {

        /// <summary>
        /// Lists the client's bank details (CLIINFOBANC rows).
        /// </summary>
        public Cliente_InfoBancPage(Guid CLIENTE_ID)
        {
            InitializeComponent();
            var db = Util.Database.GetConnection(false);
            // The connection lock is held until ToList has read every matching row.
            using (db.Lock())
                INFOBANCListView.ItemsSource = db.Table<DB.CLIINFOBANC>().Where(i => i.ID_CLIENTE == CLIENTE_ID).ToList();
        }
    }
}
