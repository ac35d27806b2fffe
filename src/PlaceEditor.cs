/*
 * Provides a templated control for showing and editing a single Place held in its Value property,
 * with an IsReadOnly flag the template can bind to. Setting Value raises a bubbling ValueChanged
 * routed event carrying the old and new places. Any source update from a binding inside the
 * control calls Data.Instance.People.OnContentChanged. The control declares no named template
 * parts, so all editing happens through the template's bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
    public class PlaceEditor : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly RoutedEvent ValueChangedEvent;

        static PlaceEditor()
        {
            // Points WPF at the default style keyed by PlaceEditor, which supplies the control's
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlaceEditor), new FrameworkPropertyMetadata(typeof(PlaceEditor)));
            // Edits made in the template's fields mark the family changed, so Close asks to save them.
            EventManager.RegisterClassHandler(typeof(PlaceEditor), Binding.SourceUpdatedEvent,
                new EventHandler<DataTransferEventArgs>((sender, e) => Data.Instance.People.OnContentChanged()));

            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(PlaceEditor));

            IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(PlaceEditor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // Value binds two-way by default, so a Place written by the template flows back to the
            // bound source, and its callback raises ValueChanged.
            ValueProperty = DependencyProperty.Register("Value", typeof(Place), typeof(PlaceEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        }
        public override void OnApplyTemplate()
        {
            // Only the base behaviour runs; no template elements are looked up or wired.
            base.OnApplyTemplate();
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        public Place Value
        {
            get { return (Place)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var c = o as PlaceEditor;
            if (c != null)
                c.OnValueChanged((Place)e.OldValue, (Place)e.NewValue);
        }
        /// <summary>
        /// Raises ValueChanged with the old and new Place, either of which can be null. An override
        /// must call this base method for the event to be raised.
        /// </summary>
        protected virtual void OnValueChanged(Place oldValue, Place newValue)
        {
            this.Value = newValue;
            var arg = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue);
            arg.RoutedEvent = ValueChangedEvent;
            this.RaiseEvent(arg);
        }
        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
    }
}
