// Stand-in for the desktop ERP's platform (not the real SDK): the data that the host program
// would hold, read from erp.json in the folder that the product line's path variable names
// (PERCURSOSGP100, PERCURSOSGE100 or PERCURSOSGV100).
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace StdPlatBS100
{
    internal class ErpData
    {
        public List<string> Instances { get; set; } = new List<string>();
        public int EnvironmentType { get; set; }
        public string SqlServer { get; set; } = "localhost";
        public List<ErpUserData> Users { get; set; } = new List<ErpUserData>();
        public List<ErpCompanyData> Companies { get; set; } = new List<ErpCompanyData>();
        public Dictionary<string, string> Categories { get; set; } = new Dictionary<string, string>();

        public static string Folder(int platformType)
            => Environment.GetEnvironmentVariable(platformType == 0 ? "PERCURSOSGE100" : platformType == 3 ? "PERCURSOSGV100" : "PERCURSOSGP100");

        public static ErpData Load(string folder)
        {
            var file = Path.Combine(folder ?? throw new InvalidOperationException("A plataforma não está instalada."), "erp.json");
            return JsonConvert.DeserializeObject<ErpData>(File.ReadAllText(file));
        }
    }

    internal class ErpUserData
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public bool Disabled { get; set; }
        public string WindowsAccount { get; set; }
    }

    internal class ErpCompanyData
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string TaxId { get; set; }
        public List<string> Modules { get; set; } = new List<string>();
        /// <summary>Logins allowed in the company; every user when empty.</summary>
        public List<string> Users { get; set; } = new List<string>();
    }
}
