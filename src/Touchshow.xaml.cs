/*
 * Shows the paths in Photos as scattered thumbnails on a canvas that the user can move, turn and
 * pinch by touch. A caller fills Photos and then calls LoadPhotos, which adds one Image per path
 * with a random size, angle and position. Manipulation events from the images bubble to canvas
 * handlers wired on Loaded. Starting a manipulation raises the touched photo, each delta is folded
 * into that photo's matrix, and inertia settings slow a thrown photo. The close button and Escape
 * both clear the list, request a garbage collection and close the window.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telvozo.MyFamilyTreeLocalization;

    /// <summary>
    /// Interaction logic for Touchshow.xaml
    /// </summary>
    public sealed partial class Touchshow : Window
    {
        private readonly Collection<string> _photos = new Collection<string>();
        private System.Random random = new Random();
        /// <summary>
        /// The element last raised to z-index 2, kept so the next manipulation can drop it back to
        /// 0 and only one photo sits on top.
        /// </summary>
        private UIElement last;

        /// <summary>
        /// Gets the photos to be presented.
        /// </summary>
        public Collection<string> Photos
        {
            get => this._photos;
        }

        public Touchshow()
        {
            this.InitializeComponent();
            this.FlowDirection = LocalizationManager.CurrentUIFlowDirection;
            this.Loaded += this.Touchshow_Loaded;
        }

        private void Touchshow_Loaded(object sender, RoutedEventArgs e)
        {
            this.canvas.ManipulationDelta += this.ImageManipulationDelta;
            this.canvas.ManipulationInertiaStarting += this.CanvasManipulationInertiaStarting;
            this.canvas.ManipulationStarting += this.ImageManipulationStarting;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.CloseTouchshow();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.CloseTouchshow();
            }

            // Every key is marked handled, not just Escape.
            e.Handled = true;
        }

        /// <summary>
        /// This helper method does the actual loading of photos.
        /// </summary>
        public void LoadPhotos()
        {
            // Width and Height must be set and at least 250 before this runs, because Random.Next
            // throws when its upper bound is below its lower bound of zero.
            foreach (var t in this.Photos)
            {
                var image = new Image
                {
                    FlowDirection = FlowDirection.LeftToRight,
                    Source = PhotoThumbnailHelper.CaptureImageThumbnail(t, 400, false),
                    Stretch = Stretch.Uniform,
                    Height = this.random.Next(200, 400),
                };

                // Matrix is a struct, so edits act on a copy and only take effect once a new
                // MatrixTransform is assigned below.
                var renderTransform = (MatrixTransform)image.RenderTransform;
                var matrix = renderTransform.Matrix;

                // Add random rotation transformation.
                matrix.RotateAt(this.random.Next(-75, 75), 0, 0);

                // Add random translation transformation.
                matrix.Translate(this.random.Next(0, (int)(this.Width - 250)), this.random.Next(0, (int)(this.Height - 250)));

                image.RenderTransform = new MatrixTransform(matrix);

                // Without this, touch on the image raises no manipulation events, so the canvas
                // handlers never see it.
                image.IsManipulationEnabled = true;

                this.canvas.Children.Add(image);
            }
        }

        private void CanvasManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // Decelerations are per millisecond squared; for example, a translation velocity of 1
            // unit per millisecond stops after about 1 / 0.00096 ≈ 1042 ms.
            e.ExpansionBehavior = new InertiaExpansionBehavior { InitialVelocity = e.InitialVelocities.ExpansionVelocity, DesiredDeceleration = 9.600000000000001 };
            e.RotationBehavior = new InertiaRotationBehavior { InitialVelocity = e.InitialVelocities.AngularVelocity, DesiredDeceleration = 0.00072 };
            e.TranslationBehavior = new InertiaTranslationBehavior { InitialVelocity = e.InitialVelocities.LinearVelocity, DesiredDeceleration = 0.00096 };
            e.Handled = true;
        }

        private void ImageManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            UIElement element = e.OriginalSource as UIElement;

            if (element != null)
            {
                if (this.last != null)
                {
                    Panel.SetZIndex(this.last, 0);
                }

                Panel.SetZIndex(element, 2);
                this.last = element;
            }

            // Deltas are then reported in canvas coordinates, the same space the images' render
            // transforms position them in.
            e.ManipulationContainer = this.canvas;
            e.Handled = true;
        }

        private void ImageManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var image = e.Source as FrameworkElement;
            if (image == null)
            {
                return;
            }

            var delta = (ManipulationDelta)e.DeltaManipulation;
            var matrix = ((MatrixTransform)image.RenderTransform).Matrix;

            // The image centre is mapped through the current matrix so that scaling and rotation
            // pivot on the visible centre; for example, a 300×200 image translated by (100, 50)
            // with no rotation pivots at (250, 150).
            var point = new Point(image.ActualWidth / 2, image.ActualHeight / 2);
            point = matrix.Transform(point);

            // Scale and rotation are applied about the centre before the translation, so moving
            // never shifts the pivot used in this step.
            matrix.ScaleAt(delta.Scale.X, delta.Scale.Y, point.X, point.Y);
            matrix.RotateAt(e.DeltaManipulation.Rotation, point.X, point.Y);
            matrix.Translate(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);

            ((MatrixTransform)image.RenderTransform).Matrix = matrix;
            e.Handled = true;

            // Bounding box check for inertia.
            if (e.IsInertial)
            {
                // Only during inertia: once the transformed bounds are no longer wholly inside the
                // canvas, boundary feedback is reported and the manipulation is completed,
                // stopping the photo near the edge.
                var containingRect = new Rect(((FrameworkElement)e.ManipulationContainer).RenderSize);
                var bounds = image.RenderTransform.TransformBounds(new Rect(image.RenderSize));
                if (!containingRect.Contains(bounds))
                {
                    e.ReportBoundaryFeedback(e.DeltaManipulation);
                    e.Complete();
                }
            }
        }

        private void CloseTouchshow()
        {
            this.KeyDown -= this.Window_KeyDown;
            this.MouseLeave -= this.CloseButton_Click;
            // Clearing the paths leaves the Image elements on the canvas.
            this.Photos.Clear();

            // Call garbage collection, which should now be able to clean up all photos data.
            GarbageCollectorHelper.CollectGarbage();

            // Close the window.
            this.Close();
        }
    }
}
