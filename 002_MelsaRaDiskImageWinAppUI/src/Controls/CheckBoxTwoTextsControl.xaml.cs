/*
 * Wraps a check box so that one of two caption texts is shown for its checked or unchecked state,
 * and reports checks and unchecks to ancestors as a bubbling routed event. The state itself lives
 * only in the inner check box, and the wrapper property reads and writes it directly. Both state
 * handlers follow the same order: refresh caption visibility first, then raise the event, so
 * listeners already see the caption that matches the new state.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for CheckBoxTwoTextsControl.xaml
    /// </summary>
    public partial class CheckBoxTwoTextsControl : UserControl
    {
        public string TextChecked
        {
            get { return (string)GetValue(TextCheckedProperty); }
            set { SetValue(TextCheckedProperty, value); }
        }
        public static readonly DependencyProperty TextCheckedProperty =
            DependencyProperty.Register("TextChecked", typeof(string), typeof(CheckBoxTwoTextsControl));

        public string TextUnchecked
        {
            get { return (string)GetValue(TextUncheckedProperty); }
            set { SetValue(TextUncheckedProperty, value); }
        }
        public static readonly DependencyProperty TextUncheckedProperty =
            DependencyProperty.Register("TextUnchecked", typeof(string), typeof(CheckBoxTwoTextsControl));

        /// <summary>
        /// This is a plain property, not a dependency property, so it can't be the target of a data
        /// binding. Assigning it from code changes the inner box, which then fires Checked or
        /// Unchecked just as a user click would.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return CheckBox.IsChecked;
            }
            set
            {
                if (value != CheckBox.IsChecked)
                {
                    CheckBox.IsChecked = value;
                }
            }
        }

        public event RoutedEventHandler CheckBoxChanged
        {
            add { AddHandler(CheckBoxChangedEvent, value); }
            remove { RemoveHandler(CheckBoxChangedEvent, value); }
        }
        /// <summary>
        /// It bubbles, so any ancestor can handle it. The args carry no state, so handlers read
        /// IsChecked to learn the new value.
        /// </summary>
        public static readonly RoutedEvent CheckBoxChangedEvent =
            EventManager.RegisterRoutedEvent("CheckBoxChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(CheckBoxTwoTextsControl));

        private void RaiseCheckBoxChangedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CheckBoxTwoTextsControl.CheckBoxChangedEvent);
            RaiseEvent(newEventArgs);
        }


        public CheckBoxTwoTextsControl()
        {
            InitializeComponent();
            // Points bindings in this control's markup that have no explicit source at its own
            // properties, replacing any data context inherited from the parent.
            DataContext = this;
            // Runs after InitializeComponent, once the named elements exist, so the captions match
            // the starting state.
            UpdateCheckBox();
        }

        private void UpdateCheckBox()
        {
            TextCheckedTextBlock.Visibility = CheckBox.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            // A null (indeterminate) state matches neither comparison, so both captions collapse.
            TextUncheckedTextBlock.Visibility = CheckBox.IsChecked == false ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateCheckBox();
            RaiseCheckBoxChangedEvent();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateCheckBox();
            RaiseCheckBoxChangedEvent();
        }
    }
}
