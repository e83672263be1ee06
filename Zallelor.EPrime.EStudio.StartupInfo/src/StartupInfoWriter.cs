/*
 * Serializes a string dictionary as a StartupInfo root holding one StartupInfoItem element per
 * pair, with the key in an itemName attribute and the value as element text. The path overload
 * deletes any existing file, then writes through the XmlWriter overload with indentation.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Zallelor.EPrime.EStudio.StartupInfo.Data {
    /// <summary>
    /// Writes the same XML layout that StartupInfoReader and StartupInfoData read back.
    /// </summary>
    public class StartupInfoWriter : XmlDocBase {
        public void WriteDictionary(Dictionary<string,string> kvps,XmlWriter writer) {
            // The true argument marks the document as standalone in the XML declaration.
            writer.WriteStartDocument(true);
            writer.WriteStartElement("StartupInfo");
            foreach (var kvp in kvps) {
                writer.WriteStartElement("StartupInfoItem");
                writer.WriteStartAttribute("itemName");
                writer.WriteValue(kvp.Key);
                writer.WriteEndAttribute();
                writer.WriteValue(kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // The writer is flushed but not closed, so the caller still owns and disposes it.
            writer.Flush();
        }
        
        /// <summary>
        /// Errors are raised through MessageToUser; the old file may already be deleted.
        /// </summary>
        public void WriteDictionary(Dictionary<string,string> kvps, string startupInfoPath) {
            try {
                if (File.Exists(startupInfoPath)) {
                    // Because the old file is deleted first, a failure while writing leaves no
                    // file rather than the previous one.
                    File.Delete(startupInfoPath);
                }
                var writerSettings        = new XmlWriterSettings();
                writerSettings.Indent     = true;
                using (var writer = XmlWriter.Create(startupInfoPath, writerSettings)) {
                    WriteDictionary(kvps,writer);
                }
            } catch (Exception exc) {
                RaiseMessageToUser(exc.Message,true);
            }
        }
    }
}
