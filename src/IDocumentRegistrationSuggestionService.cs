/*
 * Builds field suggestions synchronously from an analysis result; the document text and the source
 * file name are optional and default to null.
 */
using System.Collections.Generic;

namespace TalneFen
{
    public interface IDocumentRegistrationSuggestionService
    {
        IReadOnlyList<DocumentFieldSuggestion> BuildSuggestions(
            DocumentAnalysisResult analysisResult,
            ExtractedDocumentText documentText = null,
            string sourceFileName = null);
    }
}
