/*
 * Checks one dimension set row against the configured dimension mappings and collects a message
 * for each code that has no resolved value. Each of the three dimensions is checked only when its
 * mapping name in the context parameters is non-blank and the row holds a code for it. A blank
 * resolved value then adds one line naming the item, the code and the mapped dimension.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Threading.Tasks;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class DimensionValidator
    {
        /// <summary>
        /// Item must be a DimensionSetData; any other type makes dimensionSet null and the first
        /// applicable check throws. Returns an empty builder when nothing fails.
        /// </summary>
        public static async Task<StringBuilder> ValidateCore<T>(Context _context, string itemDescription, T item)
        {
            StringBuilder validations = new StringBuilder();

            var dimensionSet = item as DimensionSetData;


            if (!string.IsNullOrWhiteSpace(_context.Parameters.OtherMappings.CentroCusto))
                if (!string.IsNullOrWhiteSpace(dimensionSet.CodigoCentroCusto))

                    if (string.IsNullOrWhiteSpace(dimensionSet.CentroCusto))
                    {
                        // For example, code "CC1" with CentroCusto left blank adds a line with the
                        // item description, 'CC1' and the configured mapping name.
                        validations.AppendLine(string.Format("{0}: O valor '{1}' não existe na dimensão '{2}'", itemDescription, dimensionSet.CodigoCentroCusto, _context.Parameters.OtherMappings.CentroCusto));
                    }

            if (!string.IsNullOrWhiteSpace(_context.Parameters.OtherMappings.PlanoFuncional))
                if (!string.IsNullOrWhiteSpace(dimensionSet.CodigoPlanoFuncional))

                    if (string.IsNullOrWhiteSpace(dimensionSet.PlanoFuncional))
                    {
                        validations.AppendLine(string.Format("{0}: O valor '{1}' não existe na dimensão '{2}'", itemDescription, dimensionSet.CodigoPlanoFuncional, _context.Parameters.OtherMappings.PlanoFuncional));
                    }

            if (!string.IsNullOrWhiteSpace(_context.Parameters.OtherMappings.Analitica))
                if (!string.IsNullOrWhiteSpace(dimensionSet.CodigoAnalitica))

                    if (string.IsNullOrWhiteSpace(dimensionSet.Analitica))
                    {
                        validations.AppendLine(string.Format("{0}: O valor '{1}' não existe na dimensão '{2}'", itemDescription, dimensionSet.CodigoAnalitica, _context.Parameters.OtherMappings.Analitica));
                    }

            // The method never awaits, so the returned task is already complete when it returns.
            return validations;

        }


    }
}
