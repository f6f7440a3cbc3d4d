namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// Status icons of the order list legend, by image name.
    /// </summary>
    internal static class StyleConsts
    {
        public const string StatusNaoEnviado = nameof(StatusNaoEnviado);
        public const string StatusPendente = nameof(StatusPendente);
        public const string StatusAprovadoSupervisor = nameof(StatusAprovadoSupervisor);
        public const string StatusNovoIncompleto = nameof(StatusNovoIncompleto);
        public const string StatusEnviado = nameof(StatusEnviado);
        public const string StatusCancelado = nameof(StatusCancelado);
        public const string StatusCompleto = nameof(StatusCompleto);
    }

    internal static class PedidoGeralConsts
    {
        public const string PARAM_PEDIDO = "pedido";
        public const string MSG_PEDIDO_NULO = "Pedido nulo";
        /// <summary>
        /// Order-number property of PedidoGeral that breaks ties in the list order.
        /// </summary>
        public const string CAMPO_NUMERO_PEDIDO = nameof(PedidoGeral.CODIGO);
    }

    internal static class AppConstant
    {
        /// <summary>
        /// Order statuses set on a quote: approved 20, refused 99 (as PedidoDetalheVM stores them).
        /// </summary>
        public enum EnumTPPEDIDOSTATUS : long { APROVADO = 20, CANCELADO = 99 }
    }

    internal static class DefinicaoTabela
    {
        public const string Empty = "";
        public const string QuantidadeFormarCalculo = "N2";
        /// <summary>
        /// The markup is a share from 0 to 1, shown as a percentage.
        /// </summary>
        public const string MarkupFormat = "P2";
    }

    internal static class ApplicationConstants
    {
        public const string SHORT_TIMEOUT = nameof(SHORT_TIMEOUT);
    }
}

namespace commerce.ViewModels.Pedidos
{
    internal static class BibliotecaTraducao
    {
        /// <summary>
        /// Texts of the promotional kit screens.
        /// </summary>
        internal static class Biblioteca
        {
            internal const string msgKitPromDesejaVoltarEditar = "Deseja voltar e continuar editando o kit?";
            internal const string msgKitPromDe = "{0}";
            internal const string msgKitPromAte = " até ";
            internal const string mskDataReduzida = "dd/MM/yy";
        }
    }
}

namespace commerce.Resources
{
    /// <summary>
    /// Setting names read by the order items screen (each stored under its own name), and the
    /// property it refreshes after a rebuild.
    /// </summary>
    internal static class Valores
    {
        public const string vlOrc = nameof(vlOrc);
        public const string convCom = nameof(convCom);
        public const string conferenciaQtd = nameof(conferenciaQtd);
        public const string c_ExcederQtdEstoque_Normal = nameof(c_ExcederQtdEstoque_Normal);
        public const string RowColorOutOfPoliticalRule = nameof(RowColorOutOfPoliticalRule);
        public const string ExceedQtdEstoqueDevice_Normal = nameof(ExceedQtdEstoqueDevice_Normal);
        public const string RowColorOutOfPoliticalRuleAndExceedQtdEstoque = nameof(RowColorOutOfPoliticalRuleAndExceedQtdEstoque);
        public const string discrPed = nameof(ViewModels.Pedidos.PedidoProdutos.ClienteTitulo);
    }
}

namespace commerce.Util
{
    internal static class FormUtils
    {
        /// <summary>
        /// Lock names of the billing options page.
        /// </summary>
        internal static class Monitors
        {
            public const string PedidoOptFaturamentoPage_PedidoOptFaturamentoPage2 = nameof(PedidoOptFaturamentoPage_PedidoOptFaturamentoPage2);
            public const string PedidoOptFaturamentoPage_OK_OnClick = nameof(PedidoOptFaturamentoPage_OK_OnClick);
        }
    }
}

namespace commerce.Pages.Pedidos
{
    internal static class Textos
    {
        /// <summary>
        /// The empty text that clears a field or matches a holiday without a city.
        /// </summary>
        internal static string Vazio() => string.Empty;
    }
}
