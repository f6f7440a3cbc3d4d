using System;

using aka;

using A;

using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;

using Nextdata.Extensions;

using Plugin.Permissions.Abstractions;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Connectivity;

using Xamarin.Forms;

namespace commerce.ViewModels.Clientes.Pendentes
{
    /// <summary>
    /// Shows a single photo in a modal page; the only action is closing it.
    /// </summary>
    public class ClienteEdit_FotoDet : Base
    {
        ImageSource _foto;
        public ClienteEdit_FotoDet(ImageSource i)
        {
            Image = i;
        }

        public ImageSource Image
        {
            get { return _foto; }
            private set { _foto = value; }
        }

        /// <summary>
        /// Tapping anywhere on the photo closes it through the same path as the cancel button.
        /// </summary>
        internal override bool? OnBackButtonPressed(object tapped, EventArgs ev)
        {
            Toolbar_CancelCommand(null);
            return true;
        }

        protected async override void Toolbar_CancelCommand(object args)
        {
            //Por tradição, o CancelCommand deve usar o AcquireTapLock sem liberar o tandem ReleaseTapLock.
            //Isto é feito por previsão de que após /qualquer/ cancelamento, o view-model será destruído e não se fará necessário mais qualquer taps.
            if (!AcquireTapLock())
                return;

            // The tap lock is never released here, so any further tap on this view-model is
            // refused once cancel has started.
            await a().PopModalAsync();

        }


    }
}
