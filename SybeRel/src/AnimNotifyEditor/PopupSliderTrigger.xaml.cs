/*
 * Shows a bound double as text and, when the left mouse button is released over it, opens a
 * PopupSlider inside a ToolTip at the mouse point to edit it. Value, Minimum, Maximum and
 * Orientation are dependency properties. Range and orientation are passed to the slider when it
 * opens, and the slider writes its edits back through Value. A static flag lets only one of these
 * popups be open at a time across all instances; closing the tooltip clears it. PopupOpened and
 * PopupClosed bubble to ancestors, and each change of Value makes the text block re-read its Text
 * binding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Interaction logic for PopupSliderTrigger.xaml
    /// </summary>
    public partial class PopupSliderTrigger : UserControl, INotifyPropertyChanged
    {

        // Dependency Properties.
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty OrientationProperty;

        // Events.
        public static readonly RoutedEvent PopupOpenedEvent;
        public static readonly RoutedEvent PopupClosedEvent;

        /// <summary>
        /// Shared by every instance, so a click on any trigger is ignored while another trigger's
        /// popup is open.
        /// </summary>
        static bool IsAPopupOpen = false;

        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Starts with an empty handler so the Value setter can raise it without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion

        #region Static Constructor
        
        static PopupSliderTrigger()
        {
            // No metadata is given, so each property defaults to its type's default: 0.0 for
            // Value, Minimum and Maximum, and Horizontal for Orientation. Unless Maximum is set,
            // the popup's range is 0 to 0.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), 
                typeof(PopupSliderTrigger));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double),
                typeof(PopupSliderTrigger));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double),
                typeof(PopupSliderTrigger));
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation),
                typeof(PopupSliderTrigger));

            // Register events.
            PopupOpenedEvent = EventManager.RegisterRoutedEvent("PopupOpened", 
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupSliderTrigger));

            PopupClosedEvent = EventManager.RegisterRoutedEvent("PopupClosed",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupSliderTrigger));
        }

        #endregion

        #region Ctro and Init

        /// <summary>
        /// Constructor
        /// </summary>
        public PopupSliderTrigger()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(PopupSliderTrigger_Loaded);
        }


        #endregion

        #region Dependencies
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set
            {
                // Writing the same number, as PopupSlider does when it opens, raises no
                // PropertyChanged; bindings that set the dependency property directly bypass this
                // setter.
                if (Value == value) { return; }

                SetValue(ValueProperty, value);
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        public Orientation Orientation 
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set 
            {
                SetValue(OrientationProperty, value);
            }
        }
        #endregion

        public AnimNotifyDecorator BoundDecorator
        {
            get
            {
                // Null when the text block's DataContext is unset or is not an
                // AnimNotifyDecorator.
                return textBlock.DataContext as AnimNotifyDecorator;
            }
        }

        public void ClosePopup()
        {
            // Closing the tooltip raises its Closed event, which runs HandlePopupClosed to clear
            // the popup state.
            if (null != textBlock.ToolTip)
            {
                (textBlock.ToolTip as ToolTip).IsOpen = false;
            }
        }

        #region Event Handling
        public event RoutedEventHandler PopupOpened
        {
            add { AddHandler(PopupOpenedEvent, value); }
            remove { RemoveHandler(PopupOpenedEvent, value); }
        }

        public event RoutedEventHandler PopupClosed
        {
            add { AddHandler(PopupClosedEvent, value); }
            remove { RemoveHandler(PopupClosedEvent, value); }
        }
        #endregion

        #region Handlers
        private void HandlePopupClosed(object sender, EventArgs e)
        {
            var toolTip = sender as ToolTip;

            // Unhooked so that each tooltip reaches this handler once; a new tooltip is built each
            // time the popup opens.
            toolTip.Closed -= HandlePopupClosed;

            // Do not update the target while the tool-tip is closing.
            textBlock.ToolTip = null;
            // Clearing the shared flag lets any trigger open the next popup.
            IsAPopupOpen = false;
            RaiseEvent(new RoutedEventArgs(PopupClosedEvent));

        }

        private void PopupSliderTrigger_Loaded(object sender, RoutedEventArgs e)
        {
            // Pulls the current source value into the text block once the control is loaded.
            ForceUpdateTextBlockBindingTarget();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only Value refreshes the text; Minimum, Maximum and Orientation are read only when a
            // popup opens.
            if (e.Property == ValueProperty)
            {
                ForceUpdateTextBlockBindingTarget();
            }
        }

        private void PopupSliderTrigger_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowPopup();
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
           
        }

        #endregion

        private void ForceUpdateTextBlockBindingTarget()
        {
            // OnPropertyChanged can run before InitializeComponent has set textBlock, hence the
            // null check.
            if (null != textBlock)
            {
                BindingExpression bindingExpression = textBlock.GetBindingExpression(TextBlock.TextProperty);
                if (null != bindingExpression)
                {
                    // Re-reads the Text binding from its source whatever that binding points at,
                    // so the shown text follows Value even when it is bound to something else.
                    bindingExpression.UpdateTarget();
                }
            }
        }

        private void ShowPopup()
        {
            if (IsAPopupOpen)
            {
                return;
            }

            var toolTip = new ToolTip();
            // Lets a click outside the tooltip close it, which raises Closed.
            toolTip.StaysOpen = false;
            toolTip.Placement = PlacementMode.MousePoint;
            toolTip.Closed += HandlePopupClosed;

            // A new slider is built on each opening, with the range and orientation at that
            // moment; changes made while it is open don't reach it.
            PopupSlider slider = new PopupSlider(this, Minimum, Maximum, Orientation);
            toolTip.Content = slider;
            textBlock.ToolTip = toolTip;
            toolTip.IsOpen = true;
            // Seems to be a bug that the first run in the editor doesn't
            // close properly. 
            toolTip.StaysOpen = false;
            // Set only after the tooltip is open, so a click while this flag is set returns at the
            // check above.
            IsAPopupOpen = true;
            RaiseEvent(new RoutedEventArgs(PopupOpenedEvent));
        }
    }
}
