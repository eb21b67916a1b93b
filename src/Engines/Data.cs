/*
 * Holds sixteen BindingList collections of payroll records for data binding, and lets callers
 * pause and resume their change notifications around bulk edits. SuspendUI sets
 * RaiseListChangedEvents to false on every list, so adding or removing many items does not fire a
 * ListChanged event for each one. RestoreUI turns notifications back on and calls ResetBindings on
 * each list, so bound controls get one reset and refresh once. Calls are meant to be paired:
 * SuspendUI, then the bulk changes, then RestoreUI.
 */
using System.ComponentModel;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;

namespace Ixriren.HumanResources.GotoPayroll.Engines
{
	/// <summary>
	/// The suspend state is a plain flag on each list, not a counter. With nested Suspend/Restore
	/// pairs, the inner RestoreUI re-enables every list while the outer edit is still running.
	/// </summary>
	public class Data
    {
		/// <summary>
		/// Call this function when making massive changes on UI so we avoid value changes evets.
		/// </summary>
		public void SuspendUI()
		{
			//Raiselist change events off all lists
			EmployeesList.RaiseListChangedEvents = false;
			ContractsList.RaiseListChangedEvents = false;
			ContractsBenefitAccountList.RaiseListChangedEvents = false;
			ContractsCumulatedList.RaiseListChangedEvents = false;
			ContractsDeductionList.RaiseListChangedEvents = false;
			ContractsEarningList.RaiseListChangedEvents = false;
			ContractsPlanList.RaiseListChangedEvents = false;
			BenefitAccountEntriesList.RaiseListChangedEvents = false;
			ContractScheduleList.RaiseListChangedEvents = false;
			EmployeeEducationsList.RaiseListChangedEvents = false;
			AbsencesList.RaiseListChangedEvents = false;
			VacationsList.RaiseListChangedEvents = false;
			ExtraEarningsList.RaiseListChangedEvents = false;
			ExtraHoursList.RaiseListChangedEvents = false;
			VocationalTrainingsList.RaiseListChangedEvents = false;
			DimensionSets.RaiseListChangedEvents = false;
		}

		/// <summary>
		/// Always called when done calling <see cref="SuspendUI"/>
		/// </summary>
		public void RestoreUI()
		{
			//Restore list changed events
			EmployeesList.RaiseListChangedEvents = true;
			ContractsList.RaiseListChangedEvents = true;
			ContractsBenefitAccountList.RaiseListChangedEvents = true;
			ContractsCumulatedList.RaiseListChangedEvents = true;
			ContractsDeductionList.RaiseListChangedEvents = true;
			ContractsEarningList.RaiseListChangedEvents = true;
			ContractsPlanList.RaiseListChangedEvents = true;
			BenefitAccountEntriesList.RaiseListChangedEvents = true;
			ContractScheduleList.RaiseListChangedEvents = true;
			EmployeeEducationsList.RaiseListChangedEvents = true;
			AbsencesList.RaiseListChangedEvents = true;
			VacationsList.RaiseListChangedEvents = true;
			ExtraEarningsList.RaiseListChangedEvents = true;
			ExtraHoursList.RaiseListChangedEvents = true;
			VocationalTrainingsList.RaiseListChangedEvents = true;
			DimensionSets.RaiseListChangedEvents = true;


			//Reset bindings on all lists
			EmployeesList.ResetBindings();
			// These resets run only after every list has events back on. ResetBindings raises its
			// Reset event only while RaiseListChangedEvents is true, so calling it before
			// re-enabling would send no notification.
			ContractsList.ResetBindings();
			ContractsBenefitAccountList.ResetBindings();
			ContractsCumulatedList.ResetBindings();
			ContractsDeductionList.ResetBindings();
			ContractsEarningList.ResetBindings();
			ContractsPlanList.ResetBindings();
			BenefitAccountEntriesList.ResetBindings();
			ContractScheduleList.ResetBindings();
			EmployeeEducationsList.ResetBindings();
			AbsencesList.ResetBindings();
			VacationsList.ResetBindings();
			ExtraEarningsList.ResetBindings();
			ExtraHoursList.ResetBindings();
			VocationalTrainingsList.ResetBindings();
			DimensionSets.ResetBindings();
		}


		/// <summary>
		/// Every list has a public setter. SuspendUI and RestoreUI act on whichever instance each
		/// property holds when they are called. A new BindingList assigned between the two calls
		/// starts with events enabled, so its changes are not suspended.
		/// </summary>
		public BindingList<Employee> EmployeesList { get; set; } = new BindingList<Employee>();
		public BindingList<Contract> ContractsList { get; set; } = new BindingList<Contract>();
		public BindingList<ContractsBenefitAccount> ContractsBenefitAccountList { get; set; } = new BindingList<ContractsBenefitAccount>();
		public BindingList<ContractsCumulated> ContractsCumulatedList { get; set; } = new BindingList<ContractsCumulated>();
		public BindingList<ContractsDeduction> ContractsDeductionList { get; set; } = new BindingList<ContractsDeduction>();
		public BindingList<ContractsEarning> ContractsEarningList { get; set; } = new BindingList<ContractsEarning>();
		public BindingList<ContractsPlan> ContractsPlanList { get; set; } = new BindingList<ContractsPlan>();
		public BindingList<BenefitAccountEntry> BenefitAccountEntriesList { get; set; } = new BindingList<BenefitAccountEntry>();
		public BindingList<ContractScheduleResource> ContractScheduleList { get; set; } = new BindingList<ContractScheduleResource>();
		public BindingList<EmployeeEducationsResource> EmployeeEducationsList { get; set; } = new BindingList<EmployeeEducationsResource>();
		public BindingList<AbsenceResource> AbsencesList { get; set; } = new BindingList<AbsenceResource>();
		public BindingList<VacationResource> VacationsList { get; set; } = new BindingList<VacationResource>();
		public BindingList<ExtraEarningResource> ExtraEarningsList { get; set; } = new BindingList<ExtraEarningResource>();
		/// <summary>
		/// ExtraHoursList holds the same element type, ExtraEarningResource, as ExtraEarningsList
		/// but is a separate list instance.
		/// </summary>
		public BindingList<ExtraEarningResource> ExtraHoursList { get; set; } = new BindingList<ExtraEarningResource>();
		public BindingList<VocationalTrainingResource> VocationalTrainingsList { get; set; } = new BindingList<VocationalTrainingResource>();
		/// <summary>
		/// DimensionSets is suspended, re-enabled and reset along with the other lists, even though
		/// its name lacks the List suffix.
		/// </summary>
		public BindingList<DimensionSetData> DimensionSets { get; set; } = new BindingList<DimensionSetData>();
	}
}
