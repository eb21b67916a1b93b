/*
 * Holds the settings for one export run: source and target company, period, which data groups to
 * export, and the OtherMappings choices. The constructor sets the period to the current year and
 * month, turns most export flags on, and sets the training start to the first day of that year.
 * Credentials, the selected product and instance, and the computed members are marked XmlIgnore,
 * so XML keeps only the stored choices. Computed members read codes out of OtherMappings through
 * GetKey, and GetLogFile builds a log path for each company.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
  public class Parameters
  {
    [XmlIgnore]
    public bool ShowTypeAndInstance { get; set; } = true;

    public Parameters()
    {
      this.Year = DateTime.Today.Year;
      this.Month = DateTime.Today.Month;

      OtherMappings = new OtherMappings();

      ActivateContracts = true;

      ExportEmployees = true;
      ExportContracts = true;
      ExportEarnings = true;
      ExportDeductions = true;
      ExportCumulated = true;
      ExportContractualPlan = true;
      ExportContractBenefitsAccounts = true;
      ExportBenefitAccountEntries = true;
      ExportAbsences = false;
      ExportVacations = false;
      ExportExtraEarnings = false;
      ExportVocationalTrainings = true;
      ExportDimensionSets = true;
      ExportDepartments = true;
      // Built from the Year just set, so it is January 1 of the current year; changing Year later
      // does not move it.
      TrainingStartPeriod = new DateTime(Year, 1, 1);

      // Captured once per instance, so every log file from this instance shares the same timestamp
      // suffix.
      LogDate = DateTime.Now.ToString("yyyMMddHHmmss");
    }
    [XmlIgnore]
    public string LogDate { get; set; }
    public DateTime TrainingStartPeriod { get; set; }
    public bool ActivateContracts { get; set; }
    [XmlIgnore]
    public ProductDto SelectedProduct { get; set; }
    [XmlIgnore]
    public string SelectedInstance { get; set; }
    [XmlIgnore]
    public string UserName { get; set; }
    [XmlIgnore]
    public string Password { get; set; }
    public Company SourceCompany { get; set; }

    [XmlIgnore]
    public PayrollCoreSetupResource PayrollCoreSetup { get; set; }
    public bool ExportContracts { get; set; }
    public bool ExportEmployees { get; set; }
    public bool ExportEarnings { get; set; }
    public bool ExportDeductions { get; set; }
    public bool ExportCumulated { get; set; }
    public bool ExportContractualPlan { get; set; }
    public bool ExportContractBenefitsAccounts { get; set; }
    public bool ExportBenefitAccountEntries { get; set; }
    public bool ExportAbsences { get; set; }
    public bool ExportVacations { get; set; }
    public bool ExportExtraEarnings { get; set; }
    public bool ExportVocationalTrainings { get; set; }
    public bool ExportDimensionSets { get; set; }
    public bool ExportDepartments { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public string CountryKey { get; set; }
    public Company TargetRoseCompany { get; set; }
    public OtherMappings OtherMappings { get; set; }

    /// <summary>
    /// Prefixo para os códigos das Funções dos Colaboradores
    /// </summary>
    public string PrefixoFunc { get; set; }

    /// <summary>
    /// Computed on each access from the current OtherMappings, so later edits to the mappings are
    /// seen here without copying.
    /// </summary>
    [XmlIgnore]
    public string VacationsAccountType => OtherMappings.VacationsAccountType.GetKey();
    [XmlIgnore]
    public string Numerario => OtherMappings.Numerario.GetKey();
    [XmlIgnore]
    public string Cheque => OtherMappings.Cheque.GetKey();
    [XmlIgnore]
    public string Transferencia => OtherMappings.Transferencia.GetKey();
    /// <summary>
    /// First day of the chosen period, e.g. Month 3 gives the first of March of Year; a Month
    /// outside 1 to 12 makes the DateTime constructor throw.
    /// </summary>
    [XmlIgnore]
    public DateTime DataInicio => new DateTime(Year, Month, 1);
    [XmlIgnore]
    public bool UseDataFile { get; set; }
    [XmlIgnore]
    public string IrsNaoResidente => OtherMappings.IrsNaoResidente.GetKey();
    [XmlIgnore]
    public string IrsNaoResidenteExclusivo => OtherMappings.IrsNaoResidenteExclusivo.GetKey();
    [XmlIgnore]
    public string IrsExResidente => OtherMappings.IrsExResidente.GetKey();
    [XmlIgnore]
    public string IrsJovem => OtherMappings.IrsJovem.GetKey();
    [XmlIgnore]
    public string IrsJovem2022 => OtherMappings.IrsJovem2022.GetKey();
    [XmlIgnore]
    public string IrsJovem2023 => OtherMappings.IrsJovem2023.GetKey();
    /// <summary>
    /// Gives the always-false condition 1=2 when no cost centre is mapped and the always-true 1=1
    /// otherwise, so text that embeds it can turn that part off.
    /// </summary>
    [XmlIgnore]
    public string FilterCentroCusto => string.IsNullOrWhiteSpace(OtherMappings.CentroCusto) ? "1=2" : "1=1";

    [XmlIgnore]
    public string FilterPlanoFuncional => string.IsNullOrWhiteSpace(OtherMappings.PlanoFuncional) ? "1=2" : "1=1";

    [XmlIgnore]
    public string FilterAnalitica => string.IsNullOrWhiteSpace(OtherMappings.Analitica) ? "1=2" : "1=1";

    /// <summary>
    /// Tests the startup folder by creating a randomly named file with DeleteOnClose, so nothing is
    /// left behind; any exception counts as not writable.
    /// </summary>
    private static bool IsDirectoryWritable()
    {
      try
      {
        using (File.Create(Path.Combine(Application.StartupPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
        return true;
      }
      catch
      {
        return false;
      }
    }

    public string GetLogFile(string filename)
    {
      string fullpath = null;
      var folder = Application.StartupPath;
      try
      {
        // Falls back to a GoToPayroll folder under the user's documents when the startup folder
        // cannot be written.
        if (!IsDirectoryWritable())
        {
          folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GoToPayroll");
        }
        // With no source company, both the subfolder and the code part are empty: filename "x"
        // gives Logs\x__ followed by LogDate and .txt.
        var logFolder = Path.Combine(folder, @"Logs", SourceCompany?.Codigo ?? "");
        fullpath = Path.Combine(logFolder, $@"{filename}_{SourceCompany?.Codigo ?? ""}_{LogDate}.txt");

        if (!Directory.Exists(logFolder))
        {
          ConsoleHelper.WriteInformation($"Diretoria para logs: {logFolder}");
          Directory.CreateDirectory(logFolder);
        }
      }
      catch (Exception e)
      {
        // Errors are only written to the console. If building the path fails, null is returned; if
        // only creating the folder fails, the path is still returned.
        ConsoleHelper.WriteError(e.ToString());
      }

      return fullpath;
    }
  }
}
