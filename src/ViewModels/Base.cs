/*
 * Shared base for view models. The constructor resolves the navigation and message services from
 * DependencyService and the dialog service from UserDialogs, then wraps the virtual toolbar
 * handlers in commands. The virtual hooks do nothing unless a subclass overrides them. Thin
 * wrappers and aliases forward dialogs and navigation to those same three service instances. A
 * flag lets a subclass ignore repeated taps until it releases it.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Acr.UserDialogs;

using commerce.Common;
using commerce.Infrastructure.Mvvm;
using commerce.ViewModels.Services;

namespace commerce.ViewModels
{
	public abstract class Base : AsyncBindableBase
	{
		/// <summary>
		/// Raised through RaiseOnError; the null-conditional call makes raising it a no-op when no
		/// handler is attached.
		/// </summary>
		public event EventHandler<EventArgs> OnError;
		protected void RaiseOnError(EventArgs e)
		{
			OnError?.Invoke(this, e);
		}

		internal INavigationService navigationService { get; private set; }
		internal IMessageServices messageServices { get; private set; }
		internal IUserDialogs dialogServices { get; private set; }

		private string title = aka.bje.aAn();
		public string Title
		{
			get
			{
				return title;
			}

			set
			{
				SetProperty(ref title, value, aka.bje.cW());
			}
		}

		/// <summary>
		/// Services are resolved once here and their setters are private, so every wrapper and
		/// alias below uses these same instances. The commands call the virtual toolbar methods, so
		/// a subclass override runs when the command executes.
		/// </summary>
		internal Base()
		{
			messageServices = DependencyService.Get<IMessageServices>();
			navigationService = DependencyService.Get<INavigationService>();
			OkCommand = new Command(Toolbar_OkCommand);
			CancelCommand = new Command(Toolbar_CancelCommand);
			dialogServices = UserDialogs.Instance;
		}

		public struct TapLockedVars
		{
			public bool Locked;
		}
		/// <summary>
		/// Held by value in a struct field and changed in place; copying TapLocked into a local and
		/// setting Locked there would leave the lock unchanged.
		/// </summary>
		TapLockedVars TapLocked = new TapLockedVars { Locked = false };

		/// <summary>
		/// Takes the lock and returns true when it was free; later calls return false until
		/// ReleaseTapLock, so two quick taps give true then false. A caller that gets true must
		/// release it, or every later tap is refused.
		/// </summary>
		protected bool AcquireTapLock()
		{
			if (!TapLocked.Locked)
			{
				TapLocked.Locked = true;
				if (TapLocked.Locked)
					return true;
			}
			return false;
		}

		protected void ReleaseTapLock()
		{
			TapLocked.Locked = false;
		}
		#region Toolbar
		public bool ShowToolbarOkCommand
		{
			get
			{
				return _ShowToolbarOkCommand;
			}
			// Notifies on every set, even when the value is unchanged, unlike Title, which goes
			// through SetProperty.
			set
			{
				_ShowToolbarOkCommand = value;
				OnPropertyChanged(nameof(ShowToolbarOkCommand));
			}
		}
		bool _ShowToolbarOkCommand;

		public bool ShowToolbarCancelCommand
		{
			get
			{
				return _ShowToolbarCancelCommand;
			}
			set
			{
				_ShowToolbarCancelCommand = value;
				OnPropertyChanged(nameof(ShowToolbarCancelCommand));
			}
		}
		bool _ShowToolbarCancelCommand;

		/// <summary>
		/// The public setter lets a subclass replace the command built in the constructor; the
		/// Toolbar_OkCommand override then no longer runs from it.
		/// </summary>
		public ICommand OkCommand { get; set; }
		protected virtual void Toolbar_OkCommand(object args) { }

		public ICommand CancelCommand { get; set; }
		protected virtual void Toolbar_CancelCommand(object args) { }
		#endregion

		internal virtual void AtualizaPago(object sender, EventArgs e) { }
		internal virtual void Sincronizar(object sender, EventArgs e) { }
		internal virtual bool? ToogleMenu(object sender, EventArgs e) { return null; }
		internal virtual void DesHabilitaMenu() { }
		internal virtual void ContextOnResume() { }

		#region Page hooks
		/// <summary>
		/// Raised by BasePage/BaseTabbedPage. A back hook returns true to keep the page, false to
		/// leave it, and null for the default behaviour.
		/// </summary>
		internal virtual bool? OnBackButtonPressed(object sender, EventArgs e) => null;
		internal virtual void OnAppearing() { }
		internal virtual void OnDisappearing() { }
		internal virtual void OnPushed(object sender, EventArgs e) { }
		internal virtual void OnPopped(object sender, EventArgs e) { }
		#endregion

		#region Dialogs and navigation
		internal Task DisplayAlert(string title, string message, string cancel) => messageServices.DisplayAlert(title, message, cancel);
		internal Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => messageServices.DisplayAlert(title, message, accept, cancel);
		internal Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => messageServices.DisplayActionSheet(title, cancel, destruction, buttons);

		/// <summary>
		/// Each forwards its arguments unchanged to the navigation service, with no parameter and
		/// showTitle true unless given.
		/// </summary>
		internal Task PushAsync(PageName pageName, object param = null, bool showTitle = true) => navigationService.PushAsync(pageName, param, showTitle);
		internal Task PushModalAsync(PageName pageName, object param = null, bool showTitle = true) => navigationService.PushModalAsync(pageName, param, showTitle);
		internal Task SetMainPageAsync(PageName pageName, object param = null, bool showTitle = true) => navigationService.SetMainPageAsync(pageName, param, showTitle);
		internal Task PopAsync() => navigationService.PopAsync();
		internal Task PopModalAsync() => navigationService.PopModalAsync();
		internal Task PopToRootAsync() => navigationService.PopToRootAsync();

		// The same services under the names the view models use.
		internal INavigationService Navigation => navigationService;
		internal INavigationService a() => navigationService;
		internal INavigationService Navegacao() => navigationService;
		internal INavigationService GetNavigation() => navigationService;
		internal INavigationService _Navigation() => navigationService;
		internal INavigationService AppCenterNavigation => navigationService;
		internal IMessageServices Dialogs => messageServices;
		internal IMessageServices B() => messageServices;
		internal IMessageServices Dialog() => messageServices;
		internal IMessageServices Dialogos() => messageServices;
		internal IMessageServices GetMessageServices() => messageServices;
		internal IMessageServices GetPage() => messageServices;
		internal IMessageServices GetCurrentPage() => messageServices;
		internal IMessageServices RootPage() => messageServices;
		internal IMessageServices _View() => messageServices;
		internal IUserDialogs b() => dialogServices;
		/// <summary>
		/// The view model's own page side: dialogs and navigation together.
		/// </summary>
		internal Base PageCurrent() => this;
		/// <summary>
		/// Both return this view model, as PageCurrent does.
		/// </summary>
		internal Base PageCliente => this;
		internal Base CurrentPage => this;

		// Cities of the clients, as (CIDADE); the ByUF one takes the state id.
		internal const string sSqlGetCidades = "SELECT DISTINCT CIDADE AS Item1 FROM CLIENTE ORDER BY CIDADE";
		/// <summary>
		/// The ? placeholder takes the state id. DISTINCT with ORDER BY yields each city once,
		/// sorted, so clients in B, A, B give rows A, B. The Item1 alias names the single column.
		/// </summary>
		internal const string sSqlGetCidadesByUF = "SELECT DISTINCT CIDADE AS Item1 FROM CLIENTE WHERE ID_UF = ? ORDER BY CIDADE";

		protected void NotifyPropertyChanged(string propertyName) => OnPropertyChanged(propertyName);
		/// <summary>
		/// Passes a property expression, such as () =&gt; Title, to the base overload instead of a
		/// name string.
		/// </summary>
		protected void Notify<T>(Expression<Func<T>> property) => OnPropertyChanged(property);
		#endregion
	}
}
