using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace NS_Controls
{
    /// <summary>
    /// These are the template parts read in OnApplyTemplate. If a template lacks them, the fields
    /// stay null, and every handler checks for that.
    /// </summary>
    [TemplatePart(Name = ElementTextBox, Type = typeof(DatePickerTextBox))]
    [TemplatePart(Name = ElementPopup, Type = typeof(Popup))]
    public class DatePicker : System.Windows.Controls.DatePicker
    {
        public DatePicker()
        {
            Loaded += DatePicker_Loaded;
            Unloaded += DatePicker_Unloaded;
            IsKeyboardFocusWithinChanged += DatePicker_IsKeyboardFocusWithinChanged;
        }/// <summary>
         /// Call when the IsKeyboardFocusWithinChanged event occurs
         /// </summary>
         /// <param name="sender">The event sender</param>
         /// <param name="e">The Event args</param>
        private void DatePicker_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The drop-down closes once keyboard focus leaves the picker and its parts.
            if (!(bool)e.NewValue && IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Call when the UnLoaded event occurs
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The Event args</param>
        private void DatePicker_Unloaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.LocationChanged -= Window_LocationChanged;
            }
        }

        /// <summary>
        /// Call when the Loaded event occurs
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The Event args</param>
        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.LocationChanged += Window_LocationChanged;
            }
        }

        /// <summary>
        /// Handles the LocationChanged event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // A Popup is a separate window and does not move with its owner. Closing it stops the
            // calendar from floating at the old screen position.
            IsDropDownOpen = false;
        }
        private const string ElementTextBox = "PART_TextBox";
        private const string ElementPopup = "PART_Popup";

        private TextBox mainTextBox;
        private Popup mainPopup;

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The handlers are unhooked from the previous text box before the template is applied
            // again. Otherwise a reapplied template would leave duplicate or stale subscriptions.
            if (mainTextBox != null)
            {
                mainTextBox.PreviewMouseLeftButtonDown -= mainTextBox_PreviewMouseLeftButtonDown;
                mainTextBox.PreviewMouseLeftButtonUp -= mainTextBox_PreviewMouseLeftButtonUp;
            }

            base.OnApplyTemplate();

            mainTextBox = GetTemplateChild(ElementTextBox) as TextBox;
            mainPopup = GetTemplateChild(ElementPopup) as Popup;

            if (mainTextBox != null)
            {
                mainTextBox.PreviewMouseLeftButtonDown += mainTextBox_PreviewMouseLeftButtonDown;
                mainTextBox.PreviewMouseLeftButtonUp += mainTextBox_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonUp event of the mainTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void mainTextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The reset is queued through a worker thread and back onto the dispatcher. StaysOpen
            // turns false only after the current mouse-up has been processed, so this release
            // doesn't close the popup, but a later click outside does.
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (mainPopup != null)
                        mainPopup.StaysOpen = false;
                }));
            }));
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the mainTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void mainTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mainPopup != null)
            {
                // Opening on mouse-down with StaysOpen true keeps the popup up through the rest of
                // the click. Focusable false stops the popup from taking focus from the text box.
                mainPopup.Focusable = false;
                mainPopup.IsOpen = true;
                mainPopup.StaysOpen = true;
            }
        }
    }
}
