/*
 * Runs a console tool that creates, checks for or deletes a disk share through the WMI Win32_Share
 * class, or stores a folder path for atusces.txt in the registry. Main parses the command line
 * with Arguments, picks a branch by the Action value and calls one helper. The helper's int result
 * becomes the process exit code. For create, delete and the path change, ConsoleOutput turns a
 * nonzero result into a German message. Helpers throw ArgumentNullException on blank input before
 * their own try blocks, so Main's catch turns that into -1, while WMI exceptions inside
 * ShareFolder and DeleteShare come back as 8.
 */
using Ixtelix.Core;
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Management;

namespace FolderShare
{
    /// <summary>
    /// Operation chosen by the A or Action argument. None, and any value without a case in Main,
    /// ends in the default branch with exit code -2.
    /// </summary>
    public enum Action
    {
        None = 0,
        /// <summary>The create</summary>
        Create = 1,
        /// <summary>The delete</summary>
        Delete = 2,
        /// <summary>The exists</summary>
        Exists = 3,
        /// <summary>The ces path</summary>
        CesPath = 4
    }

    /// <summary>
    /// Holds the entry point and the share and registry helpers it dispatches to; every member is
    /// static.
    /// </summary>
    [Microsoft.VisualBasic.CompilerServices.StandardModule]
    internal sealed class MainModule
    {
        /// <summary>
        /// Exit codes: -1 for invalid arguments or any caught exception, -2 for an unknown action,
        /// 0 or 1 from Exists, otherwise the code returned by the chosen helper.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            Console.Title = "Folder share";
            Console.WriteLine(HelperFunctions.GetAppInfo());

            Arguments arguments;

            int returnCode;
            Action action;
            string folderPath, shareName;

            //-------------------------

            arguments = new Arguments(args);

            // Invalid arguments stop the run before any action is read; the log text lists them
            // and -1 is returned.
            if (arguments.HasInvalidArgs)
            {
                Console.WriteLine(arguments.GetInvalidArgsLogText());
                return -1;
            }
            else
            {
                Console.WriteLine(arguments.GetArgsLogText());

                // The argument getters also run inside this try, so an exception from them or from
                // a helper's blank-input check becomes -1 below.
                try
                {
                    action = arguments.Action;

                    switch (action)
                    {
                        case Action.Create:
                            {
                                folderPath = arguments.FolderPath;
                                shareName = arguments.ShareName;

                                // Description and Grant are passed through unchanged; Grant
                                // becomes the trustee name of the share's single access entry.
                                returnCode = ShareFolder(folderPath, shareName, arguments.Desc, arguments.Grant);

                                if (returnCode == 0)
                                    Console.WriteLine(string.Format("Der Ordner \"{0}\" wurde mit dem Namen {1} erfolgreich freigegeben.", folderPath, shareName));
                                else
                                    ConsoleOutput(returnCode);
                                break;
                            }

                        case Action.Exists:
                            {
                                shareName = arguments.ShareName;

                                // Exists maps presence to 0 and absence to 1 and never calls
                                // ConsoleOutput; the name match ignores case.
                                if (ExistsShare(shareName))
                                {
                                    returnCode = 0;

                                    Console.WriteLine(string.Format("Die Freigabe \"{0}\" ist bereits vorhanden.", shareName));
                                }
                                else
                                {
                                    returnCode = 1;

                                    Console.WriteLine(string.Format("Die Freigabe \"{0}\" konnte nicht gefunden werden.", shareName));
                                }
                                break;
                            }

                        case Action.Delete:
                            {
                                shareName = arguments.ShareName;

                                // Gives 1 when no disk share has this name, the WMI Delete result
                                // when one does, and 8 on a WMI exception.
                                returnCode = DeleteShare(shareName);

                                if (returnCode == 0)
                                    Console.WriteLine(string.Format("Die Freigabe \"{0}\" wurde erfolgreich gelöscht.", shareName));
                                else
                                    ConsoleOutput(returnCode);
                                break;
                            }

                        case Action.CesPath:
                            {
                                // The positional FolderPath argument is reused as the new
                                // directory; a trailing atusces.txt is accepted and trimmed by the
                                // helper.
                                string newPath = arguments.FolderPath;

                                returnCode = ChangeCesPath(newPath);

                                if (returnCode == 0)
                                    Console.WriteLine(string.Format("Der Pfad \"{0}\" zur atusces.txt wurde erfolgreich geändert.", newPath));
                                else
                                    ConsoleOutput(returnCode);
                                break;
                            }

                        default:
                            // -2 is used only here, so it separates a bad action from argument
                            // errors and exceptions, which give -1.
                            returnCode = -2;
                            Console.WriteLine("Ungültige Action");
                            break;
                    }
                }

                //-------------------------

                catch (Exception ex)
                {
                    // Also catches the ArgumentNullException thrown by ShareFolder, ExistsShare,
                    // DeleteShare and ChangeCesPath for blank names or paths.
                    returnCode = -1;
                    Console.WriteLine("Error: " + ex.ToLogString());
                }

                return returnCode;
            }
        }

