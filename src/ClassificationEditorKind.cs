/*
 * Internal enum naming two editor kinds, collections and media types, with fixed numeric values.
 */
namespace TalneFen
{
    internal enum ClassificationEditorKind
    {
        Collections = 0,
        MediaTypes = 1
    }
}
