/*
 * Connects any named event of a view to an ICommand. On attach, reflection finds the event, builds
 * a delegate of its exact handler type over OnEvent and subscribes it. OnEvent then passes the
 * event arguments to Command. The behavior copies the view's BindingContext and follows its
 * changes so that a Command binding resolves against the view's model. EventName must be set
 * before the behavior is attached.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Runs Command, bound in the view's own BindingContext, each time the view raises the event
    /// named by EventName; the command gets the event's arguments.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        View associatedObject;
        EventInfo eventInfo;
        Delegate handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // An unknown EventName fails at attach with an ArgumentException that names the view
            // type.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}.");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // CreateDelegate fits OnEvent's (object, object) signature to a handler type such as
            // EventHandler<TextChangedEventArgs> through parameter contravariance.
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removes the same delegate instance that was added, because a newly built one would
            // not unsubscribe.
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject.BindingContext;
        }

        void OnEvent(object sender, object eventArgs)
        {
            // CanExecute receives the same arguments, so the command can refuse a particular
            // event.
            if (Command != null && Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}
