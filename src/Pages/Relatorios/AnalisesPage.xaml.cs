/*
 * Tabbed page code-behind whose constructor only loads its XAML-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
    public partial class AnalisesPage : Controls.BaseTabbedPage
    {
        public AnalisesPage()
        {
            InitializeComponent();
        }
    }
}
