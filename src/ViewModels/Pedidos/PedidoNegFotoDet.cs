
/*
 * Holds one image for a detail view model and pops the modal page when the back button or the
 * toolbar cancel is used.
 */
using System;
using Xamarin.Forms;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoNegFotoDet : Base
    {
        public PedidoNegFotoDet(ImageSource imageSource)
        {
            Image = imageSource;
        }

        ImageSource image;
        public ImageSource Image
        {
            get { return image; }
            // Private, so the image is set only by the constructor.
            private set { image = value; }
        }

        /// <summary>
        /// Routes back presses through the cancel command so both share one close path.
        /// </summary>
        internal override bool? OnBackButtonPressed(object sender, EventArgs args)
        {
            Toolbar_CancelCommand(null);
            return true;
        }

        protected async override void Toolbar_CancelCommand(object args)
        {
            // Returns without popping when AcquireTapLock reports false.
            if (!AcquireTapLock())
                return;
            await a().PopModalAsync();
        }
    }
}