        //---------------

        /**
       * 0     SuccessShare Succeeded
       * 2     Access denied
       * 8     Unknown failure
       * 9     Invalid name
       * 10    Invalid level
       * 21    Invalid parameter
       * 22    Duplicate share
       * 23    Redirected path
       * 24    Unknown device or directory
       * 25    Net name not found
       * 26    Sonstige Fehler
       * */
        private static void ConsoleOutput(int code)
        {
            // Codes 1 and 11 are not WMI values. Delete gives 1 when no share matches.
            // ChangeCesPath gives 11 when the folder is missing.
            // Codes 3 to 7 and any unknown code print nothing.
            switch (code)
            {
                // Not reached from Main, since each caller prints its own success line and calls
                // this only for nonzero codes.
                case 0:
                    Console.WriteLine("Status 0: Erfolgreich");
                    break;
                case 1:
                    Console.WriteLine("Status 1: Freigabe nicht Vorhanden");
                    break;
                case 2:
                    Console.WriteLine("Status 2: Zugriff verweigert");
                    break;
                case 8:
                    Console.WriteLine("Status 8: Unbekannter Fehler");
                    break;
                case 9:
                    Console.WriteLine("Status 9: Ungültiger Name");
                    break;
                case 10:
                    Console.WriteLine("Status 10: Ungültige Ebene");
                    break;
                case 11:
                    Console.WriteLine("Pfad konnte nicht gefunden werden");
                    break;
                case 21:
                    Console.WriteLine("Status 21: Ungültiger Parameter");
                    break;
                case 22:
                    Console.WriteLine("Status 22: Doppelte Freigabe ");
                    break;
                case 23:
                    Console.WriteLine("Status 23: Umgeleiteter Pfad");
                    break;
                case 24:
                    Console.WriteLine("Status 24: Unbekanntes Gerät oder Verzeichnis");
                    break;
                case 25:
                    Console.WriteLine("Status 25: Netzname nicht gefunden");
                    break;
                case 26:
                    Console.WriteLine("Status 26: Sonstige");
                    break;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    break;
                default:
                    break;
            }
        }

        /// <returns>int returnValue</returns>
        // http://msdn.microsoft.com/en-us/library/aa389398%28v=VS.85%29.aspx
        // http://msdn.microsoft.com/en-us/library/4Tfw0lyA%28v=VS.100%29.aspx
        private static int ShareFolder(string folderPath, string shareName, string shareDescription, string ADGroupName)
        {
            // Blank folder or share names throw before the try, so they reach Main's catch and
            // give -1 rather than a WMI code.
            if (string.IsNullOrWhiteSpace(folderPath))
                throw new ArgumentNullException(nameof(folderPath));

            if (string.IsNullOrWhiteSpace(shareName))
                throw new ArgumentNullException(nameof(shareName));

            int returnValue;

            try
            {
                // GetMethodParameters returns the input object of Create; its properties are
                // filled below and then passed to InvokeMethod.
                ManagementClass managementClass = new ManagementClass("Win32_Share");

                // http://msdn.microsoft.com/en-us/library/windows/desktop/aa389526%28v=vs.85%29.aspx
                ManagementBaseObject managementBaseObject = managementClass.GetMethodParameters("Create");

                managementBaseObject["Description"] = shareDescription;
                managementBaseObject["Name"] = shareName;
                managementBaseObject["Path"] = folderPath;
                managementBaseObject["Type"] = 0; // 0 = Diskdrive

                //-------------------------

                // http://msdn.microsoft.com/en-us/library/windows/desktop/aa394507%28v=vs.85%29.aspx
                ManagementClass trustee = new ManagementClass("Win32_Trustee");

                // The trustee is identified by name only; Domain and SID are set to null.
                trustee["Name"] = ADGroupName;
                trustee["Domain"] = null;
                trustee["SID"] = null;

                // http://msdn.microsoft.com/en-us/library/windows/desktop/aa387297%28v=vs.85%29.aspx
                ManagementClass accessControlEntry = new ManagementClass("Win32_Ace");

                accessControlEntry["AccessMask"] = 2032127;
                accessControlEntry["AceFlags"] = 3;
                accessControlEntry["AceType"] = 0;  // allow access
                // The trustee object is nested in the entry, and the entry is nested in the
                // descriptor, before the descriptor goes into the Create parameters.
                accessControlEntry["Trustee"] = trustee;

                // http://msdn.microsoft.com/en-us/library/windows/desktop/aa390822%28v=vs.85%29.aspx
                ManagementClass securityDescriptor = new ManagementClass("Win32_SecurityDescriptor");

                securityDescriptor["ControlFlags"] = 4;
                // The DACL holds just this one entry.
                securityDescriptor["DACL"] = new ManagementBaseObject[] { accessControlEntry };

                // The descriptor is attached as the Access parameter of Create.
                managementBaseObject["Access"] = securityDescriptor;

                //-------------------------

                returnValue = Convert.ToInt32(managementClass.InvokeMethod("Create", managementBaseObject, null)["ReturnValue"]);
            }
            catch (Exception ex)
            {
                // Any exception in building or invoking Create is printed and mapped to 8, which
                // ConsoleOutput shows as an unknown failure.
                returnValue = 8;
                Console.WriteLine("Error: " + ex.ToLogString());
            }
            return returnValue;
        }

