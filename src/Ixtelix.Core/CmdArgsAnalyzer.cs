using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ixtelix.Core
{
    /// <summary>Zerlegt die Command-Line Parameter in benannte Argumente (/Name:Wert oder -Name:Wert) und Werte nach Position</summary>
    public class CmdArgsAnalyzer
    {
        private static readonly Regex NamedArgPattern = new Regex(@"^[/-](\w+):(.*)$", RegexOptions.Singleline);

        private readonly string[] allowedNames;
        private readonly Dictionary<string, string> namedArgs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly SortedDictionary<int, string> positionalArgs = new SortedDictionary<int, string>();
        private readonly List<string> invalidArgs = new List<string>();

        /// <summary>Konstruktor</summary>
        /// <param name="names">Die erlaubten Namen der benannten Argumente (Groß-/Kleinschreibung egal)</param>
        public CmdArgsAnalyzer(string[] names)
        {
            allowedNames = names;
        }

        /// <value>True, wenn ein benanntes Argument nicht erlaubt ist.</value>
        public bool HasInvalidArgs { get { return invalidArgs.Count > 0; } }

        /// <summary>Liest die Argumente ein; jedes andere Token als /Name:Wert bleibt ein Wert unter seiner Position</summary>
        /// <param name="args">String-Feld</param>
        public void AnalyzeArgs(string[] args)
        {
            for (int index = 0; index < args.Length; index++)
            {
                Match match = NamedArgPattern.Match(args[index]);

                if (!match.Success)
                    positionalArgs[index] = args[index];
                else if (allowedNames.Contains(match.Groups[1].Value, StringComparer.OrdinalIgnoreCase))
                    namedArgs[match.Groups[1].Value] = match.Groups[2].Value;
                else
                    invalidArgs.Add(args[index]);
            }
        }

        /// <returns>Text mit den ungültigen Argumenten</returns>
        public string GetInvalidArgsLogText()
        {
            return "Ungültige Argumente: " + string.Join(", ", invalidArgs);
        }

        /// <returns>Text mit den erkannten Argumenten</returns>
        public string GetArgsLogText()
        {
            IEnumerable<string> named = namedArgs.Select(x => string.Format("{0} = \"{1}\"", x.Key, x.Value));
            IEnumerable<string> positional = positionalArgs.Select(x => string.Format("Position {0} = \"{1}\"", x.Key, x.Value));

            return "Argumente: " + string.Join(", ", named.Concat(positional));
        }

        /// <returns>Der Wert des benannten Arguments, default(T) wenn es fehlt</returns>
        public T GetArgValue<T>(string name)
        {
            return GetArgValue<T>(new string[] { name });
        }

        /// <returns>Der Wert des ersten angegebenen Namens, default(T) wenn keiner angegeben ist</returns>
        public T GetArgValue<T>(string[] names)
        {
            string value = names.Where(x => namedArgs.ContainsKey(x)).Select(x => namedArgs[x]).FirstOrDefault();

            return ConvertValue<T>(value);
        }

        /// <returns>Der Wert an der Position, default(T) wenn dort keiner steht</returns>
        public T GetArgValue<T>(int index)
        {
            string value;

            positionalArgs.TryGetValue(index, out value);
            return ConvertValue<T>(value);
        }

        /// <returns>Der Name aus Enum T (Groß-/Kleinschreibung egal), default(T) wenn er fehlt oder unbekannt ist</returns>
        public T GetArgEnumValue<T>(string[] names) where T : struct
        {
            string value = GetArgValue<string>(names);
            string name = Enum.GetNames(typeof(T)).FirstOrDefault(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));

            return name == null ? default(T) : (T)Enum.Parse(typeof(T), name);
        }

        //-------------------------

        private static T ConvertValue<T>(string value)
        {
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
