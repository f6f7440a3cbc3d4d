/*
 * Keeps the behavior's BindingContext matched to the element it is attached to. Attaching stores
 * the element, copies its non-null context and subscribes to context changes. Detaching
 * unsubscribes and clears AssociatedObject, so later context changes on the element are copied
 * onto the behavior only while it is attached.
 */
using System;
using A;
using Xamarin.Forms;

namespace commerce.Controls.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; } =default!;

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unsubscribing before clearing AssociatedObject stops the handler from running after
            // the element reference is gone.
            bindable.BindingContextChanged -= OnBindingContextChanged;

            AssociatedObject = default(T);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
