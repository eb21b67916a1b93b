/*
 * Base control for the wizard's pages: it holds the shared context and navigator and supplies
 * overridable navigation checks and a default background image and colour.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Pages
{
    public class PageBase : UserControl
    {
        /// <summary>
        /// Internal, so StringFieldValidator can read the context from the owner window.
        /// </summary>
        internal Context _context;
        protected INavigator _navigator;
        /// <summary>
        /// Set by ShowPage and cleared by GoBack. CanShowPage is true only while it is clear, so by
        /// default a page is shown again only after GoBack.
        /// </summary>
        protected bool loaded = false;

        public PageBase()
        {
        }

        public PageBase(Context context, INavigator navigator)
        {
            this._context = context;
            this._navigator = navigator;
        }

        public virtual bool CanGoBack(){ return true; }
        public virtual bool CanGoNext() { return true; }
        public virtual bool CanShowPage() { return !this.loaded; }
        public virtual void GoBack() { this.loaded = false; }
        public virtual void ShowPage()
        {
            // Garbage is cleared through ProductHelper before the page is shown.
            ProductHelper.ClearGarbage();
            this.loaded = true;
            this.Show();
        }
        public virtual Image GetBackGroundImage() { return Resources.etapa_01; }
        public virtual Color GetBackGroundColor() { return Color.FromArgb(0, 70, 254); }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PageBase
            // 
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "PageBase";
            this.Size = new System.Drawing.Size(639, 327);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
