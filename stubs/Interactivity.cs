// Plain stand-in for System.Windows.Interactivity, the Blend SDK part of the Silverlight plug-in stand-in
// (its NuGet build needs WPF): an EventTrigger set on an element in XAML invokes its actions whenever
// the element raises the named event.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.Register("Triggers", typeof(TriggerCollection), typeof(Interaction), null);

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }
    }

    public class TriggerCollection : Collection<EventTrigger>
    {
        private readonly DependencyObject owner;

        internal TriggerCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, EventTrigger item)
        {
            item.Attach(this.owner);
            base.InsertItem(index, item);
        }
    }

    [ContentProperty("Actions")]
    public class EventTrigger : DependencyObject
    {
        /// <summary>
        /// No default here, unlike the Blend SDK's EventTrigger, which listens for Loaded when no
        /// EventName is set.
        /// </summary>
        public string EventName { get; set; }

        public List<TriggerAction> Actions { get; } = new List<TriggerAction>();

        /// <summary>
        /// Actions get their target only here, when the trigger enters the collection, so an action
        /// added later keeps a null target; the Blend SDK attaches actions whenever they are added.
        /// </summary>
        internal void Attach(DependencyObject associatedObject)
        {
            foreach (TriggerAction action in this.Actions)
            {
                action.Target = associatedObject;
            }

            EventInfo raised = associatedObject.GetType().GetEvent(this.EventName);
            MethodInfo invoke = typeof(EventTrigger).GetMethod(nameof(this.OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            raised.AddEventHandler(associatedObject, Delegate.CreateDelegate(raised.EventHandlerType, this, invoke));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (TriggerAction action in this.Actions)
            {
                action.CallInvoke(e);
            }
        }
    }

    public abstract class TriggerAction : DependencyObject
    {
        internal DependencyObject Target;

        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected T AssociatedObject
        {
            get { return (T)this.Target; }
        }
    }
}
