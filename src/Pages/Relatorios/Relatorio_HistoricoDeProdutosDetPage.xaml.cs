/*
 * Loads one CLIINFOPROD record and one PRODUTO record by their ids, binds each to its own section
 * and titles the page with the product name.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace commerce.Pages.Relatorios
{
	public partial class Relatorio_HistoricoDeProdutosDetPage : ContentPage
	{
        public Relatorio_HistoricoDeProdutosDetPage(Guid CLIINFOPROD_ID, Guid PRODUTO_ID)
		{
			InitializeComponent ();
            var connection = Util.Database.GetConnection(false);
            using (connection.Lock("Relatorio_HistoricoDeProdutosDetPage"))
            {
                // If no row matches, FirstOrDefault yields null and the section gets a null
                // context.
                CLIINFOPRODSection.BindingContext = connection.Table<DB.CLIINFOPROD>().Where(x => x.CLIINFOPROD_ID == CLIINFOPROD_ID).FirstOrDefault();
                var prod = connection.Table<DB.PRODUTO>().Where(x => x.PRODUTO_ID == PRODUTO_ID).FirstOrDefault();
                PRODSection.BindingContext = prod;
                // Falls back to the ND resource when the product is missing or its name is null.
                Title = prod?.NOME ?? commerce.Resources.AppResources.ND;
            }
		}
	}
}
