/*
 * A WPF control that edits which people are tagged on a photo, attachment or audio/video file held
 * in Value. The template's filter text control offers the shared people list, and adding links the
 * selected person to the file, then clears the text. Removing, reached through the class-wide
 * DeleteTagCommand, finds the person whose Id matches the tags list box's selected item and
 * unlinks them. Both operations look up template parts by name, so they rely on the template
 * having been applied. Both raise the bubbling OnTagsUpdated event, while any change to Value
 * raises ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The template must provide elements with these names and types for the lookups in
	/// OnApplyTemplate, AddTag and RemoveTag.
	/// </summary>
	[TemplatePart( Name = PART_FilterTextControl, Type = typeof( FilterTextControl ) )]
	[TemplatePart( Name = PART_TagsListBox, Type = typeof( ListBox ) )]
	public class FileTagsEditor : Control
	{
		private const string PART_FilterTextControl = "PART_FilterTextControl";
		private const string PART_TagsListBox = "PART_TagsListBox";

		static FileTagsEditor()
		{ 
			// Value binds two-way by default, so a binding writes changes back to its source
			// without an explicit Mode, and OnValueChanged runs on every change.
			ValueProperty = DependencyProperty.Register( "Value", typeof( PackagedFile ), typeof( FileTagsEditor ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged ) );
			DefaultStyleKeyProperty.OverrideMetadata( typeof( FileTagsEditor ), new FrameworkPropertyMetadata( typeof( FileTagsEditor ) ) );
			InitializeCommands();
		}

        #region Commands
        private static RoutedCommand _deleteTagCommand;
        public static RoutedCommand DeleteTagCommand
        {
            get
            { return _deleteTagCommand; }
        }
        private static void InitializeCommands()
        {
            _deleteTagCommand =
              new RoutedCommand("DeleteTagCommand", typeof(FileTagsEditor));
            // One class-level binding makes DeleteTagCommand work on every FileTagsEditor, so
            // template elements can invoke it without bindings of their own.
            CommandManager.RegisterClassCommandBinding(
              typeof(FileTagsEditor),
                new CommandBinding(_deleteTagCommand, OnMyCommandExecute)
            );
        }

        private static void OnMyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Only an editor that received the routed command removes a tag; any other sender is
            // ignored.
            FileTagsEditor photoTags = sender as FileTagsEditor;
            if (photoTags!=null)
                 photoTags.RemoveTag();
        }
        #endregion

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			FilterTextControl filterTextControl = GetTemplateChild( PART_FilterTextControl ) as FilterTextControl;

			filterTextControl.AddTag += new RoutedEventHandler( AddTagButton_Click );

			// AddTag later reads the selected suggestion and casts it to Person, so these
			// suggestions must be Person objects.
			filterTextControl.FilterTextBox.ItemsSource = Data.Instance.People;

			filterTextControl.Reset();
		}


		public PackagedFile Value
		{
			get { return (PackagedFile)GetValue( ValueProperty ); }
			set { SetValue( ValueProperty, value ); }
		}

		/// <summary>
		/// Changed event handler for the Value dependency property.
		/// </summary>
		private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			FileTagsEditor control = o as FileTagsEditor;
			if ( control != null )
            {
                // Forwards to the instance overload with typed old and new values.
                control.OnValueChanged((PackagedFile)e.OldValue, (PackagedFile)e.NewValue);
			}
		}

		protected virtual void OnValueChanged(PackagedFile oldValue, PackagedFile newValue)
		{
            Value = newValue;
			// ValueChanged reports the old and new file.
			RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue);
			args.RoutedEvent = ValueChangedEvent;
			RaiseEvent(args);
		}

		/// <summary>
		/// A dependency property which identifies the file whose tags are edited.
		/// </summary>
		public static readonly DependencyProperty ValueProperty;

		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent( "ValueChanged", RoutingStrategy.Bubble, typeof( RoutedPropertyChangedEventHandler<object> ), typeof( FileTagsEditor ) );

		public event RoutedPropertyChangedEventHandler<object> ValueChanged
		{
			add { AddHandler( ValueChangedEvent, value ); }
			remove { RemoveHandler( ValueChangedEvent, value ); }
		}

		public static readonly RoutedEvent OnTagsUpdatedEvent = EventManager.RegisterRoutedEvent( "OnTagsUpdated", RoutingStrategy.Bubble, typeof( RoutedPropertyChangedEventHandler<object> ), typeof( FileTagsEditor ) );

		public event RoutedPropertyChangedEventHandler<object> OnTagsUpdated
		{
			add { AddHandler( OnTagsUpdatedEvent, value ); }
			remove { RemoveHandler( OnTagsUpdatedEvent, value ); }
		}

		private void AddTagButton_Click( object sender, RoutedEventArgs e )
		{
			AddTag();
		}

		private void RemoveButton_MouseDown( object sender, MouseButtonEventArgs e )
		{
			RemoveTag();
		}

		private void AddTag()
		{
			FilterTextControl filterTextControl = GetTemplateChild( PART_FilterTextControl ) as FilterTextControl;
			Person person = (Person)filterTextControl.FilterTextBox.SelectedItem;

			// With no file set or no person chosen, nothing is linked and no event is raised.
			if ( Value == null || person == null )
				return;

			// Only these three file types are linked; any other PackagedFile is left unlinked, but
			// the text is still cleared and the event still raised.
			if ( Value is Photo )
			{
				Photo photo = Value as Photo;
				photo.Link( person );
			}
			else if ( Value is Attachment )
			{
				Attachment attachment = Value as Attachment;
				attachment.Link( person );
			}
			else if ( Value is AudioVideo )
			{
				AudioVideo audioVideo = Value as AudioVideo;
				audioVideo.Link( person );
			}

			filterTextControl.Text = string.Empty;

            // OldValue is null and NewValue is the tagged file.
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(null, Value);
            args.RoutedEvent = OnTagsUpdatedEvent;
            RaiseEvent(args);
        }

		private void RemoveTag()
		{
			ListBox listBox = GetTemplateChild( PART_TagsListBox ) as ListBox;

			// Without a file and a selected tag, nothing changes and no event is raised.
			if ( Value != null && listBox.SelectedItem != null )
			{
	            // These default args, with both values null, are the ones raised if no person's Id
	            // matches or the list box had no items.
	            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(null, null);

				foreach ( Person p in Data.Instance.People )
				{
					// The selected tag's string form is compared with each person's Id, and the
					// loop stops at the first match.
					if ( p.Id == listBox.SelectedItem.ToString() )
					{
						// HasItems is read before the person is unlinked.
						bool hasItems = listBox.HasItems;

						if ( Value is Photo )
						{
							Photo photo = Value as Photo;
							photo.UnLinkPhoto( p );
							if ( hasItems )
							{
								// When the list box had items, the photo is added to the family's
								// photo collection and becomes the event's NewValue.
								Data.Instance.Family.PhotoCollection.Add( photo );
								args = new RoutedPropertyChangedEventArgs<object>(null, photo);
							}
						}
						else if ( Value is Attachment )
						{
							Attachment attachment = Value as Attachment;
							attachment.UnLinkAttachment( p );
							if ( hasItems )
							{
								Data.Instance.Family.AttachmentCollection.Add( attachment );
								args = new RoutedPropertyChangedEventArgs<object>(null, attachment);
							}
						}
						else if ( Value is AudioVideo )
						{
							AudioVideo audioVideo = Value as AudioVideo;
							audioVideo.UnLinkAudioVideo( p );
							if ( hasItems )
							{
								Data.Instance.Family.AudioVideoCollection.Add( audioVideo );
								args = new RoutedPropertyChangedEventArgs<object>(null, audioVideo);
							}
                        }

                        break;
					}
				}

                // The event is raised once per removal attempt, whether or not a person matched.
                args.RoutedEvent = OnTagsUpdatedEvent;
                RaiseEvent(args);
			}
		}
    }
}
