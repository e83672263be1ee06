/*
 * Loads an XML document of predefined names, from a path or a stream, and flattens it into a list
 * of strings. Each Names/Name element gives a base name from its value attribute, and nested
 * Extension elements are joined onto it with a caller-supplied delimiter, recursively, so one Name
 * can yield many entries. Load and read errors go to the inherited MessageToUser callback instead
 * of being thrown, and a Load method must run before GetNameList finds anything.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Zallelor.EPrime.EStudio.StartupInfo.Data {
    public class PredefinedNamesReader : XmlDocBase {
        public PredefinedNamesReader() {
            PredefinedNamesDocument = new XmlDocument();
            // With no resolver, DTDs and other external resources referenced by the file are not
            // fetched.
            PredefinedNamesDocument.XmlResolver = null;
        }
        public bool LoadPredefinedNames(string filePath) {
            if (File.Exists(filePath)) {
                try {
                    PredefinedNamesDocument.Load(filePath);
                } catch (Exception exc) {
                    RaiseMessageToUser(exc.Message,true);
                    return false;
                }
            } else {
                return false;
            }
            return true;
        }
        public bool LoadPredefinedNames(Stream xmlFileStream) {
            try {
                PredefinedNamesDocument.Load(xmlFileStream);
            } catch (Exception exc) {
                RaiseMessageToUser(exc.Message,true);
                return false;
            }
            return true;
        }
        public List<string> GetNameList(bool sortAtoZ, string delimiter) {
            var nameList = new List<string>();
            try {
                if (PredefinedNamesDocument != null) {
                    XmlNode predefNameRoot = PredefinedNamesDocument.DocumentElement;
                    // The leading // matches Name children of any Names element in the document,
                    // not only under the root.
                    XmlNodeList predefinedNamesNodes = predefNameRoot.SelectNodes("//Names/Name");
                    foreach (XmlNode predefinedNamesNode in predefinedNamesNodes) {
                        // A Name without a value attribute throws here, and the outer catch turns
                        // the whole call into an empty list.
                        var baseName = predefinedNamesNode.Attributes["value"].InnerText;
                        foreach (string extName in GetExtensionNames(baseName, predefinedNamesNode.ChildNodes, delimiter)) {
                            nameList.Add(extName);
                        }
                        try {
                            // A missing visible attribute makes Attributes["visible"] null, so the
                            // catch adds the name; only the exact text "false" hides it.
                            if (predefinedNamesNode.Attributes["visible"].Value == "false") continue;
                            nameList.Add(baseName);
                        } catch (Exception) {
                            nameList.Add(baseName);
                        }
                    }
                }
            } catch (Exception exc) {
                RaiseMessageToUser(exc.Message,true);
                return new List<string>();
            }
            if (sortAtoZ)
                nameList.Sort();
            return nameList;
        }

        /// <summary>
        /// Depth-first: for Name Stim containing Extension RT, which contains Extension Low, with
        /// delimiter ".", the result is Stim.RT.Low then Stim.RT, deeper names before their
        /// parents.
        /// </summary>
        private List<string> GetExtensionNames(string baseName, XmlNodeList nodeList, string delimiter) {
            var nameList = new List<string>();
            foreach (XmlNode node in nodeList) {
                if (node.Name == "Extension") {
                    var extension = node.FirstChild.Value;
                    // Only CR, LF and tab are stripped from the extension text; spaces stay.
                    extension = extension.Replace("\r",string.Empty);
                    extension = extension.Replace("\n",string.Empty);
                    extension = extension.Replace("\t",string.Empty);
                    var extName = baseName + @delimiter + extension;
                    if (node.ChildNodes.Count > 0) {
                        foreach (string extName2 in GetExtensionNames(extName, node.ChildNodes, delimiter)) {
                            nameList.Add(extName2);
                        }
                    }
                    try {
                        if (node.Attributes["visible"].Value == "false") continue;
                        nameList.Add(extName);
                    } catch (Exception) {
                        nameList.Add(extName);
                    }
                }
            }
            return nameList;
        }

        public XmlDocument PredefinedNamesDocument { get; private set; }
    }
}
