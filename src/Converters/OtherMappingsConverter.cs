/*
 * Supplies the property-grid drop-down for properties that carry a SourceAttribute. It finds the
 * attribute by reflection on the instance's property that has the descriptor's name, then lists
 * the ToString text of the Mapp.Items entries stored under the attribute's Source. A
 * ReadOnlyAttribute decides whether the list is exclusive. ConvertFrom turns typed text whose key
 * matches no entry in that list into null.
 */
using Ixriren.HumanResources.GotoPayroll.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Ixriren.HumanResources.GotoPayroll.Converters
{
    /// <summary>
    /// Custom Type Convertor for OtherMaps class
    /// Allows for specific values in some Maps to be locked from editing.
    /// </summary>
    /// <seealso cref="System.ComponentModel.StringConverter" />
    public class OtherMappingsConverter : StringConverter
    {
        /// <inheritdoc />
        public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            if (context == null) return base.ConvertFrom(context, culture, value);
            if (value == null || string.IsNullOrWhiteSpace(value.ToString())) return base.ConvertFrom(context, culture, value);
            // The attribute is looked up by the descriptor's name on the instance's runtime type;
            // a null instance or a missing property leaves att null and falls back to plain
            // conversion.
            var att = context.Instance?.GetType().GetProperty(context.PropertyDescriptor.Name)?.GetCustomAttribute(typeof(SourceAttribute));
            if (att is not SourceAttribute s) return base.ConvertFrom(context, culture, value);

            // Text whose key is not in the source list turns into null, clearing the value. A
            // Source missing from Mapp.Items converts normally, as it offers no drop-down.
            if (Mapp.Items.ContainsKey(s.Source) && !Mapp.Items[s.Source].Any(e => e.Key == value.ToString().GetKey()))
                return null;

            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc/>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            // Without a ReadOnlyAttribute, including when the context is null, the list is
            // exclusive; with one, exclusivity follows IsReadOnly, so ReadOnly(false) allows typed
            // values.
            var att= context?.Instance?.GetType().GetProperty(context.PropertyDescriptor.Name)?.GetCustomAttribute(typeof(ReadOnlyAttribute));
            if (att is not ReadOnlyAttribute r)
                return true;
            else
                return r.IsReadOnly;
        }

        /// <inheritdoc/>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            if (context == null)
                return false;
            var att = context.Instance?.GetType().GetProperty(context.PropertyDescriptor.Name)?.GetCustomAttribute(typeof(SourceAttribute));
            if (att is not SourceAttribute s)
                return false;
            // A Source with no entry in Mapp.Items gets a plain text box, which matches
            // ConvertFrom accepting any text for it.
            return Mapp.Items.ContainsKey(s.Source);
        }

        /// <inheritdoc/>
        public override TypeConverter.StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            if (context == null) return null;
            var att = context.Instance?.GetType().GetProperty(context.PropertyDescriptor.Name)?.GetCustomAttribute(typeof(SourceAttribute));
            if (att is SourceAttribute s)
            {
                if (Mapp.Items.TryGetValue(s.Source, out IList<EntityMappingBase>? retVal))
                {
                    // Choices are the entries' display strings; ConvertFrom later checks the key
                    // part of the chosen text against each entry's Key.
                    return new TypeConverter.StandardValuesCollection(retVal.Select(e => e.ToString()).ToList());
                }
            }
            return null;
        }
    }
}
