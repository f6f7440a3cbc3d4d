/*
 * Builds a grid report of sales orders for one client or, when given Guid.Empty, for all clients.
 * The constructor lays out the columns and sets the filter to open date ranges. It then hooks the
 * filter's PropertyChanged and loads once, and each later notification re-runs CarregarListagem,
 * which builds a parameterized SQL query and replaces ItemSource with 13-item tuples. Filtros
 * turns the open date bounds into concrete values before opening the filter page, and ItemTapped
 * opens the tapped order. Column MappingNames and SQL aliases share the tuple item names, so a
 * column, its alias and its tuple position must change together.
 */
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using commerce.ViewModels.Pedidos;
using Nextdata.Extensions;
using Plugin.Permissions.Abstractions;
using Syncfusion.Data;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Relatorios.Internos
{
    public class RelHistoricoDePedidos : BaseRelatorioDataGrid
    {
        /// <summary>
        /// Backing field of Filtro. It is created here so Filtro is not null when the constructor
        /// assigns its defaults.
        /// </summary>
        private RelHistoricoDePedidosFiltro _ProdutosFiltros = new RelHistoricoDePedidosFiltro ( );
        /// <summary>
        /// Bound to the filter button; runs Filtros.
        /// </summary>
        public ICommand ProdutosFiltros { get; set; }

        /// <summary>
        /// Cliente fixes the report to one client; Guid.Empty lists every client and adds the name,
        /// company-name and tax-id columns.
        /// </summary>
        internal RelHistoricoDePedidos ( Guid Cliente )
        {
            Title = AppResources.HistoricoDePedidos;
            ProdutosFiltros = new Command ( Filtros );
            #region Columns
            // Columns are added in a fixed order, and the later inserts at index 5 rely on it:
            // index 5 is Observação until something is inserted before it.
            Columns = new List<GridColumn> ( );
            #region Código
            {
                // The code column binds to Item5, the order number. The count summary below uses
                // the same mapping, so change both together.
                var coluna = new GridTextColumn ( )
                {
                    HeaderText = AppResources.codigo,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item5 ),
                    Width = 120
                };
                Columns.Add ( coluna );
            }
            #endregion
            #region Data Pedido
            {
                var coluna = new GridTextColumn ( )
                {
                    HeaderText = AppResources.Data,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item3 ),
                    Format = DataTemplate.DateTemplate,
                    Width = 100
                };
                Columns.Add ( coluna );
            }
            #endregion
            #region Data Faturamento
            {
                var coluna = new GridTextColumn ( )
                {
                    HeaderText = AppResources.DataFatAbrev,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item4 ),
                    Format = DataTemplate.DateTemplate,
                    Width = 100
                };
                Columns.Add ( coluna );
            }
            #endregion
            #region Valor
            {
                // Item6 is the decimal order total from PDV_TOTAL, shown as currency.
                var coluna = new GridTextColumn ( )
                {
                    HeaderText = AppResources.valor,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item6 ),
                    Format = DataTemplate.MoedaTemplate,
                    Width = 100
                };
                Columns.Add ( coluna );
            }
            #endregion
            #region Situação
            {
                // Item12 is the status name from the TPPEDIDOSTATUS join, not the status id
                // carried in Item7.
                var coluna = new GridTextColumn ( )
                {
                    HeaderText = AppResources.situacao,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item12 ),
                    Width = 120,
                    TextAlignment = TextAlignment.Center,
                };
                Columns.Add ( coluna );
            }
            #endregion
            #region Observação
            {
                var coluna = new GridTextColumn ( )
                {
                    HeaderText = AppResources.Observacoes,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item13 ),
                    Width = 400,
                    TextAlignment = TextAlignment.Start,
                };
                Columns.Add ( coluna );
            }
            #endregion
            #endregion
            #region SummaryRows
            // One summary row, shown at the top: a DoubleAggregate over the order totals (Item6)
            // and a row count taken over the order-number column (Item5).
            SummaryRows = new List<GridTableSummaryRow> ( 1 )
            {
                new GridTableSummaryRow
                {
                    // The title resource is formatted with the literal texts Item1 and Item2; keep
                    // it in step with the Name values of the summary columns below, which are
                    // Item6 and Item1.
                    Title = string.Format ( AppResources.RelHistoricoDePedidosSummaryRowTitle, nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string,  string, string>.Item1 ), nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string,  string, string>.Item2 ) ),
                    ShowSummaryInRow = true,
                    Position = Syncfusion.SfDataGrid.XForms.Position.Top,
                    SummaryColumns = new System.Collections.ObjectModel.ObservableCollection<ISummaryColumn>
                    {
                        new GridSummaryColumn
                        {
                            Name = nameof(Tuple<int,Guid,DateTime,DateTime,string,decimal,Guid, string, string, string, string,  string, string>.Item6),
                            MappingName = nameof(Tuple<int,Guid,DateTime,DateTime,string,decimal,Guid, string, string, string, string,  string, string>.Item6),
                            Format = DataTemplate.MoedaTemplate,
                            SummaryType = SummaryType.DoubleAggregate
                        },
                        new GridSummaryColumn
                        {
                            Name = nameof(Tuple<int,Guid,DateTime,DateTime,string,decimal,Guid, string, string, string, string,  string, string>.Item1),
                            MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item5 ),
                            Format = DataTemplate.NumericoInteiroTemplate,
                            SummaryType = SummaryType.CountAggregate
                        }
                    }
                }
            };
            #endregion
            // An empty status list makes CarregarListagem add no status condition. MinValue and
            // MaxValue act as open bounds, and Filtros recognizes exactly these values when it
            // replaces them.
            Filtro.TpPedidoStatus = new List<TPPEDIDOSTATUS>();
            Filtro.DataFatIni = DateTime.MinValue;
            Filtro.DataFatFim = DateTime.MaxValue;
            Filtro.DataIni = DateTime.MinValue;
            Filtro.DataFim = DateTime.MaxValue;
            Filtro.Cliente = Cliente;
            // Client columns only make sense when no single client is fixed.
            Filtro.ClienteIsVisible = Cliente == Guid.Empty;

            if ( Filtro.ClienteIsVisible )
            {
                // Inserted before Observação, so the order becomes code, date, billing date,
                // value, status, name, company name, tax id, Observação.
                Columns.InsertRange ( 5, new List<GridColumn> {
                    new GridTextColumn
                    {
                        HeaderText = AppResources.nome,
                        MappingName = nameof(Tuple<int,Guid,DateTime,DateTime,string,decimal,Guid, string, string, string, string,  string, string>.Item8),
                        Width = 300,
                    },
                    new GridTextColumn
                    {
                        HeaderText = AppResources.rsocial,
                        MappingName = nameof(Tuple<int,Guid,DateTime,DateTime,string,decimal,Guid, string, string, string, string,  string, string>.Item9),
                        Width = 300,
                    },
                    new GridTextColumn
                    {
                        HeaderText = AppResources.cnpj,
                        MappingName = nameof(Tuple<int,Guid,DateTime,DateTime,string,decimal,Guid, string, string, string, string,  string, string>.Item10),
                        Width = 200,
                    }
                } );
            }

            // Off unless the terminal parameter is set. Inserting at 5 places the seller column
            // right after status, ahead of the client columns or, when they are absent, ahead of
            // Observação.
            if ( TerminalParams.Instance.getBoolean ( Chave.CadastroClienteExibirVendedorAssociado , false ) )
            {
                Columns.Insert ( 5, new GridTextColumn
                {
                    HeaderText = AppResources.Vendedor,
                    MappingName = nameof ( Tuple<int, Guid, DateTime, DateTime, string, decimal, Guid, string, string, string, string, string, string>.Item11 ),
                    Width = 300,
                } );
            }

            // Subscribing only after the defaults are assigned keeps those assignments from each
            // triggering a reload; the explicit call below then does the single initial load.
            Filtro.PropertyChanged += Filtro_PropertyChanged;
            CarregarListagem ( );
        }

        /// <summary>
        /// Every notification from the filter re-queries. The four date assignments in Filtros can
        /// therefore cause up to four reloads before the page opens.
        /// </summary>
        private void Filtro_PropertyChanged ( object sender , System.ComponentModel.PropertyChangedEventArgs e ) => CarregarListagem ( );

        /// <summary>
        /// Replaces open date bounds with concrete ones so the filter page shows real dates, then
        /// navigates there.
        /// </summary>
        private void Filtros ( object o )
        {
            // ItemSource is filled by the constructor's load, so it is not null here. The casts
            // below rely on CarregarListagem storing a List of exactly this tuple type.
            if ( ( ( System.Collections.IList ) ItemSource ).Count > 0 )
            {
                // Each bound is replaced only while it still holds its sentinel, so dates the user
                // already chose are kept. With rows loaded, the range spans the earliest to the
                // latest delivery date (Item3) and billing date (Item4).
                if ( Filtro.DataIni == DateTime.MinValue )
                    Filtro.DataIni = ( ItemSource as List<Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>> ).Min ( d => d.Item3 );
                if ( Filtro.DataFim == DateTime.MaxValue )
                    Filtro.DataFim = ( ItemSource as List<Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>> ).Max ( d => d.Item3 );

                if ( Filtro.DataFatIni == DateTime.MinValue )
                    Filtro.DataFatIni = ( ItemSource as List<Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>> ).Min ( d => d.Item4 );
                if ( Filtro.DataFatFim == DateTime.MaxValue )
                    Filtro.DataFatFim = ( ItemSource as List<Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>> ).Max ( d => d.Item4 );
            }
            else
            {
                // With no rows, both ranges default to the current month. On day 17, AddDays(-16)
                // gives day 1 of this month, and AddMonths(1) on that gives day 1 of the next
                // month.
                if ( Filtro.DataIni == DateTime.MinValue )
                    Filtro.DataIni = DateTime.Today.AddDays ( -( DateTime.Today.Day - 1 ) );

                if ( Filtro.DataFim == DateTime.MaxValue )
                    Filtro.DataFim = DateTime.Today.AddDays ( -( DateTime.Today.Day - 1 ) ).AddMonths ( 1 );

                if ( Filtro.DataFatIni == DateTime.MinValue )
                    Filtro.DataFatIni = DateTime.Today.AddDays ( -( DateTime.Today.Day - 1 ) );

                if ( Filtro.DataFatFim == DateTime.MaxValue )
                    Filtro.DataFatFim = DateTime.Today.AddDays ( -( DateTime.Today.Day - 1 ) ).AddMonths ( 1 );
            }
            // The page receives this same Filtro instance, so edits made there raise
            // PropertyChanged and reload this report.
            Navigation.PushAsync ( PageName.RelatorioBuscaPedidoFiltroPage , Filtro , true );
        }

        /// <summary>
        /// Rows that are not the report tuple are ignored.
        /// </summary>
        public override void ItemTapped ( object DataRow , string Column )
        {
            var Linha = DataRow as Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>;
            if ( Linha is object )
            {
                // Item1 is the P column of the query, cast to TipoPedido. The client id comes from
                // the filter rather than from the row.
                Navigation.PushAsync ( PageName.PedidoTabPage , new PedidoGeral
                {
                    TIPO_PEDIDO = ( TipoPedido ) Linha.Item1 ,
                    ID_PEDIDO = Linha.Item2 ,
                    ID_CLIENTE = Filtro.Cliente ,
                    ID_TPPEDIDOSTATUS = Linha.Item7 ,
                } , true );
            }
        }

        internal RelHistoricoDePedidosFiltro Filtro { get => _ProdutosFiltros; set => _ProdutosFiltros = value; }

        /// <summary>
        /// Builds the WHERE text and its positional arguments side by side, runs the query under a
        /// read lock and publishes the result.
        /// </summary>
        private void CarregarListagem ( )
        {
            var datas = new List<object> ( );

            // The clause starts with a bare column name so that every condition can be appended
            // uniformly with " AND".
            string where = nameof ( PEDIDOVENDA.ID_PEDIDOVENDA );

            where += $" AND {nameof ( PEDIDOVENDA.PDV_DTENTREGA )} >= ?";
            where += $" AND {nameof ( PEDIDOVENDA.PDV_DTENTREGA )} <= ?";
            // Arguments bind to the ? placeholders in order, so each datas.Add must follow the
            // same order as the text it pairs with.
            datas.Add ( Filtro.DataIni );
            datas.Add ( Filtro.DataFim );

            where += $" AND {nameof ( PEDIDOVENDA.PDV_DTFATURAMENTO )} >= ?";
            where += $" AND {nameof ( PEDIDOVENDA.PDV_DTFATURAMENTO )} <= ?";
            datas.Add ( Filtro.DataFatIni );
            datas.Add ( Filtro.DataFatFim );

            // Guid.Empty means no client condition.
            if ( Filtro.Cliente != Guid.Empty )
            {
                where += $" AND {nameof ( CLIENTE.CLIENTE_ID )} == ?";
                datas.Add ( Filtro.Cliente );
            }

            if ( Filtro.TpPedidoStatus is object && Filtro.TpPedidoStatus.Any ( ) )
            {
                // One placeholder per selected status: three statuses give "in ( ?,?,? )",
                // followed by their three ids in the same order.
                var Status = string.Join ( "," , Filtro.TpPedidoStatus.Select ( d => "?" ).ToList ( ) );
                where += $" AND {nameof ( PEDIDOVENDA.ID_TPPEDIDOSTATUS )} in ( {Status} )";
                var f = Filtro.TpPedidoStatus.Select ( d => d.TPPEDIDOSTATUS_ID as object ).ToList ( );
                datas.AddRange ( f );
            }

            // The final argument list holds the full where arguments repeated three times, in the
            // same order each time.
            var datas1 = new List<object> ( );
            datas1.AddRange ( datas );
            datas1.AddRange ( datas );
            datas1.AddRange ( datas );

            // Used only in pilot mode with seller filtering, as the last argument.
            var UID_MODULO_VENDEDOR = TerminalParams.Instance.getLong ( Chave.UID_MODULO_VENDEDOR ).ToGuid ( );

            // Each column alias is a tuple item name, which is how the query maps columns onto the
            // tuple. P comes from the DATA_ITEM self-join and is 1 for these rows. The LEFT join
            // keeps orders without a seller, with Item11 null, while the inner joins drop orders
            // that lack a matching client or status row.
            var Sql =
$@"SELECT
P                                                      AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item1 )} ,
{nameof ( PEDIDOVENDA.ID_PEDIDOVENDA )}                AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item2 )} ,
pv.{nameof ( PEDIDOVENDA.PDV_DTENTREGA )}              AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item3 )} ,
pv.{nameof ( PEDIDOVENDA.PDV_DTFATURAMENTO )}          AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item4 )} ,
pv.{nameof ( PEDIDOVENDA.PDV_NUMERO )}                 AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item5 )} ,
pv.{nameof ( PEDIDOVENDA.PDV_TOTAL )}                  AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item6 )} ,
pv.{nameof ( PEDIDOVENDA.ID_TPPEDIDOSTATUS )}          AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item7 )} ,
CLIENTE.CLI_NOMEFANTASIA                               AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item8 )} ,
CLIENTE.CLI_RAZAOSOCIAL                                AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item9 )} ,
CLIENTE.CLI_CGC                                        AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item10 )} ,
VENDEDOR.VEN_NOME                                      AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item11 )} ,
TPPEDIDOSTATUS.TPS_NOME                                AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item12 )} ,
pv.{nameof ( PEDIDOVENDA.PDV_MOTIVO )}                 AS {nameof ( Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>.Item13 )}
from {nameof ( PEDIDOVENDA )} AS pv
INNER JOIN {nameof ( CLIENTE )} on {nameof ( CLIENTE )}.{nameof ( CLIENTE.CLIENTE_ID )} = pv.{nameof ( PEDIDOVENDA.ID_CLIENTE )}
INNER JOIN ( SELECT 1 AS P , * FROM {nameof ( PEDIDOVENDA )} ) AS DATA_ITEM ON DATA_ITEM.ID_PEDIDOVENDA = pv.ID_PEDIDOVENDA
LEFT OUTER JOIN {nameof ( VENDEDOR )} on {nameof ( VENDEDOR )}.{nameof ( VENDEDOR.VENDEDOR_ID )} = pv.{nameof ( PEDIDOVENDA.ID_VENDEDOR )}
INNER JOIN {nameof ( TPPEDIDOSTATUS )} on {nameof ( TPPEDIDOSTATUS )}.{nameof ( TPPEDIDOSTATUS.TPPEDIDOSTATUS_ID )} = pv.{nameof ( PEDIDOVENDA.ID_TPPEDIDOSTATUS )}
WHERE {where}";

            // Pilot mode appends a UNION whose rows carry P = 2. Its copy of the where text needs
            // one more copy of the where arguments.
            if ( TerminalParams.Instance.getBoolean ( Chave.ModoPiloto , false ) )
            {
                datas1.AddRange ( datas );
                if ( TerminalParams.Instance.getBoolean ( Chave.FilterByVendedor , false ) )
                {
                    // The seller id goes last because its placeholder follows the repeated where
                    // conditions.
                    Sql += $" UNION SELECT 2 AS P , * FROM {nameof ( PEDIDOVENDA )} WHERE {where} AND ID_CLIENTE in ( select ID_CLIENTE from TMP_PILOTO_CLIENTES_VENDEDOR where ID_VENDEDOR = ? ) AND ATIVO = 1";
                    datas1.Add ( UID_MODULO_VENDEDOR );
                }
                else
                {
                    Sql += $" UNION SELECT 2 AS P , * FROM {nameof ( PEDIDOVENDA )} WHERE {where}";
                }
            }

            // The read lock is held only while the query runs and materializes with ToList.
            var Conexao = Database.GetConnection ( false );
            using ( Conexao.Lock ( LockScope.Read ) )
            {
                ItemSource = Conexao.Query<Tuple<int , Guid , DateTime , DateTime , string , decimal , Guid , string , string , string , string , string , string>> ( Sql , datas1.ToArray ( ) ).ToList ( );
            }
            
            // Notifies the grid that ItemSource was replaced.
            RaisePropertyChanged ( nameof ( ItemSource ) );
        }
    }
}
