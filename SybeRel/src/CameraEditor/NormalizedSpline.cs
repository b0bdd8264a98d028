/*
 * A range control fixed to 0..1 that holds an ordered list of spline points and an optional slider
 * point, and hosts them as visual children of the NormalizedSplineTrack found in its template.
 * Adding, removing or clearing points subscribes or unsubscribes their mouse and selection events
 * and pushes them into the current track. Swapping the track moves the points and the slider from
 * the old track to the new one. Pressing a point selects only that point, and pressing the control
 * hands mouse capture to the slider, which stays hidden until two points exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using JalraRia.NinjaGUI;
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.CameraEditor
{
    public class NormalizedSpline : RangeBase, IDisposable
    {       
        public NormalizedSpline()
        {
            // Created first, because the Track and SliderPoint setters and UpdateSliderVisibility
            // read this list.
            InternalSplinePoints = new List<NormalizedSplinePoint>();

            //Can't be set in the XAML
            Minimum = 0;
            Maximum = 1;

            MouseLeftButtonDown += new MouseButtonEventHandler(SplineControl_MouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(SplineControl_MouseLeftButtonUp);
        }

        /// <summary>
        /// Clearing goes through RemoveSplinePoint, so each point loses its handlers and is taken
        /// out of the track before the control's own handlers are detached.
        /// </summary>
        public virtual void Dispose()
        {
            ClearSplinePoints();

            MouseLeftButtonDown -= new MouseButtonEventHandler(SplineControl_MouseLeftButtonDown);
            MouseLeftButtonUp -= new MouseButtonEventHandler(SplineControl_MouseLeftButtonUp);
        }

        static NormalizedSpline()
        {
            // Without this override WPF would not look for a default style keyed by this type, and
            // no template with PART_Track would be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalizedSpline), new FrameworkPropertyMetadata(typeof(NormalizedSpline)));

            TrackBorderGradientTopProperty = DependencyProperty.Register("TrackBorderGradientTop", typeof(SolidColorBrush), typeof(NormalizedSpline));
            TrackBorderGradientBottomProperty = DependencyProperty.Register("TrackBorderGradientBottom", typeof(SolidColorBrush), typeof(NormalizedSpline));
            TrackBorderBackgroundProperty = DependencyProperty.Register("TrackBorderBackground", typeof(SolidColorBrush), typeof(NormalizedSpline));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no element of that name and type, Track becomes null, and the
            // points are only detached from the previous track.
            Track = Template.FindName("PART_Track", this) as NormalizedSplineTrack;
        }

        NormalizedSplineTrack track;
        public NormalizedSplineTrack Track
        {
            get
            {
                return track;
            }
            private set
            {
                // Visual children belong to one parent, so the points and the slider are taken out
                // of the old track before they are added to the new one.
                if (track != null)
                {
                    track.ParentSpline = null;
                    foreach (var sp in InternalSplinePoints)
                    {
                        track.RemoveVisualChildInternal(sp);
                    }
                    if (sliderPoint != null)
                    {
                        track.RemoveVisualChildInternal(sliderPoint);
                    }
                }

                track = value;

                if (track != null)
                {
                    track.ParentSpline = this;
                    foreach (var sp in InternalSplinePoints)
                    {
                        track.AddVisualChildInternal(sp);
                    }
                    // Assigning the slider to itself reruns its setter, which adds it to the new
                    // track, invalidates arrange and refreshes its visibility.
                    SliderPoint = SliderPoint;
                }
            }
        }

        List<NormalizedSplinePoint> internalSplinePoints;
        List<NormalizedSplinePoint> InternalSplinePoints 
        {
            get
            {
                return internalSplinePoints;
            }
            set
            {
                internalSplinePoints = value;
                // AsReadOnly wraps the list rather than copying it, so SplinePoints shows later
                // adds and removes; replacing the list also replaces this wrapper.
                SplinePoints = value.AsReadOnly();
            }
        }

        public ReadOnlyCollection<NormalizedSplinePoint> SplinePoints { get; private set; }

        public void AddSplinePoint(NormalizedSplinePoint splinePoint)
        {
            AddSplinePoint(splinePoint, -1);
        }

        /// <summary>
        /// A point already in the list is ignored; a negative index appends, and any other index is
        /// passed to List.Insert, which throws when it is greater than Count.
        /// </summary>
        public void AddSplinePoint(NormalizedSplinePoint splinePoint, int index)
        {
            if (InternalSplinePoints.Contains(splinePoint)) return;

            if (index < 0) 
            { 
                InternalSplinePoints.Add(splinePoint); 
            }
            else
            {
                InternalSplinePoints.Insert(index, splinePoint);
            }
            
            splinePoint.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(splinePoint_PreviewMouseLeftButtonDown);
            splinePoint.SelectionChanged += new RoutedEventHandler(splinePoint_SelectionChanged);
            if (Track != null)
            {
                //Force the spline point into the Track
                Track.AddVisualChildInternal(splinePoint);
                Track.InvalidateArrange();
            }

            // Adding the second point is what makes the slider visible.
            UpdateSliderVisibility();
        }

        public void RemoveSplinePoint(NormalizedSplinePoint splinePoint)
        {
            // Remove returns false for an unknown point, so nothing is unsubscribed or detached
            // for it.
            if (!InternalSplinePoints.Remove(splinePoint)) return;
            splinePoint.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(splinePoint_PreviewMouseLeftButtonDown);
            splinePoint.SelectionChanged -= new RoutedEventHandler(splinePoint_SelectionChanged);
            if (Track != null)
            {
                Track.RemoveVisualChildInternal(splinePoint);
                Track.InvalidateArrange();
            }

            UpdateSliderVisibility();
        }

        SliderPoint sliderPoint;
        public SliderPoint SliderPoint
        {
            get
            {
                return sliderPoint;
            }
            set
            {
                if (sliderPoint != null && Track != null)
                {
                    Track.RemoveVisualChildInternal(sliderPoint);
                }

                sliderPoint = value;

                if (sliderPoint != null && Track != null)
                {
                    Track.AddVisualChildInternal(sliderPoint);
                    Track.InvalidateArrange();
                }

                UpdateSliderVisibility();
            }
        }

        void UpdateSliderVisibility()
        {
            if (SliderPoint == null) return;

            // With zero or one point there is no segment for the slider to sit on, so it is
            // hidden; with two or more it is shown.
            SliderPoint.Visibility = InternalSplinePoints.Count < 2 ? Visibility.Hidden : Visibility.Visible;
        }

        public void ClearSplinePoints()
        {
            // The snapshot from ToList is needed because RemoveSplinePoint removes from the list
            // being iterated.
            InternalSplinePoints.ToList().ForEach(x => RemoveSplinePoint(x));
        }

        public event Action<NormalizedSplinePoint> SelectionChanged;

        private void splinePoint_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The sender is forwarded as a point, or null if the event came from something else.
            if (SelectionChanged != null) SelectionChanged(sender as NormalizedSplinePoint);
        }

        void splinePoint_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var splinePoint = sender as NormalizedSplinePoint;
            if (splinePoint == null) return;
            
            Select(splinePoint);
        }

        /// <summary>
        /// Leaves at most one point selected; a point not in the list, or null, deselects every
        /// point.
        /// </summary>
        void Select(NormalizedSplinePoint toSelect)
        {
            foreach (var splinePoint in InternalSplinePoints)
            {
                splinePoint.IsSelected = splinePoint == toSelect;
            }
        }

        /// <summary>
        /// Focusing the slider and capturing the mouse to it sends the following mouse events to
        /// the slider even when the pointer leaves it, until the button is released.
        /// </summary>
        void SplineControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Track == null || SliderPoint == null) return;
            SliderPoint.Focus();
            SliderPoint.CaptureMouse();
        }

        void SplineControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Track == null || SliderPoint == null) return;
            if (SliderPoint.IsMouseCaptured)
                SliderPoint.ReleaseMouseCapture();
        }


        public static readonly DependencyProperty TrackBorderGradientTopProperty;
        public SolidColorBrush TrackBorderGradientTop
        {
            get { return (SolidColorBrush)GetValue(TrackBorderGradientTopProperty); }
            set { SetValue(TrackBorderGradientTopProperty, value); }
        }

        public static readonly DependencyProperty TrackBorderGradientBottomProperty;
        public SolidColorBrush TrackBorderGradientBottom
        {
            get { return (SolidColorBrush)GetValue(TrackBorderGradientBottomProperty); }
            set { SetValue(TrackBorderGradientBottomProperty, value); }
        }

        public static readonly DependencyProperty TrackBorderBackgroundProperty;
        public SolidColorBrush TrackBorderBackground
        {
            get { return (SolidColorBrush)GetValue(TrackBorderBackgroundProperty); }
            set { SetValue(TrackBorderBackgroundProperty, value); }
        }
    }
}
