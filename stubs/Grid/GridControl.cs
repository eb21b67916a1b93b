// Stand-in for the commercial grid library (not the real library): the grid control and its
// view, built on a DataGridView in virtual mode, with only the members that src/XtraGrid.cs calls.
// Data rows have handles from 0 (their index in the bound list); group rows have negative handles.
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// A stub that shows a bound list in a DataGridView in virtual mode. Setting DataSource makes
    /// the main GridView read the list's property descriptors and rebuild two things: the grid's
    /// columns, from its visible GridColumns, and a row table. In that table each data row's handle
    /// is its index in the list, and each group row has a negative handle. CellValueNeeded and
    /// CellValuePushed map grid rows to handles and read or write through each column's
    /// PropertyDescriptor. Binding only takes effect if MainView is set, and that view's
    /// GridControl is set, before DataSource. Column setters and IBindingList changes call Rebuild
    /// again.
    /// </summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            VirtualMode = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToOrderColumns = true,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            RowHeadersWidth = 24,
            ShowCellToolTips = true,
            BackgroundColor = SystemColors.Window
        };
        private object dataSource;

        public GridControl() => Controls.Add(Grid);

        public BaseView MainView { get; set; }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public ToolTipController ToolTipController { get; set; }

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                (MainView as GridView)?.Bind();
            }
        }

        /// <summary>The grid shows the control's menu, and repaints when it closes, since a menu action may change rows.</summary>
        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            Grid.ContextMenuStrip = ContextMenuStrip;
            if (ContextMenuStrip != null)
                ContextMenuStrip.Closed += (s, a) => Grid.Invalidate();
        }

        public void ExportToXls(string fileName) => Export(new HSSFWorkbook(), fileName);

        public void ExportToXlsx(string fileName) => Export(new XSSFWorkbook(), fileName);

        /// <summary>Writes the visible columns and the data rows, as shown, to a spreadsheet.</summary>
        private void Export(IWorkbook workbook, string fileName)
        {
            var view = (GridView)MainView;
            var columns = Grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => (GridColumn)c.Tag).ToList();
            var sheet = workbook.CreateSheet("Dados");
            var header = sheet.CreateRow(0);
            for (var c = 0; c < columns.Count; c++)
                header.CreateCell(c).SetCellValue(columns[c].GetCaption());

            var index = 1;
            // Only data rows are written, so group rows never reach the spreadsheet. A grouped
            // DevExpress grid exports its group rows too.
            foreach (var handle in view.DataRowHandles())
            {
                var row = sheet.CreateRow(index++);
                for (var c = 0; c < columns.Count; c++)
                {
                    var value = view.GetRowCellValue(handle, columns[c]);
                    var cell = row.CreateCell(c);
                    if (value is bool b)
                        cell.SetCellValue(b);
                    else if (value is IConvertible && !(value is string) && !(value is DateTime) && !(value is Enum))
                        cell.SetCellValue(Convert.ToDouble(value));
                    else if (value != null)
                        cell.SetCellValue(value is DateTime d ? d.ToString("yyyy-MM-dd") : value.ToString());
                }
            }

            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                workbook.Write(file);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component
    {
        public string Name { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum NewItemRowPosition { None, Bottom }

    public class GridOptionsBehavior
    {
        public bool ReadOnly { get; set; }
        public bool AutoPopulateColumns { get; set; }
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; }
        /// <summary>
        /// Whatever this is set to, the stub never shows a new-item row, since the grid has
        /// AllowUserToAddRows off. In DevExpress, Bottom adds an empty row at the end of the grid
        /// for entering new records.
        /// </summary>
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
    }

    public class AppearanceOptions
    {
        private bool useFont;
        internal Action Changed;

        public bool UseFont { get => useFont; set { useFont = value; Changed?.Invoke(); } }
    }

    public class AppearanceObject
    {
        private Font font = Control.DefaultFont;
        internal Action Changed;

        public AppearanceObject() => Options.Changed = () => Changed?.Invoke();

        public Font Font { get => font; set { font = value; Changed?.Invoke(); } }
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        public object Info { get; internal set; }
        public AppearanceObject Appearance { get; internal set; }
    }

    public class GridView : BaseView, ISupportInitialize
    {
        private GridControl control;
        private readonly List<(int Handle, object GroupValue, List<int> Children)> rows = new List<(int, object, List<int>)>();
        private IList list = new object[0];
        private PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);
        private GridColumn groupColumn;

        public GridView() => Columns = new GridColumnCollection(this);

        public GridColumnCollection Columns { get; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public string GroupPanelText { get; set; }
        public object DataSource => control?.DataSource;

        public event EventHandler DoubleClick;
        public event SelectionChangedEventHandler SelectionChanged;
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;

        private DataGridView Grid => control.Grid;

        public GridControl GridControl
        {
            get => control;
            set
            {
                control = value;
                Grid.CellValueNeeded += (s, e) => e.Value = CellValue(e.RowIndex, e.ColumnIndex);
                Grid.CellValuePushed += CellValuePushed;
                Grid.CurrentCellDirtyStateChanged += (s, e) => { if (Grid.CurrentCell is DataGridViewCheckBoxCell) Grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
                Grid.DataError += (s, e) => { e.ThrowException = false; Grid.Rows[e.RowIndex].ErrorText = e.Exception.Message; };
                Grid.EditingControlShowing += OfferLookUpValues;
                Grid.RowPrePaint += PaintGroupRow;
                Grid.CellToolTipTextNeeded += ToolTipNeeded;
                Grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
                Grid.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
            }
        }

        internal void Bind()
        {
            list = DataSource as IList ?? (DataSource as IListSource)?.GetList() ?? new object[0];
            properties = ListBindingHelper.GetListItemProperties(DataSource ?? list);
            if (DataSource is IBindingList bindingList)
                bindingList.ListChanged += ListChanged;
            Rebuild();
        }

        /// <summary>A changed row is repainted; added or removed rows lay the grid out again once the edit is over.</summary>
        private void ListChanged(object sender, ListChangedEventArgs e)
        {
            if (!ReferenceEquals(sender, DataSource))
                return;
            if (e.ListChangedType == ListChangedType.ItemChanged)
                Grid.Invalidate();
            else if (Grid.IsHandleCreated)
                Grid.BeginInvoke((Action)Rebuild);
            else
                Rebuild();
        }

        /// <summary>One column per browsable public property of the row type.</summary>
        public void PopulateColumns()
        {
            Columns.Clear();
            foreach (PropertyDescriptor property in properties)
                if (property.IsBrowsable)
                    Columns.Add(new GridColumn(property.Name, property));
            Rebuild();
        }

        internal PropertyDescriptor Property(string fieldName) => properties.Find(fieldName, false);

        internal void Group(GridColumn column)
        {
            // The stub keeps only one group column, so grouping by a second column replaces the
            // first. DevExpress nests groups, one level for each grouped column.
            groupColumn = column;
            Rebuild();
        }

        /// <summary>Lays out the grid's columns and its rows, grouped by the group column if any.</summary>
        internal void Rebuild()
        {
            if (control == null)
                return;

            Grid.RowCount = 0;
            Grid.Columns.Clear();
            foreach (var column in Columns.Where(c => c.Visible && c != groupColumn))
            {
                DataGridViewColumn gridColumn;
                if (column.ColumnEdit is RepositoryItemLookUpEdit lookUp && lookUp.UseReadOnlyAppearance)
                {
                    var combo = new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox, FlatStyle = FlatStyle.Flat };
                    combo.Items.AddRange(((lookUp.DataSource as IEnumerable)?.Cast<object>() ?? new object[0]).Select(i => i.ToString()).Distinct().ToArray());
                    gridColumn = combo;
                }
                else if (column.Property?.PropertyType == typeof(bool))
                    gridColumn = new DataGridViewCheckBoxColumn();
                else
                    gridColumn = new DataGridViewTextBoxColumn { ValueType = column.Property?.PropertyType ?? typeof(object) };

                gridColumn.Name = column.FieldName;
                gridColumn.HeaderText = column.GetCaption();
                gridColumn.ReadOnly = OptionsBehavior.ReadOnly || !column.OptionsColumn.AllowEdit || column.ReadOnly;
                gridColumn.Tag = column;
                // In this stub, clicking a column header never sorts the rows. A DevExpress grid
                // sorts by a header click by default.
                gridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                if (column.Width > 0)
                    gridColumn.Width = column.Width;
                Grid.Columns.Add(gridColumn);
                column.ApplyAppearance();
            }

            rows.Clear();
            var handles = Enumerable.Range(0, list.Count);
            if (groupColumn == null)
                rows.AddRange(handles.Select(h => (h, (object)null, (List<int>)null)));
            else
            {
                var groups = handles.GroupBy(h => groupColumn.Property?.GetValue(list[h])).OrderBy(g => g.Key?.ToString());
                foreach (var group in groups)
                {
                    rows.Add((-(rows.Count(r => r.Handle < 0) + 1), group.Key, group.ToList()));
                    rows.AddRange(group.Select(h => (h, (object)null, (List<int>)null)));
                }
            }

            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.AllowUserToDeleteRows = false;
            Grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            Grid.RowCount = Grid.ColumnCount > 0 ? rows.Count : 0;
        }

        private object CellValue(int rowIndex, int columnIndex)
        {
            if (rowIndex >= rows.Count || rows[rowIndex].Handle < 0)
                return null;
            var column = (GridColumn)Grid.Columns[columnIndex].Tag;
            var value = GetRowCellValue(rows[rowIndex].Handle, column);
            if (value != null && Grid.Columns[columnIndex] is DataGridViewComboBoxColumn combo && !combo.Items.Contains(value.ToString()))
                combo.Items.Add(value.ToString());
            return value is Enum || Grid.Columns[columnIndex] is DataGridViewComboBoxColumn ? value?.ToString() : value;
        }

        /// <summary>An editable drop-down takes free text and suggests its values as they are typed.</summary>
        private void OfferLookUpValues(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is TextBox text && Grid.CurrentCell.OwningColumn.Tag is GridColumn column)
            {
                var values = (column.ColumnEdit as RepositoryItemLookUpEdit)?.DataSource as IEnumerable;
                text.AutoCompleteMode = values == null ? AutoCompleteMode.None : AutoCompleteMode.SuggestAppend;
                text.AutoCompleteSource = values == null ? AutoCompleteSource.None : AutoCompleteSource.CustomSource;
                if (values != null)
                {
                    text.AutoCompleteCustomSource = new AutoCompleteStringCollection();
                    text.AutoCompleteCustomSource.AddRange(values.Cast<object>().Select(v => v.ToString()).ToArray());
                }
            }
        }

        /// <summary>Writes an edited cell back into its row object.</summary>
        private void CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var handle = rows[e.RowIndex].Handle;
            var column = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
            if (handle < 0 || column.Property == null)
                return;
            try
            {
                var value = e.Value;
                if (column.ColumnEdit is RepositoryItemLookUpEdit lookUp)
                    value = lookUp.RaiseCloseUp(value);
                var type = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;
                if (value is string text && type != typeof(string))
                    value = string.IsNullOrWhiteSpace(text) ? null : TypeDescriptor.GetConverter(type).ConvertFromString(text);
                column.Property.SetValue(list[handle], value);
                Grid.Rows[e.RowIndex].ErrorText = null;
            }
            catch (Exception ex)
            {
                Grid.Rows[e.RowIndex].ErrorText = ex.Message;
            }
            Grid.InvalidateRow(e.RowIndex);
        }

        private void PaintGroupRow(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            var row = rows[e.RowIndex];
            if (row.Handle >= 0)
                return;

            var info = new GridGroupRowInfo
            {
                Column = groupColumn,
                GroupValueText = row.GroupValue?.ToString(),
                GroupText = $"{groupColumn.GetCaption()}: {row.GroupValue}"
            };
            var args = new RowObjectCustomDrawEventArgs { Info = info, Appearance = new AppearanceObject { BackColor = SystemColors.ControlLight } };
            CustomDrawGroupRow?.Invoke(this, args);

            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            using (var back = new SolidBrush(selected ? SystemColors.Highlight : args.Appearance.BackColor))
            using (var font = new Font(Grid.Font, FontStyle.Bold))
            {
                e.Graphics.FillRectangle(back, e.RowBounds);
                // Tags in the group text are removed and never drawn as formatting. DevExpress can
                // render such tags when HTML drawing of group rows is turned on.
                var text = Regex.Replace(info.GroupText ?? "", "<[^>]+>", "");
                TextRenderer.DrawText(e.Graphics, $"▼ {text} ({row.Children.Count})", font, Rectangle.Inflate(e.RowBounds, -4, 0),
                    selected ? SystemColors.HighlightText : SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
            e.Handled = true;
        }

        private void ToolTipNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (control.ToolTipController == null || e.RowIndex < 0 || e.ColumnIndex < 0 || rows[e.RowIndex].Handle < 0)
                return;
            var info = new GridToolTipInfo { Object = new CellToolTipInfo { RowHandle = rows[e.RowIndex].Handle, Column = (GridColumn)Grid.Columns[e.ColumnIndex].Tag } };
            e.ToolTipText = control.ToolTipController.GetText(info, e.ToolTipText);
        }

        internal IEnumerable<int> DataRowHandles() => rows.Where(r => r.Handle >= 0).Select(r => r.Handle);

        private int RowIndex(int handle) => rows.FindIndex(r => r.Handle == handle);

        public int[] GetSelectedRows()
            => Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).Select(i => rows[i].Handle).ToArray();

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < list.Count ? list[rowHandle] : null;

        public object GetRowCellValue(int rowHandle, GridColumn column)
            => rowHandle < 0 ? rows.ElementAtOrDefault(RowIndex(rowHandle)).GroupValue : column?.Property?.GetValue(GetRow(rowHandle));

        public bool IsGroupRow(int rowHandle) => rowHandle < 0;

        public int GetChildRowCount(int rowHandle) => rows.ElementAtOrDefault(RowIndex(rowHandle)).Children?.Count ?? 0;

        public int GetChildRowHandle(int rowHandle, int childIndex) => rows[RowIndex(rowHandle)].Children[childIndex];

        public GridHitInfo CalcHitInfo(Point point)
        {
            var hit = Grid.HitTest(point.X, point.Y);
            var inCell = hit.Type == DataGridViewHitTestType.Cell && rows[hit.RowIndex].Handle >= 0;
            return new GridHitInfo
            {
                View = this,
                InRowCell = inCell,
                RowHandle = inCell ? rows[hit.RowIndex].Handle : int.MinValue,
                Column = hit.ColumnIndex >= 0 ? (GridColumn)Grid.Columns[hit.ColumnIndex].Tag : null
            };
        }

        public void BestFitColumns()
        {
            Grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>Groups are always shown expanded.</summary>
        public void ExpandAllGroups() { }

        /// <summary>The width of the widest of its caption and values, measured as text.</summary>
        internal int BestWidth(GridColumn column)
            => DataRowHandles().Select(h => GetRowCellValue(h, column)?.ToString() ?? "").Append(column.GetCaption())
                .Max(text => TextRenderer.MeasureText(text, Grid.Font).Width) + 16;

        internal DataGridViewColumn GridColumnOf(GridColumn column)
            => control != null && Grid.Columns.Contains(column.FieldName) ? Grid.Columns[column.FieldName] : null;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public bool InRowCell { get; internal set; }
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public GridView View { get; internal set; }
    }

    public class GridGroupRowInfo
    {
        public GridColumn Column { get; internal set; }
        public string GroupValueText { get; internal set; }
        public string GroupText { get; set; }
    }

    public class GridToolTipInfo
    {
        public object Object { get; internal set; }
    }

    public class CellToolTipInfo
    {
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        private bool allowEdit = true;
        internal Action Changed;

        public bool AllowEdit { get => allowEdit; set { allowEdit = value; Changed?.Invoke(); } }
    }

    public class GridColumn
    {
        private bool visible = true;
        private string caption;
        private int width;
        private RepositoryItem columnEdit;
        internal GridView View;

        internal GridColumn(string fieldName, PropertyDescriptor property)
        {
            FieldName = fieldName;
            Property = property;
            OptionsColumn.Changed = () => View?.Rebuild();
            AppearanceCell.Changed = AppearanceHeader.Changed = ApplyAppearance;
        }

        internal PropertyDescriptor Property { get; }
        public string FieldName { get; }
        public bool ReadOnly => Property?.IsReadOnly ?? true;
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public bool Visible { get => visible; set { visible = value; View?.Rebuild(); } }
        public string Caption { get => caption; set { caption = value; View?.Rebuild(); } }
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; View?.Rebuild(); } }

        public int Width
        {
            get => width;
            set
            {
                width = value;
                var column = View?.GridColumnOf(this);
                if (column != null)
                    column.Width = Math.Max(value, column.MinimumWidth);
            }
        }

        public string GetCaption() => caption ?? Property?.DisplayName ?? FieldName;

        public int GetBestWidth() => View?.BestWidth(this) ?? Width;

        public void Group() => View?.Group(this);

        internal void ApplyAppearance()
        {
            var column = View?.GridColumnOf(this);
            if (column == null)
                return;
            column.DefaultCellStyle.Font = AppearanceCell.Options.UseFont ? AppearanceCell.Font : null;
            column.HeaderCell.Style.Font = AppearanceHeader.Options.UseFont ? AppearanceHeader.Font : null;
        }

        public override string ToString() => GetCaption();
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> columns = new List<GridColumn>();
        private readonly GridView view;

        internal GridColumnCollection(GridView view) => this.view = view;

        public int Count => columns.Count;

        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);

        public GridColumn ColumnByFieldName(string fieldName) => columns.FirstOrDefault(c => c.FieldName == fieldName);

        internal void Add(GridColumn column)
        {
            column.View = view;
            columns.Add(column);
        }

        public GridColumn AddField(string fieldName)
        {
            var column = new GridColumn(fieldName, view.Property(fieldName)) { View = view };
            columns.Add(column);
            view.Rebuild();
            return column;
        }

        public void Clear()
        {
            columns.Clear();
            view.Rebuild();
        }

        public IEnumerator<GridColumn> GetEnumerator() => columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
