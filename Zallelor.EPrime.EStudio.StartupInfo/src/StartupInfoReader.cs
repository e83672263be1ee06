/*
 * Reads a startup-info XML file into a dictionary from item name to item text, the shape
 * StartupInfoData.Load(Dictionary) accepts. LoadStartupInfo must succeed first, and failures are
 * reported through MessageToUser rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Zallelor.EPrime.EStudio.StartupInfo.Data {
    public class StartupInfoReader : XmlDocBase {
        public StartupInfoReader() {
        	StartupInfoDocument = new XmlDocument();
        	StartupInfoDocument.XmlResolver = null;
        }
        public bool LoadStartupInfo(string startupInfoPath) {
            if (File.Exists(startupInfoPath)) {
                try {
                    StartupInfoDocument.Load(startupInfoPath);
                } catch (Exception exc) {
                    RaiseMessageToUser(exc.Message,true);
                    return false;
                }
            } else {
                return false;
            }
            return true;
        }
        public Dictionary<string,string> ReadDictionary() {
            var siValues = new Dictionary<string,string>();
            try {
                if (StartupInfoDocument != null) {
                    XmlNode startupInfoRoot    = StartupInfoDocument.DocumentElement;
                    // The leading // matches StartupInfo elements anywhere in the document, not
                    // only the root.
                    XmlNodeList itemListNode   = startupInfoRoot.SelectNodes("//StartupInfo/StartupInfoItem");
                    foreach (XmlNode itemNode in itemListNode) {
                        var itemName = itemNode.Attributes["itemName"].InnerText;
                        var itemValue = itemNode.InnerText;
                        // Add throws on a repeated itemName, and the catch then discards every
                        // item read so far and returns an empty dictionary, unlike
                        // StartupInfoData.Load(XmlNode), which keeps the last value.
                        siValues.Add(itemName,itemValue);
                    }
                }
            } catch (Exception exc) {
                RaiseMessageToUser(exc.Message,true);
                return new Dictionary<string,string>();
            }
            return siValues;
        }
        public XmlDocument StartupInfoDocument { get; private set; }
    }
}
