/*
 * Converts a node's own edge and center points into absolute chart coordinates by adding the
 * location of the row and of the group that hold the node. Each point property reads one point
 * from the node and passes it through GetPoint, so all of them share the same offset.
 */
using System.Windows;

namespace Telvozo.MyFamilyTree {
    /// <summary>
    /// This container is used to retrieve the location of a specific node. 
    /// </summary>
    public class NodeContainer {
        #region Fields
        private readonly LocationElement _row;
        private readonly LocationElement _group;
        #region .Properties
        public Node Node { get; private set; }
        /// <summary>
        /// X comes from the node's bottom center and Y from its center, and the result is then
        /// shifted like the other points.
        /// </summary>
        public Point Center {
            get {
                return GetPoint(new Point(Node.BottomCenter.X, Node.Center.Y));
            }
        }
        public Point LeftCenter {
            get {
                return GetPoint(Node.LeftCenter);
            }
        }
        public Point RightCenter {
            get {
                return GetPoint(Node.RightCenter);
            }
        }
        public Point TopCenter {
            get {
                return GetPoint(Node.TopCenter);
            }
        }
        public Point TopRight {
            get {
                return GetPoint(Node.TopRight);
            }
        }
        public Point TopLeft {
            get {
                return GetPoint(Node.TopLeft);
            }
        }
        public Point BottomCenter {
            get {
                return GetPoint(Node.BottomCenter);
            }
        }
        #endregion //.Properties
        #endregion //Fields

        #region Constructor
        public NodeContainer(Node node, LocationElement group, LocationElement row) {
            Node = node;
            _group = group;
            _row = row;
        }
        #endregion //Constructor

        #region Methods
        #region .Get Node Location
        /// <summary>
        /// Point is a struct, so Offset shifts only this local copy. For example, a point (10,5)
        /// with the row at (100,40) and the group at (20,0) becomes (130,45).
        /// </summary>
        private Point GetPoint(Point point)
        {
            var row = _row.Location;
            point.Offset(row.X + _group.Location.X, _row.Location.Y + _group.Location.Y);
            return point;
        }
        #endregion //.Get Node Location
        #endregion //Methods
    }
}
