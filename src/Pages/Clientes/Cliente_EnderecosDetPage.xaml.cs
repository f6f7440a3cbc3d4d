/*
 * Loads the ENDEALT row with the given id on a background task, then binds the page to it on the
 * UI thread.
 */
using Xamarin.Forms;
using commerce.DB;
using System.Threading.Tasks;
using commerce.Controls.Xaml;
using commerce.Util;
using System.Linq;
using Xamarin.Forms.Maps;
using System;

namespace commerce.Pages.Clientes
{
    public partial class Cliente_EnderecosDetPage : ContentPage
    {
        public Cliente_EnderecosDetPage(Guid ENDEALT_ID)
        {
            InitializeComponent();

	        Task.Factory.StartNew(async () =>
		        {
			        // If no row matches, this yields null and the page binds to null.
			        var _oENDEALT = await Database.GetAsyncConnection(false).Table<ENDEALT>().Where(_ => _.ENDEALT_ID == ENDEALT_ID).FirstOrDefaultAsync();

	                // UI properties must change on the main thread.
	                Device.BeginInvokeOnMainThread (() =>
	                    {
	                        this.BindingContext = _oENDEALT;
	                    });
            	});
        }
    }
}
