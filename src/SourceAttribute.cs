/*
 * Tags a class or member with a source name. MappItemAttribute.Validate compares that name,
 * ignoring case, with a mapping list's BaseService to find settings whose keys also count as valid
 * mappings.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    /*
     http://stackoverflow.com/questions/20734024/c-sharp-how-to-iterate-only-over-the-custom-attributes-of-a-class-and-its-membe
    */

    using System;
    using System.ComponentModel.DataAnnotations;

    [AttributeUsage(AttributeTargets.Class
                    | AttributeTargets.Property
                    | AttributeTargets.Field
                    | AttributeTargets.Parameter, AllowMultiple = false)]
    public class SourceAttribute : Attribute
    {
        public string Source { get; set; }

        /// <summary>
        /// A blank source throws, so every tag carries a name to compare.
        /// </summary>
        public SourceAttribute(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException("source");
            }
            Source = source;
        }
    }
}
