// Stand-in for the desktop ERP's platform runtime configuration (not the real SDK): the
// instances of a product line, read from erp.json (see ErpData.cs). The namespace is the one
// that the wizard's RegistryHelper calls.
using System.Collections.Generic;
using System.Linq;

namespace Primavera.Platform.Runtime
{
    public static class RuntimeConfiguration
    {
        public enum EnumPlatformType { Empresarial = 0, Profissional = 1, Evolution = 3 }

        /// <summary>When set, read instead of the product line's path variable.</summary>
        public static string ConfigurationFolder { get; set; }

        public static PlatformConfiguration Platform(EnumPlatformType type)
        {
            var folder = ConfigurationFolder ?? StdPlatBS100.ErpData.Folder((int)type);
            return new PlatformConfiguration(folder, StdPlatBS100.ErpData.Load(folder));
        }
    }

    public class PlatformConfiguration
    {
        private readonly string folder;

        internal PlatformConfiguration(string folder, StdPlatBS100.ErpData data)
        {
            this.folder = folder;
            Instances = data.Instances.Select(i => new InstanceConfiguration(folder, i)).ToList();
        }

        public IEnumerable<InstanceConfiguration> Instances { get; }

        public InstanceConfiguration Instance(string name) => new InstanceConfiguration(folder, name);
    }

    public class InstanceConfiguration
    {
        private readonly string folder;

        internal InstanceConfiguration(string folder, string name)
        {
            this.folder = folder;
            Name = name;
        }

        public string Name { get; }

        public ModuleConfiguration Module(string abbreviation)
            => new ModuleConfiguration { Abbreviation = abbreviation, DataPath = folder, ApplicationPath = folder, LoginPath = folder };
    }

    public class ModuleConfiguration
    {
        public string Abbreviation { get; set; }
        public string DataPath { get; set; }
        public string ApplicationPath { get; set; }
        public string LoginPath { get; set; }
    }
}
