/*
 * A templated control that turns edit gestures into caller-supplied routed commands, each executed
 * against CommandTarget. While not editing, a left double-click runs BeginEditCommand. While
 * editing, Escape runs CancelEditCommand, and both Enter and losing keyboard focus run
 * EndEditCommand. The control never sets IsEditing itself. When IsEditing becomes true, the
 * control focuses the template's text box and selects all of its text. Text binds two-way by
 * default, and MaxLength limits typing by filtering keys.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    [TemplatePart(Name = StaticTextBlockPartName, Type = typeof(TextBlock))]
    [TemplatePart(Name = EditableTextBoxPartName, Type = typeof(TextBox))]
    public class EditableTextBlockControl : Control
    {
        /// <summary>
        /// These names must match the named elements in the control template. OnApplyTemplate looks
        /// them up by name and leaves a field null if the part is missing or has another type.
        /// </summary>
        private const string StaticTextBlockPartName = "PART_TextBlock";
        private const string EditableTextBoxPartName = "PART_TextBox";
        private TextBlock staticTextBlock;
        /// <summary>
        /// FocusTextBox uses this field, so the template must provide the text box part before
        /// editing begins.
        /// </summary>
        private TextBox editableTextBox;

        /// <summary>
        /// With the default null, a RoutedCommand executes against the element that has keyboard
        /// focus.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget",
            typeof(IInputElement), typeof(EditableTextBlockControl), new PropertyMetadata(null));

        /// <summary>
        /// Only a change to true has an effect here: it moves focus into the text box. A change
        /// back to false is left to the template.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing",
            typeof(bool), typeof(EditableTextBlockControl),
            new PropertyMetadata(false, OnIsEditingProperty_Changed));

        /// <summary>
        /// The default of 0 means no limit, because the key filter in OnPreviewKeyDown applies only
        /// when MaxLength is greater than 0.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength",
            typeof(int), typeof(EditableTextBlockControl), new PropertyMetadata(0));

        /// <summary>
        /// Two-way by default, so edits flow back to a bound source without setting Mode on the
        /// binding.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof(string), typeof(EditableTextBlockControl),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// These are plain properties, not dependency properties. The handlers call Execute on them
        /// without a null check, so they must be set before any gesture reaches the control.
        /// </summary>
        public RoutedCommand BeginEditCommand { get; set; }
        public RoutedCommand EndEditCommand { get; set; }
        public RoutedCommand CancelEditCommand { get; set; }

        /// <summary>
        /// Class handlers run for every instance ahead of instance handlers. The overridden style
        /// key makes the theme's default style supply the template.
        /// </summary>
        static EditableTextBlockControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableTextBlockControl), new FrameworkPropertyMetadata(typeof(EditableTextBlockControl)));
            EventManager.RegisterClassHandler(typeof(EditableTextBlockControl), LostKeyboardFocusEvent, new RoutedEventHandler(OnLostKeyboardFocusEvent));
            EventManager.RegisterClassHandler(typeof(EditableTextBlockControl), PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
            EventManager.RegisterClassHandler(typeof(EditableTextBlockControl), PreviewMouseDoubleClickEvent, new MouseButtonEventHandler(OnPreviewMouseDoubleClickEvent));
        }

        private void FocusTextBox()
        {
            // Focus is deferred to the dispatcher at Render priority, so it runs after the
            // IsEditing change has been processed and the template has had a chance to show the
            // text box. An element that is not yet visible cannot take focus.
            Dispatcher.BeginInvoke(
                new ThreadStart(
                    () =>
                    {
                        // The first call sets logical focus within the control's focus scope, and
                        // the second moves keyboard focus. SelectAll makes the first keystroke
                        // replace the old text.
                        FocusManager.SetFocusedElement(this, editableTextBox);
                        Keyboard.Focus(editableTextBox);
                        editableTextBox.SelectAll();
                        editableTextBox.Focus();

                    }), DispatcherPriority.Render);
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            staticTextBlock = GetTemplateChild(StaticTextBlockPartName) as TextBlock;
            editableTextBox = GetTemplateChild(EditableTextBoxPartName) as TextBox;
        }

        /// <summary>
        /// The event is not marked handled, so the double-click keeps routing. Ignoring it while
        /// editing keeps a double-click inside the text box from starting the edit again.
        /// </summary>
        private static void OnPreviewMouseDoubleClickEvent(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var editableTextBlockControl = (EditableTextBlockControl)sender;
                if (!editableTextBlockControl.IsEditing)
                {
                    editableTextBlockControl.BeginEditCommand.Execute(null, editableTextBlockControl.CommandTarget);
                }
            }
        }

        /// <summary>
        /// Example with MaxLength 5 and Text "abcde": a letter key is swallowed, while Backspace or
        /// Left passes. When not editing, every key is swallowed.
        /// </summary>
        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var editableTextBlockControl = (EditableTextBlockControl)sender;
            if (!editableTextBlockControl.IsEditing)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                editableTextBlockControl.CancelEditCommand.Execute(null, editableTextBlockControl.CommandTarget);
                // Moving focus to the next element takes keyboard focus away from the text box
                // once the edit ends.
                editableTextBlockControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                editableTextBlockControl.EndEditCommand.Execute(null, editableTextBlockControl.CommandTarget);
                editableTextBlockControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (editableTextBlockControl.MaxLength > 0 && editableTextBlockControl.Text.Length >= editableTextBlockControl.MaxLength
                && e.Key != Key.Back && e.Key != Key.Delete
                && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Home && e.Key != Key.End)
            {
                // At the limit only deletion and caret keys pass, so the text can still be shortened.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focus leaving while editing commits the edit instead of discarding it. The event is
        /// marked handled in both branches.
        /// </summary>
        private static void OnLostKeyboardFocusEvent(object sender, RoutedEventArgs e)
        {
            var editableTextBlockControl = (EditableTextBlockControl)sender;
            if (!editableTextBlockControl.IsEditing)
            {
                e.Handled = true;
                return;
            }
            editableTextBlockControl.EndEditCommand.Execute(null, editableTextBlockControl.CommandTarget);
            e.Handled = true;
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        private static void OnIsEditingProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editableTextBlockControl = (EditableTextBlockControl)d;
            if ((bool)e.NewValue)
            {
                editableTextBlockControl.FocusTextBox();
            }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
