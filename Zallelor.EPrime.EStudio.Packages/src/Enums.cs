/*
 * Nested enums: two with matching Inherit, Procedure and Object values, and one whose members are
 * each a distinct single bit.
 */
using System;

namespace Zallelor.EPrime.EStudio.Packages
{
    public class Enums
    {
        public enum GeneratePostRun
        {
            Inherit = 0,
            Procedure = 1,
            Object = 2,
        }

        public enum GeneratePreRun
        {
            Inherit = 0,
            Procedure = 1,
            Object = 2,
        }

        public enum StudioFeatures
        {
            Professional = 1 << 30,
            Standard = 1 << 29,
            StudioCertifiePackageFeature = 1 << 28,
            Evaluation = 1 << 0,
            OpenUniversity = 1 << 1,
        }
    }
}
