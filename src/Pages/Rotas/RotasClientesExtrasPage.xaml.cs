/*
 * Computes the row height for the extra-customers list from terminal settings: a base of 20 plus
 * the measured height of a sample line for each group of enabled display flags.
 */
using commerce.Controls;
using commerce.Controls.Xaml;
using Xamarin.Forms;
using commerce.Helpers;
using commerce.Util;
using commerce.Terminal;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Rotas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotasClientesExtrasPage : BasePage
    {
        public RotasClientesExtrasPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each flag group adds one line height at most, however many of its flags are set. For
        /// example, with only configs[1] true, the result is 20 plus one bold default-size line.
        /// </summary>
        public int ClientesExtrasListView_GetRowHeight()
        {
            // Index 10 is always read, so the array needs at least 11 entries.
            var configs = TerminalParams.Instance.getBooleanArray(GlobalParam.VARIOS_PARAM);
            int labelsHeight = 20;
            int altura = 0;
            if (configs[3] || configs[0] || configs[6])
            {
                var label = new Label { Text = "Example", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                // The 4000 width keeps the sample text from wrapping, so one line's height is
                // measured.
                labelsHeight += (int)DependencyService.Get<TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Height;
            }
            if (configs[1])
            {
                var label = new Label { Text = "Example", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
                labelsHeight += altura + (int)DependencyService.Get<TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Height;
            }
            if (configs[2])
            {
                var label = new Label { Text = "Example", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
                labelsHeight += altura + (int)DependencyService.Get<TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Height;
            }
            // Small-font line for the last group, measured like the first.
            if (configs[10] || configs[11] || configs[9])
            {
                var label = new Label { Text = "Example", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                labelsHeight += (int)DependencyService.Get<TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Height;
            }
            return labelsHeight;
        }

    }
}
