using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A row or column of groups on a chart. Subclasses place the groups in ArrangeGroups.
    /// </summary>
    public abstract class GroupCollection : LocationElement
    {
        private readonly List<Group> _groups;

        public GroupCollection()
        {
            _groups = new List<Group>();
            GroupSpace = 30;
        }

        /// <summary>
        /// The groups, in layout order.
        /// </summary>
        public List<Group> Groups
        {
            get { return _groups; }
        }

        /// <summary>
        /// The space between neighbouring groups.
        /// </summary>
        public double GroupSpace { get; set; }

        /// <summary>
        /// The number of nodes in all groups.
        /// </summary>
        public int NodeCount
        {
            get { return _groups.Sum(group => group.Nodes.Count); }
        }

        /// <summary>
        /// Adds a group to the end of the collection.
        /// </summary>
        public void Add(Group group)
        {
            _groups.Add(group);
            AddVisualChild(group);
            InvalidateMeasure();
        }

        /// <summary>
        /// Removes every group.
        /// </summary>
        public void Clear()
        {
            foreach (Group group in _groups)
            {
                RemoveVisualChild(group);
            }

            _groups.Clear();
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount
        {
            get { return _groups.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _groups[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (Group group in _groups)
            {
                group.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return ArrangeGroups(false);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            ArrangeGroups(true);
            return arrangeSize;
        }

        /// <summary>
        /// Places the groups; with arrange false it only measures.
        /// </summary>
        /// <returns>The size the groups take.</returns>
        protected abstract Size ArrangeGroups(bool arrange);
    }
}
