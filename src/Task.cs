using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class Task : NotifyPropertyChangedBase, IEquatable<Task>
    {
        private string _id;

        public Task()
        {
            _id = NewGuid();
        }
        [XmlAttribute]
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }


        private string _taskSummary;
        public string TaskSummary
        {
            get { return _taskSummary; }
            set
            {
                if (_taskSummary != value)
                {
                    _taskSummary = value;
                    OnPropertyChanged("TaskSummary");
                }
            }
        }


        private string _taskDesciption;
        public string TaskDescription
        {
            get { return _taskDesciption; }
            set
            {
                if (_taskDesciption != value)
                {
                    _taskDesciption = value;
                    OnPropertyChanged("TaskDescription");
                }
            }
        }


        private TaskStatus _taskStatus;
        public TaskStatus TaskStatus
        {
            get { return _taskStatus; }
            set
            {
                if (_taskStatus != value)
                {
                    _taskStatus = value;
                    switch (_taskStatus)
                    {
                        case TaskStatus.Completed:
                            if (!CompletedDate.HasValue)
                                CompletedDate = DateTime.Now;
                            break;
                        case TaskStatus.InProgress:
                            if (!StartDate.HasValue && !CompletedDate.HasValue)
                                StartDate = DateTime.Now;
                            break;
                    }
                    OnPropertyChanged("TaskStatus");
                }
            }
        }


        private TaskPriority _taskPriority;
        public TaskPriority TaskPriority
        {
            get { return _taskPriority; }
            set
            {
                if (_taskPriority != value)
                {
                    _taskPriority = value;
                    OnPropertyChanged("TaskPriority");
                }
            }
        }


        private DateTime? _completedDate;
        public DateTime? CompletedDate
        {
            get { return _completedDate; }
            set
            {
                if (_completedDate != value)
                {
                    _completedDate = value;
                    if (_completedDate.HasValue)
                        TaskStatus = TaskStatus.Completed;
                    OnPropertyChanged("CompletedDate");
                }
            }
        }


        private DateTime? _startDate;
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    if (CompletedDate <= DateTime.MinValue)
                        TaskStatus = TaskStatus.InProgress;
                    OnPropertyChanged("StartDate");
                }
            }
        }


        public bool Equals(Task other)
        {
            return this.Id == other.Id;
        }

        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }

    public enum TaskStatus
    {
        Waiting,
        InProgress,
        Completed
    }

    public enum TaskPriority
    {
        Lowest,
        Low,
        Normal,
        Hight,
        Highest
    }
}
