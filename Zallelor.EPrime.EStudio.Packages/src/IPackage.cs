/*
 * Declares what every package type exposes: its routines and references as untyped lists, a
 * header, text blocks for declarations and for global and package setup and teardown, a file name,
 * a read-only feature value, and operations to open, save and check certification.
 */
using System.Collections;
using System.Xml.Serialization;
using Zallelor.Common;

namespace Zallelor.EPrime.EStudio.Packages
{
	/// <summary>
    /// Provides a generic interface for dealing with packages
    /// </summary>
    /// 
    public interface IPackage
    {
		ArrayList Routines { get; set; }
		ArrayList References { get; set; }
        string Declare { get; set; }
		Header Header { get; set; }
        string Global { get; set; }
        string InitGlobals { get; set; }
        string UnInitGlobals { get; set; }
        string InitPackages { get; set; }
        string UnInitPackages { get; set; }
        string Filename { get; set; }
        int PackageFeatures { get; }

        bool CanOpen();
        void Save();
        void SaveAs(string filename);
        bool Open();
        bool IsCertified();    
    }
}
