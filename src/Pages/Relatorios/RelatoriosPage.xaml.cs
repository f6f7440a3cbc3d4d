/*
 * Shows the list of reports in a Xamarin.Forms page, filters it by name as the user types, and
 * opens the report that is tapped. The list loads asynchronously at construction into dataSource,
 * which both the list view and the search handler read. A report with a non-empty id is dispatched
 * on its TIPO value, in some cases after pushing a modal page (date picker, client search or
 * selection list) and awaiting its Result. A report with an empty id is built through
 * BaseRelatorio instead, with a details page as fallback.
 */
using commerce.Controls.Xaml;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Pages.Clientes;
using commerce.Util;
using commerce.ViewModels.Relatorios;
using Nextdata.Extensions.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.Pages.Relatorios
{
    public partial class RelatoriosPage : ContentPage
    {
        public List<RELAT> dataSource;
        /// <summary>
        /// Holds the last value picked in SelecionaFiltroAsync. The Selecao branch reads it right
        /// after awaiting that method, and it is null when nothing was chosen.
        /// </summary>
        object item;

        /// <summary>
        /// Started without awaiting from the constructor, so dataSource stays null until the query
        /// finishes. The assignment is posted to the main thread before it touches the list view.
        /// </summary>
        async void GetDataSource()
        {
            var getDataSource = await Relatorios.TodosRelatorios();

            Device.BeginInvokeOnMainThread(() =>
            {
                dataSource = getDataSource;
                RELATORIOSListView.ItemsSource = dataSource;
            });
        }

        public RelatoriosPage()
        {
            InitializeComponent();
            GetDataSource();
        }

        public async Task AbrirRelatorio(RELAT relat)
        {


            if (relat == null)
                return;

            // A non-empty RELAT_ID takes the TIPO-based path, and any TIPO value not listed
            // returns without doing anything. An empty Guid falls through to BaseRelatorio and
            // then to Relatorio_DetalhesPage.
            if (relat.RELAT_ID != Guid.Empty)
            {
                switch (relat.TIPO)
                {
                    case (int)TipoRelat.Simples:
                        await Relatorios.GeraRelatorio(relat);
                        break;
                    case (int)TipoRelat.Data:
                        await Relatorios.GeraRelatorio(relat);
                        break;
                    case (int)TipoRelat.Cliente_Data:
                        await Relatorios.GeraRelatorio(relat);
                        break;
                    case (int)TipoRelat.Cliente:
                        var buscaData = new SelecionaDataPage();
                        await Navigation.PushModalAsync(new NavigationPage(buscaData));
                        // A null result from the date page ends the case without generating
                        // anything. The chosen date reaches GeraRelatorio through the static
                        // Relatorios.result, not as an argument.
                        var Data = await buscaData.Result();
                        if (Data == null)
                        {
                            break;
                        }
                        Relatorios.result = Data;
                        await Relatorios.GeraRelatorio(relat);
                        break;
                    case (int)TipoRelat.ClienteData:
                        var clientePesquisa = new ClientesPage(0);
                        await Navigation.PushModalAsync(new NavigationPage(clientePesquisa));
                        var clienteSelecao = (CLIENTE)await clientePesquisa.Result();
                        if (clienteSelecao == null)
                        {
                            break;
                        }
                        await Relatorios.GeraRelatorio(relat, clienteSelecao.CLIENTE_ID);
                        break;
                    case (int)TipoRelat.Selecao:
                        // The selection comes back through the item field rather than as a return
                        // value. TAB_FILT gives the table, ID_FILT the key and COL_FILT the column
                        // to display.
                        await SelecionaFiltroAsync(relat.TAB_FILT, relat.ID_FILT, relat.COL_FILT);

                        if (item == null)
                        {
                            break;
                        }
                        await Relatorios.GeraRelatorio(relat, Guid.Empty, item);
                        break;
                    case (int)TipoRelat.Grafico:
                        var selecionaCliente = new ClientesPage(0);
                        await Navigation.PushModalAsync(new NavigationPage(selecionaCliente));
                        var Cliente = await selecionaCliente.Result() as CLIENTE;
                        if (Cliente == null)
                            break;
                        var Relat = await BaseRelatorio.GetRelatorio(relat, Cliente.CLIENTE_ID);
                        await Relat.Navigation.PushAsync(PageName.RelatorioGraficoBarrasSeries, Relat, true);
                        break;
                }
                // Returning here keeps reports that have an id from also going down the
                // BaseRelatorio path.
                return;
            }

            // A non-null report pushes its own Page. Otherwise montaRelatorio builds the details
            // page, which is pushed only when that method returns true.
            var relatorio = await BaseRelatorio.GetRelatorio(relat);

            if (relatorio != null)
            {
                await relatorio.Navigation.PushAsync(relatorio.Page, relatorio, true);
                return;
            }

            var p = new Relatorio_DetalhesPage(null, null);

            if (await p.montaRelatorio(relat))
            {
                Navigation.PushAsync(p).Forget();
            }

        }

        async void RELATORIOSListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
        {
            await AbrirRelatorio(e.Item as RELAT);
        }

        void BUSCASBar_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            // Filtering runs on a background task and posts the result to the main thread. Both
            // sides are upper-cased, so matching ignores case, and an empty text matches every
            // report.
            Task.Factory.StartNew(() =>
            {
                var resultado = dataSource.Where(r =>
                r.NOME.ToUpper().Contains(e.NewTextValue.ToUpper())).ToList();

                Device.BeginInvokeOnMainThread(() =>
                {
                    RELATORIOSListView.ItemsSource = resultado;
                });
            });
        }

        public async void selecionaFiltro(string classe, string pk, string descricao)
        {
            await SelecionaFiltroAsync(classe, pk, descricao);
        }

        async Task SelecionaFiltroAsync(string classe, string pk, string descricao)
        {
            // ModelPrefix plus classe must resolve to a mapped model type, and the table queried
            // is named by classe itself. The read lock is released before the modal selection page
            // opens.
            Type ModelType = Type.GetType(Database.ModelPrefix + classe);
            IList ListaSelecao = null;

            var conn = Database.GetConnection();
            using (conn.Lock(DbLock.Read))
            {
                var map = conn.GetMapping(ModelType);
                ListaSelecao = conn.Query(map, "SELECT * FROM " + classe).ToList();
            }

            var buscaSelecao = new BuscaPage(ListaSelecao, descricao, false, null, commerce.Resources.AppResources.selecione);
            await Navigation.PushModalAsync(new NavigationPage(buscaSelecao));
            var Selecao = await buscaSelecao.Result();
            item = Selecao;
        }
    }
}
