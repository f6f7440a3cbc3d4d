/*
 * View model for one pending customer record that can start an order for it. The order command
 * exists only when a terminal boolean parameter is on. Running the command checks the record, lets
 * the user pick a registered customer in a modal page, verifies that customer's credit limit, and
 * then copies the pending record's identity onto travel.Instance.
 */
using commerce.DB;
using commerce.Pages.Clientes;
using commerce.Resources;
using commerce.ViewModels;
using commerce.ViewModels.Pedidos;
using commerce.Util;
using System;
using Xamarin.Forms;
using commerce.Terminal;
using travel = A.S;

namespace commerce.ViewModels.Clientes
{
    public class ClientesPentendes : Base
    {
        private CLIENTE_PND _clientePnd;
        private Command _pedidoCommand;
        /// <summary>
        /// This reads the same terminal parameter as the constructor's check, so at construction
        /// the button shows exactly when PedidoCommand is created.
        /// </summary>
        private bool _pedidoIsVisible = TerminalParams.Instance.getBoolean(aka.bje.aFS(), false);

        public CLIENTE_PND ClientePnd { get => _clientePnd; set => _clientePnd = value; }
        public bool PedidoIsVisible { get => _pedidoIsVisible; set => SetProperty(ref _pedidoIsVisible, value); }
        public Command PedidoCommand { get => _pedidoCommand; set => _pedidoCommand = value; }

		async void Pedido()
        {
            // Records still marked New, and records with a nonzero SITUACAO, are refused with an
            // alert before any page opens.
            if (ClientePnd.__ATTRIB__ == SQLiteObject.enuAttrib.New)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.msgAlertTitle, aka.bje.aIP(), AppResources.Ok);
                return;
            }

            if (ClientePnd.SITUACAO != 0)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.msgAlertTitle, aka.bje.aIp(), AppResources.Ok);
                return;
            }

            var page = new ClientesPage(1);
            await (Application.Current as App).PushModalAsync(new NavigationPage(page));

            var result = await page.Result();

			CLIENTE cliente = null;
			// A cancelled pick and any result that is not a CLIENTE both end in the alert below.
			if (result != null && result is CLIENTE c)
				cliente = c;

			if (cliente == null)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AppResources.msgAlertTitle, aka.bje.aIQ(), AppResources.Ok);
                return;
            }

            await travel.VerificarLimiteCredito(cliente.CLIENTE_ID, false);

			travel.Instance.ClienteCNPJ = ClientePnd.CNPJ;
			travel.Instance.ClienterazaoSocial = ClientePnd.RSOCIAL;
			travel.Instance.ClienteNome = ClientePnd.NOME;

			travel.Instance.ClientePnd = ClientePnd;
        }

        public ClientesPentendes()
        {
            Title = AppResources.clientepnd;
            if (TerminalParams.Instance.getBoolean(aka.bje.aFS(), false))
            {
                PedidoCommand = new Command(Pedido);
            }
        }
    }
}
