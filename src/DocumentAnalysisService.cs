/*
 * Runs one document analysis as a fixed pipeline of text extraction, metadata extraction,
 * classification and registration suggestions, with each stage working from the previous stage's
 * output. Any collaborator not supplied gets a default instance. Cancellation reaches the caller,
 * while every other exception is turned into a Failed result instead of being thrown.
 */
namespace TalneFen;

public sealed class DocumentAnalysisService : IDocumentAnalysisService
{
    private readonly IDocumentTextExtractor _textExtractor;
    private readonly IDocumentMetadataExtractor _metadataExtractor;
    private readonly IDocumentClassificationService _classificationService;
    private readonly IDocumentRegistrationSuggestionService _suggestionService;

    public DocumentAnalysisService(IDocumentTextExtractor? textExtractor = null,
        IDocumentMetadataExtractor? metadataExtractor = null,
        IDocumentClassificationService? classificationService = null,
        IDocumentRegistrationSuggestionService? suggestionService = null)
    {
        // Each null dependency is replaced by a default instance, so callers may inject only the
        // stages they want to change.
        _textExtractor = textExtractor ?? new DocumentTextExtractor(null);
        _metadataExtractor = metadataExtractor ?? new DocumentMetadataExtractor();
        _classificationService = classificationService ?? new DocumentClassificationService(null);
        _suggestionService = suggestionService ?? new DocumentRegistrationSuggestionService();
    }

    public Task<DocumentAnalysisResult> AnalyzeAsync(string filePath, CancellationToken cancellationToken = default)
    {
        // Only the file name, not the full path, is passed on as the source name for suggestions.
        return AnalyzeCoreAsync(token => _textExtractor.ExtractAsync(filePath, token), Path.GetFileName(filePath), cancellationToken);
    }

    public Task<DocumentAnalysisResult> AnalyzeAsync(IReadOnlyList<string> filePaths, CancellationToken cancellationToken = default)
    {
        // The first path names the whole batch; a null or empty list gives a null source name, so
        // suggestions fall back to checklist data or text.
        return AnalyzeCoreAsync(token => _textExtractor.ExtractAsync(filePaths, token),
            filePaths is { Count: > 0 } ? Path.GetFileName(filePaths[0]) : null, cancellationToken);
    }

    private async Task<DocumentAnalysisResult> AnalyzeCoreAsync(
        Func<CancellationToken, Task<ExtractedDocumentText>> extractText,
        string? sourceFileName,
        CancellationToken cancellationToken)
    {
        try
        {
            // Extraction goes through the delegate so that its failures are caught by the same
            // handler as the later stages.
            var documentText = await extractText(cancellationToken);
            var result = await _metadataExtractor.ExtractAsync(documentText, cancellationToken);
            // Classification may replace the metadata result, and suggestions must run after it
            // because they read the final attributes and description.
            result = await _classificationService.ClassifyAsync(documentText, result, cancellationToken);
            // The builder starts from any suggestions already on the result, and its output
            // replaces that list.
            result.FieldSuggestions = _suggestionService.BuildSuggestions(result, documentText, sourceFileName).ToList();
            return result;
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so the caller can stop the work instead of receiving a
            // Failed result.
            throw;
        }
        catch (Exception ex)
        {
            // The failed result carries one error issue holding the exception message, and no
            // field suggestions are set on it here.
            return new DocumentAnalysisResult
            {
                Status = DocumentAnalysisStatus.Failed,
                StatusMessage = "Trovalo could not analyze this document. You can continue registration manually.",
                Issues = [new DocumentAnalysisIssue
                {
                    Code = DocumentAnalysisIssueCode.AnalysisFailed,
                    Severity = DocumentAnalysisIssueSeverity.Error,
                    Message = ex.Message
                }]
            };
        }
    }
}
