/*
 * Builds a tabbed page for one client identified by CLIENTE_ID. The constructor sets a Cliente
 * holding that id as the binding context, sets the title and then adds the tabs. The details tab
 * is always added. Each other tab is added only when its terminal setting is true. The reports tab
 * is added last, after the report list has been loaded asynchronously.
 */
using A;
using aka;
using commerce.Pages.Relatorios;
using commerce.Resources;
using commerce.ViewModels.Clientes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using commerce.Terminal;

namespace commerce.Pages.Clientes
{
    public class ClienteTabPage : Controls.BaseTabbedPage
    {
        public ClienteTabPage(Guid CLIENTE_ID)
        {
            // Only the id is set on this Cliente; its other fields keep their defaults.
            BindingContext = new Cliente { CLIENTE_ID = CLIENTE_ID };
            InitializeComponent();
            AdicionaPaginas(CLIENTE_ID);
        }

        private void InitializeComponent()
        {
            Title = bje.aq();
        }

        /// <summary>
        /// Because this is async void, the constructor does not wait for it. Tabs before the await
        /// appear at once, and the reports tab is added only when the query completes.
        /// </summary>
        private async void AdicionaPaginas(Guid CLIENTE_ID)
        {
            TerminalParams config = TerminalParams.Instance;
            Children.Add(new Cliente_DetalhesPage());

            // Each setting defaults to false when absent, so an optional tab stays hidden unless
            // enabled. The tab order follows the order of these checks.
            if (config.getBoolean(bje.am(), false))
            {
                Children.Add(new Cliente_ContatosPage(CLIENTE_ID));
            }
            if (config.getBoolean(bje.aN(), false))
            {
                Children.Add(new Cliente_EnderecosPage(CLIENTE_ID));
            }
            if (config.getBoolean(bje.an(), false))
            {
                Children.Add(new Cliente_InfoBancPage(CLIENTE_ID));
            }
            if (config.getBoolean(bje.aO(), false))
            {
                Children.Add(new Cliente_TitulosPage());
            }
            if (config.getBoolean(bje.ao(), false))
            {
                Children.Add(new Cliente_AcompanhamentosPage());
            }
            if (config.getBoolean(bje.aP(), false))
            {
                Children.Add(new Cliente_ObsPage(CLIENTE_ID));
            }
            if (config.getBoolean(bje.ap(), false))
            {
                Children.Add(new Cliente_MapaPage(CLIENTE_ID));
            }
            List<DB.RELAT> RELATS = await Relatorios.Relatorios.RelatoriosPorCliente();
            if (config.getBoolean(bje.acX(), false))
            {
                // Built-in entries have no stored report, so they carry Guid.Empty and a TIPO of 1
                // or 2.
                RELATS.Add(new DB.RELAT { RELAT_ID = Guid.Empty, NOME = AppResources.HistoricoDeProdutosVendidos, TIPO = 1 });
            }
            // This entry is added unconditionally, so the list holds at least one item before the
            // count check.
            RELATS.Add(new DB.RELAT { RELAT_ID = Guid.Empty, NOME = AppResources.HistoricoDePedidos, TIPO = 2 });
            if (RELATS.Count > 0)
            {
                Children.Add(new Cliente_Relatorios(CLIENTE_ID, RELATS));
            }
        }
    }
}
