/*
 * Builds compiled-help links for report variable topics: a lazily created single instance caches
 * the path of repvars.chm in the entry assembly's folder, and GetHtmlLink joins that path with a
 * topic into an mk:@MSITStore URL.
 */
using System;
using System.Reflection;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// Helper class to handle ReportVariable help
    /// </summary>
    public class ReportVariableHelpManager
    {
        /// <summary>
        /// Used by ReportObjectDescription as the default help topic.
        /// </summary>
        public const int InvalidHelpTopicId = -1;

        private string m_HelpFilePathName = null;

        private string HelpFilePathName
        {
            get
            {
                if (string.IsNullOrEmpty(m_HelpFilePathName))
                {
                    // The location is cut at the last backslash, so "C:\App\run.exe" gives
                    // "C:\App\repvars.chm"; with no backslash, or one only at index 0, the whole
                    // location is kept.
                    string strPath = Assembly.GetEntryAssembly().Location;
                    int n = strPath.LastIndexOf('\\');
                    if (n > 0)
                    {
                        strPath = strPath.Substring(0, n);
                    }
                    m_HelpFilePathName = strPath + "\\repvars.chm";
                }
                return m_HelpFilePathName;
            }
        }

        private static ReportVariableHelpManager s_This = null;

        private ReportVariableHelpManager() { }

        private static ReportVariableHelpManager This
        {
            get
            {
                if (s_This == null)
                {
                    s_This = new ReportVariableHelpManager();
                }
                return s_This;
            }
        }

        public static string GetHtmlLink(string helpLink)
        {
            if (string.IsNullOrEmpty(helpLink))
            {
                return string.Empty;
            }

            // Colons become path separators, so topic "a:b" ends in "::/a/b.html".
            string str = helpLink.Replace(':', '/');
            return @"mk:@MSITStore:" + This.HelpFilePathName + @"::/" + str + @".html";
        }
    }
}
