/*
 * Describes one parameter (name, data type, pass mode, optional flag, description text and default
 * value) as an XML-serializable object whose modified flag is exposed through ISetModifiedFlag and
 * IModified.
 */
using System;
using System.Xml.Serialization;
using Zallelor.Common;

namespace Zallelor.EPrime.EStudio.Packages
{
    /// <summary> 
    /// Classe Parameter , classe representant un parametre
    /// </summary> 
    [Serializable]
	[ XmlRoot("Parameter")]
	public class Parameter: ISetModifiedFlag, IModified
    {

        private string _name;
        private string _dataType;
        private bool _optional;
        private string _description;
        private string _defaultValue;
        private PassBy _pass;

		private bool _modified;


        public Parameter ()
        {
            Reset();
        }

        /// <summary>
        /// Sets the string fields to empty and marks the instance as modified, so a new instance
        /// reports IsModified as true; _pass keeps its enum default.
        /// </summary>
        private void Reset()
        {
            _name="";
            _dataType="";
            _optional=false;
            _description="";
            _defaultValue="";
            _modified = true;

        }

        public string Name
        {
            get 
            {
                return _name;
            }
            set
            {
                // Stored trimmed, so " a " reads back as "a"; a null value throws from Trim.
                _name = value.Trim();
            }
            
        }


        public string DataType      {
            get {
                return _dataType;
            }
            set {
                _dataType = value.Trim();
            }
        }

        public PassBy Pass      {
            get {
                return _pass;
            }
            set {
                _pass = value;
            }
        }


        public bool Optional      {
            get {
                return _optional;
            }
            set {
                _optional = value;
            }
        }


        public string Description {
            get {
                return  _description; 
            }
            set {
                _description = value;
            }
        }

        public string DefaultValue {
            get {
                return _defaultValue;
            }
            set {
                _defaultValue = value;
            }
        }

		#region ISetModifiedFlag Members

		/// <summary>
		/// Determines if the object has been modified since creation
		/// </summary>
		public bool IsModified()
		{
			return _modified;
		}

		/// <summary>
		/// Sets the modified flag
		/// </summary>
		public void SetModifiedFlag(bool modified)
		{
			// The property setters never change this flag; only Reset and this method do, so edits
			// made through the properties do not show in IsModified until this is called.
			_modified = modified;
		}

		#endregion
	}
}
