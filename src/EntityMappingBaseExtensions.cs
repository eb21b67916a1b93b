/*
 * Converts mapping entries to and from a display text of the form key, " - ", name, and turns free
 * text into keys. ToKey builds the combined text, and GetKey and GetDescription split it again at
 * the first separator. ToNaturalKey strips accents through RemoveAccents and then rejects anything
 * but letters, digits, underscores and hyphens.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using Entities;
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class EntityMappingBaseExtensions
    {
        private const string separator = " - ";

        /// <summary>
        /// Key "A1" with Name "Base" gives "A1 - Base". A blank Name gives just "A1", which GetKey
        /// and GetDescription both return unchanged.
        /// </summary>
        public static string ToKey(this EntityMappingBase entity)
        {
            if (string.IsNullOrWhiteSpace(entity.Name))
            {
                return entity.Key;
            }

            return string.Format("{0}{1}{2}", entity.Key, separator, entity.Name);
        }

        public static string GetKey(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            if (!input.Contains(separator))
            {
                return input;
            }

            // The text is split at the first separator only, so "A1 - Base - X" gives "A1" here
            // and "Base - X" from GetDescription.
            return input.Substring(0, input.IndexOf(separator)).Trim();
        }

        public static string GetDescription(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            if (!input.Contains(separator))
            {
                return input;
            }

            return input.Substring(input.IndexOf(separator) + separator.Length).Trim();
        }

        public static string ToNaturalKey(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            // For example, " São Paulo.x " is trimmed and stripped of accents to "Sao Paulo.x",
            // then becomes "Sao_Paulo_x".
            input = Regex.Replace(RemoveAccents(input.Trim()), @"[ .]", "_"); // replace spaces and dots with '_'

            // Any remaining character outside the allowed set, such as "/" or "(", throws instead
            // of being dropped.
            if (Regex.Match(RemoveAccents(input.Trim()), @"[^a-zA-Z0-9_-]", RegexOptions.CultureInvariant).Success)
            {
                throw new ArgumentException("Caracteres inválidos. Os caracteres válidos são [a..Z], [0..9], _, -");
            }

            return input;
        }

        public static string RemoveAccents(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            // Compatibility decomposition splits an accented letter into its base letter plus
            // combining marks. The ASCII encoder with an empty replacement then drops every
            // non-ASCII character, so "ç" becomes "c" and characters with no ASCII base vanish.
            var normalized = input.Normalize(NormalizationForm.FormKD);
            var result = Encoding.GetEncoding(Encoding.ASCII.CodePage,
                                                new EncoderReplacementFallback(string.Empty),
                                                new DecoderReplacementFallback(string.Empty)).GetBytes(normalized);

            return Encoding.ASCII.GetString(result);
        }
    }
}
