/*
 * Validates that a field's value has an entry in the mapping list named by the attribute, reading
 * that list by reflection from the context's MappData. Blank values pass, and a list marked
 * editable accepts anything. A value missing from the list is still accepted when it equals the
 * key of a [Source]-tagged setting in OtherMappings whose source matches the list's BaseService.
 * Any other value raises a ValidationException naming the field.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    /*
     http://stackoverflow.com/questions/20734024/c-sharp-how-to-iterate-only-over-the-custom-attributes-of-a-class-and-its-membe
    */

    using Engines;
    using Entities;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Class
                    | AttributeTargets.Property
                    | AttributeTargets.Field
                    | AttributeTargets.Parameter, AllowMultiple = false)]
    public class MappItemAttribute : ValidationAttribute
    {
        public string Name { get; set; }

        /// <summary>
        /// A blank name throws, because Validate looks up the mapping list by this name.
        /// </summary>
        public MappItemAttribute(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
        }

        public void Validate(Context ctx, object value, string name)
        {
            if (string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return;
            }

            // Name must be a MappData property holding a MappItems value. A null ctx, or a
            // property of another type, leaves mapItems null and leads to the exception below.
            var mapItems = ctx?.MappData.GetType().GetProperty(Name).GetValue(ctx.MappData) as MappItems;

            if (mapItems == null)
            {
                throw new ValidationException(string.Format("Não foi encontrada nenhuma lista de mapeamentos para o campo '{0}'", name), this, value);
            }

            if (mapItems.CanEditItems)
            {
                // Special case
                return;
            }

            // A value matches only when it equals an item's To text exactly, case included.
            if (!mapItems.Any(e => e.To == value.ToString()))
            {
                /*
                    Get informations about [Source] attributes
                */

                var otherConfigs = ctx.Parameters.OtherMappings.GetType()
                                                                 .GetProperties()
                                                                 .Where(e => e.GetCustomAttributes<SourceAttribute>().Any(s => s.Source.ToLower() == mapItems.BaseService.ToLower())
                                                                 ).ToArray();

                // Only OtherMappings properties with a SourceAttribute whose Source equals
                // BaseService, ignoring case, are checked. Each value is reduced with GetKey, so a
                // setting stored as "K1 - Name" accepts the value "K1".
                foreach (var item in otherConfigs)
                {
                    var localValue = item.GetValue(ctx.Parameters.OtherMappings);
                    var localKey = localValue?.ToString()?.GetKey();

                    if (localKey != null && localKey == value.ToString())
                    {
                        /*
                            Special case... 
                            Some configurations has characteristics
                        */
                        return;
                    }
                }

                throw new ValidationException(string.Format("[{0}]\t {1} :: Mapeamento em falta!", name, value), this, value);
            }
        }
    }
}
