// Stand-in for WMI's System.Management where Windows is missing: the Win32_Share table, kept in
// the text file that WMI_SHARE_FILE names (else win32_share.txt in the temp folder), one share a
// line: name, path, description, type, trustee name and access mask, split by tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal static class Win32Share
    {
        internal const string ClassName = "Win32_Share";

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("WMI_SHARE_FILE") ?? Path.Combine(Path.GetTempPath(), "win32_share.txt"); }
        }

        /// <returns>The shares in the file</returns>
        internal static List<ManagementObject> Load()
        {
            List<ManagementObject> shares = new List<ManagementObject>();

            foreach (string[] fields in ReadLines().Select(x => x.Split('\t')))
            {
                ManagementObject share = new ManagementObject();

                share["Name"] = fields[0];
                share["Path"] = fields[1];
                share["Description"] = fields[2];
                share["Caption"] = fields[2];
                share["Type"] = uint.Parse(fields[3]);
                shares.Add(share);
            }
            return shares;
        }

        /// <returns>24 for a missing folder, 22 for a name in use, 21 for an unknown trustee, else 0</returns>
        internal static uint Create(ManagementBaseObject inParameters)
        {
            string name = (string)inParameters["Name"];
            string path = (string)inParameters["Path"];

            if (!Directory.Exists(path))
                return 24;

            if (ReadLines().Any(x => IsNamed(x, name)))
                return 22;

            ManagementBaseObject securityDescriptor = (ManagementBaseObject)inParameters["Access"];
            ManagementBaseObject ace = ((ManagementBaseObject[])securityDescriptor["DACL"])[0];
            string trusteeName = (string)((ManagementBaseObject)ace["Trustee"])["Name"];

            if (string.IsNullOrEmpty(trusteeName) || !IsAccount(trusteeName))
                return 21;

            string[] fields = { name, path, (string)inParameters["Description"] ?? "", inParameters["Type"].ToString(), trusteeName, ace["AccessMask"].ToString() };

            File.AppendAllLines(FilePath, new[] { string.Join("\t", fields) });
            return 0;
        }

        /// <returns>0 when the share was removed, 25 when it is gone</returns>
        internal static uint Delete(string name)
        {
            List<string> lines = ReadLines();
            int removed = lines.RemoveAll(x => IsNamed(x, name));

            File.WriteAllLines(FilePath, lines);
            return removed > 0 ? 0u : 25u;
        }

        //-------------------------

        private static List<string> ReadLines()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(x => x.Length > 0).ToList() : new List<string>();
        }

        private static bool IsNamed(string line, string name)
        {
            return string.Equals(line.Split('\t')[0], name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Resolves a trustee name against this machine's groups and users</summary>
        private static bool IsAccount(string name)
        {
            return new[] { "/etc/group", "/etc/passwd" }.Where(File.Exists)
                .SelectMany(x => File.ReadLines(x))
                .Any(x => string.Equals(x.Split(':')[0], name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
