/*
 * Collects general helpers for product lines, parallel work, lists, copies, dates and numbers.
 * These include a product-line-to-platform number mapping, bounded parallel iteration, list
 * chunking, XML-based deep copies, and date and rounding routines for payroll periods, including a
 * 30-day month count. The methods are independent except DeepClone, which relies on the two
 * private serialization helpers.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using Ixriren.HumanResources.GotoPayroll.Entities.Enums;
    using Engines;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;

    public static class Extensions
    {
        /// <summary>
        /// Only lpPublic and lpEvolution get explicit numbers (0 and 3). Every other product line
        /// maps to its own underlying enum value.
        /// </summary>
        public static int ToIntPlatFormType(this LinhaProdutos linha)
        {
            switch (linha)
            {
                case LinhaProdutos.lpPublic:
                    return 0;

                case LinhaProdutos.lpEvolution:
                    return 3;

                default:
                    return (int)linha;
            }
        }

        /// <summary>
        /// Splits the source into dop partitions and runs each one on the thread pool, awaiting
        /// body for one item at a time, so at most dop bodies run at once. The returned task
        /// completes when every partition is done. It faults if any body throws, while the other
        /// partitions keep running.
        /// </summary>
        public static Task ForEachAsync<T>(this IEnumerable<T> source, int dop, Func<T, Task> body)
        {
            IEnumerable<Task> partitions =
                from partition in Partitioner.Create(source).GetPartitions(dop)
                select Task.Run(async delegate
                {
                    using (partition)
                    {
                        while (partition.MoveNext())
                        {
                            await body(partition.Current);
                        }
                    }
                });

            return Task.WhenAll(partitions);
        }

        public static IEnumerable<IEnumerable<T>> Partition<T>(
            this IList<T> source, int size)
        {
            // A size below 2 yields the whole list as one chunk rather than single items.
            if (size < 2)
            {
                yield return source;
                yield break;
            }

            if (source.Count <= size)
            {
                yield return source;
                yield break;
            }

            // For example, 12 items with size 5 give Ceiling(2.4) = 3 chunks of 5, 5 and 2. Each
            // chunk is a lazy Skip/Take over the list, so it reflects the list as it is when
            // enumerated.
            for (int i = 0; i < Math.Ceiling(source.Count / (Double)size); i++)
            {
                yield return source.Skip(size * i).Take(size);
            }
        }

        /// <summary>
        /// Copies by serializing to XML and reading the result back. T must therefore be
        /// serializable by XmlSerializer, and only its public read-write members survive the copy.
        /// </summary>
        public static T DeepClone<T>(this T a)
        {
            return DeserializeData<T>(SerializeData<T>(a));
        }

        #region Private Methods

        private static string SerializeData<T>(T data)
        {
            StringBuilder builder = new StringBuilder();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter output = new StringWriter(builder);
            serializer.Serialize(output, data);

            return builder.ToString();
        }

        private static T DeserializeData<T>(string dataXML)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(dataXML);
            XmlNodeReader reader = new XmlNodeReader(xmlDocument.DocumentElement);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(reader);
        }

        #endregion Private Methods

        #region Data Extensions

        /// <summary>
        /// The OLE Automation zero date, which IsEmpty treats as an unset date, as it does
        /// DateTime.MinValue.
        /// </summary>
        private static readonly DateTime emptyDate = DateTime.FromOADate(0);

        public static bool InList<T>(T ValueToSearch, params T[] Values)
        {
            return Values.Contains(ValueToSearch);
        }

        internal static bool IsEmpty(this DateTime value)
        {
            if ((value == emptyDate) || (value == DateTime.MinValue) || (value == Convert.ToDateTime(null)))
            {
                return true;
            }

            return false;
        }

        internal static string ToSql(this DateTime value)
        {
            // Formats month first, then day, then the four-digit year.
            return value.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// Steps back Day - 1 days, so the time of day is kept. EndOfMonth, by contrast, returns
        /// midnight of the last day.
        /// </summary>
        internal static DateTime FirstDayOfMonth(this DateTime value)
        {
            return value.AddDays(1 - value.Day);
        }

        public static T EnumFromInt<T>(int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        public static DateTime EndOfMonth(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, DateTime.DaysInMonth(value.Year, value.Month));
        }

        public static DateTime Max(DateTime x, DateTime y)
        {
            // When the values are equal, y is returned.
            return Comparer<DateTime>.Default.Compare(x, y) > 0 ? x : y;
        }

        /// <summary>
        /// Rounds half away from zero to NCasas decimal places. NaN and infinities pass through
        /// unchanged.
        /// </summary>
        public static double Arredonda(this double Valor, int NCasas)
        {
            if ((double.IsNaN(Valor) || double.IsInfinity(Valor)))
            {
                return Valor;
            }

            int Sinal = Valor < 0 ? -1 : 1;
            Valor = Math.Abs(Valor);
            double fator = Math.Pow(10, NCasas);
            double inverso = Math.Pow(10, -NCasas);

            // Adding 0.5 before Floor rounds the magnitude half up. For example, -2.5 with 0
            // places gives scaled 3.0 and whole 3, and restoring the sign gives -3.
            double scaled = Valor * fator + 0.5;
            double whole = Math.Floor(scaled);
            Valor = whole * inverso;

            // A fraction above 0.999 is taken as representation error just short of the next whole
            // step, so the value is rounded up to that step.
            if (scaled - whole > 0.999)
                Valor = (whole + 1) * inverso;

            // Passing through decimal keeps about 15 significant digits, dropping noise left by
            // multiplying by the inverse power of ten.
            return (double)(decimal)(Sinal * Valor);
        }

        /// <summary>
        /// Counts the days from inicio to fim inclusive but skips every 31st, so a whole 31-day
        /// month gives 30 and a whole 28-day month gives 28. An end before the start gives 0.
        /// </summary>
        public static int DaDuracaoPeriodo30(DateTime inicio, DateTime fim)
        {
            var duracao = 0;

            for (DateTime i = inicio; i <= fim; i = i.AddDays(1.0))
            {
                if (i.Day != 31)
                    duracao++;
            }
            return duracao;
        }

        /// <summary>
        /// A duration equal to the month's length counts as a full 30-day month, for example 28 in
        /// a 28-day February. Any other duration is returned unchanged.
        /// </summary>
        public static double FixDuracao(int ano, int mes, double duracao) => (DateTime.DaysInMonth(ano, mes) == duracao) ? 30 : duracao;

        private static readonly DateTime Fev282021 = new DateTime(2021, 2, 28);

        /// <summary>
        /// Durations of 30 or more are capped at 30. When both bounds are dates and the period
        /// spans Fev282021, a duration of 28 or less gains 2 days and one up to 29 gains 1, with
        /// infoText set to a note. For example, 20 days across that date returns 22. In every other
        /// case infoText stays null.
        /// </summary>
        public static double FixDuracaoFev(object inicio, object fim, double duracao, out string infoText)
        {
            infoText = null;

            if (duracao >= 30)
            {
                return 30;
            }

            // Bounds of any other type, including null, skip the adjustment and return duracao as
            // given.
            if (inicio is DateTime inicioData && fim is DateTime fimData)
            {
                if (inicioData <= Fev282021
                    && fimData >= Fev282021)
                {
                    var valor = 0;

                    if (duracao <= 28)
                    {
                        valor = 2;
                        infoText = "Foram considerados 2 dias extra por incluir o 28 de Fevereiro.";
                    }
                    else if (duracao <= 29)
                    {
                        valor = 1;
                        infoText = "Foi considerado 1 dia extra por incluir o 28 de Fevereiro.";
                    }

                    return duracao + valor;
                }
            }

            return duracao;
        }

        #endregion Data Extensions
    }
}
