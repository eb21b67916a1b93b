/*
 * Extracts payroll source data from an ERP database and turns the rows into entity lists and
 * code-mapping lists. Raw SQL runs through the derived engine's GetData. Initialize must run
 * first, since it builds the QuerysHelper that supplies most of the queries. Each loader passes a
 * SQL text and a row mapper to GetEntityData, which fills $$NAME$$ tokens from the context's
 * Parameters, runs the query for the source company, maps the rows and reports progress. Mapping
 * lists go through GetMappItemsFromSQL, which refills a MappItems instance held by the caller or
 * the context. Most column reads pass through SafeType, which turns DBNull, null and blank strings
 * into defaults.
 */
using Ixriren.HumanResources.GotoPayroll.Attributes;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Enums;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{
    /// <summary>
    /// Base for ERP-specific engines. Subclasses supply login, company listing, raw query execution
    /// and the country key. This class holds the shared query calls and row mappers, and most
    /// members are virtual so an engine can override a single extraction.
    /// </summary>
    public abstract class EngineBase
    {
        #region Properties
        /// <summary>
        /// ERP version given to Initialize; the same number is handed to QuerysHelper so the
        /// queries match that version.
        /// </summary>
        public int ErpVersion { get; private set; }

        /// <summary>
        /// Product line given to Initialize; only code inside this class can set it.
        /// </summary>
        public LinhaProdutos Line { get; private set; }

        /// <summary>
        /// Instance name given to Initialize.
        /// </summary>
        public string Instance { get; private set; }

        public string ErpInstallPath { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Source of the version-specific query texts (QueryEmployees, QueryContracts and others)
        /// read by the loaders. It is null until Initialize runs, so calling any of those loaders
        /// earlier fails.
        /// </summary>
        public QuerysHelper Helper { get; set; }
        #endregion

        #region Methods
        public abstract ErpUser ValidateLogin(string user, string pwd, bool winAuth);

        public abstract IEnumerable<Company> GetCompanies(ProgressChangedEventHandler progress, CancelEventArgs cancelArgs);

        /// <summary>
        /// Runs a finished SQL text against the given company's database. GetEntityData and
        /// GetOtherMappings read Rows from the result at once, so an implementation must return a
        /// table, not null, even when the query yields nothing.
        /// </summary>
        public abstract DataTable GetData(string company, string query);

        public abstract string GetCountryKey();
        
        /// <summary>
        /// Stores the connection identity and builds a new QuerysHelper for the version, returning
        /// true in this base. Calling it again replaces Helper, so later queries follow the new
        /// version.
        /// </summary>
        public virtual bool Initialize(LinhaProdutos line, string instance, int version)
        {
            Line = line;
            Instance = instance;
            ErpVersion = version;
            Helper = new QuerysHelper(version);
            return true;
        }

        /// <summary>
        /// The base answer is false for every engine that does not override it.
        /// </summary>
        public virtual bool IsPublicSector()
        {
            return false;
        }

        /// <summary>
        /// The base answer accepts any company; engines override it to reject a source they cannot
        /// read.
        /// </summary>
        public virtual bool IsVersionValid(string company)
        {
            return true;
        }


        #region Get EntityData

        /// <summary>
        /// Extraction loop shared by the entity and mapping loaders. It substitutes parameters into
        /// the query, runs it through GetData for Parameters.SourceCompany.Codigo, and keeps each
        /// non-null mapper result in row order. A new BindingList is built on each call.
        /// Cancellation is checked only between rows, after the query has already run.
        /// </summary>
        public virtual BindingList<T> GetEntityData<T>(Func<DataRow, Context, T> mapper, Context context, string query, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelEventArgs)
        {
            BindingList<T> list = new BindingList<T>();
            StringBuilder sb = new StringBuilder(query);

            // Each public property of the Parameters object fills a token made of its upper-cased
            // name between $$ marks, so a property DataInicio fills $$DATAINICIO$$. Tokens with no
            // matching property stay in the SQL as literal text.
            foreach (var prop in context.Parameters.GetType().GetProperties())
            {
                var value = prop.GetValue(context.Parameters, null);
                // A class-typed value is reduced to its property marked with KeyAttribute, so an
                // entity parameter contributes its key instead of its ToString text. A class with
                // no such property, string included, keeps its own value.
                if (value != null && value.GetType().IsClass)
				{
                    var keyProp = value.GetType().GetProperties().FirstOrDefault(e => Attribute.IsDefined(e, typeof(System.ComponentModel.DataAnnotations.KeyAttribute)));
                    if (keyProp != null)
					{
                        value = keyProp.GetValue(value, null);
                    }
                }

                // SafeType turns null, DBNull and blank strings into null, and
                // StringBuilder.Replace with a null replacement removes the token, leaving ''
                // where the query wrapped it in quotes. DateTime values become the sortable
                // pattern yyyy-MM-ddTHH:mm:ss. Numbers go through Convert.ToString with the
                // current culture, so the decimal separator depends on it.
                string text = SafeType<string>(value);
                // Single quotes are doubled, so a value d'x becomes d''x and stays inside the SQL
                // literal that surrounds the token.
                sb.Replace("$$" + prop.Name.ToUpper() + "$$", text?.Replace("'", "''"));
            }

            string finalQuery = sb.ToString();

            // The company passed to GetData always comes from Parameters.SourceCompany.
            DataTable data = GetData(context.Parameters.SourceCompany.Codigo, finalQuery);

            int len = data.Rows.Count;

            int count = 0;

            // The mapper is called twice for each row, once for the null test and once for the
            // stored item. It must therefore give the same answer both times, and any lookups it
            // makes happen twice. A null result skips the row but the row still counts toward
            // progress.
            if (len > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    if (mapper(row, context) != null)
                    {
                        list.Add(mapper(row, context));
                    }
                    count++;
                    // Progress is the share of rows processed, rounded by Convert.ToInt32 to the
                    // nearest value with ties going to even. With 8 rows the first row reports
                    // 12.5 → 12, the second 25 and the last 100. An empty result sends no progress
                    // at all.
                    progressDispatcher?.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32((100.0 / len) * count), null));
                    // The caller sets Cancel on the shared CancelEventArgs. The check follows the
                    // current row's progress report, and the exception discards the partly built
                    // list.
                    if (cancelEventArgs?.Cancel == true)
					{
                        throw new OperationCanceledException();
					}
                }
            }

            return list;
        }

        /// <summary>
        /// Loads employees with QueryEmployees. The contract and education mappers resolve
        /// EmployeeKey through context.FindEmployee, so their results depend on which employees the
        /// context holds when they run.
        /// </summary>
        public virtual BindingList<Employee> GetEmployees(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
		{
            return GetEntityData(EmployeeMapper, context, Helper.QueryEmployees, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// Maps one employee row. Gender and IdDocType are converted with Convert.ToInt32 directly
        /// instead of SafeType, so those columns must hold a number; the other columns fall back to
        /// defaults on DBNull. TaxID comes from the CompanyTaxID column, and Position fills both
        /// Position and InnerPosition.
        /// </summary>
        private Employee EmployeeMapper(DataRow row, Context context)
        {
            return new Employee
            {
                EmployeeKey = SafeType<string>(row["EmployeeKey"]),
                Name = SafeType<string>(row["Name"]),
                SearchTerm = SafeType<string>(row["SearchTerm"]),
                TaxID = SafeType<string>(row["CompanyTaxID"]),
                NISS = SafeType<string>(row["NISS"]),
                Country = SafeType<string>(row["Country"]),
                ElectronicMail = SafeType<string>(row["ElectronicMail"]),
                WebsiteUrl = SafeType<string>(row["WebsiteUrl"]),
                Mobile = SafeType<string>(row["Mobile"]),
                Telephone = SafeType<string>(row["Telephone"]),
                Gender = (GenderType)Convert.ToInt32(row["Gender"]),
                BirthDate = SafeType<DateTime>(row["BirthDate"]),
                Position = SafeType<string>(row["Position"]),
                InnerPosition = SafeType<string>(row["Position"]),
                PostalZone = SafeType<string>(row["PostalZone"]),
                CityName = SafeType<string>(row["CityName"]),
                BuildingNumber = SafeType<string>(row["BuildingNumber"]),
                StreetName = SafeType<string>(row["StreetName"]),
                IdDocType = (DocumentTypeEnumeration)Convert.ToInt32(row["IdDocType"]),
                IdDocNumber = SafeType<string>(row["IdDocNumber"]),
                IdDocValidity = SafeType<DateTime?>(row["IdDocValidity"]),
                IdDocIssueLocation = SafeType<string>(row["IdDocIssueLocation"]),
                IdDocIssueDate = SafeType<DateTime?>(row["IdDocIssueDate"]),
                Nationality = SafeType<string>(row["Nationality"]),
            };
        }

        /// <summary>
        /// Loads contracts with QueryContracts.
        /// </summary>
        public virtual BindingList<Contract> GetContracts(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(ContractMapper, context, Helper.QueryContracts, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// Maps one contract row. HiringReason, WorkLocation, NonWorkingDays, WorkRuleSet,
        /// Profession, ProfessionalCategory and Department are each copied into a plain and an
        /// Inner property. Integer and flag columns read as 0 or false on DBNull. Enum columns go
        /// through SafeType's int step, so a blank enum column becomes the enum's zero value.
        /// </summary>
        private Contract ContractMapper(DataRow row, Context context)
        {
            var contract = new Contract
            {
                Company = SafeType<string>(row["Company"]),
                Employee = context.FindEmployee(SafeType<string>(row["EmployeeKey"])),
                HiringDate = SafeType<DateTime>(row["HiringDate"]),
                HiringReason = SafeType<string>(row["HiringReason"]),
                InnerHiringReason = SafeType<string>(row["HiringReason"]),
                WorkLocation = SafeType<string>(row["WorkLocation"]),
                InnerWorkLocation = SafeType<string>(row["WorkLocation"]),
                TrialPeriodDays = SafeType<int>(row["TrialPeriodDays"]),
                WorkTimeDuration = SafeType<byte>(row["WorkTimeDuration"]),
                HourlyWageFormula = SafeType<HourlyWageFormulaEnumeration>(row["HourlyWageFormula"]),
                HourlyWage = SafeType<decimal>(row["HourlyWage"]),
                PaymentMethod = SafeType<string>(row["PaymentMethod"]),
                SWIFT = SafeType<string>(row["SWIFT"]),
                IBAN = SafeType<string>(row["IBAN"]),
                ProcessingStartPeriod = SafeType<DateTime>(row["ProcessingStartPeriod"]),
                EndDate = SafeType<DateTime?>(row["EndDate"]),
                LeavingReason = SafeType<string>(row["LeavingReason"]),
                PeriodStart = SafeType<DateTime>(row["PeriodStart"]),
                PeriodEnd = SafeType<DateTime?>(row["PeriodEnd"]),
                TaxResidence = SafeType<TaxResidenceEnumeration>(row["TaxResidence"]),
                TaxJurisdictionService = SafeType<string>(row["TaxJurisdictionService"]),
                EarningType = SafeType<EarningTypeEnumeration>(row["EarningType"]),
                FiscalState = SafeType<FiscalStateEnumeration>(row["FiscalState"]),
                EarningHolders = SafeType<byte>(row["EarningHolders"]),
                Dependants = SafeType<byte>(row["Dependants"]),
                DisabilityDegreeDependents = SafeType<byte>(row["DisabilityDegreeDependents"]),
                FixedTax = SafeType<byte>(row["FixedTax"]),
                DisabilityDegreeHolder = SafeType<bool>(row["DisabilityDegreeHolder"]),
                SecondHolderMajorEarning = SafeType<bool>(row["SecondHolderMajorEarning"]),
                SecondHolderDisabilityDegree = SafeType<bool>(row["SecondHolderDisabilityDegree"]),
                ContractPostingProfile = SafeType<string>(row["ContractPostingProfile"]),
                NonWorkingDays = SafeType<string>(row["NonWorkingDays"]),
                InnerNonWorkingDays = SafeType<string>(row["NonWorkingDays"]),
                WorkRuleSet = SafeType<string>(row["WorkRuleSet"]),
                InnerWorkRuleSet = SafeType<string>(row["WorkRuleSet"]),
                Profession = SafeType<string>(row["Profession"]),
                InnerProfession = SafeType<string>(row["Profession"]),
                ProfessionalCategory = SafeType<string>(row["ProfessionalCategory"]),
                InnerProfessionalCategory = SafeType<string>(row["ProfessionalCategory"]),
                Department = SafeType<string>(row["Department"]),
                InnerDepartement = SafeType<string>(row["Department"]),
                EarningStartYear = SafeType<int>(row["EarningStartYear"]),
                EarningsSuspensionYears = SafeType<int>(row["EarningsSuspensionYears"]),
            };

            // The single initial tax period is built after the initializer because its constructor
            // takes the already populated contract.
            contract.TaxDataContractPeriods = new List<TaxDataContractPeriod> { new TaxDataContractPeriod(contract) };

            return contract;
        }

        /// <summary>
        /// Loads schedule lines, then adjusts each contract's set so its coverage starts at the
        /// hiring date and ends open.
        /// </summary>
        public virtual BindingList<ContractScheduleResource> GetContractSchedules(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            var list = GetEntityData(ContractSchedulesMapper, context, Helper.QueryContractSchedules, progressDispatcher, cancelObject);
            // Lines are grouped by ContractKey. OrderBy puts a null StartDate first, so a line
            // with no start is the one given the hiring date. A contract with one line gets both
            // the hiring date and a null EndDate on that line.
            foreach (var contractGroup in list.GroupBy(e => e.ContractKey))
			{
                var first = contractGroup.OrderBy(e => e.StartDate).FirstOrDefault();
                if (first != null)
				{
                    first.StartDate = first.Contract.HiringDate;
                }

                // This second sort runs after the first line's StartDate was replaced by
                // HiringDate, so the last line is chosen against the updated dates.
                var last = contractGroup.OrderBy(e => e.StartDate).LastOrDefault();
                if (last != null)
				{
                    last.EndDate = null;
                }
            }
            return list;
        }

        /// <summary>
        /// Each schedule line is tied to a contract through context.FindContract on EmployeeKey;
        /// Schedule fills both Schedule and InnerSchedule.
        /// </summary>
        private ContractScheduleResource ContractSchedulesMapper(DataRow row, Context context)
        {
            return new ContractScheduleResource
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                StartDate = SafeType<DateTime?>(row["StartDate"]),
                EndDate = SafeType<DateTime?>(row["EndDate"]),
                Schedule = SafeType<string>(row["Schedule"]),
                InnerSchedule = SafeType<string>(row["Schedule"]),
            };
        }

        /// <summary>
        /// Work rule sets used by employees whose situation type is not 2 and who were not
        /// dismissed before $$DATAINICIO$$. Employees with no Situacoes row are left out too: their
        /// S.Tipo is NULL, and NULL &lt;&gt; 2 is not true. Codes are trimmed for Codigo and
        /// Destino, so From and To start equal.
        /// </summary>
        internal MappItems GetWorkRuleSets(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.WorkRuleSets, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM(Instrumento)), Descricao, Destino = RTRIM(LTRIM(Instrumento)) FROM Instrumentos WITH (NOLOCK) 
WHERE Instrumento IN (SELECT Instrumento FROM Funcionarios f
					    left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
					    WHERE Instrumento IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Uses the same employee filter. The schedule assignment must also be open or end on or
        /// after the last day of the start month, which EOMONTH derives from $$DATAINICIO$$.
        /// </summary>
        internal MappItems GetSchedules(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.Schedules, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM([Horario])), [Descricao],  Destino = RTRIM(LTRIM([Horario])) FROM [HorariosTrabalho] WITH (NOLOCK) 
WHERE Horario IN (SELECT Horario FROM FuncHorarios hf
                inner join Funcionarios f on f.Codigo = hf.Funcionario
                left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
                WHERE Horario IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$') AND (hf.DataFim iS NULL OR hf.DataFim >= EOMONTH('$$DATAINICIO$$')))
ORDER BY Codigo");
        }

        /// <summary>
        /// Each active employee's calendar comes from the work calendar of the employee's
        /// establishment, falling back to the calendar of the general parameters' work calendar.
        /// The CROSS JOIN needs that TOP 1 subquery to return a row. If ParametrosBAS has no joined
        /// calendar, the cross join is empty and no calendar is listed.
        /// </summary>
        internal MappItems GetCalendars(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.Calendars, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM(Calendario)), Descricao, Destino = RTRIM(LTRIM(Calendario)) FROM BAS_Calendarios 
WHERE Calendario IN (SELECT COALESCE(CT.Calendario, CTGERAL.Calendario)
                    FROM Funcionarios f
                    LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
                    LEFT JOIN Estabelecimentos E ON F.CodEstabelecimento = E.Estabelecimento
                    LEFT JOIN BAS_CalendariosTrabalho CT ON E.CalendarioTrabalho = CT.CalendarioTrabalho
                    CROSS JOIN (
	                    SELECT TOP 1 CT.Calendario
	                    FROM	ParametrosBAS PB
			                    INNER JOIN BAS_CalendariosTrabalho CT ON PB.CalendarioTrabalho = CT.CalendarioTrabalho) CTGERAL
                    WHERE COALESCE(CT.Calendario, CTGERAL.Calendario) IS NOT NULL AND S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Fills the default-mapping calendar list with the calendar set in ParametrosBAS; progress
        /// and cancel are optional here. TOP 1 has no ORDER BY, so with several parameter rows the
        /// database decides which one is taken.
        /// </summary>
        internal MappItems GetDefaultCalendar(Context context, ProgressChangedEventHandler p = null, CancelEventArgs a = null)
        {
            return GetMappItemsFromSQL(context.DefaultMappData.Calendars, context, p, a,
                $@"SELECT TOP 1 Codigo = LTRIM(RTRIM(CT.Calendario)), Descricao, Destino = LTRIM(RTRIM(CT.Calendario)) FROM ParametrosBAS PB INNER JOIN BAS_CalendariosTrabalho CT ON PB.CalendarioTrabalho = CT.CalendarioTrabalho");
        }

        /// <summary>
        /// The profession destination is 'PS' plus CodigoQP when that code is present. NULLIF turns
        /// an empty CodigoQP into NULL, 'PS' + NULL is NULL, and COALESCE then falls back to the
        /// profession code. CodigoQP 7 gives PS7, and an empty one gives the profession code
        /// itself.
        /// </summary>
        internal MappItems GetProfessions(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.Professions, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM(Profissao)), Descricao, Destino = RTRIM(LTRIM(COALESCE('PS' + NULLIF(CodigoQP, ''), Profissao))) FROM Profissoes
WHERE Profissao IN (SELECT Profissao FROM Funcionarios f
					left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
					WHERE Profissao IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Loads contract deductions; the mapper always leaves PeriodEnd null, whatever the row
        /// holds.
        /// </summary>
        public virtual BindingList<ContractsDeduction> GetContractsDeductions(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(ContractsDeductionMapper, context, Helper.QueryContractsDeductions, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// Deduction fills both Deduction and InnerDeduction. The value and percentage targets are
        /// nullable, so they stay null when the column is DBNull.
        /// </summary>
        private ContractsDeduction ContractsDeductionMapper(DataRow row, Context context)
        {
            return new ContractsDeduction
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                Deduction = SafeType<string>(row["Deduction"]),
                InnerDeduction = SafeType<string>(row["Deduction"]),
                PeriodStart = SafeType<DateTime>(row["PeriodStart"]),
                PeriodEnd = null,
                CalculationKind = SafeType<DeductionValueKindEnumeration>(row["CalculationKind"]),
                EmployeeValue = SafeType<decimal?>(row["EmployeeValue"]),
                EmployeePercentage = SafeType<decimal?>(row["EmployeePercentage"]),
                EmployeeFormulaValue = SafeType<string>(row["EmployeeFormulaValue"]),
                EmployeeFormulaPercentage = SafeType<string>(row["EmployeeFormulaPercentage"]),
                Currency = SafeType<string>(row["Currency"])
            };
        }

        /// <summary>
        /// Loads recurring contract earnings with QueryContractsEarning.
        /// </summary>
        public virtual BindingList<ContractsEarning> GetContractsEarnings(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(ContractsEarningsMapper, context, Helper.QueryContractsEarning, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// The nullable quantity and money columns stay null on DBNull, while QuantityKind and
        /// ValueKind drop to the enum's zero value.
        /// </summary>
        private ContractsEarning ContractsEarningsMapper(DataRow row, Context context)
        {
            return new ContractsEarning
            {
                Earning = SafeType<string>(row["Earning"]),
                InnerEarning = SafeType<string>(row["Earning"]),
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                PeriodStart = SafeType<DateTime>(row["PeriodStart"]),
                PeriodEnd = SafeType<DateTime?>(row["PeriodEnd"]),
                QuantityKind = SafeType<QuantityKindEnumeration>(row["QuantityKind"]),
                QuantityValue = SafeType<decimal?>(row["QuantityValue"]),
                QuantityFormula = SafeType<string>(row["QuantityFormula"]),
                ValueKind = SafeType<EarningValueKindEnumeration>(row["ValueKind"]),
                ValueMoney = SafeType<decimal?>(row["ValueMoney"]),
                ValueFormula = SafeType<string>(row["ValueFormula"]),
                Currency = SafeType<string>(row["Currency"]),
            };
        }

        /// <summary>
        /// Loads yearly accumulated values per contract.
        /// </summary>
        public virtual BindingList<ContractsCumulated> GetContractsCumulated(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(ContractsCumulatedMapper, context, Helper.QueryContractsCumulated, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// Amounts are non-nullable decimals, so a DBNull amount reads as 0 rather than null.
        /// </summary>
        private ContractsCumulated ContractsCumulatedMapper(DataRow row, Context context)
        {
            return new ContractsCumulated
            {
                Year = SafeType<int>(row["Year"]),
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                Deduction = SafeType<string>(row["Deduction"]),
                InnerDeduction = SafeType<string>(row["Deduction"]),
                EarningNature = SafeType<string>(row["EarningNature"]),
                InnerEarningNature = SafeType<string>(row["EarningNature"]),
                SubjectValue = SafeType<decimal>(row["SubjectValue"]),
                ExemptValue = SafeType<decimal>(row["ExemptValue"]),
                FreeValue = SafeType<decimal>(row["FreeValue"]),
                EmployeeValue = SafeType<decimal>(row["EmployeeValue"]),
                CompanyValue = SafeType<decimal>(row["CompanyValue"]),
                Currency = SafeType<string>(row["Currency"]),
            };
        }

        /// <summary>
        /// Loads contract plan lines with QueryContractsPlan.
        /// </summary>
        public virtual BindingList<ContractsPlan> GetContractsPlan(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(ContractsPlanMapper, context, Helper.QueryContractsPlan, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// The prior-notice columns become double and Ordem becomes a byte. Convert.ToByte throws
        /// OverflowException for a value above 255 or below 0.
        /// </summary>
        private ContractsPlan ContractsPlanMapper(DataRow row, Context context)
        {
            return new ContractsPlan
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                ContractType = SafeType<string>(row["ContractType"]),
                InnerContractType = SafeType<string>(row["ContractType"]),
                ContractLineState = SafeType<ContractLineStateEnumeration>(row["ContractLineState"]),
                StartDate = SafeType<DateTime>(row["StartDate"]),
                Duration = SafeType<int?>(row["Duration"]),
                EstimatedEndDate = SafeType<DateTime?>(row["EstimatedEndDate"]),
                EmployeeExpiryPriorNotice = SafeType<double>(row["EmployeeExpiryPriorNotice"]),
                CompanyExpiryPriorNotice = SafeType<double>(row["CompanyExpiryPriorNotice"]),
                Ordem = SafeType<byte>(row["Ordem"]),
                EndDate = SafeType<DateTime?>(row["EndDate"]),
            };
        }

        /// <summary>
        /// Loads benefit account definitions per contract.
        /// </summary>
        public virtual BindingList<ContractsBenefitAccount> GetContractsBenefitAccount(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(ContractBenefitAccountMapper, context, Helper.QueryContractsBenefitAccount, progressDispatcher, cancelObject);
        }

        private ContractsBenefitAccount ContractBenefitAccountMapper(DataRow row, Context context)
        {
            return new ContractsBenefitAccount
            {
                BenefitAccountTarget = SafeType<BenefitAccountTarget>(row["BenefitAccountTarget"]),
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                BenefitAccountType = SafeType<string>(row["BenefitAccountType"]),
                InnerBenefitAccountType = SafeType<string>(row["BenefitAccountType"]),
                Timing = SafeType<CustomTimingEnumeration>(row["Timing"]),
                PeriodStart = SafeType<DateTime>(row["PeriodStart"]),
                PeriodEnd = SafeType<DateTime?>(row["PeriodEnd"]),
                DebitFormulaKind = SafeType<ContractBenefitAccountDebitFormulaKindEnumeration>(row["DebitFormulaKind"]),
                DebitFormula = SafeType<string>(row["DebitFormula"]),
            };
        }

        /// <summary>
        /// Loads benefit account movements.
        /// </summary>
        public virtual BindingList<BenefitAccountEntry> GetBenefitAccountEntries(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetEntityData(BenefitAccountEntriesMapper, context, Helper.QueryBenefitAccountEntries, progressDispatcher, cancelObject);
        }

        /// <summary>
        /// EntryType goes through SafeType&lt;int&gt; and an explicit cast, so DBNull gives the
        /// enum's zero value.
        /// </summary>
        private BenefitAccountEntry BenefitAccountEntriesMapper(DataRow row, Context context)
        {
            return new BenefitAccountEntry
            {
                BenefitAccountTarget = SafeType<BenefitAccountTarget>(row["BenefitAccountTarget"]),
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                Period = SafeType<DateTime>(row["Period"]),
                BenefitAccountType = SafeType<string>(row["BenefitAccountType"]),
                InnerBenefitAccountType = SafeType<string>(row["BenefitAccountType"]),
                Credit = SafeType<decimal>(row["Credit"]),
                Debit = SafeType<decimal>(row["Debit"]),
                EntryType = (BenefitAccountEntryTypeEnumeration)SafeType<int>(row["EntryType"]),
                Notes = SafeType<string>(row["Notes"]),
            };
        }

        /// <summary>
        /// Loads training records per contract; TrainingArea fills both the plain and the Inner
        /// property.
        /// </summary>
        internal BindingList<VocationalTrainingResource> GetVocationalTrainings(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetEntityData(VocationalTrainingsMapper, context, Helper.QueryVocationalTrainings, p, a);
        }

        private VocationalTrainingResource VocationalTrainingsMapper(DataRow row, Context context)
        {
            return new VocationalTrainingResource
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                Designation = SafeType<string>(row["Designation"]),
                StartDate = SafeType<DateTime?>(row["StartDate"]),
                EndDate = SafeType<DateTime?>(row["EndDate"]),
                Duration = SafeType<decimal?>(row["Duration"]),
                Evaluation = SafeType<string>(row["Evaluation"]),
                CertificationType = SafeType<string>(row["CertificationType"]),
                TrainingArea = SafeType<string>(row["TrainingArea"]),
                InnerTrainingArea = SafeType<string>(row["TrainingArea"]),
                TrainingEntity = SafeType<string>(row["TrainingEntity"]),
                TrainingEntityType = SafeType<string>(row["TrainingEntityType"]),
                TrainingInitiative = SafeType<string>(row["TrainingInitiative"]),
                TrainingQualificationLevel = SafeType<string>(row["TrainingQualificationLevel"]),
                TrainingReferencePeriod = SafeType<string>(row["TrainingReferencePeriod"]),
                TrainingSchedule = SafeType<string>(row["TrainingSchedule"]),
                TrainingType = SafeType<string>(row["TrainingType"]),
            };
        }

        /// <summary>
        /// Reads settings with QuerySettings and maps only the first row, returning null when the
        /// query gives no rows. Unlike the other loaders it calls GetData directly, so no $$ tokens
        /// in QuerySettings are replaced and no progress or cancellation applies.
        /// </summary>
        public OtherMappings GetOtherMappings(Context context)
        {
            var data = GetData(context.Parameters.SourceCompany.Codigo, Helper.QuerySettings);
            if(data.Rows.Count > 0)
            {
                return OtherMappingsMapper(data.Rows[0], context);
            }
            return null;
        }

        /// <summary>
        /// Every column is read as text; a column missing from the settings row makes the DataRow
        /// indexer throw ArgumentException.
        /// </summary>
        private OtherMappings OtherMappingsMapper(DataRow row, Context context)
        {
            return new OtherMappings
            {
                Vencimento = SafeType<string>(row["Vencimento"]),
                Diuturnidades = SafeType<string>(row["Diuturnidades"]),
                AbonoFalhas = SafeType<string>(row["AbonoFalhas"]),
                SubFerias = SafeType<string>(row["SubFerias"]),
                SubNatal = SafeType<string>(row["SubNatal"]),
                SubAlDiasProc = SafeType<string>(row["SubAlDiasProc"]),
                SubAlValorFixo = SafeType<string>(row["SubAlValorFixo"]),
                SubAlEspecie = SafeType<string>(row["SubAlEspecie"]),
                SubTurno = SafeType<string>(row["SubTurno"]),
                MesFeriasAno = SafeType<string>(row["MesFeriasAno"]),
                SubFeriasAno = SafeType<string>(row["SubFeriasAno"]),
                PropSubNatal = SafeType<string>(row["PropSubNatal"]),
                FeriasNaoGozadas = SafeType<string>(row["FeriasNaoGozadas"]),
            };
        }

        /// <summary>
        /// Loads cost distribution rows per contract; rows left with no dimension code are dropped
        /// by GetEntityData.
        /// </summary>
        internal BindingList<DimensionSetData> GetDimensionSets(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetEntityData(DimensionSetMapper, context, Helper.QueryDimensionSets, p, a);
        }
        
        /// <summary>
        /// A dimension code is read only when the matching OtherMappings setting (CentroCusto,
        /// PlanoFuncional, Analitica) is not blank, so an unused dimension stays null even if the
        /// query returns a value. When all three end up blank the mapper returns null and the row
        /// is skipped.
        /// </summary>
        private DimensionSetData DimensionSetMapper(DataRow row, Context context)
        {
            var dimensionSet = new DimensionSetData
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                CodigoCentroCusto = !string.IsNullOrWhiteSpace(context.Parameters.OtherMappings.CentroCusto) ? SafeType<string>(row["CodigoCentroCusto"]) : null,
                CodigoPlanoFuncional = !string.IsNullOrWhiteSpace(context.Parameters.OtherMappings.PlanoFuncional) ? SafeType<string>(row["CodigoPlanoFuncional"]) : null,
                CodigoAnalitica = !string.IsNullOrWhiteSpace(context.Parameters.OtherMappings.Analitica) ? SafeType<string>(row["CodigoAnalitica"]) : null,
                Percentage = SafeType<decimal>(row["Percentagem"]),
            };
            // The contract lookup must succeed, because the period start is read from the
            // contract's ProcessingStartPeriod.
            dimensionSet.PeriodStart = dimensionSet.Contract.ProcessingStartPeriod;

            if (string.IsNullOrWhiteSpace(dimensionSet.CodigoCentroCusto) && string.IsNullOrWhiteSpace(dimensionSet.CodigoPlanoFuncional) && string.IsNullOrWhiteSpace(dimensionSet.CodigoAnalitica))
                return null;
            
            return dimensionSet;
        }


        /// <summary>
        /// Returns earning and extra-hour codes in one list. Helper.QueryFilterEarnings is pasted
        /// into IN ({0}) by string.Format, so it must be SQL that fits there, such as a subquery or
        /// a value list. Any $$ tokens it holds are filled afterwards by GetEntityData along with
        /// the rest of the text.
        /// </summary>
        public virtual MappItems GetEarnings(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.Earnings, context, progressDispatcher, cancelObject,
                string.Format(
@"SELECT * FROM (
SELECT Codigo = RTRIM(LTRIM(Remuneracao)), Descricao, Destino = RTRIM(LTRIM(Remuneracao)) FROM Remuneracoes WITH (NOLOCK)
UNION ALL
select Codigo = RTRIM(LTRIM(HorasExtra)), Descricao, Destino = RTRIM(LTRIM(HorasExtra)) from HorasExtras
) AS T1 WHERE Codigo IN ({0}) 
ORDER BY Codigo", Helper.QueryFilterEarnings));
        }

        /// <summary>
        /// Builds the deduction list, then keeps only the codes that appear in contract deductions
        /// or accumulated values.
        /// </summary>
        public virtual MappItems GetDeductions(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            // Codigo joins the deduction code, 'SS' and a social security code. The LEFT JOIN
            // matches only for the deduction equal to ParametrosRHP.CodSegSocial and pairs it with
            // every SegSocial row. That deduction therefore appears once per social security code,
            // while Destino keeps the bare deduction code. Deduction D with SegSocial A gives
            // Codigo DSSA. Other deductions keep their plain code because ISNULL turns the
            // unmatched suffix into ''.
            context.MappData.Deductions = GetMappItemsFromSQL(context.MappData.Deductions, context, progressDispatcher, cancelObject,
                @"SELECT 
Codigo = RTRIM(LTRIM(D.Desconto)) + ISNULL('SS' + RTRIM(LTRIM(SS.SegSocial)), ''), 
Descricao = D.Descricao + CASE WHEN SS.Descricao IS NULL THEN '' ELSE +' - ' + SS.Descricao END, 
Destino = RTRIM(LTRIM(D.Desconto))
FROM Descontos D  WITH (NOLOCK)
    CROSS JOIN ParametrosRHP P WITH (NOLOCK)
    LEFT JOIN SegSocial SS with (nolock) ON D.Desconto = P.CodSegSocial"
);
            // Both usage lists are built with no progress handler but with the same cancel object.
            // Blank Deduction values map to null and are dropped.
            var contractsDeductions = GetEntityData((row, ctx) => SafeType<string>(row["Deduction"]), context, Helper.QueryContractsDeductions, default(ProgressChangedEventHandler), cancelObject);
            var cumulated = GetEntityData((row, ctx) => SafeType<string>(row["Deduction"]), context, Helper.QueryContractsCumulated, default(ProgressChangedEventHandler), cancelObject);
            // Union is lazy over the two in-memory lists and removes duplicates; each Any call
            // below walks it again.
            var union = contractsDeductions.Union(cumulated);

            // The items are copied out before Clear because Clear empties the same collection that
            // is being filtered.
            var mapItems = context.MappData.Deductions.ToList();

            context.MappData.Deductions.Clear();

            foreach (var mapItem in mapItems)
            {
                // The match is ordinal and case-sensitive, so From must equal a Deduction value
                // from those queries exactly, SS suffix included.
                if (union.Any(contractItem => contractItem == mapItem.From))
				{
                    context.MappData.Deductions.Add(mapItem);
                }
            }

            return context.MappData.Deductions;
        }

        /// <summary>
        /// Lists the contract types on renewal plan lines of active, not dismissed employees. When
        /// Helper.Is1010() is true, an extra INNER JOIN to TiposVinculo is spliced in; otherwise
        /// the empty string leaves the query unchanged. Codes are not trimmed here, unlike most
        /// lists.
        /// </summary>
        public virtual MappItems GetContractType(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.ContractType, context, progressDispatcher, cancelObject, $@"SELECT Codigo = TipoVinculo, Descricao, Destino = TipoVinculo FROM TiposVinculo WITH (nolock)
WHERE TipoVinculo IN (SELECT PR.TipoContrato FROM Funcionarios F
			INNER JOIN PlanoRenovacoesFunc PR ON PR.Funcionario = F.Codigo
			LEFT JOIN HistoricoContratoFunc HC ON HC.Funcionario = PR.Funcionario AND HC.NLinhaPlanoRenov = PR.IdLinha AND HC.TipoContrato = PR.TipoContrato AND HC.DataIni >= F.DataAdmissao
			LEFT JOIN Situacoes S ON F.Situacao = S.Situacao 
{(Helper.Is1010() ? "INNER JOIN TiposVinculo TV ON TV.TipoVinculo = PR.TipoContrato" : "")}
WHERE S.Tipo <> 2
            AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Works like GetEarnings, but extra hours come first and codes are not trimmed. The IN
        /// list comes from Helper.QueryFilterEarningNatures.
        /// </summary>
        public virtual MappItems GetEarningNatures(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.EarningNatures, context, progressDispatcher, cancelObject,
                string.Format(
@"Select * FROM 
(SELECT Codigo = HorasExtra, Descricao, Destino = HorasExtra FROM HorasExtras WITH(nolock)
UNION ALL
SELECT Codigo = Remuneracao, Descricao, Destino = Remuneracao FROM Remuneracoes WITH(nolock)
) X
WHERE X.Codigo IN ({0})
ORDER BY X.Codigo", Helper.QueryFilterEarningNatures));
        }
       

        /// <summary>
        /// Fills the list the caller passes instead of one held by the context. The three UNION ALL
        /// branches read FuncInfFerias, FuncInfSFerias and FuncInfNatal for $$YEAR$$. The first
        /// branch reports $$VACATIONSACCOUNTTYPE$$ for every matching row, and the other two report
        /// the employee's payment form. $$YEAR$$ sits outside quotes, so that parameter must render
        /// as a bare number.
        /// </summary>
        public virtual MappItems GetBenefitAccountTypes(MappItems items, Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(items, context, progressDispatcher, cancelObject,
                @"SELECT Codigo = FormaPagamento, Descricao, Destino = RTRIM(LTRIM(FormaPagamento)) FROM [FormasPagamentoSubsidios] WITH(nolock)
WHERE FormaPagamento IN (SELECT BenefitAccountType 
        FROM (
	        SELECT 
		        BenefitAccountType = '$$VACATIONSACCOUNTTYPE$$' -- Férias
	        FROM Funcionarios F
		        INNER JOIN FuncInfFerias FF ON FF.Funcionario = F.Codigo
		        LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
	        WHERE S.Tipo <> 2 AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
	        UNION ALL
	        SELECT 
		        BenefitAccountType = FP.FormaPagamento -- Sub. Férias
	        FROM Funcionarios F
		        INNER JOIN FuncInfSFerias FF ON FF.Funcionario = F.Codigo
		        LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		        LEFT JOIN [FormasPagamentoSubsidios] FP ON FP.FormaPagamento = F.FormaPagSF
	        WHERE S.Tipo <> 2 AND FF.Ano = $$YEAR$$ 
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
	        UNION ALL
	        SELECT 
		        BenefitAccountType = FP.FormaPagamento -- Sub. Natal
	        FROM Funcionarios F
		        INNER JOIN FuncInfNatal FF ON FF.Funcionario = F.Codigo
		        LEFT JOIN Situacoes S ON F.Situacao = S.Situacao
		        LEFT JOIN [FormasPagamentoSubsidios] FP ON FP.FormaPagamento = F.FormaPagSN
	        WHERE S.Tipo <> 2 AND FF.Ano = $$YEAR$$
                AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
        ) BC)
ORDER BY Codigo"
);
        }
        /// <summary>
        /// Fills the default work-location list with establishments whose Sede column is 1. No
        /// ORDER BY and no employee filter apply, and progress and cancel are optional.
        /// </summary>
        public virtual MappItems GetWorkLocationSede(Context context, ProgressChangedEventHandler progressDispatcher = null, CancelEventArgs cancelObject = null)
        {
            return GetMappItemsFromSQL(context.DefaultMappData.WorkLocations, context, progressDispatcher, cancelObject,
                @"SELECT Codigo = RTRIM(LTRIM(Estabelecimento)), Descricao = Nome, Destino = RTRIM(LTRIM(Estabelecimento)) FROM Estabelecimentos WITH (NOLOCK) WHERE Sede = 1");

        }

        /// <summary>
        /// Lists establishments referenced by active, not dismissed employees, with the same filter
        /// as the other code lists.
        /// </summary>
        public virtual MappItems GetWorkLocations(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.WorkLocations, context, progressDispatcher, cancelObject,
                @"SELECT Codigo = RTRIM(LTRIM(Estabelecimento)), Descricao = Nome, Destino = RTRIM(LTRIM(Estabelecimento)) FROM Estabelecimentos WITH (NOLOCK)
WHERE Estabelecimento IN (SELECT CodEstabelecimento FROM Funcionarios f WITH (NOLOCK)
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE CodEstabelecimento IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Positions come from each active employee's CargoPrincipal.
        /// </summary>
        public virtual MappItems GetPosition(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.Positions, context, progressDispatcher, cancelObject,
                @"SELECT Codigo = RTRIM(LTRIM(Cargo)), Descricao, Destino = RTRIM(LTRIM(Cargo)) FROM Cargos WITH (NOLOCK)
WHERE Cargo IN (SELECT CargoPrincipal FROM Funcionarios f WITH (NOLOCK)
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE CargoPrincipal IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Lists professional categories referenced by active, not dismissed employees.
        /// </summary>
        public virtual MappItems GetProfessionalCategories(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.ProfessionalCategories, context, progressDispatcher, cancelObject,
                @"SELECT Codigo = RTRIM(LTRIM(Categoria)), Descricao, Destino = RTRIM(LTRIM(Categoria)) FROM Categorias WITH (NOLOCK)
WHERE Categoria IN (SELECT Categoria FROM Funcionarios f WITH (NOLOCK)
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE Categoria IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Lists hiring reasons referenced through each employee's MotivoAdmissao.
        /// </summary>
        public virtual MappItems GetHiringReason(Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject)
        {
            return GetMappItemsFromSQL(context.MappData.HiringReason, context, progressDispatcher, cancelObject,
                @"SELECT Codigo = RTRIM(LTRIM(Motivo)), Descricao, Destino = RTRIM(LTRIM(Motivo)) FROM MotivosAdmissao WITH (NOLOCK)
WHERE Motivo IN (SELECT MotivoAdmissao FROM Funcionarios f WITH (NOLOCK)
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE MotivoAdmissao IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Lists education codes referenced by active, not dismissed employees.
        /// </summary>
        internal MappItems GetEducations(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.Educations, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM(Habilitacao)), Descricao, Destino = RTRIM(LTRIM(Habilitacao)) FROM Habilitacoes 
WHERE Habilitacao IN (SELECT Habilitacao FROM Funcionarios f WITH (NOLOCK)
left join Situacoes S WITH (NOLOCK) ON F.Situacao = S.Situacao
WHERE Habilitacao IS NOT NULL AND S.Tipo <> 2 AND (f.DataDemissao IS NULL OR f.DataDemissao >= '$$DATAINICIO$$'))
ORDER BY Codigo");
        }

        /// <summary>
        /// Lists absence codes recorded from $$DATAINICIO$$ on, excluding the four special codes
        /// held in ParametrosRHP; no employee status filter applies. If any of those parameter
        /// columns is NULL, its &lt;&gt; test is unknown for every row and the list comes back
        /// empty.
        /// </summary>
        internal MappItems GetAbsenceTypes(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.AbsenceTypes, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM([Falta])), Descricao, Destino = RTRIM(LTRIM([Falta])) FROM [Faltas] WITH (NOLOCK) 
WHERE Falta IN (SELECT cf.Falta
				FROM CadastroFaltas cf WITH (NOLOCK) CROSS JOIN ParametrosRHP P WITH (NOLOCK) 
				WHERE cf.Falta <> p.CodFaltaFicticia
				AND cf.Falta <> p.CodFaltaAlim
				AND cf.Falta <> p.CodFaltaTurno
				AND cf.Falta <> p.CodFaltaGozoFerias
				and cf.Data >= '$$DATAINICIO$$'
				Group by Falta) 
ORDER BY Codigo");
        }

        /// <summary>
        /// Lists courses assigned on or after both the employee's admission and
        /// $$TRAININGSTARTPERIOD$$. Parameters needs a property named TrainingStartPeriod for that
        /// token to be filled.
        /// </summary>
        internal MappItems GetTrainingAreas(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.TrainingArea, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM([Curso])), Descricao, Destino = RTRIM(LTRIM([Curso])) FROM Cursos WITH (NOLOCK) 
WHERE [Curso] IN (SELECT [Curso]
				FROM FuncCursos fc WITH (NOLOCK) 
				INNER JOIN Funcionarios F (NOLOCK) ON F.Codigo = fc.Funcionario
				LEFT JOIN Situacoes S (NOLOCK) ON F.Situacao = S.Situacao
				WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')
				AND fc.DataAtribuicao >= f.DataAdmissao AND fc.DataAtribuicao >= '$$TRAININGSTARTPERIOD$$') 
ORDER BY Codigo");
        }

        /// <summary>
        /// Lists departments of active, not dismissed employees. A NULL CodDepartamento never
        /// matches IN, so no explicit NULL filter is needed.
        /// </summary>
        internal MappItems GetDepartments(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetMappItemsFromSQL(context.MappData.Departments, context, p, a,
                @"SELECT Codigo = RTRIM(LTRIM([Departamento])), Descricao, Destino = RTRIM(LTRIM([Departamento])) FROM Departamentos WITH (NOLOCK) 
WHERE [Departamento] IN (SELECT [CodDepartamento]
				FROM Funcionarios F (NOLOCK)
				LEFT JOIN Situacoes S (NOLOCK) ON F.Situacao = S.Situacao
				WHERE S.Tipo <> 2 AND (F.DataDemissao IS NULL OR F.DataDemissao >= '$$DATAINICIO$$')) 
ORDER BY Codigo");
        }

        /// <summary>
        /// Loads absences with QueryAbsences.
        /// </summary>
        internal BindingList<AbsenceResource> GetAbsences(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetEntityData(AbsenceMapper, context, Helper.QueryAbsences, p, a);
        }

        /// <summary>
        /// Maps vacation rows the same way AbsenceMapper maps absences, then hands the list to
        /// AbsenceValidator.GroupConsecutiveDates and returns the list it gives back. The lambda
        /// reads the outer context, and GetEntityData passes that same object as c.
        /// </summary>
        internal BindingList<VacationResource> GetVacations(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return AbsenceValidator.GroupConsecutiveDates(GetEntityData((row, c) => new VacationResource()
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                AbsenceType = SafeType<string>(row["AbsenceType"]),
                InnerAbsenceType = SafeType<string>(row["AbsenceType"]),
                StartDate = SafeType<DateTime?>(row["StartDate"]),
                EndDate = SafeType<DateTime?>(row["EndDate"]),
                Duration = Math.Round(SafeType<decimal?>(row["Duration"]) ?? 0M, 2),
                Percentage = Math.Round(SafeType<decimal?>(row["Percentage"]) ?? 0M, 2),
                Unit = SafeType<UnitEnumeration>(row["Unit"]),
                Remarks = SafeType<string>(row["Remarks"]),
            }, context, Helper.QueryVacations, p, a));
        }

        /// <summary>
        /// Duration and Percentage become 0 on DBNull and are rounded to two decimals with
        /// Math.Round's default to-even rule: 7.456 gives 7.46 and 1.005 gives 1.00.
        /// </summary>
        private AbsenceResource AbsenceMapper(DataRow row, Context context)
        {
            return new AbsenceResource()
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                AbsenceType = SafeType<string>(row["AbsenceType"]),
                InnerAbsenceType = SafeType<string>(row["AbsenceType"]),
                StartDate = SafeType<DateTime?>(row["StartDate"]),
                EndDate = SafeType<DateTime?>(row["EndDate"]),
                Duration = Math.Round(SafeType<decimal?>(row["Duration"]) ?? 0M, 2),
                Percentage = Math.Round(SafeType<decimal?>(row["Percentage"]) ?? 0M, 2),
                Unit = SafeType<UnitEnumeration>(row["Unit"]),
                Remarks = SafeType<string>(row["Remarks"]),
            };
        }

        /// <summary>
        /// Extra hours and extra earnings share ExtraEarningMapper, so QueryExtraHours and
        /// QueryExtraEarnings must return the same column names.
        /// </summary>
        internal BindingList<ExtraEarningResource> GetExtraHours(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetEntityData(ExtraEarningMapper, context, Helper.QueryExtraHours, p, a);
        }

        internal BindingList<ExtraEarningResource> GetExtraEarnings(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetEntityData(ExtraEarningMapper, context, Helper.QueryExtraEarnings, p, a);
        }

        /// <summary>
        /// Timing and ValueKind fall to the enum's zero value on DBNull, while Quantity and Value
        /// stay null.
        /// </summary>
        private ExtraEarningResource ExtraEarningMapper(DataRow row, Context context)
        {
            return new ExtraEarningResource
            {
                Contract = context.FindContract(SafeType<string>(row["EmployeeKey"])),
                Earning = SafeType<string>(row["Earning"]),
                InnerEarning = SafeType<string>(row["Earning"]),
                Period = SafeType<DateTime?>(row["Period"]),
                ReferenceDate = SafeType<DateTime?>(row["ReferenceDate"]),
                Quantity = SafeType<decimal?>(row["Quantity"]),
                Value = SafeType<decimal?>(row["Value"]),
                Notes = SafeType<string>(row["Notes"]),
                ValueKind = SafeType<EarningValueKindEnumeration>(row["ValueKind"]),
                ValueFormula = SafeType<string>(row["ValueFormula"]),
                Timing = SafeType<TimingEnumeration>(row["Timing"])
            };
        }

        /// <summary>
        /// Loads employee education records with QueryEmployeeEducations.
        /// </summary>
        internal BindingList<EmployeeEducationsResource> GetEmployeeEducations(Context context, ProgressChangedEventHandler p, CancelEventArgs a)
        {
            return GetEntityData(EmployeeEducationsMapper, context, Helper.QueryEmployeeEducations, p, a);
        }

        /// <summary>
        /// Employee is resolved through context.FindEmployee. The EducationLevel column fills only
        /// InnerEducationLevel.
        /// </summary>
        private EmployeeEducationsResource EmployeeEducationsMapper(DataRow row, Context context)
        {
            return new EmployeeEducationsResource
            {
                Employee = context.FindEmployee(SafeType<string>(row["EmployeeKey"])),
                Education = SafeType<string>(row["Education"]),
                InnerEducation = SafeType<string>(row["Education"]),
                InnerEducationLevel = SafeType<string>(row["EducationLevel"]),
                ObtainedDate = SafeType<DateTime?>(row["ObtainedDate"]),
                Country = SafeType<string>(row["Country"]),
            };
        }

        /// <summary>
        /// Refills a MappItems instance in place and returns that same instance, so the list held
        /// by the context is updated. A null list throws a plain Exception whose message says the
        /// mapping list is not defined.
        /// </summary>
        private MappItems GetMappItemsFromSQL(MappItems items, Context context, ProgressChangedEventHandler progressDispatcher, CancelEventArgs cancelObject, string query)
        {
            if (items == null) throw new Exception("A lista de items do mapeamento não está definida.");

            // The list is cleared before the query runs. If GetData throws or the user cancels,
            // the list is left empty rather than holding its old items.
            items.Clear();
            var result = GetEntityData(MappItemMapper, context, query, progressDispatcher, cancelObject).ToList();
            if (result.Count > 0)
            {
                foreach (var item in result)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// Every mapping query aliases its columns as Codigo, Descricao and Destino, which become
        /// From, Description and To.
        /// </summary>
        private MappItem MappItemMapper(DataRow row, Context context)
        {
            return new MappItem
            {
                From = SafeType<string>(row["Codigo"]),
                Description = SafeType<string>(row["Descricao"]),
                To = SafeType<string>(row["Destino"]),
            };
        }



        /// <summary>
        /// Converts a database value to T. DBNull, null and blank strings give default(T): null for
        /// string and nullable types, 0 for numbers, false for bool and DateTime.MinValue for
        /// dates. A nullable target is handled through its underlying type, so int? converts like
        /// int.
        /// </summary>
        internal static T SafeType<T>(object value)
        {
            if (DBNull.Value.Equals(value) || value == null || value is string s && string.IsNullOrWhiteSpace(s))
            {
                return default;
            }

            var destinationType = typeof(T);
            destinationType = Nullable.GetUnderlyingType(destinationType) ?? destinationType;

            // Each listed type goes through the matching Convert method, which throws on text it
            // cannot parse. Convert.ToBoolean accepts numbers, with nonzero meaning true, but from
            // a string accepts only True or False. An EntityMappingBase target is built with the
            // value's text as both constructor arguments. Any other type is passed through
            // unchanged, so the value must already be that type or the final cast throws
            // InvalidCastException.
            if (destinationType == typeof(short))
                value = Convert.ToInt16(value);
            else if (destinationType == typeof(int))
                value = Convert.ToInt32(value);
            else if (destinationType == typeof(float))
                value = Convert.ToSingle(value);
            else if (destinationType == typeof(double))
                value = Convert.ToDouble(value);
            else if (destinationType == typeof(DateTime))
                value = Convert.ToDateTime(value);
            else if (destinationType == typeof(string))
                if (value.GetType() == typeof(DateTime))
                    value = ((DateTime)value).ToString("s");
                else
                    value = Convert.ToString(value);
            else if (destinationType == typeof(decimal))
                value = Convert.ToDecimal(value);
            else if (destinationType == typeof(byte))
                value = Convert.ToByte(value);
            else if (destinationType == typeof(bool))
                value = Convert.ToBoolean(value);
            else if (destinationType.IsEnum)
                value = SafeType<int>(value);
            else if (destinationType == typeof(EntityMappingBase))
                value = new EntityMappingBase(value.ToString(), value.ToString());
            

            // Enums are first converted to int, so a column holding the text "3" becomes the enum
            // member with value 3. Strings made from a DateTime use the "s" pattern. The cast then
            // unboxes the converted value into T.
            return (T)value;
        }
        #endregion
        #endregion
    }
}
