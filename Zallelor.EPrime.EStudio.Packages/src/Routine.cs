using System;
using System.Collections;
using System.Xml.Serialization;
using Zallelor.Common;

namespace Zallelor.EPrime.EStudio.Packages
{
	/// <summary>
	/// A routine of a package: its name, its code and its parameters.
	/// </summary>
	[Serializable]
	[XmlRoot("Routine")]
	public class Routine : ISetModifiedFlag, IModified
	{
		Package _package;
		string _name;
		string _code;
		ArrayList _parameters;
		bool _modified;

		public Routine()
		{
			_package = null;
			_name = "";
			_code = "";
			_parameters = new ArrayList();
			// A new routine counts as modified until it is loaded or saved, like a Reference.
			_modified = true;
		}

		[XmlElement("Name")] public string Name
		{
			get {return _name;}
			set
			{
				if (_name != value)
				{
					_name = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlElement("Code")] public string Code
		{
			get {return _code;}
			set
			{
				if (_code != value)
				{
					_code = value;
					SetModifiedFlag(true);
				}
			}
		}

		[XmlArray("Parameters")]
		[XmlArrayItem("Parameter", typeof(Parameter))]
		public ArrayList Parameters
		{
			get {return _parameters;}
			set
			{
				_parameters = value;
				SetModifiedFlag(true);
			}
		}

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
			foreach (Parameter p in _parameters)
			{
				if (p.IsModified())
					return true;
			}

			return _modified;
		}

		public void SetModifiedFlag(bool modified)
		{
			// The flag is passed to the parameters in both directions, as Reference does with its
			// version.
			foreach (Parameter p in _parameters)
			{
				p.SetModifiedFlag(modified);
			}

			_modified = modified;
		}

		#endregion
	}
}
