using System;

using Ixtelix.Core;

namespace FolderShare
{
    /// <summary>Kapselt Command-Line Parameter sowie andere Kommandoargumente für die Applikation</summary>
    public class Arguments : CmdArgsAnalyzer
    {

        /// <summary>Konstruktor</summary>
        /// <param name="args">String-Feld</param>
        public Arguments(string[] args) : base(new string[] { "A", "Action", "N", "Name", "Grant", "Desc" })
        {
            // Only the listed names are recognised as named arguments. FolderPath is read by
            // position (index 1), so the folder path is given as a bare value and not as a switch.
            AnalyzeArgs(args);
        }

        /// <value>The action.</value>
        public Action Action { get { return GetArgEnumValue<Action>(new string[] { "A", "Action" }); } }

        /// <value>The name of the share.</value>
        public string ShareName { get { return GetArgValue<string>(new string[] { "N", "Name" }); } }

        /// <value>The folder path.</value>
        public string FolderPath { get { return GetArgValue<string>(1); } }

        /// <value>The grant.</value>
        public string Grant { get { return GetArgValue<string>("Grant"); } }

        /// <value>The desc.</value>
        public string Desc { get { return GetArgValue<string>("Desc"); } }
    }
}
