/*
 * Builds the rows of a totals summary for one subpedido, each row being a category caption, a
 * label, a formatted total and a formatted quantity. All work happens in the constructor, which
 * appends rows in a fixed order: operations, then special product groups, then product groups,
 * then an optional markup statistic. Totals come from the subpedido's Negociacao side and
 * quantities from its Pesquisa side, paired by the same Guid key. Group descriptions are read from
 * local SQLite tables while holding the connection lock with a short timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Util;
using commerce.Terminal;
using Definicao = commerce.Terminal.TerminalParams;

namespace commerce.ViewModels.Pedidos
{
	using commerce.Infrastructure;

	public class PedidoFechamentoTotais : Base
	{
		internal PedidoFechamentoTotais(PedidoSubpedido subpedido)
		{
			ItemsSource = new List<Tuple<string, string, string, string>>();

			GroupCaptionTextFormat = DefinicaoTabela.Empty;

			// Totais
			Title = commerce.Resources.AppResources.Total;

			// The decimal-place setting from terminal parameters shapes only the quantity column;
			// totals always use DefinicaoTabela.QuantidadeFormarCalculo.
			int ctdd = TerminalParams.Instance.getInt(Definicao.QUANTIDADE_CASAS_DECIMAIS_QUANTIDADE);
			// Zero places gives an integer-only pattern; n places gives n zeros after the decimal
			// separator, so 2 gives "0.00".
			string strFormat = ctdd == 0 ? "0" : "0." + new String('0', ctdd);

			Dictionary<Guid, decimal> dicPrcPorOp = subpedido.Negociacao().TotalPorOperacao();
			// The quantity dictionaries are indexed with keys taken from the total dictionaries,
			// so every key in a totals dictionary must also be present in its quantity counterpart
			// or the indexer throws KeyNotFoundException.
			Dictionary<Guid, decimal> dicQtdPorOp = subpedido.Pesquisa().QuantidadePorOperacao();

			foreach (KeyValuePair<Guid, decimal> kv in dicPrcPorOp)
			{
				// Only these five operation Guids yield a row; any other key in the totals
				// dictionary is passed over silently.
				if (kv.Key == commerce.Models.Pedidos.Operacao.Venda)
				{
					ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.Operacao, commerce.Resources.AppResources.Venda, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorOp[kv.Key].ToString(strFormat)));
				}
				else if (kv.Key == commerce.Models.Pedidos.Operacao.Troca)
				{
					ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.Operacao, commerce.Resources.AppResources.Troca, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorOp[kv.Key].ToString(strFormat)));
				}
				else if (kv.Key == commerce.Models.Pedidos.Operacao.Bonificacao)
				{
					ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.Operacao, commerce.Resources.AppResources.Bonificacao, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorOp[kv.Key].ToString(strFormat)));
				}
				else if (kv.Key == commerce.Models.Pedidos.Operacao.Comodato)
				{
					ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.Operacao, commerce.Resources.AppResources.Comodato, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorOp[kv.Key].ToString(strFormat)));
				}
				else if (kv.Key == commerce.Models.Pedidos.Operacao.Brinde)
				{
					ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.Operacao, commerce.Resources.AppResources.Brinde, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorOp[kv.Key].ToString(strFormat)));
				}
			}

			Dictionary<Guid, decimal> dicPrcPorGrpEsp = subpedido.Negociacao().TotalPorProdGrupoEsp();
			Dictionary<Guid, decimal> dicQtdPorGrpEsp = subpedido.Pesquisa().QuantidadePorGruposEspeciais();

			// Grupos Especiais
			SQLiteConnectionWithLock conn = Database.GetConnection(false);
			// The lock is released when the using block ends; the whole table is copied into a
			// list first so lookups run in memory.
			using (conn.Lock(ApplicationConstants.SHORT_TIMEOUT))
			{
				List<DB.PRODGRPESP> prodgrpesps = conn.Table<DB.PRODGRPESP>().ToList();

				foreach (KeyValuePair<Guid, decimal> kv in dicPrcPorGrpEsp)
				{
					// Totals keyed by Guid.Empty get no row.
					if (kv.Key.Equals(Guid.Empty))
						continue;

					var prodgrpesp = prodgrpesps.Find(i => i.PRODGRPESP_ID == kv.Key);

					// An id absent from the table still produces a row, with the "not available"
					// resource text as its label, so the totals are not lost.
					if (prodgrpesp == null)
					{
						ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.grupoesp, commerce.Resources.AppResources.naodisponivel, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorGrpEsp[kv.Key].ToString(strFormat)));
					}
					else
					{
						ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.grupoesp, prodgrpesp.DESCRICAO, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorGrpEsp[kv.Key].ToString(strFormat)));
					}
				}
			}

			Dictionary<Guid, decimal> dicPrcPorGrp = subpedido.Negociacao().TotalPorProdGrupo();
			Dictionary<Guid, decimal> dicQtdPorGrp = subpedido.Pesquisa().QuantidadePorGrupos();

			// Grupos
			using (conn.Lock(ApplicationConstants.SHORT_TIMEOUT))
			{
				List<DB.PRODGRUPO> prodgrupos = conn.Table<DB.PRODGRUPO>().ToList();

				foreach (KeyValuePair<Guid, decimal> kv in dicPrcPorGrp)
				{
					if (kv.Key.Equals(Guid.Empty))
						continue;

					var prodgrupo = prodgrupos.Find(i => i.PRODGRUPO_ID == kv.Key);

					if (prodgrupo == null)
					{
						ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.grupo, commerce.Resources.AppResources.naodisponivel, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorGrp[kv.Key].ToString(strFormat)));
					}
					else
					{
						ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.grupo, prodgrupo.DESCRICAO, kv.Value.ToString(DefinicaoTabela.QuantidadeFormarCalculo), dicQtdPorGrp[kv.Key].ToString(strFormat)));
					}
				}
			}

			// The markup row is added only when the parameter is true, defaulting to false if
			// unset; it comes from a new PedidoTotalService rather than from the subpedido and
			// leaves the quantity column null.
			if (TerminalParams.Instance.getBoolean(Definicao.MOSTRAR_ESTATISTICAS, false))
			{
				ItemsSource.Add(new Tuple<string, string, string, string>(commerce.Resources.AppResources.Estatisticas, "Markup", new PedidoTotalService().Markup().ToString(DefinicaoTabela.MarkupFormat), null));
			}
		}

		/// <summary>
		/// Tuple here resolves to commerce.Infrastructure.Tuple, because the using directive inside
		/// the namespace takes precedence over System, so the rows built in the constructor match
		/// this type.
		/// </summary>
		public List<commerce.Infrastructure.Tuple<string, string, string, string>> ItemsSource { get; set; }

		string groupCaptionTextFormat;
		/// <summary>
		/// Assigned only once, in the constructor, to DefinicaoTabela.Empty.
		/// </summary>
		public string GroupCaptionTextFormat
		{
			get { return groupCaptionTextFormat; }
			private set { groupCaptionTextFormat = value; }
		}
	}
}
