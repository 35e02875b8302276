using System;
using System.ComponentModel;
using System.Globalization;

namespace NorroNix.Domain.Enums.Converters
{
    /// <summary>
    /// Shows an enum value by the text of its Description attribute, or by its name when it has none.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var field = value.GetType().GetField(value.ToString());

                if (field != null && Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute
                    && !string.IsNullOrEmpty(attribute.Description))
                {
                    return attribute.Description;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
