/*
 * Pairs a reflected property with one validation attribute (required, maximum length or mapping
 * item) and the property's display-name attribute. Each constructor fills just one of the three
 * validation slots and leaves the other two null, so code reading an instance has to check which
 * slot is set.
 */
using Ixriren.HumanResources.GotoPayroll.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Ixriren.HumanResources.GotoPayroll.Attributes
{
    public class ValidationInfo
    {
        public ValidationInfo(PropertyInfo propertyInfo, RequiredAttribute requiredAttribute, DisplayNameAttribute descriptionAttribute)
        {
            PropertyInfo = propertyInfo;
            RequiredAttribute = requiredAttribute;
            DescriptionAttribute = descriptionAttribute;
        }

        public ValidationInfo(PropertyInfo propertyInfo, MaxLengthAttribute maxLengthAttribute, DisplayNameAttribute descriptionAttribute)
        {
            PropertyInfo = propertyInfo;
            MaxLengthAttribute = maxLengthAttribute;
            DescriptionAttribute = descriptionAttribute;
        }

        public ValidationInfo(PropertyInfo propertyInfo, MappItemAttribute mappItemAttribute, DisplayNameAttribute descriptionAttribute)
        {
            PropertyInfo = propertyInfo;
            MappItemAttribute = mappItemAttribute;
            DescriptionAttribute = descriptionAttribute;
        }

        public PropertyInfo PropertyInfo { get; }
        public MaxLengthAttribute MaxLengthAttribute { get; }
        public DisplayNameAttribute DescriptionAttribute { get; }
        /// <summary>
        /// Unlike MaxLengthAttribute, this property and MappItemAttribute have setters, so a second
        /// validation attribute can be attached after construction.
        /// </summary>
        public RequiredAttribute RequiredAttribute { get; set; }
        public MappItemAttribute MappItemAttribute { get; set; }
    }
}
