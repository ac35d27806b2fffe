using System;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The line between two spouses on the family chart; a former marriage is drawn dashed.
    /// </summary>
    public class MarriedFamilyConnector : Connector
    {
        private readonly bool _married;

        public MarriedFamilyConnector(bool married, NodeContainer startNodeContainer, NodeContainer endNodeContainer)
            : base(startNodeContainer, endNodeContainer)
        {
            _married = married;
        }

        /// <summary>
        /// The date of a current marriage; null for a former one.
        /// </summary>
        public CustomDate MarriedDate
        {
            get { return _married ? MarriageDate : null; }
        }

        /// <summary>
        /// The date of a former marriage; null for a current one.
        /// </summary>
        public CustomDate PreviousMarriedDate
        {
            get { return _married ? null : MarriageDate; }
        }

        private CustomDate MarriageDate
        {
            get
            {
                SpouseRelationship spouseRelationship = StartNode.Person.GetSpouseRelationship(EndNode.Person);
                return spouseRelationship == null ? null : spouseRelationship.Marriage.FactDate;
            }
        }

        /// <summary>
        /// The line is also hidden for years before the marriage.
        /// </summary>
        protected override bool NewFilteredState
        {
            get
            {
                if (base.NewFilteredState)
                {
                    return true;
                }

                CustomDate date = MarriageDate;
                if (date != null && date.StartDate.HasValue)
                {
                    return date.StartDate.Value.Year * (date.IsStartBC ? -1 : 1) > StartNode.DisplayYear;
                }

                return false;
            }
        }

        public override bool Draw(DrawingContext drawingContext)
        {
            if (!base.Draw(drawingContext))
            {
                return false;
            }

            if (!_married)
            {
                Pen.DashStyle = DashStyles.Dash;
            }

            // The line runs between the facing sides of the two nodes.
            Point start, end;
            if (StartNodeContainer.Center.X <= EndNodeContainer.Center.X)
            {
                start = StartNodeContainer.RightCenter;
                end = EndNodeContainer.LeftCenter;
            }
            else
            {
                start = StartNodeContainer.LeftCenter;
                end = EndNodeContainer.RightCenter;
            }

            drawingContext.DrawLine(Pen, start, end);
            return true;
        }
    }
}
