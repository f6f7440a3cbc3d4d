/*
 * Code-behind for a news list page: the constructor sets every row's height from the measured
 * height of a bold resource string, and the tap and Activated handlers call the bound view model
 * only when the binding context is that view model type.
 */
using System;
using commerce.Helpers;
using commerce.Models.Mensagens;
using commerce.ViewModels.Mensagens;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using commerce.Resources;
using ListView = Xamarin.Forms.ListView;

using StackOrientation = Xamarin.Forms.StackOrientation;

namespace commerce
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class NoticiasPage : ContentPage
    {
        public NoticiasPage()
        {
            InitializeComponent();

            Label element = new Label { Text = AppResources.amensagem_leitura, FontAttributes = FontAttributes.Bold };
            var height = DependencyService.Get<TextMeter>().MeasureTextSize( element.Text, 4000, element.FontSize, element.FontFamily ).Height;
            // Takes the default spacing of a new StackLayout to use as the gap between lines.
            var spacing = new StackLayout().Spacing;
            height += spacing;
            // The row height is (h + s) * 2 + s; for example, h = 20 and s = 6 gives 58, which
            // fits two text lines with their gaps.
            height *= 2;
            height += spacing;
            // The int cast drops any fractional part.
            lvNoticias.RowHeight = (int)height;
        }

        private void lvNoticias_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if ( BindingContext is ViewModels.Mensagens.Noticia view )
            {
                // The cast throws if the tapped item is not a MiniNoticia; after the call, the
                // selection is cleared so the row is not left highlighted.
                view.NoticiaSelecionada( (Models.Mensagens.Noticia.MiniNoticia)e.Item );

                (sender as ListView).SelectedItem = null;
            }
        }

        private void Todos_Activated( object sender, EventArgs e )
        {
            if ( BindingContext is ViewModels.Mensagens.Noticia view )
                view.FiltroCommand();
        }
    }
}
