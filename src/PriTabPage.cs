/*
 * Tab page that shows a grid of objects beside a property editor. Selecting rows in the grid hands
 * those rows to the property editor.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Forms;

    public class PriTabPage : TabPage
    {
        public PriTabPage() : base()
        {
            this.InitializeComponent();
        }

        public PriTabPage(string text) : base(text)
        {
            this.InitializeComponent();
        }

        public bool CanEditItems { get; set; }

        /// <summary>
        /// Multiple selection is forwarded, so the property editor edits all selected rows
        /// together; group rows carry no object and are left out.
        /// </summary>
        private void xtraGrid1_SelectionChanged(object sender, System.EventArgs e)
        {
            propertyGrid1.SelectedObjects = xtraGrid1.GetSelection().Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Disposes the designer component container, when present, before the base control cleans
        /// up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        internal XtraGrid xtraGrid1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Splitter splitter1;

        /// <summary>
        /// The property grid and a 3-pixel splitter dock right, and the grid fills the rest.
        /// Docking is applied from the last-added control backward, so adding the fill grid first
        /// makes it take only the space that remains. Adding rows in the grid is turned off.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.xtraGrid1 = new Ixriren.HumanResources.GotoPayroll.XtraGrid();
            this.SuspendLayout();
            //
            // propertyGrid1
            //
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Right;
            this.propertyGrid1.Location = new System.Drawing.Point(448, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(339, 563);
            this.propertyGrid1.TabIndex = 1;
            this.propertyGrid1.ToolbarVisible = false;
            //
            // splitter1
            //
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(445, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 563);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            //
            // xtraGrid1
            //
            this.xtraGrid1.AllowAddRows = false;
            this.xtraGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraGrid1.Location = new System.Drawing.Point(0, 0);
            this.xtraGrid1.Name = "xtraGrid1";
            this.xtraGrid1.Size = new System.Drawing.Size(445, 563);
            this.xtraGrid1.TabIndex = 0;
            this.xtraGrid1.SelectionChanged += new System.EventHandler(this.xtraGrid1_SelectionChanged);
            //
            // PriTabPage
            //
            this.Controls.Add(this.xtraGrid1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.propertyGrid1);
            this.Size = new System.Drawing.Size(787, 563);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
