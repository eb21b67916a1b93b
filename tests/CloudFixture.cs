using Cloud;
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>
    /// Starts the cloud stand-in on a free local port and points the program's settings at it,
    /// as the README's start command does; the verification page is fetched with curl.
    /// </summary>
    public sealed class CloudFixture : IDisposable
    {
        public CloudServer Server { get; }
        public Form Owner { get; } = new Form();

        public CloudFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new CloudServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"), port);
            foreach (var name in new[] { "PRODUCT", "APPS", "IDENTITY" })
                Environment.SetEnvironmentVariable($"GOTOPAYROLL_{name}_ADDRESS", Server.Address);
            Environment.SetEnvironmentVariable("GOTOPAYROLL_CLIENT_ID", "gotopayroll");
            Environment.SetEnvironmentVariable("GOTOPAYROLL_CLIENT_SECRET", "segredo");
            Environment.SetEnvironmentVariable("BROWSER", "curl -s");
            AppConfiguration.SetEnvironment("pd");
            Settings.Default.Token = null;
            Owner.Show();
        }

        public static string DataFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dados.xml");

        /// <summary>A signed-in context with the sample data file loaded and DEMO as the target.</summary>
        public Context WithDataFile()
        {
            var context = SignedIn();
            context.LoadData(DataFile);
            context.Parameters.TargetRoseCompany = new Entities.Company { Codigo = "DEMO", CompanyTaxID = "500000000" };
            return context;
        }

        /// <summary>
        /// Runs a step that opens modal windows and answers each notes window or message box by its
        /// caption and text; returns what they said.
        /// </summary>
        public static List<string> Answering(Func<string, string, DialogResult> answer, Action step)
        {
            var said = new List<string>();
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f is FormMostraNotas || f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        var text = form.Controls.OfType<TextBox>().FirstOrDefault()?.Text ?? "";
                        said.Add($"{form.Text}: {text}");
                        form.DialogResult = answer(form.Text, text);
                    }
                };
                timer.Start();
                step();
            }
            return said;
        }

        /// <summary>Hosts a wizard page in the owner window and shows it, as the wizard does.</summary>
        public T Show<T>(T page) where T : Pages.PageBase
        {
            Owner.Controls.Add(page);
            page.ShowPage();
            return page;
        }

        public static T Field<T>(object owner, string name)
            => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>A signed-in context with the first subscription chosen.</summary>
        public Context SignedIn()
        {
            var context = new Context(Owner);
            ProgressForm.ExecuteAsync(async (p, a) =>
            {
                foreach (var subscription in await context.GetSubscriptionsAsync(a.Token))
                    context.Subscription = context.Subscription ?? subscription;
            }, Owner, "A obter subscrições...");
            return context;
        }

        public void Dispose()
        {
            Server.Dispose();
            Owner.Dispose();
        }
    }
}
