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

namespace commerce.Controls.Xaml
{
    /// <summary>
    /// Values the order items page sets from XAML: the client line's font, the empty button text
    /// of phones, and the width of each action button column (icon only on phones, icon and text
    /// on tablets).
    /// </summary>
    public static class Constants
    {
        public const string Empty = "";
        public const Xamarin.Forms.FontAttributes FontAttributes_Bold = Xamarin.Forms.FontAttributes.Bold;
        public static double FontSize_Subtitle => Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Subtitle, typeof(Xamarin.Forms.Label));
        public static readonly Xamarin.Forms.GridLength width_icon_phone = new Xamarin.Forms.GridLength(60);
        public static readonly Xamarin.Forms.GridLength width_icon_tablet = new Xamarin.Forms.GridLength(150);
    }
}
