using System;
using System.Windows;
using System.Windows.Media;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree {
    public class ChildFamilyConnector : Connector {
        #region Child/Family specific properties

        #region .Properties

        public bool IsTop { get; set; }

        public bool CanDraw { get; set; }

        /// <summary>
        /// A correction factor added to the absolute Y coordinate of the end point of the line. (Adjusts double line offset)
        /// </summary>
        public double Correction { get; set; }

        private bool IsDescendent { get; set; }

        private double StartPosition { get; set; }

        private ParentChildModifier Modifier { get; set; }

        public double PositionIndex
        { get { return ((FamilyNode) StartNode).RelativeRowPosition; } }

        #endregion //Properties
        #endregion //Child/Family specific properties

        #region Constructor
        /// <summary>
        /// Joins a parent's node (start) to a child's node (end).
        /// </summary>
        public ChildFamilyConnector(NodeContainer startNodeContainer, NodeContainer endNodeContainer, bool isDescendent, double startPosition)
            : base(startNodeContainer, endNodeContainer) {
            IsDescendent = isDescendent;
            StartPosition = startPosition;
            ChildRelationship relationship = StartNode.Person.GetParentChildRelationship(EndNode.Person);
            Modifier = relationship == null ? ParentChildModifier.Natural : relationship.ParentChildModifier;
            CanDraw = CheckCanDraw();
        }
        #endregion //Constructor

        #region Check Parent/child drawing criteria
        /// <summary>
        /// Checks to assure that the line for parent/child connection (and spouse/child connections) should be drawn.
        /// </summary>
        /// <returns>True if the connector should be drawn, false if it should not.</returns>
        private bool CheckCanDraw() {

            // Straight lines ignore every filter below, so the connector is always shown unless
            // simple tree lines are on.
            if (!Settings.Default.Chart_DisplaySimpleTreeLines)
                return true;

            //If the start node is a spouse, don't draw the line to the children.
            if (StartNode.NodeType == NodeType.Spouse )
                return false;

            if (Modifier != ParentChildModifier.Natural)
                return false;

            // A child with zero or one natural parent always gets its line.
            if (EndNode.Person.NaturalParents.Count <= 1)
                return true;

            //Draw the line when the start node is not a biological parent of the end node.
            if (!EndNode.Person.NaturalParents.Contains(StartNode.Person))
                return true;

            // When both natural parents appear, a female parent's line is shown only for
            // descendants or when genders are displayed. This avoids drawing two lines to the same
            // child.
            if (StartNode.Person.Biology.Gender == Gender.Female) {
                if (IsDescendent)
                    return true;

                //If the user is drawing the genders, we draw all of the connectors.
                return Settings.Default.Chart_DisplayGenders;
            }

            return true;
        }
        #endregion //Check Parent/child drawing criteria

        #region Draw Connector
        /// <summary>
        /// The draw function which draws the connector between the parent and child nodes.
        /// </summary>
        /// <param name="drawingContext">A context from which connector drawing begins.</param>
        /// <returns>True if the connector was drawn; otherwise false.</returns>
        public override bool Draw( DrawingContext drawingContext ) {
            if (!base.Draw(drawingContext))
                return false;

            #region Draw Line
            // CanDraw is checked only in stepped mode, so straight lines draw even when CanDraw is
            // false.
            if (!Settings.Default.Chart_DisplaySimpleTreeLines) {
                drawingContext.DrawLine(Pen, StartNodeContainer.Center, EndNodeContainer.Center);
                return true;
            }

            if (!CanDraw)
                return false;
            #endregion //Draw Line

            #region Find Spot
            // The stepped path runs down from the parent's bottom centre, across at a shared
            // height, then down to the child's top centre. X values are rounded up so both
            // vertical legs sit on whole pixels.
            var endTopCenter = EndNodeContainer.TopCenter;
            var parentChildRelativeYDelta = endTopCenter.Y - StartNodeContainer.BottomCenter.Y;
            var start = new Point(Math.Ceiling(StartNodeContainer.TopCenter.X), Math.Ceiling(StartNodeContainer.BottomCenter.Y));
            // The horizontal leg sits 35% of the way down the parent-to-child gap, shifted by
            // Correction. With the parent bottom at 100 and the child top at 200 it lands at 135
            // before the correction.
            var middle = new Point(Math.Ceiling(StartNodeContainer.TopCenter.X), Math.Truncate(StartNodeContainer.BottomCenter.Y) + parentChildRelativeYDelta * 0.35 + Correction);
            var corner = new Point(Math.Ceiling(EndNodeContainer.TopCenter.X), middle.Y);
            var end = new Point(Math.Ceiling(EndNodeContainer.TopCenter.X), Math.Ceiling(EndNodeContainer.TopCenter.Y));
            #endregion //Find Spot

            #region Pixel pull
            var guidelines = new GuidelineSet();
            var halfPenWidth = Pen.Thickness * 0.5;
            // Guidelines half a pen width past each coordinate snap the line edges to device
            // pixels. Without them a thin pen is anti-aliased across two pixels and looks blurred.
            guidelines.GuidelinesX.Add(start.X + halfPenWidth);
            guidelines.GuidelinesX.Add(end.X + halfPenWidth);
            guidelines.GuidelinesY.Add(middle.Y + halfPenWidth);
            #endregion //Pixel pull

            #region Connectors
            var parentChildConnector = new PathGeometry();
            var parentChildFigure = new PathFigure();
            // The path starts one unit below the parent box so the line does not draw over the
            // box's bottom edge.
            parentChildFigure.StartPoint = new Point(start.X, start.Y + 1);
            parentChildFigure.Segments.Add(new LineSegment(middle, true));
            parentChildFigure.Segments.Add(new LineSegment(corner, true));
            parentChildFigure.Segments.Add(new LineSegment(end, true));

            parentChildConnector.Figures.Add(parentChildFigure);
            // The guideline set applies only to drawing done before the matching Pop, so the Pop
            // must stay paired with this push.
            drawingContext.PushGuidelineSet(guidelines);
            drawingContext.DrawGeometry(null, Pen, parentChildConnector);
            drawingContext.Pop();
            #endregion //Connectors
            return true;
        }
        #endregion //Draw Connector
    }
}
