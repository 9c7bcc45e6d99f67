namespace C1.Phone
{
    /// <summary>
    /// Represents an AM/PM timepicker item.
    /// </summary>
    internal class AMPMItem
    {
        /// <summary>
        /// Initializes a new instance of the AMPMItem class.
        /// </summary>
        /// <param name="AMPM">The AM/PM name.</param>
        public AMPMItem(string AMPM)
        {
            // Holds the culture's designator text as given, which may be empty for some cultures.
            this.AMPMName = AMPM;
        }
        
        /// <summary>
        /// Gets the AM/PM name.
        /// </summary>
        public string AMPMName { get; private set; }
    }
}
