/*
 * Holds constant field labels for document analysis, so every part of the code that shows or looks
 * up a field uses the same spelling.
 */
namespace TalneFen
{
    public static class DocumentAnalysisFieldNames
    {
        /// <summary>
        /// The constant's name and its text differ: ProposedFileName holds the label "File Name".
        /// </summary>
        public const string ProposedFileName = "File Name";
        public const string Description = "Description";
        public const string Notes = "Notes";
        public const string Subject = "Subject";
        public const string DocumentDate = "Document Date";
        public const string Pages = "Pages";
        public const string Originator = "Originator";
        public const string DocumentType = "Document Type";
        public const string Category = "Category";
        public const string Folder = "Folder";
    }
}
