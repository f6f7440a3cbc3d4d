/*
 * Page code-behind that loads its XAML and clears a list view's selection.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
    public partial class DashboardDetailPage : Controls.BasePage
    {
        public DashboardDetailPage()
        {
            InitializeComponent();
        }

        public void ListView_ItemSelected(object sender, EventArgs e)
        {
            var item = (sender as ListView);
            // Clearing the selection removes the highlight so the same row can be picked again.
            item.SelectedItem = null;
        }
    }
}
