/*
 * Makes an Image tappable: a tap gesture recognizer added in the constructor runs Command with
 * CommandParameter when CanExecute allows it, then raises Clicked on the main thread.
 */
using System;
using System.Windows.Input;
using commerce;
using Xamarin.Forms;

namespace commerce.Controls
{
    public class CachedImageButton : Image
    {
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(CachedImageButton));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(CachedImageButton));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Starts as an empty delegate, so the field stays non-null after every outside handler is
        /// removed.
        /// </summary>
        private EventHandler<EventArgs> clicked = delegate {  };

        public event EventHandler<EventArgs> Clicked
        {
            add
            {
                clicked += value;
            }
            remove
            {
                clicked -= value;
            }
        }

        TapGestureRecognizer tapGestureRecognizer;

        public CachedImageButton()
        {
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += HandleTapped;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void HandleTapped(object sender, EventArgs e)
        {
            // Command runs first and only if CanExecute returns true; Clicked is raised on every
            // tap either way.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command?.Execute(CommandParameter);

            if (clicked != null)
                Device.BeginInvokeOnMainThread(() => clicked(this, e));
        }
    }
}
