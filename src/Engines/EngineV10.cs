/*
 * Connects to a version 10 ERP installation. Initialize finds the install folder, and the
 * constructor's assembly resolver loads the ERP's libraries from that folder when they are needed.
 * ValidateLogin opens the platform and logs the user in. It keeps the opened platform object,
 * which GetCompanies, GetData, IsPublicSector and IsVersionValid all use, so those work only after
 * a successful ValidateLogin. GetSupportedProducts checks the product lines in a fixed order and
 * yields at most one product.
 */
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Enums;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{

    /// <summary>
    /// Specialized implementation of EngineBase for PRIMAVERA v10 and newer
    /// </summary>
    public class EngineV10 : EngineBase
    {
        /// <summary>
        /// Null until ValidateLogin creates it; it holds the open platform session for all later
        /// queries.
        /// </summary>
        private StdPlatBS100.StdPlatBS Plataforma;

        ///<inheritdoc/>
        public override bool Initialize(LinhaProdutos line, string instance, int version)
        {
            base.Initialize(line, instance, version);

            // Version 101 takes its install folder from the registry for the product line; other
            // versions ask ProductHelper, which also uses the instance.
            if (version == 101)
                ErpInstallPath = RegistryHelper.GetPath(line);
            else
                ErpInstallPath = ProductHelper.GetErpInstallFolder(version, line, instance);
            return true;
        }

        /// <summary>
        /// Represents a constructor with parameters
        /// </summary>
        public EngineV10()
        {
            // The resolver is app-domain-wide, so each engine constructed adds another handler; it
            // relies on ErpInstallPath, which is set only by Initialize.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveHandler;
        }

        private Assembly AssemblyResolveHandler(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name);
            // A request for StdPlatBS100 with a neutral culture is looked for as StdPlatBS100.dll
            // directly in the install folder.
            string assemblyFileName = Path.Combine(ErpInstallPath, assemblyName.Name + ".dll");
            ConsoleHelper.WriteTrace($"Attempting to load {assemblyName} from  {ErpInstallPath}...");
            if (File.Exists(assemblyFileName))
            {
                return Assembly.LoadFrom(assemblyFileName);
            }
            else if (!string.IsNullOrWhiteSpace(assemblyName.CultureName))
            {
                // Satellite assemblies are looked for in a folder named after the parent culture,
                // so a request with culture pt-PT is looked for under the pt subfolder.
                assemblyFileName = Path.Combine(ErpInstallPath, assemblyName.CultureInfo?.Parent?.Name ?? assemblyName.CultureInfo.Name, assemblyName.Name + ".dll");

                if (File.Exists(assemblyFileName))
                {
                    return Assembly.LoadFrom(assemblyFileName);
                }
                else
                {
                    ConsoleHelper.WriteTrace($"Could not find assembly {assemblyName}.");
                }
            }
            else
            {
                ConsoleHelper.WriteTrace($"Could not find assembly {assemblyName}.");
            }

            // Returning null lets the runtime try other handlers or report the load failure.
            return null;
        }

        ///<inheritdoc/>
        public static IEnumerable<ProductDto> GetSupportedProducts()
        {
            // The lines are tried as lpEmpresarial, then lpProfissional, then lpEvolution, and the
            // first installed one wins, so a machine with several lines reports only one.
            var empresarial = RegistryHelper.PrimaveraInstancesV1010(LinhaProdutos.lpEmpresarial);
            if (empresarial != null)
                yield return new ProductDto()
                {
                    Linha = "10.1",
                    Versao = 101,
                    DescricaoVersao = "Ixriren Primavera v10 Executive",
                    LinhaProduto = LinhaProdutos.lpEmpresarial,
                    Engine = typeof(EngineV10)
                };
            else
            {
                var profissional = RegistryHelper.PrimaveraInstancesV1010(LinhaProdutos.lpProfissional);
                if (profissional != null)
                    yield return new ProductDto()
                    {
                        Linha = "10.1",
                        Versao = 101,
                        DescricaoVersao = "Ixriren Primavera v10 Professional",
                        LinhaProduto = LinhaProdutos.lpProfissional,
                        Engine = typeof(EngineV10)
                    };
                else
                {
                    var evolution = RegistryHelper.PrimaveraInstancesV1010(LinhaProdutos.lpEvolution);
                    if (evolution != null)
                        yield return new ProductDto()
                        {
                            Linha = "10.1",
                            Versao = 101,
                            DescricaoVersao = "Ixriren Primavera v10 Evolution",
                            LinhaProduto = LinhaProdutos.lpEvolution,
                            Engine = typeof(EngineV10)
                        };
                }
            }
        }

        ///<inheritdoc/>
        public override ErpUser ValidateLogin(string user, string pwd, bool winAuth)
        {
            // The given credentials are stored first; after a Windows login they are replaced by
            // the resolved ERP login and decrypted password.
            UserName = user;
            Password = pwd;

            Plataforma = new StdPlatBS100.StdPlatBS();
            StdBE100.StdBETransaccao Logout = new StdBE100.StdBETransaccao();

            StdPlatBS100.StdBSConfApl AplConf = new StdPlatBS100.StdBSConfApl
            {
                AbvtApl = "RHP",
                NomeAplicacao = "Human Resources",
                Utilizador = user,
                PwdUtilizador = pwd,
                Instancia = Instance,
                AutenticacaoWindows = winAuth
            };

            try
            {
                ConsoleHelper.WriteTrace("A aceder à plataforma...");
                var tipo = (StdBE100.StdBETipos.EnumTipoPlataforma)Line.ToIntPlatFormType();
                // The platform type comes from the product line; a platform that opens without an
                // exception but reports itself as not initialized is still treated as a failure.
                Plataforma.AbrePlataforma(tipo, AplConf);
                if (!Plataforma.Inicializada)
                    throw new Exception("Plataforma não inicializada.");
                ConsoleHelper.WriteInformation($"Tipo de Ambiente = {Plataforma.Contexto.TipoAmbiente}");

                if (winAuth)
                {
                    // With Windows authentication, the current Windows user is mapped to an ERP
                    // login, and that login's stored password is decrypted through the platform's
                    // cryptography before the normal login check.
                    var login = Plataforma.Administrador.NovoMotorAdm.Utilizadores.DaLoginPrimavera(user);
                    if (login == null)
                        throw new Exception("Não existe utilizador PRIMAVERA associado ao utilizador atual.");
                    user = login.Utilizador;
                    pwd = login.Password;
                    pwd = Plataforma.Criptografia.Descripta(pwd, 20);
                }


                // Only LoginEfectuado succeeds; every result other than the two handled failures
                // is reported as a missing user.
                switch (Plataforma.Administrador.MotorAdm.Utilizadores.Login(user, pwd, false))
                {
                    case AdmEngine100.clsUtilizadores.EnumLogin.LoginEfectuado:
                        UserName = user;
                        Password = pwd;
                        return new ErpUser() { Login = user, Pwd = pwd };
                    case AdmEngine100.clsUtilizadores.EnumLogin.UtilizadorDesativado:
                        throw new Exception("Utilizador desativado.");
                    case AdmEngine100.clsUtilizadores.EnumLogin.PasswordInvalida:
                        throw new Exception("Password inválida.");
                    default:
                        throw new Exception("Utilizador inexistente.");
                }
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows the original exception with its stack trace
                // intact.
                ConsoleHelper.WriteError("Erro ao ligar ao ERP PRIMAVERA: " + ex.Message);
                throw;
            }
        }

        ///<inheritdoc/>
        public override IEnumerable<Company> GetCompanies(ProgressChangedEventHandler progress, CancelEventArgs cancelArgs)
        {
            // Caches category descriptions by code so that each category is fetched from the
            // platform at most once.
            Dictionary<string, string> categories = new Dictionary<string, string>();
            List<Company> companyList = new List<Company>();
            try
            {
                progress(this, new ProgressChangedEventArgs(0, "A enumerar empresas do utilizador."));
                var userCompanies = Plataforma.Administrador.NovoMotorAdm.Empresas.ListaEmpresasUtilizador(UserName, false)
                    .Cast<AdmBE100.AdmBEEmpresa>();
                if (cancelArgs.Cancel)
                    throw new OperationCanceledException();

                progress(this, new ProgressChangedEventArgs(20, "A enumerar empresas com módulo de Recursos Humanos."));
                var hrCompanies = Plataforma.Administrador.NovoMotorAdm.Empresas.ListaEmpresasAplicacao("RHP", false)
                    .Cast<AdmBE100.AdmBEEmpresa>();

                progress(this, new ProgressChangedEventArgs(30, "A construir lista de empresas."));
                if (cancelArgs.Cancel)
                    throw new OperationCanceledException();

                var companiesCount = userCompanies.Count();
                int iterations = 0;
                foreach (var item in userCompanies)
                {
                    // Only companies that the user can access and that also have the HR
                    // application registered are kept, matched by Identificador.
                    if (hrCompanies.Any(i => i.Identificador == item.Identificador))
                    {
                        string categoryName = string.Empty;
                        // A cache miss makes TryGetValue set categoryName to null, and it stays
                        // null if the category cannot be loaded; an empty category code leaves it
                        // as an empty string.
                        if (!string.IsNullOrWhiteSpace(item.Categoria) && !categories.TryGetValue(item.Categoria, out categoryName))
                        {
                            AdmBE100.AdmBECategoriaEmpresa categoria = Plataforma.Administrador.NovoMotorAdm.CategoriasEmpresas.Edita(item.Categoria);
                            if (categoria != null)
                            {
                                categoryName = categoria.Descricao;
                                categories.Add(item.Categoria, categoryName);
                            }
                        }

                        Company company = new Company()
                        {
                            Codigo = item.Identificador,
                            Descricao = item.IDNome,
                            Categoria = categoryName,
                            CompanyTaxID = item.IFNIF
                        };
                        companyList.Add(company);
                    }
                    iterations++;
                    // Integer progress from 30 to 100: with 7 companies the first pass reports 30
                    // + 70/7 = 40 and the last reports 100. An empty list never enters the loop,
                    // so the count is never used as a divisor.
                    progress(this, new ProgressChangedEventArgs(30 + iterations * 70 / companiesCount, "A construir lista de empresas."));
                    if (cancelArgs.Cancel)
                        throw new OperationCanceledException();
                }

                // The list is sorted only on a normal finish.
                return companyList.OrderBy(e => e.Codigo);
            }
            catch (OperationCanceledException)
            {
                // A cancel returns the companies collected so far, unsorted, instead of an error.
                return companyList;
            }
            catch (Exception e)
            {
                ConsoleHelper.WriteError("Erro ao carregar empresas: " + e.Message);
                throw;
            }
        }

        ///<inheritdoc/>
        public override DataTable GetData(string company, string query)
        {
            try
            {
                // Builds a connection string for the company's own database on the instance the
                // platform was opened with.
                var connectionString = Plataforma.BaseDados.DaConnectionStringNET(Plataforma.BaseDados.DaNomeBDdaEmpresa(company), Plataforma.Contexto.Instancia);
                using (SqlDataAdapter da = new SqlDataAdapter(query, connectionString))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
            catch (SqlException ex)
            {
                ConsoleHelper.WriteError($"{ex.Message}{Environment.NewLine}{query}");
                ConsoleHelper.WriteError(ex.ToString());
                throw;
            }
        }

        ///<inheritdoc/>
        public override bool IsPublicSector()
        {
            // Only the Local and Administracao environment types count as public sector.
            if (Plataforma.Contexto.TipoAmbiente == StdBE100.StdBETipos.EnumTipoAmbiente.Local ||
                Plataforma.Contexto.TipoAmbiente == StdBE100.StdBETipos.EnumTipoAmbiente.Administracao)
                return true;
            return false;
        }

        ///<inheritdoc/>
        public override bool IsVersionValid(string company)
        {
            DataTable versions = GetData(company, "select Versao from Versao");
            if (versions.Rows.Count > 0)
            {
                // The PS. prefix is removed before parsing, so PS.7.90 is read as 7.90, which is
                // at least 7.81138 and therefore valid.
                var versString = SafeType<string>(versions.Rows[0]["Versao"]);
                if (versString.StartsWith("PS.")) versString = versString.Remove(0, 3);
                // Invariant culture with only a decimal point allowed, so a value with a second
                // dot, a sign or spaces fails to parse and ends in the exception below.
                if (decimal.TryParse(versString, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo, out decimal versionNumber))
                {
                    return versionNumber >= 7.81138M;
                }
            }

            // Reached when the table is empty or the stored version cannot be parsed.
            throw new Exception("Não foi possivel validar a versão da base de dados.");
        }

        ///<inheritdoc/>
        public override string GetCountryKey()
            => "PT";
    }
}
