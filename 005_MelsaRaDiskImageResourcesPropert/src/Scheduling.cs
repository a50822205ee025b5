namespace MelsaRa.DiskImage.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Scheduling {
        
        private static global::MelsaRa.Shared.Localization.CustomResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Scheduling() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::MelsaRa.Shared.Localization.CustomResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::MelsaRa.Shared.Localization.CustomResourceManager temp = new global::MelsaRa.Shared.Localization.CustomResourceManager("MelsaRa.DiskImage.Resources.Properties.Scheduling", typeof(Scheduling).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} hours.
        /// </summary>
        public static string Interval_Hours {
            get {
                return ResourceManager.GetString("Interval_Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} minutes.
        /// </summary>
        public static string Interval_Minutes {
            get {
                return ResourceManager.GetString("Interval_Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 hour.
        /// </summary>
        public static string Interval_OneHour {
            get {
                return ResourceManager.GetString("Interval_OneHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scheduled backups are not available in the portable version of #APPNAME#..
        /// </summary>
        public static string NotAvailableDialog_Scheduling_Portable {
            get {
                return ResourceManager.GetString("NotAvailableDialog_Scheduling_Portable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select.
        /// </summary>
        public static string PleaseSelectItems {
            get {
                return ResourceManager.GetString("PleaseSelectItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immediately.
        /// </summary>
        public static string Recurrence_Continuous_Immediate_Short {
            get {
                return ResourceManager.GetString("Recurrence_Continuous_Immediate_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to day(s).
        /// </summary>
        public static string Schedule_Days {
            get {
                return ResourceManager.GetString("Schedule_Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to hour(s).
        /// </summary>
        public static string Schedule_Recur_Hours {
            get {
                return ResourceManager.GetString("Schedule_Recur_Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to week(s).
        /// </summary>
        public static string Schedule_Weeks {
            get {
                return ResourceManager.GetString("Schedule_Weeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select all.
        /// </summary>
        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Friday.
        /// </summary>
        public static string WeekDay_Friday {
            get {
                return ResourceManager.GetString("WeekDay_Friday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monday.
        /// </summary>
        public static string WeekDay_Monday {
            get {
                return ResourceManager.GetString("WeekDay_Monday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saturday.
        /// </summary>
        public static string WeekDay_Saturday {
            get {
                return ResourceManager.GetString("WeekDay_Saturday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sunday.
        /// </summary>
        public static string WeekDay_Sunday {
            get {
                return ResourceManager.GetString("WeekDay_Sunday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thursday.
        /// </summary>
        public static string WeekDay_Thursday {
            get {
                return ResourceManager.GetString("WeekDay_Thursday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tuesday.
        /// </summary>
        public static string WeekDay_Tuesday {
            get {
                return ResourceManager.GetString("WeekDay_Tuesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wednesday.
        /// </summary>
        public static string WeekDay_Wednesday {
            get {
                return ResourceManager.GetString("WeekDay_Wednesday", resourceCulture);
            }
        }
    }
}
