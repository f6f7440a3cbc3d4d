/*
 * Lists a client's reports, opens the tapped one and filters the list as search text changes. A
 * report with a non-empty RELAT_ID opens a generic data-grid page through the navigation service;
 * otherwise its TIPO picks a built-in report page. Every page opened receives the client id kept
 * by the constructor.
 */
using commerce.Controls;
using commerce.DB;
using commerce.Pages.Relatorios;
using commerce.ViewModels.Relatorios.Internos;
using commerce.ViewModels.Relatorios.Servidor;
using commerce.ViewModels.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Common;

namespace commerce.Pages.Clientes
{
	public partial class Cliente_Relatorios : ContentPage
	{
		public List<RELAT> DataSource;
		Guid _clienteId;
		public Cliente_Relatorios(Guid clienteId, List<RELAT> relatorios)
		{
			InitializeComponent();
            DataSource = relatorios;
            _clienteId = clienteId;
			// The list starts out showing the full DataSource; searches later replace ItemsSource
			// with filtered copies.
			RELATORIOSListView.ItemsSource = DataSource;
		}

		private void RELATORIOSListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item is RELAT relat)
            {
                
                if(relat.RELAT_ID != Guid.Empty)
                {
                    var n = DependencyService.Get<INavigationService>();

                    n.PushAsync(PageName.RelatorioDataGrid, new RelatorioTipo0(relat, _clienteId), true);
                }
                else
                {
                    // TIPO 1 pushes its page directly on Navigation, TIPO 2 goes through the
                    // navigation service with a view model, and any other value does nothing.
                    switch (relat.TIPO)
                    {
                        case 1:
                            Navigation.PushAsync(new Relatorio_HistoricoDeProdutosPage(_clienteId, Guid.Empty));
                            break;
                        case 2:
                            var vm = new RelHistoricoDePedidos(_clienteId);
                            var n = DependencyService.Get<INavigationService>();
                            n.PushAsync(PageName.RelatorioBuscaPedidoPage, vm, true);
                            break;
                        default:
                            break;
                    }
                }

            }
		}

		private void BUSCARSearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Filtering runs on a background task, and only the ItemsSource assignment is sent
			// back to the main thread.
			Task t = new Task(() => {


				// Each search filters the full DataSource, so clearing the text restores every
				// report. Both sides are upper-cased, so "vend" matches "Vendas".
				var data = DataSource.Where(r => r.NOME.ToUpper().Contains(e.NewTextValue.ToUpper())).ToList();

				Device.BeginInvokeOnMainThread(() => {

					RELATORIOSListView.ItemsSource = data;

				});
			});
			t.Start();
		}
	}
}
