/*
 * Holds the connection settings for one of three preset environments and exposes the chosen one
 * through a single shared static instance. SetEnvironment builds a preset from a short prefix. It
 * then lets process environment variables replace the addresses and client credentials, applies
 * any parallelism overrides, and writes the settings to the trace output with the secret masked.
 * Environment stays null until SetEnvironment has run, so it must be called before any code reads
 * the settings. Calling it again replaces the shared instance.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using System;
    using System.Threading.Tasks;

    internal class AppConfiguration
    {
        public string AppsBaseAddress { get; private set; }
        public string ProductBaseAddress { get; private set; }
        public string IdentityServerBaseAddress { get; private set; }
        public string ClientID { get; private set; }
        public string ClientSecret { get; private set; }
        public string Group { get; private set; }
        /// <summary>
        /// Parallel and ParallelItems default to true and 5 in the constructor, and SetEnvironment
        /// can override both. ParallelItems is printed in the trace only when Parallel is true.
        /// </summary>
        public bool Parallel { get; private set; }
        public int ParallelItems { get; private set; }

        /// <summary>
        /// This is the only setting with an internal setter, so other code in the assembly can
        /// switch it after SetEnvironment has run. It defaults to true.
        /// </summary>
        public bool AutoSelectDependencies { get; internal set; }

        /// <summary>
        /// The constructor fixes this at 3, and nothing in this class changes it.
        /// </summary>
        public int RetryCount { get; private set; }

        /// <summary>
        /// The constructor is private, so instances only come from the preset factories. These
        /// defaults reach every preset because the factories' object initializers run after the
        /// constructor and never assign these properties.
        /// </summary>
        private AppConfiguration()
        {
            AutoSelectDependencies = true;
            RetryCount = 3;
            Parallel = true;
            ParallelItems = 5;
        }

        /// <summary>
        /// Shared by the whole process and null until SetEnvironment is first called.
        /// </summary>
        public static AppConfiguration Environment { get; private set; }

        public static void SetEnvironment(string prefix, bool? parallel = null, int? parallelItems = null)
        {
            // Matching ignores case, so "DV" and "dv" choose the same preset.
            switch (prefix.ToLower())
            {
                case "dv":
                    Environment = Development();

                    break;

                case "st":
                    Environment = Staging();

                    break;

                case "pd":
                    Environment = Production();

                    break;

                default:
                    // Any other prefix, including an empty one, throws before Environment is
                    // assigned, so a previously chosen environment stays in place.
                    throw new ArgumentException(nameof(prefix));
            }

            // These variables, where set, replace the chosen environment's addresses and client.
            Environment.ProductBaseAddress = System.Environment.GetEnvironmentVariable("GOTOPAYROLL_PRODUCT_ADDRESS") ?? Environment.ProductBaseAddress;
            Environment.AppsBaseAddress = System.Environment.GetEnvironmentVariable("GOTOPAYROLL_APPS_ADDRESS") ?? Environment.AppsBaseAddress;
            Environment.IdentityServerBaseAddress = System.Environment.GetEnvironmentVariable("GOTOPAYROLL_IDENTITY_ADDRESS") ?? Environment.IdentityServerBaseAddress;
            Environment.ClientID = System.Environment.GetEnvironmentVariable("GOTOPAYROLL_CLIENT_ID") ?? Environment.ClientID;
            Environment.ClientSecret = System.Environment.GetEnvironmentVariable("GOTOPAYROLL_CLIENT_SECRET") ?? Environment.ClientSecret;

            // A null argument keeps the preset's value, so passing only parallelItems leaves
            // Parallel at its default of true.
            Environment.Parallel = parallel ?? Environment.Parallel;
            Environment.ParallelItems = parallelItems ?? Environment.ParallelItems;

            // This is called only for its side effect: ToString writes each setting to the trace
            // under the "Configuration" category. The returned string is discarded.
            Environment.ToString();
        }

        /// <summary>
        /// Each factory returns a fresh instance, so overrides applied by one SetEnvironment call
        /// never carry into a later call.
        /// </summary>
        private static AppConfiguration Development()
            => new AppConfiguration
            {
                Group = "rosepeople-dv"
                ,ProductBaseAddress = "https://dv-people.product.example"
                ,AppsBaseAddress = "https://st-apps.platform.example"
                ,IdentityServerBaseAddress = "https://st.id.identity.example"
                ,ClientID = "<client-id>"
                ,ClientSecret = "<client-secret>"
            };

        private static AppConfiguration Staging()
            => new AppConfiguration
            {
                Group = "rosepeople-st"
                ,ProductBaseAddress = "https://st-people.product.example"
                ,AppsBaseAddress = "https://st-apps.platform.example"
                ,IdentityServerBaseAddress = "https://st.id.identity.example"
                ,ClientID = "<client-id>"
                ,ClientSecret = "<client-secret>"
            };

        private static AppConfiguration Production()
            => new AppConfiguration
            {
                Group = "rosepeople"
                ,ProductBaseAddress = "https://people.product.example"
                ,AppsBaseAddress = "https://apps.platform.example"
                ,IdentityServerBaseAddress = "https://id.identity.example"
                ,ClientID = "<client-id>"
                ,ClientSecret = "<client-secret>"
            };

        /// <summary>
        /// This logs instead of formatting. Each setting goes to the trace as its own line, and the
        /// returned value is only the default text from object.ToString.
        /// </summary>
        public override string ToString()
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(Group), Group), "Configuration");
            // With Parallel true and ParallelItems 5 the line reads "Parallel: True 5". With
            // Parallel false the count is left off.
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1} {2}", nameof(Parallel), Parallel, (Parallel ? ParallelItems.ToString() : "")), "Configuration");
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(RetryCount), RetryCount), "Configuration");
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(ProductBaseAddress), ProductBaseAddress), "Configuration");
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(AppsBaseAddress), AppsBaseAddress), "Configuration");
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(IdentityServerBaseAddress), IdentityServerBaseAddress), "Configuration");
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(ClientID), ClientID), "Configuration");
            // The secret's value is never written; a fixed mask text is logged in its place.
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", nameof(ClientSecret), "**** PROTECTED FIELD ****"), "Configuration");

            return base.ToString();
        }
    }
}
