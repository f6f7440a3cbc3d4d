/*
 * Runs a step-by-step product picker for an order: representative, then product group, then
 * subgroup, then the product price list. Each step is a separate instance whose constructor loads
 * its list from the local database. That list can be narrowed to entries with sales history or to
 * those a promotional kit covers. A tap, or the all command, records or clears the choice and
 * builds the next step's instance with the ids gathered so far. LoadNextStep then advances past
 * steps that leave nothing to choose and pushes either this picker page or the price list page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels.Services;
using commerce.Views;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels
{
    using commerce.Infrastructure;

    internal class PedidoIncHierarquiaViewModel : Base
    {
        // Texts and SQL of the steps. The kit queries list the reps, groups or subgroups of the
        // products a kit names one by one, by group, by subgroup and by special group (one kit id
        // each), limited to its requisites (type 1) or benefits (other types) unless the type is 0.
        static class Strings
        {
            /// <summary>
            /// Lock keys passed to db.Lock. appKey guards the step queries in Load, and
            /// kitPromoLockKey guards the kit lookup made before the price list opens.
            /// </summary>
            internal const string appKey = nameof(PedidoIncHierarquiaViewModel), kitPromoLockKey = nameof(KITPROM);
            /// <summary>
            /// In history mode, repres_historico shows a rep as its description followed by the
            /// last-sale date, in short date form, in parentheses. For kit type 0,
            /// incluir_buscar_produto also stands in for the type clause.
            /// </summary>
            internal const string incluir_buscar_produto = "", repres_historico = "{0} ({1:d})";
            internal static readonly string historico = " - " + AppResources.historico + " - ";
            /// <summary>
            /// Each kit query head opens a parenthesis that only kitPromo_where4 closes, so the
            /// four where fragments must be appended after the head in order 1 to 4.
            /// </summary>
            internal const string kitPromo_repres_sql = "SELECT DISTINCT ID_REPRES AS Item1 FROM PRODUTO WHERE (";
            internal const string kitPromo_grupo_sql = "SELECT DISTINCT ID_GRUPO AS Item1 FROM PRODUTO WHERE ID_REPRES = ? AND (";
            internal const string kitPromo_subgrupo_sql = "SELECT DISTINCT ID_SUBG AS Item1 FROM PRODUTO WHERE ID_REPRES = ? AND ID_GRUPO = ? AND (";
            internal const string kitPromo_where1 = "PRODUTO_ID IN (SELECT ID_PRODUTO FROM KITPROMITM WHERE ID_KITPROM = ?{0})";
            internal const string kitPromo_where2 = " OR ID_GRUPO IN (SELECT ID_PRODGRUPO FROM KITPROMITMGRP WHERE ID_KITPROM = ?{0})";
            internal const string kitPromo_where3 = " OR ID_SUBG IN (SELECT ID_PRODSUBGRUPO FROM KITPROMITMSGRP WHERE ID_KITPROM = ?{0})";
            internal const string kitPromo_where4 = " OR ID_PRODGRPESP IN (SELECT ID_PRODGRUPOESP FROM KITPROMITMGRPESP WHERE ID_KITPROM = ?{0}))";
            /// <summary>
            /// All four type fragments share one text. Formatted with a column name such as
            /// BENEFICIO, each yields " AND BENEFICIO = 1" inside its kit subquery.
            /// </summary>
            internal const string kitPromo_tipo1 = " AND {0} = 1", kitPromo_tipo2 = kitPromo_tipo1, kitPromo_tipo3 = kitPromo_tipo1, kitPromo_tipo4 = kitPromo_tipo1;
            /// <summary>
            /// Type 1 selects the REQUISITO column; every other type selects the BENEFICIO column.
            /// </summary>
            internal const string kitPromo_estoque1 = nameof(KITPROMITM.REQUISITO), kitPromo_estoque2 = nameof(KITPROMITM.BENEFICIO);
        }

        /// <summary>
        /// Drill-down order. Produtos is the end state and has no list of its own in Load.
        /// </summary>
        public enum Etapas { Repres, Grupo, Subgrupo, Produtos };

        /// <summary>
        /// Step this instance lists. It stays fixed for the instance's life, because moving on
        /// builds a new instance.
        /// </summary>
        private Etapas mEtapa;
        /// <summary>
        /// Ids chosen so far, plus the kit, copied into each next step's instance. Guid.Empty means
        /// none chosen; with no rep, the group step lists every group.
        /// </summary>
        Guid mRepres, mGrupo, mSubgrupo, mKitPromo;
        /// <summary>
        /// Kit type, passed on unchanged through every step and on to the price list.
        /// </summary>
        int mTipoKitPromo;

        /// <summary>
        /// History mode prefixes titles, narrows each list to history entries, and goes from the
        /// rep step straight to products.
        /// </summary>
        bool mHistorico;
        public bool Historico
        {
            get => mHistorico;
            set => SetProperty(ref mHistorico, value);
        }

        /// <summary>
        /// List bound to the screen. Load replaces it, and ApplyFilter swaps in filtered copies.
        /// </summary>
        List<Tuple<Guid, string>> mDatasource;
        public List<Tuple<Guid, string>> Datasource
        {
            get => mDatasource;
            set => SetProperty(ref mDatasource, value);
        }

        string mFilter;
        public string Filter
        {
            get => mFilter;
            set
            {
                // Filtering runs only when SetProperty reports a new value, so setting the same
                // text again does not refilter.
                if (SetProperty(ref mFilter, value))
                {
                    ApplyFilter(Filter);
                }
            }
        }

        Command todosCommand;
        public Command TodosCommand
        {
            get => todosCommand;
            set => todosCommand = value;
        }

        Command<string> filterCommand;
        public Command<string> FilterCommand
        {
            get => filterCommand;
            set => filterCommand = value;
        }

        /// <summary>
        /// Unfiltered list, captured on the first ApplyFilter call and not refreshed afterwards, so
        /// every later filter starts from that snapshot.
        /// </summary>
        List<Tuple<Guid, string>> mDatasourceOriginal;

        /// <summary>
        /// Building an instance runs Load at once. The list and any single-choice ids are therefore
        /// ready before GetEtapaEfetiva is called, which LoadNextStep depends on.
        /// </summary>
        public PedidoIncHierarquiaViewModel(bool historico, Etapas etapa = Etapas.Repres, Guid repres = default(Guid), Guid grupo = default(Guid), Guid subgrupo = default(Guid), Guid kitPromo = default(Guid), int tipoKitPromo = 0)
        {
            FilterCommand = new Command<string>(ApplyFilter);

            TodosCommand = new Command(TodosCommandExecute);

            Historico = historico;

            mEtapa = etapa;

            mRepres = repres;
            mGrupo = grupo;
            mSubgrupo = subgrupo;

            mKitPromo = kitPromo;
            mTipoKitPromo = tipoKitPromo;

            Load();
        }

        internal void Load()
        {
            var db = Database.GetConnection(false);
            // The whole step, kit query included, runs under one lock on the connection.
            using (db.Lock(Strings.appKey))
            {
                // Reset first. Steps without a list fall to the default case, which sets
                // Datasource to null.
                Datasource = new List<Tuple<Guid, string>>();
                switch (mEtapa)
                {
                    case Etapas.Repres:
                        // Titles take the history prefix in history mode, otherwise
                        // incluir_buscar_produto, followed by the step's label.
                        Title = (Historico ? AppResources.pedAuto + Strings.historico : Strings.incluir_buscar_produto) + AppResources.repres;

                        Datasource = db.Table<REPRES>()
                            .OrderBy(r => r.DESCRICAO)
                            .Select(r => new Tuple<Guid, string>
                            {
                                Item1 = r.REPRES_ID,
                                Item2 = r.DESCRICAO,
                            }).ToList();

                        if (Historico)
                        {
                            var hist = global::A.S.Instance.F().UltimasVendasPorRepresentante();
                            // This is an inner join: reps without a history entry drop out, and a
                            // rep appears once per matching entry, with the date appended to its
                            // text. The list is re-sorted because that text changed.
                            Datasource = Datasource.Join(hist, d => d.Item1, g => g.ID_REPRES, (tp, vd) => new Tuple<Guid, string>(tp.Item1, string.Format(Strings.repres_historico, tp.Item2, vd.ULTVENDA)))
                                .OrderBy(d => d.Item2).ToList();
                        }

                        if (mKitPromo != Guid.Empty)
                        {
                            // Type 1 picks the requisite column and any other type the benefit
                            // column. With type 0 the column goes unused, because each fragment
                            // gets incluir_buscar_produto instead.
                            var tipoEstoqueSelecionado = mTipoKitPromo == 1 ? Strings.kitPromo_estoque1 : Strings.kitPromo_estoque2;

                            var filtroKits = new List<Guid>();
                            // There is one ? per subquery, so the kit id is passed four times, in
                            // fragment order. Example with type 1: fragment 1 becomes "PRODUTO_ID
                            // IN (SELECT ID_PRODUTO FROM KITPROMITM WHERE ID_KITPROM = ? AND
                            // REQUISITO = 1)".
                            filtroKits.AddRange(db.Query<Tuple<Guid>>(
                                Strings.kitPromo_repres_sql
                                + string.Format(Strings.kitPromo_where1, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo1, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where2, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo2, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where3, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo3, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where4, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo4, tipoEstoqueSelecionado)),
                                mKitPromo, mKitPromo, mKitPromo, mKitPromo)
                                .Select(t => t.Item1));

                            // An empty kit result leaves the list unfiltered rather than empty.
                            if (filtroKits.Any())
                                Datasource = Datasource.Where(d => filtroKits.Contains(d.Item1)).ToList();
                        }

                        // A single rep is taken as chosen, so the next step can use it. Otherwise
                        // all three ids are cleared, leaving the choice to a tap or the all
                        // command.
                        if (Datasource.Count() == 1)
                        {
                            mRepres = Datasource[0].Item1;
                        }
                        else
                        {
                            mRepres = Guid.Empty;
                            mGrupo = Guid.Empty;
                            mSubgrupo = Guid.Empty;
                        }

                        break;

                    case Etapas.Grupo:
                        Title = (Historico ? AppResources.pedAuto + Strings.historico : Strings.incluir_buscar_produto) + AppResources.GruposProdutos;

                        // Without a chosen rep, every group is listed.
                        if (mRepres != Guid.Empty)
                        {
                            // Setting 2 derives groups from the rep's active products and leaves
                            // them unsorted. Any other value reads the group table by rep, sorted
                            // by description.
                            if (AppConfig.Instance.getInt("Parametros_ProdGrupo") == 2)
                            {
                                Datasource = db.Query<PRODGRUPO>("SELECT distinct pg.* FROM PRODGRUPO pg INNER JOIN PRODUTOS p ON p.PRODGRUPO_ID = pg.PRODGRUPO_ID WHERE p.ATIVO = 1 AND p.REPRES_ID = ?", mRepres)
                                    .Select(pg => new Tuple<Guid, string>
                                    {
                                        Item1 = pg.PRODGRUPO_ID,
                                        Item2 = pg.DESCRICAO,
                                    }).ToList();
                            }
                            else
                            {
                                Datasource = db.Table<PRODGRUPO>()
                                    .Where(pg => pg.ID_REPRES == mRepres)
                                    .OrderBy(pg => pg.DESCRICAO)
                                    .Select(pg => new Tuple<Guid, string>
                                    {
                                        Item1 = pg.PRODGRUPO_ID,
                                        Item2 = pg.DESCRICAO,
                                    }).ToList();
                            }

                        }
                        else
                        {
                            Datasource = db.Table<PRODGRUPO>()
                                .OrderBy(pg => pg.DESCRICAO)
                                .Select(pg => new Tuple<Guid, string>
                                {
                                    Item1 = pg.PRODGRUPO_ID,
                                    Item2 = pg.DESCRICAO,
                                }).ToList();
                        }

                        if (Historico)
                        {
                            // History keeps only the groups whose ids hist contains, sorted by
                            // description.
                            var hist = global::A.S.Instance.F().Grupos();
                            Datasource = Datasource.Where(g => hist.Contains(g.Item1)).OrderBy(d => d.Item2).ToList();
                        }

                        if (mKitPromo != Guid.Empty)
                        {
                            var tipoEstoqueSelecionado = mTipoKitPromo == 1 ? Strings.kitPromo_estoque1 : Strings.kitPromo_estoque2;

                            var filtroKits = new List<Guid>();
                            // mRepres fills the head's ? ahead of the four kit ids, keeping
                            // parameter order matched to placeholder order.
                            filtroKits.AddRange(db.Query<Tuple<Guid>>(
                                Strings.kitPromo_grupo_sql
                                + string.Format(Strings.kitPromo_where1, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo1, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where2, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo2, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where3, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo3, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where4, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo4, tipoEstoqueSelecionado)),
                                mRepres, mKitPromo, mKitPromo, mKitPromo, mKitPromo)
                                .Select(t => t.Item1));

                            if (filtroKits.Any())
                                Datasource = Datasource.Where(d => filtroKits.Contains(d.Item1)).ToList();
                        }

                        // A single group is taken as chosen and the subgroup is reset; otherwise
                        // both are cleared.
                        if (Datasource.Count() == 1)
                        {
                            mGrupo = Datasource[0].Item1;
                            mSubgrupo = Guid.Empty;
                        }
                        else
                        {
                            mGrupo = Guid.Empty;
                            mSubgrupo = Guid.Empty;
                        }
                        break;

                    case Etapas.Subgrupo:
                        Title = (Historico ? AppResources.pedAuto + Strings.historico : Strings.incluir_buscar_produto) + AppResources.SubgruposProdutos;

                        // Setting 2 again works from active products, here those of the chosen rep
                        // and group. Any other value lists the subgroups of the group alone.
                        if (AppConfig.Instance.getInt("Parametros_ProdGrupo") == 2)
                        {
                            Datasource = db.Query<PRODSUBGRUPO>("SELECT distinct psg.* FROM PRODSUBGRUPO psg INNER JOIN PRODUTOS p ON p.PRODSUBGRUPO_ID = psg.PRODSUBGRUPO_ID WHERE p.ATIVO = 1 AND p.REPRES_ID = ? AND psg.PRODGRUPO_ID = ?", mRepres, mGrupo)
                                .Select(psg => new Tuple<Guid, string>
                                {
                                    Item1 = psg.PRODSUBGRUPO_ID,
                                    Item2 = psg.DESCRICAO,
                                }).ToList();
                        }
                        else
                        {
                            Datasource = db.Table<PRODSUBGRUPO>()
                                .Where(psg => psg.ID_PRODGRUPO == mGrupo)
                                .OrderBy(psg => psg.DESCRICAO)
                                .Select(psg => new Tuple<Guid, string>
                                {
                                    Item1 = psg.PRODSUBGRUPO_ID,
                                    Item2 = psg.DESCRICAO,
                                }).ToList();
                        }

                        // History keeps only the subgroups whose ids hist contains, sorted by
                        // description.
                        if (Historico)
                        {
                            var hist = global::A.S.Instance.F().Subgrupos();
                            Datasource = Datasource.Where(d => hist.Contains(d.Item1)).OrderBy(d => d.Item2).ToList();
                        }

                        if (mKitPromo != Guid.Empty)
                        {
                            var tipoEstoqueSelecionado = mTipoKitPromo == 1 ? Strings.kitPromo_estoque1 : Strings.kitPromo_estoque2;

                            var filtroKits = new List<Guid>();
                            // Parameters: rep and group for the head, then the kit id once per
                            // fragment.
                            filtroKits.AddRange(db.Query<Tuple<Guid>>(
                                Strings.kitPromo_subgrupo_sql
                                + string.Format(Strings.kitPromo_where1, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo1, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where2, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo2, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where3, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo3, tipoEstoqueSelecionado))
                                + string.Format(Strings.kitPromo_where4, mTipoKitPromo == 0 ? Strings.incluir_buscar_produto : string.Format(Strings.kitPromo_tipo4, tipoEstoqueSelecionado)),
                                mRepres, mGrupo, mKitPromo, mKitPromo, mKitPromo, mKitPromo)
                                .Select(t => t.Item1));

                            if (filtroKits.Any())
                                Datasource = Datasource.Where(d => filtroKits.Contains(d.Item1)).ToList();
                        }

                        // A single subgroup is taken as chosen, and GetEtapaEfetiva then moves
                        // this step on to products.
                        if (Datasource.Count() == 1)
                        {
                            mSubgrupo = Datasource[0].Item1;
                        }
                        else
                        {
                            mSubgrupo = Guid.Empty;
                        }
                        break;

                    default:
                        // Produtos has no list, and GetEtapaEfetiva does not read Datasource for
                        // it.
                        Datasource = null;
                        break;
                }
            }
        }

        internal async void ListDatasource_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Ignores the tap while another navigation holds the tap lock.
            if (!AcquireTapLock())
                return;

            ((ListView)sender).SelectedItem = null;

            // Records the tapped id at the current level only; ids at the other levels stay as
            // they were.
            var obj = (Tuple<Guid, string>)e.Item;

            switch (mEtapa)
            {
                case Etapas.Repres:
                    mRepres = obj.Item1;
                    break;
                case Etapas.Grupo:
                    mGrupo = obj.Item1;
                    break;
                case Etapas.Subgrupo:
                    mSubgrupo = obj.Item1;
                    break;
            }

            var etapa = GetNextEtapa();
            // The next step is built with all the ids. LoadNextStep may advance it further if its
            // list offers no choice.
            await LoadNextStep(new PedidoIncHierarquiaViewModel(Historico, etapa, mRepres, mGrupo, mSubgrupo, mKitPromo, mTipoKitPromo));
            // Released only after navigation completes, so a double tap cannot push two pages.
            ReleaseTapLock();
        }

        /// <summary>
        /// Clears the current level's id and jumps straight to the product list, keeping the ids
        /// chosen at earlier levels. Example: at Subgrupo with a rep and group chosen, the price
        /// list loads with that rep and group and with Guid.Empty for the subgroup.
        /// </summary>
        private async void TodosCommandExecute()
        {
            if (!AcquireTapLock())
                return;

            switch (mEtapa)
            {
                case Etapas.Repres:
                    mRepres = Guid.Empty;
                    break;
                case Etapas.Grupo:
                    mGrupo = Guid.Empty;
                    break;
                case Etapas.Subgrupo:
                    mSubgrupo = Guid.Empty;
                    break;
            }

            await LoadNextStep(new PedidoIncHierarquiaViewModel(Historico, Etapas.Produtos, mRepres, mGrupo, mSubgrupo, mKitPromo, mTipoKitPromo));
            ReleaseTapLock();
        }

        /// <summary>
        /// Next step for a tap. History mode goes from reps straight to products, and Subgrupo and
        /// Produtos both lead to products.
        /// </summary>
        internal Etapas GetNextEtapa()
        {
            switch (mEtapa)
            {
                case Etapas.Repres:
                    if (Historico)
                    {
                        return Etapas.Produtos;
                    }
                    return Etapas.Grupo;

                case Etapas.Grupo:
                    return Etapas.Subgrupo;

                default:
                    return Etapas.Produtos;
            }
        }

        /// <summary>
        /// Gives the step actually worth showing after Load. A single rep or group means the next
        /// level, and zero or one subgroup means products. An empty rep or group list still stays
        /// on its own step.
        /// </summary>
        internal Etapas GetEtapaEfetiva()
        {
            switch (mEtapa)
            {
                case Etapas.Repres:
                    if (Datasource.Count() == 1)
                    {
                        return Etapas.Grupo;
                    }
                    return Etapas.Repres;

                case Etapas.Grupo:
                    if (Datasource.Count() == 1)
                    {
                        return Etapas.Subgrupo;
                    }
                    return Etapas.Grupo;

                case Etapas.Subgrupo:
                    if (Datasource.Count() <= 1)
                    {
                        return Etapas.Produtos;
                    }
                    return Etapas.Subgrupo;

                default:
                    return Etapas.Produtos;
            }
        }

        /// <summary>
        /// A prefix match always counts; a substring match counts only once the text has two or
        /// more characters. Both ignore case. Example: "a" keeps "Arroz" but not "Farinha", while
        /// "ar" keeps both.
        /// </summary>
        void ApplyFilter(string args)
        {
            if (mDatasourceOriginal == null)
            {
                mDatasourceOriginal = Datasource;
            }

            if (!string.IsNullOrEmpty(args))
            {
                Datasource = mDatasourceOriginal.Where(d => d.Item2.ToLower().StartsWith(args.ToLower()) || (args.Length > 1 && d.Item2.ToLower().Contains(args.ToLower()))).ToList();
            }
            else
            {
                // Null or empty text restores the snapshot.
                Datasource = mDatasourceOriginal;
            }
        }

        /// <summary>
        /// Entry point. It starts at the rep step with the given kit and type and lets LoadNextStep
        /// skip levels that offer no choice.
        /// </summary>
        internal static async Task PedidoHierarquiaCommandExecute(bool bHistorico, Guid kitPromo = default(Guid), int Tipo = 0)
        {
            await LoadNextStep(new PedidoIncHierarquiaViewModel(bHistorico, Etapas.Repres, kitPromo: kitPromo, tipoKitPromo: Tipo));
        }

        private static async Task LoadNextStep(PedidoIncHierarquiaViewModel vm)
        {
            // Each pass builds the next step's instance, which loads its own list. The loop stops
            // at a step with a real choice, or at Produtos, whose effective step is itself.
            // Example: one rep and three groups gives Repres, then Grupo, where the loop stops.
            while (vm.mEtapa != vm.GetEtapaEfetiva())
            {
                var etapa = vm.GetNextEtapa();
                vm = new PedidoIncHierarquiaViewModel(vm.Historico, etapa, vm.mRepres, vm.mGrupo, vm.mSubgrupo, vm.mKitPromo, vm.mTipoKitPromo);
            }

            var navigationService = DependencyService.Get<INavigationService>();

            if (vm.mEtapa == Etapas.Produtos)
            {
                // For products, the price list view model receives the collected ids and the
                // history flag.
                var viewModel = new global::a.PedidoListaPrecosViewModel(isEdit: false, isTransferencia: false);

                viewModel.Load(vm.mRepres, vm.mGrupo, vm.mSubgrupo, vm.Historico);

                // The kit record is looked up under its own lock and passed along with the kit
                // type.
                if (vm.mKitPromo != Guid.Empty)
                {
                    KITPROM kitpromoname;
                    var db = Database.GetConnection(false);
                    using (db.Lock(Strings.kitPromoLockKey))
                    {
                        kitpromoname = db.Find<KITPROM>(vm.mKitPromo);
                    }

                    viewModel.SetKitPromo(kitpromoname, vm.mTipoKitPromo);
                }

                await navigationService.PushAsync(PageName.PedidoListaPrecosPage, viewModel, true);
            }
            else
            {
                // Otherwise this picker page is pushed again for the step where the loop stopped.
                await navigationService.PushAsync(PageName.PedidoIncPreFiltro, vm, true);
            }
        }
    }
}
