/*
 * A single control collects passwords for three tasks: opening an encrypted family file, giving a
 * password while saving, and changing the password of the open file. Each submit path first
 * collapses the warnings and checks the SecurePassword boxes, showing warnings and returning on
 * failure. On success it switches to a holding view, sets the taskbar to indeterminate, usually
 * attaches FileManager's completion handler to the family's FileSaved or FileLoaded event, and
 * starts the save or load on FileManager.FileName. Becoming visible in the Password view resets
 * every box and defers focusing the box for the current password sub-view.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.IO;
    using System.Security;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public sealed partial class PasswordDialog : UserControl
    {
        #region Fields (1) 

        /// <summary>
        /// Created on the first visibility change in the Password view and reused on later ones, so
        /// only one deferred focus action exists per control.
        /// </summary>
        private DeferredAction _deferredAction;

        #endregion Fields 

        #region Constructors (1) 

        public PasswordDialog()
        {
            InitializeComponent();
            // Bindings inside PasswordControl resolve against this control instance.
            PasswordControl.DataContext = this;
        }

        #endregion Constructors 

        #region Methods (6) 

        // Private Methods (4) 

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            this.OpenFile();
        }

        /// <summary>
        /// Return submits the same way as the Open button; other keys are left alone and e.Handled
        /// is never set.
        /// </summary>
        private void Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OpenFile();
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears warnings from an earlier attempt so only this attempt's outcome is shown.
            HideWarnings();

            /// If the confirmation is incorrectly entered give a warning.
            if (!FileEncryption.ArePasswordsEqual(NewPassword.SecurePassword, Confirmation.SecurePassword))
            {
                // The shared warning set (key1 and key3 to key6) is shown and no save starts.
                ShowWarnings();
                return;
            }

            /// If the password or the confirmation is empty give a warning.
            if (NewPassword.SecurePassword.Length == 0 || Confirmation.SecurePassword.Length == 0)
            {
                // Two empty boxes count as equal and pass the check above, so this test is what
                // rejects them.
                ShowWarnings();
                return;
            }

            /// Display the saving graphic.
            ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Saving);
            TaskBarManager.ShowIndeterminateState();

            /// Save the file in the selected format.
            SaveAsDialog.SaveAsOptions info = FileManager.Options;
            // For AllPeople the Privacy option is not read; false is passed instead.
            if (info.SaveOption == SaveAsDialog.SaveAsType.AllPeople)
            {
                // In the Closing or Merging status no FileSaved handler is attached here, so
                // FileManager.FileSaved is not hooked by this path.
                if (FileManager.Status == FileManager.FileManagerStatus.Closing || FileManager.Status == FileManager.FileManagerStatus.Merging)
                {
                    Data.Instance.Family.Save(FileManager.FileName, false, NewPassword.SecurePassword);
                }
                else
                {
                    // Subscribed before Save so the handler is already attached when the family
                    // raises FileSaved.
                    Data.Instance.Family.FileSaved += FileManager.FileSaved;
                    Data.Instance.Family.Save(FileManager.FileName, false, NewPassword.SecurePassword);
                }
            }
            else
            {
                ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Saving);
                TaskBarManager.ShowIndeterminateState();
                Data.Instance.Family.FileSaved += FileManager.FileSaved;

                // Each save type maps to one Family save method, all taking the Privacy option and
                // the new password; CurrentPersonWith also passes the Ancestors and Descendants
                // counts.
                switch (FileManager.Options.SaveOption)
                {
                    case SaveAsDialog.SaveAsType.AllPeople:
                        Data.Instance.Family.Save(FileManager.FileName, FileManager.Options.Privacy, NewPassword.SecurePassword);
                        break;
                    case SaveAsDialog.SaveAsType.CurrentPerson:
                        Data.Instance.Family.SaveCurrent(FileManager.FileName, FileManager.Options.Privacy, NewPassword.SecurePassword);
                        break;
                    case SaveAsDialog.SaveAsType.CurrentPersonAndImmediateRelatives:
                        Data.Instance.Family.SaveDirect(FileManager.FileName, FileManager.Options.Privacy, NewPassword.SecurePassword);
                        break;
                    case SaveAsDialog.SaveAsType.CurrentPersonWith:
                        Data.Instance.Family.SaveGenerations(FileManager.FileName, FileManager.Options.Ancestors, FileManager.Options.Descendants, FileManager.Options.Privacy, NewPassword.SecurePassword);
                        break;
                }
            }
        }

        private void ChangedButton_Click(object sender, RoutedEventArgs e)
        {
            // Both warning groups are cleared because either may be shown by this handler.
            HideOldWarning();
            HideWarnings();

            // If the old password is incorrect give a warning.
            if (!Data.Instance.Family.ComparePasswords(OldPassword.SecurePassword))
            {
                // Only key2 is shown for a wrong old password; the change stops before the new
                // password is checked.
                ShowOldWarning();
                return;
            }

            // If the new password is incorrectly entered or confirmed give a warning.
            if (!FileEncryption.ArePasswordsEqual(ChangedPassword.SecurePassword, ChangedConfirmation.SecurePassword) || ChangedPassword.SecurePassword.Length == 0)
            {
                // Equality means an empty ChangedPassword implies an empty confirmation, so
                // testing only ChangedPassword's length rejects both.
                ShowWarnings();
                return;
            }

            // Save the file.
            ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Saving);
            TaskBarManager.ShowIndeterminateState();
            // As in SaveButton_Click, Closing and Merging skip the FileSaved subscription, and the
            // new password is saved with privacy false.
            if (FileManager.Status == FileManager.FileManagerStatus.Closing || FileManager.Status == FileManager.FileManagerStatus.Merging)
            {
                Data.Instance.Family.Save(FileManager.FileName, false, ChangedPassword.SecurePassword);
            }
            else
            {
                Data.Instance.Family.FileSaved += FileManager.FileSaved;
                Data.Instance.Family.Save(FileManager.FileName, false, ChangedPassword.SecurePassword);
            }
        }

        // Event Handlers (2) 

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears every box and warning before leaving the view.
            Reset();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            // A prompt's save that was to finish here is answered as Cancel.
            FileManager.CancelSave();

            // With people loaded the user returns to the diagram; with none there is nothing to
            // show, so the welcome view is used.
            if (Data.Instance.People.Count > 0)
            {
                ApplicationViewManager.Instance.ShowDiagramView();
            }
            else
            {
                ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Welcome);
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event fires on both showing and hiding; anything but the Password view being
            // current ends here, so hiding does nothing.
            if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Password)
            {
                return;
            }

            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Password;
            this.Reset();

            // Focus is requested 300 ms later through the deferred action instead of immediately.
            if (_deferredAction == null){ _deferredAction = DeferredAction.Create(() => this.SetFocus()); }
            _deferredAction.Defer(TimeSpan.FromMilliseconds(300));
        }

        #endregion Methods 

        private void SetFocus()
        {
            // Chooses the first box of the visible sub-view; a view value matching no case focuses
            // nothing.
            switch (PasswordViewManager.Instance.CurrentView)
            {
                case PasswordViewManager.PasswordView.InputPassword:
                    Password.Focus();
                    break;
                case PasswordViewManager.PasswordView.CreatePassword:
                    NewPassword.Focus();
                    break;
                case PasswordViewManager.PasswordView.ChangePassword:
                    OldPassword.Focus();
                    break;
            }
        }

        /// <summary>
        /// Loads the file with the entered password.
        /// </summary>
        private void OpenFile()
        {
            // Both warning groups are cleared through Reset after a load starts, but only the
            // shared group here.
            HideWarnings();

            /// If the password is empty give a warning.
            if (Password.SecurePassword.Length == 0)
            {
                ShowWarnings();
                return;
            }

            ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Loading);
            TaskBarManager.ShowIndeterminateState();
            // Attached before LoadFamily so FileManager sees the FileLoaded event.
            Data.Instance.Family.FileLoaded += FileManager.FileLoaded;
            Data.Instance.Family.LoadFamily(FileManager.FileName, Password.SecurePassword);
            // Runs as soon as LoadFamily returns, clearing the password box after its
            // SecurePassword has been passed on.
            Reset();
        }

        /// <summary>
        /// Clears all the text boxes.
        /// </summary>
        private void Reset()
        {
            /// Update the visibilities and texts of the text boxes.
            HideWarnings();
            // The IsNullOrEmpty test covers a missing file name or a path ending in a separator.
            string s = Path.GetFileName(FileManager.FileName);
            // Example: a 40-character name stem with ".ext" becomes its first 35 characters, then
            // "...", then ".ext"; stems of 35 characters or fewer are shown unchanged.
            if (!string.IsNullOrEmpty(s) && Path.GetFileNameWithoutExtension(s).Length > 35)
            {
                s = (s.Substring(0, 35) + "...") +
                    Path.GetExtension(s);
            }
            // The same shortened name is shown in both the change and open panels.
            ChangeFileName.Text = s;
            OpenFileName.Text = s;

            /// Clear the file name and passwords.
            Password.Password = string.Empty;
            Confirmation.Password = string.Empty;
            NewPassword.Password = string.Empty;
            ChangedPassword.Password = string.Empty;
            HideOldWarning();
            OldPassword.Password = string.Empty;
            ChangedConfirmation.Password = string.Empty;
        }

        /// <summary>
        /// Hides the warnings.
        /// </summary>
        private void HideWarnings()
        {
            // key2 is left out so the wrong-old-password warning is controlled separately by
            // HideOldWarning.
            key1.Visibility = System.Windows.Visibility.Collapsed;
            key3.Visibility = System.Windows.Visibility.Collapsed;
            key4.Visibility = System.Windows.Visibility.Collapsed;
            key5.Visibility = System.Windows.Visibility.Collapsed;
            key6.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the warnings.
        /// </summary>
        private void ShowWarnings()
        {
            // Every shared warning is made visible whichever panel raised the problem; the hidden
            // panels keep theirs out of sight.
            key5.Visibility = System.Windows.Visibility.Visible;
            key1.Visibility = System.Windows.Visibility.Visible;
            key3.Visibility = System.Windows.Visibility.Visible;
            key4.Visibility = System.Windows.Visibility.Visible;
            key6.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Hides the Incorrect Password Warning.
        /// </summary>
        private void HideOldWarning()
        {
            // Cleared on each change attempt and by Reset, so a stale incorrect-password warning
            // is not carried over.
            key2.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the Incorrect Password Warning.
        /// </summary>
        private void ShowOldWarning()
        {
            key2.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
