/*
 * Loads a product's price rows into two grid lists and, when opened through Modal, lets the user
 * pick a row and hands back its price or promo value through the Task from Result.
 * PrecosItemSource and PrecosQntItemSource pass the loaders CarregarPrecos and CarregarPrecosQnt
 * to base.Property.Get, and both query by the produtoId given to the constructor. Selecting a row
 * in one list clears the selection in the other. OK, the promo command, Cancel and back all go
 * through Concluir, which closes the modal page and completes the one TaskCompletionSource.
 */
using System;
using commerce.ViewModels;
using System.Collections.Generic;
using System.Linq;
using commerce.ViewModels.Clientes;
using Xamarin.Forms;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using System.Threading.Tasks;
using Syncfusion.SfDataGrid.XForms;
using A;
using commerce.Common;

namespace commerce
{
	internal class ProdutosPrecosViewModel : Base
	{
		/// <summary>
		/// Row shape that QueryAsync fills from the price queries, so it keeps a public
		/// parameterless constructor and settable properties.
		/// </summary>
		internal class ProdutoPreco
		{
			private global::System.Guid id;
			private int tipo;
			private global::System.Guid idTabPreco;
			private string tabPreco;
			private decimal preco;
			private decimal promo;
			private decimal descMax;
			private decimal acresMax;
			private decimal descAut;
			private bool embFechada;
			private decimal flex;
			private decimal precoST;
			private decimal promoST;
			private decimal quantidade;
			private bool tabPrecoSomenteCliente;
			public global::System.Guid Id
			{
				get
				{
					return this.id;
				}
				set
				{
					this.id = value;
				}
			}
			public int Tipo
			{
				get
				{
					return this.tipo;
				}
				set
				{
					this.tipo = value;
				}
			}
			public global::System.Guid IdTabPreco
			{
				get
				{
					return this.idTabPreco;
				}
				set
				{
					this.idTabPreco = value;
				}
			}
			public string TabPreco
			{
				get
				{
					return this.tabPreco;
				}
				set
				{
					this.tabPreco = value;
				}
			}
			public decimal Preco
			{
				get
				{
					return this.preco;
				}
				set
				{
					this.preco = value;
				}
			}
			public decimal Promo
			{
				get
				{
					return this.promo;
				}
				set
				{
					this.promo = value;
				}
			}
			public decimal DescMax
			{
				get
				{
					return this.descMax;
				}
				set
				{
					this.descMax = value;
				}
			}
			public decimal AcresMax
			{
				get
				{
					return this.acresMax;
				}
				set
				{
					this.acresMax = value;
				}
			}
			public decimal DescAut
			{
				get
				{
					return this.descAut;
				}
				set
				{
					this.descAut = value;
				}
			}
			public bool EmbFechada
			{
				get
				{
					return this.embFechada;
				}
				set
				{
					this.embFechada = value;
				}
			}
			public decimal Flex
			{
				get
				{
					return this.flex;
				}
				set
				{
					this.flex = value;
				}
			}
			public decimal PrecoST
			{
				get
				{
					return this.precoST;
				}
				set
				{
					this.precoST = value;
				}
			}
			public decimal PromoST
			{
				get
				{
					return this.promoST;
				}
				set
				{
					this.promoST = value;
				}
			}
			public decimal Quantidade
			{
				get
				{
					return this.quantidade;
				}
				set
				{
					this.quantidade = value;
				}
			}
			public bool TabPrecoSomenteCliente
			{
				get
				{
					return this.tabPrecoSomenteCliente;
				}
				set
				{
					this.tabPrecoSomenteCliente = value;
				}
			}
			public ProdutoPreco()
			{
			}
		}

