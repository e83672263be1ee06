/*
 * Lists the find/replace operations; ReachedEnd implicitly takes 4, and None is -1.
 */
namespace Zallelor.Framework.FindReplaceBox
{
    public enum FindReplaceAction
    {
        Find = 0x00,
        Replace = 0x01,
        Mark = 0x02,
        Last = 0x03,
        ReachedEnd,
        None = -1,
    }
}
