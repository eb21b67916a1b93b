/*
 * First page of the wizard. An embedded browser shows the HTML of the StartPage resource beside a
 * docked left panel with a banner and a logo, and links clicked in that page are sent out of the
 * browser.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Pages
{
    public class Start : PageBase
    {
        private System.ComponentModel.IContainer components;
        private WebBrowser startPageBrowser;
        private Panel sidePanel;
        private Panel panel1;
        private Panel panel3;

        public Start(Context context, INavigator navigator): base(context, navigator)
        {
            this.InitializeComponent();
            // Setting DocumentText loads the HTML through about:blank, which the Navigating
            // handler lets through while cancelling every other address.
            this.startPageBrowser.DocumentText = Resources.StartPage;
            this.startPageBrowser.Navigating += StartPageBrowser_Navigating;
        }

        /// <summary>
        /// Every navigation inside the embedded browser but the blank page that loads the
        /// DocumentText is cancelled and its URL is handed to Process.Start. Links therefore open
        /// outside the wizard, and the start page stays on screen.
        /// </summary>
        private void StartPageBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.AbsoluteUri == "about:blank") return;
            e.Cancel = true;
            System.Diagnostics.Process.Start(e.Url.AbsoluteUri);
        }

        /// <summary>
        /// The designer container is disposed only when disposing and when it exists; the base
        /// control is disposed in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.startPageBrowser = new System.Windows.Forms.WebBrowser();
            this.sidePanel = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.sidePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.startPageBrowser);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(260, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(8);
            this.panel1.Size = new System.Drawing.Size(610, 736);
            this.panel1.TabIndex = 22;
            // 
            // startPageBrowser
            // 
            this.startPageBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.startPageBrowser.Location = new System.Drawing.Point(11, 8);
            this.startPageBrowser.Name = "startPageBrowser";
            this.startPageBrowser.Size = new System.Drawing.Size(591, 720);
            this.startPageBrowser.TabIndex = 16;
            // 
            // sidePanel
            // 
            this.sidePanel.BackColor = System.Drawing.Color.FromArgb(0, 54, 202);
            this.sidePanel.BackgroundImage = Resources.banner_lateral_top;
            this.sidePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.sidePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sidePanel.Controls.Add(this.panel3);
            this.sidePanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.sidePanel.Location = new System.Drawing.Point(0, 0);
            this.sidePanel.Margin = new System.Windows.Forms.Padding(0);
            this.sidePanel.Name = "sidePanel";
            this.sidePanel.Size = new System.Drawing.Size(260, 736);
            this.sidePanel.TabIndex = 20;
            // 
            // panel3
            // 
            this.panel3.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.BackgroundImage = Resources.product_menu_logo;
            this.panel3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel3.Location = new System.Drawing.Point(54, 661);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(150, 60);
            this.panel3.TabIndex = 1;
            // 
            // Start
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.sidePanel);
            this.Name = "Start";
            this.Size = new System.Drawing.Size(870, 736);
            this.panel1.ResumeLayout(false);
            this.sidePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