        /// <returns>bool existsValue</returns>
        private static bool ExistsShare(string shareName)
        {
            // A blank name throws here, and Main turns it into -1 instead of the 1 used for a
            // missing share.
            if (string.IsNullOrWhiteSpace(shareName))
                throw new ArgumentNullException(nameof(shareName));

            // Compares each disk share name with current-culture, case-insensitive equality, so
            // "Data" matches a share named "DATA".
            return GetSharedFolders().Exists(x => string.Equals(x, shareName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <returns>System.Collections.Generic.List&lt;String&gt;</returns>
        private static List<string> GetSharedFolders()
        {
            List<string> sharedFolderList = new List<string>();

            // Type 0 in the query limits results to disk shares, the same filter DeleteShare uses.
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("select * from win32_share where type = 0");

            // nur fuer die syntax von managementClass (also was man genau suchen kann)
            ManagementClass managementClass = new ManagementClass("Win32_Share");

            foreach (ManagementObject mo in managementObjectSearcher.Get())
            {
                // Win32_Share.Name, Win32_Share.Path, Win32_Share.Caption
                string name = mo["Name"].ToString(); // Freigabename
                mo["Path"].ToString(); // Vollständiger Pfad
                mo["Caption"].ToString(); // Beschreibung

                // Only the Name of each result is collected; the list is empty when no disk share
                // exists.
                sharedFolderList.Add(name);
            }

            return sharedFolderList;
        }

        /// <returns>int errorCode</returns>
        /// <exception cref="ArgumentNullException">shareName</exception>
        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa393845%28v=vs.85%29.aspx
        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa390438%28v=vs.85%29.aspx
        private static int DeleteShare(string shareName)
        {
            // A blank name throws before the try, so Main reports -1 rather than 1 or 8.
            if (string.IsNullOrWhiteSpace(shareName))
                throw new ArgumentNullException(nameof(shareName));

            int returnValue;

            try
            {
                // This stays 1 when no type-0 share matches the name, and that becomes the return
                // value.
                int errorCode = 1;

                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("select * from win32_share where type = 0");

                // Stops at the first case-insensitive match and returns that share's Delete result
                // at once, skipping the assignment below.
                foreach (ManagementObject mo in managementObjectSearcher.Get())
                {
                    string name = mo["Name"].ToString(); // Freigabename

                    if (string.Equals(name, shareName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        errorCode = Convert.ToInt32(mo.InvokeMethod("Delete", null, null)["ReturnValue"]);
                        return errorCode;
                    }
                }
                returnValue = errorCode;
            }
            catch (Exception ex)
            {
                // Exceptions from the query or from Delete become 8.
                returnValue = 8;
                Console.WriteLine("Error: " + ex.ToLogString());
            }
            return returnValue;
        }

        /// <summary>Changes path of ces directory</summary>
        /// <returns>int</returns>
        private static int ChangeCesPath(string newPath)
        {
            // A blank path throws before the try, so Main returns -1 for it.
            if (string.IsNullOrWhiteSpace(newPath))
                throw new ArgumentNullException(nameof(newPath));

            int returnValue;

            try
            {
                // Remove the atusces.txt if it is at the end, because we don't need it
                if (newPath.EndsWith("\\atusces.txt"))
                    newPath = newPath.Substring(0, newPath.Length - "\\atusces.txt".Length);

                // Example: "C:\Data\atusces.txt" is trimmed to "C:\Data"; if that folder exists,
                // the registry gets "C:\Data\atusces.txt", otherwise 11 is returned and nothing is
                // written. EndsWith here is case-sensitive, so a file name in other casing is not
                // trimmed, and the existence check then runs on the file path and returns false.
                if (System.IO.Directory.Exists(newPath) == false)
                {
                    returnValue = 11;
                }
                else
                {
                    // A 64-bit process writes under the Wow6432Node branch, and a 32-bit process
                    // writes directly under SOFTWARE.
                    string key = Environment.Is64BitProcess ? @"SOFTWARE\Wow6432Node\IXTELIX\CES" : @"SOFTWARE\IXTELIX\CES";

                    // CreateSubKey opens the key for writing and creates it when missing; lacking
                    // rights under LocalMachine throws, which the catch turns into -1.
                    using (RegistryKey regKey = My.MyProject.Computer.Registry.LocalMachine.CreateSubKey(key, true))
                    {
                        // The value Cespfad stores the full file path, with atusces.txt appended
                        // again by Path.Combine.
                        regKey.SetValue("Cespfad", System.IO.Path.Combine(newPath, "atusces.txt"), RegistryValueKind.String);
                        returnValue = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the WMI helpers, failures here return -1, for which ConsoleOutput has no
                // text, so only the Error line is shown.
                returnValue = -1;
                Console.WriteLine("Error: " + ex.ToLogString());
            }
            return returnValue;
        }
    }
}
