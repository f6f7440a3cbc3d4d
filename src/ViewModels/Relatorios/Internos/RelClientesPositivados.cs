/*
 * Builds a grid report that counts, per client, this seller's orders placed in the current month
 * and in each of the two months before it. The constructor reads the seller from the configuration
 * table, queries both PEDIDO and PEDIDO_ANT inside a database lock, and groups the merged rows by
 * client into four-field rows. It then defines four text columns that bind to those row fields.
 */
using commerce.DB;
using commerce.Infrastructure.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Nextdata.Extensions;

namespace commerce.ViewModels.Relatorios.Internos
{
    public class RelClientesPositivados : BaseRelatorioDataGrid
    {
        internal RelClientesPositivados()
        {
            Title = commerce.Resources.AppResources.RelClientesPositivados;

            var db = Util.Database.GetConnection();

            using (db.Lock())
            {

                // First day of the month two months back, so the window covers three calendar
                // months; if today is in March, dtIni is the first of January.
                var dtIni = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);

                // Uses only the first CONFIGURACAO row; First throws if that table has no row.
                var vendedor = ((long)db.Table<CONFIGURACAO>().First().id_vendedor).ToGuid();

                var allped = db.Query<PEDIDO>(@"SELECT DATA, ID_CLIENTE, ID_CONDICAO_COMERCIAL FROM PEDIDO WHERE DATA >= ? AND ID_VENDEDOR = ? AND ID_CONDICAO_COMERCIAL <> 102 AND ID_TIPO_PEDIDO <> ? COLLATE NOCASE;", dtIni, vendedor, vendedor);
                // Merging both tables into one list lets a single grouping count orders from
                // either source.
                allped.AddRange(db.Query<PEDIDO_ANT>(@"SELECT DATA, ID_CLIENTE, ID_CONDICAO_COMERCIAL FROM PEDIDO_ANT WHERE DATA >= ? AND ID_VENDEDOR = ? AND ID_CONDICAO_COMERCIAL <> 102 AND ID_TIPO_PEDIDO <> ? COLLATE NOCASE;", dtIni, vendedor, vendedor));

                // The name comes from CLIENTE, then CLIENTE_INAT, then the ND resource text. The
                // three counts compare only the month number, e.g. today's month, the month before
                // and the month before that.
                var grped = allped.GroupBy(a => a.ID_CLIENTE).Select(a => new Tupla<string, int, int, int>(db.Find<CLIENTE>(a.Key)?.RSOCIAL ?? db.Find<CLIENTE_INAT>(a.Key)?.RSOCIAL ?? Resources.AppResources.ND, a.Count(d => d.DATA.Month == System.DateTime.Today.Month), a.Count(d => d.DATA.Month == System.DateTime.Today.AddMonths(-1).Month), a.Count(d => d.DATA.Month == System.DateTime.Today.AddMonths(-2).Month)));

                ItemSource = grped;
            }

            var cols = new List<Syncfusion.SfDataGrid.XForms.GridColumn>();
            // MappingName values V1 to V4 must match the property names on the rows built above,
            // in that order.
            cols.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn() { HeaderText = commerce.Resources.AppResources.rsocial, MappingName = "V1", MinimumWidth = 150, ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.SizeToCells });
            cols.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn() { HeaderText = commerce.Resources.AppResources.mesAtual, MappingName = "V2", ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.SizeToCells });
            cols.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn() { HeaderText = commerce.Resources.AppResources.mesPassado, MappingName = "V3", ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.SizeToCells });
            cols.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn() { HeaderText = commerce.Resources.AppResources.mesRetrasado, MappingName = "V4", ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.SizeToCells });

            Columns = cols;
        }
    }
}
