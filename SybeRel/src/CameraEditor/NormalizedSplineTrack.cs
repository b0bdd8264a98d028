/*
 * A Track that adds the parent spline's points and slider as extra visual children after its own,
 * and lays each one out across its width by its 0..1 value. It keeps no list of its own: the
 * count, order and layout read the parent's SplinePoints and SliderPoint on each call. The parent
 * must therefore add or remove the visuals through the internal methods whenever those change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.CameraEditor
{
    public class NormalizedSplineTrack : Track
    {
        public NormalizedSplineTrack() 
        {
        }

        NormalizedSpline parentSpline;
        public NormalizedSpline ParentSpline
        {
            get
            {
                return parentSpline;
            }
            internal set
            {
                parentSpline = value;
            }
        }

        internal void AddVisualChildInternal(NormalizedSplinePoint controlPoint)
        {
            AddVisualChild(controlPoint);
        }

        internal void RemoveVisualChildInternal(NormalizedSplinePoint controlPoint)
        {
            RemoveVisualChild(controlPoint);
        }

        public ReadOnlyCollection<NormalizedSplinePoint> ControlPoints
        {
            get
            {
                // With no parent an empty collection is returned, so the count and arrange code
                // need no null checks.
                if (ParentSpline == null) return new List<NormalizedSplinePoint>(0).AsReadOnly();
                return ParentSpline.SplinePoints;
            }
        }

        public SliderPoint SliderPoint
        {
            get
            {
                if (ParentSpline == null) return null;
                return ParentSpline.SliderPoint;
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Own children, then one per point, plus one when a slider exists; this must match
                // the indexes GetVisualChild accepts.
                var count = base.VisualChildrenCount + ControlPoints.Count;
                if (SliderPoint != null) { count++; }
                return count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Children are indexed as base children, then the slider, then the points. With 3 base
            // children, a slider and 2 points, index 3 gives the slider and index 4 the first
            // point.
            var ctrlPointIndex = index - base.VisualChildrenCount;

            if (ctrlPointIndex < 0) { return base.GetVisualChild(index); }
            if (SliderPoint != null) ctrlPointIndex--;
            if (ctrlPointIndex < 0) { return SliderPoint; }

            // The sort is stable and puts false before true, so selected points come last and are
            // drawn above the others.
            var selectedLast = ControlPoints.OrderBy(x => x.IsSelected);
            return selectedLast.ElementAt(ctrlPointIndex);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var trackSize = base.ArrangeOverride(arrangeSize);

            //Arrange the control points to the track
            foreach (var controlPoint in ControlPoints)
            {
                var thumbPosition = GetControlPointPosition(trackSize, controlPoint);
                // Each point gets a rect as large as the whole track, shifted so that the rect's
                // centre falls at Value times the width.
                controlPoint.Arrange(new Rect(thumbPosition, trackSize));
            }

            if (SliderPoint != null)
            {
                var thumbPosition = GetControlPointPosition(trackSize, SliderPoint);
                SliderPoint.Arrange(new Rect(thumbPosition, trackSize));
            }

            return trackSize;
        }

        static Point GetControlPointPosition(Size trackSize, NormalizedSplinePoint controlPoint)
        {
            // For width 200 and Value 0.25 the left edge is -100 + 50 = -50, so the 200-wide rect
            // spans -50 to 150 and is centred at 50.
            return new Point(-trackSize.Width / 2 + trackSize.Width * controlPoint.Value, 0);
        }

        internal void BringToFront(NormalizedSplinePoint newFront)
        {
            //Move newFront to the front
            RemoveVisualChild(newFront);
            // Removing and adding the child again makes it the last visual child added.
            AddVisualChild(newFront);
        }
    }
}
