using System;
using System.Threading.Tasks;
using commerce.Resources;
using Xamarin.Forms;

namespace commerce.Util
{
	/// <summary>
	/// Operation keys: codes the company hands out to release a blocked operation of a given type
	/// (2 an order, 4 cancelling a sync, 5 and 6 a visit without sync).
	/// </summary>
	static partial class Util
	{
		const string ChaveDeOperacaoUsada = nameof(ChaveDeOperacaoUsada);

		/// <summary>
		/// 0 when the code releases an operation of that type. The rule that tells which codes do
		/// exists nowhere in the project, so every code is refused (1): no check is passed.
		/// </summary>
		internal static Task<int> validaChaveDeOperacao(int codigo, int tipo) => Task.FromResult(1);

		/// <summary>
		/// Keeps the code as used today.
		/// </summary>
		internal static void utilizaChaveDeOperacao(int codigo) => AppConfig.Instance[ChaveDeOperacaoUsada] = DateTime.Today.ToString("yyyyMMdd") + ";" + codigo;

		/// <summary>
		/// True when a code used today releases operations of that type.
		/// </summary>
		internal static async Task<bool> verificaLiberacaoDiaria(int tipo)
		{
			var usada = AppConfig.Instance[ChaveDeOperacaoUsada].Split(';');
			return usada.Length == 2 && usada[0] == DateTime.Today.ToString("yyyyMMdd")
				&& int.TryParse(usada[1], out var codigo) && await validaChaveDeOperacao(codigo, tipo) == 0;
		}

		/// <summary>
		/// Asks for an operation key that releases cancelling a sync; true once a valid one is
		/// entered, which is then kept as used.
		/// </summary>
		internal static async Task<bool> A()
		{
			var texto = await Application.Current.MainPage.DisplayPromptAsync(AppResources.ChaveDeAcesso, AppResources.DigiteCodigoLiberacao, keyboard: Keyboard.Numeric);
			if (!int.TryParse(texto, out var codigo) || await validaChaveDeOperacao(codigo, 4) != 0)
				return false;
			utilizaChaveDeOperacao(codigo);
			return true;
		}
	}
}
