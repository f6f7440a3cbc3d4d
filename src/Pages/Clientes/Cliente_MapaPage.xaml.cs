/*
 * Shows one customer on a map. The record is loaded by id under a database lock. When both stored
 * coordinates are nonzero, the map centres there and adds a pin. Otherwise it starts at a default
 * position and geocodes the joined address in the background, pinning the first match on the main
 * thread. The route item hands either the coordinates or the address parts to an external
 * navigation app, using the same nonzero test.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace commerce.Pages.Clientes
{
    public partial class Cliente_MapaPage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and read again by ROTA_ToolbarItem_OnClick, so the route uses the
        /// same record.
        /// </summary>
        DB.CLIENTE cliente;

        public Cliente_MapaPage(System.Guid CLIENTE_ID)
        {
            this.InitializeComponent();

            string address = aka.bje.G();
            // Fallback centre, kept when the coordinates are missing and geocoding returns nothing
            // or fails.
            Position posicao = new Position(37, -122);
            Infrastructure.SQLite.SQLiteConnectionWithLock connWithLock = Util.Database.GetConnection(false);
            using (var idisp = connWithLock.Lock(aka.bje.r()))
            {
                cliente = connWithLock.Find<DB.CLIENTE>(CLIENTE_ID);
                // The address joins street, district, city and state name with the separator from
                // aka.bje.FE. It is used for geocoding and as the pin's address.
                address = string.Join(aka.bje.FE(), new string[] { cliente.ENDERECO_COMPLETO, cliente.BAIRRO, cliente.CIDADE, cliente.ID_UF_NOME });
                // A coordinate pair counts as present only if neither value is 0, so latitude 0
                // with longitude 10 is treated as missing.
                if (cliente.LATITUDE != 0 && cliente.LONGITUDE != 0)
                {
                    posicao = new Position(cliente.LATITUDE, cliente.LONGITUDE);
                }
            }

            // The view spans a 0.3-mile radius around the chosen position.
            var map = new Map(MapSpan.FromCenterAndRadius(posicao, Distance.FromMiles(0.3))) { IsShowingUser = true, HeightRequest = 100, WidthRequest = 960, VerticalOptions = LayoutOptions.FillAndExpand };

            var stack = new StackLayout { Spacing = 0 };
            stack.Children.Add(map);
            Content = stack;

            if (cliente.LATITUDE != 0 && cliente.LONGITUDE != 0)
            {
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = posicao,
                    Label = cliente.NOME,
                    Address = address
                };
                map.Pins.Add(pin);
            }
            else
            {
                Geocoder geoCoder = new Geocoder();
                // The continuation runs off the UI thread. If the task faulted, t.Result throws
                // and the empty catch drops the error, leaving the map at the fallback centre.
                geoCoder.GetPositionsForAddressAsync(address).ContinueWith(t =>
                {
                    try
                    {
                        List<Position> returnedResult = new List<Position>(t.Result);
                        // With no matches, the map stays where it is and no pin is added.
                        if (returnedResult.Count == 0)
                        {
                            return;
                        }
                        // Moving the map and adding the pin are posted to the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(returnedResult[0], Distance.FromMiles(0.3)));
                            var pin = new Pin
                            {
                                Type = PinType.Place,
                                Position = returnedResult[0],
                                Label = cliente.NOME,
                                Address = address
                            };
                            map.Pins.Add(pin);
                        });
                    }
                    catch { };
                });
            }
        }

        public void ROTA_ToolbarItem_OnClick(object sender, System.EventArgs e)
        {
            if (cliente.LATITUDE != 0 && cliente.LONGITUDE != 0)
            {
                Plugin.ExternalMaps.CrossExternalMaps.Current.NavigateTo(cliente.NOME, cliente.LATITUDE, cliente.LONGITUDE, Plugin.ExternalMaps.Abstractions.NavigationType.Default);
            }
            else
            {
                // Without coordinates, navigation falls back to street, city, state and postal
                // code.
                Plugin.ExternalMaps.CrossExternalMaps.Current.NavigateTo(cliente.NOME, cliente.ENDERECO_COMPLETO, cliente.CIDADE, cliente.ID_UF_NOME, cliente.CEP, aka.bje.G(), aka.bje.G(), Plugin.ExternalMaps.Abstractions.NavigationType.Default);
            }
        }

    }
}
