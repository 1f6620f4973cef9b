using System;
using System.IO;
using System.Reflection;

namespace Mivotor.Common.Utilities
{
    public static class AssemblyHelper
    {
        /// <summary>The company named by this library's AssemblyCompany attribute.</summary>
        public static string Company
        {
            get { return typeof(AssemblyHelper).Assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company; }
        }

        /// <summary>The folder the installed libraries are loaded from.</summary>
        public static string InstallationPath
        {
            get { return Path.GetDirectoryName(typeof(AssemblyHelper).Assembly.Location); }
        }
    }
}
