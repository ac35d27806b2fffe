using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Control for editing the properties of a packaged file
    /// </summary>
    public class FilePropertiesEditor : Control
    {
        /// <summary>
        /// Static constructor
        /// </summary>
        static FilePropertiesEditor()
        {
            // Makes the control look up a default style keyed by its own type. Without this it
            // would keep the base Control style and have no template of its own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilePropertiesEditor), new FrameworkPropertyMetadata(typeof(FilePropertiesEditor)));
            // Edits made in the template's fields mark the family changed, so Close asks to save them.
            EventManager.RegisterClassHandler(typeof(FilePropertiesEditor), Binding.SourceUpdatedEvent,
                new EventHandler<DataTransferEventArgs>((sender, e) => Data.Instance.People.OnContentChanged()));
        }

        /// <summary>
        /// Called when the visuals of this control have been applied
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Gets or sets the current content
        /// </summary>
        public PackagedFile Value
        {
            // This wrapper only forwards to the dependency property. Bindings and XAML set the
            // property directly and skip it, so logic placed here would not always run.
            get { return (PackagedFile)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Register the <see cref="Value"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
            (
            "Value",
            typeof(PackagedFile),
            typeof(FilePropertiesEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValueChanged))
            );

        /// <summary>
        /// Static change callback for every instance. The type check keeps the call limited to
        /// editors of this type before it goes to the instance method.
        /// </summary>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FilePropertiesEditor c = o as FilePropertiesEditor;
            if (c != null)
                c.OnValueChanged((PackagedFile)e.OldValue, (PackagedFile)e.NewValue);
        }

        /// <summary>
        /// Provides derived classes an opportunity to handle changes to the <see cref="Value"/> property
        /// </summary>
        /// <param name="oldValue">The old value of the <see cref="Value"/> property</param>
        /// <param name="newValue">The new value of the <see cref="Value"/> property</param>
        protected virtual void OnValueChanged(PackagedFile oldValue, PackagedFile newValue)
        {
            // The old and new files go out as object to match the event's handler type. Either one
            // may be null, since the default value is null.
            RoutedPropertyChangedEventArgs<object> e = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue);
            e.RoutedEvent = ValueChangedEvent;
            // The event bubbles, so any ancestor element can react to a changed file without a
            // reference to this editor.
            RaiseEvent(e);
        }

        /// <summary>
        /// Occurs when the <see cref="Value"/> property changed
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            // Handlers are stored in the routed event system rather than in a delegate field.
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Register the value changed event
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent
            (
            "ValueChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>),
            typeof(FilePropertiesEditor)
            );
    }
}
