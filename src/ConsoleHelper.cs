/*
 * Writes timestamped, labelled messages to the trace output, filtered by one process-wide level.
 * Each public method compares the shared TraceLevel with its own severity and, when allowed,
 * passes the text to WriteLine with a color and a category label.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using System;
    using System.Diagnostics;

    public static class ConsoleHelper
    {
        /// <summary>
        /// Shared by all callers. The default Info lets errors, warnings and information through
        /// but drops WriteTrace output. Off drops everything because it is the lowest level.
        /// </summary>
        public static TraceLevel TraceLevel { get; set; } = TraceLevel.Info;

        /// <summary>
        /// The console color is changed only around the trace call and then restored. The category
        /// combines the time and the label, for example "14:05:09  WARNING".
        /// </summary>
        private static void WriteLine(object value, System.ConsoleColor foregroundColor = System.ConsoleColor.DarkGray, string category = "DEBUG")
        {
            var previousColor = Console.ForegroundColor;
            Console.ForegroundColor = foregroundColor;
            Trace.WriteLine(value, string.Format("{0}  {1}", DateTime.Now.ToString("HH:mm:ss"), category));
            Console.ForegroundColor = previousColor;
        }

        public static void WriteWarning(string value)
        {
            if (TraceLevel >= TraceLevel.Warning)
            {
                WriteLine(value, ConsoleColor.DarkYellow, "WARNING");
            }
        }

        public static void WriteError(string value)
        {
            if (TraceLevel >= TraceLevel.Error)
            {
                WriteLine(value, ConsoleColor.Red, "ERROR");
            }
        }

        public static void WriteInformation(string value)
        {
            if (TraceLevel >= TraceLevel.Info)
            {
                WriteLine(value, ConsoleColor.White, "INFORMATION");
            }
        }

        public static void WriteTrace(string value)
        {
            // Verbose is the highest level, so trace messages appear only when TraceLevel is set
            // to Verbose.
            if (TraceLevel >= TraceLevel.Verbose)
            {
                WriteLine(value, ConsoleColor.DarkGray, "TRACE");
            }
        }
    }
}
