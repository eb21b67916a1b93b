/*
 * Builds PriTabPage record tabs over in-memory Contract and DimensionSetData lists, shows each in
 * a 900x500 window and drives the inner DataGridView directly to check headers, cell edits,
 * context-menu selection and group colouring. Show is the single path: it binds the data, calls
 * SetScrollView, lets a test adjust the XtraGrid, then pumps the message loop once so the window
 * is created and laid out before the test reads it. Each test disposes the returned form itself.
 */
using DevExpress.XtraGrid;
using Ixriren.HumanResources.GotoPayroll.Entities.Payroll;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>
    /// A record tab built as DataPreview.AddTabPageFor builds it, shown in a window.
    /// </summary>
    public class GridTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the "pd" environment is set again before
        /// every one of them.
        /// </summary>
        public GridTests() => AppConfiguration.SetEnvironment("pd");

        /// <summary>
        /// The employee key doubles as the employee name and every contract gets the company DEMO,
        /// so rows differ only by key.
        /// </summary>
        private static Contract NewContract(string key) => new Contract { Employee = new Employee { EmployeeKey = key, Name = key }, Company = "DEMO" };

        /// <summary>
        /// prepare runs once the data is bound and the scroll view set, and may be null; a test
        /// uses it to add grouping or columns before the form is shown.
        /// </summary>
        private static (Form Form, PriTabPage Page, DataGridView Grid) Show(object data, Action<XtraGrid> prepare = null)
        {
            var page = new PriTabPage("Dados");
            page.xtraGrid1.DataSource = data;
            page.xtraGrid1.SetScrollView();
            prepare?.Invoke(page.xtraGrid1);
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(page);
            var form = new Form { ClientSize = new Size(900, 500) };
            form.Controls.Add(tabs);
            form.Show();
            Application.DoEvents();
            // Single throws unless the XtraGrid holds exactly one GridControl, and the cast throws
            // if that control's first child is not a DataGridView.
            return (form, page, (DataGridView)page.xtraGrid1.Controls.OfType<GridControl>().Single().Controls[0]);
        }

        [Fact]
        public void ShowsEditsAndSelectsContracts()
        {
            var contracts = new BindingList<Contract> { NewContract("E1"), NewContract("E2"), NewContract("E3") };
            var (form, page, grid) = Show(contracts);
            using (form)
            {
                // Headers are read from the DataGridView itself, so the check covers the text the
                // user actually sees.
                var headers = grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToList();
                Assert.Contains("Contrato", headers);
                Assert.DoesNotContain("BaseEntityKey", headers);

                // BeginEdit opens the editor, its text is replaced and EndEdit commits it; the
                // value must land on contracts[1], so grid row 1 maps to list item 1.
                grid.CurrentCell = grid.Rows[1].Cells["IBAN"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "PT50123";
                grid.EndEdit();
                Assert.Equal("PT50123", contracts[1].IBAN);

                grid.ClearSelection();
                // Rows 0 and 2 are highlighted and row 1 is left out.
                grid.Rows[0].Selected = grid.Rows[2].Selected = true;
                // What a click on a menu item raises.
                void Click(int item) => typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid.ContextMenuStrip, new object[] { new ToolStripItemClickedEventArgs(grid.ContextMenuStrip.Items[item]) });
                // After menu item 1 only contract 1, the row left unhighlighted, is Selected;
                // after item 2 every contract is Selected.
                Click(1);
                Assert.Equal(new[] { false, true, false }, contracts.Select(c => c.Selected));
                Click(2);
                Assert.Equal(new[] { true, true, true }, contracts.Select(c => c.Selected));
            }
        }

        [Fact]
        public void ColoursTheContractsWhoseDimensionsDoNotAddUpTo100()
        {
            // E1 gets two dimension rows, 60 + 30 = 90, while E2 has a single row at 100.
            var first = NewContract("E1");
            var dimensions = new BindingList<DimensionSetData>
            {
                new DimensionSetData { Contract = first, Percentage = 60 },
                new DimensionSetData { Contract = first, Percentage = 30 },
                new DimensionSetData { Contract = NewContract("E2"), Percentage = 100 },
            };
            var (form, page, grid) = Show(dimensions, g => { g.GroupBy("ContractKey"); g.ShowColumn("CodigoCentroCusto", "CC - Centro de Custo"); });
            using (form)
            {
                Assert.Contains("Centro de Custo (Centro de Custo)", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                // Clears the selection so its highlight does not hide the colour, renders the grid
                // to a bitmap and compares the pixel 5 px in from the right and top of the row's
                // displayed rectangle with BlanchedAlmond by ARGB.
                bool Coloured(int row)
                {
                    grid.ClearSelection();
                    using (var image = new Bitmap(grid.Width, grid.Height))
                    {
                        grid.DrawToBitmap(image, new Rectangle(Point.Empty, grid.Size));
                        var group = grid.GetRowDisplayRectangle(row, false);
                        return image.GetPixel(group.Right - 5, group.Top + 5).ToArgb() == Color.BlanchedAlmond.ToArgb();
                    }
                }
                // Row 0 is E1's group header (90, not 100) and must be coloured; row 3 is E2's
                // header (100), after E1's header at 0 and its two rows at 1 and 2.
                Assert.True(Coloured(0));
                Assert.False(Coloured(3));

                // The new data sums to 60 + 40 = 100, so after grouping again and pumping messages
                // E1's header must no longer be coloured.
                page.xtraGrid1.DataSource = new BindingList<DimensionSetData> { new DimensionSetData { Contract = first, Percentage = 60 }, new DimensionSetData { Contract = first, Percentage = 40 } };
                page.xtraGrid1.GroupBy("ContractKey");
                Application.DoEvents();
                Assert.False(Coloured(0));
            }
        }
    }
}
