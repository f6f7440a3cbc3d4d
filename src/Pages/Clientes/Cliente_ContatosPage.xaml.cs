/*
 * Shows a client's contacts in a list: the constructor builds the XAML layout, sizes each row from
 * a six-flag terminal setting, then loads the contacts off the UI thread. Tapping a row opens the
 * detail page for that contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.DB;
using commerce.Util;
using commerce.Infrastructure.SQLite;
using commerce.Terminal;

namespace commerce.Pages.Clientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cliente_ContatosPage : ContentPage
    {
        #region INITIALIZE
        /// <summary>The setting of the visible fields, as the template's labels read it.</summary>
        public static string CamposVisiveis => aka.bje.iE();

        /// <summary>
        /// InitializeComponent must run first, because both following calls use CONTATOSListView.
        /// </summary>
        public Cliente_ContatosPage(Guid CLIENTE_ID)
        {
            InitializeComponent();
            GetRowHeight();
            GetDataSource(CLIENTE_ID);
        }

        private void GetRowHeight()
        {
            // Default StackLayout spacing, truncated to int and added once per shown line.
            int StackSpace = (int)new StackLayout().Spacing;
            int rowHeight = 0;
            ConfigBooleanArray config = TerminalParams.Instance.getBooleanArray(aka.bje.iE());
            // Flag 0 adds one large bold line; flags 1–5 each add one small line.
            if (config[0])
            {
                Label lbl2 = new Label()
                {
                    Text = aka.bje.M(),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    FontAttributes = FontAttributes.Bold
                };
                rowHeight += StackSpace + (int)DependencyService.Get<commerce.Helpers.TextMeter>().MeasureTextSize(lbl2.Text, 4000, lbl2.FontSize, lbl2.FontFamily).Height;
            }
            Label lbl = new Label()
            {
                Text = aka.bje.M(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            // Small-line height is measured once and reused for every small line.
            int lblHeight = (int)DependencyService.Get<commerce.Helpers.TextMeter>().MeasureTextSize(lbl.Text, 4000, lbl.FontSize, lbl.FontFamily).Height;
            if (config[1])
            {
                rowHeight += StackSpace + lblHeight;
            }
            if (config[2])
            {
                rowHeight += StackSpace + lblHeight;
            }
            if (config[3])
            {
                rowHeight += StackSpace + lblHeight;
            }
            if (config[4])
            {
                rowHeight += StackSpace + lblHeight;
            }
            if (config[5])
            {
                rowHeight += StackSpace + lblHeight;
            }

            // One extra spacing is added at the end, e.g. spacing 6, large 30, small 20, flags 0–2
            // set: 6+30+6+20+6+20+6 = 94. With no flag set the row is only the spacing.
            CONTATOSListView.RowHeight = rowHeight + StackSpace;
        }

        private void GetDataSource(Guid CLIENTE_ID)
        {
            // The list is captured here so the background lambda does not read the page itself.
            ListView list = this.CONTATOSListView;

            // The query runs off the UI thread, so the constructor returns before the contacts
            // arrive; they are sorted by NOME.
            Task.Factory.StartNew(async () =>
            {
                List<CONTATO> data = await Database.GetAsyncConnection(false).Table<CONTATO>().Where(nametext => nametext.ID_CLIENTE == CLIENTE_ID).OrderBy(websrt => websrt.NOME).ToListAsync();
                // ItemsSource is set on the main thread because it changes the UI.
                Device.BeginInvokeOnMainThread(() =>
                {
                    list.ItemsSource = data;
                });
            });
        }
        #endregion

        #region EVENTS
        void CONTATOSListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
        {
            CONTATO o = e.Item as CONTATO;
            var nextpage = new Cliente_ContatosDetPage(o.CONTATO_ID);

            Navigation.PushAsync(nextpage);
        }
        #endregion
    }
}
