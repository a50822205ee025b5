/*
 * Runs the application's main window. On construction it registers itself as the shared instance,
 * forces menus and popups to drop in the standard direction, and applies the colour scheme from
 * user settings. Both the alignment step and the scheme are reapplied whenever a SystemParameters
 * property changes. Once the native window exists, it attaches maximize, single-instance and
 * snap-layout behaviour, and the toolbar buttons open modal About and usage dialogs.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.ComponentModel;
using MelsaRa.BuildPE.WinApp.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.BuildPE.WinApp.UI.Support;
using System.Windows.Threading;
using MelsaRa.Shared.Lib.UI;
using System.Reflection.Emit;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.Base;

namespace MelsaRa.BuildPE.WinApp.Main
{
    public partial class MainWindow : System.Windows.Window
    {
        public static MainWindow Instance;

        public MainWindow()
        {
            InitializeComponent();

            // Static handle that other controls use to reach this window; each construction
            // replaces it.
            Instance = this;

            // Reads WPF's private static cache behind SystemParameters.MenuDropAlignment. GetField
            // returns null if that field does not exist, so later uses check for null.
            _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);

            EnsureStandardPopupAlignment();
            // The event fires for every SystemParameters property, so both steps rerun on any
            // system setting change.
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            ToggleResourceSheme();
        }
        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EnsureStandardPopupAlignment();
            ToggleResourceSheme();
        }

        private static void EnsureStandardPopupAlignment()
        {
            // When Windows requests right-aligned menu drops, menus and popups open toward the
            // left. Setting the cached value to false restores the usual opening direction. If the
            // setting is already false, nothing changes.
            if (SystemParameters.MenuDropAlignment)
            {
                if (_menuDropAlignmentField != null)
                {
                    _menuDropAlignmentField.SetValue(null, false);
                }
            }
        }
        private static FieldInfo _menuDropAlignmentField;

        /// <summary>
        /// Handler for the Toolbar_About button click.
        /// </summary>
        private void Toolbar_About_Click(object sender, RoutedEventArgs e)
        {
            UI.Dialogs.AboutDialog dialog = new UI.Dialogs.AboutDialog();
            dialog.ShowDialog();
        }

        /// <summary>
        /// Handler for the Toolbar_HowToLaunch button click.
        /// </summary>
        private void Toolbar_HowToLaunch_Click(object sender, RoutedEventArgs e)
        {
            Usage launch = new Usage();
            launch.ShowDialog();
        }

        private MelsaRa.Shared.Lib.UI.Support.ResDictSwitch ResDictSwitch;

        /// <summary>
        /// Toogle resource sheme between dark, white, and less-aero mode
        /// </summary>
        public void ToggleResourceSheme()
        {
            // Any exception is swallowed, so a failure here cannot abort the constructor or the
            // change handler.
            try
            {
                // The switch is created on first use and then reused; it is bound to this window
                // and the colour dictionary folder.
                if (this.ResDictSwitch == null)
                {
                    this.ResDictSwitch = new MelsaRa.Shared.Lib.UI.Support.ResDictSwitch(this, "pack://application:,,,/;component/Resources/Dictionaries/Colors/");
                }
                this.ResDictSwitch.ToggleResourceSheme(AppViewMode);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Returns current/desired APP ViewMode
        /// </summary>
        public static MelsaRa.Shared.Lib.Base.Settings.SettingsBase.AppViewModeEnum AppViewMode
        {
            get
            {
                // Falls back to DarkColor when the App's UserSettings is null.
                return ((MelsaRa.BuildPE.WinApp.App)Application.Current).UserSettings?.AppViewMode ?? MelsaRa.Shared.Lib.Base.Settings.SettingsBase.AppViewModeEnum.DarkColor;
            }
        }
      
        /// <summary>WindowChrome Support - attach to the OnSourceInitialized event to be able to 
        /// change window chrome standard 'window caption buttons'</summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // By the time the base call returns, the native window handle exists, so the calls
            // below run against a live window.
            base.OnSourceInitialized(e);

            // provides Maximize-Window 
            Shared.Lib.Controls.MetroWindow.Extensions.MaximizeWindow.InitMaximizeWindow(this);

            // provides SingleInstance functionality
            Shared.Lib.Controls.MetroWindow.Extensions.SingleInstanceEx.InitSingleInstance(this);

            // provides Windows' "Snap Layout Functionality" in Maximize button
            Shared.Lib.Controls.MetroWindow.Extensions.SnapLayoutEx.InitSnapLayout(this);
        }

        /// <summary>
        /// Currently unused native methods...
        /// </summary>
        internal class NativeMethods
        {
            public const int HWND_BROADCAST = 0xffff;

            [System.Runtime.InteropServices.DllImport("user32")]
            public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

            /// <summary>
            /// Returns a system-wide message id for the string, so every process that registers the
            /// same text gets the same id.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("user32", CharSet = CharSet.Unicode)]
            public static extern int RegisterWindowMessage(string message);
        }
    }
}
