/*
 * Tests cover the startup info data store, its file reader and writer, and the predefined names
 * reader. Values round-trip through files, XmlWriter output, XML nodes, dictionaries and streams.
 * Failed loads or writes must be reported through MessageToUser events rather than exceptions,
 * with false returns or empty results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;
using Zallelor.EPrime.EStudio.StartupInfo.Data;

namespace Tests {
    public class StartupInfoTests {
        /// <summary>
        /// Path.GetTempFileName already creates an empty file, so TempFile(null) returns an
        /// existing empty file.
        /// </summary>
        private static string TempFile(string text) {
            string path = Path.GetTempFileName();
            if (text != null)
                File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void DataHoldsValuesAndRoundTripsThroughFileWriterNodeAndDictionary() {
            var data = new StartupInfoData();
            data.SetValue("Path", "C:\\Experiments");
            data.SetValue("Count", "12x");
            // The second SetValue replaces "12x", so Count reads as 42; Path is not numeric, so
            // GetValueLong falls back to 7.
            data.SetValue("Count", "42");
            data.SetModifiedFlag(true);
            Assert.Equal("C:\\Experiments", data.GetValue("Path"));
            Assert.Equal(42, data.GetValueLong("Count"));
            Assert.Equal(7, data.GetValueLong("Path", 7));
            Assert.Equal("", data.GetValue("Missing"));
            Assert.Equal("none", data.GetValue("Missing", "none"));

            // The file starts as "old" and Save overwrites it; Load onto an object already holding
            // "Kept" adds to it without clearing.
            string path = TempFile("old");
            data.Save(path);
            var loaded = new StartupInfoData();
            loaded.SetValue("Kept", "yes");
            loaded.Load(path);
            Assert.Equal("C:\\Experiments", loaded.GetValue("Path"));
            Assert.Equal("42", loaded.GetValue("Count"));
            Assert.Equal("yes", loaded.GetValue("Kept"));

            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
                data.Save(writer);
            var doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            var fromNode = new StartupInfoData();
            // The XmlWriter output has a StartupInfo root, which SelectSingleNode hands to the
            // node overload of Load.
            fromNode.Load(doc.SelectSingleNode("StartupInfo"));
            Assert.Equal("42", fromNode.GetValue("Count"));

            var items = new Dictionary<string, string> { { "stale", "x" } };
            // Saving to a dictionary replaces its contents, so "stale" is gone, and clears the
            // modified flag.
            data.Save(items);
            Assert.False(data.IsModified());
            Assert.Equal(new Dictionary<string, string> { { "Path", "C:\\Experiments" }, { "Count", "42" } }, items);
            var copy = new StartupInfoData();
            copy.SetModifiedFlag(true);
            // Load copies the values, so a later change to items does not reach copy; it also
            // clears the modified flag.
            copy.Load(items);
            items["Path"] = "changed";
            Assert.Equal("C:\\Experiments", copy.GetValue("Path"));
            Assert.False(copy.IsModified());

            copy.Clear();
            Assert.False(copy.HasValue("Path"));
            // A null node throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => copy.Load((XmlNode)null));
            File.Delete(path);
        }

        [Fact]
        public void WriterOutputIsReadBackByTheReader() {
            string path = TempFile(null);
            var items = new Dictionary<string, string> { { "Experiment", "Stroop.es3" }, { "Subject", "7" } };
            // WriteDictionary overwrites the empty temp file, and the reader returns an equal
            // dictionary; after deletion, LoadStartupInfo returns false.
            new StartupInfoWriter().WriteDictionary(items, path);
            var reader = new StartupInfoReader();
            Assert.True(reader.LoadStartupInfo(path));
            Assert.Equal(items, reader.ReadDictionary());
            File.Delete(path);
            Assert.False(reader.LoadStartupInfo(path));

            var writer = new StartupInfoWriter();
            var messages = new List<string>();
            writer.MessageToUser += (s, e) => { if (e.IsError) messages.Add(e.Message); };
            // A path beneath an existing file cannot be created, so the writer raises exactly one
            // error message.
            writer.WriteDictionary(items, Path.Combine(path, "StartupInfo.xml"));
            Assert.Single(messages);
        }

        [Fact]
        public void BrokenFileAndRepeatedItemRaiseMessageToUserAndGiveEmptyResults() {
            var messages = new List<string>();
            var reader = new StartupInfoReader();
            reader.MessageToUser += (s, e) => { if (e.IsError) messages.Add(e.Message); };
            // Unterminated XML makes LoadStartupInfo return false and raise one error.
            string path = TempFile("<StartupInfo><StartupInfoItem itemName=\"a\">1");
            Assert.False(reader.LoadStartupInfo(path));
            Assert.Single(messages);

            // Two items named "a" still load, but ReadDictionary returns nothing and a second
            // error is raised.
            File.WriteAllText(path, "<StartupInfo><StartupInfoItem itemName=\"a\">1</StartupInfoItem><StartupInfoItem itemName=\"a\">2</StartupInfoItem></StartupInfo>");
            Assert.True(reader.LoadStartupInfo(path));
            Assert.Empty(reader.ReadDictionary());
            Assert.Equal(2, messages.Count);
            File.Delete(path);
        }

        /// <summary>
        /// Secret is hidden, and the hidden extension under Zeta is left out, though its visible
        /// child Shown is still listed.
        /// </summary>
        private const string Names =
            "<PredefinedNames><Names>" +
            "<Name value=\"Zeta\"><Extension>Load<Extension>Fast</Extension></Extension><Extension visible=\"false\">Hidden<Extension>Shown</Extension></Extension></Name>" +
            "<Name value=\"Alpha\" visible=\"true\" />" +
            "<Name value=\"Secret\" visible=\"false\" />" +
            "</Names></PredefinedNames>";

        [Fact]
        public void PredefinedNamesFromFileOrStreamWithExtensionsHiddenOnesLeftOut() {
            var reader = new PredefinedNamesReader();
            Assert.True(reader.LoadPredefinedNames(new MemoryStream(Encoding.UTF8.GetBytes(Names))));
            // Unsorted, each name lists its extensions first, deepest first, and then itself, in
            // file order.
            Assert.Equal(new[] { "Zeta.Load.Fast", "Zeta.Load", "Zeta.Hidden.Shown", "Zeta", "Alpha" }, reader.GetNameList(false, "."));

            string path = TempFile(Names);
            var fromFile = new PredefinedNamesReader();
            Assert.True(fromFile.LoadPredefinedNames(path));
            // Passing true sorts the list, and the separator argument joins the parts.
            Assert.Equal(new[] { "Alpha", "Zeta", "Zeta::Hidden::Shown", "Zeta::Load", "Zeta::Load::Fast" }, fromFile.GetNameList(true, "::"));
            File.Delete(path);
            Assert.False(fromFile.LoadPredefinedNames(path));
        }

        [Fact]
        public void BrokenPredefinedNamesRaiseMessageToUser() {
            var messages = new List<string>();
            var reader = new PredefinedNamesReader();
            reader.MessageToUser += (s, e) => messages.Add(e.Message);
            // Malformed XML returns false with one message.
            Assert.False(reader.LoadPredefinedNames(new MemoryStream(Encoding.UTF8.GetBytes("<Names><Name"))));
            Assert.Single(messages);

            // An empty Extension still loads, but the name list comes back empty and a second
            // message is raised.
            Assert.True(reader.LoadPredefinedNames(new MemoryStream(Encoding.UTF8.GetBytes("<Names><Name value=\"A\"><Extension /></Name></Names>"))));
            Assert.Empty(reader.GetNameList(true, "."));
            Assert.Equal(2, messages.Count);
        }
    }
}
