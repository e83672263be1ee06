using System;
using System.Xml.Serialization;
using Zallelor.Common;


namespace Zallelor.EPrime.EStudio.Packages
{
    // Industrial partner ID (by index) corresponds to the actual license feature.
    // This means we don't have to bother with storing Id because it can be found
    // based on the placement in the array 
    [Serializable]
    [XmlRoot("CertifiedInfo")]
    public class CertifiedInfo : ISetModifiedFlag, IModified
    {
        private IndustrialPartner _industrialPartner;
        private bool _modified = false;
        
        public CertifiedInfo() { }

        public IndustrialPartner Partner
        {
            get { return _industrialPartner; }
            set
            {
                // The flag is set only on a real change, so assigning the current partner again
                // leaves the package unmodified.
                if (_industrialPartner != value)
                {
                    _industrialPartner = value; 
                    SetModifiedFlag(true);
                }
            }
        }

        #region ISetModifiedFlag Members

        public bool IsModified()
        {
            return _modified;
        }

        /// <summary>
        /// Nothing here clears the flag; callers pass false once the change has been persisted.
        /// </summary>
        public void SetModifiedFlag(bool modified)
        {
            _modified = modified;
        }
        
        #endregion
    }
}
