/*
 * A base thumb control that keeps a selection flag, a highlight flag and a numeric value as
 * dependency properties and raises bubbling routed events when they change through the property
 * setters. The IsSelected and IsHighlighted setters ignore assignments equal to the current value,
 * then raise a general change event followed by either the on or the off event. The Value setter
 * first passes the value through the overridable ConstrainValue, then lets OnValueChanging reject
 * it, and only then stores it and raises ValueChanged. The remaining brush properties only store
 * colors and carry no behavior of their own.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace JalraRia.SybeRel.Shared
{
	/// <summary>
	/// Subclasses adjust how Value is clamped and accepted by overriding ConstrainValue and
	/// OnValueChanging; by default both accept any value unchanged.
	/// </summary>
	public abstract class CustomThumb : Thumb
	{
		#region IsSelected Property
		/// <summary>
		/// Registered without metadata, so the default is false.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(Boolean), typeof(CustomThumb));
		public virtual Boolean IsSelected
		{
			get { return (Boolean)GetValue(IsSelectedProperty); }
			set
			{
				// The equality check makes events fire only on real transitions: setting true
				// twice raises SelectionChanged once. Values written with SetValue directly, as
				// bindings and styles do, skip this setter and raise no events.
				if(IsSelected == value)
					return;

				SetValue(IsSelectedProperty, value);
				// SelectionChanged comes before Selected or Unselected, and the new value is
				// already stored when either is raised.
				RaiseEvent(new RoutedEventArgs(SelectionChangedEvent));
				if(value)
					RaiseEvent(new RoutedEventArgs(SelectedEvent));
				else
					RaiseEvent(new RoutedEventArgs(UnselectedEvent));
			}
		}

		/// <summary>
		/// Bubbling lets any ancestor element handle selection changes of every thumb below it from
		/// one handler.
		/// </summary>
		private static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler SelectionChanged { add { AddHandler(SelectionChangedEvent, value); } remove { RemoveHandler(SelectionChangedEvent, value); } }

		private static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler Selected { add { AddHandler(SelectedEvent, value); } remove { RemoveHandler(SelectedEvent, value); } }
		
		private static readonly RoutedEvent UnselectedEvent = EventManager.RegisterRoutedEvent("Unselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler Unselected { add { AddHandler(UnselectedEvent, value); } remove { RemoveHandler(UnselectedEvent, value); } }
		#endregion

		#region IsHighlighted Property
		/// <summary>
		/// Follows the same pattern as IsSelected; TimelineEvent sets it on mouse enter and clears
		/// it on mouse leave.
		/// </summary>
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(Boolean), typeof(CustomThumb));
		public virtual Boolean IsHighlighted
		{
			get { return (Boolean)GetValue(IsHighlightedProperty); }
			set
			{
				if(IsHighlighted == value)
					return;

				SetValue(IsHighlightedProperty, value);
				RaiseEvent(new RoutedEventArgs(HighlightChangedEvent));
				if(value)
					RaiseEvent(new RoutedEventArgs(HighlightedEvent));
				else
					RaiseEvent(new RoutedEventArgs(UnhighlightedEvent));
			}
		}

		private static readonly RoutedEvent HighlightChangedEvent = EventManager.RegisterRoutedEvent("HighlightChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler HighlightChanged { add { AddHandler(HighlightChangedEvent, value); } remove { RemoveHandler(HighlightChangedEvent, value); } }

		private static readonly RoutedEvent HighlightedEvent = EventManager.RegisterRoutedEvent("Highlighted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler Highlighted { add { AddHandler(HighlightedEvent, value); } remove { RemoveHandler(HighlightedEvent, value); } }
		
		private static readonly RoutedEvent UnhighlightedEvent = EventManager.RegisterRoutedEvent("Unhighlighted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler Unhighlighted { add { AddHandler(UnhighlightedEvent, value); } remove { RemoveHandler(UnhighlightedEvent, value); } }
		#endregion

		#region Value Property
		/// <summary>
		/// Default 0.0; AffectsParentArrange makes each stored change rerun the parent's arrange
		/// pass so the parent can reposition the thumb.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Double), typeof(CustomThumb), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange));
		public Double Value
		{
			get { return (Double)GetValue(ValueProperty); }
			set
			{
				// Clamping happens before the veto, so OnValueChanging sees the constrained value.
				// For example, if an override clamps to 0..10, setting 15 calls
				// OnValueChanging(old, 10) and stores 10. There is no equality check here, so
				// assigning the current value again still runs ConstrainValue and raises
				// ValueChanged, which TimelineEvent relies on after loading.
				Double valueConstrained = ConstrainValue(value);
				// Returning false leaves the stored value as it was and raises no event.
				if(!OnValueChanging(Value, valueConstrained))
					return;

				SetValue(ValueProperty, valueConstrained);
				RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
			}
		}
		/// <summary>
		/// The default hooks accept every change and leave the value untouched.
		/// </summary>
		protected virtual Boolean OnValueChanging(Double oldValue, Double newValue)	{return true;}
		protected virtual Double ConstrainValue(Double value)							{return value;}

		private static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomThumb));
		public event RoutedEventHandler ValueChanged { add { AddHandler(ValueChangedEvent, value); } remove { RemoveHandler(ValueChangedEvent, value); } }
		#endregion

		#region Styling Properties
		/// <summary>
		/// These brush properties have no default value and no change callback; they stay null
		/// until something assigns them.
		/// </summary>
		public static readonly DependencyProperty PathForegroundProperty = DependencyProperty.Register("PathForeground", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush PathForeground
		{
			get { return (SolidColorBrush)GetValue(PathForegroundProperty); }
			set { SetValue(PathForegroundProperty, value); }
		}

		public static readonly DependencyProperty PathAccentedForegroundProperty = DependencyProperty.Register("PathAccentedForeground", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush PathAccentedForeground
		{
			get { return (SolidColorBrush)GetValue(PathAccentedForegroundProperty); }
			set { SetValue(PathAccentedForegroundProperty, value); }
		}

		public static readonly DependencyProperty PathBackgroundGradientTopProperty = DependencyProperty.Register("PathBackgroundGradientTop", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush PathBackgroundGradientTop
		{
			get { return (SolidColorBrush)GetValue(PathBackgroundGradientTopProperty); }
			set { SetValue(PathBackgroundGradientTopProperty, value); }
		}

		public static readonly DependencyProperty PathBackgroundGradientBottomProperty = DependencyProperty.Register("PathBackgroundGradientBottom", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush PathBackgroundGradientBottom
		{
			get { return (SolidColorBrush)GetValue(PathBackgroundGradientBottomProperty); }
			set { SetValue(PathBackgroundGradientBottomProperty, value); }
		}

		public static readonly DependencyProperty SelectorBackgroundProperty = DependencyProperty.Register("SelectorBackground", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush SelectorBackground
		{
			get { return (SolidColorBrush)GetValue(SelectorBackgroundProperty); }
			set { SetValue(SelectorBackgroundProperty, value); }
		}

		public static readonly DependencyProperty PathDropShadowProperty = DependencyProperty.Register("PathDropShadow", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush PathDropShadow
		{
			get { return (SolidColorBrush)GetValue(PathDropShadowProperty); }
			set { SetValue(PathDropShadowProperty, value); }
		}

		public static readonly DependencyProperty HighlighterForegroundProperty = DependencyProperty.Register("HighlighterForeground", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush HighlighterForeground
		{
			get { return (SolidColorBrush)GetValue(HighlighterForegroundProperty); }
			set { SetValue(HighlighterForegroundProperty, value); }
		}

		public static readonly DependencyProperty HighlighterDropShadowProperty = DependencyProperty.Register("HighlighterDropShadow", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush HighlighterDropShadow
		{
			get { return (SolidColorBrush)GetValue(HighlighterDropShadowProperty); }
			set { SetValue(HighlighterDropShadowProperty, value); }
		}

		public static readonly DependencyProperty HighlighterGradientTopProperty = DependencyProperty.Register("HighlighterGradientTop", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush HighlighterGradientTop
		{
			get { return (SolidColorBrush)GetValue(HighlighterGradientTopProperty); }
			set { SetValue(HighlighterGradientTopProperty, value); }
		}

		public static readonly DependencyProperty HighlighterGradientBottomProperty = DependencyProperty.Register("HighlighterGradientBottom", typeof(SolidColorBrush), typeof(CustomThumb));
		public SolidColorBrush HighlighterGradientBottom
		{
			get { return (SolidColorBrush)GetValue(HighlighterGradientBottomProperty); }
			set { SetValue(HighlighterGradientBottomProperty, value); }
		}
		#endregion
	}
}
