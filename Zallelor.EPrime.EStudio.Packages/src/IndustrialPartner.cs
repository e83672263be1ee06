/*
 * Defines numeric license feature identifiers and a value type pairing a display name with one of
 * them. Partners compare by both name and id, and CertifiedInfo.Partner relies on that comparison
 * to decide when to raise its modified flag.
 */
using System;
using System.Xml.Serialization;
using Zallelor.Common;

namespace Zallelor.EPrime.EStudio.Packages
{
    // HASP features ID (by index) corresponds to the actual license feature.
    // this can represent a collection of HASP features
    //
    [Serializable]
    public enum IndustrialPartnerId
    {
        /// <summary>
        /// Each XmlEnum attribute makes XML serialization write the number as text, so a value is
        /// stored as, for example, "201" rather than the member name.
        /// </summary>
        [XmlEnum("2")] HaspMaxKey = 2,
        [XmlEnum("200")] BaseFeature = 200,
        [XmlEnum("201")] Tobii = 201,
        [XmlEnum("202")] EGI = 202,
        [XmlEnum("203")] SMI = 203,
        [XmlEnum("204")] Feature204 = 204,
        [XmlEnum("205")] Feature205 = 205,
        [XmlEnum("206")] Feature206 = 206,
        [XmlEnum("207")] Feature207 = 207,
        [XmlEnum("208")] Feature208 = 208,
        [XmlEnum("209")] Feature209 = 209,
        [XmlEnum("210")] Feature210 = 210,
        [XmlEnum("211")] Feature211 = 211,
        [XmlEnum("212")] Feature212 = 212,
        [XmlEnum("213")] Feature213 = 213,
        [XmlEnum("214")] Feature214 = 214,
        [XmlEnum("215")] Feature215 = 215,
        [XmlEnum("216")] Feature216 = 216,
        [XmlEnum("217")] Feature217 = 217,
        [XmlEnum("218")] Feature218 = 218,
        [XmlEnum("219")] Feature219 = 219,
        [XmlEnum("220")] Feature220 = 220,
        [XmlEnum("221")] Feature221 = 221,
        [XmlEnum("222")] Feature222 = 222,
        [XmlEnum("223")] Feature223 = 223,
        [XmlEnum("224")] Feature224 = 224,
        [XmlEnum("225")] Feature225 = 225,
        [XmlEnum("226")] Feature226 = 226,
        [XmlEnum("227")] Feature227 = 227,
        [XmlEnum("228")] Feature228 = 228,
        [XmlEnum("229")] Feature229 = 229,
        [XmlEnum("230")] DrasaNia = 230,
        /// <summary>
        /// EndFeatureRange is the highest value listed; no member is defined for 0, which is the
        /// default of this enum.
        /// </summary>
        [XmlEnum("231")] EndFeatureRange = 231
    }

    [Serializable]
    [XmlRoot("IndustrialPartner")]
    public struct IndustrialPartner
    {
        public IndustrialPartner(string name, IndustrialPartnerId id)
        {
            // Assigning a default instance first gives every backing field a value, which a struct
            // constructor needs before it may call the auto-property setters below.
            this = new IndustrialPartner();
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            // For a partner named "EGI" with Id EGI this gives "EGI [id: 202]", because the cast
            // prints the number rather than the enum name.
            return string.Format("{0} [id: {1}]",Name,(int)Id);
        }

        /// <summary>
        /// Two partners are treated as equal when their names and ids both match; a default
        /// instance has a null Name and an Id of 0.
        /// </summary>
        public static bool operator ==(IndustrialPartner a, IndustrialPartner b)
        {
            // if both are null, or both are same instance, return true
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // if one is null, but not both, return false
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // String == compares ordinally and is case-sensitive, so "SMI" and "smi" with the same
            // id are not equal.
            return (a.Name == b.Name && a.Id == b.Id);
        }
        public static bool operator !=(IndustrialPartner a, IndustrialPartner b)
        {
            return !(a == b);
        }

        public string Name { get; set; }
        public IndustrialPartnerId Id { get; set; }
    }
}
