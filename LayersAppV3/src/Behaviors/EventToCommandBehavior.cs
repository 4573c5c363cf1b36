/*
 * Links a view event to a command through reflection: attaching copies the view's binding context
 * and subscribes a handler for the named event, and detaching removes it. The three fields hold
 * that subscription between calls, and a change of EventName while attached removes the old
 * handler before adding the new one.
 */
namespace LayersAppV3.Behaviors
{
    using System;
    using System.Reflection;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Runs Command when the view raises the event named EventName. The parameter is
    /// CommandParameter, or the event's arguments when no parameter is set.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// The view and the exact delegate that was added, kept so DeregisterEvent can remove that
        /// same delegate.
        /// </summary>
        View associatedObject;
        EventInfo eventInfo;
        Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            // Behaviors do not inherit the view's BindingContext, so it is copied over.
            bindable.BindingContextChanged += OnBindingContextChanged;
            // EventName may have been set before attaching, when OnEventNameChanged returned
            // early, so it is registered here.
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            DeregisterEvent();
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = associatedObject?.BindingContext;

        static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            // Not attached yet: OnAttachedTo registers the name later.
            if (behavior.associatedObject == null)
                return;
            behavior.DeregisterEvent();
            behavior.RegisterEvent((string)newValue);
        }

        void RegisterEvent(string name)
        {
            // A null or empty name subscribes nothing, so the behavior stays inert.
            if (string.IsNullOrEmpty(name) || associatedObject == null)
                return;

            // An unknown event name throws when the behavior attaches or the name changes.
            eventInfo = associatedObject.GetType().GetRuntimeEvent(name)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{name}' on {associatedObject.GetType().Name}");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // Builds a delegate of the event's own handler type that calls OnEvent on this
            // instance.
            eventHandler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(associatedObject, eventHandler);
        }

        void DeregisterEvent()
        {
            if (eventInfo != null && eventHandler != null && associatedObject != null)
                eventInfo.RemoveEventHandler(associatedObject, eventHandler);
            // The fields are cleared even when nothing was removed, so a second call does nothing.
            eventInfo = null;
            eventHandler = null;
        }

        void OnEvent(object sender, EventArgs eventArgs)
        {
            // A CommandParameter bound to null also falls back to the event arguments; for
            // example, a Clicked event then passes its EventArgs.
            var parameter = CommandParameter ?? eventArgs;
            // When CanExecute is false, the event is ignored without any notice.
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
