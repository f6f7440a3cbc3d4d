/*
 * Displays log entries in a report grid. The constructor loads the rows and defines two text
 * columns. A double tap shows the tapped entry's full text in an alert.
 */
using System.Collections.Generic;
using aka;
using commerce.DB;
using commerce.Infrastructure;
using commerce.ViewModels.Relatorios;
using commerce.Util;
using Syncfusion.SfDataGrid.XForms;

namespace commerce.ViewModels.Relatorios.Internos
{
	public class RelLog : BaseRelatorioDataGrid
	{
		public RelLog()
		{
			Title = bje.aKl();
			ItemSource = Log.GetLogs();
			// The second column is wide and start-aligned to fit long text, and a double tap still
			// gives the whole text.
			Columns = new List<GridColumn>()
			{
				new GridTextColumn() { HeaderText = bje.hv(), MappingName = bje.hv(), Format = bje.qN(), Width = 100 },
				new GridTextColumn() { HeaderText = bje.aKM(), MappingName = bje.aKM(), Width = 400, TextAlignment = Xamarin.Forms.TextAlignment.Start}
			};
		}

		public override void ItemDoubleTapped(object DataRow, string Column)
		{
			LOG line = (DataRow as LOG);
			this.B().DisplayAlert(bje.aKl(), line.TEXTO, Resources.AppResources.Ok);
		}
	}
}
