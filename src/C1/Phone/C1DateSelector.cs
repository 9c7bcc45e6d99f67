/*
 * A date picker control that shows year, month and day as three looping lists from its template
 * and keeps them in step with the SelectedDate dependency property. OnApplyTemplate finds the
 * three parts and fills each one. OnAfterApplyTemplate then orders them into Grid columns by the
 * culture's short date pattern, hides lists the edit format leaves out, and pushes SelectedDate
 * into the selected indices. When the user picks an item, the handler records the year or month,
 * resizes the day list and builds a new SelectedDate from the three indices. The
 * _updatingSelection flag stops selection changes made by code from writing back into
 * SelectedDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Globalization;
using System.ComponentModel;

namespace C1.Phone
{
	/// <summary>
	/// All three parts are fetched as required, so a template without any one of them makes
	/// OnApplyTemplate throw outside design mode.
	/// </summary>
	[TemplatePart(Name = YearsListElementName, Type = typeof(C1LoopingList))]
	[TemplatePart(Name = MonthsListElementName, Type = typeof(C1LoopingList))]
	[TemplatePart(Name = DaysListElementName, Type = typeof(C1LoopingList))]
	[StyleTypedProperty(Property = "ItemStyle", StyleTargetType = typeof(C1LoopingListItem))]
	public class C1DateSelector : Control, ILoopingListGroupOwner
	{
#region Private members
		internal const string YearsListElementName = "YearsList";
		internal const string MonthsListElementName = "MonthsList";
		internal const string DaysListElementName = "DaysList";
		/// <summary>
		/// Reused for every month: UpdateDays grows or shrinks it in place, so the days list keeps
		/// the same bound source.
		/// </summary>
		private ObservableCollection<DayItem> _daysSource = new ObservableCollection<DayItem>();
		private ObservableCollection<MonthItem> _monthSource = new ObservableCollection<MonthItem>();
		/// <summary>
		/// _month and _year give the month whose day count UpdateDays uses. They start at 1 so
		/// DaysInMonth gets a valid month and year before any date is set.
		/// </summary>
		private int _month = 1;
		private int _year = 1;
		/// <summary>
		/// The culture last applied. UpdateCulture compares against it to skip repeat work, and
		/// UpdateMonthNames also records it.
		/// </summary>
		private CultureInfo _lastCulture;
		/// <summary>
		/// True while code sets SelectedIndex values, so the three selection handlers return
		/// without rebuilding SelectedDate.
		/// </summary>
		private bool _updatingSelection;
		/// <summary>
		/// The last format given to UpdateEditMode, applied again each time OnAfterApplyTemplate
		/// runs.
		/// </summary>
		private string _dateFormat = "d";
		private IList<C1LoopingList> _lists = new List<C1LoopingList>();

        #region Dependency Properties
		public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate",
			typeof(DateTime), typeof(C1DateSelector), new PropertyMetadata(OnSelectedDatePropertyChanged));

		public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register("ItemStyle",
			typeof(Style), typeof(C1DateSelector), null);

		/// <summary>
		/// FirstYear (default 1) and LastYear (default 4000) bound the years list. A year's index
		/// in that list is year minus FirstYear.
		/// </summary>
		public static readonly DependencyProperty FirstYearProperty = DependencyProperty.Register("FirstYear",
			typeof(int), typeof(C1DateSelector), new PropertyMetadata(1, OnFirstYearPropertyChanged));

		public static readonly DependencyProperty LastYearProperty = DependencyProperty.Register("LastYear",
			typeof(int), typeof(C1DateSelector), new PropertyMetadata(4000, OnLastYearPropertyChanged));
		#endregion
#endregion

		public C1DateSelector()
		{
			this.DefaultStyleKey = typeof(C1DateSelector);
			// Setting SelectedDate here runs its change callback before any template exists.
			// _isLoaded is still false, so only _year, _month and the day items are set up.
			SetCustomDefaultValues();
		}

		#region Public properties
        /// <summary>
        /// Gets or sets the date and time value of the currently selected date.
        /// </summary>
		[TypeConverter(typeof(DateTimeTypeConverter))]
		public DateTime SelectedDate
		{
			get
			{
				return (DateTime)GetValue(SelectedDateProperty);
			}
			set
			{
				SetValue(SelectedDateProperty, value);
			}
		}

        /// <summary>
        /// Gets or sets the first year available to be selected.
        /// </summary>
		public int FirstYear
		{
			get
			{
				return (int)GetValue(FirstYearProperty);
			}
			set
			{
                SetValue(FirstYearProperty, value);
			}
		}
        /// <summary>
        /// Gets or sets the last year available to be selected.
        /// </summary>
		public int LastYear
		{
			get
			{
				return (int)GetValue(LastYearProperty);
			}
			set
			{
                SetValue(LastYearProperty, value);
			}
		}
        /// <summary>
        /// Gets or sets the style that is used when rendering each item in the control.
        /// </summary>
        public Style ItemStyle
        {
            get
            {
                return (Style)GetValue(ItemStyleProperty);
            }
            set
            {
                SetValue(ItemStyleProperty, value);
            }
        }
		#endregion

		#region Static methods & Callbacks
		private static void OnSelectedDatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var selector = d as C1DateSelector;
			DateTime oldValue = (DateTime)e.OldValue;
			selector.OnSelectedDateChanged(oldValue);
		}

		private static void OnFirstYearPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var selector = d as C1DateSelector;
			int oldValue = (int)e.OldValue;
			selector.OnFirstYearChanged(oldValue);
		}

		private static void OnLastYearPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var selector = d as C1DateSelector;
			int oldValue = (int)e.OldValue;
			selector.OnLastYearChanged(oldValue);
		}
		#endregion
		#region Set default values
		private void SetCustomDefaultValues()
		{
			SelectedDate = DateTime.Today;
			// On each Loaded event, UpdateCulture reorders the lists and refreshes names if the
			// culture differs from the last one applied.
			this.Loaded += (s, e) =>
			{
				UpdateCulture();
			};
		}
        #endregion
		#region Private properties
		internal void UpdateCulture()
		{
			// Runs only after a successful template load, only for a visible control, and only
			// when the culture changed. A null _lastCulture counts as changed.
			if (_isLoaded && !Culture.Equals(_lastCulture) && this.Visibility == System.Windows.Visibility.Visible)
			{
				_lastCulture = Culture;
				// repeat the flow of template methods so order will be calculated again
				OnAfterApplyTemplate();
				UpdateMonthNames();
				UpdateDays();
			}
		}

		internal void UpdateEditMode(string dateFormat)
		{
			_dateFormat = dateFormat;
			if (_elementDaysList != null)
			{
                // Days are hidden for the "Y"/"y" standard format or for any longer custom format
                // without a 'd', such as "MM/yyyy". A single-letter format like "d" keeps them
                // visible.
                if(dateFormat == "Y" || dateFormat == "y" || (dateFormat.Length > 1 && !dateFormat.Contains("d")))
                {
                    _elementDaysList.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    _elementDaysList.Visibility = System.Windows.Visibility.Visible;
                }
			}
            if(_elementYearsList != null)
            {
                // Years are hidden for the "M"/"m" standard format or for a longer custom format
                // without a 'y', such as "dd MMM".
                if(dateFormat == "M" || dateFormat == "m" || (dateFormat.Length > 1 && !dateFormat.Contains("y")))
                {
                    _elementYearsList.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    _elementYearsList.Visibility = System.Windows.Visibility.Visible;
                }
            }
            if(_elementMonthsList != null)
            {
                // Only a multi-character format without an uppercase 'M' hides months. The check
                // is case-sensitive, so "dd/mm" hides them.
                if(dateFormat.Length > 1 && !dateFormat.Contains("M"))
                {
                    _elementMonthsList.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    _elementMonthsList.Visibility = System.Windows.Visibility.Visible;
                }
            }
		}

		private void OnAfterApplyTemplate()
		{
			int position = 0;
			// Uppercased so that pattern letters match 'Y', 'M' and 'D'. For example, "M/d/yyyy"
			// becomes "M/D/YYYY", giving months column 0, days column 1 and years column 2.
			string shortDatePatternMarks = Culture.DateTimeFormat.ShortDatePattern.ToUpperInvariant();
			char[] patternCharacters = new char[3] { 'Y', 'M', 'D'};
			// Positions must line up with patternCharacters: Y with years, M with months, D with
			// days.
			FrameworkElement[] lst = new FrameworkElement[3] { _elementYearsList, _elementMonthsList, _elementDaysList };
			var orderedList = GetSelectorsOrderedByCulturePattern(shortDatePatternMarks, patternCharacters, lst);
			foreach (var element in orderedList)
			{
				Grid.SetColumn(element, position++);
			}
			UpdateEditMode(_dateFormat);
			// Runs after the columns and visibility are set, so the lists show the current date in
			// their new layout.
			UpdateSelectionInLists();
		}


		private CultureInfo Culture
		{
			get
			{
				return C1TimeSelector.GetCulture(this);
			}
		}

		private void InitializeDaysListPart()
		{
			AddToGroup(_elementDaysList);
			_elementDaysList.IsVirtualizing = true;
			_elementDaysList.ItemsSource = _daysSource;
			_elementDaysList.SelectionChanged += new SelectionChangedEventHandler(OnDaysListSelectionChanged);
			UpdateDays();
		}

		private void InitializeMonthsListPart()
		{
			AddToGroup(_elementMonthsList);
			_elementMonthsList.ItemsSource = _monthSource;
			UpdateMonths();
			// Months are filled before the handler is attached. Days attach first, but their
			// clamping in UpdateDays is guarded by _updatingSelection.
			_elementMonthsList.SelectionChanged += new SelectionChangedEventHandler(OnMonthsListSelectionChanged);
		}

		private void InitializeYearsListPart()
		{
			AddToGroup(_elementYearsList);
			_elementYearsList.IsVirtualizing = true;
			UpdateYears();
			_elementYearsList.SelectionChanged += new SelectionChangedEventHandler(OnYearsListSelectionChanged);
		}

		private void OnYearsListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_updatingSelection)
				return;
			if (_elementYearsList.SelectedItem != null)
			{
				// A null selection keeps the previous _year.
				_year = (_elementYearsList.SelectedItem as YearItem).YearNumber;
			}
			// UpdateDays runs first so the day list fits the new year and month. For example, day
			// 31 moved to a non-leap February is clamped to index 27, and UpdateSelectedDate then
			// builds Feb 28.
			UpdateDays();
			UpdateSelectedDate();
		}

		private void OnMonthsListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_updatingSelection)
				return;
			if (_elementMonthsList.SelectedItem != null)
			{
				_month = (_elementMonthsList.SelectedItem as MonthItem).Month;
			}
			UpdateDays();
			UpdateSelectedDate();
		}

		/// <summary>
		/// A day change never alters list lengths, so only the date is rebuilt.
		/// </summary>
		private void OnDaysListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_updatingSelection)
				return;
			UpdateSelectedDate();
		}

		#region Updates and notifications
		private void OnFirstYearChanged(int oldValue)
		{
			UpdateYears();
			UpdateSelectionInLists();
		}

		private void OnLastYearChanged(int oldValue)
		{
			UpdateYears();
			UpdateSelectionInLists();
		}

		private void OnSelectedDateChanged(DateTime oldValue)
		{
			// _year and _month are taken from the new date before UpdateDays, so the day count
			// matches before the indices are set.
			_year = SelectedDate.Year;
			_month = SelectedDate.Month;
			UpdateCulture();
			UpdateDays();
			UpdateSelectionInLists();
		}

		private void UpdateSelectionInLists()
		{
			if (_isLoaded)
			{
				_updatingSelection = true;
				// Clamps to the year range without changing SelectedDate. With FirstYear 1900 and
				// LastYear 2100, the year 2150 selects index 200, which is 2100.
				_elementYearsList.SelectedIndex = Math.Max(FirstYear, Math.Min(LastYear, SelectedDate.Year)) - FirstYear;
				_elementMonthsList.SelectedIndex = SelectedDate.Month - 1;
				// Relies on the day list already holding this month's days, which
				// OnSelectedDateChanged ensures by calling UpdateDays first.
				_elementDaysList.SelectedIndex = SelectedDate.Day - 1;
				_updatingSelection = false;
			}
		}
		private void UpdateSelectedDate()
		{
			// _isLoaded is true only when all three lists were found, so each list reference is
			// non-null here.
			if(_isLoaded && _elementYearsList.SelectedIndex >= 0 && _elementMonthsList.SelectedIndex >= 0 && _elementDaysList.SelectedIndex >= 0)
			{
				// The year is index plus FirstYear: index 124 with FirstYear 1900 gives 2024.
				// Setting SelectedDate re-enters OnSelectedDateChanged, which syncs the lists
				// again under the guard.
				SelectedDate = new DateTime(_elementYearsList.SelectedIndex + FirstYear, _elementMonthsList.SelectedIndex + 1, _elementDaysList.SelectedIndex + 1);
			}
		}
		// The LINQ you can see below is determining is the order in which the lists will be loaded using the standard culture date pattern.
		// It's result is a "functional" string, something like "*M-D*Y" that helps defining the correct order the user prefers.
		private static IEnumerable<FrameworkElement> GetSelectorsOrderedByCulturePattern(string pattern, char[] patternCharacters, FrameworkElement[] selectors)
		{
			if (pattern == null)
				throw new ArgumentNullException("pattern");
			if (patternCharacters == null)
				throw new ArgumentNullException("patternCharacters");
			if (selectors == null)
				throw new ArgumentNullException("selectors");
			if (patternCharacters.Length != selectors.Length)
				throw new ArgumentException("Arrays must contain the same number of elements.");

			List<KeyValuePair<int, FrameworkElement>> indexPatternPosition = new List<KeyValuePair<int, FrameworkElement>>(patternCharacters.Length);
			for (int i = 0; i < patternCharacters.Length; i++)
			{
				// IndexOf finds the first occurrence. For "YYYY-MM-DD" the keys are Y 0, M 5 and D
				// 8; a letter not in the pattern gets -1.
				indexPatternPosition.Add(new KeyValuePair<int, FrameworkElement>(pattern.IndexOf(patternCharacters[i]), selectors[i]));
			}

			// Entries with -1 and null lists are dropped, so a missing letter or part simply gets
			// no column.
			return
				(from p in indexPatternPosition
				where -1 != p.Key
				orderby p.Key
				select p.Value)
				.Where(s => null != s);
		}

		private void UpdateYears()
		{
			if (_elementYearsList != null)
			{
				// The range is inclusive, holding LastYear - FirstYear + 1 items; 1 to 4000 gives
				// 4000. LastYear below FirstYear - 1 makes the count negative, and
				// Enumerable.Range throws.
				_elementYearsList.ItemsSource = Enumerable.Range(FirstYear, LastYear - FirstYear + 1).Select(i => new YearItem(i));
			}
		}

		private void UpdateMonths()
		{
			// "D2" pads to two digits when the pattern has "MM" (3 shows as "03"). Otherwise "N0"
			// shows "3".
			string format = (Culture.DateTimeFormat.ShortDatePattern.ToUpperInvariant().Contains("MM")) ? "D2" : "N0";
			_monthSource.Clear();
			for (int i = 1; i < 13; i++)
			{
				_monthSource.Add(new MonthItem(i, format));
			}
			UpdateMonthNames();
		}

		private void UpdateMonthNames()
		{
			if (_elementMonthsList != null)
			{
				// Recording the culture here lets a later UpdateCulture see it as already applied.
				_lastCulture = Culture;
				foreach (MonthItem item in _elementMonthsList.Items)
				{
					item.UpdateMonthName(_lastCulture);
				}
			}
		}

		private void UpdateDays()
		{
			// Same rule as months: "DD" in the pattern pads days to two digits.
			string format = (Culture.DateTimeFormat.ShortDatePattern.ToUpperInvariant().Contains("DD")) ? "D2" : "N0";

			int daysInMonth = DateTime.DaysInMonth(_year, _month);
			if (_daysSource.Count < daysInMonth)
			{
				// Adds only the missing days, so going from 28 to 31 appends 29, 30 and 31.
				for (int i = _daysSource.Count; i < daysInMonth; i++)
					_daysSource.Add(new DayItem(i + 1, format));
			}
			else if (daysInMonth < _daysSource.Count)
			{
                // The selection is clamped before items are removed, so it never points past the
                // shortened list. A day index of 30 becomes 27 for a 28-day month. The clamp is not a
                // user's choice, so it does not write back into SelectedDate.
                bool updating = _updatingSelection;
                _updatingSelection = true;
                if (_elementDaysList != null)
				    _elementDaysList.SelectedIndex = Math.Min(_elementDaysList.SelectedIndex, daysInMonth - 1);
                _updatingSelection = updating;
				// Removes from the end, so going from 31 to 30 drops only day 31.
				for (int i = _daysSource.Count; i > daysInMonth; i--)
					_daysSource.RemoveAt(i - 1);
			}

			// days can include the name of the day if al least the whole week is in the month
			if (daysInMonth >= 7)
			{
				foreach (DayItem item in _daysSource)
				{
					// A day that does not form a valid date for _year and _month gets an empty
					// name instead of throwing.
					try
					{
						DateTime tempDate = new DateTime(_year, _month, item.Day);
						item.DayName = Culture.DateTimeFormat.GetDayName(tempDate.DayOfWeek);
					}
					catch
					{
						item.DayName = "";
					}
				}
			}
		}

		private void AddToGroup(C1LoopingList list)
		{
			_lists.Add(list);
			// Links each list back to this selector through ILoopingListGroupOwner. Group then
			// exposes the same collection.
			list.GroupOwner = this;
		}

		public IList<C1LoopingList> Group
		{
			get
			{
				return _lists;
			}
		}
		#endregion
		#endregion

		internal bool _isLoaded = false;
		internal C1LoopingList _elementYearsList;
		internal C1LoopingList _elementMonthsList;
		internal C1LoopingList _elementDaysList;

		public override void OnApplyTemplate()
		{
			string errors = String.Empty;
			base.OnApplyTemplate();
			// Set before the parts are fetched and cleared when any part is missing, so the sync
			// methods run only with all three lists present.
			_isLoaded = true;

			#region Getting template children
			// A missing or wrongly typed part returns null and adds text to errors. That list's
			// setup is then skipped.
			_elementYearsList = GetTemplateChild<C1LoopingList>(YearsListElementName, true, ref errors);
			if (_elementYearsList != null)
			{
				InitializeYearsListPart();
			}
			_elementMonthsList = GetTemplateChild<C1LoopingList>(MonthsListElementName, true, ref errors);
			if (_elementMonthsList != null)
			{
				InitializeMonthsListPart();
			}
			_elementDaysList = GetTemplateChild<C1LoopingList>(DaysListElementName, true, ref errors);
			if (_elementDaysList != null)
			{
				InitializeDaysListPart();
			}
			#endregion

			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;
				//we apply the default style if the a control template hasn't been assigned
				if(this.Template == null)
				{
					return;
				}
				// Outside design mode a missing part throws. In design mode the failure is left
				// silent.
				if (!PlatformIndependent.IsInDesignMode(this))
				{
					// only throw an error is the validation did not fail
					throw new InvalidOperationException(string.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"Template cannot be applied to C1DateSelector.\nDetails: {0}",
					new object[] { errors }));
				}
				// otherwise we tried to apply a default style and it failed, and should not retry.
			}
			else
			{
				// Reached only when every part was found.
				OnAfterApplyTemplate();
			}
		}
		#region GetTemplateChild methods

		private T GetTemplateChild<T>(string childName, bool required, ref string errors)
			where T : class
		{
			// VerifyTemplateChild records an error when required and the child is absent or not a
			// T. The "as" cast then yields null.
			DependencyObject child = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors)
			where T : class
		{
			// Looks up a named entry in root's resources with the same required-part check as
			// template children.
			var resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static Storyboard GetTemplateChildResource(
			FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
		#endregion

	}

	class YearItem
	{
		public YearItem(int yearNumber)
		{
			YearNumber = yearNumber;
		}

		/// <summary>
		/// Read by the years selection handler to set _year.
		/// </summary>
		public int YearNumber { get; private set; }
	}

	class MonthItem : INotifyPropertyChanged
	{
		private string _monthName = "";

		public MonthItem(int monthNumber, string format)
		{
			Month = monthNumber;
			// MonthNumber is the display text; Month is the numeric value the months handler
			// copies into _month.
			MonthNumber = monthNumber.ToString(format);
		}

		public int Month { get; private set; }

		public string MonthNumber { get; private set; }

		public string MonthName
		{
			get
			{
				return _monthName;
			}
			private set
			{
				// Raises PropertyChanged only on an actual change, so refreshing with the same
				// culture sends no notification.
				if (_monthName != value)
				{
					_monthName = value;
					RaisePropertyChanged("MonthName");
				}
			}
		}

		public void UpdateMonthName(CultureInfo culture)
		{
			// Gives the culture's full month name for Month, where 1 is the first month.
			MonthName = culture.DateTimeFormat.GetMonthName(Month);
		}

		#region INotifyPropertyChanged Members

		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
	}

	class DayItem : INotifyPropertyChanged
	{
		private string _dayName = "";

		public DayItem(int dayNumber, string format)
		{
			Day = dayNumber;
			// The display text is formatted once at creation with the format in effect then.
			DayNumber = dayNumber.ToString(format);
		}

		public int Day { get; private set; }

		public string DayNumber { get; private set; }

		public string DayName
		{
			get
			{
				return _dayName;
			}
			// Set by UpdateDays with the culture's weekday name, or an empty string on failure.
			set
			{
				if (_dayName != value)
				{
					_dayName = value;
					RaisePropertyChanged("DayName");
				}
			}
		}

		#region INotifyPropertyChanged Members

		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
	}
}
