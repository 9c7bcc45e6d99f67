namespace C1.Phone
{
    /// <summary>
    /// Represents an hour timepicker item.
    /// </summary>
    internal class HourItem
    {
        /// <summary>
        /// Initializes a new instance of the HourItem class.
        /// </summary>
        /// <param name="hourNumber">The hour number.</param>
        /// <param name="format">The format of the hour number string (used for every string value of the property).</param>
        public HourItem(int hourNumber, string format)
        {
            // Hour keeps the numeric value while HourNumber holds the text shown, formatted once
            // here.
            this.Hour = hourNumber;
            this.HourNumber = hourNumber.ToString(format);
        }

        /// <summary>
        /// Gets the hour value.
        /// </summary>
        public int Hour { get; private set; }

        /// <summary>
        /// Gets the number value of the hour, based on the current format.
        /// </summary>
        public string HourNumber { get; private set; }
    }
}
