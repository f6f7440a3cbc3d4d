/*
 * Makes an Image behave as a button. The constructor attaches a tap gesture recognizer whose taps
 * go to OnTapped. OnTapped runs the bound Command when it can execute with CommandParameter, then
 * raises Clicked on the main thread. Text position and custom text are stored as bindable values
 * and are not read by this class.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class ImageButton : Image
    {
        /// <summary>
        /// Default is Left; in code it is read and set through PosicaoTexto.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create("Position", typeof(PostionText), typeof(ImageButton), PostionText.Left);
        public static readonly BindableProperty TextProperty = BindableProperty.Create("TextCustom", typeof(string), typeof(ImageButton), string.Empty);
        public PostionText PosicaoTexto
        {
            get => (PostionText)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string TextCustom
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(propertyName: "CommandParameter", returnType: typeof(object), declaringType: typeof(ImageButton), defaultValue: null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(propertyName: "Command", returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(ImageButton), defaultValue: null);

        /// <summary>
        /// Starts with an empty handler, so invoking it with no subscribers does not throw.
        /// </summary>
        public event System.EventHandler<System.EventArgs> Clicked = delegate { };

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Each instance owns one recognizer, which the constructor adds to GestureRecognizers.
        /// </summary>
        private TapGestureRecognizer tapGesture = new TapGestureRecognizer();

        public ImageButton()
        {
            this.GestureRecognizers.Add(this.tapGesture);
            this.tapGesture.Tapped += this.OnTapped;
        }

        private void OnTapped(object sender, System.EventArgs e)
        {
            // A null Command makes the condition false, so only Clicked fires. CanExecute is
            // checked with the same parameter that Execute receives.
            if (this.Command?.CanExecute(this.CommandParameter) ?? false)
            {
                this.Command?.Execute(this.CommandParameter);
            }

            if (this.Clicked != null)
            {
                // Queued with BeginInvokeOnMainThread, so Clicked handlers run later on the UI
                // thread, after the command has already executed.
                Device.BeginInvokeOnMainThread(() => this.Clicked(this, e));
            }
        }

        public enum PostionText
        {
            Left,
            Right,
        }
    }
}
