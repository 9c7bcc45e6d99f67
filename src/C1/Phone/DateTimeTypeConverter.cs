namespace C1.Phone
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Converts between string and <see cref="System.DateTime"/> values.
    /// </summary>
    public sealed class DateTimeTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, 
        /// using the specified context.
        /// </summary>
        /// <param name="context">
        /// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="sourceType">A <see cref="System.Type"/> that represents the type you want to convert from.</param>
        /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string and DateTime sources are accepted; a null type is an error rather than
            // false.
            if (sourceType == null)
            {
                throw new ArgumentNullException("sourceType");
            }

            return sourceType == typeof(string) || typeof(DateTime).IsAssignableFrom(sourceType) || sourceType == typeof(DateTime); 
        }
        /// <summary>
        /// Converts the given value to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">
        /// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a type context.
        /// </param>
        /// <param name="culture">
        /// The <see cref="System.Globalization.CultureInfo"/> to use as the current culture.
        /// </param>
        /// <param name="value">The object to convert.</param>
        /// <returns>An object that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A DateTime passes through as is, before any null or string handling.
            if (value is DateTime)
            {
                return value;
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Parsed with the invariant culture, so markup text reads the same on every device; an
            // empty string gives null.
            string stringValue = value as string;
            if (!string.IsNullOrEmpty(stringValue))
            {
                return DateTime.Parse(stringValue, CultureInfo.InvariantCulture);
            }
            // Non-string values other than DateTime also end here and return null instead of
            // throwing.
            return null;
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">
        /// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a type context.
        /// </param>
        /// <param name="culture">
        /// The <see cref="System.Globalization.CultureInfo"/> to use as the current culture.
        /// </param>
        /// <param name="value">The object to convert.</param>
        /// <param name="destinationType">The <see cref="System.Type"/> to convert the <paramref name="value"/> parameter to.</param>
        /// <returns>An object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The cast throws if the value is neither a DateTime nor null.
            DateTime? date = (DateTime?)value;
            if ((destinationType == typeof(string)))
            {
                if (date.HasValue)
                {
                    // "d" with the invariant culture gives month/day/year, such as "03/14/2012",
                    // which the parse above reads back.
                    return (date.Value).ToString("d", CultureInfo.InvariantCulture);
                }
                else
                {
                    // A null date becomes an empty string, which ConvertFrom turns back into null.
                    return "";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
