/*
 * Turns a report's stored items into one chart series. Every item of the report is read in
 * filter-id order under the connection lock. Each value that passes the text check is split on
 * ';': the first field becomes the category and the second becomes the y value.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Syncfusion.SfChart.XForms;
using aka;
using commerce.DB;
using commerce.Util;

namespace commerce.ViewModels.Relatorios.Servidor
{
	internal class RelatorioTipo1 : Graficos.ChartBaseViewModel
	{
		public RelatorioTipo1 (RELAT R)
		{
			Title = R.NOME;
			ItemSource = new ObservableCollection<ChartDataPoint> ();
			PrimaryAxisTitle = bje.G ();
			SecondaryAxisTitle = bje.G ();
			var connection = Database.GetConnection();
			using (connection.Lock (bje.r ())) {
				var itens =
					from item in connection.Table<RELAT_ITM> ()
					where item.ID_RELAT == R.RELAT_ID
					orderby item.ID_FILT
					select item;
				foreach (var item in itens) {
					if (!string.IsNullOrEmpty (item.VALOR) && item.VALOR.Contains (bje.aFk ())) {
						var parte = item.VALOR.Split (new char[] {
							';'
						});
						double yVal = 0;
						// A second field that fails to parse leaves yVal at 0, so "Jan;abc" plots
						// Jan at 0. The invariant culture reads '.' as the decimal point, so
						// "Jan;1.5" plots 1.5.
						double.TryParse (parte [1], NumberStyles.Float, CultureInfo.InvariantCulture, out yVal);
						ChartDataPoint chartdatapoint = new ChartDataPoint (parte [0], yVal);
						ItemSource.Add (chartdatapoint);
					}
				}
			}
		}
	}
}
