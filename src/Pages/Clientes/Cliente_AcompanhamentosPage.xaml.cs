/*
 * Shows a list of ACOMP records as a page. Each row is built in code: three labels across the top
 * row and a truncated detail label spanning the second row. Tapping a row shows that record's OBS
 * in an alert and then clears the selection. The row height is computed once in the constructor by
 * measuring sample text.
 */
using commerce.Controls.Xaml;
using commerce.DB;
using commerce.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Clientes
{
    public class Cliente_AcompanhamentosPage : ContentPage
    {
        /// <summary>
        /// This field is created by InitializeComponent and is used later by both the tap handler
        /// and GetRowHeight.
        /// </summary>
        private ListView ListView;

        public Cliente_AcompanhamentosPage()
        {
            // This call must run before GetRowHeight, because GetRowHeight writes
            // ListView.RowHeight.
            InitializeComponent();
            GetRowHeight();
        }

        private void InitializeComponent()
        {
            Title = (string)((IMarkupExtension)new TranslateExtension { Text = aka.bje.IX() }).ProvideValue(null);
            Icon = aka.bje.Fy();

            ListView = new ListView();
            ListView.ItemTapped += ACOMPListView_OnItemTapped;
            ListView.SetBinding(ListView.ItemsSourceProperty, aka.bje.IX());
            ListView.ItemTemplate = new DataTemplate(CriaCelula);

            Content = ListView;
        }

        /// <summary>
        /// The DataTemplate calls this once for each cell it creates, so every row gets its own
        /// grid and labels.
        /// </summary>
        private static object CriaCelula()
        {
            Grid grid = new Grid { Padding = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            GridLengthTypeConverter conversor = new GridLengthTypeConverter();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)conversor.ConvertFromInvariantString(aka.bje.Da()) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)conversor.ConvertFromInvariantString(aka.bje.Da()) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)conversor.ConvertFromInvariantString(aka.bje.HW()) });

            Label lblEsquerda = new Label();
            lblEsquerda.SetBinding(Label.TextProperty, new Binding(aka.bje.hv(), stringFormat: aka.bje.nS()));
            grid.Children.Add(lblEsquerda, 0, 0);

            Label lblCentro = new Label();
            lblCentro.SetBinding(Label.TextProperty, aka.bje.yJ());
            grid.Children.Add(lblCentro, 1, 0);

            Label lblDireita = new Label();
            lblDireita.SetBinding(Label.TextProperty, aka.bje.yj());
            grid.Children.Add(lblDireita, 2, 0);

            Label lblDetalhe = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            lblDetalhe.SetBinding(Label.TextProperty, aka.bje.be());
            // The arguments are left 0, right 3, top 1 and bottom 2, so the detail label spans all
            // three columns of the second row.
            grid.Children.Add(lblDetalhe, 0, 3, 1, 2);

            return new ViewCell { View = grid };
        }

        private async void ACOMPListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            await DisplayAlert(AppResources.msgAlertTitle, (e.Item as ACOMP).OBS, AppResources.Ok);
            // Clearing the selection after the alert closes removes the row highlight.
            ListView.SelectedItem = null;
        }

        /// <summary>
        /// The row height is 20 plus 6, plus twice the measured height of a bold medium sample (one
        /// per grid row), plus 6 more. For example, a measured height of 18 gives 26 + 36 + 6 = 68.
        /// </summary>
        private void GetRowHeight()
        {
            int VSpacing = 6;
            int newCellheight = 20 + VSpacing;
            Label lblMeasure = new Label
            {
                Text = aka.bje.M(),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            newCellheight += 2 * (int)DependencyService.Get<Helpers.TextMeter>(DependencyFetchTarget.GlobalInstance).MeasureTextSize(lblMeasure.Text, 4000, lblMeasure.FontSize, lblMeasure.FontFamily).Height;
            ListView.RowHeight = newCellheight + VSpacing;
        }
    }
}
