/*
 * Builds a menu view from a TableView whose rows depend on boolean terminal parameters. Each
 * switch row starts from a saved user setting. Toggling a switch saves the new state and raises a
 * matching event, and most switches also set a two-way bindable property the host can bind to. The
 * text rows show the descriptions of the MARCA, PRODGENERO, PRODLINHA and PRODCOLECAO records
 * linked to a PRODUTO. TrocaProduto reads those records from the SQLite connection, once from the
 * constructor and again whenever it is called with another id.
 */
using aka;
using commerce.DB;
using commerce.Resources;
using commerce.Infrastructure.SQLite;
using commerce.Util;
using System;
using Xamarin.Forms;
using commerce.Infrastructure;
using commerce.Terminal;


namespace commerce.Pages.Produtos
{
    public class Produto_FotoPage_MenuControl : ContentView
    {
        #region "VARIAVEIS GLOBAIS"
        /// <summary>
        /// Defaults to false and binds two-way; the switch handler sets it so that a bound page
        /// follows the toggle.
        /// </summary>
        public static readonly BindableProperty PRECOSIsVisibleProperty = BindableProperty.Create("PRECOSIsVisible", typeof(bool), typeof(Produto_FotoPage_MenuControl), false, BindingMode.TwoWay, null);
        public bool PRECOSIsVisible
        {
            get { return (bool)GetValue(PRECOSIsVisibleProperty); }
            set { SetValue(PRECOSIsVisibleProperty, value); }
        }

        public static readonly BindableProperty PSUGERIDOIsVisibleProperty = BindableProperty.Create("PSUGERIDOIsVisible", typeof(bool), typeof(Produto_FotoPage_MenuControl), false, BindingMode.TwoWay, null);
        public bool PSUGERIDOIsVisible
        {
            get { return (bool)GetValue(PSUGERIDOIsVisibleProperty); }
            set { SetValue(PSUGERIDOIsVisibleProperty, value); }
        }

        public static readonly BindableProperty CORESIsVisibleProperty = BindableProperty.Create("CORESIsVisible", typeof(bool), typeof(Produto_FotoPage_MenuControl), false, BindingMode.TwoWay, null);
        public bool CORESIsVisible
        {
            get { return (bool)GetValue(CORESIsVisibleProperty); }
            set { SetValue(CORESIsVisibleProperty, value); }
        }

        public static readonly BindableProperty GRADESIsVisibleProperty = BindableProperty.Create("GRADESIsVisible", typeof(bool), typeof(Produto_FotoPage_MenuControl), false, BindingMode.TwoWay, null);
        public bool GRADESIsVisible
        {
            get { return (bool)GetValue(GRADESIsVisibleProperty); }
            set { SetValue(GRADESIsVisibleProperty, value); }
        }


        //PRODUTOS PARAMETROS
        public bool mbMostrarMARCA;
        public bool mbMostrarGENERO;
        public bool mbMostrarLINHA;
        public bool mbMostrarCOLECAO;
        public bool mbMostrarPRECOS;
        public bool mbMostrarESTOQUE;
        public bool mbMostrarCORES;
        public bool mbMostrarGRADE;
        
        public bool mbMostrarPSUGERIDO;
    
        /// <summary>
        /// Each cell is created only when its flag is set and otherwise stays null, so every later
        /// access is guarded by the same flag.
        /// </summary>
        TableView MENUTableView = new TableView();
        TextCell MARCATextCell;
        TextCell GENEROTextCell;
        TextCell LINHATextCell;
        TextCell COLECAOTextCell;
        SwitchCell CORESSwitchCell;
        SwitchCell PRECOSSwitchCell;
        SwitchCell ESTOQUESwitchCell;
        SwitchCell GRADESSwitchCell;
        SwitchCell PSUGERIDOSwitchCell;

        /// <summary>
        /// Initialising each event with an empty delegate lets the handlers raise it without a null
        /// check when nobody has subscribed.
        /// </summary>
        public event EventHandler<EventArgs<bool>> CORESIsVisibleUpdated = delegate { };
        public event EventHandler<EventArgs<bool>> PRECOSIsVisibleUpdated = delegate { };
        public event EventHandler<EventArgs<bool>> ESTOQUESIsVisibleUpdated = delegate { };
        public event EventHandler<EventArgs<bool>> GRADESIsVisibleUpdated = delegate { };
        public event EventHandler<EventArgs<bool>> PSUGERIDOIsVisibleUpdated = delegate { };
        public event EventHandler<EventArgs<Guid>> PRODUTOIDUpdated = delegate { };
        #endregion


