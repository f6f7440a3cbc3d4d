/*
 * Modal filter page that collects a zone, state, activity, concept, customer category and city,
 * and returns the choice to the caller through a task. The caller awaits Result(). OK completes it
 * with a dictionary keyed by id field names, while Cancel or the back button completes it with
 * null. Either way, the page pops itself off the modal stack.
 */
namespace commerce.Pages.Rotas {
	using System;
	using System.Collections.Generic;
	using commerce.Controls;
	using commerce.DB;
	using commerce.ViewModels.Rotas;
	using Xamarin.Forms;
	using System.Threading.Tasks;

	public partial class Zonas_FiltroPage : BasePage {

		/// <summary>
		/// Completed once, by OK or Cancel; TaskCompletionSource.SetResult throws if called again.
		/// </summary>
		private TaskCompletionSource<Dictionary<string, object>> tcs = new TaskCompletionSource<Dictionary<string, object>>();

		public Zonas_FiltroPage(Guid zona, Guid uf, Guid ramoativ, Guid conceito, Guid catcli, string cidade) {
			InitializeComponent();
			this.FILTROTableView.BindingContext = new ZonasFiltro(zona, uf, ramoativ, conceito, catcli, cidade);
		}

		public void OK_OnClick(object sender, EventArgs e) {
			if(this.AcquireTapLock()) {
				var filtroViewModel = FILTROTableView.BindingContext as ZonasFiltro;
				// Every key is always present: unset lookups become Guid.Empty and an unset city
				// becomes string.Empty.
				var filtro = new Dictionary<string, object> {
					{ nameof(ZONA.ZONA_ID), filtroViewModel?.Zona?.ZONA_ID ?? Guid.Empty },
					{ nameof(UF.UF_ID), filtroViewModel?.Uf?.UF_ID ?? Guid.Empty },
					{ nameof(RAMOATIVIDADE.RAMOATIVIDADE_ID), filtroViewModel?.RamoAtividade?.RAMOATIVIDADE_ID ?? Guid.Empty },
					{ nameof(CLICONCEITO.CLICONCEITO_ID), filtroViewModel?.Conceito?.CLICONCEITO_ID ?? Guid.Empty },
					{ nameof(CATCLIENTE.CATCLI_ID), filtroViewModel?.Catcliente?.CATCLI_ID ?? Guid.Empty },
					{ nameof(CLIENTE.CIDADE), filtroViewModel?.Cidade?.Item1 ?? string.Empty }
				};
				tcs.SetResult(filtro);
				Navigation.PopModalAsync();
			}
		}

		public void CANCELAR_OnClick(object sender, EventArgs e) {
			if(this.AcquireTapLock()) {
				Navigation.PopModalAsync();
				tcs.SetResult(null);
				this.ReleaseTapLock();
			}
		}

		/// <summary>
		/// A null result means the user cancelled.
		/// </summary>
		public Task<Dictionary<string, object>> Result() => tcs.Task;

		/// <summary>
		/// Clears the five lookups only; the city selection is kept.
		/// </summary>
		public void LIMPARTODOS_OnClick(object sender, EventArgs e) {
			ZonasFiltro viewmodel = FILTROTableView.BindingContext as ZonasFiltro;
			if(viewmodel != null) {
				viewmodel.Zona = null;
				viewmodel.Uf = null;
				viewmodel.RamoAtividade = null;
				viewmodel.Conceito = null;
				viewmodel.Catcliente = null;
			}
		}

		/// <summary>
		/// Returning true stops the default back navigation, so the cancel path pops the page and
		/// completes the task with null.
		/// </summary>
		protected override bool OnBackButtonPressed() {
			this.CANCELAR_OnClick(null, null);
			return true;
		}
	}
}
