/*
 * Pushes locally prepared payroll data to a remote service through `_context.Connector`, one
 * contract at a time. `ImportAsync` is the entry point: it loads contract types, turns off the
 * minimum-balance check on the vacations benefit account, then runs every contract through
 * `ImportItemAsync`, either sequentially or with `ForEachAsync`. In its `finally` block it
 * restores that check. `ImportItemAsync` runs a fixed chain: employee, contract, schedules,
 * cumulated values, tax data, activation, plan renewals, then per-contract movements. Each step
 * reads and sets the `Selected`, `Imported` and `IsActive` flags on the shared `_context.Data`
 * lists. Later steps therefore depend on earlier ones, and a rerun skips rows already marked as
 * imported.
 */
using DevExpress.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using System.Net;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{
    /// <summary>
    /// Is created for one import run and disposed afterwards. Every step reads its switches from
    /// `_context.Parameters` and mutates rows of `_context.Data`, so one instance should not run
    /// two imports at the same time.
    /// </summary>
    public class DataImport : IDisposable
    {
        /// <summary>
        /// Supplies the connector, subscription, parameter switches, mapping data and in-memory
        /// data lists that every method below reads and updates.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Optional callback that `WriteLine` raises for each log message; when it is null,
        /// progress reporting is skipped and only console output remains.
        /// </summary>
        private ProgressChangedEventHandler progress;
        /// <summary>
        /// Count of contracts started in the current run. `ImportAsync` resets it,
        /// `ImportItemAsync` increments it with `Interlocked` because contracts may run in
        /// parallel, and `WriteLine` turns it into a percentage.
        /// </summary>
        private int progressCounter;
        /// <summary>
        /// Filled by `LoadDependencies` at the start of `ImportAsync` and read by
        /// `ExecuteOldContractualPlansAsync` to decide whether a plan stage is permanent; it is
        /// null until that load has run.
        /// </summary>
        private List<ContractTypeResource> ContractTypes;

        /// <summary>
        /// Only stores its arguments; no remote call happens until `ImportAsync`.
        /// </summary>
        public DataImport(Context ctx, ProgressChangedEventHandler progress)
        {
            _context = ctx;
            this.progress = progress;
        }

        /// <summary>
        /// Reads every contract type once per run, fetching just the key, name and `TypeContract`
        /// fields, so that the plan renewal step can look types up in memory instead of calling the
        /// service for each contract.
        /// </summary>
        private async Task LoadDependencies()
        {
            var contractTypes = await _context.Connector.GetAsync<ODataResponse<ContractTypeResource>>(
                ODataResponse<ContractTypeResource>.OdataUrl("payrollCore/contractTypes", "$select=ContractTypeKey, Name, TypeContract", ""),
                _context.Subscription);

            // The null-conditional chain leaves `ContractTypes` null instead of throwing when the
            // response or its `Items` is missing.
            ContractTypes = contractTypes?.Items?.ToList();
        }

        /// <summary>
        /// Sets the remote `BalanceMinValidate` flag of the configured vacations benefit account
        /// type to `value` and returns the flag as it was before. `ImportAsync` uses this to switch
        /// the check off before importing and then feeds the returned value back in to restore it.
        /// It returns false without any call when no vacation is selected, when the account type is
        /// not found, or when the read itself fails. A failure is logged and swallowed, so it never
        /// stops the import.
        /// </summary>
        private async Task<bool> UpdateBenefitAccountTypeLimit(bool value)
        {
            var prevValue = false;

            // Without selected vacations the account's check is neither read nor changed, so both
            // calls from `ImportAsync` become no-ops.
            var vacations = _context.Data.VacationsList.Where(e => e.Selected);
            if (!vacations.Any())
            {
                return prevValue;
            }

            var benefitAccountTypeKey = _context.Parameters.OtherMappings.VacationsAccountType;
            try
            {

                // Builds an OData query that selects only `BalanceMinValidate` and filters on the
                // key taken from the configured mapping.
                var request = ODataResponse<BenefitAccountType>.OdataUrl("payrollCore/benefitAccountTypes", "$select=BalanceMinValidate", $"BenefitAccountTypeKey eq '{benefitAccountTypeKey.GetKey()}'");
                var response = await _context.Connector.GetAsync<ODataResponse<BenefitAccountType>>(request, _context.Subscription, CancellationToken.None);
                // An empty result is logged in Portuguese and treated as "previously off", so the
                // restore call in `ImportAsync` will not try to re-enable anything.
                if (!response.Items.Any())
                {
                    this.WriteLine($"A conta de benefícios '{benefitAccountTypeKey}' não foi encontrada.");
                    return prevValue;
                }

                // `SingleOrDefault` throws if the filter matched more than one row; that exception
                // lands in the catch below and is logged.
                var benefitAccountType = response.Items.SingleOrDefault();
                prevValue = benefitAccountType?.BalanceMinValidate ?? false;

                // Desabilita. Porque é preciso corrigir a validação para poder importar
                if (prevValue != value)
                {
                    // The PUT is sent only when the stored flag differs from the requested value.
                    // For example, if the server holds true and the caller asks for false, it
                    // sends false and returns true; the restore call then asks for true, finds
                    // false, and sends true again.
                    await _context.Connector.PutAsync<bool>($"payrollCore/benefitAccountTypes/{benefitAccountTypeKey.GetKey()}/balanceMinValidate",
                        _context.Subscription, value, CancellationToken.None);
                    this.WriteLine($"A validação do limite de saldo mínimo da conta de benefícios '{benefitAccountTypeKey}' foi {(value ? "habilitado" : "desabilitado")}.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether on the read or the write, is only logged; `prevValue` keeps
                // whatever was read before the failure, or false if nothing was read.
                this.WriteLine($"Ocorreu um erro ao {((value) ? "habilitar" : "desabilitar")} o limite de saldo mínimo da conta de benefício '{benefitAccountTypeKey}'.");
                ConsoleHelper.WriteError(ex.ToString());
            }

            return prevValue;
        }

        /// <summary>
        /// Runs a whole import for every contract in `_context.Data.ContractsList`. Cancellation
        /// and disposal exceptions end the run quietly, while any other exception is logged and
        /// rethrown. In every case the `finally` block restores the benefit account check, resumes
        /// the UI and logs the elapsed time.
        /// </summary>
        public async Task ImportAsync(CancellationToken cancellation)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();

            // Resets the counter so percentages start from zero even when the same instance runs
            // the import again.
            this.progressCounter = 0;

            // Starts as false so that the first call below requests the check to be turned off;
            // after that call it holds the account's original setting for the restore in
            // `finally`.
            var balanceMinValidateFlag = false;

            try
            {
                // Pairs with `RestoreUI` in `finally`, so the UI is resumed even when the import
                // throws or is cancelled.
                _context.Data.SuspendUI();

                ConsoleHelper.WriteTrace("Import start...");

                await LoadDependencies();

                // Must run before any contract is processed so that vacation absences can be
                // posted without the minimum-balance validation rejecting them.
                balanceMinValidateFlag = await this.UpdateBenefitAccountTypeLimit(balanceMinValidateFlag);

                // The contract list is split through `Partition` with this count. `ClearGarbage`
                // runs before each partition, so memory is reclaimed between batches rather than
                // once at the end.
                var partitionCount = 10;
                foreach (var contracts in _context.Data.ContractsList.Partition(partitionCount))
                {
                    ProductHelper.ClearGarbage();

                    // In parallel mode several contracts of the same partition are imported at
                    // once, with `ParallelItems` passed to `ForEachAsync`. This is why
                    // `progressCounter` is updated atomically and why `WriteLine` can be reached
                    // from concurrent tasks.
                    if (AppConfiguration.Environment.Parallel)
                    {
                        await contracts.ForEachAsync(AppConfiguration.Environment.ParallelItems,
                            async contract => await ImportItemAsync(contract, cancellation));
                    }
                    else
                    {
                        // In sequential mode each contract is awaited in turn, so its steps finish
                        // before the next contract starts.
                        foreach (var contract in contracts)
                        {
                            await ImportItemAsync(contract, cancellation);
                        }
                    }
                }

                // Logged only when every partition has completed without an escaping exception.
                this.WriteLine("Terminado.");
            }
            catch (WebException x) when (x.Status == WebExceptionStatus.RequestCanceled)
            {
                // Para os pedidos!!!
            }
            catch (ObjectDisposedException)
            {
                // Classe do parametrizador foi destruída!
            }
            catch (TaskCanceledException)
            {
                // As tarefas foram canceladas!
            }
            catch (OperationCanceledException)
            {
                // As tarefas foram canceladas!
            }
            catch (Exception ex)
            {
                this.WriteLine("Ocorreu um erro durante a importação.");
                ConsoleHelper.WriteError(ex.ToString());
                // Rethrowing keeps the failure visible to the caller; the `finally` block below
                // still restores the account check first.
                throw;
            }
            finally
            {
                // Passes back the original flag captured at the start, so the account ends up as
                // it was before the import, including after errors or cancellation.
                balanceMinValidateFlag = await this.UpdateBenefitAccountTypeLimit(balanceMinValidateFlag);

                _context.Data.RestoreUI();

                ConsoleHelper.WriteTrace("Import end...");
                timer.Stop();
                // The format string prints minutes, seconds and milliseconds; an elapsed time of
                // one hour or more wraps in the minutes field because hours are not printed.
                ConsoleHelper.WriteInformation($"Import-Elapsed: {timer.Elapsed.ToString(@"m\:ss\.fff")}");
            }
        }

        /// <summary>
        /// Imports one contract and everything attached to it. The employee and the contract gate
        /// the chain: if either returns false, nothing else is attempted for this contract. The
        /// remaining steps only log their own errors and cannot stop the steps that follow.
        /// </summary>
        private async Task ImportItemAsync(Contract item, CancellationToken cancellation)
        {
            // A null message raises a progress event without writing anything to the console.
            // Because the counter is incremented afterwards, the reported percentage reflects the
            // contracts started before this one.
            WriteLine(null);
            Interlocked.Increment(ref this.progressCounter);

            // The employee goes first because the contract refers to it. A false result means the
            // employee or one of its dependencies failed to import.
            if (!await ImportEmployeeAsync(item.Employee, cancellation)) return;
            if (!await ImportContractAsync(item, cancellation)) return;

            // Schedules, cumulated values and tax data need `contract.Imported`, which is only
            // true after `ImportContractAsync` has posted the contract or found it on the server.
            await ImportContractSchedulesAsync(item, cancellation);
            await ImportContractCumulatedsAsync(item, cancellation);
            await ImportTaxDataContractAsync(item, cancellation);
            // Activation must come before the steps that follow, because plan renewals, absences,
            // vacations, extra earnings, extra hours, benefit entries and trainings all skip
            // contracts whose `IsActive` is false.
            await ActivateContractAsync(item, cancellation);
            // Plan renewals run after activation because the renewal method requires an active
            // contract.
            await ExecuteOldContractualPlansAsync(item, cancellation);
            await ImportBenefitAccountEntriesAsync(item, cancellation);
            await ImportAbsencesAsync(item, cancellation);
            await ImportVacationsAsync(item, cancellation);
            await ImportExtraEarningsAsync(item, cancellation);
            await ImportExtraHoursAsync(item, cancellation);
            await ImportVocationalTrainingsAsync(item, cancellation);
            await ImportContractDimensionsAsync(item, cancellation);
        }

        /// <summary>
        /// Renews or makes permanent, on the server, contract plan stages that have already
        /// finished by the start date in the parameters. It only runs when contract activation is
        /// enabled and the contract is selected, imported and active. Each renewal that succeeds
        /// sets the plan's `Executed` flag, so the same stage is not renewed again when the import
        /// is rerun.
        /// </summary>
        private async Task ExecuteOldContractualPlansAsync(Contract item, CancellationToken cancellation)
        {
            if (!_context.Parameters.ActivateContracts || !item.Imported || !item.Selected || !item.IsActive)
            {
                return;
            }

            // A stage qualifies only if both its start and its end fall on or before `DataInicio`.
            // When neither `EndDate` nor `EstimatedEndDate` is set, the end becomes
            // `DateTime.MaxValue`, so open-ended stages never qualify.
            var contractualPlans = item.ContractualPlans.Where(e => e.Selected && !e.Executed && e.StartDate <= _context.Parameters.DataInicio && (e.EndDate ?? e.EstimatedEndDate ?? DateTime.MaxValue) <= _context.Parameters.DataInicio);
            foreach (var plan in contractualPlans)
            {
                // The next stage is the plan whose `Ordem` is one higher; for example, a finished
                // stage 1 looks for stage 2 to decide what kind of renewal to request.
                var nextStage = item.ContractualPlans.FirstOrDefault(e => e.Ordem == (plan.Ordem + 1));
                if (nextStage == null)
                {
                    // `break`, not `continue`: the first qualifying stage with no successor stops
                    // processing of every remaining qualifying stage of this contract.
                    break;
                }

                WriteLine($"[Renovação automática]\t {item.ContractKey} - Etapa {plan.Ordem}");

                string type = "contractRenew";
                var endDate = plan.EndDate ?? plan.EstimatedEndDate;
                var endDateString = endDate == null ? string.Empty : $"&endDate={endDate.Value.ToString("yyyy-MM-dd")}";
                // Looks up the next stage's contract type in the types loaded at startup; an
                // unknown type yields 0 and is treated like any other non-permanent type, so a
                // plain renewal is requested.
                var nextType = ContractTypes.FirstOrDefault(e => e.ContractTypeKey == nextStage.ContractType)?.TypeContract ?? 0;
                if (nextType == TypeContractEnumeration.Permanent)
                {
                    type = "contractMakePermanent";
                }
                try
                {
                    // The contract key and company form the path, and the notes text and optional
                    // end date go in the query string. The POST sends no body.
                    await _context.Connector.PostAsync<Contract>($"payrollCore/contracts/{type}/{item.ContractKey}/{item.Company}?notes=renovação automática (importação){endDateString}", _context.Subscription, null, cancellation);
                    plan.Executed = true;
                }
                catch (Exception ex)
                {
                    // A failed renewal is logged and `Executed` stays false, so the loop moves on
                    // to the next qualifying stage and the failed one is retried on a later
                    // import.
                    WriteLine($"[Renovação automática]\t {item.ContractKey} - ERRO: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Posts each selected, not yet imported absence of this contract, one request per absence.
        /// It requires the absences switch and an imported, active contract. A failed absence is
        /// logged and left unimported, and the loop continues.
        /// </summary>
        private async Task ImportAbsencesAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportAbsences || !contract.Imported || !contract.IsActive) return;

            var absences = _context.Data.AbsencesList.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            foreach (var absence in absences)
            {
                // The `Selected` test repeats the filter above; only the `Imported` test is new
                // here, and it skips absences posted on an earlier run.
                if (!absence.Imported && absence.Selected)
                {
                    try
                    {
                        await _context.Connector.PostAsync<AbsenceResource>("payrollCore/absences", _context.Subscription, absence, cancellation);
                        absence.Imported = true;
                        WriteLine($"[Ausências do Contrato]\t {absence.ContractKey} :: Importado com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        WriteLine($"[Ausências do Contrato]\t {absence.ContractKey} :: ERRO - {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Works like the absences step, but takes its rows from the vacations list and uses its
        /// own switch and log label.
        /// </summary>
        private async Task ImportVacationsAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportVacations || !contract.Imported || !contract.IsActive) return;

            var vacations = _context.Data.VacationsList.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            foreach (var vacation in vacations)
            {
                if (!vacation.Imported && vacation.Selected)
                {
                    try
                    {
                        // Vacations go to the same absences endpoint as ordinary absences. This is
                        // why `ImportAsync` turns off the vacation account's minimum-balance check
                        // before any contract is processed.
                        await _context.Connector.PostAsync<VacationResource>("payrollCore/absences", _context.Subscription, vacation, cancellation);
                        vacation.Imported = true;
                        WriteLine($"[Férias]\t {vacation.ContractKey} :: Importado com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        WriteLine($"[Férias]\t {vacation.ContractKey} :: ERRO - {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Creates the contract on the server with its plans, earnings, deductions, benefit
        /// accounts and dimension allocation attached. It returns true when nothing needs doing or
        /// when the contract already exists, so the caller goes on with the contract's other data.
        /// It returns false only when a required dependency or the POST fails, which stops
        /// `ImportItemAsync` for this contract.
        /// </summary>
        private async Task<bool> ImportContractAsync(Contract contract, CancellationToken cancellation)
        {
            // Skipping counts as success. A contract already marked as imported keeps whatever
            // `IsActive` value it had, and the later steps use that value.
            if (!_context.Parameters.ExportContracts || contract.Imported || !contract.Selected) return true;

            // Looks for the key in the target company only, fetching just the key and state.
            var existingContract = await _context.Connector.GetAsync<ODataResponse<Contract>>(
                ODataResponse<Contract>.OdataUrl("payrollCore/contracts", "$select=ContractKey, ContractState",
                    $"Company eq '{this._context.Parameters.TargetRoseCompany.Codigo}' and ContractKey eq '{contract.ContractKey}'"),
                    _context.Subscription, cancellation);

            // An existing contract is adopted rather than posted again. Its `IsActive` comes from
            // the server state, which decides whether activation and the active-only steps run
            // later.
            if (existingContract.Items.Any())
            {
                contract.Imported = true;
                contract.IsActive = existingContract.Items.First().ContractState == ContractStateEnumeration.Active;
                WriteLine($"[Contrato]\t {contract.ContractKey} :: Já existe.");
                return true;
            }

            // The profession must import or map successfully before the contract is posted; any
            // message from the dependency helper is logged whether or not it succeeded.
            var result = await _context.ImportDependencyAsync(contract.Profession, _context.MappData.Professions, cancellation);
            if (!string.IsNullOrWhiteSpace(result.Message)) WriteLine(result.Message);
            if (!result.Success)
            {
                WriteLine($"[Contrato]\t {contract.ContractKey} :: Não foi importado.");
                return false;
            }
            // Only the profession and professional category results gate the import; the
            // department result is logged, and its `Success` value is replaced by the category
            // call that follows.
            result = await _context.ImportDependencyAsync(contract.Department, _context.MappData.Departments, cancellation);
            if (!string.IsNullOrWhiteSpace(result.Message)) WriteLine(result.Message);
            result = await _context.ImportDependencyAsync(contract.ProfessionalCategory, _context.MappData.ProfessionalCategories, cancellation);
            if (!string.IsNullOrWhiteSpace(result.Message)) WriteLine(result.Message);
            if (!result.Success)
            {
                WriteLine($"[Contrato]\t {contract.ContractKey} :: Não foi importado.");
                return false;
            }

            try
            {
                // Plans, earnings, deductions and benefit accounts are attached only when their
                // own switches are on; otherwise those properties keep whatever they held before.
                if (_context.Parameters.ExportContractualPlan)
                {
                    contract.ContractualPlans = _context.Data.ContractsPlanList
                        .Where(x => x.Selected && x.ContractKey == contract.ContractKey)
                        .ToList();

                    // When no plan row is selected, one scheduled stage is created from the
                    // configured default contract type, starting on the hiring date, so the
                    // contract is never posted without a plan.
                    if (!contract.ContractualPlans.Any())
                    {
                        contract.ContractualPlans.Add(new ContractsPlan()
                        {
                            Contract = contract,
                            ContractLineState = ContractLineStateEnumeration.Agendado,
                            ContractType = _context.Parameters.OtherMappings.ContractType.GetKey(),
                            StartDate = contract.HiringDate,
                            Selected = true
                        });
                    }
                }

                if (_context.Parameters.ExportEarnings)
                {
                    contract.ContractEarnings = _context.Data.ContractsEarningList.Where(x => x.Selected && x.ContractKey == contract.ContractKey).ToList();
                }

                if (_context.Parameters.ExportDeductions)
                {
                    contract.ContractDeductions = _context.Data.ContractsDeductionList.Where(x => x.Selected && x.ContractKey == contract.ContractKey).ToList();
                }

                if (_context.Parameters.ExportContractBenefitsAccounts)
                {
                    contract.ContractBenefitAccounts = _context.Data.ContractsBenefitAccountList.Where(x => x.Selected && x.ContractKey == contract.ContractKey).ToList();
                }

                // The allocation JSON is null when dimension sets are not exported or none apply,
                // as returned by `GetDimensionSetAllocation`.
                contract.DimensionAllocationJson = GetDimensionSetAllocation(contract);

                // The whole contract object, with every list set above, is the request body;
                // `Imported` is set only after the POST returns without throwing.
                await _context.Connector.PostAsync<Contract>("payrollCore/contracts", _context.Subscription, contract, cancellation);
                contract.Imported = true;

                WriteLine($"[Contrato]\t {contract.ContractKey} :: Importado com sucesso.");
                return true;
            }
            catch (Exception ex)
            {
                // A failed POST leaves `Imported` false, which also makes every later step of
                // `ImportItemAsync` skip this contract.
                WriteLine($"[Contrato]\t {contract.ContractKey} :: ERRO - {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Replaces the contract's schedules on the server with the selected, not yet imported
        /// local ones. The server schedules are deleted only when there is something new to post,
        /// so a rerun with nothing pending leaves them untouched.
        /// </summary>
        private async Task ImportContractSchedulesAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportContracts || !contract.Imported || !contract.Selected) return;

            // This query is deferred, so it is evaluated again by `Any` and by the loop below
            // against the current `Imported` flags.
            var contractSchedules = _context.Data.ContractScheduleList.Where(e => e.ContractKey == contract.ContractKey && e.Selected && !e.Imported);

            if (contractSchedules.Any())
            {
                var existingContractSchedules = await _context.Connector.GetAsync<ODataResponse<ContractScheduleResource>>(
                  ODataResponse<ContractScheduleResource>.OdataUrl("payrollCore/contractSchedules", "$select=ContractScheduleKey", $"Contract eq '{contract.ContractKey}'"),
                      _context.Subscription, cancellation);

                foreach (var contractSchedule in existingContractSchedules.Items)
                {
                    try
                    {
                        // Delete failures are logged and ignored, so the new schedules are posted
                        // even if some old ones remain.
                        await _context.Connector.DeleteAsync($"payrollCore/contractSchedules/{contract.Company}/{contractSchedule.ContractScheduleKey}", _context.Subscription, cancellation);
                    }
                    catch (Exception ex)
                    {
                        WriteLine($"[Horários do Contrato]\t a remover {contractSchedule.ContractScheduleKey} :: ERRO - {ex.Message}");
                    }
                }
            }

            // Each schedule is posted separately; a failure is logged and the schedule stays
            // unimported, so a later run tries it again.
            foreach (var contractSchedule in contractSchedules)
            {
                try
                {
                    await _context.Connector.PostAsync<ContractScheduleResource>("payrollCore/contractSchedules", _context.Subscription, contractSchedule, cancellation);
                    contractSchedule.Imported = true;
                    WriteLine($"[Horários do Contrato]\t {contract.ContractKey} :: Importado com sucesso.");
                }
                catch (Exception ex)
                {
                    WriteLine($"[Horários do Contrato]\t {contract.ContractKey} :: ERRO - {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Replaces the contract's dimension records on the server, using the same delete-then-post
        /// pattern as schedules. The body of every POST is built from all of the contract's
        /// selected dimension sets, not only the current row.
        /// </summary>
        private async Task ImportContractDimensionsAsync(Contract contract, CancellationToken cancellation)
        {

            if (!_context.Parameters.ExportContracts || !contract.Imported || !contract.Selected) return;

            // Deferred query. `SetDimensionSetAllocationAsImported` can mark all of the contract's
            // rows as imported after the first successful POST. When it does, the remaining rows
            // no longer pass the `!e.Imported` test while this loop is still enumerating, so the
            // loop ends there.
            var contractDimensions = _context.Data.DimensionSets.Where(e => e.ContractKey == contract.ContractKey && e.Selected && !e.Imported);

            // The server records are cleared only when at least one local row is pending.
            if (contractDimensions.Any())
            {
                var existingContractDimensions = await _context.Connector.GetAsync<ODataResponse<ContractDimensionResource>>(
                  ODataResponse<ContractDimensionResource>.OdataUrl("payrollCore/contractDimensions", "$select=ContractDimensionKey", $"Contract eq '{contract.ContractKey}'"),
                      _context.Subscription, cancellation);

                foreach (var contractDimension in existingContractDimensions.Items)
                {
                    try
                    {
                        await _context.Connector.DeleteAsync($"payrollCore/contractDimensions/{contract.Company}/{contractDimension.ContractDimensionKey}", _context.Subscription, cancellation);
                    }
                    catch (Exception ex)
                    {
                        WriteLine($"[Dimensões do Contrato]\t a remover {contractDimension.ContractDimensionKey} :: ERRO - {ex.Message}");
                    }
                }
            }

            // `dimension` is used only to mark its own row; the request content does not depend on
            // it.
            foreach (var dimension in contractDimensions)
            {
                // Takes the allocation JSON for the whole contract and the contract's processing
                // start period, and resolves the contract through `_context.FindContract` using
                // the employee key.
                var contractDimension = new ContractDimensionResource
                {
                    Employee = contract.Employee,
                    Contract = _context.FindContract(contract.EmployeeKey),
                    DimensionAllocationJson = GetDimensionSetAllocation(contract),
                    PeriodStart = contract.ProcessingStartPeriod
                };

                try
                {
                    await _context.Connector.PostAsync<ContractDimensionResource>("payrollCore/contractDimensions", _context.Subscription, contractDimension, cancellation);
                    dimension.Imported = true;
                    WriteLine($"[Dimensões do Contrato]\t {contract.ContractKey} :: Importado com sucesso.");
                    // After a success, every selected dimension row of this contract takes the
                    // contract's `Imported` value, provided dimension-set export is on and the
                    // list exists.
                    SetDimensionSetAllocationAsImported(contract);
                }
                catch (Exception ex)
                {
                    WriteLine($"[Dimensões do Contrato]\t {contract.ContractKey} :: ERRO - {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Creates the employee on the server after importing the employee's education and position
        /// dependencies. It returns true when the employee is skipped, missing or already present,
        /// so that the contract can still be processed. It returns false when a dependency or the
        /// POST fails, which stops `ImportItemAsync` for this contract.
        /// </summary>
        private async Task<bool> ImportEmployeeAsync(Employee employee, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportEmployees || employee == null || employee.Imported || !employee.Selected)
                return true; // Não exportar ou nao existe ou já importado!

            // An employee that already exists is only marked as imported. Its educations and
            // position are not checked or posted again.
            if (await _context.Connector.ExistsAsync($"peoplecore/employees/{employee.EmployeeKey}", _context.Subscription, cancellation))
            {
                employee.Imported = true;
                WriteLine($"[Colaborador]\t {employee.EmployeeKey} :: Já existe.");
                return true;
            }

            // Attached as a deferred query over the selected education rows of this employee; the
            // loop below enumerates it, and it is enumerated again whenever the employee object is
            // read later, for example when it is serialized for the POST.
            employee.EmployeeEducations = _context.Data.EmployeeEducationsList.Where(x => x.Selected && x.EmployeeKey == employee.EmployeeKey);
            foreach (var employeeEducation in employee.EmployeeEducations)
            {
                // Each education is imported as a dependency with its level passed as an extra
                // named value. The first failure aborts the employee, and the educations after it
                // are not tried.
                var result = await _context.ImportDependencyAsync(employeeEducation.Education, _context.MappData.Educations, cancellation,
                    ("educationLevel", employeeEducation.InnerEducationLevel));
                if (!string.IsNullOrWhiteSpace(result.Message)) WriteLine(result.Message);
                if (!result.Success)
                {
                    WriteLine($"[Colaborador]\t {employee.EmployeeKey} :: Não foi importado.");
                    return false;
                }
            }

            // The position is required; if it cannot be imported or mapped, the employee is not
            // posted.
            var positionResult = await _context.ImportDependencyAsync(employee.Position, _context.MappData.Positions, cancellation);
            if (!string.IsNullOrWhiteSpace(positionResult.Message)) WriteLine(positionResult.Message);
            if (!positionResult.Success)
            {
                WriteLine($"[Colaborador]\t {employee.EmployeeKey} :: Não foi importado.");
                return false;
            }

            try
            {
                // `Imported` is set only after the POST returns without throwing; on failure the
                // caller sees false and skips the contract.
                await _context.Connector.PostAsync<Employee>("peoplecore/employees", _context.Subscription, employee, cancellation);
                employee.Imported = true;
                WriteLine($"[Colaborador]\t {employee.EmployeeKey} :: Importado com sucesso.");
                return true;
            }
            catch (Exception ex)
            {
                WriteLine($"[Colaborador]\t {employee.EmployeeKey} :: ERRO - {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Posts each selected benefit account movement of an active contract. The export switch
        /// and the per-entry flags are checked inside `ImportBenefitAccountEntryAsync`, and this
        /// method does not check `contract.Imported`.
        /// </summary>
        private async Task ImportBenefitAccountEntriesAsync(Contract contract, CancellationToken cancellation)
        {
            // A null list means no movements were loaded at all; it is not treated as an error.
            if (_context.Data.BenefitAccountEntriesList == null || !contract.IsActive) return;

            var entries = _context.Data.BenefitAccountEntriesList.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            foreach (var entry in entries)
            {
                await ImportBenefitAccountEntryAsync(entry, cancellation);
            }
        }

        /// <summary>
        /// Posts a single movement when its export switch is on and the entry is present, selected
        /// and not yet imported; any failure is only logged.
        /// </summary>
        private async Task ImportBenefitAccountEntryAsync(BenefitAccountEntry entry, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportBenefitAccountEntries || entry == null || entry.Imported || !entry.Selected) return;

            // Builds a readable label for the log lines, in the form
            // ContractKey-BenefitAccountType-yyyyMM-EntryType; it is never sent to the server.
            string key = $"{entry.ContractKey}-{entry.BenefitAccountType}-{entry.Period:yyyyMM}-{entry.EntryType}";

            try
            {
                await _context.Connector.PostAsync("payrollCore/benefitAccountEntries", _context.Subscription, entry, cancellation);
                entry.Imported = true;
                WriteLine($"[Movimento]\t {key} :: Importado com sucesso.");
            }
            catch (Exception ex)
            {
                WriteLine($"[Movimento]\t {key} :: ERRO - {ex.Message}");
            }
        }

        /// <summary>
        /// Sends the contract's cumulated values. If the server has none for this contract, the
        /// whole group goes in one POST. If the server already has some, each value missing there
        /// is posted on its own. Finally, the resulting `Imported` flags are copied back onto the
        /// matching source rows.
        /// </summary>
        private async Task ImportContractCumulatedsAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportCumulated ||
                _context.Data.ContractsCumulatedList == null ||
                !contract.Imported || !contract.Selected) return;

            // The contract's selected rows are first combined by
            // `ContractsCumulatedProcessor.Group`. The items it returns are what gets posted and
            // what the later matching uses.
            var cumulateds =
                ContractsCumulatedProcessor
                .Group(contract, _context.Data.ContractsCumulatedList
                    .Where(e => e.Selected && e.ContractKey == contract.ContractKey).ToList());

            try
            {
                // A null or empty grouping ends the step without any remote call; the outer try
                // still wraps the return.
                if (cumulateds == null || cumulateds.Count() == 0) return;

                ContractCumulatedResource cumulatedsApi = null;
                try
                {
                    // A 404 from this GET means "no cumulated values yet" and leaves
                    // `cumulatedsApi` null. Any other error escapes to the outer catch, which logs
                    // it and skips the whole step.
                    cumulatedsApi = await _context.Connector.GetAsync<ContractCumulatedResource>(
                        $"payroll/contractCumulateds/{contract.ContractKey}/extension",
                        _context.Subscription, cancellation);
                }
                catch (RequestException rx) when (rx.StatusCode == HttpStatusCode.NotFound) { }

                // With nothing on the server, all grouped values are sent together, and all are
                // marked imported only if that single POST succeeds.
                if (cumulatedsApi == null)
                {
                    var newCumulateds = new ContractCumulatedResource()
                    {
                        ContractKey = contract.ContractKey,
                        ContractCumulatedValues = cumulateds
                    };
                    await _context.Connector.PostAsync<ContractCumulatedResource>("payroll/contractCumulateds/extension", _context.Subscription, newCumulateds, cancellation);
                    WriteLine($"[Acumulados do Contrato]\t {contract.ContractKey} :: Importado com sucesso.");
                    cumulateds.ForEach(e => e.Imported = true);
                }
                else
                {
                    // Otherwise each value is matched against the server by year, deduction and
                    // earning nature. A match counts as already imported, and values without a
                    // match are posted one at a time.
                    foreach (var cumulated in cumulateds)
                    {
                        // Company is not part of this match, but it is part of the copy-back
                        // filter below.
                        if (cumulatedsApi.ContractCumulatedValues.Any(item => item.Year == cumulated.Year && item.Deduction == cumulated.Deduction && item.EarningNature == cumulated.EarningNature))
                        {
                            WriteLine($"[Acumulados do Contrato]\t {contract.ContractKey} :: Já existe.");
                            cumulated.Imported = true;
                            continue;
                        }
                        try
                        {
                            await _context.Connector.PostAsync<ContractsCumulated>(
                                $"payroll/contractCumulateds/{contract.ContractKey}/contractCumulatedValues", _context.Subscription, cumulated, cancellation);
                            WriteLine($"[Acumulados do Contrato]\t {contract.ContractKey} :: Importado com sucesso.");
                            cumulated.Imported = true;
                        }
                        catch (Exception ex)
                        {
                            WriteLine($"[Acumulados do Contrato]\t {contract.ContractKey} :: ERRO - {ex.Message}");
                        }
                    }
                }

                // Copies each grouped value's `Imported` flag back to every selected source row
                // with the same contract, company, year, earning nature and deduction. Rows with
                // no match in the groups are left unchanged.
                foreach (var item in cumulateds)
                {
                    _context.Data.ContractsCumulatedList
                    .Where(e => e.Selected &&
                        e.ContractKey == contract.ContractKey &&
                        e.Company == item.Company &&
                        e.Year == item.Year &&
                        e.EarningNature == item.EarningNature &&
                        e.Deduction == item.Deduction)
                    .ForEach(e => e.Imported = item.Imported);
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the GET, the single bulk POST and the copy-back;
                // individual POST failures in the per-item branch are handled inside the loop
                // instead.
                WriteLine($"[Acumulados do Contrato]\t {contract.ContractKey} :: ERRO - {ex.Message}");
            }
        }

        /// <summary>
        /// Sends the contract's tax data extension once for each tax period that is selected and
        /// not yet imported, checking first whether the extension already exists. It returns
        /// whether every selected period ended up imported, but `ImportItemAsync` awaits it without
        /// using that result.
        /// </summary>
        private async Task<bool> ImportTaxDataContractAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportContracts || !contract.Imported || !contract.Selected) return true;

            foreach (var taxData in contract.TaxDataContractPeriods)
            {
                if (!taxData.Imported && taxData.Selected)
                {
                    // The existence check is per contract, not per period, so once the extension
                    // exists every remaining pending period is just marked as imported.
                    var exists = await _context.Connector.ExistsAsync($"payrollPT/taxDataContracts/{contract.ContractKey}/extension", _context.Subscription, cancellation);
                    if (exists)
                    {
                        WriteLine($"[Dados Fiscais]\t {contract.ContractKey} :: Já existe.");
                        taxData.Imported = true;
                    }
                    else
                    {
                        try
                        {
                            // The request body is the whole contract object, not the individual
                            // period.
                            await _context.Connector.PostAsync<Contract>("payrollPT/taxDataContracts/extension", _context.Subscription, contract, cancellation);
                            taxData.Imported = true;
                            WriteLine($"[Dados Fiscais]\t {contract.ContractKey} :: Importado com sucesso.");
                        }
                        catch (Exception ex)
                        {
                            WriteLine($"[Dados Fiscais]\t {contract.ContractKey} :: ERRO - {ex.Message}");
                        }
                    }
                }
            }

            // The result is true when there are no periods or when every period is imported or
            // unselected.
            return contract.TaxDataContractPeriods.All(e => e.Imported || !e.Selected);
        }

        /// <summary>
        /// Activates an imported, selected contract that is not yet active in the target company.
        /// Setting `IsActive` afterwards lets the active-only steps that follow in
        /// `ImportItemAsync` run for this contract.
        /// </summary>
        private async Task ActivateContractAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ActivateContracts)
            {
                return;
            }

            // A contract already active, either because it was found active on the server or
            // activated earlier, is not activated again.
            if (!_context.Parameters.ExportContracts || !contract.Imported || !contract.Selected || contract.IsActive) return;
            try
            {
                // The activation POST carries no body; the contract key and target company code in
                // the path identify the contract.
                await _context.Connector.PostAsync<Contract>
                    (
                        $"payrollCore/contracts/contractActivate/{contract.ContractKey}/{this._context.Parameters.TargetRoseCompany.Codigo}",
                        _context.Subscription, null, cancellation
                    );
                WriteLine($"[Contrato]\t {contract.ContractKey} :: Ativado com sucesso.");
                // `IsActive` changes only after a successful call; on failure the later
                // active-only steps skip this contract.
                contract.IsActive = true;
            }
            catch (Exception ex)
            {
                WriteLine($"[Ativação Contrato]\t {contract.ContractKey} :: ERRO - {ex.Message}");
            }
        }

        /// <summary>
        /// Posts each selected, not yet imported extra earning of an active, imported contract, one
        /// at a time. A failure is logged and the loop goes on.
        /// </summary>
        private async Task ImportExtraEarningsAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportExtraEarnings || !contract.Imported || !contract.IsActive) return;

            var extraEarnings = _context.Data.ExtraEarningsList.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            foreach (var extraEarning in extraEarnings)
            {
                if (!extraEarning.Imported && extraEarning.Selected)
                {
                    try
                    {
                        await _context.Connector.PostAsync<ExtraEarningResource>("payrollCore/extraEarnings", _context.Subscription, extraEarning, cancellation);
                        extraEarning.Imported = true;
                        WriteLine($"[Remunerações Extra]\t {extraEarning.ContractKey} :: Importado com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        WriteLine($"[Remunerações Extra]\t {extraEarning.ContractKey} :: ERRO - {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Works like the extra earnings step but reads `ExtraHoursList`. It is gated by the same
        /// `ExportExtraEarnings` switch and posts to the same endpoint.
        /// </summary>
        private async Task ImportExtraHoursAsync(Contract contract, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportExtraEarnings || !contract.Imported || !contract.IsActive) return;

            var extraHours = _context.Data.ExtraHoursList.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            foreach (var extraHour in extraHours)
            {
                if (!extraHour.Imported && extraHour.Selected)
                {
                    try
                    {
                        await _context.Connector.PostAsync<ExtraEarningResource>("payrollCore/extraEarnings", _context.Subscription, extraHour, cancellation);
                        extraHour.Imported = true;
                        WriteLine($"[Horas Extra]\t {extraHour.ContractKey} :: Importado com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        WriteLine($"[Horas Extra]\t {extraHour.ContractKey} :: ERRO - {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Posts the selected vocational trainings of an active contract. The export switch and
        /// per-entry flags are checked by `ImportVocationalTrainingAsync`, and this method does not
        /// check `contract.Imported`.
        /// </summary>
        private async Task ImportVocationalTrainingsAsync(Contract contract, CancellationToken cancellation)
        {
            if (_context.Data.VocationalTrainingsList == null || !contract.IsActive) return;

            var vocationalTrainings = _context.Data.VocationalTrainingsList.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            foreach (var vocationalTraining in vocationalTrainings)
            {
                await ImportVocationalTrainingAsync(vocationalTraining, cancellation);
            }
        }

        /// <summary>
        /// Posts one training after making sure its training area exists on the server, either
        /// imported or mapped by the dependency helper.
        /// </summary>
        private async Task ImportVocationalTrainingAsync(VocationalTrainingResource entry, CancellationToken cancellation)
        {
            if (!_context.Parameters.ExportVocationalTrainings || entry == null || entry.Imported || !entry.Selected) return;

            var result = await _context.ImportDependencyAsync(entry.TrainingArea, _context.MappData.TrainingArea, cancellation);
            if (!string.IsNullOrWhiteSpace(result.Message)) WriteLine(result.Message);
            // If the training area fails, the training is skipped silently apart from the helper's
            // own message, and it stays unimported for a later run.
            if (!result.Success) return;

            try
            {
                await _context.Connector.PostAsync("people/vocationaltrainings", _context.Subscription, entry, cancellation);
                entry.Imported = true;
                WriteLine($"[Formação Profissional]\t {entry.ContractKey} - {entry.TrainingArea} :: Importado com sucesso.");
            }
            catch (Exception ex)
            {
                WriteLine($"[Formação Profissional]\t {entry.ContractKey} - {entry.TrainingArea} :: ERRO - {ex.Message}");
            }
        }

        /// <summary>
        /// Marks every selected dimension row of the contract with the contract's `Imported` value.
        /// Nothing happens when dimension sets are not exported or the list is null.
        /// </summary>
        private void SetDimensionSetAllocationAsImported(Contract contract)
        {
            if (_context.Data.DimensionSets == null || !_context.Parameters.ExportDimensionSets) return;

            _context.Data.DimensionSets.Where(e => e.Selected && e.ContractKey == contract.ContractKey).
                ForEach(e => e.Imported = contract.Imported);
        }

        /// <summary>
        /// Builds the dimension allocation JSON for a contract from its selected dimension rows.
        /// Each row with a non-zero percentage becomes one allocation, with up to three segments:
        /// cost center, functional plan and analytic. It returns null when export is off, the list
        /// is null, or no row qualifies, so the contract is then posted without an allocation.
        /// </summary>
        private string GetDimensionSetAllocation(Contract contract)
        {
            if (_context.Data.DimensionSets == null || !_context.Parameters.ExportDimensionSets) return null;

            var contractDimensions = _context.Data.DimensionSets.Where(e => e.Selected && e.ContractKey == contract.ContractKey);
            var contractDimensionAllocation = new DimensionAllocation();
            foreach (var dimension in contractDimensions)
            {
                // Rows with a zero percentage are left out entirely; for example, rows of 60, 40
                // and 0 produce two allocations.
                if (dimension.Percentage == 0) continue;

                var dimensionSetAllocation = new DimensionSetAllocation
                {
                    Percentage = dimension.Percentage
                };

                // A segment is added only when the row has a code and a target dimension is mapped
                // in `OtherMappings`. The key and description come from the mapping, and the value
                // and its description come from the row.
                if(!string.IsNullOrWhiteSpace(dimension.CodigoCentroCusto)
                    && !string.IsNullOrWhiteSpace(_context.Parameters.OtherMappings.CentroCusto))
                {
                    dimensionSetAllocation.Dimensions.Add(new DimensionSetSegment()
                    {
                        DimensionKey = _context.Parameters.OtherMappings.CentroCusto.GetKey(),
                        KeyDescription = _context.Parameters.OtherMappings.CentroCusto.GetDescription(),
                        DimensionValue = dimension.CodigoCentroCusto,
                        ValueDescription = dimension.CentroCusto
                    });
                }

                // Same rule for the functional plan dimension: both the row's code and the
                // configured mapping must be non-blank.
                if (!string.IsNullOrWhiteSpace(dimension.CodigoPlanoFuncional)
                    && !string.IsNullOrWhiteSpace(_context.Parameters.OtherMappings.PlanoFuncional))
                {
                    dimensionSetAllocation.Dimensions.Add(new DimensionSetSegment()
                    {
                        DimensionKey = _context.Parameters.OtherMappings.PlanoFuncional.GetKey(),
                        KeyDescription = _context.Parameters.OtherMappings.PlanoFuncional.GetDescription(),
                        DimensionValue = dimension.CodigoPlanoFuncional,
                        ValueDescription = dimension.PlanoFuncional
                    });
                }

                // Same rule for the analytic dimension; a row with none of the three codes still
                // yields an allocation with only its percentage.
                if (!string.IsNullOrWhiteSpace(dimension.CodigoAnalitica)
                    && !string.IsNullOrWhiteSpace(_context.Parameters.OtherMappings.Analitica))
                {
                    dimensionSetAllocation.Dimensions.Add(new DimensionSetSegment()
                    {
                        DimensionKey = _context.Parameters.OtherMappings.Analitica.GetKey(),
                        KeyDescription = _context.Parameters.OtherMappings.Analitica.GetDescription(),
                        DimensionValue = dimension.CodigoAnalitica,
                        ValueDescription = dimension.Analitica
                    });
                }

                contractDimensionAllocation.DimensionAllocations.Add(dimensionSetAllocation);
            }

            // Returning null rather than an empty object means that, when nothing qualifies,
            // neither the contract nor the dimension resource carries an allocation.
            if (contractDimensionAllocation.DimensionAllocations.Count() == 0)
                return null;

            return JsonConvert.SerializeObject(contractDimensionAllocation);
        }


        /// <summary>
        /// Central logging and progress reporting. A non-blank message goes to the console, and the
        /// callback, when set, is raised with a percentage of contracts started. In parallel mode
        /// it can be called from several tasks at once.
        /// </summary>
        private void WriteLine(string message)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                ConsoleHelper.WriteInformation(message);
            }

            // The callback is also raised for null or blank messages, which is how
            // `ImportItemAsync` reports progress without printing anything.
            if (this.progress != null)
            {
                var contractsCount = _context.Data.ContractsList.Count();
                // Percentage is 100 divided by the contract count, times the counter, rounded by
                // `Convert.ToInt32`. With 8 contracts and a counter of 3, this gives 37.5, which
                // rounds to the even value 38. An empty list gives 0 instead of dividing by zero.
                var percentage = contractsCount == 0 ? 0 : Convert.ToInt32((100.0 / contractsCount) * this.progressCounter);
                this.progress(this, new ProgressChangedEventArgs(percentage, message));
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Set on the first dispose so later calls do nothing.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Standard dispose pattern: the cleanup below runs only when called from `Dispose()`, and
        /// at most once per instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The only cleanup is the same `ClearGarbage` call used between contract
                    // partitions; this class holds no handles of its own to release.
                    ProductHelper.ClearGarbage();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Não alterar este código. Coloque o código de limpeza em Dispose(bool disposing) acima.
            Dispose(true);
            // Tells the runtime not to run a finalizer for this instance, since disposal has
            // already happened.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
