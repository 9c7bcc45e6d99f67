namespace C1.Phone
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Globalization;

    /// <summary>
    /// Represents a TimeSelector.
    /// </summary>
    [TemplatePart(Name = AMPMListElementName, Type = typeof(C1LoopingList))]
    [TemplatePart(Name = MinutesListElementName, Type = typeof(C1LoopingList))]
    [TemplatePart(Name = HoursListElementName, Type = typeof(C1LoopingList))]
    [System.Windows.StyleTypedProperty(Property = "ItemStyle", StyleTargetType = typeof(C1LoopingListItem))]
    public class C1TimeSelector : Control, ILoopingListGroupOwner
    {
        /// <summary>
        /// Represents the ID of the "Hours" part.
        /// </summary>
        internal const string HoursListElementName = "HoursList";

        /// <summary>
        /// Represents the ID of the "Minutes" part.
        /// </summary>
        internal const string MinutesListElementName = "MinutesList";

        /// <summary>
        /// Represents the ID of the "AM/PM" part.
        /// </summary>
        internal const string AMPMListElementName = "AMPMList";

        /// <summary>
        /// Represents a collection of lists that are in a group.
        /// </summary>
        private IList<C1LoopingList> _lists = new List<C1LoopingList>();

        /// <summary>
        /// Represents the last culture.
        /// </summary>
        private CultureInfo _lastCulture;

        /// <summary>
        /// Gets the culture of an element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The culture.</returns>
        internal static CultureInfo GetCulture(FrameworkElement element)
        {
            // Falls back to the thread culture when no element is given or when the language is
            // only the inherited en-US default.
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (element != null)
            {
                // Get the closest culture of an element, which has the Culture property set.
                XmlLanguage xmlLanguage = (XmlLanguage)element.GetValue(FrameworkElement.LanguageProperty);
                // An "en-us" tag that is neither set on this element nor on the root visual is
                // treated as the framework default, not a real choice, so the thread culture wins.
                if ((xmlLanguage.IetfLanguageTag.ToLower() == "en-us") &&
                    (element.ReadLocalValue(FrameworkElement.LanguageProperty) == DependencyProperty.UnsetValue))
                {
                    // The root visual counts only when it exists and has its own language set;
                    // otherwise the current culture is returned unchanged.
                    if ((Application.Current.RootVisual == null) ||
                        (Application.Current.RootVisual.ReadLocalValue(FrameworkElement.LanguageProperty) ==
                        DependencyProperty.UnsetValue))
                    {
                        return culture;
                    }
                }
                // This check comes after the tag was already read above, so a null language would
                // fail earlier rather than here.
                if (xmlLanguage != null)
                {
                    // A tag that cannot be turned into a culture falls back to en-US instead of
                    // failing the lookup.
                    try
                    {
                        culture = new CultureInfo(xmlLanguage.IetfLanguageTag);
                    }
                    catch (ArgumentException)
                    {
                        culture = new CultureInfo("en-us");
                    }
                }
            }

            return culture;
        }

        /// <summary>
        /// Updates lists culture.
        /// </summary>
        internal void UpdateCulture()
        {
            // Rebuilds the lists only once loaded, visible, and after the culture really changed,
            // so repeated Loaded events or time changes stay cheap.
            if (this._isLoaded && !this.Culture.Equals(this._lastCulture) && this.Visibility == System.Windows.Visibility.Visible)
            {
                // Stored before rebuilding so a change raised during the rebuild does not trigger
                // it again. The hours and AM/PM items follow the new culture's clock.
                this._lastCulture = this.Culture;
                this.UpdateHours();
                this.UpdateAMPM();
                this.OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Gets the culture of this C1TimeSelector.
        /// </summary>
        private CultureInfo Culture
        {
            get
            {
                return GetCulture(this);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectedTime"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register(
            "SelectedTime", 
            typeof(TimeSpan), 
            typeof(C1TimeSelector), 
            new PropertyMetadata(OnSelectedTimePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ItemStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register(
            "ItemStyle", 
            typeof(Style), 
            typeof(C1TimeSelector), 
            null);
        
        /// <summary>
        /// A value that indicates whether element is loaded.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Represents the "Hours" part of C1TimeSelector.
        /// </summary>
        internal C1LoopingList _elementHoursList;

        /// <summary>
        /// Represents the "Minutes" part of C1TimeSelector.
        /// </summary>
        internal C1LoopingList _elementMinutesList;

        /// <summary>
        /// Represents the "AM/PM" part of C1TimeSelector.
        /// </summary>
        internal C1LoopingList _elementAMPMList;

        /// <summary>
        /// Initializes a new instance of the C1TimeSelector class.
        /// </summary>
        public C1TimeSelector()
            : base()
        {
            this.DefaultStyleKey = typeof(C1TimeSelector);
            this.SetCustomDefaultValues();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal
        /// processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method 
        /// is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each missing or wrong part adds text here; an empty string at the end means the
            // template is usable.
            string invalidPartNamesSummary = string.Empty;
            
            base.OnApplyTemplate();
            // Set early so the part initializers and selection updates can run; cleared again
            // below if any part is invalid.
            this._isLoaded = true;

            // Template children (parts)
            this._elementHoursList = this.GetTemplateChild<C1LoopingList>(HoursListElementName, true, ref invalidPartNamesSummary);
            // Each part is set up only when found, so one missing part still lets the others wire
            // up before the error is reported.
            if (this._elementHoursList != null)
            {
                this.InitializeHoursListPart();
            }

            this._elementMinutesList = this.GetTemplateChild<C1LoopingList>(MinutesListElementName, true, ref invalidPartNamesSummary);
            if (this._elementMinutesList != null)
            {
                this.InitializeMinutesListPart();
            }

            this._elementAMPMList = this.GetTemplateChild<C1LoopingList>(AMPMListElementName, true, ref invalidPartNamesSummary);
            if (this._elementAMPMList != null)
            {
                this.InitializeAMPMListPart();
            }

            if (!string.IsNullOrEmpty(invalidPartNamesSummary))
            {
                // Keeps the selection code from touching lists that may be null.
                this._isLoaded = false;

                if (this.Template == null)
                {
                    // If no template has been set, do not bother about invalid template.
                    return;
                }

                // Design tools must still render the control, so a broken template only throws at
                // run time.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    // Report invalid template, except when in design mode.
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1TimeSelector.\nDetails: {0}",
                        invalidPartNamesSummary));
                }
            }
            else
            {
                // Only runs when all three parts exist, because it uses the AM/PM, hours and
                // minutes lists without null checks.
                this.OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Sets default values.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // Defaults to the current time of day, with seconds kept until a list selection
            // rebuilds the value.
            this.SelectedTime = DateTime.Now.TimeOfDay;

            // Update culture on each loading of this timepicker, if neccessary.
            this.Loaded += (a, b) =>
                {
                    this.UpdateCulture();
                };
        }

        /// <summary>
        /// Determines if this C1TimeSelector uses a 24-hour clock.
        /// </summary>
        private bool UsesTwentyFourHourClock
        { 
            get
            {
                 // The long time pattern contains "t" only when it shows an AM/PM designator; any
                 // other pattern counts as a 24-hour clock.
                 return !this.Culture.DateTimeFormat.LongTimePattern.Contains("t");
            }
        }

        /// <summary>
        /// Invoked after the <see cref="M:OnApplyTemplate()"/> method is called.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            // Hides the AM/PM list for 24-hour cultures; the hours list itself is rebuilt only in
            // the part initializers and on a culture change.
            this._elementAMPMList.Visibility = this.UsesTwentyFourHourClock ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            this.UpdateSelectionInLists();
        }

        /// <summary>
        /// Called when selected time is changed.
        /// </summary>
        /// <param name="oldValue">The old time value.</param>
        private void OnSelectedTimeChanged(TimeSpan oldValue)
        {
            // Checked on every time change so a culture switch since the last load is picked up
            // before the lists are updated.
            this.UpdateCulture();
            this.UpdateSelectionInLists();
        }
        
        /// <summary>
        /// Initializes the AM/PM part of C1TimeSelector.
        /// </summary>
        private void InitializeAMPMListPart()
        {
            this.AddToGroup(this._elementAMPMList);
            // Attached before the items are set; filling them leaves the index at -1, so no
            // selection change is raised.
            this._elementAMPMList.SelectionChanged += new SelectionChangedEventHandler(this.OnAMPMListSelectionChanged);
            this.UpdateAMPM();
        }

        /// <summary>
        /// Initializes the Minutes part of C1TimeSelector.
        /// </summary>
        private void InitializeMinutesListPart()
        {
            this.AddToGroup(this._elementMinutesList);
            // The hours and minutes lists turn on virtualizing; the two-item AM/PM list does not.
            this._elementMinutesList.IsVirtualizing = true;
            this.UpdateMinutes();
            // Attached after the items are filled so filling them does not write back into
            // SelectedTime.
            this._elementMinutesList.SelectionChanged += new SelectionChangedEventHandler(this.OnMinutesListSelectionChanged);
        }

        /// <summary>
        /// Initializes the Hours part of C1TimeSelector.
        /// </summary>
        private void InitializeHoursListPart()
        {
            this.AddToGroup(this._elementHoursList);
            this._elementHoursList.IsVirtualizing = true;
            this.UpdateHours();
            this._elementHoursList.SelectionChanged += new SelectionChangedEventHandler(this.OnHoursListSelectionChanged);
        }

        /// <summary>
        /// Raised when the <see cref="E:C1.Phone.C1LoopingList.SelectionChanged"/> property 
        /// of the Hours list has changed.
        /// </summary>
        /// <param name="sender">The source of this event.</param>
        /// <param name="e">Event data associated with this event.</param>
        private void OnHoursListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores events caused by this control setting the list index, which would otherwise
            // feed back into SelectedTime.
            if (this._updatingSelection)
            {
                return;
            }

            this.UpdateSelectedTime();
        }
        
        /// <summary>
        /// Raised when the <see cref="E:C1.Phone.C1LoopingList.SelectionChanged"/> property 
        /// of the Minutes list has changed.
        /// </summary>
        /// <param name="sender">The source of this event.</param>
        /// <param name="e">Event data associated with this event.</param>
        private void OnMinutesListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._updatingSelection)
            {
                return;
            }

            this.UpdateSelectedTime();
        }

        /// <summary>
        /// Raised when the <see cref="E:C1.Phone.C1LoopingList.SelectionChanged"/> property 
        /// of the AM/PM list has changed.
        /// </summary>
        /// <param name="sender">The source of this event.</param>
        /// <param name="e">Event data associated with this event.</param>
        private void OnAMPMListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._updatingSelection)
            {
                return;
            }

            this.UpdateSelectedTime();
        }
        
        /// <summary>
        /// A value that indicates whether this C1TimeSelector is updating its selection.
        /// </summary>
        private bool _updatingSelection;

        /// <summary>
        /// Updates the selection in all lists.
        /// </summary>
        private void UpdateSelectionInLists()
        {
            if (this._isLoaded)
            {
                // Guards the handlers while the three indexes are set one at a time, so a
                // half-updated set is never read back.
                this._updatingSelection = true;

                // In 12-hour mode index 0 stands for 12; for example 13:05 gives hour index 1,
                // minute index 5 and AM/PM index 1.
                this._elementHoursList.SelectedIndex = (this.UsesTwentyFourHourClock ? this.SelectedTime.Hours : this.SelectedTime.Hours % 12);
                this._elementMinutesList.SelectedIndex = this.SelectedTime.Minutes;
                if (!UsesTwentyFourHourClock)
                {
                    this._elementAMPMList.SelectedIndex = (this.SelectedTime.Hours < 12 ? 0 : 1);
                }

                this._updatingSelection = false;
            }
        }

        /// <summary>
        /// Updates the SelectedTime property with the current selection of component's lists.
        /// </summary>
        private void UpdateSelectedTime()
        {
            // A negative index means a list has no selection yet, so the time is left as it is.
            if (this._isLoaded && this._elementHoursList.SelectedIndex >= 0 && this._elementMinutesList.SelectedIndex >= 0)
            {
                if (UsesTwentyFourHourClock || this._elementAMPMList.SelectedIndex >= 0)
                {
                    // Rebuilds the time from indexes only, so seconds are dropped; for example
                    // hour 3, minute 20 and PM gives 15:20:00.
                    this.SelectedTime = new TimeSpan(
                        this._elementHoursList.SelectedIndex + (this.UsesTwentyFourHourClock ? 0 : this._elementAMPMList.SelectedIndex * 12),
                        this._elementMinutesList.SelectedIndex,
                        0);
                }
            }
        }

        /// <summary>
        /// Updates the HoursList items based on the current culture.
        /// </summary>
        private void UpdateHours()
        {
            if (this._elementHoursList != null)
            {
                // Two-digit hours ("D2") only when the short pattern has "HH" or "hh"; otherwise
                // "N0" prints the plain number.
                string hourNumberFormat = this.Culture.DateTimeFormat.ShortTimePattern.ToUpperInvariant().Contains("HH") ? "D2" : "N0";

                // Twelve items in 12-hour mode; item 0, the hour index set for 12 o'clock, shows 12.
                this._elementHoursList.ItemsSource = Enumerable.Range(0, this.UsesTwentyFourHourClock ? 24 : 12).Select(
                    i => new HourItem(i == 0 && !this.UsesTwentyFourHourClock ? 12 : i, hourNumberFormat));
            }
        }

        /// <summary>
        /// Updates the MinutesList items based on the current culture.
        /// </summary>
        private void UpdateMinutes()
        {
            if (this._elementMinutesList != null)
            {
                // Checked on the upper-cased pattern, so "mm" for minutes is what selects
                // two-digit minutes.
                string minuteNumberFormat = this.Culture.DateTimeFormat.ShortTimePattern.ToUpperInvariant().Contains("MM") ? "D2" : "N0";

                this._elementMinutesList.ItemsSource = Enumerable.Range(0, 60).Select(
                    i => new MinuteItem(i, minuteNumberFormat));
            }
        }

        /// <summary>
        /// Updates the AMPMList items based on the current culture.
        /// </summary>
        private void UpdateAMPM()
        {
            if (this._elementAMPMList != null)
            {
                // The order matters: index 0 must be AM and index 1 PM, matching the *12 offset
                // used when the time is rebuilt.
                this._elementAMPMList.ItemsSource = new AMPMItem[]
                {
                    new AMPMItem(this.Culture.DateTimeFormat.AMDesignator),
                    new AMPMItem(this.Culture.DateTimeFormat.PMDesignator)
                };
            }
        }

        /// <summary>
        /// Adds the specified list to the group.
        /// </summary>
        /// <param name="list">The list to add.</param>
        private void AddToGroup(C1LoopingList list)
        {
            // Each list joins the group and points back to this control as its owner.
            this._lists.Add(list);
            list.GroupOwner = this;
        }

        /// <summary>
        /// Gets a collection of lists that are in a group.
        /// </summary>
        public IList<C1LoopingList> Group
        {
            get
            {
                return this._lists;
            }
        }

        /// <summary>
        /// Gets or sets the selected time.
        /// </summary>
        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)this.GetValue(SelectedTimeProperty); }
            set { this.SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// Raised when the value of <see cref="SelectedTimeProperty"/> dependency property is changed.
        /// </summary>
        /// <param name="d">The source of this event.</param>
        /// <param name="e">Event data associated with this event.</param>
        private static void OnSelectedTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timeSelector = d as C1TimeSelector;
            var oldValue = (TimeSpan)e.OldValue;
            // Throws a null reference if the property is set on another type, since the cast
            // result is not checked.
            timeSelector.OnSelectedTimeChanged(oldValue);
        }
        
        /// <summary>
        /// Gets or sets the style of the timepicker lists.
        /// </summary>
        public Style ItemStyle
        {
            get { return (Style)this.GetValue(ItemStyleProperty); }
            set { this.SetValue(ItemStyleProperty, value); }
        }

        /// <summary>
        /// Gets a template child of the specified element.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="childName">Template child name.</param>
        /// <param name="required">A value indicating whether the template child is required.</param>
        /// <param name="errors">A list of errors.</param>
        /// <returns>The template child element.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = this.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(
                typeof(T), 
                "template part", 
                childName, 
                child, 
                required, 
                ref errors);
            return child as T;
        }

        /// <summary>
        /// Gets a template child resource.
        /// </summary>
        /// <typeparam name="T">The type of the resource.</typeparam>
        /// <param name="root">The root element containing the resource.</param>
        /// <param name="resourceName">The name of the resource.</param>
        /// <param name="required">A value indicating whether the resource is required.</param>
        /// <param name="errors">A list of errors.</param>
        /// <returns>The resource.</returns>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        /// <summary>
        /// Gets a template child resource.
        /// </summary>
        /// <param name="root">The root element containing the resource.</param>
        /// <param name="resourceName">The name of the resource.</param>
        /// <param name="required">A value indicating whether the resource is required.</param>
        /// <param name="errors">A list of errors.</param>
        /// <returns>The resource.</returns>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
