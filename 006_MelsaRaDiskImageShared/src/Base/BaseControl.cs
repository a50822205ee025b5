using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskImage.Shared.Base
{
    /// <summary>
    /// A page or screen of the main window. The wizard that hosts it sets the callbacks; the page
    /// tells it its title and which navigation buttons it offers.
    /// </summary>
    public class BaseControl : UserControl
    {
        // The one page that drives the navigation buttons; selecting another page releases it.
        private static BaseControl _selected;

        private string _title;
        private string _explanation;

        /// <summary>Receives the title and the explanation of the selected page.</summary>
        public Action<string, string> SetTitleCallback { get; set; }

        public Action UpdateButtonsCallback { get; set; }

        public Action MoveNextCallback { get; set; }

        public Action MovePreviousCallback { get; set; }

        public bool IsSelected { get; private set; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                UpdateTitle();
            }
        }

        public string Explanation
        {
            get => _explanation;
            set
            {
                _explanation = value;
                UpdateTitle();
            }
        }

        /// <summary>
        /// Makes this the page that drives title and navigation buttons; with setFocus it also
        /// takes the keyboard focus.
        /// </summary>
        public void SetSelected(bool? setFocus = null)
        {
            if (_selected != null && _selected != this)
            {
                _selected.IsSelected = false;
            }
            _selected = this;
            IsSelected = true;
            UpdateTitle();
            UpdateButtonsCallback?.Invoke();
            if (setFocus == true)
            {
                Focus();
            }
        }

        private void UpdateTitle()
        {
            if (IsSelected && Title != null)
            {
                SetTitleCallback?.Invoke(Title, Explanation);
            }
        }

        public virtual bool IsPreviousVisible() => true;

        public virtual bool IsPreviousEnabled() => true;

        /// <summary>True when Previous leaves the wizard, which Escape then does too.</summary>
        public virtual bool IsPreviousCancel() => false;

        public virtual bool IsNextVisible() => true;

        public virtual bool IsNextEnabled() => true;

        public virtual bool IsFinishVisible() => false;

        public virtual bool IsCancelVisible() => false;

        public virtual bool IsCloseVisible() => false;

        /// <summary>
        /// The pages of a wizard are the tabs of a tab control: the keys that switch tabs are kept
        /// from it, and Escape goes back where Previous leaves the wizard.
        /// </summary>
        protected void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool control = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (control && (e.Key == Key.Tab || e.Key == Key.PageUp || e.Key == Key.PageDown))
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && _selected is { } page && page.IsPreviousCancel())
            {
                e.Handled = true;
                page.MovePreviousCallback?.Invoke();
            }
        }
    }
}
