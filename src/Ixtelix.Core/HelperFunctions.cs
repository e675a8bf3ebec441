/*
 * Builds text for the program's log: a caption made from the assembly's title attribute and
 * version, and one line that chains an exception with all of its inner exceptions.
 */
using System;
using System.Reflection;
using System.Text;

namespace Ixtelix.Core
{
    /// <summary>Allgemeine Hilfsfunktionen</summary>
    public static class HelperFunctions
    {
        /// <returns>Titel und Version des Programms aus seiner Assembly</returns>
        public static string GetAppInfo()
        {
            Assembly assembly = typeof(HelperFunctions).Assembly;

            // The assembly must carry an AssemblyTitleAttribute, because GetCustomAttribute
            // returns null when it is absent.
            return string.Format("{0} {1}", assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title, assembly.GetName().Version);
        }

        /// <returns>Typ und Meldung der Exception und ihrer inneren Exceptions</returns>
        public static string ToLogString(this Exception ex)
        {
            StringBuilder text = new StringBuilder();

            for (Exception current = ex; current != null; current = current.InnerException)
            {
                // The separator goes only between entries, so an exception with one inner
                // exception gives "A: m ---> B: n".
                if (current != ex)
                    text.Append(" ---> ");
                text.Append(current.GetType().FullName).Append(": ").Append(current.Message);
            }
            return text.ToString();
        }
    }
}