		/// <summary>
		/// Product whose rows both loaders query; fixed at construction.
		/// </summary>
		private readonly Guid produtoId;
		private Command promoCommand;
		public Command PromoCommand
		{
			get
			{
				return this.promoCommand;
			}
			private set
			{
				this.promoCommand = value;
			}
		}
		/// <summary>
		/// True when the currently selected row, from either list, has a Promo other than zero.
		/// </summary>
		private bool promoIsVisible;
		public bool PromoIsVisible
		{
			get
			{
				return this.promoIsVisible;
			}
			private set
			{
				this.promoIsVisible = value;
			}
		}
		/// <summary>
		/// Set by CarregarPrecos: true when no row of the main list has a positive Promo.
		/// </summary>
		private bool promoIsHidden;
		public bool PromoIsHidden
		{
			get
			{
				return this.promoIsHidden;
			}
			private set
			{
				this.promoIsHidden = value;
			}
		}
		/// <summary>
		/// Set by CarregarPrecosQnt, the same way as PromoIsHidden but for the quantity list.
		/// </summary>
		private bool promoQntIsHidden;
		public bool PromoQntIsHidden
		{
			get
			{
				return this.promoQntIsHidden;
			}
			private set
			{
				this.promoQntIsHidden = value;
			}
		}
		/// <summary>
		/// True when CarregarPrecosQnt returned at least one row.
		/// </summary>
		private bool precoQntIsVisible;
		public bool PrecoQntIsVisible
		{
			get
			{
				return this.precoQntIsVisible;
			}
			private set
			{
				this.precoQntIsVisible = value;
			}
		}
		private ProdutosPrecosViewModel.ProdutoPreco precoSelected;
		public ProdutosPrecosViewModel.ProdutoPreco PrecoSelected
		{
			get
			{
				return this.precoSelected;
			}
			set
			{
				// SetProperty returns true only on a real change, so reselecting the same row does
				// nothing. Setting null skips the block, which is why clearing PrecoQntSelected
				// here does not loop back and clear this one.
				if (this.SetProperty<ProdutosPrecosViewModel.ProdutoPreco>(ref this.precoSelected, value, aka.bje.ui()))
				{
					if (value != null)
					{
						this.PrecoQntSelected = null;
						this.OnPropertyChanged(aka.bje.ur());
						// The key invalidated here is the one PrecosQntItemSource passes to Get,
						// so the quantity list can reload for the newly selected row's IdTabPreco.
						base.Property.Invalidate(aka.bje.us());
						// Example: a row with Promo 0m gives false, and one with 12.50m gives
						// true.
						this.PromoIsVisible = (value.Promo != 0m);
						this.OnPropertyChanged(aka.bje.uh());
					}
				}
			}
		}
		private ProdutosPrecosViewModel.ProdutoPreco precoQntSelected;
		public ProdutosPrecosViewModel.ProdutoPreco PrecoQntSelected
		{
			get
			{
				return this.precoQntSelected;
			}
			set
			{
				// Mirrors PrecoSelected, but choosing a quantity row invalidates nothing, since
				// neither loader reads this selection.
				if (this.SetProperty<ProdutosPrecosViewModel.ProdutoPreco>(ref this.precoQntSelected, value, aka.bje.ur()))
				{
					if (value != null)
					{
						this.PrecoSelected = null;
						this.OnPropertyChanged(aka.bje.ui());
						this.PromoIsVisible = (value.Promo != 0m);
						this.OnPropertyChanged(aka.bje.uh());
					}
				}
			}
		}
		/// <summary>
		/// Set only by Modal; decides whether CarregarPrecos filters rows and whether Cancel and
		/// back complete the result.
		/// </summary>
		private bool isModal;
		public System.Collections.Generic.IEnumerable<ProdutosPrecosViewModel.ProdutoPreco> PrecosItemSource
		{
			get
			{
				return base.Property.Get<System.Collections.Generic.List<ProdutosPrecosViewModel.ProdutoPreco>>(this.CarregarPrecos, null, aka.bje.uJ());
			}
		}
		public System.Collections.Generic.IEnumerable<ProdutosPrecosViewModel.ProdutoPreco> PrecosQntItemSource
		{
			get
			{
				return base.Property.Get<System.Collections.Generic.List<ProdutosPrecosViewModel.ProdutoPreco>>(this.CarregarPrecosQnt, null, aka.bje.us());
			}
		}
		/// <summary>
		/// Starts at Multiple; Modal switches it to None.
		/// </summary>
		private Syncfusion.SfDataGrid.XForms.SelectionMode selectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.Multiple;
		public Syncfusion.SfDataGrid.XForms.SelectionMode SelectionMode
		{
			get
			{
				return this.selectionMode;
			}
			set
			{
				this.selectionMode = value;
			}
		}
		public ProdutosPrecosViewModel(Guid produtoId)
		{
			this.produtoId = produtoId;
			base.Title = commerce.Resources.AppResources.tabsPrecos;
			this.PromoCommand = new Command(new global::System.Action<global::System.Object>(this.PromoCommand_Execute));
		}
		/// <summary>
		/// Completes once; later callers of Result see the same finished Task.
		/// </summary>
		private readonly TaskCompletionSource<global::System.Nullable<decimal>> tcs = new TaskCompletionSource<global::System.Nullable<decimal>>();
		/// <summary>
		/// async void, so callers cannot await it and should await Result instead. Pushes the page
		/// with this instance as its view model.
		/// </summary>
		public async void Modal()
		{
			this.isModal = true;
			base.ShowToolbarOkCommand = true;
			base.ShowToolbarCancelCommand = true;
			this.SelectionMode = Syncfusion.SfDataGrid.XForms.SelectionMode.None;
			await base.a().PushModalAsync(PageName.ProdutoTabPrecosPage, this, true);
		}
		public System.Threading.Tasks.Task<global::System.Nullable<decimal>> Result()
		{
			return this.tcs?.Task;
		}
		/// <summary>
		/// AcquireTapLock filters repeated taps. The status check keeps SetResult from being called
		/// on a Task that already has a result. The modal page is popped before the result is set,
		/// so an awaiting caller resumes after the page is gone.
		/// </summary>
		private async void Concluir(decimal? valor)
		{
			if (this.AcquireTapLock())
			{
				if (this.tcs.Task.Status != TaskStatus.RanToCompletion)
				{
					await base.a().PopModalAsync();
					this.tcs.SetResult(valor);
				}
			}
		}
		/// <summary>
		/// Returns the selected row's Promo, preferring PrecoSelected; with no selection nothing
		/// completes and the page stays open.
		/// </summary>
		private void PromoCommand_Execute(object parameter)
		{
			if (this.PrecoSelected != null)
			{
				Concluir(new global::System.Nullable<decimal>(this.PrecoSelected.Promo));
				return;
			}
			if (this.PrecoQntSelected != null)
			{
				Concluir(new global::System.Nullable<decimal>(this.PrecoQntSelected.Promo));
			}
		}
		/// <summary>
		/// Same choice of row as the promo command, but returns Preco.
		/// </summary>
		protected override void Toolbar_OkCommand(object args)
		{
			if (this.PrecoSelected != null)
			{
				Concluir(new global::System.Nullable<decimal>(this.PrecoSelected.Preco));
				return;
			}
			if (this.PrecoQntSelected != null)
			{
				Concluir(new global::System.Nullable<decimal>(this.PrecoQntSelected.Preco));
			}
		}

