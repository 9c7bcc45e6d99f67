namespace C1.Phone
{
    /// <summary>
    /// Represents a minute timepicker item.
    /// </summary>
    internal class MinuteItem
    {
        /// <summary>
        /// Initializes a new instance of the MinuteItem class.
        /// </summary>
        /// <param name="minuteNumber">The minute number.</param>
        /// <param name="format">The format of the minute number string (used for every string values of the property).</param>
        public MinuteItem(int minuteNumber, string format)
        {
            // Minute keeps the numeric value while MinuteNumber holds the shown text; "D2" turns 5
            // into "05".
            this.Minute = minuteNumber;
            this.MinuteNumber = minuteNumber.ToString(format);
        }

        /// <summary>
        /// Gets the minute value.
        /// </summary>
        public int Minute { get; private set; }

        /// <summary>
        /// Gets the number value of the minute, based on the current format.
        /// </summary>
        public string MinuteNumber { get; private set; }
    }
}