        /// <summary>
        /// The steps run in a fixed order: read the flags, build the cells, set Content, then load
        /// the product. This order matters because TrocaProduto writes into the text cells created
        /// here.
        /// </summary>
        public Produto_FotoPage_MenuControl(Guid PRODUTO_ID)
        {
            MENUTableView.Opacity = 0.9;
            MENUTableView.BackgroundColor = Color.White;

            //Parâmetros e Configurações
            var parametros = TerminalParams.Instance.getBooleanArray(bje.gQ());
            mbMostrarMARCA = parametros[10];
            mbMostrarGENERO = parametros[11];
            mbMostrarLINHA = parametros[12];
            mbMostrarCOLECAO = parametros[13];
            mbMostrarESTOQUE = parametros[7];
            mbMostrarPRECOS = parametros[8];
            mbMostrarCORES = parametros[13];
            mbMostrarGRADE = parametros[18];
            mbMostrarPSUGERIDO = parametros[8];

            //Menu
            TableSection pANALISEVENDA_InfoTableSection = new TableSection(AppResources.Informacoes);
            if (mbMostrarCORES)
            {
                CORESSwitchCell = new SwitchCell();
                // The saved value defaults to true, so a switch that was never toggled starts on.
                // On is set before OnChanged is subscribed, which keeps this initial value from
                // running the handler and saving it back.
                CORESSwitchCell.On = UserConfig.Instance.getBoolean(bje.Co(), true);
                CORESSwitchCell.Text = AppResources.cor;
                CORESSwitchCell.OnChanged += CORESSwitchCell_OnChanged;
                pANALISEVENDA_InfoTableSection.Add(CORESSwitchCell);
            }
            if (mbMostrarGRADE)
            {
                GRADESSwitchCell = new SwitchCell();
                GRADESSwitchCell.On = UserConfig.Instance.getBoolean(bje.CP(), true);
                GRADESSwitchCell.Text = AppResources.grade;
                GRADESSwitchCell.OnChanged += GRADESSwitchCell_OnChanged;
                pANALISEVENDA_InfoTableSection.Add(GRADESSwitchCell);
            }
            if (mbMostrarESTOQUE)
            {
                ESTOQUESwitchCell = new SwitchCell();
                ESTOQUESwitchCell.On = UserConfig.Instance.getBoolean(bje.Cp(), true);
                ESTOQUESwitchCell.Text = AppResources.estoques;
                ESTOQUESwitchCell.OnChanged += ESTOQUESwitchCell_OnChanged;
                pANALISEVENDA_InfoTableSection.Add(ESTOQUESwitchCell);
            }
            if (mbMostrarPRECOS)
            {
                PRECOSSwitchCell = new SwitchCell();
                PRECOSSwitchCell.On = UserConfig.Instance.getBoolean(bje.CQ(), true);
                PRECOSSwitchCell.Text = AppResources.precos;
                PRECOSSwitchCell.OnChanged += PRECOSSwitchCell_OnChanged;
                pANALISEVENDA_InfoTableSection.Add(PRECOSSwitchCell);
            }
            if (mbMostrarPSUGERIDO)
            {
                PSUGERIDOSwitchCell = new SwitchCell();
                PSUGERIDOSwitchCell.On = UserConfig.Instance.getBoolean(bje.gw(), true);
                PSUGERIDOSwitchCell.Text = bje.gX();
                PSUGERIDOSwitchCell.OnChanged += PSUGERIDOSwitchCell_OnChanged;
                pANALISEVENDA_InfoTableSection.Add(PSUGERIDOSwitchCell);
            }
            // Text cells start with no text; TrocaProduto fills them at the end of the
            // constructor.
            if (mbMostrarMARCA)
            {
                MARCATextCell = new TextCell();
                pANALISEVENDA_InfoTableSection.Add(MARCATextCell);
            }
            if (mbMostrarGENERO)
            {
                GENEROTextCell = new TextCell();
                pANALISEVENDA_InfoTableSection.Add(GENEROTextCell);
            }
            if (mbMostrarLINHA)
            {
                LINHATextCell = new TextCell();
                pANALISEVENDA_InfoTableSection.Add(LINHATextCell);
            }
            if (mbMostrarCOLECAO)
            {
                COLECAOTextCell = new TextCell();
                pANALISEVENDA_InfoTableSection.Add(COLECAOTextCell);
            }

            //Inicialização do Menu
            if (pANALISEVENDA_InfoTableSection.Count > 0)
                MENUTableView.Root.Add(pANALISEVENDA_InfoTableSection);

            Content = MENUTableView;

            //Atualiza Informações do Produto
            TrocaProduto(PRODUTO_ID);

        }

