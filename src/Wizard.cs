using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Pages;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll
{
    /// <summary>
    /// The wizard's window: one page at a time, a banner from the page, Back and Next.
    /// </summary>
    public class Wizard : Form, INavigator
    {
        private readonly Context context;
        private readonly Func<PageBase>[] factories;
        private readonly PageBase[] pages;
        private readonly Panel banner = new Panel { Dock = DockStyle.Top, Height = 70, BackgroundImageLayout = ImageLayout.None };
        private readonly Panel host = new Panel { Dock = DockStyle.Fill };
        private readonly Button btnBack = new Button { Text = "< Anterior", Size = new Size(100, 28) };
        private readonly Button btnNext = new Button { Text = "Seguinte >", Size = new Size(100, 28) };

        /// <summary>
        /// Pages are built on their first visit, so the Parameters page binds to the parameters
        /// that the login step set or loaded.
        /// </summary>
        public Wizard()
        {
            context = new Context(this);
            factories = new Func<PageBase>[]
            {
                () => new Start(context, this),
                () => new Login(context, this),
                () => new Pages.Parameters(context, this),
                () => new Mappings(context, this),
                () => new DataPreview(context, this),
            };
            pages = new PageBase[factories.Length];

            Text = "Go to Payroll";
            Icon = Resources.go_to_people;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(1280, 860);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
            buttons.Controls.AddRange(new Control[] { btnNext, btnBack });
            Controls.AddRange(new Control[] { host, buttons, banner });
            btnBack.Click += (s, e) => GoBack();
            btnNext.Click += (s, e) => GoNext();
            Load += (s, e) => Open(0, true);
        }

        internal PageBase CurrentPage => pages[context.CurrentPage];

        private void Open(int index, bool showPage)
        {
            if (pages[index] == null)
            {
                pages[index] = factories[index]();
                pages[index].Dock = DockStyle.Fill;
                pages[index].Visible = false;
                host.Controls.Add(pages[index]);
            }

            context.CurrentPage = index;
            banner.BackgroundImage = pages[index].GetBackGroundImage();
            banner.BackColor = pages[index].GetBackGroundColor();
            btnBack.Enabled = index > 0;
            btnNext.Text = index == factories.Length - 1 ? "Terminar" : "Seguinte >";
            if (showPage && pages[index].CanShowPage())
                pages[index].ShowPage();
            else
                pages[index].Show();
        }

        public void GoNext()
        {
            var page = CurrentPage;
            try
            {
                if (!page.CanGoNext())
                    return;
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                ConsoleHelper.WriteError(e.ToString());
                MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (context.CurrentPage == factories.Length - 1)
            {
                Close();
                return;
            }

            // After the login step the later pages are built again over the new parameters.
            if (page is Login)
            {
                for (var i = context.CurrentPage + 1; i < pages.Length; i++)
                {
                    pages[i]?.Dispose();
                    pages[i] = null;
                }
            }

            page.Hide();
            Open(context.CurrentPage + 1, true);
        }

        public void GoBack()
        {
            var page = CurrentPage;
            if (context.CurrentPage == 0 || !page.CanGoBack())
                return;

            page.GoBack();
            page.Hide();
            Open(context.CurrentPage - 1, false);
        }
    }
}
