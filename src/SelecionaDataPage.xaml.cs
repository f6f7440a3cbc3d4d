/*
 * Shows a modal page for choosing a start and end date and hands the choice back through a task.
 * The constructor builds two date pickers, starting at the first day of the current month and at
 * today, and their DateSelected handlers keep the two-slot data array current. A caller awaits
 * Result(), which completes with that array when SALVAR is tapped or with null when CANCELAR is
 * tapped. Each button also pops the modal page.
 */
using System;
using Xamarin.Forms;
using commerce.Controls;
using System.Collections.Generic;
using commerce.Resources;
using commerce.Util;
using System.Threading.Tasks;

namespace commerce
{
	public partial class SelecionaDataPage : BasePage
	{
        /// <summary>
        /// Completed once with either null or the DateTime array, so the caller must check for null
        /// and cast.
        /// </summary>
        TaskCompletionSource<object> _result = new TaskCompletionSource<object>();
        DateTime[] data = new DateTime[2];
        public SelecionaDataPage()
        {
            InitializeComponent();
            // On iOS the SALVAR toolbar item is moved from ToolbarItems into LeftToolbarItems, and
            // only when it is present there.
            if (Device.RuntimePlatform == Device.iOS)
                if (this.ToolbarItems.Contains(SALVAR))
                {
                    this.ToolbarItems.Remove(SALVAR);
                    SALVAR.Priority = 1;
                    //Add your new toolbar item to the left
                    this.LeftToolbarItems.Add(SALVAR);
                }

            DatePicker DPIni, DPFim;
            StackLayout principal = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness() { Left = 20, Right = 20, Top = 20, Bottom = 20 },
                Children =
                {
                    new StackLayout()
                    {
                        Orientation=StackOrientation.Vertical,
                        BackgroundColor=Color.White,
                        Children =
                        {
                            new Label(){ Text=AppResources.dtini,HorizontalOptions=LayoutOptions.Center, BackgroundColor=Color.White},
                            (DPIni = new DatePicker()
                            {
                                Date=new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1),
                                HorizontalOptions=LayoutOptions.FillAndExpand,
                                BackgroundColor=Color.White,
                            })
                        }
                    },
                    new StackLayout()
                    {
                        Orientation=StackOrientation.Vertical,
                        BackgroundColor=Color.White,
                        Children =
                        {
                            new Label(){ Text=AppResources.dtfim,HorizontalOptions=LayoutOptions.Center, BackgroundColor=Color.White},
                            (DPFim = new DatePicker()
                            {
                                Date=DateTime.Today,
                                HorizontalOptions=LayoutOptions.FillAndExpand,
                                BackgroundColor=Color.White,
                            })
                        }
                    }
                }
            };
            DPIni.DateSelected +=new EventHandler<DateChangedEventArgs>(DPIni_DateSelected);
            DPFim.DateSelected += new EventHandler<DateChangedEventArgs>(DPFim_DateSelected);
            // The handlers were attached after the pickers' initial dates were set, so without
            // this seeding a save with untouched pickers would return two default DateTime values
            // instead of the shown range.
            data[0] = DPIni.Date;data[1] = DPFim.Date;
            Content = principal;
        }
        public void DPIni_DateSelected(object sender, EventArgs e)
        {
            // The two slots are written independently and never compared, so a start later than
            // the end is passed on as is.
            data[0] = ((DatePicker)sender).Date;
        }
        public void DPFim_DateSelected(object sender, EventArgs e)
        {
            data[1] = ((DatePicker)sender).Date;
        }
        public Task<object> Result()
        {
            return _result.Task;
        }
        /// <summary>
        /// A tap after the result is set is ignored, because a TaskCompletionSource accepts only
        /// one result.
        /// </summary>
        public void CANCELAR_OnClick(object sender, EventArgs e)
        {
            if (_result.Task.IsCompleted)
                return;
            Navigation.PopModalAsync();
            _result.SetResult(null);
        }
        public void SALVAR_OnClick(object sender, EventArgs e)
        {
            if (_result.Task.IsCompleted)
                return;
            // The pop is started but not awaited, so the result is set while the page may still be
            // closing; the caller receives this same array instance.
            Navigation.PopModalAsync();
            _result.SetResult(data);
        }
    }
}
