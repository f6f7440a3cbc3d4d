using commerce.Controls;
using commerce.Util;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Produto_DetalhesPage : ContentPage
    {
        /// <summary>
        /// Only loads the compiled XAML layout; this page has no code-behind logic of its own.
        /// </summary>
        public Produto_DetalhesPage()
        {
            InitializeComponent();
        }
    }
}
