/*
 * A TextCell base that sets black text and adds a two-way IsVisible flag, a disclosure flag, a
 * text priority number and a tap lock for subclasses such as PickerCell. A subclass wraps its tap
 * handling in AcquireTapLock and ReleaseTapLock. AcquireTapLock returns true only once until
 * ReleaseTapLock runs, so repeated taps are ignored while handling is in progress.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class TextDetailViewCell : TextCell
    {
        /// <summary>
        /// Holds the lock flag. Being a struct, it is copied out, changed and written back to
        /// tapLockState.
        /// </summary>
        public struct TapLockedVars
        {
            public bool Locked;
        }

        private TapLockedVars tapLockState;

        public TextDetailViewCell()
        {
            TextColor = Color.Black;
        }

        public static BindableProperty IsVisibleProperty = BindableProperty.Create(
            nameof(IsVisible), typeof(bool), typeof(TextDetailViewCell),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay);

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public static readonly BindableProperty ShowDisclousureProperty =
          BindableProperty.Create(
              propertyName: "ShowDisclousure",
              returnType: typeof(bool),
              declaringType: typeof(TextDetailViewCell),
              defaultValue: false,
              defaultBindingMode: BindingMode.OneWay);

        public bool ShowDisclousure
        {
            get { return (bool)GetValue(ShowDisclousureProperty); }
            set { SetValue(ShowDisclousureProperty, value); }
        }

        public static readonly BindableProperty TextPriorityProperty =
          BindableProperty.Create(
              propertyName: "TextPriority",
              returnType: typeof(int),
              declaringType: typeof(TextDetailViewCell),
              defaultValue: 0,
              defaultBindingMode: BindingMode.OneWay);

        public int TextPriority
        {
            get { return (int)GetValue(TextPriorityProperty); }
            set { SetValue(TextPriorityProperty, value); }
        }

        /// <summary>
        /// Sets the flag and returns true only when it was clear. A second call before release
        /// returns false.
        /// </summary>
        protected bool AcquireTapLock()
        {
            TapLockedVars tapLockVars = tapLockState;

            if (!tapLockVars.Locked)
            {
                tapLockVars.Locked = true;
                tapLockState = tapLockVars;
                return tapLockVars.Locked;
            }
            return false;
        }

        /// <summary>
        /// Clears the flag whatever its state, so any caller can end the lock.
        /// </summary>
        protected void ReleaseTapLock()
        {
            TapLockedVars tapLockVars = tapLockState;
            tapLockVars.Locked = false;
            tapLockState = tapLockVars;
        }
    }
}
