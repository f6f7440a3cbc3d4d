/*
 * Code-behind for the Xamarin.Forms Shell; the constructor loads its XAML-defined layout.
 */
using commerce.Views;
using Xamarin.Forms;

namespace commerce
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }

    }
}
