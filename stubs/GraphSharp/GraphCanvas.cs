// Stand-in for the GraphSharp WPF graph controls (no registry here serves them): the panel that
// places its children at attached X/Y positions, and the routed event it raises when one moves.
using System.Windows;
using System.Windows.Controls;

namespace GraphSharp
{
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs args);

    /// <summary>Tells how far an element moved on its GraphCanvas.</summary>
    public class PositionChangedEventArgs : RoutedEventArgs
    {
        public PositionChangedEventArgs(RoutedEvent routedEvent, object source, double xChange, double yChange)
            : base(routedEvent, source)
        {
            XChange = xChange;
            YChange = yChange;
        }

        public double XChange { get; private set; }

        public double YChange { get; private set; }
    }
}

namespace GraphSharp.Controls
{
    /// <summary>
    /// A panel whose children stand at their X/Y positions in canvas space, which may be negative:
    /// the panel shows the box around the placed children, so its top-left corner is TopLeft in
    /// canvas space. A child without a position stands at the panel's corner. Edge controls cover
    /// the whole panel and are redrawn on each arrange, so they follow their vertices.
    /// </summary>
    public class GraphCanvas : Panel
    {
        /// <summary>Raised on an element (bubbling) when its X or Y changes.</summary>
        public static readonly RoutedEvent PositionChangedEvent = EventManager.RegisterRoutedEvent(
            "PositionChanged", RoutingStrategy.Bubble, typeof(PositionChangedEventHandler), typeof(GraphCanvas));

        public static readonly DependencyProperty XProperty = DependencyProperty.RegisterAttached(
            "X", typeof(double), typeof(GraphCanvas), new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange,
                (d, e) => RaisePositionChanged(d, (double)e.NewValue - (double)e.OldValue, 0)));

        public static readonly DependencyProperty YProperty = DependencyProperty.RegisterAttached(
            "Y", typeof(double), typeof(GraphCanvas), new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange,
                (d, e) => RaisePositionChanged(d, 0, (double)e.NewValue - (double)e.OldValue)));

        public static double GetX(DependencyObject element)
        {
            return (double)element.GetValue(XProperty);
        }

        public static void SetX(DependencyObject element, double value)
        {
            element.SetValue(XProperty, value);
        }

        public static double GetY(DependencyObject element)
        {
            return (double)element.GetValue(YProperty);
        }

        public static void SetY(DependencyObject element, double value)
        {
            element.SetValue(YProperty, value);
        }

        private static void RaisePositionChanged(DependencyObject element, double xChange, double yChange)
        {
            (element as UIElement)?.RaiseEvent(new PositionChangedEventArgs(PositionChangedEvent, element, xChange, yChange));
        }

        /// <summary>The canvas position shown at the panel's top-left corner: the least X and Y of the placed children.</summary>
        public Point TopLeft { get; private set; }

        protected override Size MeasureOverride(Size constraint)
        {
            Rect bounds = Rect.Empty;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double x = GetX(child), y = GetY(child);
                if (!double.IsNaN(x) && !double.IsNaN(y))
                {
                    bounds.Union(new Rect(new Point(x, y), child.DesiredSize));
                }
            }
            TopLeft = bounds.IsEmpty ? new Point() : bounds.TopLeft;
            return bounds.IsEmpty ? new Size() : bounds.Size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                double x = GetX(child), y = GetY(child);
                Point corner = double.IsNaN(x) || double.IsNaN(y) ? new Point() : new Point(x - TopLeft.X, y - TopLeft.Y);
                child.Arrange(new Rect(corner, child is EdgeControl ? finalSize : child.DesiredSize));
                (child as EdgeControl)?.InvalidateVisual();
            }
            return finalSize;
        }
    }
}
