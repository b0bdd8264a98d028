// Stand-in for the GraphSharp WPF graph controls (no registry here serves them): the controls that
// show one vertex and one edge of the graph on a GraphLayout.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GraphSharp.Controls
{
    /// <summary>
    /// Shows one vertex: its content and DataContext are the vertex, so the view's data templates and
    /// styles for the vertex's type apply. Its position is GraphCanvas X/Y on RootCanvas.
    /// </summary>
    public class VertexControl : ContentControl
    {
        public GraphCanvas RootCanvas { get; internal set; }

        public object Vertex { get; internal set; }
    }

    /// <summary>
    /// Shows one edge (its DataContext) as a line in its Foreground from the centre of the source's
    /// control to the border of the target's, ending in an arrow head; an edge from a vertex to
    /// itself is a small loop at the vertex's top-right corner.
    /// </summary>
    public class EdgeControl : Control
    {
        internal VertexControl Source;

        internal VertexControl Target;

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Source == null || Target == null)
            {
                return;
            }
            var pen = new Pen(Foreground, 1.5);
            Point from = Source.TranslatePoint(new Point(Source.ActualWidth / 2, Source.ActualHeight / 2), this);
            Point to = Target.TranslatePoint(new Point(Target.ActualWidth / 2, Target.ActualHeight / 2), this);
            if (Source == Target)
            {
                drawingContext.DrawEllipse(null, pen, new Point(to.X + Target.ActualWidth / 2, to.Y - Target.ActualHeight / 2), 8, 8);
                return;
            }
            Vector back = from - to;
            if (back.Length == 0)
            {
                return;
            }
            // The line enters the target's box where the box's half-size along the line runs out.
            double share = 1;
            if (back.X != 0)
            {
                share = Math.Min(share, Target.ActualWidth / 2 / Math.Abs(back.X));
            }
            if (back.Y != 0)
            {
                share = Math.Min(share, Target.ActualHeight / 2 / Math.Abs(back.Y));
            }
            Point tip = to + back * share;
            back.Normalize();
            Vector side = new Vector(-back.Y, back.X) * 4;
            var head = new StreamGeometry();
            using (StreamGeometryContext context = head.Open())
            {
                context.BeginFigure(tip, true, true);
                context.LineTo(tip + back * 10 + side, true, false);
                context.LineTo(tip + back * 10 - side, true, false);
            }
            // A wide transparent line under the visible one makes the edge easy to click.
            drawingContext.DrawLine(new Pen(Brushes.Transparent, 8), from, tip);
            drawingContext.DrawLine(pen, from, tip);
            drawingContext.DrawGeometry(Foreground, null, head);
        }
    }
}
