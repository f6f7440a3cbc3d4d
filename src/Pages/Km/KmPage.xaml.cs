using commerce.Controls;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Km
{
    /// <summary>
    /// KM log of the day; the fields and the OK/Cancel actions come from KmViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KmPage : BasePage
    {
        public KmPage()
        {
            InitializeComponent();
        }
    }
}
