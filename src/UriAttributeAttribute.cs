/*
 * Validation attribute that accepts a value only when it is null or a string that parses as an
 * absolute URI. Its Portuguese default message is replaced by any ErrorMessage set on the
 * attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll
{
    /*
     http://stackoverflow.com/questions/20734024/c-sharp-how-to-iterate-only-over-the-custom-attributes-of-a-class-and-its-membe
    */

    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field
                    | AttributeTargets.Parameter, AllowMultiple = false)]
    public class UriAttributeAttribute : ValidationAttribute
    {

        public UriAttributeAttribute() : base()
        {
        }

        public override string FormatErrorMessage(string name)
        {
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return ErrorMessage;
            }
            return string.Format("O campo {0} não é um URL válido.", name);
        }

        /// <summary>
        /// Non-string values always fail, even if their text would be a valid address. An empty
        /// string also fails because it is not an absolute URI.
        /// </summary>
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }
            var str = value as string;
            if (str != null)
            {
                return Uri.TryCreate(str, UriKind.Absolute, out _);
            }

            return false;
        }
    }
}
