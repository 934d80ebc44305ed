/*
 * Fills a property-grid drop-down with the Descartes colour sets of the net that owns the
 * ColouredPlace being edited. It also converts between a colour set and its ShortName. GetNetData
 * finds the place in the grid context, and the list and the string conversion both go through it.
 * Because the values are exclusive, the user can only pick from the list and cannot type a free
 * name.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// Offers the colour sets of the place's net in the property grid, shown by short name.
    /// </summary>
    public class ColouredTokenTypeTypeConverter : TypeConverter
    {
        private static ColouredNetData GetNetData(ITypeDescriptorContext context)
        {
            object instance = context == null ? null : context.Instance;
            // With several objects selected, the grid passes an array. The first object's net then
            // supplies the colour sets for all of them.
            if (instance is object[] && ((object[])instance).Length > 0)
                instance = ((object[])instance)[0];
            ColouredPlace place = instance as ColouredPlace;
            // If the instance is not a ColouredPlace, this gives null. The drop-down is then
            // empty, and converting from a string yields null.
            return place == null ? null : place.ContainingNet.ColouredNetData;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ColouredNetData data = GetNetData(context);
            return new StandardValuesCollection(data == null ? new ColouredDescartesTokenType[0] : (System.Collections.ICollection)data.ComplexTokenTypes);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            if (name == null)
                return base.ConvertFrom(context, culture, value);
            ColouredNetData data = GetNetData(context);
            return data == null ? null : data.GetComplexTokenTypeByShortName(name);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            ColouredDescartesTokenType type = value as ColouredDescartesTokenType;
            // Any value that is not a colour set, or any other target type, goes to the base
            // converter.
            if (destinationType == typeof(string) && type != null)
                return type.ShortName;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
