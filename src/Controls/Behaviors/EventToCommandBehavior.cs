using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace commerce.Controls.Behaviors
{
	/// <summary>
	/// Runs Command when the attached view raises the event named EventName. The parameter is
	/// CommandParameter when set, else the tapped item (Item or RowData of the event), else the
	/// event arguments.
	/// </summary>
	public class EventToCommandBehavior : BehaviorBase<View>
	{
		public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

		public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
		public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

		EventInfo evento;
		Delegate handler;

		protected override void OnAttachedTo(View bindable)
		{
			base.OnAttachedTo(bindable);
			evento = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException("EventToCommandBehavior: " + EventName);
			handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(evento.EventHandlerType, this);
			evento.AddEventHandler(bindable, handler);
		}

		protected override void OnDetachingFrom(View bindable)
		{
			evento?.RemoveEventHandler(bindable, handler);
			base.OnDetachingFrom(bindable);
		}

		void OnEvent(object sender, object args)
		{
			var parametro = CommandParameter ?? args?.GetType().GetRuntimeProperty("Item")?.GetValue(args)
				?? args?.GetType().GetRuntimeProperty("RowData")?.GetValue(args) ?? args;
			if (Command?.CanExecute(parametro) == true)
				Command.Execute(parametro);
		}
	}
}
