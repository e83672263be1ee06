/*
 * Names the two search directions, with Down as the zero default.
 */
namespace Zallelor.Framework.FindReplaceBox
{
    public enum FindReplaceDirection
    {
        Down = 0x00,
        Up   = 0x01,
    }
}
