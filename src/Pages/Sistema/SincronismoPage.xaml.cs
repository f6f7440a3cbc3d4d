using commerce.Controls;

namespace commerce.Pages.Sistema
{
	/// <summary>
	/// The sync screen: data and photo sync progress, their start and cancel commands, and the
	/// network status page.
	/// </summary>
	public partial class SincronismoPage : BasePage
	{
		public SincronismoPage()
		{
			InitializeComponent();
		}
	}
}