        #region "Eventos de Mudanca de Menu"
        /// <summary>
        /// The handler first updates the bindable property, then saves the state to user settings,
        /// and finally notifies listeners with the new value.
        /// </summary>
        private void GRADESSwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            GRADESIsVisible = GRADESSwitchCell.On;
            UserConfig.Instance.setParam(bje.CP(), GRADESSwitchCell.On);
            GRADESIsVisibleUpdated(this, new EventArgs<bool>(GRADESSwitchCell.On));
        }

        private void CORESSwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            CORESIsVisible = CORESSwitchCell.On;
            UserConfig.Instance.setParam(bje.Co(), CORESSwitchCell.On);
            CORESIsVisibleUpdated(this, new EventArgs<bool>(CORESSwitchCell.On));
        }

        private void PRECOSSwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            PRECOSIsVisible = PRECOSSwitchCell.On;
            UserConfig.Instance.setParam(bje.CQ(), PRECOSSwitchCell.On);
            PRECOSIsVisibleUpdated(this, new EventArgs<bool>(PRECOSSwitchCell.On));
        }

        private void PSUGERIDOSwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            PSUGERIDOIsVisible = PSUGERIDOSwitchCell.On;
            UserConfig.Instance.setParam(bje.Cq(), PSUGERIDOSwitchCell.On);
            PSUGERIDOIsVisibleUpdated(this, new EventArgs<bool>(PSUGERIDOSwitchCell.On));
        }

        /// <summary>
        /// Unlike the other handlers, this one sets no bindable property, so listeners learn of the
        /// change only through ESTOQUESIsVisibleUpdated.
        /// </summary>
        private void ESTOQUESwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            UserConfig.Instance.setParam(bje.Cp(), ESTOQUESwitchCell.On);
            ESTOQUESIsVisibleUpdated(this, new EventArgs<bool>(ESTOQUESwitchCell.On));
        }

        #endregion

        /// <summary>
        /// Can be called again to show another product without rebuilding the menu. Only the text
        /// cells whose flags are set are updated; the switch rows are left unchanged.
        /// </summary>
        public void TrocaProduto(Guid PRODUTO_ID)
        {
            SQLiteConnectionWithLock pDB = Database.GetConnection(false);
            // The using block disposes the lock when the block ends, even on an exception, so all
            // of these lookups run under a single hold of the lock.
            using (pDB.Lock(bje.gR()))
            {
                PRODUTO pPRODUTO = pDB.Find<PRODUTO>(PRODUTO_ID);
                if (mbMostrarMARCA)
                {
                    // If the related record is not found, ?. sets the cell text to null instead of
                    // throwing.
                    MARCATextCell.Text = pDB.Find<MARCA>(pPRODUTO.ID_MARCA)?.DESCRICAO;
                }
                if (mbMostrarGENERO)
                {
                    GENEROTextCell.Text = pDB.Find<PRODGENERO>(pPRODUTO.ID_PRODGENERO)?.DESCRICAO;
                }
                if (mbMostrarLINHA)
                {
                    LINHATextCell.Text = pDB.Find<PRODLINHA>(pPRODUTO.ID_PRODLINHA)?.DESCRICAO;
                }
                if (mbMostrarCOLECAO)
                {
                    COLECAOTextCell.Text = pDB.Find<PRODCOLECAO>(pPRODUTO.ID_PRODCOLECAO)?.DESCRICAO;
                }
            }
        }
    }
}
