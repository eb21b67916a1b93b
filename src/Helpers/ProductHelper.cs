/*
 * Lists supported products and ERP instances and finds install folders, passing most of the work
 * to RegistryHelper. GetInstances has two routes: version 101 asks the runtime configuration
 * through PrimaveraInstancesV1010, and any other version reads the subkey names of the instance
 * registry key.
 */
using Ixriren.HumanResources.GotoPayroll.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixriren.HumanResources.GotoPayroll.Helpers
{
    class ProductHelper
    {
        public static void ClearGarbage()
        {
            try
            {
                ConsoleHelper.WriteTrace("Clear Garbage Start.");
                // Finalizers run only after a collection, so waiting for them here lets objects
                // freed during finalization go before the end trace; a failure is only logged.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                ConsoleHelper.WriteTrace("Clear Garbage End.");
            }
            catch (Exception ex)
            {
                ConsoleHelper.WriteError($"Clear Garbage Error :: {ex.Message}");
                ConsoleHelper.WriteError(ex.ToString());
            }

        }
        /// <summary>
        /// As an iterator, nothing runs until enumerated.
        /// </summary>
        public static IEnumerable<ProductDto> GetProducts()
        {
            // EngineV10 is the only source of products.
            List<ProductDto> list = new List<ProductDto>();

            list.AddRange(Engines.EngineV10.GetSupportedProducts());

            foreach (var p in list)
            {
                yield return p;
            }
        }

        public static List<string> GetInstances(int versao, Entities.Enums.LinhaProdutos linha)
        {
            if (versao == 101)
            {
                // An unset path variable or an unsupported line gives no instances.
                return RegistryHelper.PrimaveraInstancesV1010(linha)?.ToList() ?? new List<string>();
            }

            // Subkeys whose names contain SETUP, in any case, are dropped: DEFAULT and Setup1 give
            // just DEFAULT.
            return RegistryHelper.PrimaveraInstanceKey(versao, linha, string.Empty).GetSubKeyNames().Where(s => !s.ToUpper().Contains("SETUP")).ToList();
        }

        public static string GetErpInstallFolder(int version, Entities.Enums.LinhaProdutos platformType, string instance)
        {
            return RegistryHelper.GetEngineInstallPath(version, platformType, instance);
        }
    }
}
