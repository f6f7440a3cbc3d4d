/*
 * Runs a query filtered by two title statuses and a start date. It shows the rows in four columns
 * with the same headers, formats and widths as the financial situation report, but it has no tap
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using aka;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.ViewModels.Relatorios.Internos;
using commerce.Util;
using Syncfusion.SfDataGrid.XForms;

namespace commerce.ViewModels.Relatorios
{
	class RelHistoricoDePedidos : BaseRelatorioDataGrid
	{
		internal RelHistoricoDePedidos()
		{
			this.Title = AppResources.HistoricoDePedidos;
			// minDate is today at midnight moved back by a whole number of days. A count of 0
			// keeps today, and a negative count moves it forward.
			var minDate = DateTime.Today.AddDays(-global::A.A.Instance.getInt(bje.ahD()));
			var sql = bje.aKL();
			var conexao = Database.A(false);
			using (conexao.Lock(bje.r()))
				this.ItemSource = conexao.Query<commerce.Infrastructure.Tuple<double, int, string, string>>(sql, global::A.g.Aberto, global::A.g.QuitadoParcialmente, minDate).ToList();

			this.Columns = new List<GridColumn>()
			{
				new GridTextColumn() { HeaderText = AppResources.valor, MappingName = bje.di(), Format = bje.dJ(), Width = 100},
				new GridTextColumn() {HeaderText = AppResources.QntDoc, MappingName = bje.dj(), Format = bje.aaz(), Width = 80},
				new GridTextColumn() { HeaderText = AppResources.codigo, MappingName = bje.Hd(), Width = 60 },
				new GridTextColumn() { HeaderText = AppResources.rsocial, MappingName = bje.HD(), Width = 400, TextAlignment = Xamarin.Forms.TextAlignment.Start }
			};
		}
	}
}
