/*
 * Lets a property grid show a multiset of coloured Descartes tokens as text. CanConvertTo admits
 * string as a target, and ConvertTo formats such a multiset through Parser.TokensToString; any
 * other value or target goes to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using PetriNetBase.CPN.Binding;

namespace PetriNetBase.CPN
{
    /// <summary>
    /// Shows a token multiset as its marking text, e.g. "2`[1,2]++1`[3,4]".
    /// </summary>
    public class TokenMultisetConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            MultiSet<ColouredDescartesToken> tokens = value as MultiSet<ColouredDescartesToken>;
            // A value of another type gives null from the as-cast and falls through to the base
            // conversion.
            if (destinationType == typeof(string) && tokens != null)
                return Parser.TokensToString(tokens);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
