/*
 * Stores single user settings as XML files, one per section and name, written with CmDataWriter
 * and read back with CmDataReader. Both Try methods turn the listed I/O, access, XML and
 * serialization failures into a false result; other exceptions propagate. The folder is looked up
 * again on each call, so a changed environment variable applies to later calls.
 */
using System;
using System.IO;
using System.Xml;
using Mivotor.Common.Serialization;

namespace Mivotor.Common.Configuration
{
    /// <summary>
    /// The user's settings: each value is kept as CmData in a file per section and name under the
    /// user's local application data folder (the folder MIVOTOR_USER_SETTINGS names, where set).
    /// </summary>
    public static class CmConfiguration
    {
        private static string SettingsFolder
        {
            get
            {
                // An unset or empty variable falls back to the default folder.
                string folder = Environment.GetEnvironmentVariable("MIVOTOR_USER_SETTINGS");
                return String.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mivotor", "UserSettings")
                    : folder;
            }
        }

        private static string SettingFile(string section, string name)
        {
            // Section and name are joined with a dot, so section "a.b" with name "c" and section
            // "a" with name "b.c" both map to a.b.c.xml.
            return Path.Combine(SettingsFolder, section + "." + name + ".xml");
        }

        public static bool TryWriteUserSetting(string section, string name, object value)
        {
            try
            {
                var writer = new CmDataWriter();
                writer.Target.WriteObject(name, value);
                // Runs only after the value has been serialized, so a value that cannot be written
                // leaves no folder behind.
                Directory.CreateDirectory(SettingsFolder);
                writer.XmlDocument.Save(SettingFile(section, name));
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Runtime.Serialization.SerializationException)
            {
                return false;
            }
        }

        public static bool TryReadUserSetting<T>(string section, string name, out T value)
        {
            // value is default(T) whenever the method returns false.
            value = default(T);
            string file = SettingFile(section, name);
            // A missing file returns false without raising an exception.
            if (!File.Exists(file))
                return false;
            try
            {
                var document = new XmlDocument();
                document.Load(file);
                value = new CmDataReader(document, null).Source.ReadKnownObject<T>(name);
                return true;
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is System.Runtime.Serialization.SerializationException)
            {
                return false;
            }
        }
    }
}
