/*
 * Lets the user review and edit how ERP source codes map to target payroll codes, with one tab per
 * mapping category, and then applies those mappings to the loaded records. ShowPage calls
 * LoadMappings, which builds the default mappings, refreshes the ERP lookup lists unless a data
 * file is used, merges everything into MappData and rebuilds the tabs. CanGoNext validates the
 * mappings, loads the entity lists from the engine when no data file is used, and then rewrites
 * each record's target fields in ApplyMappings. All shared state lives in _context: Parameters
 * flags pick the categories, Data holds the records, and MappData, DefaultMappData and
 * FileMappData hold the mappings. Long work runs inside ProgressForm, with progress reports and
 * cancellation checks that throw OperationCanceledException.
 */
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Pages
{
  /// <summary>
  /// Wizard page built on PageBase. It keeps almost no state of its own: everything it reads or
  /// writes goes through the inherited _context, except the tab controls and EarningsCache.
  /// </summary>
  public class Mappings : PageBase
  {
    /// <summary>
    /// Container disposed in Dispose when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Owner-drawn tab strip on the left side. Each tab is a PriTabPage whose Tag holds the
    /// MappItems it shows.
    /// </summary>
    private System.Windows.Forms.TabControl tabControl;
    /// <summary>
    /// Wired to btnResetMappings_Click in InitializeComponent.
    /// </summary>
    private System.Windows.Forms.Button btnResetMappings;
    /// <summary>
    /// Shown only while the selected tab's mapping list allows item editing.
    /// </summary>
    private System.Windows.Forms.Label lblDescription;

    /// <summary>
    /// Maps an earning code to the EarningResource fetched for it. A null value marks a code that
    /// returned NotFound, so later extra-hour records with that code skip the request.
    /// ApplyMappings replaces it with an empty dictionary before each extra-hours pass.
    /// </summary>
    public Dictionary<string, EarningResource> EarningsCache = new Dictionary<string, EarningResource>();
    /// <summary>
    /// Builds the controls only. The draw and selection handlers are not attached here, and the
    /// base is constructed without a context or navigator.
    /// </summary>
    public Mappings()
    {
      this.InitializeComponent();
    }
    /// <summary>
    /// Main constructor. The tab control uses OwnerDrawFixed, so tab headers get their text only
    /// from the DrawItem handler attached here.
    /// </summary>
    public Mappings(Engines.Context context, INavigator navigator) : base(context, navigator)
    {
      this.InitializeComponent();
      this.tabControl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.TabControl_DrawItem);
      this.tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
      // The label stays hidden until TabControl_SelectedIndexChanged finds a selected tab whose
      // items can be edited.
      this.lblDescription.Visible = false;
    }

    /// <summary>
    /// Syncs the description label with the selected tab. CarregaMappings also calls this directly
    /// with null event args after rebuilding the tabs. When there are no tabs, SelectedTab is null,
    /// the pattern match fails and the label keeps its previous visibility and text.
    /// </summary>
    private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (tabControl.SelectedTab is PriTabPage selectedPage)
      {
        this.lblDescription.Visible = selectedPage.CanEditItems;
        // The message names the selected tab's entity, using the tab text, which is the MappItems
        // Description.
        this.lblDescription.Text = $"A entidade {selectedPage.Text} permite a importação automática para a Cloud.";
      }
    }

    /// <summary>
    /// Paints one tab header: it fills the bounds with white for the selected tab and with the
    /// system control colour otherwise, then writes the tab text in black with the event's font.
    /// </summary>
    private void TabControl_DrawItem(object sender, DrawItemEventArgs e)
    {
      // e.Index is the position of the tab being drawn, so it indexes TabPages directly.
      TabPage tabPage = this.tabControl.TabPages[e.Index];
      StringFormat stringFormat = new StringFormat
      {
        LineAlignment = StringAlignment.Center
      };
      Brush backBrush = new SolidBrush(SystemColors.Control);
      Brush foreBrush = new SolidBrush(Color.Black);
      // State is a flag set, so Selected is tested with a mask. Other flags such as Focus may be
      // set at the same time.
      if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
      {
        backBrush = new SolidBrush(Color.White);
      }
      e.Graphics.FillRectangle(backBrush, e.Bounds);
      // Only vertical centring is set, so the text starts at the left edge of the bounds. The
      // leading space keeps it off that edge.
      e.Graphics.DrawString($" {tabPage.Text}", e.Font, foreBrush, e.Bounds, stringFormat);
    }

    /// <summary>
    /// Supplies this page's background image resource to the base page.
    /// </summary>
    public override Image GetBackGroundImage()
    {
      return Properties.Resources.etapa_03;
    }

    /// <summary>
    /// Every time the page is shown, the mappings are rebuilt from scratch: LoadMappings clears and
    /// recreates all tabs. The page is hidden while that happens and shown again by the base call.
    /// </summary>
    public override void ShowPage()
    {
      this.Hide();
      this.LoadMappings();
      base.ShowPage();
    }

    /// <summary>
    /// The order matters. Validation runs first, so a rejected mapping set returns false before
    /// LoadItemData or ApplyMappings run. The data must be loaded before ApplyMappings, because
    /// that step rewrites the records in the _context.Data lists. When a data file is used, those
    /// lists are mapped as they already are.
    /// </summary>
    public override bool CanGoNext()
    {
      if (!this.ValidateMappings()) { return false; }
      if (!this._context.Parameters.UseDataFile)
      {
        LoadItemData();
      }
      this.ApplyMappings();
      return base.CanGoNext();
    }

    /// <summary>
    /// Fills _context.Data from the engine for each enabled export flag, inside a blocking progress
    /// form. Each stage reports its label at 0%, checks a.Cancel once, and then calls the engine
    /// getter, which receives the same progress and cancel objects.
    /// </summary>
    private void LoadItemData()
    {
      ProgressForm.Execute((p, a) =>
      {
        if (this._context.Parameters.ExportEmployees)
        {
          p(this, new ProgressChangedEventArgs(0, "Colaboradores"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.EmployeesList = this._context.Engine.GetEmployees(this._context, p, a);

          // The lookup is keyed by EmployeeKey, and Dictionary.Add throws ArgumentException on a
          // repeated key. Two employees with the same key therefore stop the load at this point.
          this._context.EmployeesDictionary = new Dictionary<string, Employee>(this._context.Data.EmployeesList.Count);
          foreach (var employee in this._context.Data.EmployeesList)
          {
            this._context.EmployeesDictionary.Add(employee.EmployeeKey, employee);
          }

          p(this, new ProgressChangedEventArgs(0, "Formação Académica"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.EmployeeEducationsList = this._context.Engine.GetEmployeeEducations(this._context, p, a);
        }

        if (this._context.Parameters.ExportContracts)
        {
          p(this, new ProgressChangedEventArgs(0, "Contratos"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ContractsList = this._context.Engine.GetContracts(this._context, p, a);

          // Contracts are keyed by EmployeeKey, so the lookup holds at most one contract per
          // employee. A second contract for the same employee key makes Add throw
          // ArgumentException.
          this._context.ContractsDictionary = new Dictionary<string, Contract>(this._context.Data.ContractsList.Count);
          foreach (var contract in this._context.Data.ContractsList)
          {
            this._context.ContractsDictionary.Add(contract.EmployeeKey, contract);
          }

          p(this, new ProgressChangedEventArgs(0, "Horários do contrato"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          // Contract schedules are loaded only when contracts are exported.
          this._context.Data.ContractScheduleList = this._context.Engine.GetContractSchedules(this._context, p, a);
        }

        if (this._context.Parameters.ExportEarnings)
        {
          p(this, new ProgressChangedEventArgs(0, "Remunerações"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ContractsEarningList = this._context.Engine.GetContractsEarnings(this._context, p, a);
        }

        if (this._context.Parameters.ExportDeductions)
        {
          p(this, new ProgressChangedEventArgs(0, "Deduções"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ContractsDeductionList = this._context.Engine.GetContractsDeductions(this._context, p, a);
        }

        if (this._context.Parameters.ExportCumulated)
        {
          p(this, new ProgressChangedEventArgs(0, "Acumulados"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ContractsCumulatedList = this._context.Engine.GetContractsCumulated(this._context, p, a);
        }

        if (this._context.Parameters.ExportContractualPlan)
        {
          p(this, new ProgressChangedEventArgs(0, "Planos contratuais"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ContractsPlanList = this._context.Engine.GetContractsPlan(this._context, p, a);

          // Runs straight after the plan lines are loaded, so their estimated end dates and
          // chained start dates are filled in before ApplyMappings maps contract types.
          this.UpdateContractsPlanList();
        }

        if (this._context.Parameters.ExportContractBenefitsAccounts)
        {
          p(this, new ProgressChangedEventArgs(0, "Contratos"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ContractsBenefitAccountList = this._context.Engine.GetContractsBenefitAccount(this._context, p, a);
        }

        if (this._context.Parameters.ExportBenefitAccountEntries)
        {
          p(this, new ProgressChangedEventArgs(0, "Movimentos das contas de Benefício"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.BenefitAccountEntriesList = this._context.Engine.GetBenefitAccountEntries(this._context, p, a);
        }

        if (this._context.Parameters.ExportAbsences)
        {
          p(this, new ProgressChangedEventArgs(0, "Ausências"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.AbsencesList = this._context.Engine.GetAbsences(this._context, p, a);
        }

        if (this._context.Parameters.ExportVacations)
        {
          p(this, new ProgressChangedEventArgs(0, "Férias"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.VacationsList = this._context.Engine.GetVacations(this._context, p, a);
        }

        if (this._context.Parameters.ExportExtraEarnings)
        {
          p(this, new ProgressChangedEventArgs(0, "Remunerações Extra"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          // Extra earnings and extra hours are loaded together under the same flag, and
          // ApplyMappings maps both under it.
          this._context.Data.ExtraEarningsList = this._context.Engine.GetExtraEarnings(this._context, p, a);

          p(this, new ProgressChangedEventArgs(0, "Horas Extra"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.ExtraHoursList = this._context.Engine.GetExtraHours(this._context, p, a);
        }

        if (this._context.Parameters.ExportVocationalTrainings)
        {
          p(this, new ProgressChangedEventArgs(0, "Formação Profissional"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          this._context.Data.VocationalTrainingsList = this._context.Engine.GetVocationalTrainings(this._context, p, a);
        }

        if (this._context.Parameters.ExportDimensionSets)
        {
          p(this, new ProgressChangedEventArgs(0, "Dimensões"));
          if (a.Cancel) { throw new System.OperationCanceledException(); }

          // Dimension sets are loaded here; ApplyMappings later fills in their descriptions from
          // the dimension values.
          this._context.Data.DimensionSets = this._context.Engine.GetDimensionSets(this._context, p, a);
        }
      }, this, "A carregar dados...");
    }

    /// <summary>
    /// Completes the contract plan dates for each contract. Lines are grouped by ContractKey and
    /// walked in Ordem order, carrying the previous line's end date forward. An active line without
    /// an end date gets one from its Duration. A scheduled (Agendado) line that follows a known end
    /// date is moved to start the next day, and its end date is recomputed.
    /// </summary>
    private void UpdateContractsPlanList()
    {
      var groupedContractPlan = this._context.Data.ContractsPlanList.GroupBy(c => c.ContractKey);

      foreach (var group in groupedContractPlan)
      {
        // Resets for each contract, so date chaining never crosses from one ContractKey to
        // another.
        DateTime? contractEndDate = null;

        foreach (var contractPlan in group.OrderBy(c => c.Ordem))
        {
          // The line must be active, have no end date yet, and have a positive Duration in months.
          // An active line that already has an EstimatedEndDate keeps it, and that date still
          // feeds the chain below.
          if (contractPlan.EstimatedEndDate == null && contractPlan.ContractLineState == ContractLineStateEnumeration.Ativo && contractPlan.Duration != null && contractPlan.Duration > 0)

          {
            // Example: a start on the first day of a month with Duration 6 gives AddMonths(6), the
            // first day six months later, minus one day, which is the last day of the sixth month.
            contractPlan.EstimatedEndDate = contractPlan.StartDate.AddMonths(contractPlan.Duration.Value).AddDays(-1);
            contractEndDate = contractPlan.EstimatedEndDate;
          }

          // Continuing the example, the next Agendado line starts on the first day of the seventh
          // month. If that line has a positive Duration, its own end date is recomputed the same
          // way.
          if (contractEndDate != null && contractPlan.ContractLineState == ContractLineStateEnumeration.Agendado)
          {
            contractPlan.StartDate = contractEndDate.Value.AddDays(1);

            if (contractPlan.Duration != null && contractPlan.Duration > 0)
            {
              contractPlan.EstimatedEndDate = contractPlan.StartDate.AddMonths(contractPlan.Duration.Value).AddDays(-1);
            }
          }
          // Every line passes its own EstimatedEndDate on, even a null one. A line without an end
          // date therefore breaks the chain, and an Agendado line after it keeps its original
          // start. Lines in other states that have an end date also feed the chain.
          contractEndDate = contractPlan.EstimatedEndDate;
        }
      }
    }

    /// <summary>
    /// Replaces a formula-valued extra-hour record's value with the earning's configuration for
    /// that record's period. The earning comes from EarningsCache or from GET
    /// payrollCore/earnings/{code}. Records whose ValueKind is not Fórmula are left untouched. Only
    /// NotFound errors are handled here; any other exception propagates to ApplyMappings.
    /// </summary>
    private async Task UpdateExtraHoursAsync(ExtraEarningResource extraEarning)
    {
      if (extraEarning.ValueKind == EarningValueKindEnumeration.Fórmula)
      {
        try
        {
          EarningResource earningPayroll = null;

          // TryGetValue also succeeds for a cached null, so a code already known to be missing is
          // not requested again; it exits at the null check below.
          if (!this.EarningsCache.TryGetValue(extraEarning.Earning, out earningPayroll))
          {
            earningPayroll = await this._context.Connector.GetAsync<EarningResource>($"payrollCore/earnings/{extraEarning.Earning}", this._context.Subscription, System.Threading.CancellationToken.None);
          }

          // The fetched result is cached once per code, including a null returned by GetAsync.
          if (!this.EarningsCache.ContainsKey(extraEarning.Earning))
          {
            this.EarningsCache.Add(extraEarning.Earning, earningPayroll);
          }

          // A null here comes either from GetAsync or from an earlier NotFound cached as null. In
          // both cases the record keeps its current values.
          if (earningPayroll == null)
          {
            return;
          }

          // Picks the configuration with the latest StartPeriod not after the record's Period
          // whose EndPeriod is open or not before it. Example: configs start 1 (end 5) and start 6
          // (open). Period 7 picks the start-6 config; Period 3 skips it, since 6 > 3, and picks
          // start 1 because 5 >= 3. If PeriodEarnings is null, the result is null.
          PeriodEarningResource period = earningPayroll.PeriodEarnings?
            .OrderByDescending(e => e.StartPeriod)
            .FirstOrDefault(e => e.StartPeriod <= extraEarning.Period
              && ((e.EndPeriod != null && e.EndPeriod >= extraEarning.Period) || e.EndPeriod == null));

          if (period == null)
          {
            // When no configuration covers the period, a warning is logged and the record keeps
            // its formula values.
            ConsoleHelper.WriteWarning($"[Horas Extra]\t {extraEarning.ContractKey} :: A remuneração '{extraEarning.Earning}' não tem configuração para o período.");
            return;
          }

          // Both value fields are cleared first, so exactly one of them is set for Valor or
          // Fórmula. For any other kind, both stay null.
          extraEarning.ValueKind = period.EarningValueKind;
          extraEarning.Value = null;
          extraEarning.ValueFormula = null;

          if (period.EarningValueKind == EarningValueKindEnumeration.Valor)
          {
            extraEarning.Value = period.ValueMoney.Amount;
          }
          else if (period.EarningValueKind == EarningValueKindEnumeration.Fórmula)
          {
            extraEarning.ValueFormula = period.ValueFormula;
          }
        }
        catch (RequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
          // A NotFound earning is cached as null so the remaining extra hours with the same code
          // do not repeat the request. The warning carries the contract key and the exception
          // message.
          if (!this.EarningsCache.ContainsKey(extraEarning.Earning))
          {
            this.EarningsCache.Add(extraEarning.Earning, null);
          }
          ConsoleHelper.WriteWarning($"[Horas Extra]\t {extraEarning.ContractKey} :: ERRO - {ex.Message}");
        }
      }
    }

    /// <summary>
    /// Rewrites the target fields of every loaded record from MappData, category by category,
    /// following the export flags. The common rule: take the first mapping whose From equals the
    /// record's Inner value, ignoring case under the current culture, and use its To. If nothing
    /// matches or To is null, the field keeps its current value. Each loop reports progress and
    /// throws OperationCanceledException when cancellation is requested.
    /// </summary>
    private void ApplyMappings()
    {
      ProgressForm.ExecuteAsync(async (p, a) =>
      {
        // Shared counter for the progress percentage, reset before every loop.
        int index = 0;

        if (this._context.Parameters.ExportEmployees)
        {
          p(this, new ProgressChangedEventArgs(0, "Colaboradores"));
          index = 0;
          foreach (var employee in this._context.Data.EmployeesList)
          {
            // Example: InnerPosition "abc" matches a mapping with From "ABC" and To "X", so
            // Position becomes "X". A match with To null still falls through to the existing
            // Position.
            employee.Position = this._context.MappData.Positions.FirstOrDefault(e => string.Equals(employee.InnerPosition, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? employee.Position;
            // Percent is 100 / Count * index, computed in double so it does not truncate to zero.
            // With 4 employees the loop reports 0, 25, 50 and 75, never 100. With 3 it reports 0,
            // 33 and 67, because Convert.ToInt32 rounds to the nearest value.
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.EmployeesList.Count * index), "Colaboradores"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }

          p(this, new ProgressChangedEventArgs(0, "Formação Académica"));
          index = 0;
          foreach (var employeeEducation in this._context.Data.EmployeeEducationsList)
          {
            employeeEducation.Education = this._context.MappData.Educations.FirstOrDefault(e => string.Equals(employeeEducation.InnerEducation, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? employeeEducation.Education;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.EmployeeEducationsList.Count * index), "Formação Académica"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportContracts)
        {
          p(this, new ProgressChangedEventArgs(0, "Contratos"));
          index = 0;
          foreach (var contract in this._context.Data.ContractsList)
          {
            contract.WorkLocation = this._context.MappData.WorkLocations.FirstOrDefault(e => string.Equals(contract.InnerWorkLocation, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contract.WorkLocation;
            // Three-level fallback: the matching mapping, then the configured default hiring
            // reason key, then the current value. The null-conditional applies to OtherMappings,
            // so when OtherMappings is null the chain falls through to the contract's value. When
            // the default is set, it replaces the value of every contract that has no matching
            // mapping.
            contract.HiringReason = this._context.MappData.HiringReason.FirstOrDefault(e => string.Equals(contract.InnerHiringReason, e.From, StringComparison.CurrentCultureIgnoreCase))?.To
              ?? this._context.Parameters.OtherMappings?.HiringReason.GetKey()
              ?? contract.HiringReason;
            contract.NonWorkingDays = this._context.MappData.Calendars.FirstOrDefault(e => string.Equals(contract.InnerNonWorkingDays, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contract.NonWorkingDays;
            contract.Profession = this._context.MappData.Professions.FirstOrDefault(e => string.Equals(contract.InnerProfession, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contract.Profession;
            contract.ProfessionalCategory = this._context.MappData.ProfessionalCategories.FirstOrDefault(e => string.Equals(contract.InnerProfessionalCategory, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contract.ProfessionalCategory;
            contract.WorkRuleSet = this._context.MappData.WorkRuleSets.FirstOrDefault(e => string.Equals(contract.InnerWorkRuleSet, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contract.WorkRuleSet;
            // Set for every contract from the target company's Codigo, without a mapping lookup.
            // This is null when no target company is set.
            contract.Company = this._context.Parameters.TargetRoseCompany?.Codigo;
            // Matched on InnerDepartement. In LoadMappings, the Departments list is refreshed from
            // the ERP only when ExportDepartments is set, while this step runs under
            // ExportContracts.
            contract.Department = this._context.MappData.Departments.FirstOrDefault(e => string.Equals(contract.InnerDepartement, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contract.Department;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractsList.Count * index), "Contratos"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }

          p(this, new ProgressChangedEventArgs(0, "Horários do Contrato"));
          index = 0;
          foreach (var contractSchedule in this._context.Data.ContractScheduleList)
          {
            contractSchedule.Schedule = this._context.MappData.Schedules.FirstOrDefault(e => string.Equals(contractSchedule.InnerSchedule, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contractSchedule.Schedule;
            // A schedule left blank after mapping falls back to the setup's BaseSchedule, but only
            // when PayrollCoreSetup exists. Otherwise it stays blank.
            if (string.IsNullOrWhiteSpace(contractSchedule.Schedule))
            {
              if (this._context.Parameters?.PayrollCoreSetup != null)
              {
                contractSchedule.Schedule = this._context.Parameters?.PayrollCoreSetup?.BaseSchedule;
              }
            }
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractScheduleList.Count * index), "Horários do Contrato"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportEarnings)
        {
          p(this, new ProgressChangedEventArgs(0, "Remunerações"));
          index = 0;
          foreach (var earning in this._context.Data.ContractsEarningList)
          {
            // Regular contract earnings use the same Earnings mapping list as extra earnings and
            // extra hours.
            earning.Earning = this._context.MappData.Earnings.FirstOrDefault(e => string.Equals(earning.InnerEarning, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? earning.Earning;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractsEarningList.Count * index), "Remunerações"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportDeductions)
        {
          p(this, new ProgressChangedEventArgs(0, "Deduções"));
          index = 0;
          foreach (var deduction in this._context.Data.ContractsDeductionList)
          {
            deduction.Deduction = this._context.MappData.Deductions.FirstOrDefault(e => string.Equals(deduction.InnerDeduction, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? deduction.Deduction;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractsDeductionList.Count * index), "Deduções"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportContractualPlan)
        {
          p(this, new ProgressChangedEventArgs(0, "Planos Contratuais"));
          index = 0;
          foreach (var contractPlan in this._context.Data.ContractsPlanList)
          {
            // A blank contract type first gets the configured default. The mapping lookup below
            // then still wins whenever a matching To exists, because it runs afterwards.
            // OtherMappings is used here without a null check.
            if (string.IsNullOrWhiteSpace(contractPlan.ContractType))
            {
              contractPlan.ContractType = this._context.Parameters.OtherMappings.ContractType.GetKey();
            }
            contractPlan.ContractType = this._context.MappData.ContractType.FirstOrDefault(e => string.Equals(contractPlan.InnerContractType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contractPlan.ContractType;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractsPlanList.Count * index), "Planos Contratuais"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportContractBenefitsAccounts)
        {
          p(this, new ProgressChangedEventArgs(0, "Contas de Beneficio"));
          index = 0;
          foreach (var benefitAccount in this._context.Data.ContractsBenefitAccountList)
          {
            // The account type depends on the target. Ferias accounts all get the configured
            // vacations account type, whatever the mappings say. SubFerias and SubNatal use their
            // own mapping lists. Any other target is left unchanged.
            switch (benefitAccount.BenefitAccountTarget)
            {
              case BenefitAccountTarget.Ferias:
                benefitAccount.BenefitAccountType = this._context.Parameters.OtherMappings.VacationsAccountType.GetKey();
                break;
              case BenefitAccountTarget.SubFerias:
                benefitAccount.BenefitAccountType = this._context.MappData.BenefitAccountsSubFerias.FirstOrDefault(e => string.Equals(benefitAccount.InnerBenefitAccountType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? benefitAccount.BenefitAccountType;
                break;
              case BenefitAccountTarget.SubNatal:
                benefitAccount.BenefitAccountType = this._context.MappData.BenefitAccountsSubNatal.FirstOrDefault(e => string.Equals(benefitAccount.InnerBenefitAccountType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? benefitAccount.BenefitAccountType;
                break;
            }
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractsBenefitAccountList.Count * index), "Contas de Beneficio"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportBenefitAccountEntries)
        {
          p(this, new ProgressChangedEventArgs(0, "Movimentos das Contas de Beneficio"));
          index = 0;
          foreach (var benefitAccount in this._context.Data.BenefitAccountEntriesList)
          {
            // Benefit account entries follow the same rule as the benefit accounts above.
            switch (benefitAccount.BenefitAccountTarget)
            {
              case BenefitAccountTarget.Ferias:
                benefitAccount.BenefitAccountType = this._context.Parameters.OtherMappings.VacationsAccountType.GetKey();
                break;
              case BenefitAccountTarget.SubFerias:
                benefitAccount.BenefitAccountType = this._context.MappData.BenefitAccountsSubFerias.FirstOrDefault(e => string.Equals(benefitAccount.InnerBenefitAccountType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? benefitAccount.BenefitAccountType;
                break;
              case BenefitAccountTarget.SubNatal:
                benefitAccount.BenefitAccountType = this._context.MappData.BenefitAccountsSubNatal.FirstOrDefault(e => string.Equals(benefitAccount.InnerBenefitAccountType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? benefitAccount.BenefitAccountType;
                break;
            }
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.BenefitAccountEntriesList.Count * index), "Movimentos das Contas de Beneficio"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportCumulated)
        {
          p(this, new ProgressChangedEventArgs(0, "Acumulados"));
          index = 0;
          foreach (var contractCumulated in this._context.Data.ContractsCumulatedList)
          {
            // Cumulated records reuse the Deductions list for their deduction code and map their
            // earning nature through EarningNatures.
            contractCumulated.Deduction = this._context.MappData.Deductions.FirstOrDefault(e => string.Equals(contractCumulated.InnerDeduction, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contractCumulated.Deduction;
            contractCumulated.EarningNature = this._context.MappData.EarningNatures.FirstOrDefault(e => string.Equals(contractCumulated.InnerEarningNature, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? contractCumulated.EarningNature;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ContractsCumulatedList.Count * index), "Acumulados"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportAbsences)
        {
          p(this, new ProgressChangedEventArgs(0, "Ausências"));
          index = 0;
          foreach (var absence in this._context.Data.AbsencesList)
          {
            absence.AbsenceType = this._context.MappData.AbsenceTypes.FirstOrDefault(e => string.Equals(absence.InnerAbsenceType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? absence.AbsenceType;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.AbsencesList.Count * index), "Ausências"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportVacations)
        {
          p(this, new ProgressChangedEventArgs(0, "Férias"));
          // Stays null unless the lookup below finds exactly one account type.
          string debitAbsence = null;
          try
          {
            // Asks payrollCore for the DebitAbsence of the configured vacations account type,
            // selecting only that field.
            var benefitAccountTypes = await this._context.Connector.GetAsync<ODataResponse<BenefitAccountType>>(
              ODataResponse<BenefitAccountType>.OdataUrl("payrollCore/benefitAccountTypes", "$select=DebitAbsence",
                $"BenefitAccountTypeKey eq '{this._context.Parameters.OtherMappings.VacationsAccountType.GetKey()}'"),
              this._context.Subscription, System.Threading.CancellationToken.None);
            // SingleOrDefault throws if more than one item comes back. Like any failure of the
            // request, that is caught, logged, and the vacations are then mapped as if nothing
            // were found.
            debitAbsence = benefitAccountTypes?.Items.SingleOrDefault()?.DebitAbsence;
          }
          catch (Exception ex)
          {
            ConsoleHelper.WriteError(ex.ToString());
          }

          index = 0;
          foreach (var vacation in this._context.Data.VacationsList)
          {
            // When the vacations account type has a DebitAbsence, it becomes the absence type of
            // every vacation, ahead of the AbsenceTypes mapping. Otherwise the normal mapping and
            // fallback apply.
            vacation.AbsenceType = debitAbsence ?? this._context.MappData.AbsenceTypes.FirstOrDefault(e => string.Equals(vacation.InnerAbsenceType, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? vacation.AbsenceType;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.VacationsList.Count * index), "Férias"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportExtraEarnings)
        {
          p(this, new ProgressChangedEventArgs(0, "Remunerações Extra"));
          index = 0;
          foreach (var extraEarning in this._context.Data.ExtraEarningsList)
          {
            extraEarning.Earning = this._context.MappData.Earnings.FirstOrDefault(e => string.Equals(extraEarning.InnerEarning, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? extraEarning.Earning;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ExtraEarningsList.Count * index), "Remunerações Extra"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }

          p(this, new ProgressChangedEventArgs(0, "Horas Extra"));
          // A fresh cache for each run, so earning configurations are fetched again every time
          // mappings are applied.
          this.EarningsCache = new Dictionary<string, EarningResource>();
          index = 0;
          foreach (var extraHour in this._context.Data.ExtraHoursList)
          {
            // The matched mapping is kept so the code can tell a real target.
            // UpdateExtraHoursAsync runs only when a mapping matched with a non-null To. The calls
            // are awaited one by one, and the cache limits requests to one per distinct earning
            // code.
            var mapp = this._context.MappData.Earnings.FirstOrDefault(e => string.Equals(extraHour.InnerEarning, e.From, StringComparison.CurrentCultureIgnoreCase));
            extraHour.Earning = mapp?.To ?? extraHour.Earning;
            if (mapp?.To != null)
            {
              await this.UpdateExtraHoursAsync(extraHour);
            }
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.ExtraHoursList.Count * index), "Horas Extra"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportVocationalTrainings)
        {
          p(this, new ProgressChangedEventArgs(0, "Formação Profissional"));
          index = 0;
          foreach (var vocationalTraining in this._context.Data.VocationalTrainingsList)
          {
            vocationalTraining.TrainingArea = this._context.MappData.TrainingArea.FirstOrDefault(e => string.Equals(vocationalTraining.InnerTrainingArea, e.From, StringComparison.CurrentCultureIgnoreCase))?.To ?? vocationalTraining.TrainingArea;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.VocationalTrainingsList.Count * index), "Formação Profissional"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }

        if (this._context.Parameters.ExportDimensionSets)
        {
          p(this, new ProgressChangedEventArgs(0, "Dimensões"));
          // Builds an OData filter by joining one "Dimension eq" clause per configured dimension
          // with " or ". Example: with only CentroCusto and Analitica set, it reads "Dimension eq
          // '<c>' or Dimension eq '<a>'". The emptiness test uses the raw setting, while the
          // clause uses its GetKey() value.
          string filter = "";
          if (!string.IsNullOrWhiteSpace(this._context.Parameters.OtherMappings.CentroCusto))
          {
            if (!string.IsNullOrWhiteSpace(filter)) { filter += " or "; }
            filter += $"Dimension eq '{this._context.Parameters.OtherMappings.CentroCusto.GetKey()}'";
          }
          if (!string.IsNullOrWhiteSpace(this._context.Parameters.OtherMappings.PlanoFuncional))
          {
            if (!string.IsNullOrWhiteSpace(filter)) { filter += " or "; }
            filter += $"Dimension eq '{this._context.Parameters.OtherMappings.PlanoFuncional.GetKey()}'";
          }
          if (!string.IsNullOrWhiteSpace(this._context.Parameters.OtherMappings.Analitica))
          {
            if (!string.IsNullOrWhiteSpace(filter)) { filter += " or "; }
            filter += $"Dimension eq '{this._context.Parameters.OtherMappings.Analitica.GetKey()}'";
          }

          // Fetches the dimension, key and description of every value in the configured dimensions
          // in one request. Its Items are used below without a null check.
          var dimensionValues = await this._context.Connector.GetAsync<ODataResponse<DimensionValue>>(
            ODataResponse<DimensionValue>.OdataUrl("businesscore/dimensionValues", "$select=Dimension,DimensionValueKey,Description", filter),
            this._context.Subscription, System.Threading.CancellationToken.None);

          index = 0;
          foreach (var dimension in this._context.Data.DimensionSets)
          {
            // Each description comes from the value whose dimension matches the configured
            // dimension key and whose key matches the set's code. With no match, the description
            // becomes null.
            dimension.CentroCusto = dimensionValues.Items.FirstOrDefault(e => e.Dimension == this._context.Parameters.OtherMappings.CentroCusto.GetKey() && e.DimensionValueKey == dimension.CodigoCentroCusto)?.Description;
            dimension.PlanoFuncional = dimensionValues.Items.FirstOrDefault(e => e.Dimension == this._context.Parameters.OtherMappings.PlanoFuncional.GetKey() && e.DimensionValueKey == dimension.CodigoPlanoFuncional)?.Description;
            dimension.Analitica = dimensionValues.Items.FirstOrDefault(e => e.Dimension == this._context.Parameters.OtherMappings.Analitica.GetKey() && e.DimensionValueKey == dimension.CodigoAnalitica)?.Description;
            p(this, new ProgressChangedEventArgs(Convert.ToInt32(100d / this._context.Data.DimensionSets.Count * index), "Dimensões"));
            if (a.IsCancellationRequested) { throw new System.OperationCanceledException(); }
            index++;
          }
        }
      }, this, "A aplicar mapeamentos...");
    }

    /// <summary>
    /// Rebuilds DefaultMappData. When no data file is used, it derives a headquarters work location
    /// pair and a default calendar pair from the ERP and the cloud. It always reloads the fixed
    /// benefit account tables. It then clears the earning defaults and, when earnings are exported,
    /// rebuilds them from the configured OtherMappings pairs.
    /// </summary>
    private void LoadDefaultMappings()
    {
      ProgressForm.ExecuteAsync(async (p, a) =>
      {
        p(this, new ProgressChangedEventArgs(0, "Estabelecimentos"));
        if (!this._context.Parameters.UseDataFile)
        {
          // Only the first headquarters work location returned by the engine is used.
          var worklocationSede = this._context.Engine.GetWorkLocationSede(this._context).FirstOrDefault();

          // Unlike the other requests, this call passes the product base address with '/' trimmed,
          // and a path that embeds the subscription key.
          var workLocations = await this._context.Connector.GetAsync<ODataResponse<WorkLocationResource>>(
            AppConfiguration.Environment.ProductBaseAddress.Trim('/'),
            ODataResponse<WorkLocationResource>.OdataUrl($"api/{this._context.Subscription.SubscriptionKey}/payrollCore/workLocations",
                      "$select=WorkLocationKey, Name, IsHeadQuarter", ""));

          // The cloud default is the first work location flagged IsHeadQuarter, or null.
          var worklocationCloudDefault = workLocations?.Items.FirstOrDefault(e => e.IsHeadQuarter);

          if (!string.IsNullOrWhiteSpace(worklocationSede?.From))
          {
            if (!string.IsNullOrWhiteSpace(worklocationCloudDefault?.WorkLocationKey))
              {
              // The pair is added only when both sides are known. It replaces any previous default
              // work location pairs; otherwise the list is left untouched.
              this._context.DefaultMappData.WorkLocations.Clear();
              this._context.DefaultMappData.WorkLocations.Add(new MappItem
              {

                From = worklocationSede?.From,
                To = worklocationCloudDefault?.WorkLocationKey

              });
            }
          }

          p(this, new ProgressChangedEventArgs(25, "Calendários"));
          var calendarErpDefault = this._context.Engine.GetDefaultCalendar(this._context).FirstOrDefault();

          // The default calendar pair needs an ERP calendar with a From and a setup BaseSchedule.
          // Its target is the setup's BaseNonWorkingDays.
          if (!string.IsNullOrWhiteSpace(calendarErpDefault?.From))
          {
            if (!string.IsNullOrWhiteSpace(this._context.Parameters.PayrollCoreSetup?.BaseSchedule))
            {
              this._context.DefaultMappData.Calendars.Clear();
              this._context.DefaultMappData.Calendars.Add(new MappItem
              {
                From = calendarErpDefault.From,
                To = this._context.Parameters.PayrollCoreSetup?.BaseNonWorkingDays
              });
            }
          }

        }

        p(this, new ProgressChangedEventArgs(75, "Contas de Benefício"));
        // Both lists are cleared before the fixed entries are added, so showing the page again
        // does not duplicate them.
        this._context.DefaultMappData.BenefitAccountsSubFerias.Clear();
        this._context.DefaultMappData.BenefitAccountsSubNatal.Clear();

        // Fixed table mapping ERP codes to target benefit account type keys, with the descriptions
        // shown on each side.
        this._context.DefaultMappData.BenefitAccountsSubFerias.Add(new MappItem
        {
          From = "001",
          Description = "Tranche Completa-Mês Subsídio",
          To = "CS002",
          TargetDescription = "Subsídio Férias com débito no mês do subsídio"
        });
        this._context.DefaultMappData.BenefitAccountsSubFerias.Add(new MappItem
        {
          From = "002",
          Description = "Duodécimos",
          To = "SFERIAS_DUOD",
          TargetDescription = "Subsídio Férias com débito por duodécimos"
        });
        this._context.DefaultMappData.BenefitAccountsSubFerias.Add(new MappItem
        {
          From = "003",
          Description = "Proporcional Dias Férias",
          To = "SFERIAS_PDF",
          TargetDescription = "Subsídio Férias com débito proporcional dias férias"
        });
        this._context.DefaultMappData.BenefitAccountsSubFerias.Add(new MappItem
        {
          From = "004",
          Description = "50% Duodécimos + 50% Completa - Mês Subsídio",
          To = "SFERIAS_5050",
          TargetDescription = "Subsídio Férias com débito a 50% proporcional e 50% no mês subsídio"
        });
        this._context.DefaultMappData.BenefitAccountsSubFerias.Add(new MappItem
        {
          From = "010",
          Description = "Proporcional Dias de Férias Pagamento Mês Anterior",
          To = "SFERIAS_PDFMA",
          TargetDescription = "Subsídio Férias com débito proporcional dias férias mês anterior"
        });

        // The Christmas allowance table has its own fixed entries, which differ from the holiday
        // allowance table above.
        this._context.DefaultMappData.BenefitAccountsSubNatal.Add(new MappItem
        {
          From = "001",
          Description = "Tranche Completa-Mês Subsídio",
          To = "CS003",
          TargetDescription = "Subsídio Natal com débito no mês do subsídio"
        });

        this._context.DefaultMappData.BenefitAccountsSubNatal.Add(new MappItem
        {
          From = "004",
          Description = "50% Duodécimos + 50% Completa - Mês Subsídio",
          To = "SNATAL_5050",
          TargetDescription = "Subsídio Natal com debito a 50% proporcional e 50% no mês subsídio"
        });

        this._context.DefaultMappData.BenefitAccountsSubNatal.Add(new MappItem
        {
          From = "002",
          Description = "Duodécimos",
          To = "SNATAL_DUOD",
          TargetDescription = "Subsídio Natal com débito em Duodécimos"
        });
        p(this, new ProgressChangedEventArgs(100, "Contas de Benefício"));
      }, this, "A carregar mapeamentos iniciais.");
      // The earning defaults are cleared even when earnings are not exported, so in that case no
      // earning defaults reach the merge.
      this._context.DefaultMappData.Earnings.Clear();

      if (this._context.Parameters.ExportEarnings)
      {
        ProgressForm.Execute((p, a) =>
        {
          p(this, new ProgressChangedEventArgs(0, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          if (!this._context.Parameters.UseDataFile)
          {
            // Source holds the ERP-side codes. They are refreshed from the engine only without a
            // data file; with a data file, the Source already present is used.
            this._context.Parameters.OtherMappings.Source = this._context.Engine.GetOtherMappings(this._context);
          }
          p(this, new ProgressChangedEventArgs(10, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          // Each call adds one default earning mapping from the ERP code to the configured target,
          // and only when both are present. The progress percentages are fixed steps between the
          // calls.
          Mapp(this._context.Parameters.OtherMappings.Source.Vencimento, this._context.Parameters.OtherMappings.Vencimento);
          p(this, new ProgressChangedEventArgs(20, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.Diuturnidades, this._context.Parameters.OtherMappings.Diuturnidades);
          p(this, new ProgressChangedEventArgs(28, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.AbonoFalhas, this._context.Parameters.OtherMappings.AbonoFalhas);
          p(this, new ProgressChangedEventArgs(34, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubFerias, this._context.Parameters.OtherMappings.SubFerias);
          p(this, new ProgressChangedEventArgs(40, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubNatal, this._context.Parameters.OtherMappings.SubNatal);
          p(this, new ProgressChangedEventArgs(47, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubAlDiasProc, this._context.Parameters.OtherMappings.SubAlDiasProc);
          p(this, new ProgressChangedEventArgs(54, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubAlValorFixo, this._context.Parameters.OtherMappings.SubAlValorFixo);
          p(this, new ProgressChangedEventArgs(60, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubAlEspecie, this._context.Parameters.OtherMappings.SubAlEspecie);
          p(this, new ProgressChangedEventArgs(66, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubTurno, this._context.Parameters.OtherMappings.SubTurno);
          p(this, new ProgressChangedEventArgs(74, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.MesFeriasAno, this._context.Parameters.OtherMappings.MesFeriasAno);
          p(this, new ProgressChangedEventArgs(80, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.SubFeriasAno, this._context.Parameters.OtherMappings.SubFeriasAno);
          p(this, new ProgressChangedEventArgs(88, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.PropSubNatal, this._context.Parameters.OtherMappings.PropSubNatal);
          p(this, new ProgressChangedEventArgs(94, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
          Mapp(this._context.Parameters.OtherMappings.Source.FeriasNaoGozadas, this._context.Parameters.OtherMappings.FeriasNaoGozadas);
          p(this, new ProgressChangedEventArgs(100, string.Empty));
          if (a.Cancel) { throw new System.OperationCanceledException(); }
        }, this, "A aplicar mapeamento de Remunerações...");
      }
    }

    /// <summary>
    /// Order matters: defaults first, then the ERP lookup lists replace the MappData lists, then
    /// MergeMappings combines them with the file and default mappings, and finally the tabs are
    /// rebuilt from the merged data. The merge receives !UseDataFile as its flag.
    /// </summary>
    private void LoadMappings()
    {
      this.LoadDefaultMappings();

      if (!this._context.Parameters.UseDataFile)
      {
        ProgressForm.Execute((p, a) =>
        {
          if (this._context.Parameters.ExportEmployees)
          {
            // The progress text reads Description from the list that is about to be replaced, so
            // each MappData list must already exist when this runs.
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Educations.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.Educations = this._context.Engine.GetEducations(this._context, p, a);
          }

          if (this._context.Parameters.ExportEarnings || this._context.Parameters.ExportExtraEarnings)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Earnings.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            // The Earnings list is loaded when either regular or extra earnings are exported,
            // since both are mapped through it.
            this._context.MappData.Earnings = this._context.Engine.GetEarnings(this._context, p, a);
          }

          if (this._context.Parameters.ExportDeductions)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Deductions.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.Deductions = this._context.Engine.GetDeductions(this._context, p, a);
          }

          if (this._context.Parameters.ExportContracts)
          {
            // All contract-related lists are loaded under ExportContracts, including Positions,
            // which CarregaMappings shows under ExportEmployees.
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.WorkLocations.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.WorkLocations = this._context.Engine.GetWorkLocations(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Positions.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.Positions = this._context.Engine.GetPosition(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.ProfessionalCategories.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.ProfessionalCategories = this._context.Engine.GetProfessionalCategories(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Professions.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.Professions = this._context.Engine.GetProfessions(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.WorkRuleSets.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.WorkRuleSets = this._context.Engine.GetWorkRuleSets(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.HiringReason.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.HiringReason = this._context.Engine.GetHiringReason(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.ContractType.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.ContractType = this._context.Engine.GetContractType(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Calendars.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.Calendars = this._context.Engine.GetCalendars(this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Schedules.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.Schedules = this._context.Engine.GetSchedules(this._context, p, a);
          }

          if (this._context.Parameters.ExportCumulated)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.EarningNatures.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.EarningNatures = this._context.Engine.GetEarningNatures(this._context, p, a);
          }

          if (this._context.Parameters.ExportContractBenefitsAccounts || this._context.Parameters.ExportBenefitAccountEntries)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.BenefitAccountsSubFerias.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            // The current list is passed in, and the engine's return value replaces it.
            this._context.MappData.BenefitAccountsSubFerias = this._context.Engine.GetBenefitAccountTypes(this._context.MappData.BenefitAccountsSubFerias, this._context, p, a);

            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.BenefitAccountsSubNatal.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.BenefitAccountsSubNatal = this._context.Engine.GetBenefitAccountTypes(this._context.MappData.BenefitAccountsSubNatal, this._context, p, a);
          }

          if (this._context.Parameters.ExportAbsences)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.AbsenceTypes.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.AbsenceTypes = this._context.Engine.GetAbsenceTypes(this._context, p, a);
          }

          if (this._context.Parameters.ExportVocationalTrainings)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.TrainingArea.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            this._context.MappData.TrainingArea = this._context.Engine.GetTrainingAreas(this._context, p, a);
          }

          if (this._context.Parameters.ExportDepartments)
          {
            p(this, new ProgressChangedEventArgs(0, $"{this._context.MappData.Departments.Description}"));
            if (a.Cancel) { throw new System.OperationCanceledException(); }
            // Departments are loaded from the ERP only under ExportDepartments, while the
            // Departments tab is added under ExportContracts.
            this._context.MappData.Departments = this._context.Engine.GetDepartments(this._context, p, a);
          }
        }, this, "A carregar mapeamentos do ERP");
      }

      // The merge must follow the ERP load, because it works on the freshly replaced MappData
      // lists.
      this._context.MappData.MergeMappings(this._context.FileMappData, this._context.DefaultMappData, !this._context.Parameters.UseDataFile);

      // Builds the tabs from the merged MappData, so they show the merged values.
      this.CarregaMappings();
    }

    /// <summary>
    /// Adds a default earning mapping when both codes are non-blank. The source code also serves as
    /// its description, and the target's GetKey() value is used as both To and DefaultValue.
    /// </summary>
    private void Mapp(string from, string to)
    {
      if(!string.IsNullOrWhiteSpace(from) && !string.IsNullOrWhiteSpace(to))
      {
        var mapp = new MappItem
        {
          From = from,
          Description = from,
          To = to.GetKey(),
          DefaultValue = to.GetKey()
        };

        this._context.DefaultMappData.Earnings.Add(mapp);
      }
    }

    /// <summary>
    /// Adds a default earning mapping only when both entities have a non-blank Key, copying their
    /// keys and names. The target key also becomes DefaultValue.
    /// </summary>
    private void Mapp(EntityMappingBase from, EntityMappingBase to)
    {
      if (!string.IsNullOrWhiteSpace(from?.Key))
      {
        if (!string.IsNullOrWhiteSpace(to?.Key))
        {
          var mapp = new MappItem
          {
            From = from.Key,
            Description = from.Name,
            To = to.Key,
            TargetDescription = to.Name,
            DefaultValue = to.Key
          };

          this._context.DefaultMappData.Earnings.Add(mapp);
        }
      }
    }

    /// <summary>
    /// Rebuilds the tab strip: all tabs are removed, then one tab is added per mapping list for
    /// each enabled export flag, in a fixed order. The final call syncs the description label with
    /// whichever tab is selected after the rebuild.
    /// </summary>
    private void CarregaMappings()
    {
      this.tabControl.TabPages.Clear();

      // Educations and Positions tabs appear under ExportEmployees.
      if (this._context.Parameters.ExportEmployees)
      {
        this.AddTabPageFor(this._context.MappData.Educations);
        this.AddTabPageFor(this._context.MappData.Positions);
      }

      // One Earnings tab serves both regular and extra earnings.
      if (this._context.Parameters.ExportEarnings || this._context.Parameters.ExportExtraEarnings)
      {
        this.AddTabPageFor(this._context.MappData.Earnings);
      }

      if (this._context.Parameters.ExportDeductions)
      {
        this.AddTabPageFor(this._context.MappData.Deductions);
      }

      if (this._context.Parameters.ExportContracts)
      {
        this.AddTabPageFor(this._context.MappData.WorkLocations);
        this.AddTabPageFor(this._context.MappData.Departments);
        this.AddTabPageFor(this._context.MappData.ProfessionalCategories);
        this.AddTabPageFor(this._context.MappData.Professions);
        this.AddTabPageFor(this._context.MappData.HiringReason);
        this.AddTabPageFor(this._context.MappData.ContractType);
        this.AddTabPageFor(this._context.MappData.Calendars);
        this.AddTabPageFor(this._context.MappData.WorkRuleSets);
        this.AddTabPageFor(this._context.MappData.Schedules);
      }

      if (this._context.Parameters.ExportCumulated)
      {
        this.AddTabPageFor(this._context.MappData.EarningNatures);
      }

      if (this._context.Parameters.ExportContractBenefitsAccounts || this._context.Parameters.ExportBenefitAccountEntries)
      {
        this.AddTabPageFor(this._context.MappData.BenefitAccountsSubFerias);
        this.AddTabPageFor(this._context.MappData.BenefitAccountsSubNatal);
      }

      if (this._context.Parameters.ExportAbsences)
      {
        this.AddTabPageFor(this._context.MappData.AbsenceTypes);
      }

      if (this._context.Parameters.ExportVocationalTrainings)
      {
        this.AddTabPageFor(this._context.MappData.TrainingArea);
      }

      // Called directly because rebuilding the pages may not raise SelectedIndexChanged, and the
      // label must match the new first tab.
      this.TabControl_SelectedIndexChanged(this.tabControl, null);
    }

    /// <summary>
    /// Creates a tab for one mapping list. Its text is the list's Description. The Tag keeps the
    /// list so the reset handler can find it. The grid is bound to the list, and its "To" column
    /// becomes a dropdown of the list's DataSource items as strings, editable only when the list
    /// allows it.
    /// </summary>
    private void AddTabPageFor(MappItems data)
    {
      PriTabPage tabPage = new PriTabPage(data.Description);

      tabPage.CanEditItems = data.CanEditItems;

      tabPage.Tag = data;
      var grid = tabPage.xtraGrid1;
      grid.DataSource = data;
      // When the list has no DataSource, the dropdown receives a null list.
      grid.AddDropDown("To", data.DataSource?.Select(e => e.ToString()).ToList(), data.CanEditItems);
      tabControl.TabPages.Add(tabPage);
      // Pending window messages are processed so the UI repaints as each tab is added.
      Application.DoEvents();
    }

    /// <summary>
    /// Restores the target codes from the ERP. Yes resets and reloads every mapping list and then
    /// refreshes the dropdown of every tab. No does the same for the selected tab's list only.
    /// Cancel, or closing the box, does nothing. The default button is No.
    /// </summary>
    private void btnResetMappings_Click(object sender, EventArgs e)
    {
      var res = MessageBox.Show(this, $"Esta operação irá repor todos os valores para os códigos destino com os códigos origem do ERP.\n\nSim - Todos os separadores\n\nNão - Apenas o separador atual\n\nCancelar - Cancela a operação", "Confirme a reposição dos mapeamentos.", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
      switch (res)
      {
        case DialogResult.Yes:

          ProgressForm.ExecuteAsync(async (p, a) =>
          {
            // Resetting before reloading lets LoadMappingsAsync fill the lists from a cleared
            // state.
            this._context.MappData.ResetMappings();
            await this._context.MappData.LoadMappingsAsync(this._context, p, a);

            foreach (TabPage tabPage in this.tabControl.TabPages)
            {
              // The Tag holds the MappItems set by AddTabPageFor. A missing list gives the
              // dropdown a null value list.
              var items = tabPage.Tag as MappItems;

              (tabPage as PriTabPage).xtraGrid1.UpdateDataSource("To", items?.DataSource?.Select(i => i.ToString()).ToList());
            }
          }, this, "A carregar mapeamentos...");

          break;
        case DialogResult.No:
          // Only the list behind the selected tab is reset. If its Tag is not a MappItems, nothing
          // happens.
          var selectedItems = this.tabControl.SelectedTab.Tag as MappItems;

          if (selectedItems != null)
          {
            ProgressForm.ExecuteAsync(async (p, a) =>
            {
              selectedItems.ResetMappings();
              await selectedItems.LoadMappingsAsync(this._context, p, a);
              (this.tabControl.SelectedTab as PriTabPage).xtraGrid1.UpdateDataSource("To", selectedItems?.DataSource?.Select(i => i.ToString()).ToList());
            }, this, "A carregar mapeamentos...");
          }
          break;
        case DialogResult.Cancel:
        default:
          break;
      }
    }

    /// <summary>
    /// Runs the mapping validation in a notes dialog that logs to the "Mappings" log file. Only a
    /// DialogResult of OK counts as valid; any other result makes CanGoNext return false.
    /// </summary>
    private bool ValidateMappings()
    {
      return FormMostraNotas.ExecuteAsync(this, async (progress, cancelation) =>
      {
        await this._context.MappData.ValidateMappingsAsync(this._context, progress, cancelation);
      }, "A validar mapeamentos...", this._context.Parameters.GetLogFile("Mappings")) == DialogResult.OK;
    }

    /// <summary>
    /// Releases the components container when disposing, then lets the base release the rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the page: the tab strip fills most of the area with fixed-size owner-drawn tabs on
    /// the left, and the reset button and description label sit at the bottom. The label's text
    /// here is a placeholder that TabControl_SelectedIndexChanged replaces.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControl = new System.Windows.Forms.TabControl();
      this.btnResetMappings = new System.Windows.Forms.Button();
      this.lblDescription = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Left;
      this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
      this.tabControl.ItemSize = new System.Drawing.Size(35, 180);
      this.tabControl.Location = new System.Drawing.Point(8, 8);
      this.tabControl.Multiline = true;
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(729, 531);
      this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
      this.tabControl.TabIndex = 0;
      // 
      // btnResetMappings
      // 
      this.btnResetMappings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btnResetMappings.Location = new System.Drawing.Point(8, 545);
      this.btnResetMappings.Name = "btnResetMappings";
      this.btnResetMappings.Size = new System.Drawing.Size(180, 35);
      this.btnResetMappings.TabIndex = 1;
      this.btnResetMappings.Text = "Reiniciar Mapeamentos";
      this.btnResetMappings.UseVisualStyleBackColor = true;
      this.btnResetMappings.Click += new System.EventHandler(this.btnResetMappings_Click);
      // 
      // lblDescription
      // 
      this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblDescription.AutoSize = true;
      this.lblDescription.BackColor = System.Drawing.Color.DarkCyan;
      this.lblDescription.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblDescription.ForeColor = System.Drawing.Color.White;
      this.lblDescription.Location = new System.Drawing.Point(206, 550);
      this.lblDescription.MinimumSize = new System.Drawing.Size(0, 25);
      this.lblDescription.Name = "lblDescription";
      this.lblDescription.Size = new System.Drawing.Size(243, 25);
      this.lblDescription.TabIndex = 2;
      this.lblDescription.Text = "A entidade X permite a criação automática.";
      this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.lblDescription.Visible = false;
      // 
      // Mappings
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lblDescription);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.btnResetMappings);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Name = "Mappings";
      this.Padding = new System.Windows.Forms.Padding(8);
      this.Size = new System.Drawing.Size(745, 584);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
