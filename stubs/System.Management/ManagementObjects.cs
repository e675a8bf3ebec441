// Stand-in for WMI's System.Management where Windows is missing: only the members FolderShare
// calls, with Win32_Share kept in a text file by Win32Share.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>A WMI object: its properties by name, ignoring case</summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <value>The property's value, null when it is not set.</value>
        public object this[string propertyName]
        {
            get
            {
                object value;

                properties.TryGetValue(propertyName, out value);
                return value;
            }
            set { properties[propertyName] = value; }
        }
    }

    /// <summary>A WMI object whose methods can be called</summary>
    public class ManagementObject : ManagementBaseObject
    {
        /// <returns>The out parameters, with ReturnValue</returns>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            ManagementBaseObject outParameters = new ManagementBaseObject();

            switch (methodName)
            {
                case "Create":
                    outParameters["ReturnValue"] = Win32Share.Create(inParameters);
                    break;
                case "Delete":
                    outParameters["ReturnValue"] = Win32Share.Delete((string)this["Name"]);
                    break;
                default:
                    throw new NotSupportedException(methodName);
            }
            return outParameters;
        }
    }

    /// <summary>A WMI class, such as Win32_Share</summary>
    public class ManagementClass : ManagementObject
    {
        /// <param name="path">The class name; the stand-in knows only Win32_Share</param>
        public ManagementClass(string path)
        {
        }

        /// <returns>An empty object for the method's in parameters</returns>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }
    }

    /// <summary>Options of InvokeMethod; the stand-in uses none</summary>
    public class InvokeMethodOptions
    {
    }

    /// <summary>Runs a query "select * from &lt;class&gt; [where &lt;property&gt; = &lt;value&gt;]"</summary>
    public class ManagementObjectSearcher
    {
        private static readonly Regex QueryPattern = new Regex(@"\bfrom\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*'?([^']*?)'?)?\s*$", RegexOptions.IgnoreCase);

        private readonly string query;

        /// <param name="queryString">The WQL query</param>
        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <returns>The objects that match the query</returns>
        public ManagementObjectCollection Get()
        {
            Match match = QueryPattern.Match(query);

            if (!match.Success || !string.Equals(match.Groups[1].Value, Win32Share.ClassName, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(query);

            IEnumerable<ManagementObject> shares = Win32Share.Load();

            if (match.Groups[2].Success)
                shares = shares.Where(x => string.Equals(Convert.ToString(x[match.Groups[2].Value], CultureInfo.InvariantCulture), match.Groups[3].Value, StringComparison.OrdinalIgnoreCase));

            return new ManagementObjectCollection(shares.ToList());
        }
    }

    /// <summary>The result of a query</summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        /// <returns>An enumerator over the objects</returns>
        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }
}
