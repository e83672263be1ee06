/*
 * Loads, tracks changes to and saves a package document whose stored form is XML text passed
 * through Cryptography before it reaches disk. FromFilename rejects unencrypted XML and "[Header]"
 * text files, decrypts everything else, deserializes a Package, checks its schema version against
 * 2.x and clears the modified flag; FromMemoryStream does the same from in-memory XML without
 * decryption. A Package holds a Header, several script text sections, and lists of Routine and
 * Reference objects; IsModified reports true when the package or any of these children is
 * modified, and SetModifiedFlag(false) clears them all. Save checks certification access, may bump
 * the header build number, then serializes, encrypts and writes to Filename. The exception classes
 * report version mismatches and unreadable files.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.IO;

using Zallelor.Common;

namespace Zallelor.EPrime.EStudio.Packages
{
	[Serializable]
	[XmlRoot("Package")]
	public class Package : ISetModifiedFlag, IModified, IPackage
	{
		/// <summary>
		/// Path that Save writes to; it is kept out of the XML because Filename is XmlIgnore, and
		/// FromFilename sets it after loading.
		/// </summary>
		string _filename;
		
		Header _header;
		string _declare;
		string _global;
		string _initGlobals;
		string _unInitGlobals;
		string _initPackages;
		string _unInitPackages;
		/// <summary>
		/// Holds Reference items only: the References getter and IsModified cast each element to
		/// Reference, so any other type throws InvalidCastException there.
		/// </summary>
		ArrayList _references;
		/// <summary>
		/// Holds Routine items only, for the same reason as _references.
		/// </summary>
		ArrayList _routines;
		
		/// <summary>
		/// The package's own flag; IsModified combines it with the flags of the header,
		/// certification info, routines and references.
		/// </summary>
		private bool _modified;
		private ZallelorVersion _schemaVersion;
		private CertifiedInfo _certifiedInfo;
		/// <summary>
		/// Stored and saved always, but PackageFeatures returns it only when the package is
		/// certified.
		/// </summary>
		private int _packageFeatures;

		public Package()
		{
			// XmlSerializer also runs this constructor before assigning properties, so the setters
			// it calls afterwards mark the object modified; that is why both loaders clear the
			// flag at the end.
			Reset();
		}

		private void Reset()
		{
			_header = new Header();
			// Gives the header its back-link to the owning package.
			_header.Package = this;

			_declare = "";
			_global = "";
			_initGlobals = "";
			_unInitGlobals = "";
			_initPackages = "";
			_unInitPackages = "";

			_references = new ArrayList();
			_routines = new ArrayList();
			
			_schemaVersion = new ZallelorVersion();
			_certifiedInfo = null;
			_packageFeatures = Convert.ToInt32(Enums.StudioFeatures.StudioCertifiePackageFeature);
			// Passing false clears the package's flag and the new header's flag, so a freshly
			// built package starts out unmodified.
			SetModifiedFlag(false);
		}

		protected virtual void OnSaveOfReadOnlyFileAttempted()
		{
		}

		//-------------------------
		// Static methods
		//-------------------------

		public static ZallelorVersion GetSchemaVersion()
		{
			// Only Major is set to 2; the other parts keep whatever ZallelorVersion's constructor
			// gives them.
			ZallelorVersion sv = new ZallelorVersion();
			sv.Major = 2;
			return sv;
		}

		public static Package FromFilename(string filename)
		{
			Stream fs = null;
			StreamReader r = null;
			Package pkg = null;

			try
			{
				fs = System.IO.File.OpenRead(filename);
				r = new StreamReader(filename);
				// The whole file is read as text; line breaks are stripped below only for the
				// prefix tests, and decryption gets the original text s.
				string s = r.ReadToEnd();
				if (s != null && s.Length > 0)
				{
					string unwrapped = s.Replace("\r","");
					unwrapped = unwrapped.Replace("\n","");
					
					// A file that starts with this XML declaration and Package root, as
					// XmlSerializer writes it with UTF-16 encoding, is unencrypted and is reported
					// as an older schema.
					string plainXmlProlog = "<?xml version=\"1.0\" encoding=\"utf-16\"?><Package xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
					if( unwrapped.StartsWith(plainXmlProlog, StringComparison.Ordinal) ) 
					{
						throw new SchemaVersionOlderException();
					}
					else if( unwrapped.IndexOf("[Header]") >= 0 )
					{
						// Text containing "[Header]" anywhere counts as the legacy format and is
						// never decrypted.
						throw new LegacyPackageException();
					}
					else
					{
						// Any other content is taken to be encrypted XML.
						string decrypted = Cryptography.DecryptString(s);
						
						if (decrypted != null && decrypted.Length > 0)
						{
							// The "as" cast yields null when the XML does not hold a Package,
							// which ends in InvalidPackageException below.
							pkg = Serialization.LoadObjectFromXml(decrypted, typeof(Package)) as Package;
							if (pkg != null)
							{
								// Compare is called on the expected version with the file's
								// version, so Greater means the file is older than 2.x and Less
								// means it is newer. Only major and minor take part, so build and
								// revision differences load normally.
								ZallelorVersion.CompareStatus compStatus = GetSchemaVersion().Compare(pkg.SchemaVersion, ZallelorVersion.CompareLevel.Minor);
								switch (compStatus)
								{
									case ZallelorVersion.CompareStatus.Greater : 
										throw new SchemaVersionOlderException();
									case ZallelorVersion.CompareStatus.Less : 
										throw new SchemaVersionNewerException();
								}

								// The Filename setter marks the package modified, so the flag is
								// cleared on the next line.
								pkg.Filename = filename;

								pkg.SetModifiedFlag(false);
							}
						}
					}
				}

				// An empty file, an empty decryption result or a failed cast all end here.
				if( pkg == null )throw new InvalidPackageException();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// Runs on success and on every exception, so both readers are closed either way.
				if (fs != null)
					fs.Close();
				
				if (r != null)
					r.Close();
			}
			if( pkg == null  )throw new IOException("Invalid File has been loaded"); 

			return pkg;
		}

		/// <summary>
		/// Loads a single package file from a resource stream
		/// </summary>
		/// <param name="loadedStream">A single package file in memory</param>
		/// <returns>A <c>Package</c> object, or <c>null</c></returns>
		public static Package FromMemoryStream(System.IO.MemoryStream loadedStream)
		{
			// A null stream is reported as a missing resource before anything is read.
			if (loadedStream == null)
			{
				throw new System.IO.FileNotFoundException("Empty Resource");
			}

			Package pkg = null;

			try
			{
				// The stream is deserialized as plain XML, with no decryption step and no prolog
				// or legacy check.
				pkg = Serialization.LoadObjectFromXml(loadedStream, typeof(Package)) as Package;
				if (pkg != null)
				{
					// The same Compare and the same mapping as in FromFilename.
					ZallelorVersion.CompareStatus compStatus = GetSchemaVersion().Compare(pkg.SchemaVersion, ZallelorVersion.CompareLevel.Minor);
					switch (compStatus)
					{
						case ZallelorVersion.CompareStatus.Greater : 
							throw new SchemaVersionOlderException();
						case ZallelorVersion.CompareStatus.Less : 
							throw new SchemaVersionNewerException();
					}

					pkg.SetModifiedFlag(false);
				}
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// The stream is closed in every outcome, so the caller cannot read it again
				// afterwards.
				if (loadedStream != null)
					loadedStream.Close();
			}

			// Unlike FromFilename, a failed cast returns null here instead of throwing.
			return pkg;
		}

		//-------------------------
		// Instance methods
		//-------------------------

		#region Methods

		public bool IsModified()
		{
			// Stops at the first modified part. For example, with one edited routine this returns
			// true even when _modified is false.
			if (_header != null && _header.IsModified())
				return true;

			if (_certifiedInfo != null && _certifiedInfo.IsModified())
				return true;

			if (this._routines != null)
			{
				foreach (Routine r in this._routines)
				{
					if (r.IsModified())
						return true;				
				}
			}

			if (this._references != null)
			{
				foreach (Reference r in this._references)
				{
					if (r.IsModified())
						return true;				
				}
			}
			
			return _modified;
		}

		public void SetModifiedFlag(bool modified)
		{
			// Only false is passed down to the children; true sets just the package's own flag,
			// which already makes IsModified return true.
			if (!modified)
			{
				if (_header != null)
					_header.SetModifiedFlag(modified);

				if (_certifiedInfo != null)
					_certifiedInfo.SetModifiedFlag(modified);

				if (this._routines != null)
				{
					foreach (Routine r in this._routines)
					{
						r.SetModifiedFlag(modified);
					}
				}

				if (this._references != null)
				{
					foreach (Reference r in this._references)
					{
						r.SetModifiedFlag(modified);
					}
				}
			}

			_modified = modified;
		}
		#endregion

		#region Properties
		[XmlElement("SchemaVersion")] public ZallelorVersion SchemaVersion
		{
			get {return _schemaVersion;}
			set 
			{
				if (_schemaVersion != value)
				{
					_schemaVersion = value;
					SetModifiedFlag(true);
				}
			}
		}

		public CertifiedInfo CertifiedInfo
		{
			get 
			{
				return _certifiedInfo;
			}
			set
			{
				if (_certifiedInfo != value)
				{
					_certifiedInfo = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlArray("References")]
		[XmlArrayItem("Reference", typeof(Reference))]
		public ArrayList References
		{
			get {
				// Each read re-links every reference to this package, so items added through the
				// returned list or by deserialization get their back-link.
				foreach (Reference s in _references)
				{
					s.Package = this;
				}
				return _references;
			}
			set 
			{
				_references = value;
				SetModifiedFlag(true);
			}
		}

		[XmlArray("Routines")]
		[XmlArrayItem("Routine", typeof(Routine))]
		public ArrayList Routines
		{
			get {
				// Re-links each routine to this package on every read, as the References getter
				// does.
				foreach (Routine s in _routines)
				{
					s.Package = this;
				}
				return _routines;
			}
			set 
			{
				_routines = value;
				SetModifiedFlag(true);
			}
		}

		public Header Header
		{
			get {return _header;}
			set 
			{
				// Value must not be null, because the back-link is set on it at once; the package
				// is marked modified even if the same header is assigned again.
				_header = value;
				_header.Package = this;
				SetModifiedFlag(true);
			}
		}

		public string Declare
		{
			get {return _declare;}
			set 
			{
				// The string setters mark the package modified only when the text changes; null
				// and "" count as different values.
				if (_declare != value)
				{
					_declare = value;
					SetModifiedFlag(true);
				}
			}
		}

		public string Global
		{
			get {return _global;}
			set 
			{
				if (_global != value)
				{
					_global = value;
					SetModifiedFlag(true);
				}
			}
		}

		public string InitGlobals
		{
			get {return _initGlobals;}
			set 
			{
				if (_initGlobals != value)
				{
					_initGlobals = value;
					SetModifiedFlag(true);
				}
			}
		}

		public string UnInitGlobals
		{
			get {return _unInitGlobals;}
			set 
			{
				if (_unInitGlobals != value)
				{
					_unInitGlobals = value;
					SetModifiedFlag(true);
				}
			}
		}

		public string InitPackages
		{
			get {return _initPackages;}
			set 
			{
				if (_initPackages != value) 
				{
					_initPackages = value;
					SetModifiedFlag(true);
				}
			}
		}

		public string UnInitPackages
		{
			get {return _unInitPackages;}
			set 
			{
				if (_unInitPackages != value)
				{
					_unInitPackages = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlIgnore]
		public string Filename
		{
			get
			{
				return _filename;
			}
			set
			{
				if (_filename != value)
				{
					_filename = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlIgnore]
		public string Title
		{
			get {
				// With a filename the title is its name without extension, so "Demo.pkg" gives
				// "Demo"; without one it is the header's PackageName, or "Untitled" when that is
				// empty.
				if (string.IsNullOrEmpty(_filename)) {
					if (_header != null && !string.IsNullOrEmpty (_header.PackageName)) {
						return _header.PackageName;
					} else {
						return "Untitled";
					}
				} else {
					return Path.GetFileNameWithoutExtension(_filename);
				}
			}
		}

		// Is this package certified
		public bool IsCertified()
		{
			// Certification is simply whether CertifiedInfo is set.
			return _certifiedInfo != null;
		}

		#endregion

		#region IPackage Implementation

		public void Save()
		{
			try
			{
				// Check if an Industrial Partner need to be connected 
				if( IsCertified() )
				{
					if( CertifiedInfo != null )
					{
						// Partner ids from 201 to 230 inclusive require a connected industrial
						// partner; a certified package with any other id cannot be saved.
						if( (int)CertifiedInfo.Partner.Id > 200 && (int)CertifiedInfo.Partner.Id < 231 )
						{						
							//Industrial Partner
							bool ret = IndustrialPartnerManager.IsIndustrialPartnerConnected(CertifiedInfo.Partner.Id);
			
							if( !ret )
								throw new ZallelorException ("No HW Key detected.  You do not have permissions to Save this Certified Package File.");
						}
						else // This should never happen
							throw new ZallelorException ("The industrial partner did not have a valid feature at time of save!");					
					}
				}

				// The build number is bumped before serialization so the new value is written into
				// the file. If encryption returns nothing, no file is written and the save throws,
				// so the modified flag stays set.
				if (_header.IncrementBuildOnSave)
				{
					_header.Version.Build = _header.Version.Build + 1;
				}


				// First create an Xml string from this package
				string buffer = Serialization.SaveObjectToXml(this, typeof(Package));

				if (buffer.Length == 0)
					throw new System.Runtime.Serialization.SerializationException("File can not be saved.");

				string buffer2 = Cryptography.EncryptString(buffer);
				
				if (!string.IsNullOrEmpty(buffer2))
				{
					// Writes to _filename, replacing any existing file, so a filename must be set
					// first; SaveAs provides one.
					using (StreamWriter w = new StreamWriter(_filename))
					{
						w.Write(buffer2);
						w.Close();
					}
				}
				else
					throw new System.Runtime.Serialization.SerializationException("File can not be saved.");

				// The flag is cleared only after a successful write.
				SetModifiedFlag(false);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public int PackageFeatures
		{
			get 
			{
				// An uncertified package reports this fixed value whatever is stored in
				// _packageFeatures.
				if( IsCertified() )
					return _packageFeatures; 
				else
					return 1073741824;
			}
			set 
			{
				if (_packageFeatures != value)
				{
					_packageFeatures = value;
					SetModifiedFlag(true);
				}
			}
		}

		public void SaveAs(string filename)
		{
			// Setting the field directly skips the Filename setter and its modified flag; if Save
			// throws, _filename still holds the new path.
			_filename = filename;
			Save();
		}

		public bool CanOpen()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool Open()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion 
	}

	[Serializable]
	[XmlRoot("Package")]
	internal class PackageUser : Package
	{
		private PackageUser()
		{
		}
	}

	/// <summary>
	/// Reference
	/// </summary>
	[Serializable]
	[XmlRoot("Reference")]
	public class Reference : ISetModifiedFlag, IModified
	{
		public enum PackageReferencePosition
		{
			Any,
			Before,
			After
		}

		Package _package;
		string _packageName;
		Guid _guid;
		ZallelorVersion _version;
		int _versionPersist;
		int _forbidVersionPersist;
		string _forbidVersionPersistWarning;
		PackageReferencePosition _position;
		bool _modified;

		public Reference()
		{
			Reset();
		}

		private void Reset()
		{
			_package = null;
			_packageName = "";
			_guid = Guid.Empty;
			_version = null;
			_versionPersist = 0;
			_forbidVersionPersist = 0;
			_forbidVersionPersistWarning = "";
			_position = PackageReferencePosition.Any;
			// A new Reference starts out modified, unlike a new Package.
			_modified = true;
		}

		public bool IsValid() 
		{
			// The Guid test passes for every Guid, Guid.Empty included, since its string form is
			// never empty; so the result depends on a non-empty name and a non-null version.
			if (_packageName.Length>0 && _guid.ToString().Length>0 && _version!=null)
				return true;

			return false;
		}

		[XmlElement("PackageName")] public string PackageName
		{
			get {return _packageName;}
			set {
				if (_packageName != value)
				{
					_packageName = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("Guid")] public Guid Guid
		{
			get {return _guid;}
			set 
			{
				if (_guid != value)
				{
					_guid = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("Version")] public ZallelorVersion Version
		{
			get {return _version;}
			set 
			{
				if (_version != value)
				{
					_version = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("VersionPersist")] public int VersionPersist
		{
			get {return _versionPersist;}
			set 
			{
				if (_versionPersist != value)
				{
					_versionPersist = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("ForbidVersionPersist")] public int ForbidVersionPersist
		{
			get {return _forbidVersionPersist;}
			set 
			{
				if (_forbidVersionPersist != value)
				{
					_forbidVersionPersist = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("ForbidVersionPersistWarning")] public string ForbidVersionPersistWarning
		{
			get {return _forbidVersionPersistWarning;}
			set 
			{
				if (_forbidVersionPersistWarning != value)
				{
					_forbidVersionPersistWarning = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("Position")] public PackageReferencePosition Position
		{
			get {return _position;}
			set 
			{
				if (_position != value)
				{
					_position = value;
					SetModifiedFlag(true);
				}
			}
		}

		/// <summary>
		/// This back-link is not serialized; the References getter on Package sets it, and changing
		/// it never marks the reference modified.
		/// </summary>
		[XmlIgnore]
		public Package Package
		{
			get {return _package;}
			set {
				_package = value;
			}
		}

		#region ISetModifiedFlag Implementation

		public bool IsModified()
		{
			// A modified version makes the whole reference count as modified.
			if( _version != null && _version.IsModified() )
				return true;

			return _modified;
		}

		public void SetModifiedFlag(bool modified)
		{
			// Both true and false are passed to the version, unlike Package, which passes down
			// only false.
			if( _version != null ) _version.SetModifiedFlag(modified);

			_modified = modified;
		}


		#endregion
	}

	#region Exceptions

	/// <summary>
	/// Abstract base, so callers can catch older and newer schema mismatches with a single handler.
	/// </summary>
	public abstract class SchemaVersionMismatchException : ZallelorException
	{
		public SchemaVersionMismatchException(string message) : base(message) {}	
	}

	public class SchemaVersionOlderException : SchemaVersionMismatchException
	{
		public SchemaVersionOlderException () : base ("The schema version is older than expected.") {}
	}

	public class SchemaVersionNewerException : SchemaVersionMismatchException
	{
		public SchemaVersionNewerException () : base ("The schema version is newer than expected.") {}
	}

	/// <summary>
	/// FromFilename throws this when it produces no package from a file.
	/// </summary>
	public class InvalidPackageException : ZallelorException
	{
		public InvalidPackageException () : base ("Invalid PackageFile") {}
	}

	#endregion
}
