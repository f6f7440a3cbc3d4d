/*
 * Supplies the data for a dashboard screen. It builds seven chart lists by running the same SQLite
 * query, each with its own integer argument. Only rows that apply to today are kept, and each kept
 * row becomes a ChartPoint made from its text column and two numeric columns. Each list has a
 * paired IsVisible property that is true only when the list has at least one entry, and each
 * loader raises change notification for that pair once its list is built. A command parses its
 * parameter as an integer and pushes a detail page for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using commerce.Resources;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure;
using commerce.Util;
using commerce.ViewModels;
using commerce.Infrastructure.SQLite;
using commerce.Models;
using commerce.Common;

namespace commerce.ViewModels.Relatorios.Dashboard
{
    /// <summary>
    /// Uses Title, Navigation, Property and OnPropertyChanged from Base. Each list getter hands an
    /// async loader to Property.Get instead of keeping its own field.
    /// </summary>
    public class Dashboard : Base
    {  
        /// <summary>
        /// Sets the localized page title and assigns MoreCommand before any binding reads it.
        /// </summary>
        public Dashboard()
        {
            Title = AppResources.Dashboard;
            MoreCommand = new Command(MoreAsync);
        }

        #region Command
        private ICommand _MoreCommand;
        /// <summary>
        /// Bound by the view. The setter is private, so only the constructor assigns the command.
        /// </summary>
        public ICommand MoreCommand
        {
            get { return _MoreCommand; }
            private set { _MoreCommand = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The command parameter must be a string holding a whole number, such as "3". A parameter
        /// that is not a string becomes null through the as cast, and int.Parse throws for it, as
        /// it does for text that is not an integer.
        /// </summary>
        private void MoreAsync(object param)
        {
            // Pushes DashboardDetail under the PageName.DashboardDetail key, passing the parsed
            // number. The returned task is not awaited, so this method returns before the push
            // completes.
            Navigation.PushAsync(
                PageName.DashboardDetail,
                new DashboardDetail(int.Parse(param as string)),
                true
            );
        }

        /// <summary>
        /// Builds the chart list for query argument 5 as an internal static method, so it can be
        /// awaited outside the property. ItemsSourceMetaNumClientesConsolidado loads through it,
        /// and it uses the same filter and mapping as the inline loaders.
        /// </summary>
        internal static async Task<IList<object>> LoadMetaNumClientesConsolidadoAsync()
        {
            // A row passes when Item3 is in the current month and year and both Item4 and Item5
            // are at year 1, the default DateTime. A row also passes when today lies between Item5
            // and Item4. For example, Item4 tomorrow and Item5 yesterday passes the second test,
            // while Item3 last month with both other dates unset fails both. Item4 is compared
            // with its time part against midnight today, so any time today still passes, while
            // Item5 is cut to its date first. Each passing row becomes a ChartPoint of Item2, with
            // Item6 and Item7 converted from decimal to double.
            return (await Database
                .GetAsyncConnection()
                .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 5))
                .ToList()
                .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                    || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                .ToList()
                .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                .ToList<object>();
        }
        #endregion

        #region Properties Conformidades

        /// <summary>
        /// True only when the list exists and holds an entry, so an empty result hides the chart
        /// just as null does. Reading this property runs the list getter again through
        /// Property.Get.
        /// </summary>
        public bool ItemsSourceMetaValFaturadoConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaValFaturadoConsolidado;

                // A null list counts as not visible, so Any is never called on null.
                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Chart rows for query argument 1. The loader repeats the filter and ChartPoint mapping
        /// found in LoadMetaNumClientesConsolidadoAsync.
        /// </summary>
        public IList<object> ItemsSourceMetaValFaturadoConsolidado
        {
            get
            {
                // Property.Get receives the async loader, null as its second argument and this
                // property's name, and the getter returns whatever list it gives back.
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = (await Database
                            .GetAsyncConnection()
                            .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 1))
                            .ToList()
                            .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                                || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                            .ToList()
                            .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                            .ToList<object>();

                        // Raised after the list is built because the IsVisible getter is derived
                        // from this list. Without it, the view would keep the visibility it read
                        // before the loader finished.
                        OnPropertyChanged(nameof(ItemsSourceMetaValFaturadoConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaValFaturadoConsolidado)
                );
            }
        }

        /// <summary>
        /// Applies the same null-or-empty rule to the list for query argument 2.
        /// </summary>
        public bool ItemsSourceMetaNumProdutosConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaNumProdutosConsolidado;

                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Chart rows for query argument 2, filtered and mapped exactly like the list for argument
        /// 1.
        /// </summary>
        public IList<object> ItemsSourceMetaNumProdutosConsolidado
        {
            get
            {
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = (await Database
                            .GetAsyncConnection()
                            .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 2))
                            .ToList()
                            .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                                || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                            .ToList()
                            .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                            .ToList<object>();

                        // Notifies the paired visibility property once the list for argument 2 is
                        // ready.
                        OnPropertyChanged(nameof(ItemsSourceMetaNumProdutosConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaNumProdutosConsolidado)
                );
            }
        }
   
        /// <summary>
        /// Visibility for the list loaded with query argument 3.
        /// </summary>
        public bool ItemsSourceMetaNumProdutosDistintosConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaNumProdutosDistintosConsolidado;

                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Chart rows for query argument 3, using the same date filter on Item3, Item4 and Item5
        /// and the same ChartPoint mapping.
        /// </summary>
        public IList<object> ItemsSourceMetaNumProdutosDistintosConsolidado
        {
            get
            {
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = (await Database
                            .GetAsyncConnection()
                            .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 3))
                            .ToList()
                            .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                                || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                            .ToList()
                            .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                            .ToList<object>();

                        // Lets the binding re-read visibility once the argument 3 list is built.
                        OnPropertyChanged(nameof(ItemsSourceMetaNumProdutosDistintosConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaNumProdutosDistintosConsolidado)
                );
            }
        }

        /// <summary>
        /// Visibility for the list loaded with query argument 4.
        /// </summary>
        public bool ItemsSourceMetaNumEmbalagensConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaNumEmbalagensConsolidado;

                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Chart rows for query argument 4.
        /// </summary>
        public IList<object> ItemsSourceMetaNumEmbalagensConsolidado
        {
            get
            {
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = (await Database
                            .GetAsyncConnection()
                            .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 4))
                            .ToList()
                            .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                                || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                            .ToList()
                            .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                            .ToList<object>();

                        // Notifies the paired visibility property after the argument 4 list is
                        // built.
                        OnPropertyChanged(nameof(ItemsSourceMetaNumEmbalagensConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaNumEmbalagensConsolidado)
                );
            }
        }

        /// <summary>
        /// Visibility for the list filled by LoadMetaNumClientesConsolidadoAsync.
        /// </summary>
        public bool ItemsSourceMetaNumClientesConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaNumClientesConsolidado;

                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Unlike the other list properties, this loader delegates the query, filter and mapping to
        /// LoadMetaNumClientesConsolidadoAsync. A change to the shared filter therefore has to be
        /// made in that method as well as in each inline copy.
        /// </summary>
        public IList<object> ItemsSourceMetaNumClientesConsolidado
        {
            get
            {
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = await LoadMetaNumClientesConsolidadoAsync();

                        // Raised after the awaited helper returns, so the visibility binding sees
                        // the loaded list.
                        OnPropertyChanged(nameof(ItemsSourceMetaNumClientesConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaNumClientesConsolidado)
                );
            }
        }

        /// <summary>
        /// Visibility for the list loaded with query argument 6.
        /// </summary>
        public bool ItemsSourceMetaQntFracionadaProdutosConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaQntFracionadaProdutosConsolidado;

                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Chart rows for query argument 6.
        /// </summary>
        public IList<object> ItemsSourceMetaQntFracionadaProdutosConsolidado
        {
            get
            {
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = (await Database
                            .GetAsyncConnection()
                            .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 6))
                            .ToList()
                            .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                                || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                            .ToList()
                            .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                            .ToList<object>();

                        OnPropertyChanged(nameof(ItemsSourceMetaQntFracionadaProdutosConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaQntFracionadaProdutosConsolidado)
                );
            }
        }
        
        /// <summary>
        /// Visibility for the list loaded with query argument 7.
        /// </summary>
        public bool ItemsSourceMetaPesoConsolidadoIsVisible
        {
            get
            {
                IList<object> resultado = ItemsSourceMetaPesoConsolidado;

                if (resultado == null)
                    return false;
                else
                    return resultado.Any();
            }
        }

        /// <summary>
        /// Chart rows for query argument 7, the last of the seven lists.
        /// </summary>
        public IList<object> ItemsSourceMetaPesoConsolidado
        {
            get
            {
                return Property.Get<IList<object>>(
                    async () =>
                    {
                        var result = (await Database
                            .GetAsyncConnection()
                            .QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal>>(Query.GetMetaFaturadoConsolidado, 7))
                            .ToList()
                            .Where(x => (x.Item3.Year == DateTime.Today.Year && x.Item3.Month == DateTime.Today.Month && x.Item4.Year == 1 && x.Item5.Year == 1)
                                || (x.Item4 >= DateTime.Today && x.Item5.Date <= DateTime.Today))
                            .ToList()
                            .Select(x => new ChartPoint<string, double, double>(x.Item2, Convert.ToDouble(x.Item6), Convert.ToDouble(x.Item7)))
                            .ToList<object>();

                        // Notifies the paired visibility property once the list for argument 7 is
                        // built.
                        OnPropertyChanged(nameof(ItemsSourceMetaPesoConsolidadoIsVisible));

                        return result;
                    },
                    null,
                    nameof(ItemsSourceMetaPesoConsolidado)
                );
            }
        }

        #endregion

    }
}
