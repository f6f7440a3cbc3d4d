using System;
using System.Threading.Tasks;
using Nextdata.Extensions.Tasks;
using commerce.Terminal;

namespace commerce.ViewModels
{
	public partial class Principal
	{
		/// <summary>
		/// (total, client, order) of the orders not yet sent to the server, newest first.
		/// </summary>
		const string Resource_sql_ped_nao_transmitido = "SELECT VALOR_TOTAL AS Item1, NOMECLIENTE AS Item2, PEDIDO_ID AS Item3 FROM PEDIDO WHERE __ATTRIB__ IN (1, 2) ORDER BY DATA DESC";

		/// <summary>
		/// (date, client, quote) of the quotes waiting for approval; the status and the supervisor
		/// are the parameters.
		/// </summary>
		const string Resource_sql_ped_diferenciado = "SELECT DATA AS Item1, NOMECLIENTE AS Item2, PEDIDO_ID AS Item3 FROM ORCAMENT WHERE PEDIDO_B2B = 0 AND ID_TPPEDIDOSTATUS = ? AND ID_SUPERVISOR = ? ORDER BY DATA DESC";

		/// <summary>
		/// RELAT.TIPO of the chart report the main menu shows (the reports open type 6 as a chart).
		/// </summary>
		enum TipoRelatorioSQLite { GraficoPrincipal = 6 }

		enum TipoExibicaoPercentualMeta { Valor, Percentual }

		/// <summary>
		/// The file sync downloads banners under this tag.
		/// </summary>
		static class Core { internal const string DOWNLOAD_TAG_BANNER = "File"; }
	}

	/// <summary>
	/// Raised when orders arrive or change outside the order screens (the sync's import).
	/// </summary>
	static class NotificacaoPedidos
	{
		internal static event EventHandler OnPedidosChanged;
		internal static void Notificar() => OnPedidosChanged?.Invoke(null, EventArgs.Empty);
	}

	/// <summary>
	/// Started with the main menu: location updates as the settings ask.
	/// </summary>
	static class Inicializacao
	{
		internal static void Executar() => Models.Sistema.App.Current.UpdateLocationService();
	}

	/// <summary>
	/// Started with the main menu: the download of missing photos and banners, unless one runs.
	/// </summary>
	static class InicializacaoServicos
	{
		internal static void Executar()
		{
			if (!commerce.Services.FileSync.Instance.IsRunning)
				commerce.Services.FileSync.Instance.DownloadAllFilesAsync().Forget();
		}
	}

	/// <summary>
	/// The minimum app version the company asks for, as the last sync brought it; null when none.
	/// </summary>
	static class VersaoServidor
	{
		internal static Task<Version> Obter() => Task.Run(() => Version.TryParse(TerminalParams.Instance.getString(aka.bje.CZ()), out var versao) ? versao : null);
	}
}
