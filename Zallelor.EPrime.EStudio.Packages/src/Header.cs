/*
 * Holds a package's descriptive metadata as an XML-serializable object and tracks whether anything
 * changed since the last reset. Every property setter writes its field and raises the modified
 * flag only when the new value differs. The flag is shared with the contained version object:
 * setting or clearing it reaches both, and either one being set makes the header count as
 * modified. Icons are not serialized; they are loaded lazily from IconFilename, resolved against
 * the owning package's directory, and cached until the filename changes.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.IO;
using Zallelor.Common;

namespace Zallelor.EPrime.EStudio.Packages
{
    [XmlRoot("Header")]
    public class Header : ISetModifiedFlag, IModified
    {
        public Header()
        {
            Reset();
        }

        /// <summary>
        /// Restores every field to its empty default. Fields are written directly, not through the
        /// setters, so nothing is flagged along the way, and the final SetModifiedFlag(false) also
        /// clears the flag on the freshly created version.
        /// </summary>
        private void Reset()
        {
            _package = null;
            _packageName = "";
            _author = "";
            _institution = "";
            _packagePrefix = "";
            _guid = Guid.Empty;
            _description = "";
            _iconFilename = "";
            _iconSmall = null;
            _iconNormal = null;
            _version = new ZallelorVersion();
            _versionPersist = 0;
            _urlForUpdates = "";
            _incrementBuildOnSave = true;
            SetModifiedFlag(false);
        }

        /// <summary>
        /// Not serialized; the owning package is only used here to resolve a relative icon path.
        /// Assigning a different package marks the header modified.
        /// </summary>
        [XmlIgnore()]
        public Package Package
        {
            get { return _package; }
            set
            {
                if (_package != value)
                {
                    _package = value;
                    SetModifiedFlag(true);
                }
            }
        }

        /// <summary>
        /// Like the other setters below, assigning the current value again leaves the modified flag
        /// untouched.
        /// </summary>
        public string PackageName
        {
            get { return _packageName; }
            set
            {
                if (_packageName != value)
                {
                    _packageName = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public string Author
        {
            get { return _author; }
            set
            {
                if (_author != value)
                {
                    _author = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public string Institution
        {
            get { return _institution; }
            set
            {
                if (_institution != value)
                {
                    _institution = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public string PackagePrefix
        {
            get { return _packagePrefix; }
            set
            {
                if (_packagePrefix != value)
                {
                    _packagePrefix = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public Guid Guid
        {
            get { return _guid; }
            set
            {
                if (_guid != value)
                {
                    _guid = value;
                    SetModifiedFlag(true);
                }
            }
        }

        [XmlElement("Description")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    SetModifiedFlag(true);
                }
            }
        }

        [XmlElement("IconFilename")]
        public string IconFilename
        {
            get
            {
                return _iconFilename;
            }
            // Clearing both cached icons makes the next IconSmall or IconNormal read load from the
            // new path.
            set
            {
                if (_iconFilename != value)
                {
                    _iconFilename = value;
                    SetModifiedFlag(true);

                    // force it to reload
                    _iconNormal = null;
                    _iconSmall = null;
                }
            }
        }

        /// <summary>
        /// Lazily loads a 16x16 icon from the resolved file, first as an icon file and, if that
        /// fails, by converting the file as a bitmap. A failed load leaves the cache null, so each
        /// later read tries again; any other error, including a null IconFilename, is swallowed and
        /// null is returned.
        /// </summary>
        [XmlIgnore()]
        public Icon IconSmall
        {
            get
            {
                try
                {
                    // Loading is attempted only with no cached icon and a non-empty filename; a
                    // missing file also yields null.
                    if ((_iconSmall == null) && (_iconFilename.Length > 0))
                    {
                        string candidate = IconFilenameAbsolute();
                        if (File.Exists(candidate))
                        {
                            try
                            {
                                // IconSmall asks for 16x16 and IconNormal for 32x32, so each gets
                                // its own size from a multi-size icon file.
                                _iconSmall = new Icon(candidate, new Size(16, 16));
                            }
                            catch (System.ArgumentException)
                            {
                                // ignore; we just can't load it as an icon then
                                _iconSmall = null;
                            }

                            if (_iconSmall == null)
                            {
                                // Try to load the image as an icon from the bitmap's icon handle
                                try
                                {
                                    // The bitmap is disposed once GetHicon has run, so the icon
                                    // wraps only the handle taken from it.
                                    using (Bitmap temp = new Bitmap(candidate))
                                    {
                                        _iconSmall = Icon.FromHandle(temp.GetHicon());
                                    }
                                }
                                catch (Exception)
                                {
                                    _iconSmall = null;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                return _iconSmall;
            }
        }

        /// <summary>
        /// Same lazy load and fallback as IconSmall, at 32x32, with its own cache field so the two
        /// sizes are loaded and reset independently.
        /// </summary>
        [XmlIgnore()]
        public Icon IconNormal
        {
            get
            {
                try
                {
                    if ((_iconNormal == null) && (_iconFilename.Length > 0))
                    {
                        string candidate = IconFilenameAbsolute();

                        if (File.Exists(candidate))
                        {
                            try
                            {
                                _iconNormal = new Icon(candidate, new Size(32, 32));
                            }
                            catch (System.ArgumentException)
                            {
                                // ignore; we just can't load it as an icon then
                                _iconNormal = null;
                            }

                            if (_iconNormal == null)
                            {
                                // Try to load the image as an icon from the bitmap's icon handle
                                try
                                {
                                    using (Bitmap temp = new Bitmap(candidate))
                                    {
                                        _iconNormal = Icon.FromHandle(temp.GetHicon());
                                    }
                                }
                                catch (Exception)
                                {
                                    _iconNormal = null;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                return _iconNormal;
            }
        }

        /// <summary>
        /// Whether a different version object counts as a change depends on how ZallelorVersion
        /// compares with !=; when it does, SetModifiedFlag(true) marks both the header and the
        /// newly assigned version.
        /// </summary>
        public ZallelorVersion Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public int VersionPersist
        {
            get { return _versionPersist; }
            set
            {
                if (_versionPersist != value)
                {
                    _versionPersist = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public string UrlForUpdates
        {
            get { return _urlForUpdates; }
            set
            {
                if (_urlForUpdates != value)
                {
                    _urlForUpdates = value;
                    SetModifiedFlag(true);
                }
            }
        }

        public bool IncrementBuildOnSave
        {
            get { return _incrementBuildOnSave; }
            set
            {
                if (_incrementBuildOnSave != value)
                {
                    _incrementBuildOnSave = value;
                    SetModifiedFlag(true);
                }
            }
        }

        /// <summary>
        /// True when either the version reports its own change or the header's flag is set, so
        /// edits made directly on the Version object are seen without going through the header's
        /// setters.
        /// </summary>
        public bool IsModified()
        {
            // has the version changed?
            if ((_version != null) && (_version.IsModified()))
            {
                return true;
            }

            return _modified;
        }

        /// <summary>
        /// Pushes the same flag into the version so one call sets or clears both; a null version is
        /// skipped.
        /// </summary>
        public void SetModifiedFlag(bool modified)
        {
            if (_version != null)
            {
                _version.SetModifiedFlag(modified);
            }

            _modified = modified;
        }

        /// <summary>
        /// Resolves the icon path. A rooted path is returned unchanged; a relative one is joined to
        /// the directory of the package file, or to the current directory if the package has no
        /// filename, provided that directory exists. With no package or a missing directory the
        /// relative name is returned as is, and File.Exists then checks it against the current
        /// directory. Example: package file C:\Work\A.pkg and icon img\i.ico give
        /// C:\Work\img\i.ico.
        /// </summary>
        private string IconFilenameAbsolute()
        {
            // Is it an absolute path?
            string candidate = _iconFilename;

            if ((!Path.IsPathRooted(_iconFilename)) && (_package != null))
            {
                string directoryContainingPackage = Directory.GetCurrentDirectory();
                if (!String.IsNullOrEmpty(_package.Filename))
                {
                    directoryContainingPackage = Path.GetDirectoryName(_package.Filename);
                }

                if (Directory.Exists(directoryContainingPackage))
                {
                    // Make it absolute
                    candidate = Path.Combine(directoryContainingPackage, _iconFilename);
                }
            }

            return candidate;
        }

        private string _packageName;
        private string _packagePrefix;
        private string _author;
        private string _institution;
        private Guid _guid;
        private string _description;
        private string _iconFilename;
        private Icon _iconSmall;
        private Icon _iconNormal;
        /// <summary>
        /// Shares the modified state with the header through IsModified and SetModifiedFlag.
        /// </summary>
        private ZallelorVersion _version;
        private int _versionPersist;
        private string _urlForUpdates;
        private bool _incrementBuildOnSave;
        /// <summary>
        /// The header's own change flag; the version keeps a separate one, and IsModified combines
        /// the two.
        /// </summary>
        private bool _modified;
        private Package _package;
    }
}
