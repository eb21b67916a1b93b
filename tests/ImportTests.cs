/*
 * Runs the full DataImport through FormMostraNotas.ExecuteAsync, each test on a new CloudFixture,
 * and checks the records the server side holds afterwards. Import is the shared path: it answers
 * every prompt with OK, runs the import with the dialog's progress and cancellation, and returns
 * the notes Answering collects, failing unless the dialog ends with OK. Tests start from
 * cloud.WithDataFile() and change the context's data or parameters before importing; the server's
 * Items lists and Requests log are what they assert on.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Ixriren.HumanResources.GotoPayroll.Tests.CloudFixture;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>The import, run as the preview's Next runs it, against a fresh cloud stand-in each time.</summary>
    public class ImportTests
    {
        /// <summary>
        /// When logFile is given it is passed on to FormMostraNotas; the first test reads that file
        /// back and finds a result line per record in it.
        /// </summary>
        private static List<string> Import(CloudFixture cloud, Context context, string logFile = null)
        {
            var result = DialogResult.None;
            // result is assigned inside the action Answering runs, so it is only checked after
            // Answering returns; every caption and text gets OK.
            var notes = Answering((caption, text) => DialogResult.OK, () => result = FormMostraNotas.ExecuteAsync(cloud.Owner, async (progress, cancelation) =>
            {
                // DataImport is disposed as soon as ImportAsync finishes, and its token comes from
                // the cancellation source the dialog hands in.
                using (var import = new DataImport(context, progress))
                    await import.ImportAsync(cancelation.Token);
            }, "A importar os dados...", logFile));
            Assert.Equal(DialogResult.OK, result);
            return notes;
        }

        /// <summary>
        /// Single throws if the key is missing or present twice, so each use also proves the
        /// contract was stored exactly once.
        /// </summary>
        private static JObject Contract(CloudFixture cloud, string key) => cloud.Server.Items("payrollCore/contracts").Single(c => (string)c["contractKey"] == key);

        [Fact]
        public void ImportsEverySelectedRecordAndReportsThemAsExistingTheSecondTime()
        {
            using (var cloud = new CloudFixture())
            {
                // A temporary file receives the import log.
                var log = Path.GetTempFileName();
                var notes = Import(cloud, cloud.WithDataFile(), log);

                // Assert.Single both checks that exactly one note came back and returns it.
                Assert.Contains("Terminado.", Assert.Single(notes));
                Assert.Contains("[Profissões]\t PS2521 :: Importado com sucesso.", File.ReadAllText(log));
                var server = cloud.Server;
                // OrderBy makes the comparison independent of the order the server lists employees
                // in.
                Assert.Equal(new[] { "E001", "E002" }, server.Items("peoplecore/employees").Select(e => (string)e["employeeKey"]).OrderBy(k => k));
                Assert.All(new[] { "E001-01", "E002-01" }, key =>
                {
                    // Each imported contract must end with contractState 2 and exactly one
                    // earning.
                    Assert.Equal(2, (int)Contract(cloud, key)["contractState"]);
                    Assert.Single(Contract(cloud, key)["contractEarnings"]);
                });
                Assert.Equal(2, server.Items("payrollCore/contractSchedules").Count);
                Assert.Equal(2, server.Items("payrollPT/taxDataContracts").Count);
                Assert.Equal(new[] { "DOE", "FER" }, server.Items("payrollCore/absences").Select(a => (string)a["absenceType"]).OrderBy(t => t));
                Assert.Equal("090", (string)Assert.Single(server.Items("people/vocationaltrainings"))["trainingArea"]);
                Assert.Equal(2, server.Items("payrollCore/contractDimensions").Count);
                Assert.Contains(server.Items("peopleCore/professions"), p => (string)p["naturalKey"] == "PS2521");

                // A second run over the same file adds nothing: its single note reports the
                // employee and contract as already existing, and the employee count stays at 2.
                var again = Assert.Single(Import(cloud, cloud.WithDataFile()));
                Assert.Contains("[Colaborador]\t E001 :: Já existe.", again);
                Assert.Contains("[Contrato]\t E002-01 :: Já existe.", again);
                Assert.Equal(2, server.Items("peoplecore/employees").Count);
            }
        }

        [Fact]
        public void AnEndedPlanStageIsRenewedOrMadePermanentByTheNextStageType()
        {
            using (var cloud = new CloudFixture())
            {
                var context = cloud.WithDataFile();
                // E001-01's plan goes from type 01 to 03 and E002-01's from 01 to 01; each first
                // stage ends the day before the second starts.
                foreach (var (contract, next) in new[] { (context.Data.ContractsList[0], "03"), (context.Data.ContractsList[1], "01") })
                {
                    context.Data.ContractsPlanList.Add(new ContractsPlan { Contract = contract, InnerContractKey = contract.ContractKey, Ordem = 1, ContractType = "01", StartDate = contract.HiringDate, EndDate = new DateTime(2021, 1, 5) });
                    context.Data.ContractsPlanList.Add(new ContractsPlan { Contract = contract, InnerContractKey = contract.ContractKey, Ordem = 2, ContractType = next, StartDate = new DateTime(2021, 1, 6) });
                }

                Import(cloud, context);

                // Type 03 after 01 leaves one contractMakePermanent history entry, while 01 after
                // 01 leaves one contractRenew whose endDate is the first stage's end.
                Assert.Equal("contractMakePermanent", (string)Assert.Single(Contract(cloud, "E001-01")["history"])["action"]);
                var renewal = Assert.Single(Contract(cloud, "E002-01")["history"]);
                Assert.Equal(("contractRenew", "2021-01-05"), ((string)renewal["action"], (string)renewal["endDate"]));
            }
        }

        [Fact]
        public void ContractBenefitAccountsAreSentUnderTheirOwnFlag()
        {
            using (var cloud = new CloudFixture())
            {
                var context = cloud.WithDataFile();
                var contract = context.Data.ContractsList[0];
                // With the benefit account flag on and the entries flag off, CS002 must reach the
                // contract through ExportContractBenefitsAccounts alone.
                context.Data.ContractsBenefitAccountList.Add(new ContractsBenefitAccount { Contract = contract, InnerContractKey = contract.ContractKey, BenefitAccountType = "CS002", PeriodStart = new DateTime(2026, 1, 1) });
                context.Parameters.ExportContractBenefitsAccounts = true;
                context.Parameters.ExportBenefitAccountEntries = false;

                Import(cloud, context);

                Assert.Equal("CS002", (string)Assert.Single(Contract(cloud, "E001-01")["contractBenefitAccounts"])["benefitAccountType"]);
            }
        }

        [Fact]
        public void UnselectedRecordsStayBehindAndTheMinimumBalanceCheckIsRestored()
        {
            using (var cloud = new CloudFixture())
            {
                var context = cloud.WithDataFile();
                // The first absence and the first vocational training are unselected, so they must
                // not reach the server.
                context.Data.AbsencesList[0].Selected = false;
                context.Data.VocationalTrainingsList[0].Selected = false;

                Import(cloud, context);

                var server = cloud.Server;
                Assert.Equal("FER", (string)Assert.Single(server.Items("payrollCore/absences"))["absenceType"]);
                Assert.Empty(server.Items("people/vocationaltrainings"));
                // Two PUTs go to the same CS001 balanceMinValidate path and the stored value ends
                // true, which is how the test sees the check restored after the import.
                Assert.Equal(new[] { "PUT payrollCore/benefitAccountTypes/CS001/balanceMinValidate", "PUT payrollCore/benefitAccountTypes/CS001/balanceMinValidate" },
                    server.Requests.Where(r => r.StartsWith("PUT")));
                Assert.True((bool)server.Items("payrollCore/benefitAccountTypes").Single(t => (string)t["benefitAccountTypeKey"] == "CS001")["balanceMinValidate"]);
            }
        }
    }
}
