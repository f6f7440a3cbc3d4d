using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace commerce.Pages.Clientes
{

    public partial class Cliente_InfoBancPage : ContentPage
    {

        /// <summary>
        /// CLIENTE_ID is accepted but not used; the page shows nothing yet.
        /// </summary>
        public Cliente_InfoBancPage(Guid CLIENTE_ID)
        {
            InitializeComponent();
        }
    }
}
