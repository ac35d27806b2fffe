/*
 * Code-behind for the merge screen, which takes a second family file, merges it into the open tree
 * and walks the user through people found in both files. Browse_Click stores the chosen path, and
 * Merge runs FileManager.Merge, shows the summaries and copies new media onto each duplicate. It
 * then steps through duplicates whose data differ, one pair per Save or Skip. _currentPersonIndex
 * is shared state: LoadNextDupilcatePersonPair advances it after showing a pair, and
 * SaveChangesToPerson reads the pair just before it. CompleteMergeButton_Click refreshes the data
 * collections and saves, and Reset clears everything whenever the view leaves Merge.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Interaction logic for MergeView.xaml
	/// </summary>
	public sealed partial class MergeFamilyTreesView
	{
		/// <summary>
		/// Duplicate pairs that need a user decision, taken from the merge collection by Merge;
		/// pairs are reached by their position in this set's enumeration.
		/// </summary>
		private HashSet<DuplicatePersonPair> _duplicatePeopleWithDataDifferences;
		/// <summary>
		/// Fill for changed rows, reloaded from the application resources on each theme change.
		/// </summary>
		private Brush _highlightBrush;
		/// <summary>
		/// Number of pairs already shown; 0 before the first pair, and reset to 0 only by Reset.
		/// </summary>
		private int _currentPersonIndex;
		/// <summary>
		/// Path used by Merge; it stays empty until a file has been picked.
		/// </summary>
		private string _filenameMerge;

		public MergeFamilyTreesView()
		{
			InitializeComponent();

			// TryFindResource yields null rather than throwing if the key is absent.
			_highlightBrush = (Brush)Application.Current.TryFindResource("ChartEventSelectionGlyphFillBrush");

			ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
		}

		private void ThemeManager_ThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			_highlightBrush = (Brush)Application.Current.TryFindResource("ChartEventSelectionGlyphFillBrush");

			// The rows only hold comparison text while a pair is on screen, so highlighting is
			// redone only then; HighlightRow also reapplies the default check states.
			if (MergeViewManager.Instance.CurrentView == MergeViewManager.MergeView.UpdateDuplicates)
			{
				HighlightNewOrExistingInformation();
			}
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Leaving the merge view clears the index, file name and merge collection, so each
			// return starts from the welcome step.
			if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Merge)
			{
				Reset();
			}
			else
			{
				MergeViewManager.Instance.CurrentView = MergeViewManager.MergeView.MergeWelcome;
			}
		}

		private void Browse_Click(object sender, RoutedEventArgs e)
		{
			// Cleared before the dialog so that a cancelled dialog leaves no path, and
			// MergeButton_Click then does nothing.
			_filenameMerge = string.Empty;

			string[] path = FileDialog.ShowDialog(FileDialog.FileDialogMode.Open, FileDialog.FileType.Merge, Res.Dialogs_Merge, string.Empty);

			// A null result means the dialog was cancelled; otherwise only the first selected path
			// is used.
			string selectedFile = path == null ? string.Empty : path[0];

			if (!String.IsNullOrEmpty(selectedFile))
			{
				FileName.Text = selectedFile;

				_filenameMerge = selectedFile;
			}
		}

		private void MergeButton_Click(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(_filenameMerge))
			{
				Merge();
			}
		}

		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			// Must run before LoadNextDupilcatePersonPair, since it reads the pair at
			// _currentPersonIndex - 1, which is the pair now on screen.
			SaveChangesToPerson();
			LoadNextDupilcatePersonPair();
		}

		private void SkipButton_Click(object sender, RoutedEventArgs e)
		{
			LoadNextDupilcatePersonPair();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
		}

		private void CompleteMergeButton_Click(object sender, RoutedEventArgs e)
		{
			if (Data.Instance.Family.MergeCollection.NewPeople != null)
			{
				// IsChecked is a nullable bool, so the indeterminate state counts as unchecked.
				bool? summaryStarred = SummaryStar.IsChecked;
				if (summaryStarred.HasValue && summaryStarred.Value)
				{
					foreach (Person person in Data.Instance.People)
					{
						// People whose ids match a newly added person get Res.Message_Duplicate
						// prefixed to their names so they can be found after the merge.
						if (Data.Instance.Family.MergeCollection.NewPeople.Any(newPerson => newPerson.Id == person.Id))
						{
							person.PrimaryName.Names = Res.Message_Duplicate + person.PrimaryName.Names;
						}
					}
				}
			}

			// Raises change notifications on all four collections so bound views pick up the
			// merged items before the trees are rebuilt.
			Data.Instance.People.OnContentChanged();
			Data.Instance.Sources.OnContentChanged();
			Data.Instance.Repositories.OnContentChanged();
			Data.Instance.Tasks.OnContentChanged();

			Data.Instance.People.RebuildTrees();
			ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Chart);
			// The file name is cleared before FileManager.Save is called with an empty path.
			Data.Instance.Family.FullyQualifiedFileName = string.Empty;

			FileManager.Save(string.Empty);
		}

		private void ErrorMergeButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Welcome;
		}

		private void ToggleAll_Checked(object sender, RoutedEventArgs e)
		{
			NamesCheck.IsChecked = true;
			BirthCheck.IsChecked = true;
			DeathCheck.IsChecked = true;
			BiologyCheck.IsChecked = true;
			FactsCheck.IsChecked = true;
			StoriesCheck.IsChecked = true;
		}

		private void ToggleAll_Unchecked(object sender, RoutedEventArgs e)
		{
			NamesCheck.IsChecked = false;
			BirthCheck.IsChecked = false;
			DeathCheck.IsChecked = false;
			BiologyCheck.IsChecked = false;
			FactsCheck.IsChecked = false;
			StoriesCheck.IsChecked = false;
		}

		private void Merge()
		{
			// Fills Data.Instance.Family.MergeCollection, whose Success flag and lists drive the
			// rest of this method.
			FileManager.Merge(_filenameMerge);

			ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Merge);
			FileManager.Status = FileManager.FileManagerStatus.None;

			if (!Data.Instance.Family.MergeCollection.Success)
			{
				// On failure the error page is shown, the partial merge collection is discarded
				// and nothing further runs.
				TaskBarManager.SetProgress(100);
				TaskBarManager.ShowErrorState();
				MergeViewManager.Instance.CurrentView = MergeViewManager.MergeView.MergeError;
				Data.Instance.Family.MergeCollection.ResetMergeCollection();
				return;
			}

			ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Merge);

			_duplicatePeopleWithDataDifferences = Data.Instance.Family.MergeCollection.DuplicatePeopleWithDataDifferences;

			SummaryText.Text = string.Concat
				(
					Data.Instance.Family.MergeCollection.MergePeopleSummary,
					"\n",
					Data.Instance.Family.MergeCollection.MergeSourcesSummary,
					"\n",
					Data.Instance.Family.MergeCollection.MergeRepositoriesSummary,
					"\n",
					Data.Instance.Family.MergeCollection.MergeTasksSummary
				);

			// Distinct keeps a repeated pair from being processed twice; each media kind is copied
			// only if its box is checked.
			foreach (var personPair in Data.Instance.Family.MergeCollection.DuplicatePeople.Distinct())
			{
				bool? updateAttachments = UpdateAttachments.IsChecked;
				if (updateAttachments.HasValue && updateAttachments.Value)
				{
					AddNewAttachments(personPair.OldPerson, personPair.NewPerson);
				}

				bool? updatePhotos = UpdatePhotos.IsChecked;
				if (updatePhotos.HasValue && updatePhotos.Value)
				{
					AddNewPhotos(personPair.OldPerson, personPair.NewPerson);
				}

				bool? updateAudioVideo = UpdateAudioVideo.IsChecked;
				if (updateAudioVideo.HasValue && updateAudioVideo.Value)
				{
					AddNewAudioVideo(personPair.OldPerson, personPair.NewPerson);
				}
			}

			// With no differing duplicates the user goes straight to the summary; otherwise the
			// first pair loads at once.
			if (_duplicatePeopleWithDataDifferences.Count > 0)
			{
				MergeViewManager.Instance.CurrentView = MergeViewManager.MergeView.UpdateDuplicates;
				LoadNextDupilcatePersonPair();
			}
			else
			{
				MergeViewManager.Instance.CurrentView = MergeViewManager.MergeView.MergeCompleteSummary;
			}
		}

		private void LoadNextDupilcatePersonPair()
		{
			// The index counts pairs already shown, so once it reaches the count every pair has
			// been handled. With 3 pairs, the calls show positions 0, 1 and 2, and the fourth call
			// finds 3 + 1 > 3 and switches to the summary.
			if (_currentPersonIndex + 1 > _duplicatePeopleWithDataDifferences.Count)
			{
				MergeViewManager.Instance.CurrentView = MergeViewManager.MergeView.MergeCompleteSummary;
				return;
			}

			LoadNextComparison();

			_currentPersonIndex++;

			if (_duplicatePeopleWithDataDifferences.Count == 0)
			{
				return;
			}

			// Percent of pairs shown so far: after the first of 3 pairs, 1 * 100 / 3.0 = 33.33.
			FileProgressBar.Value = ((_currentPersonIndex*100)/(double)_duplicatePeopleWithDataDifferences.Count);

			FileProgressText.Text = string.Format(CultureInfo.CurrentCulture, Res.MergePeopleProgress, _currentPersonIndex, Res.MergeDialog_Of, _duplicatePeopleWithDataDifferences.Count);

			// The cast applies to the bar value before the division, so 33.33 becomes 33 and then
			// 0.33.
			TaskBarManager.SetProgress((int)FileProgressBar.Value/100d);
		}

		private void SaveChangesToPerson()
		{
			Person person;
			Person oldPerson;
			Person newPerson;
			string note;
			DuplicatePersonPair workingPersonPair;

			bool? toggleNames = NamesCheck.IsChecked;
			bool? toggleFacts = FactsCheck.IsChecked;
			bool? toggleBirth = BirthCheck.IsChecked;
			bool? toggleDeath = DeathCheck.IsChecked;
			bool? toggleBiology = BiologyCheck.IsChecked;
			bool? toggleStories = StoriesCheck.IsChecked;

			// The index was already advanced after this pair was loaded, so the pair on screen
			// sits one position back.
			workingPersonPair = _duplicatePeopleWithDataDifferences.ToList()[_currentPersonIndex - 1];
			oldPerson = workingPersonPair.OldPerson;
			newPerson = workingPersonPair.NewPerson;
			// Changes go to the person in the live data found by the old person's id, not to the
			// pair's copy.
			person = Data.Instance.People.Find(oldPerson.Id);

			if (toggleNames.HasValue && toggleNames.Value)
			{
				person.Names = newPerson.Names;
			}

			// Birth and death are copied one by one only when facts are not copied in full; a
			// checked Facts box replaces the whole fact list instead.
			if (toggleFacts.HasValue && !toggleFacts.Value)
			{
				if (toggleBirth.HasValue && toggleBirth.Value)
				{
					person.Birth = newPerson.Birth;
				}

				if (toggleDeath.HasValue && toggleDeath.Value)
				{
					person.Death = newPerson.Death;
				}
			}

			if (toggleFacts.HasValue && toggleFacts.Value)
			{
				person.Facts.Clear();

				person.Facts.AddRange(newPerson.Facts);
			}

			if (toggleBiology.HasValue && toggleBiology.Value)
			{
				person.Biology = newPerson.Biology;
			}

			if (toggleStories.HasValue && toggleStories.Value)
			{
				// A fresh Story replaces the old one, and the new text is saved with a note that
				// starts with the person's full name and id.
				person.Story = new Story();

				note = new StringBuilder(String.Concat(person.PrimaryName.FullName, "\r\n* ", person.Id, "\r\n")).Append("=================\r\n").ToString();

				person.Story.Save(newPerson.Story.StoryText, note);
			}
		}

		private void LoadNextComparison()
		{
			// Shows the pair at the current index; the caller increments the index afterwards.
			DuplicatePersonPair workingPersonPair = _duplicatePeopleWithDataDifferences.ToList()[_currentPersonIndex];
			Person oldPerson = workingPersonPair.OldPerson;
			Person newPerson = workingPersonPair.NewPerson;

			//Name
			OldName.Text = oldPerson.PrimaryName.ExtendedFullName;
			NewName.Text = newPerson.PrimaryName.ExtendedFullName;

			// Birth
			OldBirth.Text = oldPerson.Birth.FactDateAndPlace;
			NewBirth.Text = newPerson.Birth.FactDateAndPlace;

			// Death
			OldDeath.Text = oldPerson.Death.FactDateAndPlace;
			NewDeath.Text = newPerson.Death.FactDateAndPlace;

			//Facts
			OldFacts.Text = string.Empty;
			NewFacts.Text = string.Empty;

			// Facts with blank text are left out, and each listed fact ends with a newline.
			foreach (Fact fact in oldPerson.Facts)
			{
				if (string.IsNullOrWhiteSpace(fact.FactTypeDateAndPlace))
				{
					continue;
				}

				OldFacts.Text = string.Concat(OldFacts.Text, fact.FactTypeDateAndPlace, "\n");
			}

			foreach (Fact fact in newPerson.Facts)
			{
				if (string.IsNullOrWhiteSpace(fact.FactTypeDateAndPlace))
				{
					continue;
				}

				NewFacts.Text = string.Concat(NewFacts.Text, fact.FactTypeDateAndPlace, "\n");
			}

			//Biology
			OldBiology.Text = oldPerson.Biology.TextSummary;
			NewBiology.Text = newPerson.Biology.TextSummary;

			LoadStoryComparison(oldPerson, newPerson);

			// Runs last so each row is compared with the text just loaded.
			HighlightNewOrExistingInformation();
		}

		private static void AddNewAttachments(Person existingPerson, Person newPerson)
		{
			foreach (Attachment attachment in newPerson.Attachments)
			{
				bool addNewAttachment = true;

				foreach (Attachment existingAttachment in existingPerson.Attachments)
				{
					// Attachments match on RelativePath; only those the existing person lacks are
					// linked to them.
					if (attachment.RelativePath != existingAttachment.RelativePath)
					{
						continue;
					}

					addNewAttachment = false;
					break;
				}

				if (addNewAttachment)
				{
					attachment.Link(existingPerson);
				}

				// Raised once per incoming attachment, whether or not it was linked.
				existingPerson.OnPropertyChanged("Attachment");
			}
		}

		private static void AddNewPhotos(Person existingPerson, Person newPerson)
		{
			// If the existing person already has a primary image, every incoming photo loses its
			// avatar flag so the current avatar is kept.
			bool isNewAvatarPhoto = existingPerson.HasPrimaryImage;

			foreach (Photo photo in newPerson.Photos)
			{
				bool addNewPhoto = true;

				foreach (Photo existingPhoto in existingPerson.Photos)
				{
					if (photo.RelativePath != existingPhoto.RelativePath)
					{
						continue;
					}

					addNewPhoto = false;
					break;
				}

				if (isNewAvatarPhoto)
				{
					photo.IsAvatar = false;
				}

				if (addNewPhoto)
				{
					photo.Link(existingPerson);

					if (photo.IsAvatar)
					{
						// After linking, the copy now in the existing person's list is found by
						// full path and marked as the avatar.
						foreach (Photo existingPhoto in existingPerson.Photos)
						{
							if (existingPhoto.FullyQualifiedPath != photo.FullyQualifiedPath)
							{
								continue;
							}

							existingPhoto.IsAvatar = true;
							break;
						}
					}
				}

				existingPerson.OnPropertyChanged("Photo");
			}
		}

		private static void AddNewAudioVideo(Person existingPerson, Person newPerson)
		{
			foreach (AudioVideo audioVideo in newPerson.AudioVideo)
			{
				bool addNewAudioVideo = true;

				// Same RelativePath rule as attachments: only unmatched items are linked.
				foreach (AudioVideo existingAudioVideo in existingPerson.AudioVideo)
				{
					if (audioVideo.RelativePath != existingAudioVideo.RelativePath)
					{
						continue;
					}

					addNewAudioVideo = false;
					break;
				}

				if (addNewAudioVideo)
				{
					audioVideo.Link(existingPerson);
				}

				existingPerson.OnPropertyChanged("AudioVideo");
			}
		}

		private void LoadStoryComparison(Person existingPerson, Person newPerson)
		{
			OldNote.Text = string.Empty;
			NewNote.Text = string.Empty;
			// Stories start unchecked and are checked only when the new person has a story and the
			// existing one has none.
			StoriesCheck.IsChecked = false;

			if (newPerson.HasStory && !existingPerson.HasStory)
			{
				StoriesCheck.IsChecked = true;
			}

			if (existingPerson.HasStory)
			{
				OldNote.Text = existingPerson.Story.StoryText;
			}

			if (newPerson.HasStory)
			{
				NewNote.Text = newPerson.Story.StoryText;
			}
		}

		private void HighlightNewOrExistingInformation()
		{
			HighlightRow(NamesCheck, OldName, NewName, NameHighlight);
			HighlightRow(BirthCheck, OldBirth, NewBirth, BirthHighlight);
			HighlightRow(DeathCheck, OldDeath, NewDeath, DeathHighlight);
			HighlightRow(FactsCheck, OldFacts, NewFacts, FactsHighlight);
			HighlightRow(BiologyCheck, OldBiology, NewBiology, BiologyHighlight);
			HighlightRow(StoriesCheck, OldNote, NewNote, StoryHighlight);
		}

		private void HighlightRow(CheckBox c, TextBlock existingInfo, TextBlock newInfo, Rectangle highlight)
		{
			string oldInfo;
			string newInfo2;

			if (string.IsNullOrEmpty(existingInfo.Text))
			{
				oldInfo = string.Empty;
			}
			else
			{
				oldInfo = existingInfo.Text;
			}

			if (string.IsNullOrEmpty(newInfo.Text))
			{
				newInfo2 = string.Empty;
			}
			else
			{
				newInfo2 = newInfo.Text;
			}

			// The box is checked only when the existing side is empty and the new side has text.
			// For example, "" against "1900" is checked and highlighted, "1899" against "1900" is
			// highlighted but left unchecked, and equal text is neither.
			c.IsChecked = ((string.IsNullOrEmpty(oldInfo) && string.IsNullOrEmpty(newInfo2) == false));

			// Any difference, including new text that is empty, fills the row with the theme
			// brush; otherwise the row is transparent.
			if (oldInfo != newInfo2)
			{
				highlight.Fill = _highlightBrush;
			}
			else
			{
				highlight.Fill = Brushes.Transparent;
			}
		}

		private void Reset()
		{
			// Back to 0 so the next merge starts at the first pair.
			_currentPersonIndex = 0;
			_filenameMerge = string.Empty;

			FileName.Text = string.Empty;

			// The media and summary options default to checked for the next merge.
			UpdateAttachments.IsChecked = true;
			UpdatePhotos.IsChecked = true;
			UpdateAudioVideo.IsChecked = true;
			SummaryStar.IsChecked = true;

			// Drops any merge results so a later merge starts from an empty collection.
			Data.Instance.Family.MergeCollection.ResetMergeCollection();

			TaskBarManager.Restore();

			ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
		}
	}
}
