/*
 * Shows a four-column grid of rows read from the local database. The query is filtered by the open
 * and partially settled title statuses and by a start date that a terminal parameter sets. Tapping
 * a row opens a titles page for the client whose id is in that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using aka;
using commerce.Infrastructure;
using commerce.Infrastructure.SQLite;
using commerce.Pages.Clientes;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels.Clientes;
using commerce.ViewModels.Relatorios;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using commerce.Terminal;

namespace commerce.ViewModels.Relatorios.Internos
{
	public class RelSituacaoFinanceira : BaseRelatorioDataGrid
	{
		public RelSituacaoFinanceira()
		{
			Title = AppResources.RelSituacaoFinanceira;
			// A terminal parameter gives the number of days to look back. With 30, minDate is 30
			// days before today at midnight, since DateTime.Today has no time part.
			var minDate = DateTime.Today.AddDays(-TerminalParams.Instance.getInt(bje.ahD()));
			var sql = bje.aKm();
			var conexao = Database.GetConnection(false);
			// ToList runs while the lock is held, so every row is read before the lock is
			// released.
			using (conexao.Lock(bje.r()))
				this.ItemSource = conexao.Query<Infrastructure.Tuple<double, int, string, string, Guid>>(sql, global::A.TituloStatus.Aberto, global::A.TituloStatus.QuitadoParcialmente, minDate).ToList();

			this.Columns = new List<GridColumn>()
			{
				new GridTextColumn() { HeaderText = AppResources.valor, MappingName = bje.di(), Format = bje.dJ(), Width = 100},
				new GridTextColumn() {HeaderText = AppResources.QntDoc, MappingName = bje.dj(), Format = bje.aaz(), Width = 80},
				new GridTextColumn() { HeaderText = AppResources.codigo, MappingName = bje.Hd(), Width = 60 },
				new GridTextColumn() { HeaderText = AppResources.rsocial, MappingName = bje.HD(), Width = 400, TextAlignment = Xamarin.Forms.TextAlignment.Start}
			};
		}

		public override async void ItemTapped(object DataRow, string Column)
		{
			// A second tap is dropped while a push is still running. The lock is released after
			// the awaited push finishes, or at once for a row of another type.
			if (!AcquireTapLock())
				return;
			// The Guid in Item5 becomes CLIENTE_ID for the new page's binding context.
			if (DataRow is Infrastructure.Tuple<double, int, string, string, Guid> T)
				await ((App)Application.Current).PushAsync(new Cliente_TitulosPage() { BindingContext = new Cliente() { CLIENTE_ID = T.Item5 } });
			ReleaseTapLock();
		}
	}
}
