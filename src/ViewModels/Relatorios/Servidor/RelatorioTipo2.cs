/*
 * Builds a two-series chart from a report's stored items, optionally limited to one filter id. The
 * series labels come from the report's column names. Each value that passes the text check is
 * split on ';' into a category shared by both series and one y value for each series.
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
	internal class RelatorioTipo2 : Graficos.ChartBaseViewModel
	{
		ObservableCollection<ChartDataPoint> itemSource2;
		public ObservableCollection<ChartDataPoint> ItemSource2 {
			get { return itemSource2; }
			protected set { itemSource2 = value; }
		}

		string labelSerie1 = bje.ajx ();
		public string LabelSerie1 {
			get { return labelSerie1; }
			set { labelSerie1 = value; }
		}
		string labelSerie2 = bje.ajY ();
		public string LabelSerie2 {
			get { return labelSerie2; }
			set { labelSerie2 = value; }
		}

		public RelatorioTipo2 (RELAT relat, Guid idFiltro = new Guid ())
		{
			Title = relat.NOME;
			ItemSource = new ObservableCollection<ChartDataPoint> ();
			ItemSource2 = new ObservableCollection<ChartDataPoint> ();
			PrimaryAxisTitle = bje.G ();
			SecondaryAxisTitle = bje.G ();
			// The labels are replaced only when NOM_COLS has at least two ';'-separated parts:
			// "Sales;Cost" sets Sales and Cost, while a single name keeps both field defaults.
			if (!string.IsNullOrEmpty (relat.NOM_COLS) && relat.NOM_COLS.Split (new char[] {
				';'
			}).Length >= 2) {
				LabelSerie1 = relat.NOM_COLS.Split (new char[] {
					';'
				}) [0];
				LabelSerie2 = relat.NOM_COLS.Split (new char[] {
					';'
				}) [1];
			}
			var connection = Database.GetConnection();
			using (connection.Lock (bje.r ())) {
				var itens =
					from item in connection.Table<RELAT_ITM> ()
					  where item.ID_RELAT == relat.RELAT_ID && (item.ID_FILT == idFiltro || idFiltro == Guid.Empty)
					orderby item.ID_FILT
					select item;
				foreach (var item in itens) {
					if (!string.IsNullOrEmpty (item.VALOR) && item.VALOR.Contains (bje.aFk ())) {
						var parte = item.VALOR.Split (new char[] {
							';'
						});
						double yVal = 0;
						double.TryParse (parte [1], NumberStyles.Float, CultureInfo.InvariantCulture, out yVal);
						ItemSource.Add (new ChartDataPoint (parte [0], yVal));

						// A missing or unparsable third field plots 0 in the second series, so
						// "Jan;3" adds (Jan,3) and (Jan,0). Each item that passes the check adds
						// one point to both series, which keeps them aligned.
						double yVal2 = 0;
						if (parte.Length > 2)
							double.TryParse (parte [2], NumberStyles.Float, CultureInfo.InvariantCulture, out yVal2);
						ItemSource2.Add (new ChartDataPoint (parte [0], yVal2));
					}
				}
			}
		}
	}
}
