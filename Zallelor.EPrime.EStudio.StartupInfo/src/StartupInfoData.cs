/*
 * Holds startup settings as a dictionary from name to string value, with typed lookups and a
 * modified flag. Values move in and out through dictionaries, an XmlNode or a file;
 * Save(XmlWriter) writes StartupInfo/StartupInfoItem elements with an itemName attribute, the same
 * layout Load(XmlNode) reads, so a saved file loads back. The flag is cleared by Clear and by the
 * dictionary Load and Save overloads, set only through SetModifiedFlag, and not touched by
 * SetValue or the XML loads.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Zallelor.EPrime.EStudio.StartupInfo.Data {
    public class StartupInfoData {
        private bool                     _modified;
        private Dictionary<string,string> _startupInfoItems = new Dictionary<string,string>();

        public StartupInfoData() {
        }

        public void Clear() {
            _startupInfoItems = new Dictionary<string,string>();
            _modified = false;
        }

        public bool HasValue(string name) {
            return _startupInfoItems.ContainsKey(name);
        }

        public string GetValue(string name) {
            return GetValue(name,"");
        }

        public string GetValue(string name, string defaultValue) {
            if (_startupInfoItems.ContainsKey(name)) {
                return _startupInfoItems[name];
            }
            return defaultValue;
        }

        public long GetValueLong(string name) {
            return GetValueLong(name,0);
        }

        /// <summary>
        /// TryParse leaves 0 on failure, so a missing name (read as "") or text like "12a" returns
        /// defaultValue, while "42" returns 42.
        /// </summary>
        public long GetValueLong(string name, int defaultValue) {
            string value = GetValue(name,"");
            long valueLong = defaultValue;
            if (long.TryParse(value,out valueLong))
                return valueLong;
            return defaultValue;
        }

        /// <summary>
        /// Replaces an existing entry instead of letting Add throw on a duplicate key.
        /// </summary>
        public void SetValue(string name, string newValue) {
            if (_startupInfoItems.ContainsKey(name))
                _startupInfoItems.Remove(name);
            _startupInfoItems.Add(name,newValue);
        }

        public void Load(Dictionary<string,string> startupInfoItems) {
            _startupInfoItems.Clear();
            foreach (var key in startupInfoItems.Keys) {
                _startupInfoItems.Add(key,startupInfoItems[key]);
            }
            _modified = false;
        }

        /// <summary>
        /// Overwrites the caller's dictionary with a copy of the current items; a null target
        /// throws a plain Exception.
        /// </summary>
        public void Save(Dictionary<string,string> startupInfoItems) {
            if (startupInfoItems == null)
                throw new Exception("null");
            startupInfoItems.Clear();
            foreach (var key in _startupInfoItems.Keys) {
                startupInfoItems.Add(key,_startupInfoItems[key]);
            }
            _modified = false;
        }

        /// <summary>
        /// Merges into the existing items without clearing them; a repeated itemName keeps the last
        /// value, and an item without that attribute throws.
        /// </summary>
        public void Load(XmlNode nodeStartupInfo) {
            if (nodeStartupInfo == null)
                throw new ArgumentNullException();
            var nodes = nodeStartupInfo.SelectNodes("StartupInfoItem");
            if (nodes == null)
                return;
            foreach (XmlNode node in nodes) {
                var itemName = node.Attributes["itemName"].InnerText;
                var itemValue = node.InnerText;
                SetValue(itemName,itemValue);
            }
        }

        public void Load(string filename) {
            var startupInfoDocument = new XmlDocument();
            startupInfoDocument.XmlResolver = null;
            startupInfoDocument.Load(filename);
            // Selects the root only if it is named StartupInfo; otherwise the null node makes
            // Load(XmlNode) throw ArgumentNullException.
            var nodeStartupInfo = startupInfoDocument.SelectSingleNode("StartupInfo");
            Load(nodeStartupInfo);
        }

        public void Save(string filename) {
            try {
                // Deleting first means a failure during writing leaves the previous contents gone.
                if (File.Exists(filename)) {
                    File.Delete(filename);
                }
                var writerSettings        = new XmlWriterSettings();
                writerSettings.Indent     = true;
                using (var writer = XmlWriter.Create(filename, writerSettings)) {
                    Save(writer);
                }
            } catch (Exception) {
                throw;
            }
        }

        public void Save(XmlWriter writer) {
            // Passing true adds standalone="yes" to the XML declaration; the writer is flushed but
            // left open for the caller to dispose.
            writer.WriteStartDocument(true);
            writer.WriteStartElement("StartupInfo");
            foreach (var kvp in _startupInfoItems) {
                writer.WriteStartElement("StartupInfoItem");
                writer.WriteStartAttribute("itemName");
                writer.WriteValue(kvp.Key);
                writer.WriteEndAttribute();
                writer.WriteValue(kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
        }

        public bool IsModified() {
            return _modified;
        }

        public void SetModifiedFlag(bool modified) {
            _modified = modified;
        }

    }
}
