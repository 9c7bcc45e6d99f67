namespace C1.Phone.Excel
{
    /// <summary>
    /// The print settings of a sheet.
    /// </summary>
    public class XLPrintSettings
    {
        private bool _outlinesBelow = true;
        private bool _outlinesRight = true;

        /// <summary>Gets or sets whether summary rows stand below their outlined rows.</summary>
        public bool OutlinesBelow
        {
            get { return _outlinesBelow; }
            set { _outlinesBelow = value; }
        }
        /// <summary>Gets or sets whether summary columns stand right of their outlined columns.</summary>
        public bool OutlinesRight
        {
            get { return _outlinesRight; }
            set { _outlinesRight = value; }
        }
        /// <summary>Creates a copy of these settings.</summary>
        public XLPrintSettings Clone()
        {
            return (XLPrintSettings)MemberwiseClone();
        }
    }
}
