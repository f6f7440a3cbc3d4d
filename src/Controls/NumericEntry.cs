/*
 * A horizontal numeric input made of an entry followed by two step buttons, whose decimal Value is
 * a two-way bindable property kept in step with the entry text in both directions. Typing goes
 * through OnTextChanged into Value. Setting Value goes through the Value setter, which rewrites
 * the text only when it no longer parses to that value. When Command is set, focusing the entry or
 * tapping either button runs Command instead of editing, guarded by a tap lock. The children must
 * stay in the order entry, then two buttons, because later code reaches them by index.
 */
using commerce.Controls.Effects;
using commerce.Infrastructure.IoC;
using commerce.Services.Platform.Localization;
using System;
using System.Linq;
using System.Windows.Input;
using commerce.Helpers;
using Xamarin.Forms;
using commerce.Util;

namespace commerce.Controls
{
	public class NumericEntry : StackLayout
	{
		Button plusButton;
		Button minusButton;
		Entry entry;
		public static BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(object), typeof(NumericEntry), null, BindingMode.OneWay);
		public static BindableProperty CompleteCommandProperty = BindableProperty.Create(nameof(CompleteCommand), typeof(object), typeof(NumericEntry), null, BindingMode.OneWay);

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public ICommand CompleteCommand
		{
			get { return (ICommand)GetValue(CompleteCommandProperty); }
			set { SetValue(CompleteCommandProperty, value); }
		}

		internal NumericEntry()
		{
			var calculationLabel = new Label { Text = Translator.EIGHTTOINFINITIEDIGITS };
			// Measures the Translator sample text at the label's default font, with 4000 as the
			// width bound, and gives both buttons the resulting width so they match.
			var calculationSize = DependencyService.Get<TextMeter>().MeasureTextSize(calculationLabel.Text, 4000, calculationLabel.FontSize, calculationLabel.FontFamily);
			this.Orientation = StackOrientation.Horizontal;
			this.entry = new Entry();
			entry.Completed += OnCompleted;
			entry.Focused += OnFocused;
			entry.Unfocused += OnUnfocused;
			entry.Keyboard = Keyboard.Numeric;
			entry.TextChanged += OnTextChanged;
			entry.Effects.Add(new NumericKeyboardEffect());
			entry.HorizontalOptions = LayoutOptions.FillAndExpand;
			entry.Placeholder = Translator.AMOUNT;
			// The small width request, combined with FillAndExpand, lets the entry take whatever
			// space the two buttons leave.
			entry.WidthRequest = 30;

			this.Children.Add(entry);

			// Despite its field name, this button shows the negative sign and decrements through
			// MinusButtonTapped, and the next button does the opposite.
			this.plusButton = new Button
			{
				Text = Translator.NEGATIVESIGN,
				WidthRequest = calculationSize.Width,
			};
			this.plusButton.Clicked += MinusButtonTapped;
			this.plusButton.Style = (Style)Application.Current.Resources[Constants.BUTTONPRIMARY];

			this.Children.Add(this.plusButton);

			this.minusButton = new Button
			{
				Text = Translator.POSITIVESIGN,
				WidthRequest = calculationSize.Width,
			};
			this.minusButton.Clicked += PlusButtonTapped;
			this.minusButton.Style = (Style)Application.Current.Resources[Constants.BUTTONPRIMARY];


			this.Children.Add(this.minusButton);
		}

		private void OnCompleted(object sender, EventArgs e)
		{
			if (CompleteCommand != null && CompleteCommand.CanExecute(null))
			{
				CompleteCommand.Execute(null);
			}
		}

		/// <summary>
		/// Text equal to DefaultValue is cleared so typing starts fresh. With a Command set, the
		/// entry (Children[0]) is unfocused and Command runs, so the entry acts as a trigger rather
		/// than an input. While the lock is held, any call that arrives before ReleaseTapLock does
		/// nothing.
		/// </summary>
		private void OnFocused(object sender, EventArgs e)
		{
			if (AcquireTapLock())
			{
				if (entry.Text == DefaultValue.ToString())
					entry.Text = Translator.EMPTY;

				if (Command != null && Command.CanExecute(null))
				{
					this.Children[0].Unfocus();
					Command.Execute(null);
				}

				ReleaseTapLock();
			}
		}

		/// <summary>
		/// Refills an empty entry with DefaultValue when focus leaves, so the field does not stay
		/// blank.
		/// </summary>
		private void OnUnfocused(object sender, FocusEventArgs e)
		{
			if (string.IsNullOrEmpty(entry.Text))
				entry.Text = DefaultValue.ToString();
		}

		/// <summary>
		/// A typed '.' becomes the culture's decimal separator, so with ',' the text 1.5 becomes
		/// 1,5. Writing entry.Text raises TextChanged again, so this pass returns and the next pass
		/// parses the corrected text. Empty text sets Value to zero, and text that does not parse
		/// leaves Value unchanged.
		/// </summary>
		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var nds = Resolver.Resolve<ICultureInfo>().GetCurrentCultureInfo().NumberFormat.NumberDecimalSeparator[0];
			var newText = e.NewTextValue.Replace('.', nds);
			if (newText != e.NewTextValue)
			{
				entry.Text = newText;
				return;
			}

			if (string.IsNullOrEmpty(e.NewTextValue))
			{
				Value = decimal.Zero;
				return;
			}

