/*
 * Hooks, by reflection, a handler onto the named event of the view this behavior is attached to,
 * and turns each raising of that event into a Command call. Register finds the event on the view's
 * runtime type and binds OnEvent to a delegate of that event's handler type. Deregister unhooks
 * it. The two fields are the state shared between them, so a new registration is always preceded
 * by Deregister when EventName changes while attached.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace commerce.Controls.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named by EventName. The command gets
    /// CommandParameter when one is set, otherwise the event's arguments (for example the
    /// ItemTappedEventArgs of a ListView), passed through Converter when one is set.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// When EventName changes before the behavior is attached, the value is only stored, and
        /// OnAttachedTo registers it later.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// The delegate and event currently hooked; both are null while nothing is registered, so a
        /// second Deregister does nothing.
        /// </summary>
        Delegate handler;
        EventInfo eventInfo;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter Converter { get => (IValueConverter)GetValue(ConverterProperty); set => SetValue(ConverterProperty, value); }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            Register(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            Deregister();
            base.OnDetachingFrom(bindable);
        }

        static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            if (behavior.AssociatedObject == null)
                return;
            behavior.Deregister();
            behavior.Register((string)newValue);
        }

        void Register(string name)
        {
            // A missing name or view leaves nothing hooked, but a name the view's type lacks
            // throws.
            if (string.IsNullOrEmpty(name) || AssociatedObject == null)
                return;
            eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name)
                ?? throw new ArgumentException($"EventToCommandBehavior: {AssociatedObject.GetType().Name} has no event {name}");
            // OnEvent takes two object parameters, so it can be bound to the event's own handler
            // type, for example EventHandler<ItemTappedEventArgs>.
            handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, handler);
        }

        void Deregister()
        {
            if (eventInfo != null && handler != null && AssociatedObject != null)
                eventInfo.RemoveEventHandler(AssociatedObject, handler);
            eventInfo = null;
            handler = null;
        }

        void OnEvent(object sender, object eventArgs)
        {
            // IsSet is used instead of a null check, so a CommandParameter explicitly set to null
            // still replaces the event arguments. The converter gets no parameter or culture.
            var parameter = IsSet(CommandParameterProperty) ? CommandParameter
                : Converter != null ? Converter.Convert(eventArgs, typeof(object), null, null) : eventArgs;
            // With no command, or when CanExecute is false, the event is dropped.
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
