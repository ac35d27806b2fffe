#region File Header
//////////////////////////////////////////////////////////////////////////////////////////////////
//
// File:    ApplicationViewManager.cs
// Date:    28-Sep-2010
// Purpose: Control name spaces that can be viewed/activated in My Family Tree
//
// Remarks:
//
// Follows singleton pattern
//
//////////////////////////////////////////////////////////////////////////////////////////////////
#endregion File Header

using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telvozo.MyFamilyTree
{  
    /// <summary>
    /// Singleton holding the current screen as a stack of views and the one long task that is
    /// running, raising change notifications for both.
    /// </summary>
    class ApplicationViewManager : NotifyPropertyChangedBase
    {
        /// <summary>
        /// At most one action is tracked at a time; None means the user is free to work.
        /// </summary>
        public enum ApplicationAction
        {
            None,
            Merging,
            Loading,
            Importing,
            Saving,
            Exporting,
            Printing,
            Password
        };

        public enum ApplicationView
        {
            None,
            Chart,

            // People
            PersonPhotosAndStoryView,
            FamilyData,
            Welcome,
            NewFamily,
            Merge,
            SaveAs,

            // Reports
            Reports,
            PlacesReport,            
            ExtractMultimedia,
            DateCalculator,            
            Sources,
            FamilyPhotosView,
            FamilyAttachmentView,
            FamilyStoryView,
            FamilyStatistics,
            About,
            Tasks,
            Options,

            // Pages
            FindReplace,
            FileProperties,
            SoundexCalculator,

            // Timelines
            FamilyTimeline,

            // Events
            PersonEvent,
            PersonLDSEvent,
            PersonAudioAndVideoView,
            PersonAttachmentsView,
            FamilyAudioVideoView,
            HoldingScreen,
            Password,
            RelationshipCalculator,
            PhotoCapture,
            Places,
            Backup,
            SourceReport,
            TimelineReport,
            OnThisDay,
            ImportGedcom,
            ExportGedcom,
            Protection
        };

        /// <summary>
        /// Created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static ApplicationViewManager _instance;
        /// <summary>
        /// The top of this stack is the current view; earlier views stay beneath it.
        /// </summary>
        private readonly Stack<ApplicationView> _currentView = new Stack<ApplicationView>(new[] { ApplicationView.None });
        private ApplicationAction _currentAction;

        /// <summary>
        /// Whether or not command lines may be processed during the current view/action
        /// </summary>
        public bool CanProcessCommandline
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Any running action blocks command-line requests, whatever view is shown.
                ApplicationAction currentAction = CurrentAction;
                if (currentAction != ApplicationAction.None)
                {
                    return false;
                }

                // Only the views listed below accept command-line requests; any other view, such
                // as HoldingScreen, Merge, SaveAs, NewFamily or Password, falls through to false.
                ApplicationView currentView = CurrentView;
                switch (currentView)
                {
                    case ApplicationView.None:
                    case ApplicationView.Chart:
                    case ApplicationView.PersonPhotosAndStoryView:
                    case ApplicationView.Welcome:
                    case ApplicationView.FamilyData:
                    case ApplicationView.FindReplace:
                    case ApplicationView.Places:
                    case ApplicationView.Sources:
                    case ApplicationView.FamilyPhotosView:
                    case ApplicationView.FamilyStoryView:
                    case ApplicationView.FileProperties:
                    case ApplicationView.FamilyStatistics:
                    case ApplicationView.SoundexCalculator:
                    case ApplicationView.Options:
                    case ApplicationView.PhotoCapture:
                    case ApplicationView.FamilyTimeline:
                    case ApplicationView.FamilyAudioVideoView:
                    case ApplicationView.PersonEvent: //This can be on many tabs
                    case ApplicationView.PersonLDSEvent:
                    case ApplicationView.PersonAudioAndVideoView:
                    case ApplicationView.PersonAttachmentsView:
                    case ApplicationView.RelationshipCalculator:
                    case ApplicationView.About:
                    case ApplicationView.OnThisDay:
                    case ApplicationView.DateCalculator:
                    case ApplicationView.Tasks:
                    case ApplicationView.FamilyAttachmentView:
                        return true;
                }

                return false;
            }
        } //CanProcessCommandline

        #region Singleton
        /// <summary>
        /// Singleton instance of ApplicationViewManager object
        /// </summary>
        public static ApplicationViewManager Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new instance starts with view and action None, so CanProcessCommandline is
                // true until a task or another view is set.
                if (_instance == null)
                {
                    _instance = new ApplicationViewManager();
                    _instance.CurrentView = ApplicationView.None;
                    _instance.CurrentAction = ApplicationAction.None;
                }
                
                return _instance;
            }
        } //Instance
        #endregion //Singleton

        /// <summary>
        /// Currently displayed application view
        /// </summary>
        public ApplicationView CurrentView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads the top of the stack without removing it.
                return _currentView.Peek();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A view equal to the current top is neither pushed again nor notified, so
                // repeated requests for the same screen don't grow the stack.
                if (value != _currentView.Peek())
                {
                    _currentView.Push(value);
                    OnPropertyChanged("CurrentView");
                }
            }
        }

        /// <summary>
        /// Currently acting application view action
        /// </summary>
        public ApplicationAction CurrentAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _currentAction;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Listeners hear about an action only when it actually changes.
                if (value != _currentAction)
                {
                    _currentAction = value;
                    OnPropertyChanged("CurrentAction");
                }
            }
        }

        /// <summary>
        /// Displays specified view in default action (normal use)
        /// Re-Enables the window and sets the specified view
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DefaultView(ApplicationView view)
        {            
            // The details view is reset only when leaving a running action, not on ordinary view
            // switches.
            if (Instance.CurrentAction != ApplicationAction.None)
            {
                Debug.WriteLine("Application window resumed");

                // Display default details view
                DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
            }

            ((Window)Application.Current.MainWindow).IsEnabled = true;
            // The window is re-enabled and the view set before the action is cleared, so handlers
            // of the CurrentAction change already see the new view.
            Instance.CurrentView = view;
            Instance.CurrentAction = ApplicationAction.None;
            TaskBarManager.Restore();
        } //DefaultView

        /// <summary>
        /// Sets this view as holding screen. 
        /// Disables the whole window, allowing nothing to continue the current action
        /// View changes are not possible in next view until previous action is done
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HoldingView(ApplicationAction action)
        {
            // The window is disabled before the view and action change, so no input reaches it
            // while the task starts.
            Debug.WriteLine("Application window suspended");
            ((Window)Application.Current.MainWindow).IsEnabled = false;

            // HoldingScreen isn't in the CanProcessCommandline list, so command lines stay blocked
            // even if the action passed is None.
            Instance.CurrentView = ApplicationView.HoldingScreen;
            Instance.CurrentAction = action;
        } //HoldingView

        /// <summary>
        /// Called to display diagram view so that reverse operations is possible later
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowDiagramView()
        {
            // This push happens even when Chart is already on top, unlike the CurrentView setter.
            // The views bind to CurrentView, so that is the change announced.
            _currentView.Push(ApplicationView.Chart);
            OnPropertyChanged("CurrentView");
        }
    } //ApplicationViewManager
}
