/*
 * Shows a legend of colour and description pairs drawn from terminal settings. Each of ten slots
 * is listed only when its flag setting is nonzero, and its colour comes from a second setting.
 * When no slot is enabled, one placeholder entry is shown instead. On the platform matched in the
 * constructor, the back item is moved to the left toolbar. Tapping a row clears the selection, and
 * the back item pops the modal page.
 */
using commerce.Controls;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using commerce.Terminal;
using ListView = Xamarin.Forms.ListView;

namespace commerce.Pages.Clientes
{
    public partial class Cliente_LegendaPage : BasePage
    {

        /// <summary>
        /// One legend row: the colour swatch and its text, used as the list view's item.
        /// </summary>
        protected class Legenda
        {
            public Color cor { get; set; }
            public string descricao { get; set; }

            public Legenda(Color c, string d)
            {
                cor = c;
                descricao = d;
            }
        }

        /// <summary>
        /// After GetDataSource this holds at least one entry, because of the placeholder added when
        /// nothing is enabled.
        /// </summary>
        protected List<Legenda> dataSource;
        readonly private TerminalParams config = TerminalParams.Instance;

        public Cliente_LegendaPage()
        {
            this.InitializeComponent();

            // Only on the platform whose name aka.bje.cA returns is the back item moved from the
            // standard toolbar items to LeftToolbarItems.
            if (Device.RuntimePlatform == aka.bje.cA())
            {
                if (this.ToolbarItems.Contains(VOLTAR_ToolbarItem))
                {
                    this.ToolbarItems.Remove(VOLTAR_ToolbarItem);
                    this.VOLTAR_ToolbarItem.Priority = 1;
                    this.LeftToolbarItems.Add(VOLTAR_ToolbarItem);
                }
            }

            // Runs after InitializeComponent, because it assigns to LEGENDASListView.
            this.GetDataSource();
        }

        //  =========================================================================================================================================
        void GetDataSource()
        {
            // Each slot below has a flag key and a colour key. A slot whose flag reads 0 is
            // skipped. The colour's int is cast to uint and read as ARGB, so -16777216 becomes
            // 0xFF000000, opaque black.
            List<object> lst = new List<object>();
            if (config.getInt(aka.bje.xt()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YD())), aka.bje.ZE()));
            if (config.getInt(aka.bje.xU()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YE())), aka.bje.Ze()));
            if (config.getInt(aka.bje.xu()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YF())), aka.bje.ZF()));
            if (config.getInt(aka.bje.xV()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YG())), aka.bje.Zf()));
            if (config.getInt(aka.bje.xv()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YH())), aka.bje.ZG()));
            if (config.getInt(aka.bje.xW()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YI())), aka.bje.Zg()));
            if (config.getInt(aka.bje.xw()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YJ())), aka.bje.ZH()));
            if (config.getInt(aka.bje.xX()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YK())), aka.bje.Zh()));
            if (config.getInt(aka.bje.xx()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YL())), aka.bje.ZI()));
            if (config.getInt(aka.bje.xY()) != 0) lst.Add(new Legenda(Color.FromUint((uint)config.getInt(aka.bje.YM())), aka.bje.Zi()));

            // The cast succeeds because only Legenda instances are added to lst.
            dataSource = lst.Cast<Legenda>().ToList();
            if (dataSource.Count <= 0)
            {
                // Color.FromUint(0) is ARGB 0, a fully transparent swatch for the placeholder
                // text.
                dataSource.Add(new Legenda(Color.FromUint(0), aka.bje.ZJ()));
            }

            // ItemsSource is set on the main thread, so this method can also be called off the UI
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                LEGENDASListView.ItemsSource = dataSource;
            });
        }

        //  =========================================================================================================================================
        public void VOLTAR_ToolbarItem_OnClick(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        //  =========================================================================================================================================
        private void LEGENDASListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

    }
}
