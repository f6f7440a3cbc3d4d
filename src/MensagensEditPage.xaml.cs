/*
 * Code-behind for a XAML page derived from BasePage, adding no behavior.
 */
using commerce.Controls;
using commerce.Controls.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
	public partial class MensagensEditPage : BasePage
	{
		public MensagensEditPage ()
		{
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent ();
        }
	}
}
