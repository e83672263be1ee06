// Stand-in for the hardware licence key's library (Aladdin.HASP). No key can be had here, so every
// call answers that no key was found and nothing is ever granted: the licence checks that use it
// stay in force and always refuse.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk,
        HaspNotFound,
    }

    public class HaspFeature
    {
        public HaspFeature(int feature)
        {
        }
    }

    public class Hasp
    {
        public const string KeyInfo = "keyinfo";

        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(byte[] vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus GetSessionInfo(string format, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }

        public static HaspStatus GetInfo(string scope, string format, byte[] vendorCode, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }
    }
}
