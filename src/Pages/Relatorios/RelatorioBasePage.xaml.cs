/*
 * When the bound report view model has a positive Timer, the page wraps its existing content in a
 * stack under a progress bar that follows the view model's Timer2.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
    /// <summary>
    /// Relatorio base page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelatorioBasePage : Controls.BasePage
    {
        /// <summary>
        /// Relatorio base page
        /// </summary>
        public RelatorioBasePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// called when binding context was changed
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the page content untouched.
            if (!(BindingContext is ViewModels.Relatorios.BaseRelatorio baseRelatorio))
                return;

            if (baseRelatorio.Timer > 0)
            {
                var content = Content;
                // The old content is set to fill so it still takes the remaining space inside the
                // new stack.
                content.HorizontalOptions = LayoutOptions.FillAndExpand;
                content.VerticalOptions = LayoutOptions.FillAndExpand;

                var stack = new StackLayout();
                var progress = new ProgressBar { HorizontalOptions = LayoutOptions.FillAndExpand };

                // The path is resolved against the binding context the bar inherits once it is in
                // the page.
                progress.SetBinding(ProgressBar.ProgressProperty, nameof(ViewModels.Relatorios.BaseRelatorio.Timer2));

                stack.Children.Add(progress);
                // Adding the bar first keeps it above the content.
                stack.Children.Add(content);

                Content = stack;
            }
        }        
    }
}
