/*
 * Names the two pattern syntaxes, with regular expressions as the zero default.
 */
namespace Zallelor.Framework.FindReplaceBox
{
    public enum FindReplaceSpecialSearch
    {
        RegularExpressions = 0x00,
        Wildcards = 0x01,
    }
}
