/*
 * Answers which partner features a connected HASP key grants and supplies the fixed list of
 * partners with their names and images. IsIndustrialPartnerConnected rebuilds a byte array from
 * forty embedded data arrays by following chained pointers, logs in with it, and then queries the
 * key for the requested feature and the base feature, both scoped to the logged-in key's id. A key
 * holding DrasaNia counts as having every feature. GetConnectedIndustrialPartners filters the
 * static partner list through that check, and the lookup helpers search the same list or a fixed
 * id range. Nothing is kept between calls, so every check talks to the key again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Aladdin.HASP;
using System.Xml;
using Zallelor.EPrime.EStudio.License;
using System.Diagnostics;

using Zallelor.EPrime.EStudio.Packages.Properties;

namespace Zallelor.EPrime.EStudio.Packages
{
    public static class IndustrialPartnerManager
    {
        /// <summary>
        /// Linear search of the fixed partner list; BaseFeature, EndFeatureRange and any other id
        /// not in that list return false with the out value set to default.
        /// </summary>
        public static bool TryGetIndustrialPartnerFromId(IndustrialPartnerId id, out IndustrialPartner industrialPartner)
        {
            foreach (IndustrialPartner partner in GetIndustrialPartners())
            {
                if (partner.Id == id)
                {
                    industrialPartner = partner;
                    return true;
                }
            }
            industrialPartner = default(IndustrialPartner);
            return false;
        }

        /// <summary>
        /// Returns a resource image for the named partners. Feature205 through Feature229 and
        /// DrasaNia all map to the same image, while BaseFeature, EndFeatureRange and unrecognised
        /// ids get a new blank 1x1 bitmap.
        /// </summary>
        public static Image GetImageFromId(IndustrialPartnerId id)
        {
            switch (id)
            {
                case IndustrialPartnerId.BaseFeature:
                    return new Bitmap(1, 1);
                case IndustrialPartnerId.Tobii:
                    return Resources.IndustrialPartner_Tobii;
                case IndustrialPartnerId.EGI:
                    return Resources.IndustrialPartner_EGI;
                case IndustrialPartnerId.SMI:
                    return Resources.IndustrialPartner_SMI;
                case IndustrialPartnerId.Feature204:
                    return Resources.IndustrialPartner_SmartEyeAB;
                case IndustrialPartnerId.Feature205:
                case IndustrialPartnerId.Feature206:
                case IndustrialPartnerId.Feature207:
                case IndustrialPartnerId.Feature208:
                case IndustrialPartnerId.Feature209:
                case IndustrialPartnerId.Feature210:
                case IndustrialPartnerId.Feature211:
                case IndustrialPartnerId.Feature212:
                case IndustrialPartnerId.Feature213:
                case IndustrialPartnerId.Feature214:
                case IndustrialPartnerId.Feature215:
                case IndustrialPartnerId.Feature216:
                case IndustrialPartnerId.Feature217:
                case IndustrialPartnerId.Feature218:
                case IndustrialPartnerId.Feature219:
                case IndustrialPartnerId.Feature220:
                case IndustrialPartnerId.Feature221:
                case IndustrialPartnerId.Feature222:
                case IndustrialPartnerId.Feature223:
                case IndustrialPartnerId.Feature224:
                case IndustrialPartnerId.Feature225:
                case IndustrialPartnerId.Feature226:
                case IndustrialPartnerId.Feature227:
                case IndustrialPartnerId.Feature228:
                case IndustrialPartnerId.Feature229:
                case IndustrialPartnerId.DrasaNia:
                    return Resources.IndustrialPartner_ZALLELOR;
                case IndustrialPartnerId.EndFeatureRange:
                default:
                    return new Bitmap(1, 1);
            }
        }

        /// <summary>
        /// Reads the id of the session's key from the key-info XML at
        /// hasp_info/keyspec/hasp/haspid. A non-OK status, a missing node, text that does not parse
        /// as an Int32, or any other exception all give 0.
        /// </summary>
        private static int GetUniqueId(Hasp hasp)
        {
            try
            {
                HaspStatus status;
                string haspInfo = "";

                status = hasp.GetSessionInfo(Hasp.KeyInfo, ref haspInfo);
                if (status == HaspStatus.StatusOk)
                {
                    // Parse XML document
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(haspInfo);
                    XmlNode haspid = doc.SelectSingleNode("hasp_info/keyspec/hasp/haspid");
                    if (haspid != null)
                    {
                        int uniqueId = Convert.ToInt32(haspid.InnerText);
                        return uniqueId;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Builds the XML scope that limits a query to one feature on one key: the feature id, then
        /// keys of type HASP-HL with version 3.00 and cmp="ge", then the given key id, with search
        /// inserted innermost. Example: feature 201 and id 7 give &lt;haspscope&gt;&lt;feature
        /// id="201" &gt;&lt;hasp version="3.00" cmp="ge"&gt;&lt;hasp type="HASP-HL"&gt;&lt;hasp
        /// id="7"&gt; followed by search and the closing tags.
        /// </summary>
        private static string GetScope(int feature, string search, int uniqueId)
        {
            string scope = "";
            scope += "<haspscope>";
            scope += string.Format("<feature id=\"{0}\" >", feature);
            scope += "<hasp version=\"3.00\" cmp=\"ge\">";
            scope += "<hasp type=\"HASP-HL\">";
            scope += string.Format("<hasp id=\"{0}\">", uniqueId);
            scope += search;
            scope += "</hasp>";
            scope += "</hasp>";
            scope += "</hasp>";
            scope += "</feature>";
            scope += "</haspscope>";
            return scope;
        }

        /// <summary>
        /// Returns true only when the key grants both the requested feature and the base feature
        /// and each query returns exactly one key id; any exception during login or the queries
        /// gives false. Each call for a feature other than DrasaNia first runs the whole check for
        /// DrasaNia, so it may cost two logins.
        /// </summary>
        public static bool IsIndustrialPartnerConnected(IndustrialPartnerId featureId)
        {
            // A key holding DrasaNia unlocks every feature. The DrasaNia check skips this branch,
            // so the recursion stops after one level.
            if (featureId != IndustrialPartnerId.DrasaNia)
            {   // Zallelor has all features
                if (IsIndustrialPartnerConnected(IndustrialPartnerId.DrasaNia))
                {
                    return true;
                }
            }

            // The session object is bound to the requested feature id; the login below opens it
            // for that feature.
            Hasp hasp = new Hasp(new HaspFeature((int)featureId));
            if (hasp != null)
            {
                byte segment = 0; // First dataset = 0, second = 1, and so on
                short idx = 0; // Current position inside segment
                short start = 0;
                short end = 0;
                byte datapacket = 0;
                short datapacketstart = 0;
                short datapacketlength = 0;

                // Fixed starting point: entry 32 of the list assembled below, reading from byte 5.
                segment = 32;
                idx = 5;

                byte[] buf = null;

                // CREATE DATA BUFFER
                ArrayList databuffers = new ArrayList();
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA0);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA1);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA2);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA3);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA4);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA5);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA6);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA7);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA8);
                databuffers.Add(DataSegment1.DATA_SEGMENT1_DATA9);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA0);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA1);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA2);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA3);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA4);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA5);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA6);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA7);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA8);
                databuffers.Add(DataSegment2.DATA_SEGMENT2_DATA9);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA0);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA1);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA2);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA3);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA4);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA5);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA6);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA7);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA8);
                databuffers.Add(DataSegment3.DATA_SEGMENT3_DATA9);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA0);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA1);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA2);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA3);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA4);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA5);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA6);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA7);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA8);
                databuffers.Add(DataSegment4.DATA_SEGMENT4_DATA9);
                // FINISH CREATING DATA BUFFER

                buf = (byte[])databuffers[segment];

                // Header at the start position: one byte naming the array that holds the first
                // chunk, then three Int16 values read with BitConverter in machine byte order: the
                // chunk's start offset, its length, and the total size of the assembled data. From
                // byte 5 these occupy bytes 5, 6–7, 8–9 and 10–11.
                datapacket = buf[idx++];
                datapacketstart = BitConverter.ToInt16(buf, idx);
                idx += 2;
                datapacketlength = BitConverter.ToInt16(buf, idx);
                idx += 2;
                short DataSize = BitConverter.ToInt16(buf, idx);

                // COMBINE BUFFERS
                buf = (byte[])databuffers[datapacket];
                // From here start is the read offset in the current array and end is the length of
                // the current chunk.
                start = datapacketstart;
                end = datapacketlength;

                // DATA BUFFER
                byte[] data = new byte[DataSize];
                // idx is reused as the write position in the output array.
                idx = 0;

                // Copies chunks until the output is full. After each chunk, the five bytes that
                // directly follow it in the same array point to the next chunk: an array index
                // byte, an Int16 start offset and an Int16 length. Example: a chunk at start 40
                // with length 10 copies bytes 40–49, then reads the next array index from byte 50,
                // its start from 51–52 and its length from 53–54.
                while (true)
                {
                    int s = start + end;
                    while (start < s)
                    {
                        data[idx] = buf[start];
                        if (idx >= data.Length)
                        {
                            break;
                        }
                        start++;
                        idx++;
                    }

                    // The loop ends here once the copied chunk lengths add up to DataSize; until
                    // then it follows another pointer.
                    if (idx >= data.Length)
                    {
                        break;
                    }

                    // Move to next data packet
                    datapacket = buf[start];
                    start++;
                    datapacketstart = BitConverter.ToInt16(buf, start);
                    start += 2;
                    datapacketlength = BitConverter.ToInt16(buf, start);
                    start += 2;

                    // COMBINE BUFFERS
                    buf = (byte[])databuffers[datapacket];
                    start = datapacketstart;
                    end = datapacketlength;
                }

                // The login uses the assembled bytes; every failure from here on is turned into
                // false by the catch.
                try
                {
                    hasp.Login((byte[])data);
                    // Limits the following queries to this key's id; if the id could not be read,
                    // the scope names id 0.
                    int uniqueId = GetUniqueId(hasp);

                    // Get v1 scope for the given feature id
                    string scope = GetScope((int)featureId, "", uniqueId);

                    // get v1 scope for the base-feature
                    string baseFeatureScopeString = GetScope((int)IndustrialPartnerId.BaseFeature, "", uniqueId);

                    // The scope to retrieve information
                    string format = "<haspformat><hasp> <element name=\"id\" /></hasp></haspformat>";

                    // Both queries go through the static GetInfo with their own scope and the same
                    // format, which asks only for the id element, and pass the assembled bytes
                    // again.
                    string infoForItem = null;
                    HaspStatus infoForItemStatus = Hasp.GetInfo(scope, format, data, ref infoForItem);

                    string infoForBaseFeature = null;
                    HaspStatus infoForBaseFeatureStatus = Hasp.GetInfo(baseFeatureScopeString, format, data, ref infoForBaseFeature);

                    // Request current dongle information
                    switch (infoForItemStatus)
                    {
                        // A feature counts only if both it and the base feature are found on the
                        // key, so a partner feature alone is not enough.
                        case HaspStatus.StatusOk:
                            if (infoForBaseFeatureStatus == HaspStatus.StatusOk)
                            {
                                // Parse XML document
                                XmlDocument xmldoc = new XmlDocument();
                                xmldoc.LoadXml(infoForItem);

                                XmlDocument xmldocOfBaseFeature = new XmlDocument();
                                xmldocOfBaseFeature.LoadXml(infoForBaseFeature);

                                XmlNodeList xmlnodelist = xmldoc.SelectNodes("hasp_info/hasp/id");
                                XmlNodeList xmlnodelistOfBase = xmldocOfBaseFeature.SelectNodes("hasp_info/hasp/id");

                                // Exactly one id must come back for each query; zero or several
                                // matching keys both fail.
                                if(xmlnodelist != null &&
                                   xmlnodelistOfBase != null &&
                                   xmlnodelist.Count == 1 &&
                                   xmlnodelistOfBase.Count == 1)
                                {  // We're done - valid info for keyId and it's the only id.
                                    return true;
                                }
                                else
                                {
                                    // There are situations where there is more than one Id
                                    // This will cause problems, so we don't want this to 'work'.

                                    Debug.Assert(xmlnodelist != null);
                                    // In debug builds these report which condition failed; in
                                    // release builds execution falls through to break and returns
                                    // false.
                                    Debug.Assert(xmlnodelistOfBase != null);
                                    Debug.Assert(xmlnodelist.Count == 1);
                                    Debug.Assert(xmlnodelistOfBase.Count == 1);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// True only for ids in the partner range 201 to 230 that also appear in the partner list.
        /// The range test short-circuits, so out-of-range ids skip the search, and the initial
        /// value of partner is overwritten by the out parameter.
        /// </summary>
        public static bool DoesInfoExistForIndustrialPartner(IndustrialPartnerId featureId)
        {
            IndustrialPartner partner = new IndustrialPartner();
            
            if (IsIndustrialPartnerFeature((int)featureId) &&
                IndustrialPartnerManager.TryGetIndustrialPartnerFromId(featureId, out partner))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Exclusive bounds: 200 and 231 give false, 201 and 230 give true.
        /// </summary>
        public static bool IsIndustrialPartnerFeature(int featureId)
        {
            if (featureId > 200 && featureId < 231)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lazy: every enumeration queries the key again. Without the base feature nothing is
        /// yielded. With DrasaNia every partner is yielded without further checks.
        /// </summary>
        public static IEnumerable<IndustrialPartner> GetConnectedIndustrialPartners()
        {
            // These key checks run when enumeration starts, not when the method is called.
            if (IsIndustrialPartnerConnected(IndustrialPartnerId.BaseFeature))
            {
                if (IsIndustrialPartnerConnected(IndustrialPartnerId.DrasaNia))
                {
                    foreach (var industrialPartner in GetIndustrialPartners())
                    {
                        yield return industrialPartner;
                    }
                }
                else
                {
                    // DrasaNia is known to be absent here, yet each per-partner check still
                    // re-runs the DrasaNia test first, so every partner costs two full key checks.
                    foreach (var industrialPartner in IndustrialPartnerManager.GetIndustrialPartners())
                    {
                        if (IndustrialPartnerManager.IsIndustrialPartnerConnected(industrialPartner.Id))
                        {
                            yield return industrialPartner;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thirty partners in a fixed order, newly constructed on each enumeration: the first three
        /// ids, Feature204 through Feature229, and DrasaNia. BaseFeature and EndFeatureRange are
        /// not included.
        /// </summary>
        public static IEnumerable<IndustrialPartner> GetIndustrialPartners()
        {
            yield return new IndustrialPartner("Tobii", IndustrialPartnerId.Tobii);
            yield return new IndustrialPartner("EGI", IndustrialPartnerId.EGI);
            yield return new IndustrialPartner("SMI", IndustrialPartnerId.SMI);
            yield return new IndustrialPartner("Feature204", IndustrialPartnerId.Feature204);
            yield return new IndustrialPartner("Feature205", IndustrialPartnerId.Feature205);
            yield return new IndustrialPartner("Feature206", IndustrialPartnerId.Feature206);
            yield return new IndustrialPartner("Feature207", IndustrialPartnerId.Feature207);
            yield return new IndustrialPartner("Feature208", IndustrialPartnerId.Feature208);
            yield return new IndustrialPartner("Feature209", IndustrialPartnerId.Feature209);
            yield return new IndustrialPartner("Feature210", IndustrialPartnerId.Feature210);
            yield return new IndustrialPartner("Feature211", IndustrialPartnerId.Feature211);
            yield return new IndustrialPartner("Feature212", IndustrialPartnerId.Feature212);
            yield return new IndustrialPartner("Feature213", IndustrialPartnerId.Feature213);
            yield return new IndustrialPartner("Feature214", IndustrialPartnerId.Feature214);
            yield return new IndustrialPartner("Feature215", IndustrialPartnerId.Feature215);
            yield return new IndustrialPartner("Feature216", IndustrialPartnerId.Feature216);
            yield return new IndustrialPartner("Feature217", IndustrialPartnerId.Feature217);
            yield return new IndustrialPartner("Feature218", IndustrialPartnerId.Feature218);
            yield return new IndustrialPartner("Feature219", IndustrialPartnerId.Feature219);
            yield return new IndustrialPartner("Feature220", IndustrialPartnerId.Feature220);
            yield return new IndustrialPartner("Feature221", IndustrialPartnerId.Feature221);
            yield return new IndustrialPartner("Feature222", IndustrialPartnerId.Feature222);
            yield return new IndustrialPartner("Feature223", IndustrialPartnerId.Feature223);
            yield return new IndustrialPartner("Feature224", IndustrialPartnerId.Feature224);
            yield return new IndustrialPartner("Feature225", IndustrialPartnerId.Feature225);
            yield return new IndustrialPartner("Feature226", IndustrialPartnerId.Feature226);
            yield return new IndustrialPartner("Feature227", IndustrialPartnerId.Feature227);
            yield return new IndustrialPartner("Feature228", IndustrialPartnerId.Feature228);
            yield return new IndustrialPartner("Feature229", IndustrialPartnerId.Feature229);
            yield return new IndustrialPartner("DrasaNia, Inc", IndustrialPartnerId.DrasaNia);
        }
    }
}
