/*
 * Shows a small dialog window where the user picks a day of the week and a time of day, with a
 * meridian part only when the current culture's short time pattern uses designators. The picked
 * values live in private fields that the constructors set through InitilizingInfo and the Update*
 * step methods then change, each step ending in UpdateUi to redraw the matching labels. A step
 * button makes one step on Click, and while it is held its preview mouse-down handler stores a
 * target and sign that a 300 ms DispatcherTimer repeats until mouse-up. Callers construct it with
 * a day and time, set options such as DayDisabled before it loads, show it, then read Hour,
 * Minutes, Meridian, Day, Time, Schedule or DateTime. On load the window is placed relative to the
 * cursor, and a dragged window can be sent back to that spot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;

using Intel.EVLEVIA.Common.UI.Properties;
using Intel.EVLEVIA.Common.UI.ViewModels;
using Intel.EVLEVIA.Utils;

using Screen = System.Windows.Forms.Screen;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;

namespace Intel.EVLEVIA.Common.UI.Controls
{
    [DesignTimeVisible(false)]
    public partial class DayTimePickerView : ScalingWindow
    {
        #region Struct & Enum

        /// <summary>
        /// Pair of coordinates that holds the window's home position, in the same units as Left and
        /// Top, since it is assigned to them directly.
        /// </summary>
        private struct MousePoint
        {
            public double X;
            public double Y;
        }

        /// <summary>
        /// Selects which field the repeat timer steps; each step button's mouse-down handler sets
        /// it and _timer_Tick reads it.
        /// </summary>
        private enum TimeTarget
        {
            Day,
            Hour,
            Min,
            Meridian
        }

        #endregion Struct & Enum

        /// <summary>
        /// Repeat period in milliseconds for a held step button; the first repeat comes one period
        /// after the press, so a quick click yields only the Click step.
        /// </summary>
        private const int IntervalMils = 300;


        /// <summary>
        /// Shown hour: 0 to 23 in 24-hour mode, normally 1 to 12 when a meridian is shown, or -1
        /// for the empty value.
        /// </summary>
        private int _hour;
        /// <summary>
        /// Minute of the hour, kept in 0 to 59 by the modulo step in UpdateMinutes.
        /// </summary>
        private int _minutes;

        /// <summary>
        /// Index into _days; it starts at 0, the first entry of Days.
        /// </summary>
        private int _currentDay;
        /// <summary>
        /// Index into _meridians: 0 for the designator of midnight, 1 for that of noon, or -1 when
        /// no meridian is in use.
        /// </summary>
        private int _currentMeridian;

        /// <summary>
        /// Step size of the minute buttons; see MinuteIncrement for the values it accepts.
        /// </summary>
        private int _minuteIncrement;

        /// <summary>
        /// The culture's two designators, or null when either is empty or formatting fails; null
        /// forces 24-hour mode everywhere.
        /// </summary>
        private readonly List<string> _meridians;
        /// <summary>
        /// Copy of Days taken once in the constructor; day lookups by name and by index both use
        /// it.
        /// </summary>
        private readonly List<string> _days;

        /// <summary>
        /// When false, the result properties report unset values instead of the picked time; it
        /// starts true and only the IsSet setter changes it.
        /// </summary>
        private bool _isSet;

        /// <summary>
        /// Direction, +1 or -1, that the timer applies on each tick; written together with _target
        /// before the timer starts.
        /// </summary>
        private int _sign;
        private TimeTarget _target;
        /// <summary>
        /// Home position derived from the cursor on load; both move-back actions return the window
        /// here.
        /// </summary>
        private MousePoint _defaulLocation;

        /// <summary>
        /// Label border brush captured on load, restored on the hour, minute and meridian labels
        /// when their panel loses the mouse.
        /// </summary>
        private Brush _timeDefultBorderBrush;
        /// <summary>
        /// Drives press-and-hold repeats; as a DispatcherTimer its ticks run on the UI thread, so
        /// the handlers may touch controls.
        /// </summary>
        private readonly DispatcherTimer _timer;

        #region Constructors

        /// <summary>
        /// Sets defaults of 2:00, the first day, the first designator and a 5-minute step, detects
        /// designators and wires every handler; each overload below runs this first and then
        /// applies its arguments through InitilizingInfo.
        /// </summary>
        public DayTimePickerView()
        {
            InitializeComponent();

            _isSet = true;
            _hour = 2;
            _minutes = 0;
            _currentDay = 0;
            _currentMeridian = 0;
            _minuteIncrement = 5;
            Header = TextBlockTitle.Text;

            //try to extract meridians from system info
            string culturePrevMeridian, cultureNextMeridian;
            // Midnight and noon of today are formatted with the designator pattern, which yields
            // the morning and afternoon designators in that order, so index 0 means before noon
            // and 1 after.
            DateTime prevDt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            DateTime nextDt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);

            culturePrevMeridian = null;
            cultureNextMeridian = null;
            try
            {
                culturePrevMeridian = prevDt.ToString("tt");
                cultureNextMeridian = nextDt.ToString("tt");

                // An empty designator means the culture has none, so the picker falls back to
                // 24-hour mode.
                if (string.IsNullOrEmpty(culturePrevMeridian) || string.IsNullOrEmpty(cultureNextMeridian))
                {
                    _meridians = null;
                }
                else
                {
                    _meridians = new List<string> { culturePrevMeridian, cultureNextMeridian };
                }

            }
            catch (Exception ex)
            {
                // Any formatting failure is logged and treated like a culture without designators.
                _meridians = null;
                EvleviaLogger.Instance.Error("Couldn't get the Mederian Format. Error message: " + ex.Message);
            }

            // The lazy Days sequence is copied once so the list keeps a fixed order and count for
            // the index arithmetic in UpdateDay.
            _days = new List<string>();
            _days.AddRange(Days);

            // Created stopped; only a step button's mouse-down starts it.
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, IntervalMils) };
            _timer.Tick += _timer_Tick;

            StackPanelTitle.MouseLeftButtonDown += OnTitleMouseLeftButtonDown;

            Loaded += DayTimePickerView_Loaded;

            ButtonNextDay.Click += ButtonNextDay_Click;
            // Each step button gets three handlers: preview mouse-down arms the repeat timer,
            // Click makes the single step and preview mouse-up stops the timer. Preview events
            // tunnel before the button handles the press, so they still run.
            ButtonNextDay.PreviewMouseLeftButtonDown += ButtonNextDay_MouseDown;
            ButtonNextDay.PreviewMouseLeftButtonUp += ButtonNextDay_MouseUp;

            ButtonPrevDay.Click += ButtonPrevDay_Click;
            ButtonPrevDay.PreviewMouseLeftButtonDown += ButtonPrevDay_MouseDown;
            ButtonPrevDay.PreviewMouseLeftButtonUp += ButtonPrevDay_MouseUp;

            ButtonNextHour.Click += ButtonNextHour_Click;
            ButtonNextHour.PreviewMouseLeftButtonDown += ButtonNextHour_MouseDown;
            ButtonNextHour.PreviewMouseLeftButtonUp += ButtonNextHour_MouseUp;

            ButtonPrevHour.Click += ButtonPrevHour_Click;
            ButtonPrevHour.PreviewMouseLeftButtonDown += ButtonPrevHour_MouseDown;
            ButtonPrevHour.PreviewMouseLeftButtonUp += ButtonPrevHour_MouseUp;

            ButtonNextMinute.Click += ButtonNextMinute_Click;
            ButtonNextMinute.PreviewMouseLeftButtonDown += ButtonNextMinute_MouseDown;
            ButtonNextMinute.PreviewMouseLeftButtonUp += ButtonNextMinute_MouseUp;

            ButtonPrevMinute.Click += ButtonPrevMinute_Click;
            ButtonPrevMinute.PreviewMouseLeftButtonDown += ButtonPrevMinute_MouseDown;
            ButtonPrevMinute.PreviewMouseLeftButtonUp += ButtonPrevMinute_MouseUp;

            ButtonNextMeridian.Click += ButtonNextMeridian_Click;
            ButtonNextMeridian.PreviewMouseLeftButtonDown += ButtonNextMeridian_MouseDown;
            ButtonNextMeridian.PreviewMouseLeftButtonUp += ButtonNextMeridian_MouseUp;

            ButtonPrevMeridian.Click += ButtonPrevMeridian_Click;
            ButtonPrevMeridian.PreviewMouseLeftButtonDown += ButtonPrevMeridian_MouseDown;
            ButtonPrevMeridian.PreviewMouseLeftButtonUp += ButtonPrevMeridian_MouseUp;

            ButtonMoveToDefault.Click += ButtonMoveToDefault_Click;

            ButtonDone.Click += ButtonDone_Click;
            ButtonCancel.Click += ButtonCancel_Click;

            // Hovering a panel shows its step buttons and inverts its label's colors; leaving it
            // reverses both.
            StackPanelHour.MouseEnter += StackPanelHour_MouseEnter;
            StackPanelHour.MouseLeave += StackPanelHour_MouseLeave;

            StackPanelMinute.MouseEnter += StackPanelMinute_MouseEnter;
            StackPanelMinute.MouseLeave += StackPanelMinute_MouseLeave;

            StackPanelMeridian.MouseEnter += StackPanelMeridian_MouseEnter;
            StackPanelMeridian.MouseLeave += StackPanelMeridian_MouseLeave;

            // Step buttons start hidden and appear only while the mouse is over their panel.
            ButtonPrevHour.Visibility = Visibility.Hidden;
            ButtonNextHour.Visibility = Visibility.Hidden;

            ButtonPrevMinute.Visibility = Visibility.Hidden;
            ButtonNextMinute.Visibility = Visibility.Hidden;

            ButtonPrevMeridian.Visibility = Visibility.Hidden;
            ButtonNextMeridian.Visibility = Visibility.Hidden;

            DataContext = new DayTimePickerViewModel();
        }

        /// <summary>
        /// Displays time-view based on <paramref name="time"/>
        ///  (Hour value can be stepped to an empty value [MinuteIncrement])
        /// </summary>
        /// <param name="title">the view Title</param>        
        /// <param name="day">the day to display</param>
        /// <param name="time">the time to display</param>
        public DayTimePickerView(string title, string day, TimeSpan time, bool isEmptyValueEnabled)
            : this()
        {
            // Only the hours and minutes of the span are used, placed on today's date; seconds and
            // any whole days are dropped, and the year is never 1, so this never yields the empty
            // value.
            var dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, time.Hours, time.Minutes,
                                  0);
            InitilizingInfo(title, day, dt, isEmptyValueEnabled);
        }

        /// <summary>
        /// Displays time-view based on <paramref name="time"/>
        /// </summary>
        /// <param name="title">the view Title</param>        
        /// <param name="day">the day to display</param>
        /// <param name="time">the time to display</param>        
        public DayTimePickerView(string title, string day, TimeSpan time)
            : this()
        {
            // Same as above with the empty hour slot disabled.
            var dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, time.Hours, time.Minutes,
                                  0);
            InitilizingInfo(title, day, dt, false);
        }

        /// <summary>
        /// Displays time-view based on <paramref name="time"/>
        /// </summary>
        /// <param name="title">the view's Title</param>        
        /// <param name="day">the day to display</param>
        /// <param name="time">the time to display (year 1 means empty value)</param>

        public DayTimePickerView(string title, string day, DateTime time)
            : this()
        {
            // A year-1 time is read as the empty value, with the empty hour slot left disabled.
            InitilizingInfo(title, day, time, false);
        }

        /// <summary>
        /// Displays time-view based on <paramref name="time"/>  (Hour value set as empty value [MinuteIncrement])
        /// </summary>
        /// <param name="title">the view's Title</param>        
        /// <param name="day">the day to display</param>
        /// <param name="time">the time to display (year 1 means empty value)</param>
        public DayTimePickerView(string title, string day, DateTime time, bool isEmptyValueEnabled)
            : this()
        {
            InitilizingInfo(title, day, time, isEmptyValueEnabled);
        }


        /// <summary>
        /// displays time view with an empty time value (Hour value set as empty value [MinuteIncrement])
        /// </summary>
        /// <param name="title">the view's title</param>        
        /// <param name="day">the day to display</param>
        public DayTimePickerView(string title, string day, bool isEmptyValueEnabled)
            : this()
        {
            // Year 1 marks the empty value, so the hour starts as -1.
            var dt = new DateTime(1, 1, 1);
            InitilizingInfo(title, day, dt, isEmptyValueEnabled);
        }

        #endregion Constructors

        /// <summary>
        /// Applies title, day and time on top of the defaults; an unknown day name leaves the index
        /// at 0. Meridian mode is chosen by whether the culture's short time string of the given
        /// time contains either designator, so a culture that has designators but a 24-hour short
        /// pattern still gets 24-hour mode.
        /// </summary>
        private void InitilizingInfo(string title, string day, DateTime time, bool isEmptyValueEnabled)
        {
            Header = title;
            if (_days.Contains(day))
            {
                _currentDay = _days.IndexOf(day);
            }


            this.isEmptyValueEnabled = isEmptyValueEnabled;

            if (time.Year != 1)
            {
                _hour = time.Hour;
                _minutes = time.Minute;
                if (_meridians == null)
                {
                    IsMeridian = false;
                    _currentMeridian = -1;
                }
                else
                {
                    if (time.ToShortTimeString().ToUpper().Contains(_meridians[0].ToUpper()) ||
                        time.ToShortTimeString().ToUpper().Contains(_meridians[1].ToUpper()))
                    {
                        IsMeridian = true;

                        //check if mornning or evening
                        if (_hour > 12)
                        {
                            // Afternoon hours map down: 15 % 12 gives 3 with index 1; hour 12 is
                            // not caught here since the test is strictly greater.
                            _hour = _hour % 12;
                            _currentMeridian = _meridians.IndexOf(_meridians[1]);
                        }
                        else if (_hour == 0)
                        {
                            // Hour 0 is shown as 12 with the morning designator.
                            _hour = 12;
                            _currentMeridian = _meridians.IndexOf(_meridians[0]);
                        }
                        else
                        {
                            // Hours 1 to 12 keep their value and take the designator that the
                            // formatted string shows; 12:00 formats with the afternoon one, so
                            // noon gets index 1.
                            var temp = _meridians[0];
                            if (
                                time.ToShortTimeString().ToUpper().Contains(_meridians[1].ToUpper()))
                            {
                                temp = _meridians[1];
                            }
                            _currentMeridian = _meridians.IndexOf(temp);
                        }
                    }
                    else
                    {
                        IsMeridian = false;
                        _currentMeridian = -1;
                    }
                }
            }
            else
            {
                // Empty input: hour -1 and, in 12-hour mode, the morning designator; the hour
                // redraw here is repeated by the full refresh on load.
                _hour = -1;
                if (_meridians == null)
                {
                    IsMeridian = false;
                    _currentMeridian = -1;
                }
                else
                {
                    if (time.ToShortTimeString().ToUpper().Contains(_meridians[0].ToUpper()) ||
                        time.ToShortTimeString().ToUpper().Contains(_meridians[1].ToUpper()))
                    {
                        IsMeridian = true;

                        _currentMeridian = _meridians.IndexOf(_meridians[0]);
                    }
                    else
                    {
                        IsMeridian = false;
                        _currentMeridian = -1;
                    }
                }
                UpdateUi(false, true, false, false);
            }
        }

        #region Properties

        /// <summary>
        /// When true, the hour cycle includes an empty slot of -1 shown as dashes, and Hour and
        /// Minutes report distinct unset values.
        /// </summary>
        private bool isEmptyValueEnabled
        {
            get
            {
                return _isEmptyValueEnabled;
            }
            set
            {
                _isEmptyValueEnabled = value;
            }
        }

        private bool _isMeridian;
        private bool _isEmptyValueEnabled;

        /// <summary>
        /// Setting it also shows or collapses the meridian panel; without designators it is forced
        /// to false whatever is assigned.
        /// </summary>
        private bool IsMeridian
        {
            get
            {
                return _isMeridian;
            }
            set
            {
                if (_meridians == null)
                {
                    _isMeridian = false;
                }
                else
                {
                    _isMeridian = value;
                }
                if (_isMeridian)
                {
                    StackPanelMeridian.Visibility = Visibility.Visible;
                }
                else
                {
                    StackPanelMeridian.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Reads and writes the title text block directly, so it keeps no state of its own.
        /// </summary>
        public string Header
        {
            get
            {
                return TextBlockTitle.Text;
            }
            set
            {
                TextBlockTitle.Text = value;
            }
        }

        /// <summary>
        /// Read only in the load handler, so it must be set before the window loads; it hides the
        /// day step buttons, while the day itself still shows.
        /// </summary>
        public bool DayDisabled { get; set; }
        /// <summary>
        /// When true, wrapping the minutes past 0 in either direction also steps the hour the same
        /// way.
        /// </summary>
        public bool AutoUpdate { get; set; }

        /// <summary>
        /// Accepts only divisors of 60 so the minute cycle lands back on 0: 15 is kept, while 7
        /// leaves 60 % 7 = 4 and falls back to 5.
        /// </summary>
        public int MinuteIncrement
        {
            get
            {
                return _minuteIncrement;
            }
            set
            {
                // assign only values that will not lead to (illegal) 60 minutes
                _minuteIncrement = (60 % value == 0) ? value : 5;
            }
        }

        /// <summary>
        /// A caller clears it to mark the value as unset; the result properties then return their
        /// sentinel or empty results.
        /// </summary>
        public bool IsSet
        {
            get
            {
                return _isSet;
            }
            set
            {
                _isSet = value;
            }
        }

        /// <summary>
        /// Returns the shown hour, itself -1 for the empty value, or a sentinel when unset: -2 with
        /// the empty slot enabled, else -1, so only the enabled case keeps unset apart from empty.
        /// </summary>
        public int Hour
        {
            get
            {
                if (isEmptyValueEnabled)
                {
                    return (_isSet) ? _hour : -2;
                }
                return (_isSet) ? _hour : -1;
            }
        }

        /// <summary>
        /// When unset this gives -MinuteIncrement, such as -5 at the default step, with the empty
        /// slot enabled, and -1 otherwise.
        /// </summary>
        public int Minutes
        {
            get
            {
                if (isEmptyValueEnabled)
                {
                    return (_isSet) ? _minutes : (-1) * MinuteIncrement;
                }
                return (_isSet) ? _minutes : -1;
            }
        }

        /// <summary>
        /// Pads to two digits, so 5 gives 05; a dash when unset.
        /// </summary>
        public string MinutesFormatted
        {
            get
            {
                return (_isSet) ? String.Format("{0, 2:00}", _minutes) : "-";
            }
        }

        /// <summary>
        /// Null when no meridian is in use, empty when unset, else the selected designator;
        /// DateTime compares against this value.
        /// </summary>
        public string Meridian
        {
            get
            {
                if (_currentMeridian == -1)
                    return null;
                else
                {
                    return (_isSet) ? _meridians[_currentMeridian] : String.Empty;
                }
            }
        }

        /// <summary>
        /// Empty when unset, else the localized name at the current index.
        /// </summary>
        public string Day
        {
            get
            {
                return (_isSet) ? _days[_currentDay] : String.Empty;
            }
        }

        /// <summary>
        /// The hour is unpadded and minutes take two digits, so hour 3 and minute 5 give 3:05
        /// followed by a space and the designator, or in 24-hour mode 14:05 followed by a trailing
        /// space; empty when unset.
        /// </summary>
        public string Time
        {
            get
            {
                if (_currentMeridian == -1)
                {
                    return (_isSet) ? String.Format("{0}:{1, 2:00} ", _hour, _minutes) : String.Empty;
                }
                return (_isSet) ? String.Format("{0}:{1, 2:00} {2}", _hour, _minutes, _meridians[_currentMeridian]) : String.Empty;
            }
        }

        /// <summary>
        /// Day, then a comma and a space, then Time; empty when unset.
        /// </summary>
        public string Schedule
        {
            get
            {
                return (_isSet) ? String.Format("{0}, {1}", Day, Time) : String.Empty;
            }
        }

        /// <summary>
        /// Builds today's date with the picked time converted back to 24-hour, with kind Utc: hour
        /// 3 with the afternoon designator gives 15, and 12 with the morning one gives 0. The empty
        /// hour yields year 1, January, today's day number at midnight, matching the year-1
        /// convention the constructors read.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                DateTime dateTime = DateTime.Now;

                int hour = _hour;
                if (hour != -1)
                {
                    if (_meridians != null)
                    {
                        // When unset, Meridian is empty, so neither branch matches and the hour is
                        // used as it stands.
                        if (String.Equals(Meridian, _meridians[1], StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (hour < 12)
                            {
                                hour += 12;
                            }
                        }
                        else if (String.Equals(Meridian, _meridians[0], StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (hour == 12)
                            {
                                hour = 0;
                            }
                        }
                    }

                    return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, _minutes, 0, DateTimeKind.Utc);
                }


                return new DateTime(1, 1, dateTime.Day, 0, 0, 0);
            }
        }

        /// <summary>
        /// Seven localized names from resources, Sunday first; this order fixes the day indexes.
        /// </summary>
        public IEnumerable<string> Days
        {
            get
            {
                yield return Properties.Resources.Sunday_day;
                yield return Properties.Resources.Monday_day;
                yield return Properties.Resources.Tuesday_day;
                yield return Properties.Resources.Wednesday_day;
                yield return Properties.Resources.Thursday_day;
                yield return Properties.Resources.Friday_day;
                yield return Properties.Resources.Saturday_day;
            }
        }

        #endregion Properties

        /// <summary>
        /// Redraws only the labels whose flags are set. With the empty slot enabled the hour flag
        /// also redraws minute and meridian, as dashes for hour -1 or as values otherwise; the
        /// minute and meridian flags skip their redraw while the hour is -1, so the dashes stay.
        /// </summary>
        private void UpdateUi(bool updateDay, bool updateHour, bool updateMin, bool updateMeridian)
        {
            if (updateDay)
            {
                LabelDay.Content = _days[_currentDay];
            }

            if (updateHour)
            {
                if (isEmptyValueEnabled)
                {
                    if (_hour == -1)
                    {
                        LabelHour.Content = "-";
                        LabelMinute.Content = "-";
                        if (IsMeridian)
                        {
                            LabelMeridian.Content = "-";
                        }
                    }
                    else
                    {
                        LabelHour.Content = String.Format("{0, 2:00}", _hour);
                        LabelMinute.Content = MinutesFormatted;
                        if (IsMeridian)
                        {
                            LabelMeridian.Content = _meridians[_currentMeridian];
                        }
                    }
                }
                else
                {
                    LabelHour.Content = String.Format("{0, 2:00}", _hour);
                }
            }

            if (updateMin)
                if (_hour != -1)
                    LabelMinute.Content = MinutesFormatted;

            if (updateMeridian)
                if (_currentMeridian != -1 && _hour != -1)
                    LabelMeridian.Content = _meridians[_currentMeridian];
        }

        /// <summary>
        /// Steps the day with wraparound: going back from 0 the index is first raised to the count,
        /// so (7 - 1) % 7 = 6 gives the last day, and going forward from 6 gives 7 % 7 = 0.
        /// </summary>
        private void UpdateDay(int sign)
        {
            var daysCount = _days.Count;
            if (sign < 0 && _currentDay == 0)
            {
                _currentDay = daysCount;
            }
            _currentDay = (_currentDay + sign) % daysCount;
            _currentDay = Math.Max(0, _currentDay);
            UpdateUi(true, false, false, false);
        }

        /// <summary>
        /// Steps the hour with wraparound that suits the mode. In 12-hour mode the meridian flips
        /// between 11 and 12 as on a clock: 11 forward flips then becomes 12, 12 back flips then
        /// becomes 11, while 12 forward goes to 1 and 1 back to 12 without a flip. With the empty
        /// slot enabled, that 12/1 boundary passes through -1.
        /// </summary>
        private void UpdateHour(int sign)
        {
            if (IsMeridian)
            {
                if (_hour == 0)
                {
                    _hour = (sign < 0) ? 12 : 1;
                }
                if (!isEmptyValueEnabled)
                {
                    if ((_hour == 12 && sign > 0) || (_hour == 1 && sign < 0))
                    {
                        if (sign > 0)
                        {
                            _hour = 1;
                        }
                        else
                        {
                            _hour = 12;
                        }
                    }
                    else
                    {
                        if ((_hour == 11 && sign > 0) || (_hour == 12 && sign < 0))
                        {
                            UpdateMeridian();
                        }
                        // Modulo 13 rather than 12 lets 11 step up to 12, since 12 % 13 stays 12;
                        // the 12-to-1 step is handled above.
                        _hour = (_hour + sign) % 13;
                        _hour = Math.Max(0, _hour);
                    }
                }
                else
                {
                    if ((_hour == 12 && sign > 0) || (_hour == 1 && sign < 0))
                        _hour = -1;
                    else if (_hour == -1)
                    {
                        _hour = (sign < 0) ? 12 : 1;
                    }
                    else
                    {
                        if ((_hour == 11 && sign > 0) || (_hour == 12 && sign < 0))
                        {
                            UpdateMeridian();
                        }
                        _hour = (_hour + sign) % 13;
                        _hour = Math.Max(0, _hour);
                    }
                }
            }
            else
            {
                // 24-hour mode: from 0, back goes to 23, or to the empty slot when enabled, and
                // forward goes to 1.
                if (_hour == 0)
                {
                    if (!isEmptyValueEnabled)
                        _hour = (sign < 0) ? 23 : 1;
                    else
                        _hour = (sign < 0) ? -1 : 1;
                }
                else if (!isEmptyValueEnabled)
                {
                    // Plain wrap: 23 + 1 = 24, and 24 % 24 = 0.
                    _hour = (_hour + sign) % 24;
                }
                else
                {
                    // With the empty slot, 23 forward goes to -1; from -1, forward re-enters at 0
                    // and back at 23.
                    if ((_hour == 23 && sign > 0) || (_hour == 0 && sign < 0))
                        _hour = -1;
                    else if (_hour == -1)
                    {
                        _hour = (sign < 0) ? 23 : 0;
                    }
                    else
                    {
                        _hour = (_hour + sign) % 24;
                        _hour = Math.Max(0, _hour);
                    }
                }
            }
            UpdateUi(false, true, false, false);
        }

        /// <summary>
        /// updates the minutes by the (+/-)<paramref name="sign"/> * minuteIncrement 
        /// </summary>
        /// <param name="sign">specifies whether the counter should be incremented or decremented</param>
        private void UpdateMinutes(int sign)
        {
            // Going back from 0, minutes are first raised to 60 so the step lands on 60 minus the
            // increment, such as 55 at step 5; with AutoUpdate the hour also drops.
            if (_minutes == 0 && sign < 0)
            {
                _minutes = 60;
                if (AutoUpdate)
                {
                    UpdateHour(sign);
                }
            }
            else if (_minutes == 60 - _minuteIncrement && sign > 0 && AutoUpdate)
            {
                // Forward from the last step, such as 55 at step 5, wraps to 0 below, so with
                // AutoUpdate the hour advances first.
                UpdateHour(sign);
            }
            // Modulo 60 wraps the forward case; Math.Max keeps the result from going below 0.
            _minutes = (_minutes + _minuteIncrement * sign) % 60;
            _minutes = Math.Max(0, _minutes);
            UpdateUi(false, false, true, false);
        }

        /// <summary>
        /// Toggles between the two designators and does nothing in 24-hour mode. UpdateHour calls
        /// it at the 11/12 crossing, and both meridian buttons and the timer call it, so either
        /// button flips it.
        /// </summary>
        private void UpdateMeridian()
        {
            if (_currentMeridian != -1)
            {
                _currentMeridian = (_currentMeridian + 1) % 2;
                UpdateUi(false, false, false, true);
            }
        }

        /// <summary>
        /// Shows or hides a panel's two step buttons and highlights its label. The border takes the
        /// label's foreground on show and the brush captured on load on hide; then foreground and
        /// background swap through clones, so each enter and leave pair inverts and then restores
        /// the colors, which holds only while enters and leaves alternate.
        /// </summary>
        private void UpdateControlVisibility(Button btn1, Button btn2, Label lbl, Visibility visible)
        {
            btn1.Visibility = visible;
            btn2.Visibility = visible;
            lbl.BorderBrush = (visible == Visibility.Hidden) ? _timeDefultBorderBrush : lbl.Foreground;

            var temp = lbl.Foreground.Clone();
            lbl.Foreground = lbl.Background.Clone();
            lbl.Background = temp;
        }

        /// <summary>
        /// Switches to manual placement so that Left and Top take effect, derives a spot from the
        /// cursor, stores it as home and moves there.
        /// </summary>
        private void SetDefaultLocation()
        {
            WindowStartupLocation = WindowStartupLocation.Manual;

            // Get the mouse cursor screen position
            var loc = GetScreenCursorPosition();

            _defaulLocation = new MousePoint { X = loc.X, Y = loc.Y };
            MoveToDefaultLocation();
        }

        /// <summary>
        /// Jumps straight to home and hides the move-back button, which only appears after a drag
        /// away.
        /// </summary>
        private void MoveToDefaultLocation()
        {
            Left = _defaulLocation.X;
            Top = _defaulLocation.Y;
            ButtonMoveToDefault.Visibility = Visibility.Hidden;
        }

        private void MoveToDefaultLocationAnimated()
        {
            // The window moves at most one unit per axis per loop pass, with a 1 ms sleep between
            // passes, so a fractional offset left by a drag on a scaled display closes too.
            // The loop runs on the UI thread and ends with the pass that starts within one unit on
            // both axes: that pass lands on home, or as near as a scaled display's pixels allow.
            bool isFinish = false;
            double dx, dy;
            while (!isFinish)
            {
                dx = Left - _defaulLocation.X;
                dy = Top - _defaulLocation.Y;
                if (Math.Abs(dx) > 0.001)
                {
                    Left += ((dx < 0) ? 1 : (-1)) * Math.Min(1, Math.Abs(dx));
                }
                if (Math.Abs(dy) > 0.001)
                {
                    Top += ((dy < 0) ? 1 : (-1)) * Math.Min(1, Math.Abs(dy));
                }
                isFinish = Math.Abs(dx) <= 1 && Math.Abs(dy) <= 1;
                Thread.Sleep(1);
            }
            // Hidden again once home, as after an instant move.
            ButtonMoveToDefault.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Takes the cursor position, finds the first screen whose bounds contain it, with
        /// coordinates truncated to int, and shifts the point up and left by amounts scaled by that
        /// screen's working area over 96. A 1920 by 1040 working area gives factors 20 and about
        /// 10.83, so X drops by 700 and Y by the ceiling of 235.9, which is 236. A point on no
        /// screen is returned unshifted.
        /// </summary>
        private static Point GetScreenCursorPosition()
        {
            var loc = MouseUtilities.GetCursorPosition();

            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.Contains((int) loc.X, (int) loc.Y))
                {
                    var factorX = screen.WorkingArea.Width / 96.0;
                    var factorY = screen.WorkingArea.Height / 96.0;

                    loc.X -= Math.Ceiling(35 * factorX);
                    loc.Y -= Math.Ceiling(21.78 * factorY);

                    break;
                }
            }

            return loc;
        }

        #region Events

        /// <summary>
        /// Placement waits for load so the window's own Left and Top are set on a live window. The
        /// border brush is captured here, before any hover can swap colors, and the full refresh
        /// draws every label from the state the constructors set.
        /// </summary>
        private void DayTimePickerView_Loaded(object sender, RoutedEventArgs e)
        {
            SetDefaultLocation();

            if (DayDisabled)
            {
                ButtonNextDay.Visibility = Visibility.Hidden;
                ButtonPrevDay.Visibility = Visibility.Hidden;
            }

            _timeDefultBorderBrush = LabelHour.BorderBrush;
            UpdateUi(true, true, true, true);
        }

        private void OnTitleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            // DragMove returns once the button is released. Away from home, the "o" button can
            // send the window back.
            if (Left != _defaulLocation.X || Top != _defaulLocation.Y)
            {
                ButtonMoveToDefault.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog, which then returns true;
        /// the caller reads the result properties afterwards.
        /// </summary>
        private void ButtonDone_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with ShowDialog returning false.
            DialogResult = false;
        }

        private void ButtonMoveToDefault_Click(object sender, RoutedEventArgs e)
        {
            // Ctrl alone jumps home at once; any other modifier state, including Ctrl with Shift,
            // animates the move.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                MoveToDefaultLocation();
            }
            else
            {
                MoveToDefaultLocationAnimated();
            }
        }

        private void ButtonPrevDay_Click(object sender, RoutedEventArgs e)
        {
            UpdateDay(-1);
        }

        private void ButtonPrevDay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Arms the repeat timer to step back through days; ticks start one IntervalMils after
            // the press and mouse-up stops them, while the Click still adds its own single step on
            // release.
            _target = TimeTarget.Day;
            _sign = -1;
            _timer.Start();
        }

        private void ButtonPrevDay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonNextDay_Click(object sender, RoutedEventArgs e)
        {
            UpdateDay(1);
        }

        private void ButtonNextDay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Day;
            _sign = 1;
            _timer.Start();
        }

        private void ButtonNextDay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonPrevHour_Click(object sender, RoutedEventArgs e)
        {
            UpdateHour(-1);
        }

        private void ButtonPrevHour_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Hour;
            _sign = -1;
            _timer.Start();
        }

        private void ButtonPrevHour_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonNextHour_Click(object sender, RoutedEventArgs e)
        {
            UpdateHour(1);
        }

        private void ButtonNextHour_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Hour;
            _sign = 1;
            _timer.Start();
        }

        private void ButtonNextHour_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonPrevMinute_Click(object sender, RoutedEventArgs e)
        {
            UpdateMinutes(-1);
        }

        private void ButtonPrevMinute_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Min;
            _sign = -1;
            _timer.Start();
        }

        private void ButtonPrevMinute_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonNextMinute_Click(object sender, RoutedEventArgs e)
        {
            UpdateMinutes(1);
        }

        private void ButtonNextMinute_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Min;
            _sign = 1;
            _timer.Start();
        }

        private void ButtonNextMinute_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonNextMeridian_Click(object sender, RoutedEventArgs e)
        {
            UpdateMeridian();
        }

        private void ButtonNextMeridian_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void ButtonNextMeridian_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Meridian;
            // The sign has no effect for the meridian, since UpdateMeridian only toggles.
            _sign = 1;
            _timer.Start();
        }

        private void ButtonPrevMeridian_Click(object sender, RoutedEventArgs e)
        {
            UpdateMeridian();
        }

        private void ButtonPrevMeridian_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _target = TimeTarget.Meridian;
            // The previous button also stores sign 1, as the toggle has no direction.
            _sign = 1;
            _timer.Start();
        }

        private void ButtonPrevMeridian_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void StackPanelMeridian_MouseLeave(object sender, MouseEventArgs e)
        {
            // Each hover handler passes its own panel's buttons and label, so each panel's
            // highlight is independent.
            UpdateControlVisibility(ButtonPrevMeridian, ButtonNextMeridian, LabelMeridian, Visibility.Hidden);
        }

        private void StackPanelMeridian_MouseEnter(object sender, MouseEventArgs e)
        {
            UpdateControlVisibility(ButtonPrevMeridian, ButtonNextMeridian, LabelMeridian, Visibility.Visible);
        }

        private void StackPanelMinute_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateControlVisibility(ButtonPrevMinute, ButtonNextMinute, LabelMinute, Visibility.Hidden);
        }

        private void StackPanelMinute_MouseEnter(object sender, MouseEventArgs e)
        {
            UpdateControlVisibility(ButtonPrevMinute, ButtonNextMinute, LabelMinute, Visibility.Visible);
        }

        private void StackPanelHour_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateControlVisibility(ButtonPrevHour, ButtonNextHour, LabelHour, Visibility.Hidden);
        }

        private void StackPanelHour_MouseEnter(object sender, MouseEventArgs e)
        {
            UpdateControlVisibility(ButtonPrevHour, ButtonNextHour, LabelHour, Visibility.Visible);
        }

        /// <summary>
        /// Repeats the most recently armed step on each tick, using the _target and _sign written
        /// by the latest mouse-down.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            switch (_target)
            {
                case TimeTarget.Day:
                    UpdateDay(_sign);
                    break;

                case TimeTarget.Hour:
                    UpdateHour(_sign);
                    break;

                case TimeTarget.Min:
                    UpdateMinutes(_sign);
                    break;

                case TimeTarget.Meridian:
                    UpdateMeridian();
                    break;
            }
        }

        #endregion Events
    }
}
