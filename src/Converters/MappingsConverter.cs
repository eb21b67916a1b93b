/*
 * Drives the drop-down for a MappItem edited in a property grid. The choices are the ToString text
 * of every entry that Mapp.Items holds under the item's Key. A drop-down appears only when that
 * key exists, and it rejects free text when the item is not editable. A null context, another
 * instance type or a null key gives no list.
 */
using Ixriren.HumanResources.GotoPayroll.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ixriren.HumanResources.GotoPayroll.Converters
{
    /// <summary>
    /// Custom Type Convertor for Mappings class
    /// Allows for specific values in some Maps to be locked from editing.
    /// </summary>
    /// <seealso cref="System.ComponentModel.StringConverter" />
    public class MappingsConverter : StringConverter
    {

        /// <inheritdoc/>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            // Without a context there is no instance to inspect, so typing is allowed.
            if (context == null)
                return false;
            if (context.Instance is not MappItem pair)
            {
                return false;
            }
            // A non-editable item limits the value to the listed choices.
            return !pair.IsEditable;
        }

        /// <inheritdoc/>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            if (context == null)
                return false;
            if (context.Instance is not MappItem pair)
            {
                return false;
            }
            if (pair.Key == null)
                return false;
            // Keys with no entry in Mapp.Items show a plain text box.
            return Mapp.Items.ContainsKey(pair.Key);
        }

        /// <inheritdoc/>
        public override TypeConverter.StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            if (context == null)
                return null;
            if (context.Instance is not MappItem pair)
                return null;
            if (pair.Key == null)
                return null;
            // The list shows each entry's ToString text, so a chosen value is stored as that
            // display string.
            if (Mapp.Items.TryGetValue(pair.Key, out IList<EntityMappingBase>? retVal))
                return new TypeConverter.StandardValuesCollection(retVal.Select(e => e.ToString()).ToList());

            return null;
        }
    }
}
