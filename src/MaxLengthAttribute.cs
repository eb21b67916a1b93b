/*
 * Validation attribute that limits the text length of a property, field or parameter, with a
 * Portuguese default message.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    /*
     http://stackoverflow.com/questions/20734024/c-sharp-how-to-iterate-only-over-the-custom-attributes-of-a-class-and-its-membe
    */

    using System;
    using System.ComponentModel.DataAnnotations;

    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field
                    | AttributeTargets.Parameter, AllowMultiple = false)]
    public class MaxLengthAttribute : ValidationAttribute
    {
        /// <summary>
        /// Stays 0 when the parameterless constructor is used, so then only null and empty values
        /// pass.
        /// </summary>
        public int Length { get; set; }

        public MaxLengthAttribute(int length) : base()
        {
            Length = length;
        }

        public MaxLengthAttribute() : base()
        {
        }

        /// <summary>
        /// An ErrorMessage set on the attribute replaces the default text.
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return ErrorMessage;
            }
            return string.Format("O campo {0} só deverá ter no máximo {1} caracteres.", name, Length);
        }

        /// <summary>
        /// Null counts as valid. A non-string value is measured by its Convert.ToString text, so
        /// the number 12345 with Length 4 fails because "12345" has 5 characters.
        /// </summary>
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }
            String str = value as string;
            if (str != null)
            {
                return str.Length <= Length;
            }

            str = Convert.ToString(value);
            return str.Length <= Length;
        }
    }
}
