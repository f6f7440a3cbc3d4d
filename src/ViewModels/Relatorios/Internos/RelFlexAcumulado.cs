/*
 * Shows a two-column grid of configured partner percentages from terminal parameters. Each
 * percentage is keyed by a partner type, and one extra "all" entry holds a sum.
 */
using commerce.DB;
using System.Collections.Generic;
using commerce.Infrastructure;

namespace commerce.ViewModels.Relatorios.Internos
{
    public class RelFlexAcumulado : BaseRelatorioDataGrid
    {
        internal RelFlexAcumulado()
        {
            Title = Resources.AppResources.RelFlexAcumulado;
            
            // Keys are partner-type constants; Add throws if two constants share a value.
            var td = new Dictionary<string, decimal>();

            var ven = Terminal.TerminalParams.Instance.getDecimal(Constantes.CLIENTE_SOCIO_VENDEDOR_PERC);
            var sup = Terminal.TerminalParams.Instance.getDecimal(Constantes.CLIENTE_SOCIO_SUPERVISOR_PERC);
            var adm = Terminal.TerminalParams.Instance.getDecimal(Constantes.CLIENTE_SOCIO_ADM_PERC);
            var rep = Terminal.TerminalParams.Instance.getDecimal(Constantes.CLIENTE_SOCIO_REPRESENTANTE_PERC);
            var par = Terminal.TerminalParams.Instance.getDecimal(Constantes.CLIENTE_SOCIO_PARTICULAR_PERC);

            // The "all" entry adds only the vendor, supervisor and admin shares, e.g. 2 + 1 + 0.5
            // gives 3.5; representative and particular are not included.
            td.Add(Constantes.CLIENTE_SOCIO_TODOS, ven +sup + adm);
            td.Add(Constantes.CLIENTE_SOCIO_VENDEDOR, ven);
            td.Add(Constantes.CLIENTE_SOCIO_REPRESENTANTE, rep);
            td.Add(Constantes.CLIENTE_SOCIO_SUPERVISOR, sup);
            td.Add(Constantes.CLIENTE_SOCIO_PARTICULAR, par);
            td.Add(Constantes.CLIENTE_SOCIO_ADM, adm);

            // Each dictionary entry becomes one grid row, shown through the key and value columns
            // defined below.
            ItemSource = td;
            ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.SizeToCells;

            var cols = new List<Syncfusion.SfDataGrid.XForms.GridColumn>();
            cols.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn() { HeaderText = Resources.AppResources.descricao, MappingName = Constantes.COL_CHAVE, TextAlignment = Xamarin.Forms.TextAlignment.Start });
            // The value column applies the DF2 format constant.
            cols.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn() { HeaderText = Resources.AppResources.valor, MappingName = Constantes.COL_VALOR, Format = Constantes.DF2, TextAlignment = Xamarin.Forms.TextAlignment.Start });

            Columns = cols;

        }
    }
}
