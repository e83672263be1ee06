/*
 * Checks that NamespaceHelper.GetDomText takes the blocks from files that match a wildcard under a
 * folder and wraps them in one fixed module header and footer. Each block is followed by
 * Environment.NewLine, and the boolean argument decides which matching files are read. An empty
 * wildcard, a null folder or a missing folder throws.
 */
using System;
using System.IO;
using EBasicExtensionUtilities;
using Xunit;

namespace Tests
{
    public class NamespaceHelperTests
    {
        /// <summary>
        /// The exact text expected before and after the joined blocks; its lines end in CRLF,
        /// whatever Environment.NewLine is.
        /// </summary>
        private const string Header = "' BEGIN HEADER\r\n\r\nModule EBASICMODULE\r\n' **********************************************************************\r\n' ************************EBasicGeneratedAssembly***********************\r\n' **********************************************************************\r\n\r\n";
        private const string Footer = "\r\nEnd Module";
        private const string Alpha = "Namespace Alpha\r\n    Sub Greet()\r\nEnd Namespace";
        private const string Beta = "Namespace Beta\r\n    Function Count() As Long\r\nEnd Namespace";

        /// <summary>
        /// Test data is read from data/extensions beside the test binaries.
        /// </summary>
        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "extensions");

        [Fact]
        public void GetDomTextJoinsTheBlocksOfTheModulesAndSkipsOtherFiles()
        {
            // With false, only the Alpha block is read.
            Assert.Equal(Header + Alpha + Environment.NewLine + Footer, NamespaceHelper.GetDomText("*.ebn", Folder, false));

            // With true, Beta is added; order is not asserted, so each block is checked on its
            // own.
            string all = NamespaceHelper.GetDomText("*.ebn", Folder, true);
            Assert.StartsWith(Header, all);
            Assert.EndsWith(Footer, all);
            Assert.Contains(Alpha + Environment.NewLine, all);
            Assert.Contains(Beta + Environment.NewLine, all);
            Assert.DoesNotContain("Gamma", all);
            // The length sum proves nothing else is present: header, two blocks each with one
            // newline, then the footer.
            Assert.Equal(Header.Length + Alpha.Length + Beta.Length + 2 * Environment.NewLine.Length + Footer.Length, all.Length);
        }

        [Fact]
        public void NoMatchingFileGivesHeaderAndFooterOnly()
        {
            // No match still yields a well-formed module with no blocks between header and footer.
            Assert.Equal(Header + Footer, NamespaceHelper.GetDomText("*.none", Folder, true));
        }

        [Fact]
        public void EmptyArgumentsAndAMissingFolderThrow()
        {
            Assert.Equal("ebnWildcard", Assert.Throws<ArgumentNullException>(() => NamespaceHelper.GetDomText("", Folder, false)).ParamName);
            Assert.Equal("startDirPath", Assert.Throws<ArgumentNullException>(() => NamespaceHelper.GetDomText("*.ebn", null, false)).ParamName);
            Assert.Throws<ArgumentException>(() => NamespaceHelper.GetDomText("*.ebn", Path.Combine(Folder, "missing"), false));
        }
    }
}
