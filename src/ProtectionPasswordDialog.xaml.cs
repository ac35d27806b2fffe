/*
 * Code-behind for the password screen that adds or removes protection on the open family file. The
 * buttons and the Return key call the family's AddProtection or RemoveProtection, then clear the
 * current action and return to the diagram view. Each visibility change clears the three password
 * boxes; on entering the Protection view it also schedules focus on the box that
 * ProtectionPasswordViewManager's mode calls for.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class ProtectionPasswordDialog : UserControl
    {
        /// <summary>
        /// Created once, on the first entry to the Protection view, and reused afterwards, so later
        /// entries only call Defer on it again.
        /// </summary>
        private DeferredAction _deferredAction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProtectionPasswordDialog()
        {
            // Set before InitializeComponent so that bindings in the markup resolve against this
            // control.
            DataContext = this;
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnprotectFileButton_Click(object sender, RoutedEventArgs e)
        {
            UnprotectFile();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Password_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return in any box wired to this handler does the same as the unprotect
            // button.
            if (e.Key == Key.Return)
            {
                UnprotectFile();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProtectFileButton_Click(object sender, RoutedEventArgs e)
        {
            HideWarnings();

            // Mismatched entries and empty entries both show the same three warning elements and
            // leave the screen open without saving.
            if (!FileEncryption.ArePasswordsEqual(NewPassword.SecurePassword, Confirmation.SecurePassword))
            {
                ShowWarnings();
                return;
            }

            if (NewPassword.SecurePassword.Length == 0 || Confirmation.SecurePassword.Length == 0)
            {
                ShowWarnings();
                return;
            }

            Data.Instance.Family.AddProtection(NewPassword.Password);

            FileManager.Save();

            // If the family still has no file name after saving, the protection just added is
            // removed again using the same password.
            if (string.IsNullOrEmpty(Data.Instance.Family.FullyQualifiedFileName))
            {
                Data.Instance.Family.RemoveProtection(NewPassword.Password);
            }

            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This handler runs on both showing and hiding. Only while the application view is
            // Protection does it set the action to Password and schedule focus; otherwise it just
            // clears the fields so that typed passwords do not stay in them.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Protection)
            {
                ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Password;

                Reset();

                if (_deferredAction == null)
                {
                    _deferredAction = DeferredAction.Create(() =>
                    {
                        SetFocus();
                    });
                }

                // Focus is requested 300 ms later rather than at once.
                _deferredAction.Defer(TimeSpan.FromMilliseconds(300));
            }
            else
            {
                Reset();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnprotectFile()
        {
            // Passes whatever the Password box holds, including an empty string, and returns to
            // the diagram view without checking RemoveProtection's outcome.
            Data.Instance.Family.RemoveProtection(Password.Password);
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            NewPassword.Password = string.Empty;
            Confirmation.Password = string.Empty;
            Password.Password = string.Empty;

            HideWarnings();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideWarnings()
        {
            key1.Visibility = Visibility.Collapsed;
            key5.Visibility = Visibility.Collapsed;
            key6.Visibility = Visibility.Collapsed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWarnings()
        {
            key1.Visibility = Visibility.Visible;
            key5.Visibility = Visibility.Visible;
            key6.Visibility = Visibility.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFocus()
        {
            // AddProtection focuses the new-password box and RemoveProtection focuses the single
            // password box; the enum has no other members.
            switch (ProtectionPasswordViewManager.Instance.CurrentView)
            {
                case ProtectionPasswordViewManager.ProtectionPasswordView.AddProtection:
                    NewPassword.Focus();
                    break;

                case ProtectionPasswordViewManager.ProtectionPasswordView.RemoveProtection:
                    Password.Focus();
                    break;
            }
        }
    }
}
