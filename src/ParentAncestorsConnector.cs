/*
 * Filters and draws a connector between two people's nodes, based on their spouse relationship.
 * Filtering extends the base connector's rule by comparing the start node's display year with the
 * marriage year and, for connectors built with previous false, with the divorce year. Drawing
 * defers to the base connector first. Only when that succeeds does it add a line between the two
 * nodes and a horizontal stub to the left at their vertical midpoint.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    public class ParentAncestorsConnector : Connector
    {
        /// <summary>
        /// Selects the spouse fact: false adds the divorce-year check to filtering and exposes the
        /// divorce date, while true exposes only the marriage date.
        /// </summary>
        readonly bool _previous;

        public ParentAncestorsConnector(bool previous, NodeContainer startNodeContainer, NodeContainer endNodeContainer)
            : base(startNodeContainer, endNodeContainer)
        {
            _previous = previous;
        }

        protected override bool NewFilteredState
        {
            get
            {
                if (base.NewFilteredState)
                {
                    return true;
                }
                SpouseRelationship spouseRelationship = StartNode.Person.GetSpouseRelationship(EndNode.Person);
                if (spouseRelationship != null)
                {
                    DateTime? startDate = spouseRelationship.Marriage.FactDate.StartDate;
                    // The connector is filtered while the displayed year precedes the marriage
                    // year, e.g. display year 1950 with a 1960 marriage; a marriage with no start
                    // date never filters here.
                    if (startDate.HasValue && StartNode.DisplayYear < (double)startDate.Value.Year)
                    {
                        return true;
                    }
                }
                // Connectors built with previous true, or without a relationship, stop here, so
                // only the other connectors consult divorce dates.
                if (_previous || spouseRelationship == null)
                {
                    return false;
                }
                DateTime? startDate2 = spouseRelationship.Divorce.FactDate.StartDate;
                if (startDate2.HasValue && StartNode.DisplayYear < (double)startDate2.Value.Year)
                {
                    return true;
                }
                return false;
            }
        }

        public CustomDate MarriedDate
        {
            get
            {
                // Gives the marriage date only for connectors built with previous true, and null
                // when the two people have no spouse relationship.
                if (!_previous)
                {
                    return null;
                }
                SpouseRelationship spouseRelationship = StartNode.Person.GetSpouseRelationship(EndNode.Person);
                if (spouseRelationship == null)
                {
                    return null;
                }
                return spouseRelationship.Marriage.FactDate;
            }
        }

        public CustomDate PreviousMarriedDate
        {
            get
            {
                // Mirrors MarriedDate: the divorce date is given only when previous is false, and
                // the null-conditional yields null when no relationship exists.
                if (_previous)
                {
                    return null;
                }
                return StartNode.Person.GetSpouseRelationship(EndNode.Person)?.Divorce.FactDate;
            }
        }

        public override bool Draw(DrawingContext drawingContext)
        {
            // The marriage lines are skipped whenever base drawing reports false, and that result
            // is passed on.
            if (!base.Draw(drawingContext))
            {
                return false;
            }
            DrawMarried(drawingContext);
            return true;
        }

        void DrawMarried(DrawingContext drawingContext)
        {
            double halfHeight;
            double smallestWidth;
            double left;
            double top;
            Point point;
            Point point1;
            // Empty and SmallEmpty nodes are treated alike, as having no box to attach a line to.
            bool startEmpty = StartNode.NodeType == NodeType.Empty || StartNode.NodeType == NodeType.SmallEmpty;
            bool endEmpty = EndNode.NodeType == NodeType.Empty || EndNode.NodeType == NodeType.SmallEmpty;
            // Both ends are offset by the start node's height.
            halfHeight = StartNodeContainer.Node.ActualHeight * 0.5;
            // The stub length is half the start node's width plus 40, e.g. a 100-wide node gives
            // 90.
            smallestWidth = StartNodeContainer.Node.ActualWidth * 0.5 + 40d;
            // Lines attach at the start node's bottom edge and the end node's top edge. An empty
            // end is replaced by the vertical midpoint of the two centers, and when both ends are
            // empty nothing is drawn.
            if (!startEmpty && !endEmpty)
            {
                drawingContext.DrawLine(Pen, new Point(StartNodeContainer.Center.X, StartNodeContainer.Center.Y + halfHeight), new Point(EndNodeContainer.Center.X, EndNodeContainer.Center.Y - halfHeight));
            }
            else if (!startEmpty)
            {
                drawingContext.DrawLine(Pen, new Point(StartNodeContainer.Center.X, StartNodeContainer.Center.Y + halfHeight), new Point(EndNodeContainer.Center.X, StartNodeContainer.Center.Y + (EndNodeContainer.Center.Y - StartNodeContainer.Center.Y) / 2));
            }
            else if (!endEmpty)
            {
                drawingContext.DrawLine(Pen, new Point(StartNodeContainer.Center.X, StartNodeContainer.Center.Y + (EndNodeContainer.Center.Y - StartNodeContainer.Center.Y) / 2), new Point(EndNodeContainer.Center.X, EndNodeContainer.Center.Y - halfHeight));
            }
            else
            {
                return;
            }
            left = StartNodeContainer.Center.X;
            // For example, centers at Y 100 and 300 give 200, and the stub runs leftward from the
            // start center's X at that height.
            top = StartNodeContainer.Center.Y + (EndNodeContainer.Center.Y - StartNodeContainer.Center.Y) / 2;
            point = new Point(left - smallestWidth, top);
            point1 = new Point(left, top);
            drawingContext.DrawLine(Pen, point, point1);
        }
    }
}
