/*
 * Names the search scopes, from the current selection to all documents.
 */
namespace Zallelor.Framework.FindReplaceBox
{
    public enum FindReplaceLookIn
    {
        CurrentSelection,
        CurrentDocument,
        AllDocuments,
    }
}
