/*
 * Loads a client's product sales history from the local SQLite store and shows it in a Syncfusion
 * data grid whose columns are picked by a stored array of boolean preferences.
 * CarregarTabelaInfoProd queries on a background task and keeps the rows in lstCLIINFOPROD. It
 * then adds one or more grid columns for each enabled flag and, last, binds the rows to the grid
 * on the main thread. FilerRecords is a separate row predicate that matches product names against
 * FilterText, ignoring case.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Models;
using commerce.Util;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Infrastructure;

namespace commerce.ViewModels.Relatorios
{
    public class vm_Relatorio_HistoricoDeProdutosPage : Base
    {
        /// <summary>
        /// Backing field for lstCLIINFOPROD; it stays null until the first query in
        /// CarregarTabelaInfoProd finishes.
        /// </summary>
        private ObservableCollection<CLIINFOPROD> lstCLIINFOPROD1;
        public vm_Relatorio_HistoricoDeProdutosPage()
        {
            
        }

        /// <summary>
        /// Each load assigns a new collection rather than refilling the old one, so the grid picks
        /// up fresh rows only through the ItemsSource assignment at the end of
        /// CarregarTabelaInfoProd.
        /// </summary>
        public ObservableCollection<CLIINFOPROD> lstCLIINFOPROD
        {
            get { return lstCLIINFOPROD1; }
            set { this.lstCLIINFOPROD1 = value; }
        }
        /// <summary>
        /// Starts as an empty string because FilerRecords calls Equals and ToLower on FilterText
        /// directly, so it must not be set to null.
        /// </summary>
        private string filterText = "";

        public string FilterText
        {
            get
            {
                return filterText;
            }
            set
            {
                this.filterText = value;

            }
        }

        private void PropertyChangedEventHandler()
        {
            
        }

        /// <summary>
        /// Takes an object so it can be used as a predicate over grid rows; it returns true only
        /// for CLIINFOPROD rows whose product name contains the filter text.
        /// </summary>
        public bool FilerRecords(object order)
        {
            // Any object that is not a CLIINFOPROD becomes null here and falls through to the
            // final return false.
            var item = order as CLIINFOPROD;
            if (item != null && FilterText.Equals("") && !String.IsNullOrEmpty(FilterText))
            {
                return true;
            }
            if (item != null)
            {
                // Both sides are lowercased before the comparison. For example, a name of
                // "Parafuso 10mm" with the filter "PARA" compares "parafuso 10mm" against "para"
                // and matches. With the default empty filter, Contains("") is true, so every row
                // that has a name passes.
                var nome = item.NOME_PRODUTO?.ToLower();
                var filtro = FilterText.ToLower();
                // A row whose product name is null never passes, not even with an empty filter.
                if (nome == null)
                {
                    return false;
                }
                return nome.Contains(filtro);
            }
            return false;
        }


        /// <summary>
        /// Returns at once; the query, the column setup and the binding all happen later on a task
        /// started here. Passing Guid.Empty for produtoId loads every product of the client.
        /// </summary>
        internal void CarregarTabelaInfoProd(Guid clienteId, Guid produtoId, SfDataGrid dgHistoricoProdutos)
        {
            Task.Factory.StartNew(async () =>
            {
                var database = Util.Database.GetAsyncConnection(false);
                // Guid.Empty works as the "no product chosen" value, which widens the query to all
                // of the client's rows.
                if (produtoId == Guid.Empty)
                {
                    // The client's rows are ordered by product id, so the grid's initial order
                    // groups them by product.
                    lstCLIINFOPROD = new ObservableCollection<CLIINFOPROD>(await database.Table<CLIINFOPROD>()
                        .Where(p => p.ID_CLIENTE == clienteId)
                        .OrderBy(p => p.ID_PRODUTO)
                        .ToListAsync());
                }
                else
                {
                    // Narrows the query to a single client and product pair, ordered the same way
                    // as the branch above.
                    lstCLIINFOPROD = new ObservableCollection<CLIINFOPROD>(await database.Table<CLIINFOPROD>()
                        .Where(p => p.ID_CLIENTE == clienteId && p.ID_PRODUTO == produtoId)
                        .OrderBy(p => p.ID_PRODUTO)
                        .ToListAsync());
                }

        // Flags 0 through 11 each switch on one column group, so the stored array must have at
        // least 12 entries or the indexing below throws.
        var booleanConfigArray = TerminalParams.Instance.getBooleanArray(Constantes.Pref_Contantes.HISTORICO_PROD_DET1_ARRAY);
        // Automatic columns are turned off so that only the flagged columns appear. Each
        // MappingName below must match a CLIINFOPROD property name for its cells to show values.
        dgHistoricoProdutos.AutoGenerateColumns = false;
        // Star sizing divides the spare width among the columns, while the columns with an
        // explicit Width keep that width.
        dgHistoricoProdutos.ColumnSizer = ColumnSizer.Star;
       
        if (booleanConfigArray[0])
        {
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "CODIGO_PRODUTO",
                HeaderText = Resources.AppResources.historicoProdDet1_codigo

            });
        }
        if (booleanConfigArray[1])
        {
            // The fixed width and word wrapping let long reference codes break across lines
            // instead of stretching the column.
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "REFERENCIA_PRODUTO",
                HeaderText = Resources.AppResources.historicoProdDet1_referencia,
                Width = 150,
                LineBreakMode = LineBreakMode.WordWrap

            });
        }

        if (booleanConfigArray[2])
        {
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "CODB_PRODUTO",
                HeaderText = Resources.AppResources.historicoProdDet1_codb

            });
        }
        if (booleanConfigArray[3])
        {
            // The product name gets the widest fixed column (200) and wraps for the same reason.
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "NOME_PRODUTO",
                HeaderText = Resources.AppResources.historicoProdDet1_nome,
                Width = 200,
                LineBreakMode = LineBreakMode.WordWrap

            });
        }
        if (booleanConfigArray[4])
        {
            // The "N2" format shows two decimal places; for example, 1234.5 appears as 1,234.50
            // under a culture that uses a comma to group thousands.
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "ULTPRECO",
                HeaderText = Resources.AppResources.historicoProdDet1_ultpreco,
                Format = "N2"
            });
        }
        if (booleanConfigArray[5])
        {
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "ULTQUANT",
                HeaderText = Resources.AppResources.historicoProdDet1_ultquant
            });
        }

        if (booleanConfigArray[6])
        {
            // The "d" format shows the last sale as a short date in the current culture.
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "ULTVENDA",
                HeaderText = Resources.AppResources.historicoProdDet1_ultvenda,
                Format = "d"
            });
        }

        // Flag 7 adds a pair of columns, previous year then current year, so the two values sit
        // side by side.
        if (booleanConfigArray[7])
        {

            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "ANO_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_anoant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "ANO_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_anoatual
            });
        }
        // Flag 8 adds four columns, with each semester's previous-period value followed by its
        // current-period value.
        if (booleanConfigArray[8])
        {

            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "SEMESTRE1_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_semestre1ant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "SEMESTRE1_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_semestre1atual
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "SEMESTRE2_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_semestre2ant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "SEMESTRE2_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_semestre2atual
            });
        }
        // Flag 9 adds eight columns for the four quarters, each as a previous-period column
        // followed by a current-period column.
        if (booleanConfigArray[9])
        {

            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE1_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre1ant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE1_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre1atual
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE2_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre2ant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE2_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre2atual
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE3_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre3ant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE3_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre3atual
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE4_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre4ant
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "TRIMESTRE4_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_trimestre4atual
            });
        }
        if (booleanConfigArray[10])
        {
            // The month pair uses a fixed width of 120 with wrapping, so the two headers stay
            // narrow.
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "MES_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_mesant,
                Width = 120,
                LineBreakMode = LineBreakMode.WordWrap
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "MES_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_mesatual,
                Width = 120,
                LineBreakMode = LineBreakMode.WordWrap
            });
        }
        if (booleanConfigArray[11])
        {
            // The average pair uses the same fixed width and wrapping as the month pair.
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "MEDIA_ANT",
                HeaderText = Resources.AppResources.historicoProdDet1_mediaant,
                Width = 120,
                LineBreakMode = LineBreakMode.WordWrap
            });
            dgHistoricoProdutos.Columns.Add(new GridTextColumn()
            {
                MappingName = "MEDIA_ATUAL",
                HeaderText = Resources.AppResources.historicoProdDet1_mediaatual,
                Width = 120,
                LineBreakMode = LineBreakMode.WordWrap
            });
        }

            // The binding runs on the main thread and comes after the query and all column
            // additions, so the grid receives its rows only once its columns are set up.
            Device.BeginInvokeOnMainThread(() =>
            {
                dgHistoricoProdutos.ItemsSource = lstCLIINFOPROD;

            });
        });
        }

        internal delegate void NotificacaoHandler();
    }
}
