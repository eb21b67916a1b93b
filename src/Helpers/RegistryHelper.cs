/*
 * Finds PRIMAVERA ERP installations through the local machine registry and through environment
 * variables. Registry paths sit under SOFTWARE\PRIMAVERA, or its Wow6432Node view on 64-bit
 * Windows, and are built from a product-line prefix plus a version number, such as SGP plus 900.
 * Instance names come from the subkeys of that product key or, on the V1010 path, from the vendor
 * runtime configuration in the folder named by a PERCURSOSG*100 variable. That runtime's
 * assemblies are resolved from the same folder by a handler added to the current AppDomain before
 * the runtime is first used.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ixriren.HumanResources.GotoPayroll.Helpers
{
    internal static class RegistryHelper
    {
        public static T GetValue<T>(string registryKeyPath, string value, T defaultValue = default)
        {
            // Registry.GetValue returns defaultValue when the value name is missing and null when
            // the key is missing; the cast throws if a null meets a value type T or if the stored
            // type is not T.
            return (T)Registry.GetValue(registryKeyPath, value, defaultValue);
        }

        public static RegistryKey PrimaveraBaseKey()
        {
            // OpenSubKey returns null when the PRIMAVERA key is absent, and so does this method.
            RegistryKey registry = Registry.LocalMachine;
            var path = string.Empty;

            // On 64-bit Windows the path goes through Wow6432Node, where keys of 32-bit software
            // are stored; the bitness of the running process is not checked.
            if (Environment.Is64BitOperatingSystem)
            {
                path = @"SOFTWARE\Wow6432Node\PRIMAVERA\";
            }
            else
            {
                path = @"SOFTWARE\PRIMAVERA\";
            }

            return registry.OpenSubKey(path);
        }

        public static RegistryKey PrimaveraKey(int ErpVersion, Entities.Enums.LinhaProdutos linha = Entities.Enums.LinhaProdutos.lpProfissional)
        {
            RegistryKey registry = Registry.LocalMachine;
            var product = GetProduct(linha);
            var path = string.Empty;

            if (Environment.Is64BitOperatingSystem)
            {
                path = @"SOFTWARE\Wow6432Node\PRIMAVERA\{0}{1}\";
            }
            else
            {
                path = @"SOFTWARE\PRIMAVERA\{0}{1}\";
            }

            // For example, lpEmpresarial and 100 open SOFTWARE\PRIMAVERA\SGE100\ on a 32-bit OS. A
            // line with no prefix leaves only the version number, and a missing key gives null.
            return registry.OpenSubKey(string.Format(path, product, ErpVersion));
        }

        public static RegistryKey PrimaveraInstanceKey(int ErpVersion, Entities.Enums.LinhaProdutos linha = Entities.Enums.LinhaProdutos.lpProfissional, string instancia = "DEFAULT")
        {
            // The result of PrimaveraKey is used without a null check, so a product or version
            // that is not installed throws before the instance key is opened.
            return PrimaveraKey(ErpVersion, linha).OpenSubKey(string.Format(@"{0}\", instancia));
        }

        public static string GetEngineInstallPath(int erpVersion, Entities.Enums.LinhaProdutos linha = Entities.Enums.LinhaProdutos.lpProfissional, string instancia = "DEFAULT")
        {
            // Version 900 ignores line and instance and returns the fixed shared folder Common
            // Files\PRIMAVERA\SG900, using the x86 Common Files folder on 64-bit Windows.
            if (erpVersion == 900)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.CommonProgramFilesX86 : Environment.SpecialFolder.CommonProgramFiles), "PRIMAVERA", "SG900");
            }

            // Other versions read PERCURSOAPL from the instance's ADM subkey; a missing instance,
            // ADM key or value throws.
            return PrimaveraInstanceKey(erpVersion, linha, instancia).OpenSubKey("ADM").GetValue("PERCURSOAPL").ToString();
        }

        /// <summary>
        /// Only versions 900 and 100 with lpEmpresarial or lpProfissional give a path: for example,
        /// 100, lpProfissional and DEFAULT give ...\SGP100\DEFAULT\ADM\. Every other combination
        /// returns an empty string.
        /// </summary>
        private static string GetRegistryKey(int version, Entities.Enums.LinhaProdutos platformType, string instance)
        {
            var keyPath = string.Empty;

            if (Environment.Is64BitOperatingSystem)
            {
                keyPath = @"SOFTWARE\Wow6432Node\PRIMAVERA\";
            }
            else
            {
                keyPath = @"SOFTWARE\PRIMAVERA\";
            }


            if (version == 900)
            {
                switch (platformType)
                {
                    case Entities.Enums.LinhaProdutos.lpEmpresarial:
                        return keyPath + @"SGE900\" + instance + @"\ADM\";
                    case Entities.Enums.LinhaProdutos.lpProfissional:
                        return keyPath + @"SGP900\" + instance + @"\ADM\";
                }
            }
            else if (version == 100)
            {
                switch (platformType)
                {
                    case Entities.Enums.LinhaProdutos.lpEmpresarial:
                        return keyPath + @"SGE100\" + instance + @"\ADM\";
                    case Entities.Enums.LinhaProdutos.lpProfissional:
                        return keyPath + @"SGP100\" + instance + @"\ADM\";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// lpPublic shares the SGE prefix with lpEmpresarial, and a line not listed gives an empty
        /// string.
        /// </summary>
        public static string GetProduct(Entities.Enums.LinhaProdutos linha)
        {
            var product = string.Empty;

            switch (linha)
            {
                case Entities.Enums.LinhaProdutos.lpEmpresarial:
                case Entities.Enums.LinhaProdutos.lpPublic:
                    product = "SGE";
                    break;
                case Entities.Enums.LinhaProdutos.lpProfissional:
                    product = "SGP";
                    break;
                case Entities.Enums.LinhaProdutos.lpStarter:
                    product = "SGS";
                    break;
                case Entities.Enums.LinhaProdutos.lpEasy:
                    product = "SGEZ";
                    break;
                case Entities.Enums.LinhaProdutos.lpExpress:
                    product = "SGEX";
                    break;
                case Entities.Enums.LinhaProdutos.lpEvolution:
                    product = "SGV";
                    break;
            }

            return product;
        }

        /// <summary>
        /// Obtem as Instancias existentes de acordo com a linha e erp selecionado
        /// </summary>
        /// <param name="erpVersion"></param>
        /// <param name="linha"></param>
        /// <returns></returns>
        public static string[] PrimaveraInstances(int erpVersion, Entities.Enums.LinhaProdutos linha = Entities.Enums.LinhaProdutos.lpProfissional)
        {
            try
            {
                RegistryKey key = PrimaveraKey(erpVersion, linha);

                if (key == null)
                {
                    // A missing product key means the product and version are not installed,
                    // reported as null rather than as an empty array.
                    return null;
                }

                // The Default instance's TipoAmbiente decides whether this install belongs to the
                // requested line. A missing value converts to 0 and an unreadable one stays 0;
                // without Default\ADM the check is skipped.
                var registryKey = key.OpenSubKey("Default\\ADM");
                if (registryKey != null)
                {
                    int ambiente = 0;
                    try
                    {
                        ambiente = Convert.ToInt32(registryKey.GetValue("TipoAmbiente"));
                    }
                    catch { }

                    // lpPublic needs TipoAmbiente 1 or more, while every other line accepts only 0
                    // or 1, so a value of 2 hides the install from lpProfissional.
                    if (linha == Entities.Enums.LinhaProdutos.lpPublic)
                    {
                        if (ambiente < 1) return null;
                    }
                    else
                    {
                        if (ambiente > 1) return null;
                    }
                }

                // Instance names are the subkey names of the product key; any exception along the
                // way gives null.
                return key.GetSubKeyNames();
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Obtem as Instancias existentes de acordo com a linha e erp selecionado
        /// </summary>
        /// <param name="linha"></param>
        /// <returns></returns>
        public static string[] PrimaveraInstancesV1010(Entities.Enums.LinhaProdutos linha)
        {
            var installPath = GetPath(linha);

            // Only Empresarial, Profissional and Evolution have a path variable; any other line,
            // or an unset variable, returns null.
            if (string.IsNullOrWhiteSpace(installPath))
            {
                return null;
            }

            // The handler is called only for assemblies the runtime cannot find. It loads them
            // from the install folder by simple name and skips satellite resources.dll files.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var assemblyName = new AssemblyName(args.Name);


                // A request for Primavera.Platform.Runtime with any version or culture maps to
                // <installPath>\Primavera.Platform.Runtime.dll.
                var assemblyPath = Path.Combine(installPath, $@"{assemblyName.Name}.dll");
                if (assemblyPath.EndsWith("resources.dll"))
                {
                    return null;
                }

                ConsoleHelper.WriteTrace($"Attempting to load {assemblyName} from  {installPath}...");
                if (File.Exists(assemblyPath))
                {
                    return Assembly.LoadFile(assemblyPath);
                }
                return null;
            };


            // The vendor types appear only in the called method, so they are loaded when that
            // method is compiled, after the resolver is in place; written inline here, they could
            // be needed before the handler exists.
            return PrimaveraInstancesV1010Internal(linha);
        }

        /// <summary>
        /// Reads instance names from the runtime configuration for the three lines it knows; any
        /// other line gets null.
        /// </summary>
        private static string[] PrimaveraInstancesV1010Internal(Entities.Enums.LinhaProdutos linha)
        {
            if (linha == Entities.Enums.LinhaProdutos.lpProfissional)
            {
                return Primavera.Platform.Runtime.RuntimeConfiguration.Platform(Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType.Profissional).Instances.Select(l => l.Name).ToArray();
            }
            else if (linha == Entities.Enums.LinhaProdutos.lpEmpresarial)
            {
                return Primavera.Platform.Runtime.RuntimeConfiguration.Platform(Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType.Empresarial).Instances.Select(l => l.Name).ToArray();
            }
            else if (linha == Entities.Enums.LinhaProdutos.lpEvolution)
            {
                return Primavera.Platform.Runtime.RuntimeConfiguration.Platform(Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType.Evolution).Instances.Select(l => l.Name).ToArray();
            }

            return null;
        }

        private static void AccessRuntimeConfig(string percursoPRIMAVERA, Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType platformType)
        {
            // ConfigurationFolder is static state of the runtime, so setting it affects every
            // later runtime call in the process.
            Primavera.Platform.Runtime.RuntimeConfiguration.ConfigurationFolder = percursoPRIMAVERA;
            var m = Primavera.Platform.Runtime.RuntimeConfiguration.Platform(platformType).Instance("DEFAULT").Module("ADM");
            ConsoleHelper.WriteInformation(m.Abbreviation);
            ConsoleHelper.WriteInformation(m.DataPath);
            ConsoleHelper.WriteInformation(m.ApplicationPath);
            ConsoleHelper.WriteInformation(m.LoginPath);
        }

        /// <summary>
        /// Returns the first line whose variable is set, checking Empresarial, then Evolution, then
        /// Profissional. The first two also need the folder to exist; Profissional does not.
        /// </summary>
        private static Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType? GetPlatformType()
        {
            var percurso = Environment.GetEnvironmentVariable("PERCURSOSGE100");
            if (!string.IsNullOrWhiteSpace(percurso) && Directory.Exists(percurso))
            {
                return Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType.Empresarial;
            }

            percurso = Environment.GetEnvironmentVariable("PERCURSOSGV100");
            if (!string.IsNullOrWhiteSpace(percurso) && Directory.Exists(percurso))
            {
                return Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType.Evolution;
            }

            percurso = Environment.GetEnvironmentVariable("PERCURSOSGP100");
            if (!string.IsNullOrWhiteSpace(percurso))
            {
                return Primavera.Platform.Runtime.RuntimeConfiguration.EnumPlatformType.Profissional;
            }
            return null;
        }

        public static string GetPath(Entities.Enums.LinhaProdutos platformType)
        {
            switch (platformType)
            {
                case Entities.Enums.LinhaProdutos.lpEmpresarial:
                    return Environment.GetEnvironmentVariable("PERCURSOSGE100");
                case Entities.Enums.LinhaProdutos.lpProfissional:
                    return Environment.GetEnvironmentVariable("PERCURSOSGP100");
                case Entities.Enums.LinhaProdutos.lpEvolution:
                    return Environment.GetEnvironmentVariable("PERCURSOSGV100");
            }

            return null;
        }
    }
}
