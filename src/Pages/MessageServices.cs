using System.Threading.Tasks;
using commerce.ViewModels.Services;
using Xamarin.Forms;

namespace commerce.Pages
{
	/// <summary>
	/// Shows dialogs on the page on top: the last modal page, else the main page.
	/// </summary>
	class MessageServices : IMessageServices
	{
		static Page Top()
		{
			var page = Application.Current.MainPage;
			var modals = page.Navigation.ModalStack;
			return modals.Count > 0 ? modals[modals.Count - 1] : page;
		}

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => Top().DisplayActionSheet(title, cancel, destruction, buttons);

		public Task DisplayAlert(string title, string message, string cancel) => Top().DisplayAlert(title, message, cancel);

		public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Top().DisplayAlert(title, message, accept, cancel);
	}
}
