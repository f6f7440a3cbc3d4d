using Xamarin.Forms;

namespace commerce.Pages.Sistema
{
	/// <summary>
	/// Shown while the app starts: the startup view model's progress and current step.
	/// </summary>
	public partial class StartupPage : ContentPage
	{
		public StartupPage()
		{
			InitializeComponent();
		}
	}
}
