/*
 * Provides the wizard page where the user picks the desktop source company and the cloud target
 * company, the start year and month, the training start date, a collaborator prefix, which
 * entities to import, and an optional mappings file. ShowPage copies _context.Parameters into the
 * controls and loads both company lists, and CanGoNext copies the controls back, validates them
 * and runs the cloud configuration checks in ValidatePeopleConfigurations. Choosing a cloud
 * company loads its mappings and payroll core setup, then clears dimension mappings the setup does
 * not list. The entity list is addressed by index 0 to 12, so those indexes must keep the item
 * order that InitializeComponent adds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using Newtonsoft.Json.Linq;

namespace Ixriren.HumanResources.GotoPayroll.Pages
{
    public partial class Parameters : PageBase
    {
        /// <summary>
        /// Cloud companies filled by LoadCompanies; cmbCompanies_SelectedIndexChanged searches this
        /// list for a tax-ID match, so it finds nothing until the list is loaded.
        /// </summary>
        List<Company> PeopleCompanies = new List<Company>();
        public Parameters(Context context, INavigator navigator)
            : base(context, navigator)
        {
            InitializeComponent();
            propertyGrid1.PropertySort = PropertySort.Categorized;
            // These bindings tie the prefix text and the activate-contracts flag to PrefixoFunc
            // and ActivateContracts on the parameters object, so those two values go back to
            // Parameters through the bindings rather than through CanGoNext.
            txtPrefixoColaborador.DataBindings.Add("Text", _context.Parameters, "PrefixoFunc");
            chkActivateContracts.DataBindings.Add("Checked", context.Parameters, "ActivateContracts");

        }

        public override void ShowPage()
        {
            // The page stays hidden while its controls are refilled; base.ShowPage is called only
            // at the end.
            Hide();

            LoadCompanies();

            // Data-file mode disables the inputs that feed a database query or a mappings file;
            // the cloud company list, the entity list and the activate-contracts box stay enabled
            // in both modes.
            if (_context.Parameters.UseDataFile)
            {                
                cmbCompanies.Enabled = false;
                nudAno.Enabled = false;
                nudMes.Enabled = false;
                txtPrefixoColaborador.Enabled = false;
                startTrainingPicker.Enabled = false;
                txtMappingsFile.Enabled = false;
                btnSelectMappingsFile.Enabled = false;
            }
            else
            {
                cmbCompanies.Enabled = true;
                nudAno.Enabled = true;
                nudMes.Enabled = true;
                txtPrefixoColaborador.Enabled = true;
                startTrainingPicker.Enabled = true;
                txtMappingsFile.Enabled = true;
                btnSelectMappingsFile.Enabled = true;
            }

            // NumericUpDown throws if the stored value falls outside its range (2019 to 2030 for
            // the year, 1 to 12 for the month). A changed value also fires ValueChanged, which
            // moves startTrainingPicker.MaxDate, so the year and month must be set before the
            // training date.
            nudAno.Value = _context.Parameters.Year;
            nudMes.Value = _context.Parameters.Month;
            txtPrefixoColaborador.Text = _context.Parameters.PrefixoFunc;
            // The date must not be later than MaxDate, the first day of the chosen year and month,
            // e.g. 2020 and 3 give 2020-03-01; DateTimePicker rejects a later Value with an
            // exception.
            startTrainingPicker.Value = _context.Parameters.TrainingStartPeriod;

            // Setting Checked raises ItemCheck, so items 0 and 1 show checked even when the stored
            // flag is false, and item 4 stays unchecked while the month is 1.
            listView1.Items[0].Checked = _context.Parameters.ExportEmployees;
            listView1.Items[1].Checked = _context.Parameters.ExportContracts;
            listView1.Items[2].Checked = _context.Parameters.ExportEarnings;

            listView1.Items[3].Checked = _context.Parameters.ExportDeductions;
            listView1.Items[4].Checked = _context.Parameters.ExportCumulated;
            listView1.Items[5].Checked = _context.Parameters.ExportContractualPlan;
            listView1.Items[6].Checked = _context.Parameters.ExportContractBenefitsAccounts;
            listView1.Items[7].Checked = _context.Parameters.ExportBenefitAccountEntries;

            listView1.Items[8].Checked = _context.Parameters.ExportAbsences;
            listView1.Items[9].Checked = _context.Parameters.ExportVacations;
            listView1.Items[10].Checked = _context.Parameters.ExportExtraEarnings;
            listView1.Items[11].Checked = _context.Parameters.ExportVocationalTrainings;
            listView1.Items[12].Checked = _context.Parameters.ExportDimensionSets;

            // The grid edits OtherMappings in place, so changes made there go straight into
            // Parameters.
            propertyGrid1.SelectedObject = _context.Parameters.OtherMappings;

            // Each visit clears both the mappings file path and the data loaded from it, so a file
            // chosen earlier has to be picked again.
            txtMappingsFile.Text = null;
            _context.FileMappData = null;

            base.ShowPage();
        }

        private void LoadCompanies()
        {
            // The source list comes from the engine, or in data-file mode only from the stored
            // SourceCompany. The target list always comes from the cloud.
            ProgressForm.ExecuteAsync(async (p, a) =>
            {                
                List<Company> companies;

                if(_context.Parameters.UseDataFile)
                {
                    companies = new List<Company> { _context.Parameters.SourceCompany };
                } 
                else
                {
                    // A new CancelEventArgs is passed, so nothing in this call cancels the engine
                    // query.
                    companies = new List<Company>(_context.Engine.GetCompanies(p, new CancelEventArgs()));
                }

                PeopleCompanies = await _context.GetCompaniesAsync();

                cmbCompanies.DataSource = companies;
                // The stored choices are reapplied after the DataSource assignments, and they
                // override any automatic tax-ID match.
                if (_context.Parameters.SourceCompany != null)
                {
                    cmbCompanies.SelectedItem = _context.Parameters.SourceCompany;
                }

                // Binding this list raises cmbPeopleCompanies_SelectedIndexChanged, which loads
                // the mappings and payroll setup for whichever company ends up selected.
                cmbPeopleCompanies.DataSource = PeopleCompanies;
                if (PeopleCompanies.Any() && _context.Parameters.TargetRoseCompany != null)
                {
                    cmbPeopleCompanies.SelectedItem = _context.Parameters.TargetRoseCompany;
                }

            }, this, "A carregar empresas...");
        }

        /// <summary>
        /// Collects every cloud-side problem as text in one builder, with each check in its own try
        /// so that one failure does not skip the rest. It returns true when nothing was collected,
        /// otherwise it shows the notes and returns true only if the user confirms with OK.
        /// </summary>
        private bool ValidatePeopleConfigurations()
        {
            var stringBuilder = new StringBuilder();

            ProgressForm.ExecuteAsync(async (p, a) =>
            {
                try
                {
                    // TargetRoseCompany is not null here because CanGoNext rejects a null target
                    // before calling this method.
                    var resourcePayrollStatus = await _context.Connector.GetAsync<PayrollStatusResource>($"payrollCore/payrollStatuses/{_context.Parameters.TargetRoseCompany.Codigo}", _context.Subscription, a.Token).ConfigureAwait(false);
                    // A null resource gives null, not false, so only an explicit inactive status
                    // adds the note.
                    if (resourcePayrollStatus?.IsActive == false)
                    {
                        stringBuilder.AppendLine("O módulo de slários não está ativo.").AppendLine();
                    }
                }
                catch (Exception ex)
                {
                    stringBuilder.AppendLine(ex.Message).AppendLine();
                }

                // Validação do 'Setup' do payroll core
                try
                {   
                    // PayrollCoreSetup is filled when a cloud company is selected. If it is null,
                    // the null-conditional gives null for each field and all three notes are
                    // added.
                    if (string.IsNullOrWhiteSpace(_context.Parameters.PayrollCoreSetup?.BaseNonWorkingDays))
                    {
                        stringBuilder.AppendLine("Falta configurar Os Dias Não Trabalháveis Base.");
                    }

                    if (string.IsNullOrWhiteSpace(_context.Parameters.PayrollCoreSetup?.WorkRuleSet))
                    {
                        stringBuilder.AppendLine("Falta configurar o IRCT.");
                    }

                    if (string.IsNullOrWhiteSpace(_context.Parameters.PayrollCoreSetup?.BaseSchedule))
                    {
                        stringBuilder.AppendLine("Falta configurar o Horário Base.");
                    }
                }
                catch (Exception ex)
                {
                    stringBuilder.AppendLine(ex.Message);
                }

                // Validação do 'Setup' dos parâmetros do payroll PT
                try
                {
                    var configurationModule = await _context.Connector.GetAsync<ConfigurationModuleResource>($"payrollPT/configurationModules/{_context.Parameters.TargetRoseCompany.Codigo}", _context.Subscription, a.Token).ConfigureAwait(false);
                    if (string.IsNullOrWhiteSpace(configurationModule?.ATParty))
                    {
                        stringBuilder.AppendLine("Falta configurar a Entidade que identifica a AT.");
                    }

                    if (string.IsNullOrWhiteSpace(configurationModule?.SegSocParty))
                    {
                        stringBuilder.AppendLine("Falta configurar a Entidade que identifica a Segurança Social.");
                    }
                }
                catch (Exception ex)
                {
                    // A failed request is treated as if both entities were missing, so the error
                    // is followed by both notes.
                    stringBuilder.AppendLine(ex.Message);
                    stringBuilder.AppendLine("Falta configurar a Entidade que identifica a AT.");
                    stringBuilder.AppendLine("Falta configurar a Entidade que identifica a Segurança Social.");
                }

                // The tax IDs are compared only when the source has a non-blank one, e.g. source
                // 123 and target 456 add a note, and a blank source ID adds none.
                if (!string.IsNullOrWhiteSpace(_context.Parameters.SourceCompany.CompanyTaxID) && _context.Parameters.SourceCompany.CompanyTaxID != _context.Parameters.TargetRoseCompany.CompanyTaxID)
                {
                    stringBuilder.AppendLine($"O NIF da empresa Desktop ({_context.Parameters.SourceCompany.CompanyTaxID}) é diferente da empresa Cloud ({_context.Parameters.TargetRoseCompany.CompanyTaxID}).").AppendLine();
                }

                // Only ContractKey of the first contract is requested; any count above zero warns
                // that the target company already has contracts.
                var contracts = await _context.Connector.GetAsync<ODataResponse<Contract>>(ODataResponse<Contract>.OdataUrl("payrollCore/contracts", "$select=ContractKey",$"Company eq '{_context.Parameters.TargetRoseCompany.Codigo}'", "$top=1"), _context.Subscription);
                if (contracts.Count > 0)
                {
                    stringBuilder.AppendLine($"A subscrição '{_context.Subscription}' já tem {contracts.Count} contratos criados na empresa '{_context.Parameters.TargetRoseCompany}'").AppendLine();
                }


            }, this, "A carregar configurações...");

            // An empty builder passes without showing a dialog; otherwise the user's answer to the
            // notes decides.
            return stringBuilder.Length <= 0 || FormMostraNotas.MostraNotas(this, MessageBoxIcon.Warning, "Informações Cloud", stringBuilder.ToString()) == DialogResult.OK;
        }

        public override bool CanGoNext()
        {
            // The controls are copied into Parameters before any check, so the user's choices are
            // kept even when a check below throws.
            _context.Parameters.TargetRoseCompany = cmbPeopleCompanies.SelectedItem as Company;
            _context.Parameters.SourceCompany = cmbCompanies.SelectedItem as Company;

            _context.Parameters.Year = (int)nudAno.Value;
            _context.Parameters.Month = (int)nudMes.Value;

            _context.Parameters.ExportEmployees = listView1.Items[0].Checked;
            _context.Parameters.ExportContracts = listView1.Items[1].Checked;
            _context.Parameters.ExportEarnings = listView1.Items[2].Checked;

            _context.Parameters.ExportDeductions = listView1.Items[3].Checked;
            _context.Parameters.ExportCumulated = listView1.Items[4].Checked;
            _context.Parameters.ExportContractualPlan = listView1.Items[5].Checked;
            _context.Parameters.ExportContractBenefitsAccounts = listView1.Items[6].Checked;
            _context.Parameters.ExportBenefitAccountEntries = listView1.Items[7].Checked;

            _context.Parameters.ExportAbsences = listView1.Items[8].Checked;
            _context.Parameters.ExportVacations = listView1.Items[9].Checked;
            _context.Parameters.ExportExtraEarnings = listView1.Items[10].Checked;
            _context.Parameters.ExportVocationalTrainings = listView1.Items[11].Checked;
            _context.Parameters.ExportDimensionSets = listView1.Items[12].Checked;
            _context.Parameters.TrainingStartPeriod = startTrainingPicker.Value;

            if (_context.Parameters.SourceCompany == null)
            {
                throw new Exception("É necessário indicar uma empresa de origem.");
            }

            // The version check and CountryKey need the desktop engine, so they run only when data
            // does not come from a file.
            if (!_context.Parameters.UseDataFile)
            {
                if (!_context.Engine.IsVersionValid(_context.Parameters.SourceCompany.Codigo))
                {
                    throw new Exception("A base de dados selecionada não se encontra na versão mínima esperada. Use o Administrador do ERP Ixriren Primavera para atualizar a Empresa, ou caso o problema persista atualize a sua versão do ERP.");
                }

                _context.Parameters.CountryKey = _context.Engine.GetCountryKey();
            }

            if(!listView1.Items.OfType<ListViewItem>().Any(i => i.Checked))
            {
                throw new Exception("Deverá selecionar pelo menos uma entidade para exportar.");
            }


            if (_context.Parameters.TargetRoseCompany == null)
            {
                throw new Exception("É necessário indicar uma empresa de destino.");
            }

            // Returns false when the user does not confirm the cloud notes, which leaves the
            // wizard on this page.
            if(!ValidatePeopleConfigurations())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pushes the control's first binding into its source; if the setter throws, its message is
        /// shown next to the control, and a successful write clears the error.
        /// </summary>
        private void TextBox_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                (sender as Control).DataBindings[0].WriteValue();
                errorProvider.SetError(sender as Control, null);
            }
            catch (Exception ex)
            {
                errorProvider.SetError(sender as Control, ex.Message);
            }
        }

        /// <summary>
        /// Items 0 and 1 (employees and contracts) can never be unchecked. Item 4 (cumulated)
        /// cannot be checked while the month is 1, e.g. January.
        /// </summary>
        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (e.Index <= 1)
            {
                e.NewValue = CheckState.Checked;
            }

            if (e.Index == 4 && nudMes.Value == 1)
            {
                e.NewValue = CheckState.Unchecked;
            }
        }

        private void nudAno_ValueChanged(object sender, EventArgs e)
        {
            // The training date limit is the first day of the chosen month, e.g. 2021 and 7 give
            // 2021-07-01. DateTimePicker pulls a later current Value down to the new MaxDate.
            startTrainingPicker.MaxDate = new DateTime((int)nudAno.Value, (int)nudMes.Value, 1);
        }

        private void nudMes_ValueChanged(object sender, EventArgs e)
        {
            startTrainingPicker.MaxDate = new DateTime((int)nudAno.Value, (int)nudMes.Value, 1);

            // In January the cumulated item is unchecked, and the flag is written to Parameters
            // straight away instead of waiting for CanGoNext.
            if (nudMes.Value == 1)
            {
                listView1.Items[4].Checked = false;
                _context.Parameters.ExportCumulated = listView1.Items[4].Checked;
            }
        }

        public override System.Drawing.Image GetBackGroundImage()
        {
            return Ixriren.HumanResources.GotoPayroll.Properties.Resources.etapa_02;
        }

        private void btnSelectMappingsFile_Click(object sender, EventArgs e)
        {
            if(openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // The file is loaded before the path is shown, so a load that throws leaves the
                // previous text unchanged.
                _context.LoadMappFileData(openFileDialog1.FileName);
                txtMappingsFile.Text = openFileDialog1.FileName;
            }
        }

        private void txtMappingsFile_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The box is read-only, so '.' or Backspace is the way to clear the path and drop the
            // loaded file data.
            if (e.KeyChar == '.' || e.KeyChar == (char)Keys.Back)
            {
                txtMappingsFile.Text = null;
                _context.FileMappData = null;
            }
        }

        private void txtMappingsFile_Click(object sender, EventArgs e)
        {
            txtMappingsFile.SelectAll();

            // Clicking an empty box opens the same file dialog as the button.
            if (string.IsNullOrWhiteSpace(txtMappingsFile.Text))
            {
                btnSelectMappingsFile_Click(sender, e);
            }
        }

        private void cmbCompanies_SelectedIndexChanged(object sender, EventArgs e)
        {
            Company src = cmbCompanies.SelectedItem as Company;

            if (src != null)
            {
                // Picks the first cloud company with an equal tax ID; no match leaves the current
                // target unchanged, and two null IDs count as equal.
                var reference = PeopleCompanies.Where(c => c.CompanyTaxID == src.CompanyTaxID).FirstOrDefault();
                if (reference != null)
                {
                    cmbPeopleCompanies.SelectedItem = reference;
                }
            }
        }

        private void cmbPeopleCompanies_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selection is stored at once, so ValidatePeopleConfigurations and CanGoNext see
            // the company whose setup was loaded here.
            _context.Parameters.TargetRoseCompany = cmbPeopleCompanies.SelectedItem as Company;

            if (_context.Parameters.TargetRoseCompany != null)
            {
                ProgressForm.ExecuteAsync(async (p, a) =>
                {
                    // The mappings are loaded first, then the setup is fetched with progress
                    // reported at 99.
                    await _context.MappData.LoadMappingsAsync(_context, p, a);

                    p(this, new ProgressChangedEventArgs(99, "Dimensões"));
                    _context.Parameters.PayrollCoreSetup = await _context.Connector.GetAsync<PayrollCoreSetupResource>($"payrollCore/payrollCoreSetups/{_context.Parameters.TargetRoseCompany.Codigo}", _context.Subscription, a.Token).ConfigureAwait(false);

                    if(_context.Parameters.PayrollCoreSetup != null)
                    {
                        // The dimensions entry is replaced by one mapping per dimension in the
                        // target company's setup.
                        Mapp.Items["businesscore/dimensions"] = _context.Parameters.PayrollCoreSetup.EntityDimensionDetails.Select(m => new EntityMappingBase(m.Dimension, m.DimensionDescription)).ToList();

                        // Each of the three dimension mappings is cleared when its key is not
                        // among the setup's dimensions, comparing without regard to case.
                        if (!_context.Parameters.PayrollCoreSetup.EntityDimensionDetails.Any(m => m.Dimension.Equals(_context.Parameters.OtherMappings.CentroCusto.GetKey(), StringComparison.OrdinalIgnoreCase)))
                        {
                            _context.Parameters.OtherMappings.CentroCusto = null;
                        }

                        if (!_context.Parameters.PayrollCoreSetup.EntityDimensionDetails.Any(m => m.Dimension.Equals(_context.Parameters.OtherMappings.PlanoFuncional.GetKey(), StringComparison.OrdinalIgnoreCase)))
                        {
                            _context.Parameters.OtherMappings.PlanoFuncional = null;
                        }

                        if (!_context.Parameters.PayrollCoreSetup.EntityDimensionDetails.Any(m => m.Dimension.Equals(_context.Parameters.OtherMappings.Analitica.GetKey(), StringComparison.OrdinalIgnoreCase)))
                        {
                            _context.Parameters.OtherMappings.Analitica = null;
                        }
                    }
                    
                }, this, "A carregar mapeamentos...");

                // The grid is refreshed so that it shows mappings cleared above.
                propertyGrid1.Refresh();
            }
        }
    }
}
