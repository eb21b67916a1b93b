using System.Drawing;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Auth
{
    /// <summary>
    /// Shows the code to confirm in the browser while the sign-in is polled; it closes when its
    /// DialogResult is set or on Cancel.
    /// </summary>
    internal class AuthenticateProgress : Form
    {
        public AuthenticateProgress(string userCode)
        {
            Text = "Autenticação";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(420, 150);
            var cancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(325, 110) };
            Controls.Add(new Label { Text = "Confirme no browser o código abaixo para iniciar a sessão:", Location = new Point(12, 15), Size = new Size(400, 20) });
            Controls.Add(new TextBox { Text = userCode, ReadOnly = true, Font = new Font(Font.FontFamily, 16F, FontStyle.Bold), Location = new Point(12, 45), Size = new Size(396, 30), TextAlign = HorizontalAlignment.Center });
            Controls.Add(cancel);
            CancelButton = cancel;
        }
    }
}
