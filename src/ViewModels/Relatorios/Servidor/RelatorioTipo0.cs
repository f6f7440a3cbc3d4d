/*
 * Fills a data grid from a report's stored items. The constructor takes the title and column
 * layout from the report record, then, while holding the connection lock, turns each matching
 * item's value into a row object and adds it in filter-id order.
 */
using System;
using System.Linq;
using aka;
using commerce.DB;
using commerce.Util;

namespace commerce.ViewModels.Relatorios.Servidor
{
	public class RelatorioTipo0 : BaseRelatorioDataGrid
	{
		internal RelatorioTipo0 (RELAT relatorio, Guid filtro = new Guid ())
		{
			Title = relatorio.NOME;
			MapType (
				relatorio.NOM_COLS,
				relatorio.TAM_COLS,
				relatorio.TIPO_COLS
			);
			var connection = Database.GetConnection();
			using (connection.Lock (bje.r ())) {
				// An empty filtro, which is the default, keeps every item of the report; any other
				// value keeps only the items with that filter id.
				var itens =
					from item in connection.Table<RELAT_ITM> ()
					where item.ID_RELAT == relatorio.RELAT_ID && (filtro == Guid.Empty || item.ID_FILT == filtro)
					orderby item.ID_FILT
					select item;
				foreach (var item in itens) {
					object objeto = CreateObjectFromValue (item.VALOR);
					((System.Collections.IList)ItemSource).Add (objeto);
				}
			}
		}
	}
}
