using System.Windows;
using JalraRia.SybeRel.Shared;

namespace JalraRia.SybeRel.CameraEditor
{
	/// <summary>
	/// A control point on a NormalizedSpline; Value is its place on the 0 to 1 track.
	/// </summary>
	public class NormalizedSplinePoint : CustomThumb
	{
		static NormalizedSplinePoint()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalizedSplinePoint), new FrameworkPropertyMetadata(typeof(NormalizedSplinePoint)));
		}
	}

	/// <summary>
	/// The scrub marker of a NormalizedSpline.
	/// </summary>
	public class SliderPoint : NormalizedSplinePoint
	{
		static SliderPoint()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderPoint), new FrameworkPropertyMetadata(typeof(SliderPoint)));
		}
	}
}
