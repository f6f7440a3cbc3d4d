using System;
using commerce.DB;
using commerce.Util;
using SQLite;
using Xamarin.Forms;
namespace commerce.Pages.Clientes;
public partial class Cliente_ContatosDetPage : ContentPage
{
	public Cliente_ContatosDetPage(Guid CONTATO_ID)
	{
		InitializeComponent();
		var connection = Database.GetConnection(false);
		// The lock keeps other threads off the connection while the lookup runs.
		using (connection.Lock())
		{
			// Find matches CONTATO_ID against the primary key; with no match it yields null, so
			// the page's bindings stay empty.
			base.BindingContext = connection.Find<CONTATO>(CONTATO_ID);
		}
	}
}
