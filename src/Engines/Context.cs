/*
 * Holds the state of one payroll migration session: parameters, mapping data, loaded source data
 * and an HTTP connector. It is also the root type that XmlSerializer reads back from saved files.
 * LoadData deserializes a saved Context, indexes its employees and contracts by key, then links
 * each child record to its employee or contract through FindEmployee and FindContract, so those
 * lookups work only after LoadData has run. GetSubscriptionsAsync pages through active app
 * instances, and Subscription must be set before GetCompaniesAsync or ImportDependencyAsync, which
 * build requests from it. ImportDependencyAsync skips mapped items already imported or already
 * present remotely, posts the rest and marks them Imported so later calls return early.
 */
using Ixriren.HumanResources.GotoPayroll.Auth;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{
    public class Context
    {
        /// <summary>
        /// Backing field for Connector; it stays null until the property is first read.
        /// </summary>
        private Connector _connector;
        [XmlIgnore]
        public EngineBase Engine;

        [XmlIgnore]
        public int CurrentPage { get; set; }
        [XmlIgnore]
        public IWin32Window ParentWindow { get; }
        /// <summary>
        /// Parameters, MappData and Data carry no XmlIgnore and have public setters, so they are
        /// the members written to and read back from the XML files that LoadData and
        /// LoadMappFileData open.
        /// </summary>
        public Parameters Parameters { get; set; }
        public Mapp MappData { get; set; }
        [XmlIgnore]
        public Mapp DefaultMappData { get; set; }
        /// <summary>
        /// Stays null until LoadMappFileData or LoadData assigns it.
        /// </summary>
        [XmlIgnore]
        public Mapp FileMappData { get; internal set; }
        /// <summary>
        /// Filled only by LoadData; before that it is null, so FindEmployee fails with a
        /// NullReferenceException instead of its own message.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Employee> EmployeesDictionary { get; internal set; }
        /// <summary>
        /// Each contract is stored twice, under its InnerEmployeeKey and under its ContractKey, so
        /// FindContract resolves either kind of key to the same contract.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Contract> ContractsDictionary { get; internal set; }
        public Data Data { get; set; }
        [XmlIgnore]
        public Connector Connector => _connector ??= new Connector(ParentWindow);
        [XmlIgnore]
        public Subscription Subscription { get; internal set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; it leaves every member null, and
        /// deserialization then fills Parameters, MappData and Data from the file.
        /// </summary>
        public Context()
        {

        }


        /// <summary>
        /// Constructor for interactive use: starts with empty parameters, data and mappings, and
        /// keeps the window the Connector is later built with.
        /// </summary>
        public Context(IWin32Window parentWindow)
        {
            Parameters = new Parameters();
            MappData = new Mapp();
            Data = new Data();
            DefaultMappData = new Mapp();
            ParentWindow = parentWindow;
        }

        /// <summary>
        /// Throws instead of returning null, so one unknown key stops the linking pass in LoadData.
        /// </summary>
        public Employee FindEmployee(string employeeKey)
        {
            if (!EmployeesDictionary.TryGetValue(employeeKey, out var employee))
            {
                throw new Exception(string.Format("Não foi possivel encontrar o Colaborador {0}.", employeeKey));
            }
            else
            {
                return employee;
            }
        }

        /// <summary>
        /// Despite the parameter name, LoadData passes contract keys here; both kinds of key are in
        /// ContractsDictionary.
        /// </summary>
        public Contract FindContract(string employeeKey)
        {
            if (!ContractsDictionary.TryGetValue(employeeKey, out var contract))
            {
                throw new Exception(string.Format("Não foi possivel encontrar o Contrato para o Colaborador {0}.", employeeKey));
            }
            else
            {
                return contract;
            }
        }

        public async Task<ICollection<Subscription>> GetSubscriptionsAsync(CancellationToken cancellationToken = default)
        {
            var subscriptions = new List<Subscription>();

            // pages starts at 1 so the first request always runs; after each response it is
            // recomputed from SourceCount. Example: SourceCount 250 gives ceiling(250/100) = 3
            // pages with $skip 0, 100 and 200; SourceCount 0 gives 0 and the loop ends after the
            // first request.
            var pageSize = 100;
            var pages = 1;
            for (var page = 0; page < pages; page++)
            {
                // Limits results to active instances of the group configured for the current
                // environment.
                var filter = string.Format("Group eq '{0}' and State eq 'Active'", AppConfiguration.Environment.Group);
                var pagination = new[]
                {
                    string.Format("$top={0}", pageSize),
                    string.Format("$skip={0}", pageSize * page)
                };
                var result = await Connector.GetAsync<ODataValueResponse<Subscription>>(
                    $"{AppConfiguration.Environment.AppsBaseAddress.Trim('/')}/api/v2/",
            ODataValueResponse<Subscription>.OdataUrl("appinstances", "Description, Key, OrganizationKey, WorkspaceKey", filter, pagination),
                cancellationToken);

                subscriptions.AddRange(result.Items);
                pages = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(result.SourceCount) / Convert.ToDecimal(pageSize)));
            }

            // Pages are concatenated in server order, so the sort by Description is applied once
            // over the whole list.
            return subscriptions.OrderBy(s => s.Description).ToList();
        }

        public async Task<List<Company>> GetCompaniesAsync(CancellationToken cancellationToken = default)
        {
            var result = await Connector.GetAsync<ODataResponse<Company>>(
                    AppConfiguration.Environment.ProductBaseAddress.Trim('/'),
                    ODataResponse<Company>.OdataUrl($"api/{Subscription.SubscriptionKey}/corePatterns/companies", "$select=Id, IsActive, CompanyKey, Name, Country, CompanyTaxID"),
                cancellationToken);

            // A null response yields null rather than an empty list, so callers must check for it.
            return result?.Items.ToList();
        }

        internal async Task<(bool Success, string Message)> ImportDependencyAsync(string key, MappItems dependency, CancellationToken cancellation, params (string key, object Value)[] attributes)
        {
            // A blank key means there is no dependency to import and counts as success with no
            // message.
            if (string.IsNullOrWhiteSpace(key))
            {
                return (true, null);
            }

            // Matches on the target value To; if several items share it, only the first is used.
            var mappedItem = dependency.FirstOrDefault(e => e.To == key);
            if (mappedItem == null)
            {
                return (false, string.Format("[{0}]\t {1} :: ERRO - Mapeamento em falta!", dependency.Description, key));
            }

            // Already imported earlier in this session, so no request is sent.
            if (mappedItem.Imported)
            {
                return (true, null);
            }

            try
            {
                if (string.IsNullOrWhiteSpace(dependency.Service))
                {
                    throw new Exception(string.Format("Falta definir o endpoint para {0}", key));
                }

                // Checking existence first keeps an existing record from being posted again; a
                // match is marked Imported so it is not checked twice.
                var endPoint = mappedItem.GetEndpoint(dependency.Service, this);
                var exists = await Connector.ExistsAsync(endPoint, Subscription, cancellation);

                if (exists)
                {
                    mappedItem.Imported = true;
                    return (true, string.Format("[{0}]\t {1} :: Já existe.", dependency.Description, key));
                }

                // Data-loader dependencies try the import endpoint first; a 404 falls through to
                // the generic create below, while any other failure reaches the outer catch.
                if (dependency.DataLoader)
                {
                    try
                    {
                        await Connector.PostAsync<Dictionary<string, object>>(
                            string.Format("peopleCore/dataLoaders/importItem/{0}/{1}?company={2}", dependency.Description, mappedItem.To, Parameters.TargetRoseCompany.Codigo),
                            Subscription,
                            null,
                            cancellation);
                        mappedItem.Imported = true;
                        return (true, string.Format("[{0}]\t {1} :: Importado com sucesso.", dependency.Description, key));
                    }
                    catch (RequestException e)
                    when (e.StatusCode == HttpStatusCode.NotFound)
                    {
                    }
                }

                // The generic create needs the key attribute name, because it is the field that
                // carries the mapped value.
                if (string.IsNullOrWhiteSpace(dependency.KeyAttribute))
                {
                    throw new Exception($"Falta definir o nme do atributo chave para {key}");
                }

                // Base payload for the generic create; name and description both take the
                // mapping's description.
                var parameters = new Dictionary<string, object>
                {
                    { dependency.KeyAttribute, mappedItem.To },
                    { "company", Parameters.TargetRoseCompany.Codigo },
                    { "country", Parameters.CountryKey },
                    { "name", mappedItem.Description },
                    { "description", mappedItem.Description }
                };

                // Extra attributes are added only when the name is not blank and not already
                // present, so they cannot override the base fields, and for a repeated name the
                // first value wins.
                foreach (var (attribute, parameter) in attributes)
                {
                    if (string.IsNullOrWhiteSpace(attribute))
                    {
                        continue;
                    }

                    if (!parameters.ContainsKey(attribute))
                    {
                        parameters.Add(attribute, parameter);
                    }
                }

                await Connector.PostAsync<Dictionary<string, object>>(
                    dependency.BaseService,
                    Subscription,
                    parameters,
                    cancellation);
                mappedItem.Imported = true;

                return (true, string.Format("[{0}]\t {1} :: Importado com sucesso.", dependency.Description, key));
            }
            catch (Exception e)
            {
                // Every failure is logged in full and returned as a false result with a short
                // message; nothing is rethrown, so the caller decides whether to continue.
                ConsoleHelper.WriteError(e.ToString());
                return (false, string.Format("[{0}]\t {1} :: ERRO - {2}", dependency.Description, key, e.Message));
            }
        }

        /// <summary>
        /// The mapping file is a whole serialized Context, but only its MappData is kept; if that
        /// is null, FileMappData keeps its previous value. Any read or parse failure is logged and
        /// rethrown wrapped.
        /// </summary>
        internal void LoadMappFileData(string dataFile)
        {
            Mapp mappData = null;
            try
            {
                using (var reader = new FileStream(dataFile, FileMode.Open, FileAccess.Read))
                {
                    var serializer = new XmlSerializer(typeof(Context));
                    mappData = (serializer.Deserialize(reader) as Context).MappData;
                }

                if (mappData != null)
                {
                    FileMappData = mappData;
                }

                ConsoleHelper.WriteInformation($"Ficheiro de mapeamentos carregado com sucesso de: {dataFile}");
            }
            catch (Exception e)
            {
                ConsoleHelper.WriteError(e.ToString());
                throw new Exception("Não foi possívle ler corretamente o ficheiro com os mapeamentos.", e);
            }
        }

        /// <summary>
        /// Reads a saved Context. Reading and parsing errors are logged and rethrown wrapped; the
        /// indexing and linking below run outside that try.
        /// </summary>
        internal void LoadData(string dataFile)
        {
            Context dataProcess = null;
            try
            {
                using (var reader = new FileStream(dataFile, FileMode.Open, FileAccess.Read))
                {
                    var serializer = new XmlSerializer(typeof(Context));
                    dataProcess = serializer.Deserialize(reader) as Context;
                }

                ConsoleHelper.WriteInformation($"Ficheiro de dados carregado com sucesso de: {dataFile}");
            }
            catch (Exception e)
            {
                ConsoleHelper.WriteError(e.ToString());
                throw new Exception("Não foi possível ler corretamente o ficheiro.", e);
            }


            if (dataProcess != null)
            {
                // Dictionary.Add throws on a repeated EmployeeKey, which ends the load before
                // Data, Parameters and MappData are replaced, though the dictionaries are already
                // rebuilt.
                EmployeesDictionary = new Dictionary<string, Employee>(dataProcess.Data.EmployeesList.Count);
                // Guarda listagens
                foreach (var employee in dataProcess.Data.EmployeesList)
                {
                    EmployeesDictionary.Add(employee.EmployeeKey, employee);
                }

                ContractsDictionary = new Dictionary<string, Contract>(dataProcess.Data.ContractsList.Count);
                foreach (var contract in dataProcess.Data.ContractsList)
                {
                    // Both keys go into one dictionary, so an employee with two contracts, or an
                    // employee key equal to some contract key, makes Add throw.
                    ContractsDictionary.Add(contract.InnerEmployeeKey, contract);
                    ContractsDictionary.Add(contract.ContractKey, contract);
                }

                // Faz ligações
                foreach (var item in dataProcess.Data.EmployeeEducationsList)
                {
                    // Links each record to its employee object; an unknown key throws and stops
                    // the load.
                    item.Employee = FindEmployee(item.InnerEmployeeKey);                    
                }
                foreach (var item in dataProcess.Data.ContractsList)
                {
                    item.Employee = FindEmployee(item.InnerEmployeeKey);
                    // Tax periods get a back-reference to the contract that owns them.
                    foreach (var subitem in item.TaxDataContractPeriods)
                        subitem.Contract = item;
                }
                // Every contract-related list is resolved by InnerContractKey through
                // FindContract, which accepts either a contract key or an employee key.
                foreach (var item in dataProcess.Data.ContractsEarningList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ContractsDeductionList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ContractsCumulatedList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ContractScheduleList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ContractsPlanList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ContractsBenefitAccountList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.BenefitAccountEntriesList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }

                foreach (var item in dataProcess.Data.AbsencesList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.VacationsList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ExtraEarningsList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.ExtraHoursList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.VocationalTrainingsList)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }
                foreach (var item in dataProcess.Data.DimensionSets)
                {
                    item.Contract = FindContract(item.InnerContractKey);                    
                }

                // State is replaced only after every link has succeeded. UseDataFile is set on the
                // loaded parameters, and FileMappData and MappData become the same instance, so a
                // change to one shows in the other.
                Data = dataProcess.Data;
                Parameters = dataProcess.Parameters;
                Parameters.UseDataFile = true;
                MappData = dataProcess.MappData;
                FileMappData = dataProcess.MappData;
            }

        }

    }

}
