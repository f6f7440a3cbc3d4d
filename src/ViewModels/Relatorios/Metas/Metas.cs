/*
 * Builds a sales-goal KPI report for a grid that can show one of two layouts. ItemsSource queries
 * nine-column goal rows from the local database and inner-joins them with TiposMeta on the type
 * key to get each goal's label. It then either lists the goals active today or lays out a
 * three-month comparison per seller. While building the rows it also refills Columns so each
 * MappingName matches a property of the rows it returns, so Columns only matches the current
 * layout after ItemsSource has been evaluated. TrocaRelatorioCommand switches the layout and asks
 * Property to rebuild ItemsSource.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using commerce.Resources;
using commerce.Util;
using SQLite;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace commerce.ViewModels.Relatorios.Metas {
    using commerce.Infrastructure;

    public class Metas : Base {
        private ICommand _trocaRelatorioCommand;
        private ColumnSizer _columnSizer;
        private int _numRelatorio;
        /// <summary>
        /// Created once and then cleared and refilled in place on every evaluation of ItemsSource,
        /// so anything holding this list sees the new columns.
        /// </summary>
        private List<GridColumn> _columns = new List<GridColumn>();

        public Metas()
        {
            Title = AppResources.KPI;
            ColumnSizer = ColumnSizer.Auto;
            
            TrocaRelatorioCommand = new Command(d =>
            {
                // Cycles the layout index 0 → 1 → 0. The invalidation after it makes ItemsSource
                // run again, which rebuilds both the rows and Columns.
                NumRelatorio = (NumRelatorio + 1) % 2;
                Property.Invalidate(nameof(ItemsSource));
            });
        }

        public ICommand TrocaRelatorioCommand { get => _trocaRelatorioCommand; private set => _trocaRelatorioCommand = value; }

        public ColumnSizer ColumnSizer { get => _columnSizer; set => _columnSizer = value; }

        public List<GridColumn> Columns { get => _columns; private set => _columns = value; }
        
        public IList ItemsSource => Property.Get(async () =>
        {
            // Every row keeps the same tuple item positions: Item2 is the seller shown in the
            // grid, Item3 is the goal type key matched against TiposMeta, Item4 is the goal month,
            // Item5 and Item6 are start and end dates, and Item7 to Item9 are the three amounts.
            var data = await Database.GetAsyncConnection(false).QueryAsync<Tuple<Guid, string, int, DateTime, DateTime, DateTime, decimal,
                decimal, decimal>>(Resources.SQL.Relatorio.Metas);

            var datas = data.ToList();
            
            // d1 is the first day of the current month and d2 is its last day. For a 30-day month,
            // d1 is day 1, d1.AddMonths(1) is day 1 of the next month, and one day back gives day
            // 30. d3 and d4 are the first days of the previous two months.
            var d1 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var d2 = d1.AddMonths(1).AddDays(-1);
            var d3 = d1.AddMonths(-1);
            var d4 = d1.AddMonths(-2);
            
            // Stays null, and the grid gets no rows, if NumRelatorio holds any value besides 0 or
            // 1. Its private setter is only changed by the modulo toggle.
            IList ret = null;
            switch (NumRelatorio)
            {
                case 0:
                    // Rows whose type key is not one of the seven in TiposMeta are dropped by the
                    // inner join. The month and year are split out so they can be compared with
                    // today's values.
                    var listTemp = datas.Join(TiposMeta, d => d.Item3, d => d.Item1, (d, e) =>
                        new Tuple<Guid, string, int, int, int, DateTime, DateTime, decimal, decimal, decimal, string>(
                            d.Item1, d.Item2, d.Item3, d.Item4.Year, d.Item4.Month, d.Item5, d.Item6, d.Item7, d.Item8,
                            d.Item9, e.Item2)).Where(d =>
                    {
                        // Keeps a row if its goal month is the current month and both dates are
                        // unset (year 1, the DateTime default), or if today falls between its
                        // start date and its end date.
                        if (d.Item4 == DateTime.Today.Year && d.Item5 == DateTime.Today.Month &&
                            d.Item6.Year == 1 && d.Item7.Year == 1) return true;
                        return d.Item6 <= DateTime.Today && d.Item7.Date >= DateTime.Today;
                    }).ToList();

                    Columns.Clear();
                    // Each MappingName must exactly match a property name of the anonymous rows
                    // built below, or that column stays empty.
                    Columns.AddRange(new List<GridColumn>
                    {
                        new GridTextColumn
                        {
                            HeaderText = AppResources.COLUMN_Vendedor,
                            MappingName = "Vendedor",
                            TextAlignment = TextAlignment.Start
                        },
                        new GridTextColumn
                        {
                            HeaderText = AppResources.ColumnMeta,
                            MappingName = "Meta",
                            TextAlignment = TextAlignment.Start
                        },
                        new GridNumericColumn
                        {
                            HeaderText = AppResources.ColumnMetaValFaturado,
                            MappingName = "MetaPositiveValFaturado"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = AppResources.ColumnMetaQntFracionadaProdutos,
                            MappingName = "MetaPositiveQntFracionadaProdutos"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = AppResources.ColumnValObjetivoFaturado,
                            MappingName = "ValObjetivoPositiveFaturado"
                        },
                        new GridDateTimeColumn
                        {
                            HeaderText = AppResources.ColumnDataInicialMeta,
                            MappingName = "DataInicial"
                        },
                        new GridDateTimeColumn
                        {
                            HeaderText = AppResources.ColumnDataFinalMeta,
                            MappingName = "DataFinal"
                        }
                    });
                    
                    // Unset dates of year 1 are shown as the current month's bounds d1 and d2. The
                    // rows are ordered by seller.
                    ret = listTemp.Select(d => new
                        {
                            Vendedor = d.Item2, Meta = d.Item11, MetaPositiveValFaturado = d.Item8,
                            MetaPositiveQntFracionadaProdutos = d.Item9, ValObjetivoPositiveFaturado = d.Item10,
                            DataInicial = d.Item6.Year == 1 ? d1 : d.Item6.Date, DataFinal = d.Item7.Year == 1 ? d2 : d.Item7.Date
                        }).OrderBy(d => d.Vendedor)
                        .ToList();
                    break;
                case 1:
                    // Only goals with both dates unset, which are tied only to their month, take
                    // part here. Item4 is moved to the first of its month so the equality checks
                    // against d1, d3 and d4 ignore the day and time.
                    var rel = datas.Join(TiposMeta, d => d.Item3, d => d.Item1, (d, e) =>
                            new Tuple<Guid, string, int, DateTime, DateTime, DateTime, decimal, decimal, decimal, string>(
                                d.Item1, d.Item2, d.Item3, new DateTime(d.Item4.Year, d.Item4.Month, 1), d.Item5, d.Item6,
                                d.Item7, d.Item8, d.Item9, e.Item2))
                        .Where(d => d.Item5.Year == 1 && d.Item6.Year == 1).GroupBy(d =>
                            new {Vendedor = d.Item2, Meta = d.Item10, Fracao = d.Item3})
                        .Select(d => new
                            {
                                d.Key.Vendedor, d.Key.Meta, d.Key.Fracao,
                                MetaAtual = d.Where(e => e.Item4 == d1).FirstOrDefault()?.Item7,
                                ObjetivoAtual = d.Where(e => e.Item4 == d1).FirstOrDefault()?.Item8,
                                LimiteAtual = d.Where(e => e.Item4 == d1).FirstOrDefault()?.Item9,
                                MetaMenos1 = d.Where(e => e.Item4 == d3).FirstOrDefault()?.Item7,
                                ObjetivoMenos1 = d.Where(e => e.Item4 == d3).FirstOrDefault()?.Item8,
                                MetaMenos2 = d.Where(e => e.Item4 == d4).FirstOrDefault()?.Item7,
                                ObjetivoMenos2 = d.Where(e => e.Item4 == d4).FirstOrDefault()?.Item8
                            }).ToList();

                    // The three-month layout has different row properties, so the columns from the
                    // other layout are thrown away first.
                    Columns.Clear();
                    Columns.AddRange(new List<GridColumn>
                    {
                        new GridTextColumn
                        {
                            HeaderText = AppResources.COLUMN_Vendedor,
                            MappingName = "Vendedor",
                            TextAlignment = TextAlignment.Start
                        },
                        new GridTextColumn
                        {
                            HeaderText = AppResources.ColumMetasMeta,
                            MappingName = "Meta",
                            TextAlignment = TextAlignment.Start
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasMetaAtual, d1, d1),
                            MappingName = "MetaAtual"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasObjetivoAtual, d1, d1),
                            MappingName = "ObjetivoAtual"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasLimiteAtual, d1, d1),
                            MappingName = "LimiteAtual"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasMetaAtual, d3, d3),
                            MappingName = "MetaMenos1"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasObjetivoAtual, d3, d3),
                            MappingName = "ObjetivoMenos1"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasMetaAtual, d4, d4),
                            MappingName = "MetaMenos2"
                        },
                        new GridNumericColumn
                        {
                            HeaderText = string.Format(AppResources.ColumnMetasObjetivoAtual, d4, d4),
                            MappingName = "ObjetivoMenos2"
                        }
                    });
                    
                    // This is a list of the grouped anonymous rows. A month with no row for a
                    // seller, goal label and type gives null in that cell instead of zero.
                    ret = rel;
                    break;
            }

            return ret;
        });

        public int NumRelatorio { get => _numRelatorio; private set => _numRelatorio = value; }

        /// <summary>
        /// Maps the goal type key read from the database to its display label. The labels are read
        /// from AppResources once, when the type is initialised.
        /// </summary>
        internal static List<Tuple<int, string>> TiposMeta = new List<Tuple<int, string>>
        {
            new Tuple<int, string>(1, AppResources.MetaValFaturado),
            new Tuple<int, string>(2, AppResources.MetaNumProdutos),
            new Tuple<int, string>(3, AppResources.MetaNumProdutosDistintos),
            new Tuple<int, string>(4, AppResources.MetaNumEmbalagens),
            new Tuple<int, string>(5, AppResources.MetaNumClientes),
            new Tuple<int, string>(6, AppResources.MetaQntFracionadaProdutos),
            new Tuple<int, string>(7, AppResources.MetaPeso)
        };

        /// <summary>
        /// Has no behaviour here. Derived view models can override it to react to a double tap on a
        /// row and column.
        /// </summary>
        public virtual void ItemDoubleTapped(object DataRow, string Column)
        {
        }

        /// <summary>
        /// Empty like the double-tap hook; an override receives the tapped row object and the
        /// column name.
        /// </summary>
        public virtual void ItemTapped(object DataRow, string Column)
        {
        }
    }
}
