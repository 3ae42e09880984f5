/*
 * Keeps the user's settings in memory as name/text pairs, backed by an XML file with one element
 * per setting under the root. Each property passes its own name through CallerMemberName to Get or
 * Set, so the property name is the element name and the getter's argument is its default. The
 * constructor either loads the file or, when it is missing, writes every property's default to a
 * new one. Set saves the whole file only when a value really changes. Every access to the
 * dictionary is locked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace EIOBoardLibrary
{
    /// <summary>
    /// The user's settings: one XML file, created with the defaults when it is missing and saved
    /// whenever a value changes.
    /// </summary>
    public class DASettings
    {
        /// <summary>
        /// The settings file in the user's application-data folder.
        /// </summary>
        public static string DefaultFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EIOBoard", "Settings.xml"); }
        }

        private readonly string fileName;
        /// <summary>
        /// Maps setting name to invariant-culture text. It is also the lock object for all reads
        /// and writes.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public DASettings(string fileName)
        {
            this.fileName = fileName;
            if (File.Exists(fileName))
            {
                // Every child element is loaded, including names no property has; they are kept
                // and written back by Save. If a name appears twice, the later element wins.
                foreach (XElement element in XDocument.Load(fileName).Root.Elements())
                    values[element.Name.LocalName] = element.Value;
            }
            else
            {
                // The dictionary is empty at this point, so each getter returns its default, which
                // is stored as text. This includes APIPublicID, which has no setter.
                foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    values[property.Name] = Convert.ToString(property.GetValue(this), CultureInfo.InvariantCulture);
                // Writes the new file right away, creating its folder if needed.
                Save();
            }
        }

        public string ConnectionString
        {
            get { return Get("Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=eioboard;Uid=eioboard;Pwd=eioboard;"); }
            set { Set(value); }
        }
        public string UserName { get { return Get(""); } set { Set(value); } }
        public string Password { get { return Get(""); } set { Set(value); } }
        public string WebAddress { get { return Get("http://localhost/"); } set { Set(value); } }
        /// <summary>
        /// Key of the licensed pre-registration web service; only read from the file.
        /// </summary>
        public string APIPublicID { get { return Get(""); } }
        /// <summary>
        /// Stored by enum member name and parsed back with Enum.Parse, which is case-sensitive.
        /// </summary>
        public MsoCTPDockPosition BoardDockPosition { get { return Get(MsoCTPDockPosition.msoCTPDockPositionRight); } set { Set(value); } }
        public int PaneWidth { get { return Get(0); } set { Set(value); } }
        public int PaneHeight { get { return Get(0); } set { Set(value); } }
        public bool ShowPane { get { return Get(true); } set { Set(value); } }
        public bool EnableAppointmentRibbon { get { return Get(true); } set { Set(value); } }
        public bool AutoDefaultSync { get { return Get(false); } set { Set(value); } }
        public bool AutoDefaultReturn { get { return Get(true); } set { Set(value); } }
        /// <summary>
        /// Status an appointment sets; 0 or less means the Out status.
        /// </summary>
        public int AutoDefaultSyncStatus { get { return Get(0); } set { Set(value); } }
        /// <summary>
        /// Status after an appointment; -1 or less means the In status.
        /// </summary>
        public int AutoDefaultReturnStatus { get { return Get(-1); } set { Set(value); } }
        public int AppointmentSyncDays { get { return Get(30); } set { Set(value); } }
        public bool DontSyncOldAppoint { get { return Get(true); } set { Set(value); } }
        public int NextSyncDateDay { get { return Get(0); } set { Set(value); } }
        public string EBBoardOutlookAddInTargetDir
        {
            // The folder this assembly was loaded from. The first run writes it to the file, so a
            // later move of the assembly does not change the stored value.
            get { return Get(Path.GetDirectoryName(typeof(DASettings).Assembly.Location)); }
            set { Set(value); }
        }

        public void Save()
        {
            XElement root = new XElement("Settings");
            // The elements are built under the lock, and the file is written after the lock is
            // released.
            lock (values)
            {
                foreach (KeyValuePair<string, string> item in values)
                    root.Add(new XElement(item.Key, item.Value));
            }
            // Creates the folder on the first save and does nothing when it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            root.Save(fileName);
        }

        private T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            string text;
            lock (values)
            {
                // A name missing from the file gives the default, not an error.
                if (!values.TryGetValue(name, out text))
                    return defaultValue;
            }
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), text);
            // Text that cannot be converted, e.g. "abc" for an int, makes Convert.ChangeType
            // throw.
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        private void Set<T>(T value, [CallerMemberName] string name = null)
        {
            // The invariant culture lets the text round-trip through Get whatever the UI culture:
            // true becomes "True", and 1.5 stays "1.5".
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            lock (values)
            {
                string old;
                // An unchanged value skips Save, so setting the same value again does not rewrite
                // the file.
                if (values.TryGetValue(name, out old) && old == text)
                    return;
                values[name] = text;
            }
            // Saves the whole file, not only this value.
            Save();
        }
    }
}
