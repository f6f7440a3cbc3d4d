/*
 * Lets the user pick a price range and returns it as a Tuple through the Task from Result. A
 * preset band sent to IntervaloSugestaoCommand writes fixed bounds into PrecoIntervalo and then
 * confirms as OK does. OK returns PrecoIntervalo; Cancel and back return null. Each of these goes
 * through AcquireTapLock before completing the single TaskCompletionSource.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using commerce.Infrastructure;

namespace commerce.ViewModels.Produtos
{
	public class ProdutosFiltro_Preco : Base
	{
		#region Propriedades públicas
		/// <summary>
		/// A single instance, changed in place by the command; the caller receives this same
		/// object.
		/// </summary>
		commerce.Infrastructure.Tuple<decimal, decimal> precoIntervalo = new commerce.Infrastructure.Tuple<decimal, decimal>();
		public commerce.Infrastructure.Tuple<decimal, decimal> PrecoIntervalo
		{
			get { return this.precoIntervalo; }
			set { this.precoIntervalo = value; }
		}
		#endregion
		#region Métodos públicos
		readonly TaskCompletionSource<commerce.Infrastructure.Tuple<decimal, decimal>> tcs = new TaskCompletionSource<commerce.Infrastructure.Tuple<decimal, decimal>>();
		public Task<commerce.Infrastructure.Tuple<decimal, decimal>> Result()
		{
			return this.tcs.Task;
		}
		#endregion
		#region IntervaloSugestaoCommand 
		// The band each option of the page passes, as the command compares it.
		public static string Faixa0a10 => aka.bje.bo();
		public static string Faixa0a50 => aka.bje.Ro();
		public static string Faixa0a100 => aka.bje.RP();
		public static string Faixa100a200 => aka.bje.RN();
		public static string Faixa200a300 => aka.bje.Rn();
		public static string Faixa300a400 => aka.bje.RO();
		public static string Faixa400a500 => aka.bje.RL();
		public static string FaixaAcima500 => aka.bje.Rl();
		ICommand intervaloSugestaoCommand;
		public ICommand IntervaloSugestaoCommand
		{
			get { return this.intervaloSugestaoCommand; }
			private set { this.intervaloSugestaoCommand = value; }
		}
		/// <summary>
		/// A parameter that is not a string, or matches no band, leaves PrecoIntervalo unchanged
		/// but still confirms. Example: the Faixa100a200 value sets 100 to 200.
		/// </summary>
		void IntervaloSugestaoCommand_Execute(object parameter)
		{
			string option = parameter as string;
			switch (option)
			{
				case string option_I when option == aka.bje.bo():
					{
						PrecoIntervalo.Item1 = 0;
						PrecoIntervalo.Item2 = 10;
						break;
					}
				case string option_II when option == aka.bje.Ro():
					{
						PrecoIntervalo.Item1 = 0;
						PrecoIntervalo.Item2 = 50;
						break;
					}
				case string option_III when option == aka.bje.RP():
					{
						PrecoIntervalo.Item1 = 0;
						PrecoIntervalo.Item2 = 100;
						break;
					}
				case string option_IV when option == aka.bje.RN():
					{
						PrecoIntervalo.Item1 = 100;
						PrecoIntervalo.Item2 = 200;
						break;
					}
				case string option_V when option == aka.bje.Rn():
					{
						PrecoIntervalo.Item1 = 200;
						PrecoIntervalo.Item2 = 300;
						break;
					}
				case string option_VI when option == aka.bje.RO():
					{
						PrecoIntervalo.Item1 = 300;
						PrecoIntervalo.Item2 = 400;
						break;
					}
				case string option_VII when option == aka.bje.RL():
					{
						PrecoIntervalo.Item1 = 400;
						PrecoIntervalo.Item2 = 500;
						break;
					}
				case string option_VIII when option == aka.bje.Rl():
					{
						PrecoIntervalo.Item1 = 500;
						// The top band has no real ceiling, so a large fixed bound stands in for
						// it.
						PrecoIntervalo.Item2 = 999999999;
						break;
					}
			}

			// Confirming through OK reuses its tap lock and completion.
			this.Toolbar_OkCommand(parameter);
		}
		#endregion
		#region Construtores
		public ProdutosFiltro_Preco()
		{
			this.IntervaloSugestaoCommand = new Command(this.IntervaloSugestaoCommand_Execute);
		}
		#endregion
		#region Métodos de instância
		/// <summary>
		/// Completes with null before the pop, which is not awaited.
		/// </summary>
		protected override void Toolbar_CancelCommand(object args)
		{
			if (this.AcquireTapLock())
			{
				tcs.SetResult(null);
				this.a().PopModalAsync();
			}
		}
		protected override void Toolbar_OkCommand(object args)
		{
			if (this.AcquireTapLock())
			{
				tcs.SetResult(PrecoIntervalo);
				this.a().PopModalAsync();
			}
		}

		/// <summary>
		/// Completes with null when the tap lock allows it; the base method decides the return
		/// value.
		/// </summary>
		override internal bool? OnBackButtonPressed(object sender, EventArgs e)
		{
			if (this.AcquireTapLock())
				tcs.SetResult(null);

			return base.OnBackButtonPressed(sender, e);
		}
		#endregion
	}
}
