/*
 * Draws an ancestors-chart node that picks its control template from its node type and the
 * person's gender. It scales its template grid when Scale is not 1 and reports a connection point
 * shifted left of its center. UpdateTemplate chooses the resource, and OnApplyTemplate then finds
 * the element named "grid" in that template and applies the scale.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    public class AncestorsNode : Node
    {
        #region Public Fields

        public const string EmptyNodeId = "13207754-ADC2-47B4-A41A-B2ADB5C02817";
        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// Starts at the top edge, at the horizontal center of the desired size. It then shifts
        /// left by the grid width divided by 12 for a primary node or by 5 otherwise, so a 120-wide
        /// grid on a related node moves it 24 left. Without a grid no shift is made.
        /// </summary>
        public override Point TopCenter
        {
            get
            {
                var center = new Point();

                center = new Point(Location.X + DesiredSize.Width / 2, Location.Y);

                var grid = this.Template.FindName("grid", this) as FrameworkElement;
                var divisor = 0.0;

                if (NodeType == NodeType.Primary)
                {
                    divisor = 12;
                }
                else
                {
                    divisor = 5;
                }

                if (grid != null)
                {
                    center.X -= grid.ActualWidth / divisor;
                }

                return center;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public override void OnApplyTemplate()
        {
            var grid = default(FrameworkElement);
            var transform = default(ScaleTransform);

            // The transform is a LayoutTransform, so layout measures the scaled size.
            if (Scale != 1)
            {
                grid = this.Template.FindName("grid", this) as FrameworkElement;

                if (grid != null)
                {
                    transform = new ScaleTransform(Scale, Scale);
                    grid.LayoutTransform = transform;
                }
            }

            base.OnApplyTemplate();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void UpdateTemplate()
        {
            var resourceKey = string.Empty;
            var nodeType = NodeType;
            // Gender is lowercased into the resource key. Primary and Related both use the large
            // template, and any type not listed leaves the key empty.
            var gender = Person.Biology.Gender.ToString().ToLowerInvariant();

            if (nodeType == NodeType.SmallRelated)
            {
                resourceKey = string.Format(CultureInfo.InvariantCulture, "template.ancestors.node.small.{0}", gender);
            }
            else if (nodeType == NodeType.Primary || nodeType == NodeType.Related)
            {
                resourceKey = string.Format(CultureInfo.InvariantCulture, "template.ancestors.node.large.{1}", nodeType.ToString().ToLowerInvariant(), gender);
            }
            else if (nodeType == NodeType.Empty)
            {
                resourceKey = string.Format(CultureInfo.InvariantCulture, "template.ancestors.node.unknown.{0}", gender);
            }
            else if (nodeType == NodeType.SmallEmpty)
            {
                resourceKey = string.Format(CultureInfo.InvariantCulture, "template.ancestors.node.unknown.small.{0}", gender);
            }

            this.Template = (ControlTemplate)TryFindResource(resourceKey);
        }

        #endregion Protected Methods
    }
}
