/*
 * Shakes the page content sideways when a bound Base view model raises OnError, subscribing each
 * time the binding context changes.
 */
using System;
using commerce.Controls;
using commerce.ViewModels;
using Xamarin.Forms;

namespace commerce.Pages.Sistema
{
    public partial class ChaveDeAcessoPage : BasePage
    {
        public ChaveDeAcessoPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is Base)
                (BindingContext as Base).OnError += ChaveDeAcessoPage_OnError;
        }

        void ChaveDeAcessoPage_OnError(object sender, EventArgs e)
        {
            // Stops any running shake so a new error restarts it rather than overlapping.
            Content.AbortAnimation("ChaveDeAcesso");
            Content.Animate("ChaveDeAcesso", arg =>
            {
                // Over progress 0 to 1, this makes two full swings of six units each way.
                var x = Math.Sin(4 * Math.PI * arg);
                Content.TranslationX = 6 * x;
            }, 16 * 4, 250, finished: (arg1, arg2) => Content.TranslationX = 0);
        }
    }
}
