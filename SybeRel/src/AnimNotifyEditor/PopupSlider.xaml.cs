/*
 * A small popup editor for one double, opened by a PopupSliderTrigger, with a slider and a text
 * box kept in step with Value. Each value it accepts is written back to the trigger. While the
 * EventSynchronizer is in use, the change handlers and the Value setter skip pushing values into
 * the controls. This way, updating one control from code doesn't run the other's handler again.
 * Typed text is taken only when it parses as a double within the slider's range. Orientation fixes
 * the control's size and the angle that bindings read through OrientationAngle.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Interaction logic for PopupSlider.xaml
    /// </summary>
    public partial class PopupSlider : UserControl, INotifyPropertyChanged
    {
        public PopupSlider(PopupSliderTrigger parentTrigger, 
                            double minimum, double maximum,
                            Orientation orientation)
        {
            InitializeComponent();
            // Assigning the trigger copies its current value into Value, and so into the slider,
            // before the slider's range is set below.
            ParentTrigger = parentTrigger;
            Orientation = orientation;

            // Set these after initializing the render process
            // otherwise the slider will be the wrong size initially.
            slider.Minimum = minimum;
            slider.Maximum = maximum;
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify a property change to the binding system.
        /// </summary>
        /// <param name="propertyName"></param>
        void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        Orientation orientation;
        Orientation Orientation 
        { 
            get
            {
                return orientation;
            }

            set
            {
                orientation = value;
                NotifyPropertyChanged("OrientationAngle");
                // Fixed sizes in device-independent units: vertical is 55 wide by 110 high,
                // horizontal 90 by 75.
                if (orientation == Orientation.Vertical)
                {
                    Width = 55;
                    Height = 110;
                }
                else
                {
                    Width = 90;
                    Height = 75;
                }
            }
        }

        public double OrientationAngle
        {
            get
            {
                // Horizontal gives 0 degrees and vertical 270, so a vertical slider is the
                // horizontal layout turned a quarter turn.
                return Orientation == Orientation.Horizontal ? 0 : 270;
            }
        }
        
        PopupSliderTrigger parentTrigger;
        PopupSliderTrigger ParentTrigger
        { 
            get
            {
                return parentTrigger;
            }
            set
            {
                parentTrigger = value;
                if (null != ParentTrigger)
                {
                    // The Value setter writes this same number back to the trigger, which returns
                    // early because the value is unchanged.
                    Value = ParentTrigger.Value;
                }
            }
        }
        
        EventSynchronizer eventSynchronizer = new EventSynchronizer();
        double value;
        public double Value 
        { 
            get
            {
                return value;
            }
            set
            {
                this.value = value;

                // When called from a handler the synchronizer is already in use, so the controls
                // aren't touched again; the trigger below is updated either way.
                if (!eventSynchronizer.InUse)
                {
                    using (eventSynchronizer.Use())
                    {
                        slider.Value = value;
                        textBox.Text = StringValue;
                    }
                }                

                if (null != ParentTrigger)
                {
                    ParentTrigger.Value = Value;
                }
            }
        }

        public string StringValue
        {
            get
            {
                // Up to three decimals with no trailing zeros: 2.5 gives "2.5", 1.23456 gives
                // "1.235" and 3 gives "3".
                return Value.ToString("0.###");
            }
            
        }

        #region UI Events

        private void SliderChangedHandler(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!eventSynchronizer.InUse)
            {
                using (eventSynchronizer.Use())
                {
                    // Because the synchronizer is in use, the Value setter skips the controls, so
                    // the text box is filled here instead.
                    Value = slider.Value;
                    textBox.Text = StringValue;
                }                
            }
        }

        private void TextChangedHandler(object sender, TextChangedEventArgs e)
        {
            // Don't process anything while updating the value from the 
            // slider.
            if (!eventSynchronizer.InUse)
            {
                using (eventSynchronizer.Use())
                {
                    double enteredValue = 0.0;

                    // Text that doesn't parse, such as an empty box or "-", leaves Value unchanged
                    // while the user keeps typing.
                    if (!double.TryParse((sender as TextBox).Text, out enteredValue))
                    {
                        return;
                    }

                    // Have to have a value between this range.
                    if (enteredValue < slider.Minimum || enteredValue > slider.Maximum)
                    {
                        // With a range of 0 to 10, typing 15 is ignored and the text stays as
                        // typed; Value keeps its last accepted number.
                        return;
                    }

                    // Everything OK.
                    Value = enteredValue;
                    // Needed because the Value setter skipped the slider while in use; the
                    // slider's change event then reaches SliderChangedHandler, which returns at
                    // once.
                    slider.Value = Value;
                }
                
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != ParentTrigger)
            {
                // Closing the trigger's tooltip ends the popup; the trigger then clears its own
                // state.
                ParentTrigger.ClosePopup();
            }
        }
        #endregion
    }
}
