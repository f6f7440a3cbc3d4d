using commerce.Controls.Xaml;
using commerce.Resources;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Models.Pedidos;
using commerce;
using A;


namespace commerce
{
	[XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class Pedido_TotaisOperacaoPage : BasePage
    {
        public Pedido_TotaisOperacaoPage()
        {
            InitializeComponent();

            // The count is taken once so every section title uses the same rule.
            var subPedidoCount = S.Instance.SubPedidos.Count();

            foreach (PedidoSubpedido subpedido in S.Instance.SubPedidos)
            {
                TableSection table;
                // Sub-order numbers are shown only when there are several. A single sub-order gets
                // the generic title.
                if (subPedidoCount > 1)
                    table = new TableSection(String.Format(AppResources.SubPedidoTabela, subpedido.Numero));
                else
                    table = new TableSection(AppResources.Pedidos);

                // "N2" shows two decimals with group separators for the current culture.
                TextCell totalVenda = new TextCell() { Text = AppResources.VendaNormal, Detail = subpedido.Pedido.TotalPorOperacao(Operacao.Venda, false).ToString("N2") };
                TextCell totalTroca = new TextCell() { Text = AppResources.Troca, Detail = subpedido.Pedido.TotalPorOperacao(Operacao.Troca, false).ToString("N2") };
                TextCell totalBonificacao = new TextCell() { Text = AppResources.Bonificacao, Detail = subpedido.Pedido.TotalPorOperacao(Operacao.Bonificacao, false).ToString("N2") };
                TextCell totalComodato = new TextCell() { Text = AppResources.Comodato, Detail = subpedido.Pedido.TotalPorOperacao(Operacao.Comodato, false).ToString("N2") };
                TextCell totalBrinde = new TextCell() { Text = AppResources.Brinde, Detail = subpedido.Pedido.TotalPorOperacao(Operacao.Brinde, false).ToString("N2") };

                // Cells appear in the order they are added: sale, exchange, bonus, loan, gift.
                table.Add(totalVenda);
                table.Add(totalTroca);
                table.Add(totalBonificacao);
                table.Add(totalComodato);
                table.Add(totalBrinde);

                // One section is added per sub-order. If there are no sub-orders, the table stays
                // empty.
                this.tabelaTotais.Root.Add(table);
            }
        }
    }

}
