/*
 * Provides a templated control for viewing and editing a collection of addresses held in its Value
 * property. The template's add and remove buttons change that collection. Any change to Value
 * raises a bubbling ValueChanged routed event carrying the old and new collections. Adding,
 * removing and field edits made through template bindings all call
 * Data.Instance.People.OnContentChanged, which flags the shared people data as changed. Button
 * handlers are attached once, when the template is applied, and only if IsViewer is false at that
 * moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The template is expected to supply a combo box listing the addresses and two buttons, named
    /// with the constants declared below.
    /// </summary>
    [TemplatePart(Name = PART_AddressesComboBox, Type = typeof(ComboBox))]
    [TemplatePart(Name = PART_RemoveAddressButton, Type = typeof(Button))]
    [TemplatePart(Name = PART_AddAddressButton, Type = typeof(Button))]
    public class AddressEditor : Control
    {
        private const string PART_AddressesComboBox = "PART_AddressesComboBox";
        private const string PART_AddAddressButton = "PART_AddAddressButton";
        private const string PART_RemoveAddressButton = "PART_RemoveAddressButton";

        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty IsViewerProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly RoutedEvent ValueChangedEvent;

        static AddressEditor()
        {
            // Makes WPF look up the default style keyed by this type, so the control gets its
            // template from that style rather than from the base Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AddressEditor), new FrameworkPropertyMetadata(typeof(AddressEditor)));
            // Edits made in the template's fields mark the family changed, so Close asks to save them.
            EventManager.RegisterClassHandler(typeof(AddressEditor), Binding.SourceUpdatedEvent,
                new EventHandler<DataTransferEventArgs>((sender, e) => Data.Instance.People.OnContentChanged()));

            // Because the event bubbles, a container can handle ValueChanged from any editor below
            // it without subscribing to each one.
            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(AddressEditor));

            // All three properties default to false or null and bind two-way by default, so a
            // binding writes changes back to its source without setting Mode=TwoWay; only Value
            // has a change callback.
            IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(AddressEditor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            IsViewerProperty = DependencyProperty.Register("IsViewer", typeof(bool), typeof(AddressEditor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            ValueProperty = DependencyProperty.Register("Value", typeof(AddressCollection), typeof(AddressEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // IsViewer is read only here, so changing it after the template is applied neither
            // attaches nor detaches the handlers. When it is false, the template must contain both
            // buttons, because the results of the as casts are used without a null check.
            if (!IsViewer)
            {
                var button = GetTemplateChild(PART_AddAddressButton) as Button;
                button.Click += new RoutedEventHandler(AddButton_Click);

                button = GetTemplateChild(PART_RemoveAddressButton) as Button;
                button.Click += new RoutedEventHandler(RemoveButton_Click);
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The combo box is looked up on each click. If nothing is selected, or the selection
            // is not an Address, the collection is left unchanged, but the change notification
            // below still runs.
            var combo = GetTemplateChild(PART_AddressesComboBox) as ComboBox;
            var address = combo.SelectedItem as Address;
            if (address != null)
                Value.DeleteAddress(address);
            Data.Instance.People.OnContentChanged();
        }
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Value must already be set; a default-constructed Address is handed to the
            // collection.
            this.Value.AddAddress(new Address());
            Data.Instance.People.OnContentChanged();
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        public bool IsViewer
        {
            get { return (bool)GetValue(IsViewerProperty); }
            set { SetValue(IsViewerProperty, value); }
        }
        public AddressCollection Value
        {
            get { return (AddressCollection)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Forwards the property callback to the instance method; the as check ignores any other
        /// DependencyObject.
        /// </summary>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var c = o as AddressEditor;
            if (c != null)
                c.OnValueChanged((AddressCollection)e.OldValue, (AddressCollection)e.NewValue);
        }
        /// <summary>
        /// Raises ValueChanged with the previous and new collections, either of which can be null.
        /// An override must call this base method for the event to be raised.
        /// </summary>
        protected virtual void OnValueChanged(AddressCollection oldValue, AddressCollection newValue)
        {
            this.Value = newValue;
            var arg = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue);
            arg.RoutedEvent = ValueChangedEvent;
            this.RaiseEvent(arg);
        }
        /// <summary>
        /// Handlers are stored through AddHandler, so they run when ValueChangedEvent is raised on
        /// this element or bubbles up to it from a descendant.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
    }
}
