/*
 * Backs a messages screen with two lists, inbox and outbox. Each list is loaded from the local
 * database on a background task, filtered by a text and exposed as a bound ObservableCollection. A
 * tap either opens a message or, while that list's selection mode is on, toggles the message's
 * selection. The delete commands mark database rows as removed and take them out of the in-memory
 * lists. Each list keeps its own filter, refreshing flag, pull-to-refresh flag, selection flag and
 * toolbar icon. After each delete the static OnMensagensChanged event is raised so that other
 * listeners can reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using commerce.Util;
using commerce.Terminal;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Mensagens
{
    public class Mensagens : Base
    {
        /// <summary>
        /// Toolbar icon file names: the checklist icon shows while selection mode is off and the
        /// cancel icon while it is on, and CheckSelect swaps them.
        /// </summary>
        private const string IconChecklist = "tb_checklist.png";
        private const string IconCancelar = "tb_cancelar.png";

        public Mensagens()
        {
            Title = Resources.AppResources.mensagens;

            // Both lists load at construction without the refreshing spinner. The loads fill
            // dataINBOX and dataOUTBOX later on the main thread, so these may still be null when
            // the constructor returns.
            Reloading(false);
            ReloadingOUTBOX(false);

            SelectCommand = new Command<Mensagem>(Select);
            DeleteCommand = new Command<Mensagem>(Delete);
            DeleteSelectedCommand = new Command<ListView>(DeleteSelected);
            CheckSelectCommand = new Command<ListView>(CheckSelect);

            //INBOX
            SearchCommandINBOX = new Command(SearchCommPageINBOX);
            RefreshCommandINBOX = new Command(RefreshINBOX);

            //OUTBOX
            SearchCommandOUTBOX = new Command(SearchCommPageOUTBOX);
            RefreshCommandOUTBOX = new Command(RefreshOUTBOX);

            NewCommand = new Command(NewMsg);

        }

        /// <summary>
        /// Being static, one raise reaches every subscriber; Reload passes null for both sender and
        /// arguments, so handlers cannot rely on them.
        /// </summary>
        internal static event EventHandler<EventArgs> OnMensagensChanged;
        internal static void Reload()
        {
            if (OnMensagensChanged != null)
                OnMensagensChanged(null, null);
        }

        public Command SelectCommand { get; private set; }
        private async void Select(Mensagem args)
        {
            // The selection flag of the message's own list is read here. While it is on, a tap
            // toggles the message's selection and opens nothing.
            if (args.Tipo == MensagemTipo.Inbox ? SelectIsVisibleINBOX : SelectIsVisibleOUTBOX)
            {
                args.SELECIONADA = !args.SELECIONADA;
            }
            else
            {
                // Outside selection mode, messages flagged Editar open in the edit page. Other
                // messages are marked read first, so the detail page receives them already marked.
                if (args.Editar)
                {
                    await Navigation.PushModalAsync(PageName.MensagensEditPage, args, true);
                }
                else
                {
                    args.MarcarComoLida();

                    await Navigation.PushModalAsync(PageName.MensagensDetPage, args, true);
                }
            }
        }

        public Command CheckSelectCommand { get; private set; }
        /// <summary>
        /// Toggles selection mode for the list the ListView shows, judged by the Tipo of its first
        /// item. A null or empty source, or one that is not an
        /// ObservableCollection&lt;Mensagem&gt;, leaves both modes unchanged.
        /// </summary>
        private void CheckSelect(ListView obj)
        {
            var itens = obj.ItemsSource as ObservableCollection<Mensagem>;
            if (itens == null || itens.Count == 0) { return; }
            // The items are copied into a new collection that becomes the ListView's source at the
            // end, after every selection flag is cleared, so entering or leaving the mode starts
            // with nothing selected.
            ObservableCollection<Mensagem> data = new ObservableCollection<Mensagem>(itens);
            if (data[0].Tipo == MensagemTipo.Inbox)
            {
                SelectIsVisibleINBOX = !SelectIsVisibleINBOX;
                IconINBOX = (SelectIsVisibleINBOX ? IconCancelar : IconChecklist);
            }
            else
            {
                SelectIsVisibleOUTBOX = !SelectIsVisibleOUTBOX;
                IconOUTBOX = (SelectIsVisibleOUTBOX ? IconCancelar : IconChecklist);
            }

            foreach (Mensagem item in data.Where(x => x.SELECIONADA))
                item.SELECIONADA = false;

            obj.ItemsSource = data;

        }

        public Command DeleteSelectedCommand { get; private set; }
        private void DeleteSelected(ListView obj)
        {
            // Where is lazy; the filter is evaluated by Count and again when the matches are
            // copied into the list below.
            IEnumerable<Mensagem> data = ((ObservableCollection<Mensagem>)obj.ItemsSource).Where(x => x.SELECIONADA);
            if (data.Count() == 0)
            {
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Resources.AppResources.NenhumaMensagemSelecionda, Resources.AppResources.Atencao, Resources.AppResources.Ok);
                return;
            }

            // The matches are fixed in a list first because Delete removes items from dataINBOX or
            // dataOUTBOX, which would change the sequence while it is walked if the ListView shows
            // that collection. Each Delete takes the tap lock itself, so an item is skipped when
            // that lock is already held.
            foreach (Mensagem item in new List<Mensagem>(data))
            {
                Delete(item);
            }

            // Toggles selection mode again, which normally turns it off and clears the remaining
            // flags; if the deletes emptied the list, CheckSelect returns early and the mode stays
            // on.
            CheckSelect(obj);
        }

        public Command DeleteCommand { get; private set; }
        private void Delete(Mensagem args)
        {
            // A second tap while the lock is held returns without deleting anything.
            if (!AcquireTapLock()) return;
            var _item = args;
            var idb = Util.Database.GetConnection(false);
            // Rows are not deleted. The INBOX or OUTBOX row with the message Id gets its
            // __ATTRIB__ set to Removed, is written back and committed inside the lock. The
            // in-memory item is removed before the database write.
            using (idb.Lock(FontImageSource.IcProdEmp))
            {
                SQLiteObject obj;
                if (_item.Tipo == MensagemTipo.Inbox)
                {
                    obj = idb.Find<DB.INBOX>(_item.Id);
                    dataINBOX.Remove(_item);
                }
                else
                {
                    obj = idb.Find<DB.OUTBOX>(_item.Id);
                    dataOUTBOX.Remove(_item);
                }
                obj.__ATTRIB__ = SQLiteObject.enuAttrib.Removed;
                idb.Update(obj);
                idb.Commit();
            }
            // Raised after the commit, so subscribers that reload read the row already marked
            // removed.
            Reload();
            ReleaseTapLock();
        }

        #region HeadInBoxList

        #region Title
        string _TitleINBOX = Resources.AppResources.Entrada;
        public string TitleINBOX
        {
            get
            {
                return _TitleINBOX;
            }
            set
            {
                _TitleINBOX = value;
            }
        }
        #endregion

        #region dataListView
        private ObservableCollection<Mensagem> _dataINBOX;
        public ObservableCollection<Mensagem> dataINBOX
        {
            get { return _dataINBOX; }
            set { SetProperty(ref _dataINBOX, value); }
        }
        #endregion

        #region IconSelect
        string _IconINBOX = IconChecklist;
        public string IconINBOX
        {
            get { return _IconINBOX; }
            set { SetProperty(ref _IconINBOX, value); }
        }

        #endregion

        #region SelectIsVisible
        private bool _SelectIsVisibleINBOX;
        public bool SelectIsVisibleINBOX
        {
            get { return _SelectIsVisibleINBOX; }
            set
            {
                // Turning selection mode on disables inbox pull-to-refresh and turning it off
                // re-enables it; an unchanged value does nothing.
                if (SetProperty(ref _SelectIsVisibleINBOX, value))
                    IsPullToRefreshEnabledINBOX = !value;
            }
        }
        #endregion

        #endregion

        #region body
        /// <summary>
        /// Seeded from the stored inbox filter setting; each change reloads the list without the
        /// spinner.
        /// </summary>
        string _FiltroINBOX = TerminalParams.MSGSettings.FilterINBOX;
        public string FiltroINBOX
        {
            get
            {
                return _FiltroINBOX;
            }
            set
            {
                if (SetProperty(ref _FiltroINBOX, value))
                    Reloading(false);
            }
        }
        #endregion

        #region Search
        public Command SearchCommandINBOX { get; set; }
        private void SearchCommPageINBOX()
        {
            Reloading();
        }
        #endregion

        #region PullToRefresh
        bool _IsPullToRefreshEnabledINBOX = true;
        public bool IsPullToRefreshEnabledINBOX
        {
            get { return _IsPullToRefreshEnabledINBOX; }
            set { SetProperty(ref _IsPullToRefreshEnabledINBOX, value); }
        }

        bool _IsRefreshingINBOX;
        public bool IsRefreshingINBOX
        {
            get => _IsRefreshingINBOX;
            set => SetProperty(ref _IsRefreshingINBOX, value);
        }

        public Command RefreshCommandINBOX { get; private set; }
        private void RefreshINBOX()
        {
            Reloading();
        }
        #endregion

        /// <summary>
        /// Runs ReloadINBOX on the thread pool and hands its result to ReloadFinish. With
        /// ShowLoading false, IsRefreshingINBOX is not set; the constructor and filter setter use
        /// that, while the search and pull-to-refresh commands pass the default true.
        /// </summary>
        private async void Reloading(bool ShowLoading = true)
        {
            if (ShowLoading)
                IsRefreshingINBOX = true;

            var queryReloading = System.Threading.Tasks.Task.Run(delegate { return ReloadINBOX(); }).ContinueWith(ReloadFinish);
            await queryReloading;

        }

        private ObservableCollection<Mensagem> ReloadINBOX()
        {
            var idb = Util.Database.GetConnection(false);
            using (idb.Lock(FontImageSource.IcEstoque))
            {
                // Matching is case-insensitive because both the filter and the BODY, SUBJ and FROM
                // columns are lower-cased; an empty filter returns every row. Either way rows come
                // newest first by DATA. For filter "Abc", a row with SUBJ "xABCx" matches, since
                // the comparison is "abc" within "xabcx".
                var Filtro = FiltroINBOX.ToLower();
                SQLite.TableQuery<DB.INBOX> _data;
                if (String.IsNullOrEmpty(Filtro))
                {
                    _data = idb.Table<DB.INBOX>()
                   .OrderByDescending(c => c.DATA);
                }
                else
                {
                    _data = idb.Table<DB.INBOX>()
                     .Where(c => (c.BODY.ToLower().Contains(Filtro)
                     || c.SUBJ.ToLower().Contains(Filtro)
                     || c.FROM.ToLower().Contains(Filtro)))
                     .OrderByDescending(c => c.DATA);
                }
                // Maps each MSGDEST id, converted with ToLong and then to a decimal string, to its
                // NOME, so a sender holding that string can be shown as a name. ToDictionary
                // throws if two ids give the same key.
                var msgdest = (idb.Table<DB.MSGDEST>()
                    .ToDictionary(r => Nextdata.Extensions.GuidExtension.ToLong(r.MSGDEST_ID).ToString(), v => v.NOME));

                return new ObservableCollection<Mensagem>(_data.ToList()
                    .Select(a =>
                {
                    Mensagem item = new Mensagem(a);
                    // A sender found in the map is replaced by its name. Otherwise a sender equal
                    // to Mensagem.MsgFrom is shown as the localized system label, and any other
                    // value is kept as is.
                    if (msgdest.ContainsKey(item.FROM))
                        item.FROM = msgdest[item.FROM];
                    else
                    if (item.FROM == Mensagem.MsgFrom)
                        item.FROM = Resources.AppResources.Sistema;
                    return item;
                }));
            }
        }

        /// <summary>
        /// Runs after the background load and switches to the main thread before touching bound
        /// properties. If the load threw, reading task.Result rethrows it wrapped in an
        /// AggregateException, and IsRefreshingINBOX then stays set.
        /// </summary>
        private void ReloadFinish(Task<ObservableCollection<Mensagem>> task)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                dataINBOX = task.Result;
                IsRefreshingINBOX = false;
            });
        }

        #region HeadOutBoxList

        #region Title
        string _TitleOUTBOX = Resources.AppResources.Saida;
        public string TitleOUTBOX
        {
            get
            {
                return _TitleOUTBOX;
            }
            set
            {
                _TitleOUTBOX = value;
            }
        }
        #endregion

        #region dataListView
        private ObservableCollection<Mensagem> _dataOUTBOX;
        public ObservableCollection<Mensagem> dataOUTBOX
        {
            get { return _dataOUTBOX; }
            set { SetProperty(ref _dataOUTBOX, value); }
        }
        #endregion

        #region IconSelect
        string _IconOUTBOX = IconChecklist;
        public string IconOUTBOX
        {
            get { return _IconOUTBOX; }
            set { SetProperty(ref _IconOUTBOX, value); }
        }

        #endregion

        #region SelectIsVisible
        private bool _SelectIsVisibleOUTBOX;
        public bool SelectIsVisibleOUTBOX
        {
            get { return _SelectIsVisibleOUTBOX; }
            set
            {
                // Same rule as the inbox: selection mode on disables outbox pull-to-refresh, and
                // turning it off re-enables it.
                if (SetProperty(ref _SelectIsVisibleOUTBOX, value))
                    IsPullToRefreshEnabledOUTBOX = !value;
            }
        }
        #endregion

        #endregion

        #region body
        /// <summary>
        /// Outbox counterpart of FiltroINBOX, seeded from the stored outbox filter setting.
        /// </summary>
        string _FiltroOUTBOX = TerminalParams.MSGSettings.FilterOUTBOX;
        public string FiltroOUTBOX
        {
            get
            {
                return _FiltroOUTBOX;
            }
            set
            {
                if (SetProperty(ref _FiltroOUTBOX, value))
                {
                    ReloadingOUTBOX(false);
                }
            }
        }
        #endregion

        #region Search
        public Command SearchCommandOUTBOX { get; set; }
        private void SearchCommPageOUTBOX()
        {
            ReloadingOUTBOX();
        }
        #endregion

        #region PullToRefresh
        bool _IsPullToRefreshEnabledOUTBOX = true;
        public bool IsPullToRefreshEnabledOUTBOX
        {
            get { return _IsPullToRefreshEnabledOUTBOX; }
            set { SetProperty(ref _IsPullToRefreshEnabledOUTBOX, value); }
        }

        bool _IsRefreshingOUTBOX;
        public bool IsRefreshingOUTBOX
        {
            get => _IsRefreshingOUTBOX;
            set => SetProperty(ref _IsRefreshingOUTBOX, value);
        }

        public Command RefreshCommandOUTBOX { get; private set; }
        private void RefreshOUTBOX()
        {
            ReloadingOUTBOX();
        }
        #endregion

        public Command NewCommand { get; set; }
        private async void NewMsg()
        {
            // Opens the edit page with a new, empty message.
            await Navigation.PushModalAsync(PageName.MensagensEditPage, new Mensagem(), true);
        }

        /// <summary>
        /// Same flow as Reloading, for the outbox list and its own refreshing flag.
        /// </summary>
        private async void ReloadingOUTBOX(bool ShowLoading = true)
        {
            if (ShowLoading)
                IsRefreshingOUTBOX = true;

            var queryReloading = System.Threading.Tasks.Task.Run(delegate { return ReloadOUTBOX(); }).ContinueWith(ReloadFinishOUTBOX);
            await queryReloading;

        }

        private ObservableCollection<Mensagem> ReloadOUTBOX()
        {
            var idb = Util.Database.GetConnection(false);
            using (idb.Lock(FontImageSource.IcEstProd))
            {
                var Filtro = FiltroOUTBOX.ToLower();
                SQLite.TableQuery<DB.OUTBOX> _data;
                if (String.IsNullOrEmpty(Filtro))
                {
                    _data = idb.Table<DB.OUTBOX>()
                   .OrderByDescending(c => c.DATA);
                }
                else
                {
                    _data = idb.Table<DB.OUTBOX>()
                     .Where(c => (c.BODY.ToLower().Contains(Filtro)
                     || c.SUBJ.ToLower().Contains(Filtro)
                     || c.FROM.ToLower().Contains(Filtro)))
                     .OrderByDescending(c => c.DATA);
                }

                // Unlike the inbox load, senders are not mapped to names; each row is wrapped as
                // it is.
                return new ObservableCollection<Mensagem>(_data.ToList()
                    .Select(a => new Mensagem(a)));
            }
        }

        /// <summary>
        /// Outbox counterpart of ReloadFinish, with the same main-thread switch and the same
        /// behaviour when the load fails.
        /// </summary>
        private void ReloadFinishOUTBOX(Task<ObservableCollection<Mensagem>> task)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                dataOUTBOX = task.Result;
                IsRefreshingOUTBOX = false;
            });
        }


    }
}