			if (decimal.TryParse(e.NewTextValue, out var d))
			{
				Value = d;
			}
		}

		/// <summary>
		/// With a Command set, a tap only routes to OnFocused. Otherwise Value drops by Step only
		/// if the result stays at or above MinValue: with Value 1, Step 1 and MinValue 0 it becomes
		/// 0, and a further tap does nothing.
		/// </summary>
		private void MinusButtonTapped(object sender, EventArgs e)
		{
			if (Command != null)
			{
				OnFocused(null, null);
				return;
			}

			if (Value - Step >= this.MinValue)
				Value -= Step;

		}

		/// <summary>
		/// Raises Value by Step only while the result stays at or below MaxValue.
		/// </summary>
		private void PlusButtonTapped(object sender, EventArgs e)
		{
			if (Command != null)
			{
				OnFocused(null, null);
				return;
			}

			if (Value + Step <= this.MaxValue)
				Value += Step;
		}

		/// <summary>
		/// MinValue and MaxValue default to the full decimal range, so stepping is unbounded until
		/// they are set.
		/// </summary>
		public static readonly BindableProperty MinValueProperty = BindableProperty.Create(Translator.CK102, typeof(decimal), typeof(NumericEntry), decimal.MinValue, BindingMode.OneWay);
		public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(Translator.MAXVALUE, typeof(decimal), typeof(NumericEntry), decimal.MaxValue, BindingMode.OneWay);
		/// <summary>
		/// Enables or disables the entry and both buttons together, reaching them by child index 0
		/// to 2.
		/// </summary>
		public static readonly BindableProperty IsEnableProperty = BindableProperty.Create(Translator.ISENABLE, typeof(bool), typeof(NumericEntry), true, propertyChanged: (bo, o, n) =>
		{
			var nut = bo as NumericEntry;
			nut.Children.ElementAt(0).IsEnabled = (bool)n;
			nut.Children.ElementAt(1).IsEnabled = (bool)n;
			nut.Children.ElementAt(2).IsEnabled = (bool)n;
		});
		public static readonly BindableProperty StepProperty = BindableProperty.Create(Translator.ADDING, typeof(int), typeof(NumericEntry), 1, BindingMode.OneWay);

		/// <summary>
		/// An outside change is routed through the Value setter so the entry text follows it. The
		/// setter calls SetValue only when the value differs, which ends the loop back into this
		/// callback.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create(Translator.C, typeof(decimal), typeof(NumericEntry), decimal.Zero, BindingMode.TwoWay, propertyChanged: (bo, o, n) => (bo as NumericEntry).Value = (decimal)n);
		public static readonly BindableProperty DefaultValueProperty = BindableProperty.Create(Translator.DECIMALSYMBOL, typeof(decimal), typeof(NumericEntry), decimal.Zero, BindingMode.OneWay,
			propertyChanged: (bo, o, n) => (bo as NumericEntry).DefaultValue = (decimal)n);

		public decimal MinValue
		{
			get { return (decimal)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}

		public decimal MaxValue
		{
			get { return (decimal)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}

		public bool IsEnable
		{
			get { return (bool)GetValue(IsEnableProperty); }
			set { SetValue(IsEnableProperty, value); }
		}

		public int Step
		{
			get { return (int)GetValue(StepProperty); }
			set { SetValue(StepProperty, value); }
		}

		public decimal Value
		{
			get { return (decimal)GetValue(ValueProperty); }
			// Text that already parses to the new value is left alone, so what the user typed,
			// such as 1.50 for 1.5, is kept and no extra TextChanged is raised.
			set
			{
				if (Value != value)
					SetValue(ValueProperty, value);

				// Zero is shown as empty text so that the placeholder appears, unless the text
				// already reads as zero.
				if (value == 0)
				{
					if (!string.IsNullOrEmpty(entry.Text) && (!decimal.TryParse(entry.Text, out var zero) || zero != 0))
						entry.Text = Translator.EMPTY;
				}
				else if (!decimal.TryParse(entry.Text, out var d) || d != value)
					entry.Text = value.ToString();
			}
		}

		/// <summary>
		/// Uses the same change check as Value. A zero default shows the AMOUNT placeholder, and
		/// any other default is shown as the placeholder text itself.
		/// </summary>
		public decimal DefaultValue
		{
			get { return (decimal)GetValue(DefaultValueProperty); }
			set
			{
				if (DefaultValue != value)
					SetValue(DefaultValueProperty, value);

				if (value == 0)
					entry.Placeholder = Translator.AMOUNT;
				else
					entry.Placeholder = value.ToString();
			}
		}

		/// <summary>
		/// The property returns a copy of this struct, so each change to Locked must be written
		/// back through TapLockedVariables.
		/// </summary>
		public struct TapLockedVars
		{
			public bool Locked;
		}


		TapLockedVars TapLockedVariables { get; set; }

		protected bool AcquireTapLock()
		{
			TapLockedVars vars = TapLockedVariables;

			if (!vars.Locked)
			{
				// The assignment sets Locked and always tests true, so this stores the locked copy
				// and reports success.
				if (vars.Locked = true)
				{
					TapLockedVariables = vars;
					return true;
				}
			}

			return false;
		}

		protected void ReleaseTapLock()
		{
			var vars = TapLockedVariables;
			vars.Locked = false;
			TapLockedVariables = vars;
		}

	}
}
