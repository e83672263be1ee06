/*
 * Holds a package's routines in a list that XML serialization writes as a "Routines" array of
 * "Routine" elements. The associated package lives in a static field shared by all instances and
 * is excluded from XML.
 */
using System.Collections.Generic;


namespace Zallelor.EPrime.EStudio.Packages
{
	// holds the routines of a package
	public class RoutineManager
	{
		protected List<Routine> _routines;
		protected static Package _associatedPackage;

		public RoutineManager() : this(null) { }
		public RoutineManager(Package associatedPackage)
		{
			_routines = new List<Routine>();
			// Since the field is static, constructing any manager, including through the
			// parameterless constructor passing null, replaces the package seen by every instance.
			_associatedPackage = associatedPackage;
		}
		
		[System.Xml.Serialization.XmlIgnore]
		public static Package AssociatedPackage
		{
			get { return _associatedPackage; }
			set { _associatedPackage = value; }
		}

		[System.Xml.Serialization.XmlArray("Routines")]
		[System.Xml.Serialization.XmlArrayItem("Routine", typeof(Routine))]		
		public List<Routine> Routines
		{
			get { return _routines; }
			set { _routines = value; }
		}
	}
}
