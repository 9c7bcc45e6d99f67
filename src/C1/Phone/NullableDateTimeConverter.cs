namespace C1.Phone
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Represents a converter from <see cref="System.DateTime?"/> to <see cref="string"/>.
    /// </summary>
    public sealed class NullableDateTimeConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">
        /// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="sourceType">A <see cref="System.Type"/> that represents the type you want to convert to.</param>
        /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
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
            // A DateTime passes through as is.
            if (value is DateTime)
            {
                return value;
            }

            string stringValue = value as string;
            // Null input and empty strings both give a null date, unlike the other converter,
            // which throws on null.
            if (stringValue != null || value == null)
            {
                if (string.IsNullOrEmpty(stringValue))
                {
                    return null;
                }

                // Parsed with the invariant culture so markup gives the same date on every device.
                return DateTime.Parse(stringValue, CultureInfo.InvariantCulture);
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

                return base.ConvertFrom(context, culture, value);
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
            // Only a non-null date going to a string is formatted here; everything else goes to
            // the base converter.
            DateTime? date = (DateTime?)value;
            if ((destinationType == typeof(string)) && 
                date.HasValue)
                return (date.Value).ToString("d", CultureInfo.InvariantCulture);

                return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
