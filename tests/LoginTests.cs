/*
 * Drives the Login and Parameters wizard pages on one CloudFixture shared by the class, setting
 * named controls through Field and calling CanGoNext on each page. The constructor points
 * PERCURSOSGP100 at the erp folder beside the test binaries before each test, and LoginPage shows
 * a Login over a signed-in context with user and password filled in. Tests cover ERP logins,
 * Windows authentication, data-file mode, the database version check and the cloud company checks.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Entities.Enums;
using Ixriren.HumanResources.GotoPayroll.Pages;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Ixriren.HumanResources.GotoPayroll.Tests.CloudFixture;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>The login step and the Parameters page, as the wizard joins them.</summary>
    public class LoginTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// Shared by every test in the class through IClassFixture; each test asks it for its own
        /// context.
        /// </summary>
        private readonly CloudFixture cloud;

        public LoginTests(CloudFixture cloud)
        {
            this.cloud = cloud;
            // Runs before every test, so a test that points the variable at another folder does
            // not affect the next one.
            Environment.SetEnvironmentVariable("PERCURSOSGP100", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "erp"));
        }

        private Login LoginPage(Context context, string user, string password)
        {
            // Login gets a null second argument, as every page built in these tests does.
            var page = cloud.Show(new Login(context, null));
            Field<TextBox>(page, "txtUser").Text = user;
            Field<TextBox>(page, "txtPassword").Text = password;
            return page;
        }

        [Fact]
        public void AnErpLoginOpensTheParametersPageOnItsHumanResourcesCompanies()
        {
            var context = cloud.SignedIn();
            // CanGoNext performs the login itself: afterwards the context holds an EngineV10 and
            // the user name.
            Assert.True(LoginPage(context, "admin", "admin").CanGoNext());

            Assert.IsType<EngineV10>(context.Engine);
            Assert.Equal("admin", context.Parameters.UserName);
            var parameters = cloud.Show(new Pages.Parameters(context, null));
            var companies = Field<ComboBox>(parameters, "cmbCompanies").Items.Cast<Company>().ToList();
            Assert.Equal(new[] { "DEMO", "OUTRA" }, companies.Select(c => c.Codigo));
            Assert.Equal("Pequena e média empresa", companies[0].Categoria);
            Assert.Equal(2, Field<ComboBox>(parameters, "cmbPeopleCompanies").Items.Count);
            // GetInstances for the Evolution line and 101 finds none with this configuration.
            Assert.Empty(Helpers.ProductHelper.GetInstances(101, LinhaProdutos.lpEvolution));
        }

        [Fact]
        public void WindowsAuthenticationLogsInAsTheErpUserOfTheCurrentAccount()
        {
            // The erp.json copy in a new temp folder has WindowsAccount switched from root to the
            // current user name; Replace matches only that exact text, so different spacing in the
            // file leaves the copy unchanged.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(folder, "erp.json"), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "erp", "erp.json"))
                .Replace("\"WindowsAccount\": \"root\"", $"\"WindowsAccount\": \"{Environment.UserName}\""));
            Environment.SetEnvironmentVariable("PERCURSOSGP100", folder);
            var context = cloud.SignedIn();
            var login = LoginPage(context, "", "");
            Field<CheckBox>(login, "chkWinAuth").Checked = true;

            Assert.True(login.CanGoNext());
            // With both fields empty, user and password come from the ERP user mapped to the
            // account, admin and admin.
            Assert.Equal(("admin", "admin"), (context.Parameters.UserName, context.Parameters.Password));
        }

        [Fact]
        public void InErpModeNextChecksTheDatabaseVersionBeforeSettingTheCountry()
        {
            var context = cloud.SignedIn();
            // RowsEngine from EngineTests is initialised and logged in by hand, then put on the
            // context; setting its Rows changes the Versao value CanGoNext reads.
            var engine = new EngineTests.RowsEngine();
            engine.Initialize(LinhaProdutos.lpProfissional, "DEFAULT", 101);
            engine.ValidateLogin("admin", "admin", false);
            context.Engine = engine;
            var parameters = cloud.Show(new Pages.Parameters(context, null));

            // Versao 7.81 fails the minimum version check, so CanGoNext throws before CountryKey
            // is set and it stays null.
            engine.Rows = new object[] { new { Versao = "7.81" } };
            Assert.Contains("versão mínima", Assert.ThrowsAny<Exception>(() => parameters.CanGoNext()).Message);
            Assert.Null(context.Parameters.CountryKey);

            // PS.7.9 passes; the prompt that follows is answered Cancel and CountryKey is still
            // set to PT.
            engine.Rows = new object[] { new { Versao = "PS.7.9" } };
            Answering((caption, text) => DialogResult.Cancel, () => parameters.CanGoNext());
            Assert.Equal("PT", context.Parameters.CountryKey);
        }

        [Theory]
        [InlineData("admin", "errada", "Password inválida.")]
        [InlineData("inativo", "inativo", "Utilizador desativado.")]
        [InlineData("ninguem", "x", "Utilizador inexistente.")]
        public void AFailedErpLoginStaysOnTheStep(string user, string password, string message)
        {
            var context = cloud.SignedIn();
            // A wrong password, a disabled user and an unknown user each throw their own message
            // and leave context.Engine null.
            Assert.Equal(message, Assert.ThrowsAny<Exception>(() => LoginPage(context, user, password).CanGoNext()).Message);
            Assert.Null(context.Engine);
        }

        [Fact]
        public void ADataFileShowsItsOwnCompanyLocked()
        {
            var context = cloud.SignedIn();
            var login = LoginPage(context, "", "");
            // With the file option and the DataFile path, the company comes from the data file.
            Field<RadioButton>(login, "rbFile").Checked = true;
            Field<TextBox>(login, "txtDataFile").Text = DataFile;
            Assert.True(login.CanGoNext());

            var parameters = cloud.Show(new Pages.Parameters(context, null));
            var companies = Field<ComboBox>(parameters, "cmbCompanies");
            Assert.True(context.Parameters.UseDataFile);
            // Only the file's DEMO company is listed and the combo is disabled so it cannot be
            // changed.
            Assert.Equal("DEMO", Assert.IsType<Company>(Assert.Single(companies.Items)).Codigo);
            Assert.False(companies.Enabled);
        }

        [Fact]
        public void TheCloudChecksListWhatTheTargetCompanyLacks()
        {
            var context = cloud.WithDataFile();
            var parameters = cloud.Show(new Pages.Parameters(context, null));
            var target = Field<ComboBox>(parameters, "cmbPeopleCompanies");
            // OUTRA is picked as the target people company, and several checks against it fail.
            target.SelectedItem = target.Items.Cast<Company>().Single(c => c.Codigo == "OUTRA");

            // Every prompt is answered Cancel and CanGoNext must return false; all failed checks
            // arrive in a single note.
            var notes = Answering((caption, text) => DialogResult.Cancel, () => Assert.False(parameters.CanGoNext()));

            var note = Assert.Single(notes);
            Assert.Contains("não está ativo", note);
            Assert.Contains("Falta configurar o IRCT.", note);
            Assert.Contains("Entidade que identifica a AT", note);
            // The note lists only what OUTRA lacks, so Segurança Social must not appear, while the
            // NIF mismatch shows both numbers.
            Assert.DoesNotContain("Segurança Social", note);
            Assert.Contains("O NIF da empresa Desktop (500000000) é diferente da empresa Cloud (599999999)", note);
        }
    }
}
