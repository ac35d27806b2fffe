/*
 * Event data for ContentChanged, holding a task that is set once through the constructor.
 */
using System;

namespace Telvozo.MyFamilyTree {
    public sealed class TaskContentChangedEventArgs : EventArgs{

        #region Properties
        public Task NewTask
        {
            get
            {
                return newTask;
            }
            private set
            {
                newTask = value;
            }
        }
        private Task newTask;
        #endregion Properties
        /// <summary>
        /// The collection passes null here, so handlers must allow NewTask to be missing.
        /// </summary>
        public TaskContentChangedEventArgs(Task newTask) : base() { this.NewTask = newTask; }
    }
}
