/*
 * Provides a weekly backup schedule editor with one backup-strategy picker per weekday, and
 * re-raises any picker change as a bubbling SelectionChanged routed event. The WeekDays list
 * always stays in Sunday-to-Saturday order, and ScheduleWeekly converts between that list and a
 * ScheduleWeekly object. Init lays the days out in a grid, starting from the current culture's
 * first day of the week. The pickers exist from construction, so ScheduleWeekly works before Init.
 * They only appear on screen and report changes once Init has added them and wired their
 * callbacks.
 */
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls.SchedulingControl
{
    /// <summary>
    /// Interaction logic for WeeklyControl.xaml
    /// </summary>
    public partial class WeeklyControl : UserControl
    {
        /// <summary>
        /// Bubble routing lets any ancestor element handle a change without a reference to this
        /// control.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WeeklyControl));

        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Each day's picker calls this as its change callback, which InitOneWeekDay wires up.
        /// </summary>
        private void RaiseSelectionChangedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(WeeklyControl.SelectionChangedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// A day counts as scheduled when its strategy is non-null; all seven null gives false.
        /// </summary>
        public Boolean AtLeastOneDayScheduled
        {
            get
            {
                foreach (WeekDay weekDay in WeekDays)
                {
                    if (weekDay.BackupStrategy != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Indexes 0 to 6 are fixed to Sunday to Saturday whatever the display order. The getter
        /// builds a new object on each read. The setter pushes each day into its picker, so the
        /// value must be non-null.
        /// </summary>
        public ScheduleWeekly ScheduleWeekly
        {
            get
            {
                return new ScheduleWeekly()
                {
                    Sunday = WeekDays[0].BackupStrategy,
                    Monday = WeekDays[1].BackupStrategy,
                    Tuesday = WeekDays[2].BackupStrategy,
                    Wednesday = WeekDays[3].BackupStrategy,
                    Thursday = WeekDays[4].BackupStrategy,
                    Friday = WeekDays[5].BackupStrategy,
                    Saturday = WeekDays[6].BackupStrategy,
                };
            }
            set
            {
                WeekDays[0].BackupStrategy = value.Sunday;
                WeekDays[1].BackupStrategy = value.Monday;
                WeekDays[2].BackupStrategy = value.Tuesday;
                WeekDays[3].BackupStrategy = value.Wednesday;
                WeekDays[4].BackupStrategy = value.Thursday;
                WeekDays[5].BackupStrategy = value.Friday;
                WeekDays[6].BackupStrategy = value.Saturday;
            }
        }

        /// <summary>
        /// Sunday comes first so that a DayOfWeek number (Sunday = 0, Saturday = 6) can be used
        /// directly as an index here.
        /// </summary>
        private List<WeekDay> WeekDays = new List<WeekDay>()
        {
            new WeekDay(Scheduling.WeekDay_Sunday),
            new WeekDay(Scheduling.WeekDay_Monday),
            new WeekDay(Scheduling.WeekDay_Tuesday),
            new WeekDay(Scheduling.WeekDay_Wednesday),
            new WeekDay(Scheduling.WeekDay_Thursday),
            new WeekDay(Scheduling.WeekDay_Friday),
            new WeekDay(Scheduling.WeekDay_Saturday),
        };

        /// <summary>
        /// Pairs a localized day name with its picker, and BackupStrategy reads and writes straight
        /// through to the picker, so the picker is the only store of that day's value.
        /// </summary>
        private class WeekDay
        {
            public string Name { get; set; }
            public BackupStrategyControl BackupStrategyControl { get; set; }
            public ScheduledBackupStrategy? BackupStrategy
            {
                get { return BackupStrategyControl.BackupStrategy; }
                set { BackupStrategyControl.BackupStrategy = value; }
            }

            public WeekDay(string name)
            {
                Name = name;
                // Each day gets one picker for the control's whole life, and a later Init reuses
                // it.
                BackupStrategyControl = new BackupStrategyControl();                    
            }
        }

        public WeeklyControl()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // The cast gives 0 for Sunday through 6 for Saturday, the same numbering as WeekDays.
            int firstDayOffset = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // A second Init lays the same children out again.
            WeekDaysGrid.Children.Clear();

            // Modulo 7 wraps the week: with Monday first (offset 1), the seven calls use indexes
            // 1, 2, 3, 4, 5, 6 and then (1 + 6) % 7 = 0 for Sunday. The first four days fill rows
            // 0 to 3 of the left column.
            InitOneWeekDay((firstDayOffset + 0)%7, 0, 0);
            InitOneWeekDay((firstDayOffset + 1)%7, 1, 0);
            InitOneWeekDay((firstDayOffset + 2)%7, 2, 0);
            InitOneWeekDay((firstDayOffset + 3)%7, 3, 0);
                                      
            // The last three days fill rows 0 to 2 of the right column, leaving its fourth row
            // empty.
            InitOneWeekDay((firstDayOffset + 4)%7, 0, 1);
            InitOneWeekDay((firstDayOffset + 5)%7, 1, 1);
            InitOneWeekDay((firstDayOffset + 6)%7, 2, 1);
        }
        
        /// <summary>
        /// The column argument is logical; each logical column spans two grid columns, with the
        /// name at 2*column and the picker at 2*column + 1, so columns 0 and 1 map to grid columns
        /// 0-1 and 2-3.
        /// </summary>
        private void InitOneWeekDay(int index, int row, int column)
        {
            // Only the right-hand names get a 20-unit left margin, which separates them from the
            // left column's pickers.
            TextBlock weekDay = new TextBlock(){ Text = WeekDays[index].Name, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(column > 0 ? 20 : 0, 0, 10, 0) };  
            Grid.SetRow(weekDay, row);
            Grid.SetColumn(weekDay, 2*column);
            WeekDaysGrid.Children.Add(weekDay);

            // Assigning the callback replaces any earlier one, so a repeated Init still raises one
            // event per change.
            WeekDays[index].BackupStrategyControl.BackupStrategyChangedCallback = RaiseSelectionChangedEvent;
            WeekDays[index].BackupStrategyControl.Margin = new Thickness(0, 2, 0, 2);
            Grid.SetRow(WeekDays[index].BackupStrategyControl, row);
            Grid.SetColumn(WeekDays[index].BackupStrategyControl, 2*column + 1);
            // A WPF element can have only one parent, and re-adding the same picker works because
            // Init cleared the grid's children first.
            WeekDaysGrid.Children.Add(WeekDays[index].BackupStrategyControl);
        }
    }
}
