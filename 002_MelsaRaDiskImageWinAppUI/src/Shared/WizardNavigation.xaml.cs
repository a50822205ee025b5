/*
 * Provides the wizard's navigation bar: Previous, Next, Finish, Cancel and Close buttons whose
 * clicks go to callbacks the host assigns. Before a page is shown, UpdateWizardButtons reads its
 * visibility and enabled queries and applies them to the buttons. The Previous button is held in a
 * static property that all instances share, so it is updated only when it has been assigned. A
 * dummy instance hides its whole button grid once loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Utils;
using MelsaRa.DiskImage.WinApp.UI.Main.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Shared
{
    /// <summary>
    /// Interaktionslogik für WizardNavigation.xaml
    /// </summary>
    public partial class WizardNavigation : UserControl
    {
        // Public
        public static readonly DependencyProperty FinishTextProperty = DependencyProperty.Register(nameof(FinishText), typeof(string), typeof(WizardNavigation));
        /// <summary>
        /// Read only from the Loaded handler, so a change after loading has no effect on the grid.
        /// </summary>
        public static readonly DependencyProperty IsDummyProperty = DependencyProperty.Register(nameof(IsDummy), typeof(bool), typeof(WizardNavigation), new PropertyMetadata(false));

        /// <summary>
        /// Static and shared by every instance; it is set from outside this control and may be
        /// null, so each use checks it first.
        /// </summary>
        public static Button PreviousButton { get; set; }

        // Static
        public static void SetPreviousButtonVisibility(bool visible)
        {
            if (PreviousButton != null)
            {
                // Collapsed rather than Hidden, so the button gives up its layout space.
                PreviousButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string FinishText
        {
            get { return (string)GetValue(FinishTextProperty); }
            set { SetValue(FinishTextProperty, value); }
        }

        public bool IsDummy
        {
            get { return (bool)GetValue(IsDummyProperty); }
            set { SetValue(IsDummyProperty, value); }
        }

        public Action MoveNextCallback { get; set; }

        public Action MovePreviousCallback { get; set; }

        public Action CancelCallback { get; set; }

        public Action CloseCallback { get; set; }

        public WizardNavigation()
        {
            InitializeComponent();

            // Lets the XAML bindings resolve against this control's own properties, such as
            // FinishText.
            DataContext = this;
        }

        /// <summary>
        /// Update the navigation buttons visibility
        /// </summary>
        private void UpdateNavigation()
        {
            if (IsDummy)
            {
                // Hidden keeps the grid's layout space. Nothing here makes the grid visible again.
                WizardNavigationGrid.Visibility = Visibility.Hidden;
            }
        }

        public void EnableCancelButton(bool enable)
        {
            CancelButton.IsEnabled = enable;
        }

        public void UpdateWizardButtons(BaseControl baseControl)
        {
            if (!baseControl.IsSelected)
            {
                // Pages that are not selected return early so they cannot overwrite the buttons of
                // the active page.
                return;
            }

            // Previous button visibility and enabled state
            WizardNavigation.SetPreviousButtonVisibility(baseControl.IsPreviousVisible() && !baseControl.IsCancelVisible() && !baseControl.IsCloseVisible());

            // Next, Finish, Close and Cancel buttons visibility
            NextButton.Visibility = baseControl.IsNextVisible() && !baseControl.IsFinishVisible() && !baseControl.IsCancelVisible() && !baseControl.IsCloseVisible() ? Visibility.Visible : Visibility.Collapsed;
            // Cancel or Close hides Previous, Next and Finish, and Finish hides Next. For example,
            // if Next and Finish are both visible and Cancel and Close are not, only Finish shows.
            FinishButton.Visibility = baseControl.IsFinishVisible() && !baseControl.IsCancelVisible() && !baseControl.IsCloseVisible() ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = baseControl.IsCancelVisible() ? Visibility.Visible : Visibility.Collapsed;
            CloseButton.Visibility = baseControl.IsCloseVisible() ? Visibility.Visible : Visibility.Collapsed;

            // Enabled states
            if (PreviousButton != null)
            {
                PreviousButton.IsEnabled = baseControl.IsPreviousEnabled();
            }

            NextButton.IsEnabled = baseControl.IsNextEnabled();
            // Finish follows the Next enabled state because both buttons run MoveNextCallback.
            FinishButton.IsEnabled = baseControl.IsNextEnabled();

            // Click event
            if (PreviousButton != null)
            {
                // Clearing the Click handlers before adding this one stops repeated updates from
                // stacking handlers on the shared button. Its clicks then reach the instance that
                // updated it last.
                PreviousButton.RemoveRoutedEventHandlers(Button.ClickEvent);
                PreviousButton.Click += Previous_Click;
            }
        }

        public void SetFinishText(string finishText)
        {
            FinishText = finishText;
            // Sets the content directly as well as the property, so the button shows the text even
            // without a binding.
            FinishButton.Content = finishText;
        }

        public static void InvokePreviousClick()
        {
            // A null button counts as disabled, so nothing is raised.
            if ((PreviousButton?.IsEnabled ?? false) && PreviousButton.Visibility == Visibility.Visible)
            {
                // Raising ClickEvent runs the handler attached in UpdateWizardButtons, just as a
                // mouse click would.
                PreviousButton?.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            MovePreviousCallback?.Invoke();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            MoveNextCallback?.Invoke();
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same callback as Next; the host decides what finishing means.
            MoveNextCallback?.Invoke();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelCallback?.Invoke();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseCallback?.Invoke();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateNavigation();
        }
    }
}