		/// <summary>
		/// Outside modal mode nobody awaits a result, so cancel does nothing here.
		/// </summary>
		protected override void Toolbar_CancelCommand(object args)
		{
			if (this.isModal)
			{
				Concluir(null);
			}
		}

		/// <summary>
		/// Completes with null when modal; the base method still decides the return value.
		/// </summary>
		internal override bool? OnBackButtonPressed(object sender, EventArgs e)
		{
			if (this.isModal)
			{
				Concluir(null);
			}
			return base.OnBackButtonPressed(sender, e);
		}

		/// <summary>
		/// Runs without filters outside modal mode. In modal mode it keeps only rows of
		/// S.Instance.IDTabPreco when S.Instance.i() is true. Otherwise it drops rows marked
		/// TabPrecoSomenteCliente.
		/// </summary>
		private async Task<List<ProdutosPrecosViewModel.ProdutoPreco>> CarregarPrecos()
		{
			List<ProdutosPrecosViewModel.ProdutoPreco> result = await commerce.Util.Database.GetAsyncConnection(false).QueryAsync<ProdutosPrecosViewModel.ProdutoPreco>(aka.bje.aId(), this.produtoId);
			if (this.isModal && S.Instance.i())
				result = (from ac in result where ac.IdTabPreco == S.Instance.IDTabPreco select ac).ToList();
			else if (this.isModal)
				result = (from ac in result where ac.TabPrecoSomenteCliente == false select ac).ToList();

			// An empty list also counts as having no promo. Example: promos 0 and 0 give true.
			this.PromoIsHidden = !(from ac in result where ac.Promo > 0 select ac).Any();
			base.OnPropertyChanged(aka.bje.aIE());
			return result;
		}
		private async System.Threading.Tasks.Task<System.Collections.Generic.List<ProdutosPrecosViewModel.ProdutoPreco>> CarregarPrecosQnt()
		{
			// Guid.Empty means no row is selected; it also picks which SQL fragment is appended.
			// Both arguments are passed either way.
			Guid tabPrecoPreferencial = this.PrecoSelected == null ? Guid.Empty : this.PrecoSelected.IdTabPreco;
			List<ProdutosPrecosViewModel.ProdutoPreco> result = await commerce.Util.Database.GetAsyncConnection(false).QueryAsync<ProdutosPrecosViewModel.ProdutoPreco>(aka.bje.aIe() + ((tabPrecoPreferencial != default(Guid)) ? aka.bje.aIF() : aka.bje.G()), this.produtoId, tabPrecoPreferencial);
			// Unlike CarregarPrecos, this filter depends on S.Instance.Aberto, not on isModal.
			if (S.Instance.Aberto && S.Instance.i())
				result = (from ac in result where ac.IdTabPreco == S.Instance.IDTabPreco select ac).ToList();

			this.PromoQntIsHidden = !(from ac in result where ac.Promo > 0 select ac).Any();
			base.OnPropertyChanged(aka.bje.aIf());
			this.PrecoQntIsVisible = (result.Count() > 0);
			base.OnPropertyChanged(aka.bje.uS());
			return result;
		}
	}
}
