/*
 * Provides a WPF templated control for editing the CitationCollection bound to Value. The static
 * constructor sets up the default style, the dependency properties, a bubbling ValueChanged event
 * and a class-wide handler that marks the family data changed whenever a binding inside the
 * control writes back. OnApplyTemplate wires the template's buttons unless IsViewer is true. Each
 * button handler acts on the citation currently selected in the source combo box, or on Value
 * itself, and then calls Data.Instance.People.OnContentChanged. Assigning Value raises
 * ValueChanged with the old and new collections.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
	[
		TemplatePart(Name = "PART_RemoveSourceButton", Type = typeof(Button)),
		TemplatePart(Name = "PART_CitationsComboBox", Type = typeof(Button)),
		TemplatePart(Name = "PART_RemoveCitationButton", Type = typeof(Button)),
		TemplatePart(Name = "PART_AddCitationButton", Type = typeof(Button)),
		TemplatePart(Name = "PART_SourceComboBox", Type = typeof(ComboBox))
	]
	public class CitationEditor : Control
	{
		private const string PART_SourceComboBox = "PART_SourceComboBox";
		private const string PART_AddCitationButton = "PART_AddCitationButton";
		private const string PART_RemoveCitationButton = "PART_RemoveCitationButton";
		private const string PART_RemoveSourceButton = "PART_RemoveSourceButton";
		private const string PART_CitationsComboBox = "PART_CitationsComboBox";

		/// <summary>
		/// IsReadOnly and IsViewer are both false by default. Like Value, they bind two-way unless
		/// a binding says otherwise.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty;
		public static readonly DependencyProperty IsViewerProperty;
		public static readonly DependencyProperty ValueProperty;
		public static readonly RoutedEvent ValueChangedEvent;

		static CitationEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CitationEditor),
				new FrameworkPropertyMetadata(typeof(CitationEditor)));
			// Edits made in the template's fields mark the family changed, so Close asks to save them.
			EventManager.RegisterClassHandler(typeof(CitationEditor), Binding.SourceUpdatedEvent,
				new EventHandler<DataTransferEventArgs>((sender, e) => Data.Instance.People.OnContentChanged()));

			IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
				typeof(bool), typeof(CitationEditor),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
			IsViewerProperty = DependencyProperty.Register("IsViewer",
				typeof(bool), typeof(CitationEditor),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
			ValueProperty = DependencyProperty.Register("Value",
				typeof(CitationCollection), typeof(CitationEditor),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

			ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
				RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(CitationEditor));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The handler is attached before the IsViewer check, so viewer templates also get the
			// refresh on visibility changes.
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(CitationEditor_IsVisibleChanged);

			// IsViewer is read only here, so it must be set before the template is applied. A
			// viewer template gets no button handlers, and later changes to IsViewer do not rewire
			// them.
			if (IsViewer)
				return;

			Button btnAdd = this.GetTemplateChild(PART_AddCitationButton) as Button;
			btnAdd.Click += new RoutedEventHandler(this.AddButton_Click);

			Button btnRemove = this.GetTemplateChild(PART_RemoveCitationButton) as Button;
			btnRemove.Click += new RoutedEventHandler(this.RemoveButton_Click);

			Button btnRemoveSource = this.GetTemplateChild(PART_RemoveSourceButton) as Button;
			btnRemoveSource.Click += new RoutedEventHandler(this.RemoveSourceButton_Click);
		}


		/// <summary>
		/// Raises a change notification for TransclusionWikiTextBoxText on the selected citation,
		/// so anything bound to that property re-reads it when the editor is shown or hidden.
		/// </summary>
		private void CitationEditor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ComboBox comboBox = this.GetTemplateChild(PART_SourceComboBox) as ComboBox;

			// The handler does nothing if the template has no source combo box or if no Citation
			// is selected.
			if (comboBox == null)
				return;

			Citation citation = comboBox.SelectedItem as Citation;

			if (citation == null)
				return;

			citation.OnPropertyChanged("TransclusionWikiTextBoxText");
		}

		/// <summary>
		/// Clears the selected citation's Source to an empty string but keeps the citation in the
		/// collection. Without a selection it does nothing and reports no change.
		/// </summary>
		private void RemoveSourceButton_Click(object sender, RoutedEventArgs e)
		{
			ComboBox comboBox = this.GetTemplateChild(PART_SourceComboBox) as ComboBox;
			Citation citation = comboBox.SelectedItem as Citation;

			if (citation == null)
				return;

			citation.Source = string.Empty;
			Data.Instance.People.OnContentChanged();
		}

		/// <summary>
		/// Removes the selected citation from Value. The content-changed notice is raised even when
		/// nothing was selected.
		/// </summary>
		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			ComboBox comboBox = this.GetTemplateChild(PART_SourceComboBox) as ComboBox;
			Citation citation = comboBox.SelectedItem as Citation;

			if (citation != null)
				Value.DeleteCitation(citation);
			Data.Instance.People.OnContentChanged();

		}

		/// <summary>
		/// Appends a new Citation to Value, which must already hold a collection.
		/// </summary>
		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			Value.AddCitation(new Citation());
			Data.Instance.People.OnContentChanged();
		}

		public bool IsReadOnly
		{
			get => (bool)GetValue(IsReadOnlyProperty);
			set => SetValue(IsReadOnlyProperty, value);
		}

		public bool IsViewer
		{
			get => (bool)GetValue(IsViewerProperty);
			set => SetValue(IsViewerProperty, value);
		}



		public CitationCollection Value
		{
			get => (CitationCollection)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}

		private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// The cast to CitationEditor guards against the callback firing for some other object;
			// in that case nothing happens.
			CitationEditor entryEditor = o as CitationEditor;
			if (entryEditor != null)
				entryEditor.OnValueChanged(
				   (CitationCollection)e.OldValue,
				   (CitationCollection)e.NewValue);
		}

		protected virtual void OnValueChanged(CitationCollection oldValue, CitationCollection newValue)
		{
			// The event's old and new values are the collections taken from the property-change
			// arguments, so handlers receive the previous and the current CitationCollection.
			RoutedPropertyChangedEventArgs<object> args =
			   new RoutedPropertyChangedEventArgs<object>(oldValue, newValue);
			args.RoutedEvent = CitationEditor.ValueChangedEvent;
			this.Value = newValue;
			this.RaiseEvent(args);
		}

		/// <summary>
		/// Handlers are stored through the routed-event system, so they also catch ValueChanged
		/// bubbling up from child elements.
		/// </summary>
		public event RoutedPropertyChangedEventHandler<object> ValueChanged

		{
			add => AddHandler(ValueChangedEvent, value);
			remove => RemoveHandler(ValueChangedEvent, value);
		}
	}


}
