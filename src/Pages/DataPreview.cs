/*
 * A wizard page that previews the payroll data chosen for export, checks it, and then imports it.
 * ShowPage rebuilds one grid tab per enabled export flag in `_context.Parameters`, binding each
 * grid to the matching list in `_context.Data`. CanGoNext runs the field checks over the selected
 * rows of those same lists, then asks for confirmation and runs the import. Each tab's Name equals
 * its caption, so validation finds the failing tab by that text. Tab captions are painted by this
 * page, and a checkbox mirrors the AutoSelectDependencies setting in the shared environment
 * configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ixriren.HumanResources.GotoPayroll.Attributes;
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;

namespace Ixriren.HumanResources.GotoPayroll.Pages
{
    public class DataPreview : PageBase
    {
        /// <summary>
        /// Disposed in Dispose, though InitializeComponent never assigns it.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Owner-drawn and docked to fill, with one tab per exported list; ShowPage clears and
        /// repopulates it.
        /// </summary>
        private TabControl tabControl;
        /// <summary>
        /// Docked at the bottom; its state is copied into
        /// `AppConfiguration.Environment.AutoSelectDependencies` whenever it changes.
        /// </summary>
        private CheckBox chkAutoSelDependencies;

        // Construtores

        #region Constructors

        public DataPreview() : base()
        {
            // The designer path only builds the controls; the config value and the DrawItem
            // handler are wired in the other constructor.
            InitializeComponent();
        }

        public DataPreview(Context context, INavigator navigator) : base(context, navigator)
        {
            // Must run before the next line, because chkAutoSelDependencies is only created inside
            // InitializeComponent.
            InitializeComponent();

            // Setting Checked to a value different from the current one raises CheckedChanged,
            // which writes the same value back to the configuration.
            chkAutoSelDependencies.Checked = AppConfiguration.Environment.AutoSelectDependencies;

            // DrawMode is OwnerDrawFixed, so this handler is what paints the tab captions.
            tabControl.DrawItem += TabControl_DrawItem;
        }

        #endregion

        // Desenho de abas

        #region Tab

        private void TabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            // e.Index is the position of the tab being painted, so the caption comes from the page
            // at that index.
            var tabPage = tabControl.TabPages[e.Index];
            // Only vertical centring is set; the text stays left-aligned, and the leading space
            // added below keeps it off the edge.
            var stringFormat = new StringFormat {LineAlignment = StringAlignment.Center};
            Brush backBrush = new SolidBrush(SystemColors.Control);
            Brush foreBrush = new SolidBrush(Color.Black);

            // Equality rather than a flag test: the white background applies only when the state
            // is exactly Selected.
            if (e.State == DrawItemState.Selected)
            {
                backBrush = new SolidBrush(Color.White);
            }
            // The whole tab rectangle is filled first so that the text drawn next sits on a
            // uniform background.
            e.Graphics.FillRectangle(backBrush, e.Bounds);
            e.Graphics.DrawString(string.Format(" {0}", tabPage.Text), e.Font, foreBrush, e.Bounds, stringFormat);
        }

        #endregion

        // Apresentação do form

        #region Show

        public override void ShowPage()
        {// Esconde o form para apresentar a progress bar
            // The page stays hidden while ProgressForm runs the loader; base.ShowPage afterwards
            // makes it visible again.
            Hide();
            // Carrega dados com progresso
            ProgressForm.Execute((p, a) =>
            {
                // Each step is 7.692%, about 100/13. The twelve calls below use step values 0 to 11,
                // so the bar goes 0, 8, 15 … up to 11 × 7.692 = 84.6, which rounds to 85. The last
                // call then jumps to 100. Adding or removing a block changes how those steps
                // spread.
                var step = 0; var stepPercentage = 7.692m;

                // Clearing first stops tabs from piling up if the page is shown again, for example
                // after navigating back to it.
                tabControl.TabPages.Clear();
                      
                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportEmployees)
                {
                    // Both employee lists share one flag and one progress step.
                    AddTabPageFor("Colaboradores", _context.Data.EmployeesList);
                    AddTabPageFor("Formação Académica", _context.Data.EmployeeEducationsList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportContracts)
                {
                    // Contracts and their schedules are shown together under the contracts flag.
                    AddTabPageFor("Contratos", _context.Data.ContractsList);
                    AddTabPageFor("Horários", _context.Data.ContractScheduleList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportEarnings)
                {
                    AddTabPageFor("Remunerações", _context.Data.ContractsEarningList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportDeductions)
                {
                    AddTabPageFor("Deduções", _context.Data.ContractsDeductionList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportContractualPlan)
                {
                    AddTabPageFor("Planos Contratuais", _context.Data.ContractsPlanList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportContractBenefitsAccounts)
                {
                    AddTabPageFor("Contas Benefício", _context.Data.ContractsBenefitAccountList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportCumulated)
                {
                    AddTabPageFor("Acumulados", _context.Data.ContractsCumulatedList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportBenefitAccountEntries)
                {
                    AddTabPageFor("Movimentos de Contas de Benefício", _context.Data.BenefitAccountEntriesList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportAbsences)
                {
                    AddTabPageFor("Ausências", _context.Data.AbsencesList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportVacations)
                {
                    AddTabPageFor("Férias", _context.Data.VacationsList);
                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportExtraEarnings)
                {
                    AddTabPageFor("Remunerações Extra", _context.Data.ExtraEarningsList);
                    AddTabPageFor("Horas Extra", _context.Data.ExtraHoursList);

                }

                p.Invoke(this, new ProgressChangedEventArgs(Convert.ToInt32(step++ * stepPercentage), null));

                if (_context.Parameters.ExportVocationalTrainings)
                {
                    // The returned page is kept so its grid can be given lookup lists for the
                    // mapped training columns.
                    var tabPage = AddTabPageFor("Formação Profissional", _context.Data.VocationalTrainingsList);

                    // Each lookup is built from the mapped DataSource, turned into strings with
                    // ToString; the last argument is false for every drop-down.
                    tabPage.xtraGrid1.AddDropDown("TrainingSchedule", _context.MappData.TrainingSchedule.DataSource.Select(e => e.ToString()).ToList(), false);
                    // With `?.`, a null DataSource yields a null list, which is passed to
                    // AddDropDown as it is.
                    tabPage.xtraGrid1.AddDropDown("TrainingType", _context.MappData.TrainingType.DataSource?.Select(e => e.ToString()).ToList(), false);
                    tabPage.xtraGrid1.AddDropDown("TrainingInitiative", _context.MappData.TrainingInitiative.DataSource?.Select(e => e.ToString()).ToList(), false);
                    tabPage.xtraGrid1.AddDropDown("TrainingQualificationLevel", _context.MappData.TrainingQualificationLevel.DataSource?.Select(e => e.ToString()).ToList(), false);
                    tabPage.xtraGrid1.AddDropDown("TrainingEntityType", _context.MappData.TrainingEntityType.DataSource?.Select(e => e.ToString()).ToList(), false);
                    tabPage.xtraGrid1.AddDropDown("TrainingEntity", _context.MappData.TrainingEntity.DataSource?.Select(e => e.ToString()).ToList(), false);                    
                    tabPage.xtraGrid1.AddDropDown("CertificationType", _context.MappData.CertificationType.DataSource?.Select(e => e.ToString()).ToList(), false);                    
                    tabPage.xtraGrid1.AddDropDown("TrainingReferencePeriod", _context.MappData.TrainingReferencePeriod.DataSource?.Select(e => e.ToString()).ToList(), false);
                }

                // This block has no progress call of its own; the bar goes straight from the last
                // step value to 100 below.
                if (_context.Parameters.ExportDimensionSets)
                {
                    // The tab appears when there are dimension rows, or when any of the three
                    // mappings is set, even with an empty list.
                    if (_context.Data.DimensionSets.Any() ||
                        _context.Parameters.OtherMappings.CentroCusto != null ||
                        _context.Parameters.OtherMappings.PlanoFuncional != null ||
                        _context.Parameters.OtherMappings.Analitica != null)
                    {
                        var tabPage = AddTabPageFor("Dimensões", _context.Data.DimensionSets);
                        // Rows are grouped per contract, so each contract's dimension sets appear
                        // together.
                        tabPage.xtraGrid1.GroupBy("ContractKey");
                        // Each code column and its name column receive the same mapping value, so
                        // the two columns of a pair always follow the same setting.
                        tabPage.xtraGrid1.ShowColumn("CodigoCentroCusto", _context.Parameters.OtherMappings.CentroCusto);
                        tabPage.xtraGrid1.ShowColumn("CentroCusto", _context.Parameters.OtherMappings.CentroCusto);
                        tabPage.xtraGrid1.ShowColumn("CodigoPlanoFuncional", _context.Parameters.OtherMappings.PlanoFuncional);
                        tabPage.xtraGrid1.ShowColumn("PlanoFuncional", _context.Parameters.OtherMappings.PlanoFuncional);
                        tabPage.xtraGrid1.ShowColumn("CodigoAnalitica", _context.Parameters.OtherMappings.Analitica);
                        tabPage.xtraGrid1.ShowColumn("Analitica", _context.Parameters.OtherMappings.Analitica);
                    }
                }

                // Ends at 100 whatever flags were set, so the progress form sees completion.
                p.Invoke(this, new ProgressChangedEventArgs(100, null));

            }, this, "A carregar dados...");
            // Runs after the loader returns, so the tabs are already built when the page becomes
            // visible.
            base.ShowPage();
        }

        /// <summary>
        /// Creates a grid tab bound to the given list and appends it after any existing tabs.
        /// </summary>
        private PriTabPage AddTabPageFor(string caption, IList data)
        {
            var tabPage = new PriTabPage(caption);
            // The grid is bound to the list instance from `_context.Data`, the same one
            // ValidateFieldLength filters on Selected.
            tabPage.xtraGrid1.DataSource = data;
            tabPage.xtraGrid1.SetScrollView();
            tabPage.xtraGrid1.Visible = true;
            // Tag holds the bound list so the tab carries its data.
            tabPage.Tag = data;
            // ValidateFieldLength looks tabs up by this Name, so a caption change must be made in
            // both places with the exact same text.
            tabPage.Name = caption;
            tabControl.TabPages.Add(tabPage);
            return tabPage;
        }

        #endregion

        // Validação dos dados

        #region Validation

        public override bool CanGoNext()
        {
            // Field checks run first, so no import prompt appears while any selected row fails
            // them.
            if (!ValidateFieldLength())
            {
                return false;
            }

            // ImportData returns true when the user declines either prompt, so in that case
            // CanGoNext still returns true without importing.
            if (!ImportData())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks only rows whose Selected is true, one list at a time, and stops at the first list
        /// that fails. On failure it switches to that list's tab if one exists. With employees and
        /// contracts both enabled and a bad contract row, the Contratos tab is selected and false
        /// is returned. The check order differs from the tab order, since deductions are checked
        /// before earnings.
        /// </summary>
        private bool ValidateFieldLength()
        {
            if (_context.Parameters.ExportEmployees)
            {
                // Validate receives this page as its first argument; the failure handling here
                // only selects the tab and returns.
                if (!StringFieldValidator.Validate(this, _context.Data.EmployeesList.Where(e => e.Selected).ToList()))
                {
                    // ContainsKey guards the indexer, because a flag may be on while the tab was
                    // not built.
                    if (tabControl.TabPages.ContainsKey("Colaboradores")) tabControl.SelectedTab = tabControl.TabPages["Colaboradores"];
                    return false;
                }

                if (!StringFieldValidator.Validate(this, _context.Data.EmployeeEducationsList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Formação Académica")) tabControl.SelectedTab = tabControl.TabPages["Formação Académica"];
                    return false;
                }
            }
            if (_context.Parameters.ExportContracts)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ContractsList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Contratos")) tabControl.SelectedTab = tabControl.TabPages["Contratos"];
                    return false;
                }

                if (!StringFieldValidator.Validate(this, _context.Data.ContractScheduleList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Horários")) tabControl.SelectedTab = tabControl.TabPages["Horários"];
                    return false;
                }
            }
            if (_context.Parameters.ExportDeductions)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ContractsDeductionList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Deduções")) tabControl.SelectedTab = tabControl.TabPages["Deduções"];
                    return false;
                }
            }
            if (_context.Parameters.ExportEarnings)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ContractsEarningList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Remunerações")) tabControl.SelectedTab = tabControl.TabPages["Remunerações"];
                    return false;
                }
            }
            if (_context.Parameters.ExportCumulated)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ContractsCumulatedList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Acumulados")) tabControl.SelectedTab = tabControl.TabPages["Acumulados"];
                    return false;
                }
            }
            if (_context.Parameters.ExportContractualPlan)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ContractsPlanList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Planos Contratuais")) tabControl.SelectedTab = tabControl.TabPages["Planos Contratuais"];
                    return false;
                }
            }
            if (_context.Parameters.ExportContractBenefitsAccounts)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ContractsBenefitAccountList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Contas Benefício")) tabControl.SelectedTab = tabControl.TabPages["Contas Benefício"];
                    return false;
                }
            }
            if (_context.Parameters.ExportBenefitAccountEntries)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.BenefitAccountEntriesList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Movimentos de Contas de Benefício")) tabControl.SelectedTab = tabControl.TabPages["Movimentos de Contas de Benefício"];
                    return false;
                }
            }
            if (_context.Parameters.ExportAbsences)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.AbsencesList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Ausências")) tabControl.SelectedTab = tabControl.TabPages["Ausências"];
                    // The default button is No, so pressing Enter keeps the data unchanged and
                    // validation fails.
                    if (MessageBox.Show(this, "Pretende corrigir as ausências automaticamente?", "Ausências", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    {
                        return false;
                    }
                    // Fix receives the whole absences list, selected or not; only selected rows
                    // are then checked again.
                    AbsenceValidator.Fix(_context.Data.AbsencesList);
                    // If the fixed rows still fail, the method returns false without asking a
                    // second time.
                    if (!StringFieldValidator.Validate(this, _context.Data.AbsencesList.Where(e => e.Selected).ToList()))
                    {
                        return false;
                    }
                }
            }
            if (_context.Parameters.ExportVacations)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.VacationsList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Férias")) tabControl.SelectedTab = tabControl.TabPages["Férias"];
                    if (MessageBox.Show(this, "Pretende corrigir as férias automaticamente?", "Férias", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    {
                        return false;
                    }
                    // The vacations list goes through the same AbsenceValidator.Fix as absences,
                    // and is then checked again the same way.
                    AbsenceValidator.Fix(_context.Data.VacationsList);
                    if (!StringFieldValidator.Validate(this, _context.Data.VacationsList.Where(e => e.Selected).ToList()))
                    {
                        return false;
                    }
                }
            }
            if (_context.Parameters.ExportExtraEarnings)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.ExtraEarningsList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Remunerações Extra")) tabControl.SelectedTab = tabControl.TabPages["Remunerações Extra"];
                    return false;
                }
                if (!StringFieldValidator.Validate(this, _context.Data.ExtraHoursList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Horas Extra")) tabControl.SelectedTab = tabControl.TabPages["Horas Extra"];
                    return false;
                }
            }
            if (_context.Parameters.ExportVocationalTrainings)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.VocationalTrainingsList.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Formação Profissional")) tabControl.SelectedTab = tabControl.TabPages["Formação Profissional"];
                    return false;
                }
            }
            if (_context.Parameters.ExportDimensionSets)
            {
                if (!StringFieldValidator.Validate(this, _context.Data.DimensionSets.Where(e => e.Selected).ToList()))
                {
                    if (tabControl.TabPages.ContainsKey("Dimensões")) tabControl.SelectedTab = tabControl.TabPages["Dimensões"];
                    return false;
                }
            }
            // Reached only when every enabled list's selected rows passed, possibly after an
            // accepted automatic fix.
            return true;
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Keeps the environment setting in step with the checkbox; the full constructor reads it
        /// back when the page is created.
        /// </summary>
        private void chkAutoSelDependencies_CheckedChanged(object sender, EventArgs e)
        {
            AppConfiguration.Environment.AutoSelectDependencies = chkAutoSelDependencies.Checked;
        }

        #endregion

        // Background

        #region Background

        public override Image GetBackGroundImage()
        {
            // Supplies the background image this page hands to the wizard through
            // GetBackGroundImage.
            return Properties.Resources.etapa_04;
        }

        #endregion

        #region Import

        /// <summary>
        /// Shows two confirmation steps and then runs the import under a progress form with a log
        /// file. It returns false only when the import dialog ends with a result other than OK.
        /// Declining either prompt returns true, and CanGoNext then lets the wizard move on.
        /// </summary>
        private bool ImportData()
        {
            // Mensagem inicial
            string message = $"Todos os dados selecionados serão importados para a empresa '{_context.Parameters.TargetRoseCompany}' na subscrição '{_context.Subscription}'.{Environment.NewLine}{Environment.NewLine}Pretende continuar?";
            // The notes dialog names the target company and subscription; any result other than OK
            // skips the import.
            var result = FormMostraNotas.MostraNotas(this, MessageBoxIcon.Question, "Importação", message);
            if (result != DialogResult.OK)
                return true;

            // Mensagem de confirmação
            if (MessageBox.Show(this, "Pretende iniciar a importação?", "Importação", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return true;

            // Importar dados
            return FormMostraNotas.ExecuteAsync(this,
                    async (progress, cancelation) =>
                    {
                        // DataImport is disposed when ImportAsync completes or throws; the token
                        // from the form's cancellation source is passed so the import can be
                        // cancelled from the form.
                        using (DataImport import = new DataImport(_context, progress))
                            await import.ImportAsync(cancelation.Token);
                    },
                    "A importar os dados...", _context.Parameters.GetLogFile("Import")) == DialogResult.OK;
        }

        #endregion

        #region Designer

        /// <summary>
        /// Releases the components container, when one was assigned, only on explicit disposal,
        /// then lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the two controls are configured, then resumed and performed
        /// once. tabControl is added before the bottom-docked checkbox, so the checkbox claims the
        /// bottom strip and the tab control fills the remaining area. Left-aligned tabs with a
        /// fixed ItemSize and Multiline give a vertical list of captions, and owner drawing needs
        /// the DrawItem handler set in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl = new TabControl();
            chkAutoSelDependencies = new CheckBox();
            SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Alignment = TabAlignment.Left;
            tabControl.Dock = DockStyle.Fill;
            tabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
            tabControl.ImeMode = ImeMode.NoControl;
            tabControl.ItemSize = new Size(35, 180);
            tabControl.Location = new Point(8, 8);
            tabControl.Multiline = true;
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(848, 518);
            tabControl.SizeMode = TabSizeMode.Fixed;
            tabControl.TabIndex = 1;
            // 
            // chkAutoSelDependencies
            // 
            chkAutoSelDependencies.AutoSize = true;
            chkAutoSelDependencies.Dock = DockStyle.Bottom;
            chkAutoSelDependencies.Location = new Point(8, 526);
            chkAutoSelDependencies.Name = "chkAutoSelDependencies";
            chkAutoSelDependencies.Size = new Size(848, 17);
            chkAutoSelDependencies.TabIndex = 2;
            chkAutoSelDependencies.Text = "Selecionar automaticamente dependências";
            chkAutoSelDependencies.UseVisualStyleBackColor = true;
            chkAutoSelDependencies.CheckedChanged += chkAutoSelDependencies_CheckedChanged;
            // 
            // DataPreview
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl);
            Controls.Add(chkAutoSelDependencies);
            Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "DataPreview";
            Padding = new Padding(8);
            Size = new Size(864, 551);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
