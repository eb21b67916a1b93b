/*
 * Checks how the version-10 ERP engine turns query results into the program's entities, with no
 * database behind it. RowsEngine overrides GetData so that each query returns a DataTable built
 * from anonymous objects, and it logs every query text it is sent. The constructor initializes the
 * engine and sets up a shared Context with source company DEMO, target NUVEM and period December
 * 2026. Read places the rows and calls one engine reader with that context. Most tests call
 * LoadContracts first to fill the employee and contract lists and dictionaries, keyed E1 and E2,
 * that the later rows refer to.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Enums;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Xunit;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>
    /// The ERP engine over the rows a company database would return: the test engine answers
    /// GetData (the database's part) from the rows given to it, and keeps the queries it was sent.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Answers every query with the same rows whatever the company or query text, so each test
        /// sets Rows just before the reader it calls.
        /// </summary>
        internal class RowsEngine : EngineV10
        {
            /// <summary>Every column that the engine's queries select.</summary>
            private const string Columns = "AbonoFalhas AbsenceType BenefitAccountTarget BenefitAccountType BirthDate BuildingNumber CalculationKind "
                + " CertificationType CityName Codigo CodigoAnalitica CodigoCentroCusto CodigoPlanoFuncional Company "
                + " CompanyExpiryPriorNotice CompanyTaxID CompanyValue ContractLineState ContractPostingProfile ContractType "
                + " Country Credit Currency Debit DebitFormula DebitFormulaKind Deduction Department Dependants Descricao "
                + " Designation Destino DisabilityDegreeDependents DisabilityDegreeHolder Diuturnidades Duration Earning "
                + " EarningHolders EarningNature EarningStartYear EarningType EarningsSuspensionYears Education EducationLevel "
                + " ElectronicMail EmployeeExpiryPriorNotice EmployeeFormulaPercentage EmployeeFormulaValue EmployeeKey "
                + " EmployeePercentage EmployeeValue EndDate EntryType EstimatedEndDate Evaluation ExemptValue FeriasNaoGozadas "
                + " FiscalState FixedTax FreeValue Gender HiringDate HiringReason HourlyWage HourlyWageFormula IBAN IdDocIssueDate "
                + " IdDocIssueLocation IdDocNumber IdDocType IdDocValidity LeavingReason MesFeriasAno Mobile NISS Name Nationality "
                + " NonWorkingDays Notes ObtainedDate Ordem PaymentMethod Percentage Percentagem Period PeriodEnd PeriodStart "
                + " Position PostalZone ProcessingStartPeriod Profession ProfessionalCategory PropSubNatal Quantity "
                + " QuantityFormula QuantityKind QuantityValue ReferenceDate Remarks SWIFT Schedule SearchTerm "
                + " SecondHolderDisabilityDegree SecondHolderMajorEarning StartDate StreetName SubAlDiasProc SubAlEspecie "
                + " SubAlValorFixo SubFerias SubFeriasAno SubNatal SubTurno SubjectValue TaxJurisdictionService TaxResidence "
                + " Telephone Timing TrainingArea TrainingEntity TrainingEntityType TrainingInitiative TrainingQualificationLevel "
                + " TrainingReferencePeriod TrainingSchedule TrainingType TrialPeriodDays Unit Value ValueFormula ValueKind "
                + " ValueMoney Vencimento WebsiteUrl WorkLocation WorkRuleSet WorkTimeDuration Year";

            /// <summary>
            /// xUnit makes a new EngineTests for each test, so this log starts empty for each test
            /// and Queries[0] is that test's first query.
            /// </summary>
            public readonly List<string> Queries = new List<string>();
            /// <summary>
            /// With no rows, GetData still returns a table that has every listed column and no
            /// rows.
            /// </summary>
            public object[] Rows = new object[0];

            /// <summary>
            /// Columns come first from the rows' property names in first-seen order, then from
            /// every name in Columns not yet present, so the engine can read any selected column
            /// even when no row sets it. The columns are added without a type, so they hold
            /// strings: Gender = 2 is stored as "2", and the engine must convert it back.
            /// </summary>
            public override DataTable GetData(string company, string query)
            {
                Queries.Add(query);
                var table = new DataTable();
                foreach (var property in Rows.SelectMany(r => r.GetType().GetProperties()).Select(p => p.Name).Distinct())
                    table.Columns.Add(property);
                // RemoveEmptyEntries is needed because the joined pieces leave double spaces
                // between some names.
                foreach (var name in Columns.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(n => !table.Columns.Contains(n)))
                    table.Columns.Add(name);
                // A row with no property of a column's name, or with a null value, gives DBNull
                // for that cell.
                foreach (var row in Rows)
                    table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => row.GetType().GetProperty(c.ColumnName)?.GetValue(row) ?? DBNull.Value).ToArray());
                return table;
            }
        }

        private readonly RowsEngine engine = new RowsEngine();
        /// <summary>
        /// The context has no owner window.
        /// </summary>
        private readonly Context context = new Context(null);

        public EngineTests()
        {
            // Chooses the same environment that the cloud fixture chooses.
            AppConfiguration.SetEnvironment("pd");
            // The engine resolves the ERP's assemblies from its install folder, as on the host.
            Environment.SetEnvironmentVariable("PERCURSOSGP100", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "erp"));
            engine.Initialize(LinhaProdutos.lpProfissional, "DEFAULT", 101);
            context.Parameters.SourceCompany = new Company { Codigo = "DEMO" };
            context.Parameters.TargetRoseCompany = new Company { Codigo = "NUVEM" };
            // Year 2026 and month 12 are where the expected dates come from, such as the 1
            // December 2026 PeriodStart of the dimension sets.
            context.Parameters.Year = 2026;
            context.Parameters.Month = 12;
        }

        /// <summary>
        /// Takes a reader as a method group, such as engine.GetEmployees. It calls the reader with
        /// no progress handler and a new, uncancelled CancelEventArgs, so one helper serves every
        /// reader with this signature.
        /// </summary>
        private T Read<T>(Func<Context, ProgressChangedEventHandler, CancelEventArgs, T> get, params object[] rows)
        {
            engine.Rows = rows;
            return get(context, null, new CancelEventArgs());
        }

        /// <summary>Employees E1 and E2 with a contract each, read as LoadItemData reads them.</summary>
        private void LoadContracts()
        {
            // E1 fills most of the employee fields that the first test checks. E2 sets only a few,
            // so its other columns are DBNull.
            context.Data.EmployeesList = Read(engine.GetEmployees,
                new { EmployeeKey = "E1", Name = "Ana", CompanyTaxID = "123", Gender = 2, IdDocType = 1, IdDocNumber = "CC1", IdDocValidity = "2030-01-31", StreetName = "Rua A" },
                new { EmployeeKey = "E2", Name = "Rui", CompanyTaxID = "456", Gender = 3, IdDocType = 0 });
            // ToDictionary throws on a duplicate key, so each EmployeeKey must appear once.
            context.EmployeesDictionary = context.Data.EmployeesList.ToDictionary(e => e.EmployeeKey);
            context.Data.ContractsList = Read(engine.GetContracts,
                new { EmployeeKey = "E1", Company = "NUVEM", HiringDate = "2020-01-06", Department = "INF", TaxResidence = 1, Dependants = 2, ProcessingStartPeriod = "2026-12-01", ContractPostingProfile = "GERAL" },
                new { EmployeeKey = "E2", Company = "NUVEM", HiringDate = "2021-03-01", Department = "ADM", ProcessingStartPeriod = "2026-12-01" });
            // When InnerEmployeeKey is null, the key falls back to the key of the contract's
            // Employee.
            context.ContractsDictionary = context.Data.ContractsList.ToDictionary(c => c.InnerEmployeeKey ?? c.Employee.EmployeeKey);
        }

        [Fact]
        public void EmployeesAndContractsTakeEveryFieldTheirQuerySelects()
        {
            // The prefix contains an apostrophe, which must come out doubled in the SQL, as
            // 'O''B'.
            context.Parameters.PrefixoFunc = "O'B";
            LoadContracts();

            var ana = context.Data.EmployeesList[0];
            Assert.Equal(("Ana", "123", GenderType.Feminino, DocumentTypeEnumeration.IdentificaçãoNacional, "CC1", new DateTime(2030, 1, 31), "Rua A"),
                (ana.Name, ana.TaxID, ana.Gender, ana.IdDocType, ana.IdDocNumber, ana.IdDocValidity.Value, ana.StreetName));
            var contract = context.Data.ContractsList[0];
            // The contract key is the employee key with -01 added (E1 gives E1-01), and the
            // department code fills both Department and InnerDepartement.
            Assert.Equal(("E1-01", "NUVEM", "INF", "INF", "GERAL"), (contract.ContractKey, contract.Company, contract.Department, contract.InnerDepartement, contract.ContractPostingProfile));
            var tax = Assert.Single(contract.TaxDataContractPeriods);
            // TaxResidence 1 reads as PTC and Dependants 2 as a byte; the one tax period points
            // back to its contract.
            Assert.Equal((TaxResidenceEnumeration.PTC, (byte)2, contract), (tax.TaxResidence, tax.Dependants, tax.Contract));
            Assert.Contains("'O''B' + F.Codigo", engine.Queries[0]);
            // The contracts query has no $$ marker left, and it contains the target code NUVEM in
            // quotes.
            Assert.DoesNotContain("$$", engine.Queries[1]);
            Assert.Contains("'NUVEM'", engine.Queries[1]);
        }

        [Fact]
        public void SchedulesStartOnTheHiringDateAndTheLastOneStaysOpen()
        {
            LoadContracts();

            var schedules = Read(engine.GetContractSchedules,
                new { EmployeeKey = "E1", Schedule = "H40", StartDate = "2022-01-01", EndDate = "2023-12-31" },
                new { EmployeeKey = "E1", Schedule = "H35", StartDate = "2024-01-01", EndDate = "2025-12-31" },
                new { EmployeeKey = "E2", Schedule = "H40", StartDate = "2023-05-01", EndDate = "2024-01-01" });

            // E1's first schedule is given as starting on 2022-01-01 but starts on the hiring
            // date, 2020-01-06; its second keeps 2024-01-01. E2's only schedule starts on its
            // hiring date, 2021-03-01.
            Assert.Equal(new DateTime?[] { new DateTime(2020, 1, 6), new DateTime(2024, 1, 1), new DateTime(2021, 3, 1) }, schedules.Select(s => s.StartDate));
            // Each employee's last schedule ends up with no end date, so E1's 2025-12-31 and E2's
            // 2024-01-01 are dropped.
            Assert.Equal(new DateTime?[] { new DateTime(2023, 12, 31), null, null }, schedules.Select(s => s.EndDate));
        }

        [Fact]
        public void VacationsOnFollowingDaysBecomeOnePeriod()
        {
            LoadContracts();

            var vacations = Read(engine.GetVacations,
                new { EmployeeKey = "E1", AbsenceType = "FER", StartDate = "2026-12-01", EndDate = "2026-12-02", Duration = 2, Unit = 2 },
                new { EmployeeKey = "E1", AbsenceType = "FER", StartDate = "2026-12-03", EndDate = "2026-12-03", Duration = 1, Unit = 2 },
                new { EmployeeKey = "E1", AbsenceType = "FER", StartDate = "2026-12-10", EndDate = "2026-12-10", Duration = 1, Unit = 2 },
                new { EmployeeKey = "E1", AbsenceType = "LIC", StartDate = "2026-12-20", Duration = 2, Unit = 2 },
                new { EmployeeKey = "E1", AbsenceType = "LIC", StartDate = "2026-12-21", EndDate = "2026-12-21", Duration = 1, Unit = 2 },
                new { EmployeeKey = "E2", AbsenceType = "FER", StartDate = "2026-11-02", EndDate = "2026-11-04", Duration = 3, Unit = 2 });

            // The FER rows for 1–2 December (2 days) and 3 December (1 day) merge into 1–3
            // December with 3 days. The row for 10 December stays apart because of the gap. The
            // LIC rows for 20 and 21 December stay separate, and the first keeps a null end date.
            // E2's row is unchanged.
            Assert.Equal(new (DateTime, DateTime?, decimal?)[] { (new DateTime(2026, 12, 1), new DateTime(2026, 12, 3), 3), (new DateTime(2026, 12, 10), new DateTime(2026, 12, 10), 1),
                (new DateTime(2026, 12, 20), null, 2), (new DateTime(2026, 12, 21), new DateTime(2026, 12, 21), 1), (new DateTime(2026, 11, 2), new DateTime(2026, 11, 4), 3) },
                vacations.Select(v => (v.StartDate.Value, v.EndDate, v.Duration)));
        }

        [Fact]
        public void EachRecordListReadsItsColumns()
        {
            LoadContracts();

            // Integer values come back as decimals (1500 reads as 1500M), and InnerEarning holds
            // the earning code.
            Assert.Equal((1500M, "R01"), Read(engine.GetContractsEarnings, new { EmployeeKey = "E1", Earning = "R01", ValueMoney = 1500, PeriodStart = "2026-01-01" }).Select(e => (e.ValueMoney.Value, e.InnerEarning)).Single());
            Assert.Equal("D01", Read(engine.GetContractsDeductions, new { EmployeeKey = "E1", Deduction = "D01", PeriodStart = "2026-01-01" }).Single().Deduction);
            Assert.Equal(2025, Read(engine.GetContractsCumulated, new { EmployeeKey = "E2", Year = 2025, EarningNature = "A", Deduction = "D01" }).Single().Year);
            // Ordem 2 reads as a byte.
            Assert.Equal(("01", (byte)2), Read(engine.GetContractsPlan, new { EmployeeKey = "E1", ContractType = "01", Ordem = 2, StartDate = "2021-01-06" }).Select(p => (p.ContractType, p.Ordem)).Single());
            Assert.Equal("CS002", Read(engine.GetContractsBenefitAccount, new { EmployeeKey = "E1", BenefitAccountType = "CS002", PeriodStart = "2026-01-01" }).Single().BenefitAccountType);
            Assert.Equal(3M, Read(engine.GetBenefitAccountEntries, new { EmployeeKey = "E1", BenefitAccountType = "CS001", Credit = 3, Period = "2026-12-01" }).Single().Credit);
            // Unit 1 reads as Hours.
            Assert.Equal((UnitEnumeration.Hours, 4M, "Consulta"), Read(engine.GetAbsences, new { EmployeeKey = "E2", AbsenceType = "DOE", StartDate = "2026-12-02", Duration = 4, Unit = 1, Remarks = "Consulta" }).Select(a => (a.Unit, a.Duration.Value, a.Remarks)).Single());
            Assert.Equal(12.5M, Read(engine.GetExtraEarnings, new { EmployeeKey = "E1", Earning = "HE050", Value = 12.5, Period = "2026-12-01" }).Single().Value);
            Assert.Equal("HE050", Read(engine.GetExtraHours, new { EmployeeKey = "E1", Earning = "HE050", Quantity = 2 }).Single().Earning);
            Assert.Equal(("090", "Segurança"), Read(engine.GetVocationalTrainings, new { EmployeeKey = "E1", TrainingArea = "090", Designation = "Segurança" }).Select(t => (t.TrainingArea, t.Designation)).Single());
            Assert.Equal("LIC", Read(engine.GetEmployeeEducations, new { EmployeeKey = "E2", Education = "LIC", EducationLevel = "6" }).Single().Education);
        }

        [Fact]
        public void DimensionSetsKeepTheConfiguredDimensionsAndDropRowsWithoutCodes()
        {
            LoadContracts();
            // Only the cost-centre dimension is set in the mappings.
            context.Parameters.OtherMappings.CentroCusto = "CC - Centro de Custo";

            var sets = Read(engine.GetDimensionSets,
                new { EmployeeKey = "E1", CodigoCentroCusto = "CC01", CodigoPlanoFuncional = "PF01", Percentagem = 60 },
                new { EmployeeKey = "E2", CodigoCentroCusto = "", CodigoPlanoFuncional = "PF01", Percentagem = 100 });

            // E2's row has an empty cost-centre code and is dropped, which leaves E1's. PF01 is
            // cleared because its dimension is not configured, 60 becomes 60M, and PeriodStart is
            // 1 December 2026, from the context's Year and Month.
            var set = Assert.Single(sets);
            Assert.Equal(("CC01", null, 60M, new DateTime(2026, 12, 1)), (set.CodigoCentroCusto, set.CodigoPlanoFuncional, set.Percentage, set.PeriodStart));
            Assert.Contains("1=1", engine.Queries.Last());
        }

        [Fact]
        public void AMappingListIsRefilledFromItsRows()
        {
            // A stale entry, OLD, is added first, so the reader must clear the list before filling
            // it.
            context.MappData.Departments.Add(new MappItem { From = "OLD" });

            var departments = Read(engine.GetDepartments, new { Codigo = "INF", Descricao = "Informática", Destino = "INF" });

            // The reader fills the context's own mapping list in place rather than returning a new
            // one.
            Assert.Same(context.MappData.Departments, departments);
            // A single item shows that OLD was removed. Destino becomes To and Descricao becomes
            // Description.
            Assert.Equal(("INF", "INF", "Informática"), departments.Select(d => (d.From, d.To, d.Description)).Single());
        }

        [Fact]
        public void TheCompanyDatabaseMustReachTheMinimumVersion()
        {
            // Runs the version check against the given rows for company DEMO.
            bool Valid(params object[] rows)
            {
                engine.Rows = rows;
                return engine.IsVersionValid("DEMO");
            }

            Assert.True(Valid(new { Versao = "7.81138" }));
            // A version with a PS. prefix is accepted.
            Assert.True(Valid(new { Versao = "PS.7.9" }));
            Assert.False(Valid(new { Versao = "7.81" }));
            // No row at all, and a version such as PS.7.90.1, both throw a plain Exception with
            // this message rather than returning false.
            Assert.All(new[] { new object[0], new object[] { new { Versao = "PS.7.90.1" } } },
                rows => Assert.Equal("Não foi possivel validar a versão da base de dados.", Assert.Throws<Exception>(() => Valid(rows)).Message));
        }

        [Fact]
        public void ReadingReportsProgressAndStopsOnCancel()
        {
            LoadContracts();
            var progress = new List<int>();
            var cancel = new CancelEventArgs();
            // There are two rows, so each processed row is worth 50 per cent of the progress.
            engine.Rows = new object[] { new { EmployeeKey = "E1", AbsenceType = "DOE" }, new { EmployeeKey = "E2", AbsenceType = "DOE" } };

            // The handler asks to cancel at its first call. After that, the reader throws
            // OperationCanceledException instead of returning a list.
            Assert.Throws<OperationCanceledException>(() => engine.GetAbsences(context, (s, e) => { progress.Add(e.ProgressPercentage); cancel.Cancel = true; }, cancel));
            // A single report of 50 shows that reading stopped after the first of the two rows.
            Assert.Equal(new[] { 50 }, progress);
        }
    }
}
