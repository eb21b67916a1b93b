// Stand-in for the desktop ERP's platform SDK (not the real SDK): only the members that the
// wizard calls, answered from the erp.json data file (see ErpData.cs).
using AdmBE100;
using StdBE100;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StdPlatBS100
{
    /// <summary>
    /// A stub that answers the wizard's platform calls from erp.json, read from the folder named by
    /// the product line's path variable. AbrePlataforma loads that file, rejects an instance the
    /// file doesn't list (a null instance is checked as DEFAULT), and then builds Administrador and
    /// BaseDados over the same loaded data, so both stay null until it is called. Login compares
    /// passwords as plain text and ignores its encrypted flag, and Descripta returns its input
    /// unchanged.
    /// </summary>
    public class StdBSConfApl
    {
        public string AbvtApl { get; set; }
        public string NomeAplicacao { get; set; }
        public string Utilizador { get; set; }
        public string PwdUtilizador { get; set; }
        public string Instancia { get; set; }
        public bool AutenticacaoWindows { get; set; }
    }

    public class StdPlatBS
    {
        internal ErpData Data;
        public bool Inicializada { get; private set; }
        public StdBSContexto Contexto { get; } = new StdBSContexto();
        public StdBSAdministrador Administrador { get; private set; }
        public StdBSCriptografia Criptografia { get; } = new StdBSCriptografia();
        public StdBSBaseDados BaseDados { get; private set; }

        public void AbrePlataforma(StdBETipos.EnumTipoPlataforma tipo, StdBSConfApl conf)
        {
            Data = ErpData.Load(ErpData.Folder((int)tipo));
            if (!Data.Instances.Contains(conf.Instancia ?? "DEFAULT", StringComparer.OrdinalIgnoreCase))
                throw new Exception($"A instância '{conf.Instancia}' não existe.");
            Contexto.Instancia = conf.Instancia;
            Contexto.TipoAmbiente = (StdBETipos.EnumTipoAmbiente)Data.EnvironmentType;
            Administrador = new StdBSAdministrador(Data);
            BaseDados = new StdBSBaseDados(Data);
            Inicializada = true;
        }
    }

    public class StdBSContexto
    {
        public string Instancia { get; internal set; }
        public StdBETipos.EnumTipoAmbiente TipoAmbiente { get; internal set; }
    }

    public class StdBSCriptografia
    {
        /// <summary>The stand-in keeps its passwords in plain text.</summary>
        public string Descripta(string value, int key) => value;
    }

    public class StdBSBaseDados
    {
        private readonly ErpData data;
        internal StdBSBaseDados(ErpData data) => this.data = data;

        public string DaNomeBDdaEmpresa(string company) => "PRI" + company;

        public string DaConnectionStringNET(string database, string instance)
            => $"Data Source={data.SqlServer};Initial Catalog={database};Integrated Security=False;User ID=sa;Password=;Connect Timeout=5";
    }

    public class StdBSAdministrador
    {
        internal StdBSAdministrador(ErpData data)
        {
            MotorAdm = new AdmEngine100.AdmMotor(data);
            NovoMotorAdm = MotorAdm;
        }

        public AdmEngine100.AdmMotor MotorAdm { get; }
        public AdmEngine100.AdmMotor NovoMotorAdm { get; }
    }
}

namespace StdBE100
{
    public class StdBETransaccao { }

    public static class StdBETipos
    {
        public enum EnumTipoPlataforma { Empresarial = 0, Profissional = 1, Evolution = 3 }

        public enum EnumTipoAmbiente { Empresa = 0, Local = 1, Administracao = 2 }
    }
}

namespace AdmEngine100
{
    public class AdmMotor
    {
        internal AdmMotor(StdPlatBS100.ErpData data)
        {
            Utilizadores = new clsUtilizadores(data);
            Empresas = new clsEmpresas(data);
            CategoriasEmpresas = new clsCategoriasEmpresas(data);
        }

        public clsUtilizadores Utilizadores { get; }
        public clsEmpresas Empresas { get; }
        public clsCategoriasEmpresas CategoriasEmpresas { get; }
    }

    public class clsUtilizadores
    {
        public enum EnumLogin { LoginEfectuado, UtilizadorInexistente, PasswordInvalida, UtilizadorDesativado }

        private readonly StdPlatBS100.ErpData data;
        internal clsUtilizadores(StdPlatBS100.ErpData data) => this.data = data;

        public EnumLogin Login(string user, string password, bool encrypted)
        {
            var found = data.Users.FirstOrDefault(u => string.Equals(u.Login, user, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                return EnumLogin.UtilizadorInexistente;
            if (found.Disabled)
                return EnumLogin.UtilizadorDesativado;
            return found.Password == password ? EnumLogin.LoginEfectuado : EnumLogin.PasswordInvalida;
        }

        /// <summary>The ERP login tied to a Windows account, or null.</summary>
        public AdmBEUtilizador DaLoginPrimavera(string windowsAccount)
        {
            var found = data.Users.FirstOrDefault(u => string.Equals(u.WindowsAccount, windowsAccount, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : new AdmBEUtilizador { Utilizador = found.Login, Password = found.Password };
        }
    }

    public class clsEmpresas
    {
        private readonly StdPlatBS100.ErpData data;
        internal clsEmpresas(StdPlatBS100.ErpData data) => this.data = data;

        public IEnumerable<AdmBEEmpresa> ListaEmpresasUtilizador(string user, bool all)
            => data.Companies.Where(c => c.Users.Count == 0 || c.Users.Contains(user, StringComparer.OrdinalIgnoreCase)).Select(Company).ToList();

        public IEnumerable<AdmBEEmpresa> ListaEmpresasAplicacao(string module, bool all)
            => data.Companies.Where(c => c.Modules.Contains(module, StringComparer.OrdinalIgnoreCase)).Select(Company).ToList();

        private static AdmBEEmpresa Company(StdPlatBS100.ErpCompanyData c)
            => new AdmBEEmpresa { Identificador = c.Code, IDNome = c.Name, Categoria = c.Category, IFNIF = c.TaxId };
    }

    public class clsCategoriasEmpresas
    {
        private readonly StdPlatBS100.ErpData data;
        internal clsCategoriasEmpresas(StdPlatBS100.ErpData data) => this.data = data;

        public AdmBECategoriaEmpresa Edita(string category)
            => data.Categories.TryGetValue(category, out var description) ? new AdmBECategoriaEmpresa { Descricao = description } : null;
    }
}

namespace AdmBE100
{
    public class AdmBEEmpresa
    {
        public string Identificador { get; set; }
        public string IDNome { get; set; }
        public string Categoria { get; set; }
        public string IFNIF { get; set; }
    }

    public class AdmBECategoriaEmpresa
    {
        public string Descricao { get; set; }
    }

    public class AdmBEUtilizador
    {
        public string Utilizador { get; set; }
        public string Password { get; set; }
    }
}
