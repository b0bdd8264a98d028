/*
 * A draggable marker whose Value is held within the parent timeline's Minimum..Maximum once
 * loaded. RelativeValue maps Value to and from a 0..1 fraction of that range, and hovering toggles
 * the highlight state.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Effects;
using JalraRia.SybeRel.Shared;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
	public class TimelineEvent : CustomThumb, IDisposable
	{
		public TimelineEvent() : base()
		{
			this.IsSelected = false;
			this.IsHighlighted = false;

			this.Loaded += TimelineEvent_Loaded;
		}

		public virtual void Dispose()
		{
			this.Loaded -= TimelineEvent_Loaded;
		}

		void TimelineEvent_Loaded(object sender, RoutedEventArgs e)
		{
			// Assigning Value to itself after load runs it through ConstrainValue now that
			// IsLoaded is true, so a value set earlier gets clamped; the handler then unhooks
			// itself so this runs once.
			this.Value = this.Value;
			this.Loaded -= TimelineEvent_Loaded;
		}

		#region Parent Tracking
		public TimelineTrack ParentTrack
		{
			get { return this.VisualParent as TimelineTrack; }
		}

		public Timeline ParentTimeline
		{
			get { return this.ParentTrack == null ? null : this.ParentTrack.ParentTimeline; }
		}
		#endregion

		protected override double ConstrainValue(double value)
		{
			// Before load no clamping is applied; the Loaded handler clamps later.
			if(!this.IsLoaded)
				return value;

			return Math.Max(this.ParentTimeline.Minimum, Math.Min(value, this.ParentTimeline.Maximum));
		}

		public double RelativeValue
		{
			get
			{
				if(this.ParentTimeline == null)
					return 0.0;

				double range = this.ParentTimeline.Maximum - this.ParentTimeline.Minimum;
				if(range == 0.0)
					return 0.0;

				// Example: Minimum 10, Maximum 30, Value 15 gives (15 - 10) / 20 = 0.25.
				double value = this.Value - this.ParentTimeline.Minimum;
				return value / range;
			}

			set
			{
				double range = this.ParentTimeline.Maximum - this.ParentTimeline.Minimum;
				// Assigning through Value means the result is still clamped by ConstrainValue.
				this.Value = this.ParentTimeline.Minimum + value * range;
			}
		}

		#region Mouse Interaction
		protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			this.IsHighlighted = true;
		}

		protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			this.IsHighlighted = false;
		}
		#endregion

		public override string ToString()
		{
			return this.Value.ToString();
		}
	}
}
