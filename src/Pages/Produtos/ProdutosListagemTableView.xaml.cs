/*
 * Sets a fixed row height for this recycling list view whenever its binding context changes. It
 * counts how many text lines the product listing filter flags enable, up to three, and multiplies
 * that by the measured height of one label line plus layout spacing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Helpers;
using commerce.Models;
using commerce.Util;
using Configuracoes = commerce.Terminal.TerminalParams;

namespace commerce.Pages.Produtos
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ProdutosListagemTableView : ListView
    {
        
        //constructors
        
        public ProdutosListagemTableView()
            : base(ListViewCachingStrategy.RecycleElement)
        {
            InitializeComponent();
        }

        //methods

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Recomputed on each context change because the compact-listing minimum depends on the
            // context type.
            GetRowHeight();
        }
        
        void GetRowHeight()
        {
            var filters = Configuracoes.Instance.getBooleanArray("FILTROS_LISTAGEM_PRODUTOS");
            var count = 0;

            // Flags 0 and 3 share one line, as do flags 2, 4, 5 and 6.
            if(filters[0] ||
               filters[3])
            {
                count++;
            }

            if(filters[1]) 
            {
                count++;
            }

            if(filters[2] ||
               filters[4] ||
               filters[5] ||
               filters[6])
            {
                count++;
            }

            var label = new Label
            {
                Text = "A",
            };

            // The 4000 width keeps the single sample character from wrapping.
            var labelHeight = DependencyService.Get<TextMeter>()
                .MeasureTextSize(label.Text, 4000, (double)label.FontSize, label.FontFamily).Height;

            var spacing = new StackLayout().Spacing;

            // With a line height of 20, spacing of 6 and a count of 2, the height is (20+6)*2+6 =
            // 58.
            labelHeight += spacing;
            labelHeight *= count;
            labelHeight += spacing;

            if(BindingContext is ListagemCompacta && labelHeight < 50)
            {
                labelHeight = 50;
            }
            
            // The fractional part is truncated.
            RowHeight = (int)labelHeight;
        }
    }
}
