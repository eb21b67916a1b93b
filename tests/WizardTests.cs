/*
 * Opens the wizard and checks it starts on a visible Start page; the assembly attribute runs every
 * test in the assembly one at a time.
 */
using Ixriren.HumanResources.GotoPayroll.Pages;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    public class WizardTests
    {
        [Fact]
        public void StartsOnTheStartPage()
        {
            using (var wizard = new Wizard())
            {
                wizard.Show();
                Application.DoEvents();

                Assert.IsType<Start>(wizard.CurrentPage);
                Assert.True(wizard.CurrentPage.Visible);
            }
        }
    }
}
