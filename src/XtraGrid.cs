/*
 * Wraps a DevExpress grid in a WinForms user control that shows whatever collection is bound
 * through DataSource, grouping by an "Empresa" column when one exists and re-raising row selection
 * changes as its own SelectionChanged event. A context menu offers select all, clear, invert and
 * Excel export, shown only when the bound element type implements ISelectable; those actions walk
 * the selected row handles, descending through group rows, and set Selected on the bound objects.
 * Callers customise columns after binding, because each new DataSource repopulates the columns:
 * hiding, highlighting, adding lookup dropdowns, showing captioned columns and grouping. Dropdowns
 * share one CloseUp handler that maps the chosen text to a key or clears it. Grouping a
 * BindingList of DimensionSetData also installs a group-row painter that flags contracts whose
 * percentages do not add up to 100.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;

namespace Ixriren.HumanResources.GotoPayroll
{
    class XtraGrid : UserControl
    {
        private ContextMenuStrip contextMenuStrip1;
        private IContainer components;
        private ToolStripMenuItem todosToolStripMenuItem;
        private ToolStripMenuItem nenhumToolStripMenuItem;
        private ToolStripMenuItem inverterToolStripMenuItem;
        private ToolStripMenuItem exportarExcelToolStripMenuItem;
        private readonly GridControl gridControl1;
        private readonly GridView gridView1;
        /// <summary>
        /// Kept so GroupBy can unsubscribe the previous painter before adding a new one, leaving at
        /// most one attached.
        /// </summary>
        private RowObjectCustomDrawEventHandler groupRowDrawer;
        public event EventHandler SelectionChanged;

        public XtraGrid()
        {
            // InitializeComponent must run first, because the grid setup below uses
            // contextMenuStrip1 and components, which it creates.
            InitializeComponent();

            gridControl1 = new GridControl();
            gridView1 = new GridView();
            ((System.ComponentModel.ISupportInitialize)(gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridView1)).BeginInit();

            gridControl1.MainView = gridView1;
            gridControl1.Name = "gridControl1";
            gridControl1.Size = new Size(664, 295);
            gridControl1.TabIndex = 16;
            gridControl1.ViewCollection.AddRange(new BaseView[] { gridView1 });
            gridControl1.Dock = DockStyle.Fill;

            gridView1.GridControl = gridControl1;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.ReadOnly = false;

            Controls.Add(gridControl1);

            ((System.ComponentModel.ISupportInitialize)(gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridView1)).EndInit();

            gridView1.GroupPanelText = "Arraste para aqui o cabeçalho da coluna para agrupar por ela";
            gridView1.OptionsBehavior.AutoPopulateColumns = true;
            gridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            // Rows can be deleted but not added by default; AllowAddRows changes the add setting
            // later.
            gridView1.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsSelection.MultiSelect = true;
            gridControl1.ContextMenuStrip = contextMenuStrip1;

            gridControl1.ToolTipController = new DevExpress.Utils.ToolTipController(this.components);
            // Tooltips stay visible for 20000 ms, that is 20 seconds, which leaves time to read
            // long cell text.
            gridControl1.ToolTipController.AutoPopDelay = 20000;
            gridControl1.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
            this.gridView1.DoubleClick += new EventHandler(this.gridView1_DoubleClick);
            this.gridView1.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(GridView1_SelectionChanged);
        }

        private void GridView1_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // Passes on plain EventArgs with this control as sender, so subscribers never see the
            // DevExpress arguments.
            SelectionChanged?.Invoke(this, new EventArgs());
        }

        public object[] GetSelection()
        {
            // Returns the bound object of each selected handle as is, without the group expansion
            // or ISelectable filter that GetSelectables applies.
            return gridView1
                .GetSelectedRows()
                .Select(i => gridView1.GetRow(i))
                .ToArray();
        }

        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            //obtem a localizacao atual do cursor e converte as coordenadas para as do grid
            Point pt = gridControl1.PointToClient(Control.MousePosition);

            //obtem os dados da linha, coluna, etc. 
            GridHitInfo hi = gridView1.CalcHitInfo(pt);

            //apenas age se tivermos clicado em uma celula
            if (hi.InRowCell)
            {
                // Only cells of the "Notas" column that hold a non-blank string open the notes
                // dialog; double-clicks anywhere else do nothing.
                if (hi.Column.FieldName == "Notas")
                {
                    string valor = hi.View.GetRowCellValue(hi.RowHandle, hi.Column) as string;
                    if (!String.IsNullOrWhiteSpace(valor))
                    {
                        FormMostraNotas.MostraNotas(this, MessageBoxIcon.Information, "Notas", valor);
                    }
                }

            }
        }
        private void ToolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            //No CellToolTipInfo do ToolTip Controller vamos escrever o dado da célula para apresentar no tooltip.
            if (e.Info != null && e.Info.Object is GridToolTipInfo)
            {
                GridToolTipInfo gridTipInfo = (GridToolTipInfo)e.Info.Object;
                if (gridTipInfo.Object is CellToolTipInfo)
                {
                    CellToolTipInfo cellTipInfo = (CellToolTipInfo)(gridTipInfo.Object);
                    // Cells whose value is not a string give null here, so they keep the tooltip
                    // text the grid proposed.
                    var replaceTip = gridView1.GetRowCellValue(cellTipInfo.RowHandle, cellTipInfo.Column) as string;
                    if (!string.IsNullOrWhiteSpace(replaceTip))
                    {
                        e.Info.Text = replaceTip;
                    }
                }
            }
        }

        public object DataSource
        {
            set
            {
                gridControl1.DataSource = value;
                // Columns are rebuilt from the new source, so hidden columns, editors and captions
                // set earlier have to be applied again after each assignment.
                gridView1.PopulateColumns();
                if (gridView1.Columns.Count > 0)
                {
                    var empresaColumn = gridView1.Columns.ColumnByFieldName("Empresa");

                    if (empresaColumn != null)
                        empresaColumn.Group();

                    // A column is editable exactly when its bound property is not read-only.
                    gridView1.Columns.ToList().ForEach(c => c.OptionsColumn.AllowEdit = !c.ReadOnly);

                    gridView1.ExpandAllGroups();
                }
                // With null the menu visibility is not recalculated, so the items keep whatever
                // state the previous source left them in.
                if (value != null)
                    SetSelectable(value);
            }
        }

        private void SetSelectable(object value)
        {
            // All four items start hidden and are shown again only when the element type is found
            // to implement ISelectable.
            todosToolStripMenuItem.Visible = false;
            nenhumToolStripMenuItem.Visible = false;
            exportarExcelToolStripMenuItem.Visible = false;
            inverterToolStripMenuItem.Visible = false;
            Type type = null;
            if (value is System.Collections.IEnumerable enumerable)
            {
                if (enumerable.GetType().IsGenericType)
                {
                    // For a generic collection the first type argument is used, e.g.
                    // BindingList<DimensionSetData> gives DimensionSetData even when the list is
                    // empty.
                    type = enumerable.GetType().GetGenericArguments().FirstOrDefault();
                }
                else
                {
                    // Non-generic collections are judged by the runtime type of their first
                    // element; an empty one leaves type null and the menu hidden.
                    var enm = enumerable.GetEnumerator();
                    if (enm.MoveNext())
                    {
                        type = enm.Current.GetType();
                    }
                }
                if (type != null)
                {
                    if (typeof(ISelectable).IsAssignableFrom(type))
                    {
                        todosToolStripMenuItem.Visible = true;
                        nenhumToolStripMenuItem.Visible = true;
                        exportarExcelToolStripMenuItem.Visible = true;
                        inverterToolStripMenuItem.Visible = true;
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.todosToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nenhumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inverterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportarExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.todosToolStripMenuItem,
            this.nenhumToolStripMenuItem,
            this.inverterToolStripMenuItem,
            this.exportarExcelToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(181, 92);
            this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // todosToolStripMenuItem
            // 
            this.todosToolStripMenuItem.Name = "todosToolStripMenuItem";
            this.todosToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.todosToolStripMenuItem.Text = "Selecionar Todos";
            // 
            // nenhumToolStripMenuItem
            // 
            this.nenhumToolStripMenuItem.Name = "nenhumToolStripMenuItem";
            this.nenhumToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.nenhumToolStripMenuItem.Text = "Remover Seleção";
            // 
            // inverterToolStripMenuItem
            // 
            this.inverterToolStripMenuItem.Name = "inverterToolStripMenuItem";
            this.inverterToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.inverterToolStripMenuItem.Text = "Inverter Seleção";
            // 
            // exportarExcelToolStripMenuItem
            // 
            this.exportarExcelToolStripMenuItem.Name = "exportarExcelToolStripMenuItem";
            this.exportarExcelToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exportarExcelToolStripMenuItem.Text = "Exportar Excel";
            //
            // XtraGrid
            //
            this.Name = "XtraGrid";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == todosToolStripMenuItem)
            {
                // Setting a fixed value is harmless when GetSelectables lists an item twice, so no
                // Distinct is needed here.
                GetSelectables().ForEach(s => s.Selected = true);
            }
            else if (e.ClickedItem == nenhumToolStripMenuItem)
            {
                GetSelectables().ForEach(s => s.Selected = false);
            }
            else if (e.ClickedItem == inverterToolStripMenuItem)
            {
                // Inverting toggles each collected item once, also one listed twice by
                // GetSelectables.
                GetSelectables().Distinct().ToList().ForEach(s => s.Selected = !s.Selected);
            }
            else if (e.ClickedItem == exportarExcelToolStripMenuItem)
            {
                // The menu is closed before the modal save dialog opens.
                contextMenuStrip1.Hide();
                ExportExcel();
            }
        }

        private List<ISelectable> GetSelectables()
        {
            var ret = new List<ISelectable>();
            // A selected group row and a selected row inside it both contribute, which is how
            // duplicates arise.
            foreach (var rowHandle in gridView1.GetSelectedRows())
            {
                ret.AddRange(GetRows(rowHandle));
            }
            return ret;
        }

        private List<ISelectable> GetRows(int rowHandle)
        {
            var ret = new List<ISelectable>();
            // Group handles are expanded recursively through their children, so nested groups
            // reach their data rows; data rows whose object is not ISelectable are skipped.
            if (gridView1.IsGroupRow(rowHandle))
            {
                var count = gridView1.GetChildRowCount(rowHandle);
                for (int i = 0; i < count; i++)
                    ret.AddRange(GetRows(gridView1.GetChildRowHandle(rowHandle, i)));
            }

            else
            { 
                var item = gridView1.GetRow(rowHandle) as ISelectable;
                if (item != null)
                    ret.Add(item);
            }
            
            return ret;
        }

        public void ResetGrid()
        {
            // Clearing first also drops columns added by AddColumnsByFieldName and any editors
            // that were assigned to columns.
            gridView1.Columns.Clear();
            DataSource = null;
        }

        public void HideColumnsByFieldName(params string[] fieldNames)
        {
            // Names that match no column are ignored.
            foreach (var fieldName in fieldNames)
            {
                var column = gridView1.Columns.ColumnByFieldName(fieldName);
                if (column != null)
                    column.Visible = false;
            }
        }

        public void HighLightColumn(string fieldName)
        {
            // fieldName must name an existing column; the result is used without a null check.
            var column = gridView1.Columns.ColumnByFieldName(fieldName);
            column.AppearanceCell.Font = new Font(column.AppearanceCell.Font, FontStyle.Bold);
            column.AppearanceCell.Options.UseFont = true;
            column.AppearanceHeader.Font = new Font(column.AppearanceHeader.Font, FontStyle.Bold);
            column.AppearanceHeader.Options.UseFont = true;
        }

        public void AddColumnsByFieldName(string fieldName, string caption)
        {
            // An existing column with that field name is left untouched, including its caption.
            if (gridView1.Columns.ColumnByFieldName(fieldName) == null)
            {
                var column = gridView1.Columns.AddField(fieldName);
                column.Visible = true;
                column.Caption = caption;
            }
        }

        public void ExportExcel()
        {
            var dialog = new SaveFileDialog();
            dialog.Title = "Indique o nome do ficheiro";
            dialog.Filter = "Ficheiros Excel|*.xlsx|Ficheiros Excel|*.xls";
            dialog.FilterIndex = 0;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // FilterIndex counts from 1, so 2 is the "*.xls" entry; any other choice writes
                // .xlsx.
                if (dialog.FilterIndex == 2)
                    gridControl1.ExportToXls(dialog.FileName);
                else
                    gridControl1.ExportToXlsx(dialog.FileName);
            }
        }

        public void AddCustomContextMenuItem(string caption, EventHandler clickHandler)
        {
            // Custom items go after the four built-in ones, and SetSelectable never changes their
            // visibility.
            contextMenuStrip1.Items.Add(caption, null, clickHandler);
        }
        public bool AllowAddRows
        {
            get
            {
                return gridView1.OptionsBehavior.AllowAddRows == DevExpress.Utils.DefaultBoolean.True;
            }
            set
            {
                gridView1.OptionsBehavior.AllowAddRows = value ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                // Enabling adds also shows the new-item row at the bottom; disabling removes it.
                gridView1.OptionsView.NewItemRowPosition = value ? DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom : DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None;
            }
        }

        public void SetScrollView()
        {
            // Without auto width the columns keep their best-fit widths, so a wide grid scrolls
            // horizontally instead of squeezing columns.
            gridView1.OptionsView.ColumnAutoWidth = false;
            gridView1.BestFitColumns();
        }

        public void AddDropDown(string propName, object dataSource, bool isEditable)
        {
            GridColumn column = gridView1.Columns.ColumnByFieldName(propName);
            if (column != null)
            {
                // UseReadOnlyAppearance doubles as the non-editable flag that the CloseUp handler
                // reads to clear unmatched values.
                RepositoryItemLookUpEdit drop = new RepositoryItemLookUpEdit()
                {
                    NullText = null,
                    PopupFilterMode = PopupFilterMode.Contains,
                    TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard,
                    DataSource = dataSource,
                    UseReadOnlyAppearance = !isEditable
                };
                    drop.CloseUp += new CloseUpEventHandler(this.RepositoryItemLookUpEdit1_CloseUp);
                // Each call registers another repository item, even for a column that already has
                // a dropdown.
                gridControl1.RepositoryItems.Add(drop);
                column.ColumnEdit = drop;
            }
        }

        public void UpdateDataSource(string propName, object dataSource)
        {
            var column = gridView1.Columns.ColumnByFieldName(propName);
            if (column == null)
                return;

            // Only a lookup editor gets the new list; a column without one is left unchanged.
            if(column.ColumnEdit is RepositoryItemLookUpEdit r)
            {
                r.DataSource = dataSource;
            }
        }

        public void ShowColumn(string propName, string content)
        {
            GridColumn column = gridView1.Columns.ColumnByFieldName(propName);
            if (column != null)
            {
                // A blank content hides the column but still rewrites the caption.
                column.Visible = !String.IsNullOrWhiteSpace(content);
                // The caption is built from the current caption, so each call appends another
                // part, e.g. "Valor (A)" then "Valor (A) (B)".
                column.Caption = $"{column.GetCaption()} ({content.GetDescription()})";
                column.Width = column.GetBestWidth();
            }
        }

        public void GroupBy(string propName)
        {
            gridView1.Columns[propName].Group();

            // The group panel is made visible so the user can see and change the grouping.
            this.gridView1.OptionsView.ShowGroupPanel = true;
            gridView1.CustomDrawGroupRow -= groupRowDrawer;

            // For any other source the old painter has already been removed and none is added.
            var dataSource = gridView1.DataSource as BindingList<DimensionSetData>;
            if (dataSource != null)
            {
                // The handler captures this binding list, so later edits to the same list are
                // reflected when groups are redrawn; grouping again replaces it.
                gridView1.CustomDrawGroupRow += groupRowDrawer = (s, e) => {
                    GridGroupRowInfo info = e.Info as GridGroupRowInfo;
                    // Rows are matched by comparing ContractKey with the group's value text,
                    // whatever column the grouping uses; e.g. percentages 60 and 30 sum to 90, so
                    // the group text gets "90%" and a BlanchedAlmond background, while 100 leaves
                    // the default look.
                    var sum = dataSource.Where(i => i.ContractKey == info.GroupValueText).Sum(p => p.Percentage);
                    if (sum != 100)
                    {
                        info.GroupText = $"{info.Column}: {info.GroupValueText}  <color=OrangeRed>{sum}%</color>";
                        e.Appearance.BackColor = Color.BlanchedAlmond;
                    }
                };
            }
        }

        void RepositoryItemLookUpEdit1_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            var lookUpEdit = sender as LookUpEdit;
            if(lookUpEdit != null)
            {
                if (e.Value != null)
                {
                    // Only a list of strings is checked, and the match is by substring, so the
                    // value "AB" matches an item "ABC".
                    var dataSource = lookUpEdit.Properties.DataSource as IList<string>;
                    if (dataSource != null && dataSource.Any(item => item.Contains(e.Value?.ToString())))
                    {
                        // A matched value is replaced by the key GetKey derives from its text, and
                        // the handler stops there.
                        e.Value = e.Value?.ToString()?.GetKey();
                        return;
                    }
                }
                // Values that were null or unmatched are cleared only for dropdowns added as not
                // editable; editable ones keep the typed value.
                if (lookUpEdit.Properties.UseReadOnlyAppearance)
                {
                    e.Value = null;
                }
            }
        }
    }
}
