/*
 * Exercises the package model. SaveAs writes packages encrypted, and FromFilename or
 * FromMemoryStream reads them back, refusing other schema versions. Modified flags are set from
 * child objects and cleared from the package down. Further tests cover refusing a certified save
 * without a hardware key, industrial partner lookup, AutoBlock indentation, header icons loaded
 * relative to the package file, and the RoutineManager XML round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zallelor.Common;
using Zallelor.EPrime.EStudio.Packages;

namespace Tests
{
	public class PackageTests
	{
		/// <summary>
		/// A fresh GUID name keeps parallel tests from sharing a file.
		/// </summary>
		private static string TempPath(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
		}

		/// <summary>
		/// Builds a package with one reference and one routine holding one parameter. The padded
		/// name " c " comes back as "c" after a round trip.
		/// </summary>
		private static Package NewPackage()
		{
			Package pkg = new Package();
			pkg.SchemaVersion = Package.GetSchemaVersion();
			pkg.Header.PackageName = "Eyes";
			pkg.Header.Author = "Lab";
			pkg.Header.Guid = Guid.NewGuid();
			pkg.Declare = "Dim x As Integer";
			Reference reference = new Reference();
			reference.PackageName = "Core";
			reference.Version = new ZallelorVersion();
			reference.Version.Major = 1;
			pkg.References.Add(reference);
			Routine routine = new Routine();
			routine.Name = "Calibrate";
			routine.Code = "Sub Calibrate(c As Context)\nEnd Sub";
			Parameter parameter = new Parameter();
			parameter.Name = " c ";
			parameter.DataType = "Context";
			parameter.Pass = PassBy.Val;
			routine.Parameters.Add(parameter);
			pkg.Routines.Add(routine);
			return pkg;
		}

		/// <summary>
		/// Writes a package with any schema version by serializing and encrypting it directly, so
		/// FromFilename's version check can be tested.
		/// </summary>
		private static string WriteVersioned(int major, int minor, int build)
		{
			Package pkg = NewPackage();
			pkg.SchemaVersion.Major = major;
			pkg.SchemaVersion.Minor = minor;
			pkg.SchemaVersion.Build = build;
			string xml = Serialization.SaveObjectToXml(pkg, typeof(Package));
			string path = TempPath(".epk");
			File.WriteAllText(path, Cryptography.EncryptString(xml));
			return path;
		}

		[Fact]
		public void SaveAsWritesEncryptedAndFromFilenameReadsItBackEqual()
		{
			Package pkg = NewPackage();
			string path = TempPath(".epk");
			// SaveAs raises Header.Version.Build from 0 to 1 and clears the modified flag.
			pkg.SaveAs(path);
			Assert.False(pkg.IsModified());
			Assert.Equal(1, pkg.Header.Version.Build);
			// The saved text holds no readable routine name and does not start with "<", so it is
			// not plain XML.
			string text = File.ReadAllText(path);
			Assert.DoesNotContain("Calibrate", text);
			Assert.False(text.StartsWith("<"));

			// Loading sets Filename, takes Title from the file name without extension, and points
			// each reference and routine back at the loaded package.
			Package loaded = Package.FromFilename(path);
			Assert.False(loaded.IsModified());
			Assert.Equal(path, loaded.Filename);
			Assert.Equal(Path.GetFileNameWithoutExtension(path), loaded.Title);
			Assert.Equal(pkg.Header.Guid, loaded.Header.Guid);
			Assert.Equal("Lab", loaded.Header.Author);
			Assert.Equal(1, loaded.Header.Version.Build);
			Assert.Equal("Dim x As Integer", loaded.Declare);
			Reference reference = (Reference)loaded.References[0];
			Assert.Equal("Core", reference.PackageName);
			Assert.Equal(1, reference.Version.Major);
			Assert.Same(loaded, reference.Package);
			Routine routine = (Routine)loaded.Routines[0];
			Assert.Same(loaded, routine.Package);
			Assert.Equal("Sub Calibrate(c As Context)\nEnd Sub", routine.Code);
			Parameter parameter = (Parameter)routine.Parameters[0];
			Assert.Equal("c", parameter.Name);
			Assert.Equal(PassBy.Val, parameter.Pass);

			// Each further save raises the build again, here from 1 to 2.
			loaded.SaveAs(path);
			Assert.Equal(2, Package.FromFilename(path).Header.Version.Build);
			File.Delete(path);
		}

		[Fact]
		public void FromFilenameRefusesOldPlainLegacyBrokenAndOtherSchemaVersions()
		{
			string path = TempPath(".epk");
			// Plain XML with no schema version counts as older, an ini-style "[Header]" file as
			// legacy, and arbitrary text as invalid.
			File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<Package xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n</Package>");
			Assert.Throws<SchemaVersionOlderException>(() => Package.FromFilename(path));
			File.WriteAllText(path, "[Header]\r\nName=Old\r\n");
			Assert.Throws<LegacyPackageException>(() => Package.FromFilename(path));
			File.WriteAllText(path, "not a package at all");
			Assert.Throws<InvalidPackageException>(() => Package.FromFilename(path));
			// Encrypted XML that is not a Package is invalid too.
			File.WriteAllText(path, Cryptography.EncryptString("<Other />"));
			Assert.Throws<InvalidPackageException>(() => Package.FromFilename(path));
			// Only major and minor are compared: 1.9 is older, 3.0 and 2.1 are newer, and 2.0.5
			// loads with its build kept.
			Assert.Throws<SchemaVersionOlderException>(() => Package.FromFilename(WriteVersioned(1, 9, 0)));
			Assert.Throws<SchemaVersionNewerException>(() => Package.FromFilename(WriteVersioned(3, 0, 0)));
			Assert.Throws<SchemaVersionNewerException>(() => Package.FromFilename(WriteVersioned(2, 1, 0)));
			Assert.Equal(5, Package.FromFilename(WriteVersioned(2, 0, 5)).SchemaVersion.Build);
		}

		[Fact]
		public void FromMemoryStreamReadsPlainXmlAndChecksItsVersion()
		{
			// FromMemoryStream reads unencrypted XML as UTF-16 bytes and applies the same version
			// check; a null stream gives FileNotFoundException.
			Func<int, MemoryStream> stream = major =>
			{
				Package pkg = NewPackage();
				pkg.SchemaVersion.Major = major;
				return new MemoryStream(Encoding.Unicode.GetBytes(Serialization.SaveObjectToXml(pkg, typeof(Package))));
			};
			Package loaded = Package.FromMemoryStream(stream(2));
			Assert.Equal("Eyes", loaded.Header.PackageName);
			Assert.False(loaded.IsModified());
			Assert.Throws<SchemaVersionOlderException>(() => Package.FromMemoryStream(stream(1)));
			Assert.Throws<SchemaVersionNewerException>(() => Package.FromMemoryStream(stream(3)));
			Assert.Throws<FileNotFoundException>(() => Package.FromMemoryStream(null));
		}

		[Fact]
		public void ModifiedFlagsFlowFromChildrenUpAndClearingFlowsDown()
		{
			// A new package is unmodified and titled "Untitled"; naming it marks it and changes
			// the title.
			Package pkg = new Package();
			Assert.False(pkg.IsModified());
			Assert.Equal("Untitled", pkg.Title);
			pkg.Header.PackageName = "Eyes";
			Assert.True(pkg.IsModified());
			Assert.Equal("Eyes", pkg.Title);
			// Clearing the package also clears its header.
			pkg.SetModifiedFlag(false);
			Assert.False(pkg.Header.IsModified());

			// A change two levels down, in the header's version, marks both the header and the
			// package.
			pkg.Header.Version.Revision = 4;
			Assert.True(pkg.Header.IsModified());
			Assert.True(pkg.IsModified());
			pkg.SetModifiedFlag(false);
			// Setting the same value again does not mark anything.
			pkg.Header.Version.Revision = 4;
			Assert.False(pkg.IsModified());

			// Setting the flag true marks the package alone, not its children.
			pkg.SetModifiedFlag(true);
			Assert.True(pkg.IsModified());
			Assert.False(pkg.Header.IsModified());
			pkg.SetModifiedFlag(false);

			Routine routine = new Routine();
			Parameter parameter = new Parameter();
			routine.Parameters.Add(parameter);
			pkg.Routines.Add(routine);
			// Once the new routine's own flag is cleared, the package reads unmodified, so adding
			// it did not mark the package.
			routine.SetModifiedFlag(false);
			Assert.False(pkg.IsModified());
			// A parameter's flag reaches the package through its routine, and clearing the package
			// reaches back down to the parameter.
			parameter.SetModifiedFlag(true);
			Assert.True(pkg.IsModified());
			pkg.SetModifiedFlag(false);
			Assert.False(parameter.IsModified());

			// A new Reference starts modified and is valid only once both PackageName and Version
			// are set.
			Reference reference = new Reference();
			Assert.True(reference.IsModified());
			Assert.False(reference.IsValid());
			reference.PackageName = "Core";
			Assert.False(reference.IsValid());
			reference.Version = new ZallelorVersion();
			Assert.True(reference.IsValid());
			pkg.References.Add(reference);
			pkg.SetModifiedFlag(false);
			reference.Version.Minor = 2;
			Assert.True(pkg.IsModified());
			pkg.SetModifiedFlag(false);

			pkg.CertifiedInfo = new CertifiedInfo();
			pkg.SetModifiedFlag(false);
			// Replacing the certified partner marks the package as well.
			pkg.CertifiedInfo.Partner = new IndustrialPartner("EGI", IndustrialPartnerId.EGI);
			Assert.True(pkg.IsModified());
		}

		[Fact]
		public void CertifiedPackageCannotBeSavedWithoutTheHardwareKey()
		{
			Package pkg = NewPackage();
			// An uncertified package reports feature 1 << 30; a certified one reports the
			// certified-package feature until a value is assigned.
			Assert.Equal(1 << 30, pkg.PackageFeatures);
			pkg.CertifiedInfo = new CertifiedInfo();
			pkg.CertifiedInfo.Partner = new IndustrialPartner("Tobii", IndustrialPartnerId.Tobii);
			Assert.True(pkg.IsCertified());
			Assert.Equal((int)Enums.StudioFeatures.StudioCertifiePackageFeature, pkg.PackageFeatures);
			pkg.PackageFeatures = 5;
			Assert.Equal(5, pkg.PackageFeatures);

			string path = TempPath(".epk");
			// Without a hardware key the save fails before anything is written, and the build
			// stays 0.
			ZallelorException refused = Assert.Throws<ZallelorException>(() => pkg.SaveAs(path));
			Assert.StartsWith("No HW Key detected.", refused.Message);
			Assert.False(File.Exists(path));
			Assert.Equal(0, pkg.Header.Version.Build);

			pkg.CertifiedInfo.Partner = new IndustrialPartner("Base", IndustrialPartnerId.BaseFeature);
			// A BaseFeature partner fails with a different message.
			Assert.Contains("did not have a valid feature", Assert.Throws<ZallelorException>(() => pkg.SaveAs(path)).Message);
		}

		[Fact]
		public void IndustrialPartnersAreListedFoundAndNoneIsConnected()
		{
			// There are 30 partners, listed from Tobii (id 201) to DrasaNia, shown as "Name [id:
			// N]".
			IndustrialPartner[] partners = IndustrialPartnerManager.GetIndustrialPartners().ToArray();
			Assert.Equal(30, partners.Length);
			Assert.Equal("Tobii [id: 201]", partners[0].ToString());
			Assert.Equal(IndustrialPartnerId.DrasaNia, partners[29].Id);

			IndustrialPartner found;
			Assert.True(IndustrialPartnerManager.TryGetIndustrialPartnerFromId(IndustrialPartnerId.SMI, out found));
			Assert.Equal("SMI", found.Name);
			// A failed lookup still gives a non-null out value, with a null Name.
			Assert.False(IndustrialPartnerManager.TryGetIndustrialPartnerFromId(IndustrialPartnerId.BaseFeature, out found));
			Assert.Null(found.Name);

			// Known ids give 16-pixel images; EndFeatureRange gives a 1-pixel image.
			Assert.Equal(16, IndustrialPartnerManager.GetImageFromId(IndustrialPartnerId.Tobii).Width);
			Assert.Equal(16, IndustrialPartnerManager.GetImageFromId(IndustrialPartnerId.Feature207).Width);
			Assert.Equal(1, IndustrialPartnerManager.GetImageFromId(IndustrialPartnerId.EndFeatureRange).Width);

			// Partner features are ids 201 to 230 inclusive, one for each of the 30 partners.
			Assert.False(IndustrialPartnerManager.IsIndustrialPartnerFeature(200));
			Assert.True(IndustrialPartnerManager.IsIndustrialPartnerFeature(201));
			Assert.True(IndustrialPartnerManager.IsIndustrialPartnerFeature(230));
			Assert.False(IndustrialPartnerManager.IsIndustrialPartnerFeature(231));
			Assert.True(IndustrialPartnerManager.DoesInfoExistForIndustrialPartner(IndustrialPartnerId.EGI));
			Assert.False(IndustrialPartnerManager.DoesInfoExistForIndustrialPartner(IndustrialPartnerId.BaseFeature));

			// No partner device is connected in the test environment.
			Assert.False(IndustrialPartnerManager.IsIndustrialPartnerConnected(IndustrialPartnerId.Tobii));
			Assert.Empty(IndustrialPartnerManager.GetConnectedIndustrialPartners());
		}

		[Fact]
		public void BlockCodeIndentsBlocksCommentsLabelsSingleLineIfsAndDefines()
		{
			// Each level is indented four spaces, CRLF input becomes LF output, and trailing blank
			// lines shrink to one newline. #Const and a single-line If open no block, and block
			// comments take the current level. An extra End If stays at level 0. After the label
			// Done:, the following lines are indented one level, and Case sits at its Select's
			// level.
			string code = "#Const DEBUG = 1\r\nIf a Then\r\nFor i = 1 To 3\r\nx = i\r\nNext\r\nElse\r\nIf b Then c = 1\r\n/* note\r\nstill note */\r\nEnd If\r\nEnd If\r\nDone:\r\nx = 0\r\nSelect Case x\r\nCase 1\r\ny = 2\r\nEnd Select\r\n\r\n";
			string expected = "#Const DEBUG = 1\nIf a Then\n    For i = 1 To 3\n        x = i\n    Next\nElse\n    If b Then c = 1\n    /* note\n    still note */\nEnd If\nEnd If\nDone:\n    x = 0\n    Select Case x\n    Case 1\n        y = 2\n    End Select\n";
			Assert.Equal(expected, new AutoBlock().BlockCode(code));

			AutoBlock indented = new AutoBlock();
			indented.InitialIndent = 1;
			// InitialIndent 1 adds four spaces and a trailing newline to a single line.
			Assert.Equal("    Wait 5\n", indented.BlockCode("Wait 5"));
		}

		[Fact]
		public void HeaderIconsLoadRelativeToThePackageFolder()
		{
			// IconFilename is resolved against the folder of the package's Filename, in data/icons
			// beside the binaries.
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "icons");
			Package pkg = new Package();
			pkg.Filename = Path.Combine(folder, "Eyes.epk");
			pkg.Header.IconFilename = "icon.ico";
			Assert.Equal(16, pkg.Header.IconSmall.Width);
			Assert.NotNull(pkg.Header.IconNormal);
			pkg.Header.IconFilename = "icon.bmp";
			Assert.NotNull(pkg.Header.IconNormal);
			// A missing icon gives null instead of an exception.
			pkg.Header.IconFilename = "missing.ico";
			Assert.Null(pkg.Header.IconSmall);
		}

		[Fact]
		public void RoutineManagerHoldsRoutinesAndRoundTripsThroughXml()
		{
			Package pkg = NewPackage();
			// AssociatedPackage is static, not per instance; the deserialized manager leaves it
			// null.
			RoutineManager manager = new RoutineManager(pkg);
			Assert.Same(pkg, RoutineManager.AssociatedPackage);
			manager.Routines.Add((Routine)pkg.Routines[0]);
			string xml = Serialization.SaveObjectToXml(manager, typeof(RoutineManager));
			RoutineManager loaded = (RoutineManager)Serialization.LoadObjectFromXml(xml, typeof(RoutineManager));
			Assert.Null(RoutineManager.AssociatedPackage);
			Assert.Equal("Calibrate", loaded.Routines.Single().Name);
			Assert.Equal("Context", ((Parameter)loaded.Routines[0].Parameters[0]).DataType);
			// Malformed XML makes LoadObjectFromXml return null instead of throwing.
			Assert.Null(Serialization.LoadObjectFromXml("<Broken", typeof(RoutineManager)));
		}
	}
}
