using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Pages
{
    /// <summary>
    /// Chooses the source (the desktop ERP or a saved data file) and the cloud subscription.
    /// </summary>
    public class Login : PageBase
    {
        private readonly RadioButton rbErp = new RadioButton { Text = "ERP", Checked = true, Location = new Point(16, 24), AutoSize = true };
        private readonly RadioButton rbFile = new RadioButton { Text = "Ficheiro de dados", Location = new Point(16, 190), AutoSize = true };
        private readonly ComboBox cmbProducts = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(ProductDto.DescricaoVersao), Location = new Point(130, 50), Width = 300 };
        private readonly ComboBox cmbInstances = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 78), Width = 300 };
        private readonly TextBox txtUser = new TextBox { Location = new Point(130, 106), Width = 300 };
        private readonly TextBox txtPassword = new TextBox { UseSystemPasswordChar = true, Location = new Point(130, 134), Width = 300 };
        private readonly CheckBox chkWinAuth = new CheckBox { Text = "Autenticação Windows", Location = new Point(130, 160), AutoSize = true };
        private readonly TextBox txtDataFile = new TextBox { ReadOnly = true, Location = new Point(130, 216), Width = 300 };
        private readonly Button btnDataFile = new Button { Text = "...", Location = new Point(436, 215), Width = 30 };
        private readonly ComboBox cmbSubscriptions = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 24), Width = 300 };
        private readonly Button btnSubscriptions = new Button { Text = "Iniciar sessão", Location = new Point(436, 23), Width = 110 };

        public Login(Context context, INavigator navigator) : base(context, navigator)
        {
            var source = new GroupBox { Text = "Origem dos dados", Location = new Point(20, 20), Size = new Size(560, 260) };
            source.Controls.AddRange(new Control[] { rbErp, Caption("Produto", 54), cmbProducts, Caption("Instância", 82), cmbInstances, Caption("Utilizador", 110), txtUser,
                Caption("Palavra-passe", 138), txtPassword, chkWinAuth, rbFile, Caption("Ficheiro", 220), txtDataFile, btnDataFile });
            var cloud = new GroupBox { Text = "Cloud", Location = new Point(20, 300), Size = new Size(560, 70) };
            cloud.Controls.AddRange(new Control[] { Caption("Subscrição", 28), cmbSubscriptions, btnSubscriptions });
            Controls.AddRange(new Control[] { source, cloud });

            cmbProducts.SelectedIndexChanged += (s, e) => LoadInstances();
            chkWinAuth.CheckedChanged += (s, e) => txtUser.Enabled = txtPassword.Enabled = !chkWinAuth.Checked;
            btnDataFile.Click += (s, e) => SelectDataFile();
            btnSubscriptions.Click += (s, e) => LoadSubscriptions();
            cmbSubscriptions.SelectedIndexChanged += (s, e) => _context.Subscription = cmbSubscriptions.SelectedItem as Subscription;
        }

        private static Label Caption(string text, int top) => new Label { Text = text, Location = new Point(16, top), AutoSize = true };

        public override void ShowPage()
        {
            if (cmbProducts.DataSource == null)
            {
                cmbProducts.DataSource = ProductHelper.GetProducts().ToList();
                rbFile.Checked = cmbProducts.Items.Count == 0;
            }

            base.ShowPage();
            if (_context.Subscription == null)
                LoadSubscriptions();
        }

        private void LoadInstances()
        {
            var product = cmbProducts.SelectedItem as ProductDto;
            cmbInstances.Visible = _context.Parameters.ShowTypeAndInstance;
            cmbInstances.DataSource = product == null ? null : ProductHelper.GetInstances(product.Versao, product.LinhaProduto);
        }

        private void SelectDataFile()
        {
            using (var dialog = new OpenFileDialog { Filter = "Ficheiros de dados (*.xml)|*.xml|Todos os ficheiros (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtDataFile.Text = dialog.FileName;
                    rbFile.Checked = true;
                }
            }
        }

        /// <summary>
        /// Listing the subscriptions is what signs in to the cloud.
        /// </summary>
        private void LoadSubscriptions()
        {
            try
            {
                ProgressForm.ExecuteAsync(async (p, a) =>
                {
                    cmbSubscriptions.DataSource = (await _context.GetSubscriptionsAsync(a.Token)).ToList();
                }, this, "A obter subscrições...");
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                ConsoleHelper.WriteError(e.ToString());
                MessageBox.Show(this, e.Message, "Cloud", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            _context.Subscription = cmbSubscriptions.SelectedItem as Subscription;
        }

        public override bool CanGoNext()
        {
            if (_context.Subscription == null)
                throw new Exception("É necessário indicar uma subscrição.");

            if (rbFile.Checked)
            {
                if (string.IsNullOrWhiteSpace(txtDataFile.Text))
                    throw new Exception("É necessário indicar um ficheiro de dados.");
                _context.Engine = null;
                _context.LoadData(txtDataFile.Text);
                return true;
            }

            if (!(cmbProducts.SelectedItem is ProductDto product))
                throw new Exception("É necessário indicar um produto.");

            var engine = (EngineBase)Activator.CreateInstance(product.Engine);
            engine.Initialize(product.LinhaProduto, cmbInstances.SelectedItem as string, product.Versao);
            // With Windows authentication the current account is the user, and the boxes do not apply.
            engine.ValidateLogin(chkWinAuth.Checked ? Environment.UserName : txtUser.Text, chkWinAuth.Checked ? "" : txtPassword.Text, chkWinAuth.Checked);

            // Parameters loaded from a data file are not carried over to the ERP.
            if (_context.Parameters.UseDataFile)
                _context.Parameters = new Entities.Parameters();
            _context.Parameters.SelectedProduct = product;
            _context.Parameters.SelectedInstance = cmbInstances.SelectedItem as string;
            _context.Parameters.UserName = engine.UserName;
            _context.Parameters.Password = engine.Password;
            _context.Engine = engine;
            return true;
        }
    }
}
