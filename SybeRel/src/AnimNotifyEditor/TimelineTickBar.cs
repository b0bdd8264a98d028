/*
 * Extends the WPF TickBar with a layer of value labels: one at the minimum, one at the maximum and
 * one for each tick step between them. UpdateGlyphs draws all labels into a new DrawingVisual and
 * swaps it in as the bar's one extra visual child. It runs when the bar is initialised, when it is
 * resized, and when one of four watched range or placement properties changes on this bar. The
 * change watching is attached on Loaded and detached on Unloaded, so the two handlers must stay
 * paired.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class TimelineTickBar : TickBar
    {
        private DrawingVisual textDrawingVisual = new DrawingVisual();

        public TimelineTickBar()
            : base()
        {
            Loaded += new RoutedEventHandler(TimelineTickBar_Loaded);
            Unloaded += new RoutedEventHandler(TimelineTickBar_Unloaded);
        }

        private void TimelineTickBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Each of the four properties routes to the same handler with this bar as the
            // component. TimelineTickBar_Unloaded removes exactly these four, so any property
            // added here must also be removed there.
            DependencyPropertyDescriptor.FromProperty(Slider.TickFrequencyProperty, typeof(Slider)).AddValueChanged(this, HandleDependencyPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(Slider.TickPlacementProperty, typeof(Slider)).AddValueChanged(this, HandleDependencyPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(Slider.MinimumProperty, typeof(Slider)).AddValueChanged(this, HandleDependencyPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(Slider.MaximumProperty, typeof(Slider)).AddValueChanged(this, HandleDependencyPropertyChanged);
        }

        private void TimelineTickBar_Unloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(Slider.TickFrequencyProperty, typeof(Slider)).RemoveValueChanged(this, HandleDependencyPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(Slider.TickPlacementProperty, typeof(Slider)).RemoveValueChanged(this, HandleDependencyPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(Slider.MinimumProperty, typeof(Slider)).RemoveValueChanged(this, HandleDependencyPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(Slider.MaximumProperty, typeof(Slider)).RemoveValueChanged(this, HandleDependencyPropertyChanged);
        }

        private DrawingVisual TextDrawingVisual
        {
            get
            {
                return textDrawingVisual;
            }
            set
            {
                // The old label visual is detached before the new one is attached, which keeps the
                // visual tree in step with VisualChildrenCount. That count always includes exactly
                // one label visual.
                if (textDrawingVisual != null)
                {
                    RemoveVisualChild(textDrawingVisual);
                }
                textDrawingVisual = value;
                if (textDrawingVisual != null)
                {
                    AddVisualChild(textDrawingVisual);
                }
            }
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // At initialisation ActualWidth is normally still 0, so only the minimum and maximum
            // labels are drawn, both at x 0, until a resize redraws them.
            UpdateGlyphs();
        }

        private void HandleDependencyPropertyChanged(object sender, EventArgs args)
        {
            // Only value changes on this bar itself cause a redraw.
            if (sender != this)
            {
                return;
            }
            UpdateGlyphs();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateGlyphs();
        }

        public void UpdateGlyphs()
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext drawingContext = visual.RenderOpen())
            {
                // The end labels are drawn even when the guard below fails. With Minimum 0,
                // Maximum 1 and TickFrequency 0.25 the loop draws 0, 0.25, 0.5 and 0.75, and the
                // label 1 comes only from the Maximum call.
                UpdateGlyph(Minimum, drawingContext);
                UpdateGlyph(Maximum, drawingContext);

                // A zero or negative frequency would loop forever, and an empty range would divide
                // by zero in the position maths.
                if (ActualWidth > 0 && Maximum > Minimum && TickFrequency > 0)
                {
                    for (double tick = Minimum; tick < Maximum; tick += TickFrequency)
                    {
                        UpdateGlyph(tick, drawingContext);
                    }
                }
            }
            
            // The new visual is swapped in only after the drawing context has been closed by the
            // using block.
            TextDrawingVisual = visual;
        }

        private void UpdateGlyph(double value, DrawingContext drawingContext)
        {
            // Always shows two decimals and uses the current culture's decimal separator, so 2.5
            // shows as 2.50.
            string formattedText = string.Format("{0:0.00}", value);
            FormattedText ft = new FormattedText(
                formattedText,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                10d,
                Brushes.White);

            const double glyphYPos = 8d;

            // Position is scaled across the range from the minimum, as the base bar places its
            // ticks: value 2 in range 0..4 on a 200-wide bar gives x 100, and in range 1..5 gives
            // x 50. An empty range puts every label at x 0.
            double range = Maximum - Minimum;
            double xPos = range > 0 ? (((value - Minimum) / range) * ActualWidth) : 0;
            // Shifting left by half the text width centres each label on its value: a 30-wide
            // label at x 100 spans 85 to 115. The labels at the two ends therefore reach half
            // their width past the bar's edges.
            double textXPos = (ft.Width / -2d);

            Point downPointer = new Point(textXPos, glyphYPos);
            Point pointerBase = new Point(downPointer.X + xPos, downPointer.Y);

            Geometry geometry = ft.BuildGeometry(pointerBase);

            drawingContext.DrawGeometry(Brushes.White, null, geometry);            
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return base.VisualChildrenCount + 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return TextDrawingVisual;
            }

            return base.GetVisualChild(index - 1);
        }
    }
}
