/*
 * Starts the WPF application as a single instance, loads the user's language and text
 * replacements, and opens the main window while a background worker loads the boot-image packages.
 * Startup runs in a fixed order: globals, then the instance check, then language, then the
 * exception handler, then the worker, the DISM API and the window. The worker fills the shared
 * PEHelper lists from zip and cfg files next to the executable. It reports progress through the
 * lock-guarded InitPercent property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using MelsaRa.BuildPE.Core;
using MelsaRa.BuildPE.WinApp.Configuration;
using MelsaRa.BuildPE.WinApp.Main;
using MelsaRa.Shared.Lib.Base.Localization;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.Base.Settings;
using System.IO.Pipes;
using System.Security.Principal;
using MelsaRa.Shared.Lib.UI.Support;
using Microsoft.Dism;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        public BasicUserSettings UserSettings;
        public MainWindow wnd;
        /// <summary>
        /// Static field initializers run before instance ones, so SingleInstanceGuid already holds
        /// its value when this instance is built.
        /// </summary>
        private readonly SingleInstance SingleInstance = new SingleInstance(SingleInstanceGuid);
        private BackgroundWorker initWorker = new BackgroundWorker();
        private AppResourceManager AppResourceManager = new AppResourceManager();

        public static Guid SingleInstanceGuid = new Guid("5C4636C7-3A2A-488A-AC02-5928F96C09F4");
        private static int _initPercent = 0;
        /// <summary>
        /// Written by the background worker during package loading, so every read and write takes
        /// _initPercentLock.
        /// </summary>
        public static int InitPercent
        {
            get
            {
                lock (_initPercentLock)
                {
                    return _initPercent;
                }
            }
            set
            {
                lock (_initPercentLock)
                {
                    _initPercent = value;
                }
            }
        }
        private static object _initPercentLock = new object();
        
        private void InitLanguage()
        {
            // Tries each base name in list order and stops at the first settings file whose Init
            // succeeds; if none succeeds, UserSettings holds the last instance created.
            foreach (var basename in BaseApplicationNameCandidates)
            {
                UserSettings = new BasicUserSettings();
                if (UserSettings.Init(UserSettings.GetConfigFilename(basename)))
                {
                    break;
                }
            }
            UICulture.SetCurrentCulture(UserSettings != null ? UserSettings.LanguageCulture : string.Empty);

            // Registers placeholder tokens that the resource manager substitutes into localized
            // texts; Finish is called before the set is handed over.
            var replacements = new AppResourceManager.ReplacementTexts();
            replacements.AddReplacement("#APPNAME#", Globals.ApplicationName);
            replacements.AddReplacement("#COMPANY#", "Northwind");
            replacements.AddReplacement("#SYSPECTRNAME#", Globals.SyspectrName);
            replacements.AddReplacement("#BLUECON#", Globals.BlueConName);
            replacements.AddReplacement("#HOMEURI#", "https://www.northwind.example/");
            replacements.AddReplacement("#PRODUCTNAME#", Globals.ProductName);
            replacements.Finish();
            AppResourceManager.SetReplacements(replacements);        
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Globals must be ready before the instance check, because that check's log and
            // shutdown path may rely on it.
            Globals.Init();

            if (!SingleInstance.IsFirstInstanceOfApplication(writePidFile: false))
            {
                Internals.Log?.Warning("Another instance of this application is running: this instance will be shut down");
                SafeShutdown();
                return;
            }

            // The culture is set before the main window is created, so its resources load in the
            // chosen language.
            InitLanguage();

            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            // The application exits when the main window closes, not when the last window closes.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            initWorker.DoWork += InitWorker_DoWork;
            // Package loading runs on a worker thread while DISM starts and the window opens, so
            // the window can show progress through InitPercent.
            initWorker.RunWorkerAsync();
            DismApi.Initialize(DismLogLevel.LogErrorsWarningsInfo);
            wnd = new MainWindow();
            wnd.Show();


        }

        ~App()
        {
            Microsoft.Dism.DismApi.Shutdown();
        }

        private static List<string> BaseApplicationNameCandidates = new List<string>{ "DiskImage", "SafeErase" };


        /// <summary>
        /// Builds the package list in three steps: it picks a zip folder, collects licence entries
        /// from cfg files, then parses each zip. The finally block sets InitPercent to 100 even
        /// when an exception ends the work early.
        /// </summary>
        private void InitWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                // Clears the shared package and licence lists before they are filled again.
                PEHelper.ClearAll();
                LogClass.InitLogging("Northwind");
                LogClass.WriteToLog("Version: " + Globals.ProductVersion);
                // Folder choice: "zips" if it exists, otherwise the two-letter UI language folder
                // such as "de", otherwise the executable's own folder.
                var path = Path.Combine(Constants.EntryAssemblyLocation, "zips");
                if (!Directory.Exists(path))
                {
                    path = Path.Combine(Constants.EntryAssemblyLocation, System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                    if (!Directory.Exists(path))
                    {
                        path = Path.Combine(Constants.EntryAssemblyLocation);
                    }
                }
                // Licence sources are appended in order: language-folder cfg files, then "zips"
                // cfg files, then the single root ooregman.cfg.
                var files = Directory.GetFiles(path, "*.zip").ToList();
                if (Directory.Exists(Path.Combine(Constants.EntryAssemblyLocation, System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)))
                {
                    var cfgfiles = Directory.GetFiles(Path.Combine(Constants.EntryAssemblyLocation, System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName), "*.cfg");
                    foreach (var cfgfile in cfgfiles)
                    {
                        PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(cfgfile));
                    }
                }

                if(Directory.Exists(Path.Combine(Constants.EntryAssemblyLocation, "zips")))
                {
                    var cfgfiles = Directory.GetFiles(Path.Combine(Constants.EntryAssemblyLocation, "zips"), "*.cfg");
                    foreach (var cfgfile in cfgfiles)
                    {
                        PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(cfgfile));
                    }

                }

                if (File.Exists(Path.Combine(Constants.EntryAssemblyLocation, "ooregman.cfg")))
                {
                    PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(Path.Combine(Constants.EntryAssemblyLocation, "ooregman.cfg")));
                }



                int i = 0;
                foreach (var file in files)
                {
                    i++;
                    // Progress is counted per file started; with 3 files, i=1 gives 33.33 → 33 and
                    // i=2 gives 66.67 → 67. With no files the loop is skipped and the finally
                    // block gives 100.
                    InitPercent = Convert.ToInt32((i / (double)files.Count) * 100);
                    var oopckg = PEHelper.ParseZipFile(file);
                    // A package is kept only if parsing returns a result and its dependencies
                    // check out.
                    if (oopckg != null)
                    {
                        if(PEHelper.CheckDependencies(oopckg))
                        {
                            PEHelper.OOPCKGS.Add(oopckg);
                            if (oopckg.NeedLicence)
                            {
                                // Licence matching is only attempted for packages that need a
                                // licence, have an XML licence and have no "PXE" in their name.
                                foreach (var licence in PEHelper.CfgLicenses)
                                {
                                    if (oopckg.XmlLicence != null)
                                    {
                                        if (!oopckg.Name.Contains("PXE"))
                                        {
                                            var newlicence = licence;
                                            try
                                            {
                                                // CheckLicense may replace the entry through ref; a
                                                // false result or any exception moves on to the next
                                                // cfg licence.
                                                if (!PEHelper.CheckLicense(oopckg, ref newlicence))
                                                {
                                                    continue;
                                                }
                                            }
                                            catch
                                            {
                                                continue;
                                            }

                                            // A matched licence takes version, product and sub key
                                            // from the package's first licence entry before it is
                                            // appended and the package is marked valid.
                                            newlicence.Version = oopckg.Licenses[0].Version;
                                            newlicence.Product = oopckg.Licenses[0].Product;
                                            newlicence.SubKey = oopckg.Licenses[0].SubKey;
                                            oopckg.Licenses.Add(newlicence);
                                            oopckg.LicenseValid = true;
                                        }
                                    }

                                }
                            }
                        }

                    }
                }
            }
            finally
            {
                InitPercent = 100;
            }

        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Shows a localized error box, then logs the exception and only its direct inner
            // exception.
            MessageBox.Show(global::MelsaRa.BuildPE.WinApp.Properties.Resources.ErrorOccured, global::MelsaRa.BuildPE.WinApp.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            LogClass.LogException(e.Exception);
            if (e.Exception.InnerException != null)
            {
                LogClass.LogException(e.Exception.InnerException);
            }
        }

        public void SafeShutdown()
        {
            Internals.Log?.Info("Initiating safe app shutdown");
            // The single-instance registration is released before Shutdown, so a later start is
            // not treated as a second instance.
            SingleInstance.DeInitialize();
            Shutdown();
        }
    }
}
