/*
 * Page class whose constructor only loads the layout declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms.Internals;
using commerce.Controls;
using commerce.Helpers;
using commerce.Controls;
using commerce.Services;
using commerce.Resources;

namespace commerce.Pages.Relatorios
{
    public partial class DashboardPage : BasePage
    {
        public DashboardPage()
        {
            // Generated from the XAML file; the page's named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
