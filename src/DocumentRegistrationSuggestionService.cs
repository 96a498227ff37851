/*
 * Builds the field suggestions offered when a document is registered, from an analysis result plus
 * optional extracted text and source file name. Suggestions already on the result are kept with
 * one per field name, and because new ones are added only for names not yet present, existing
 * entries take precedence. A checklist number attribute leads to fixed description, subject and
 * type values, and a file name when a business name is also present. Otherwise the title and type
 * are guessed from the file name and opening text, gated by OCR confidence. Still-null result
 * properties are filled along the way, and a Notes suggestion is compiled last.
 */
namespace TalneFen;

public sealed class DocumentRegistrationSuggestionService : IDocumentRegistrationSuggestionService
{
    public IReadOnlyList<DocumentFieldSuggestion> BuildSuggestions(
        DocumentAnalysisResult analysisResult,
        ExtractedDocumentText? documentText = null,
        string? sourceFileName = null)
    {
        // The result is required, while the text and file name may be null.
        ArgumentNullException.ThrowIfNull(analysisResult);

        // Blank-named suggestions are dropped, and for each field name, compared
        // case-insensitively, only the last one survives; for example, "Subject" followed by
        // "subject" keeps the second.
        var suggestions = analysisResult.FieldSuggestions
            .Where(suggestion => !string.IsNullOrWhiteSpace(suggestion.FieldName))
            .GroupBy(suggestion => suggestion.FieldName, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.Last())
            .ToList();

        // FindAttribute returns the last matching attribute, so a later duplicate overrides an
        // earlier one.
        var checklistReference = FindAttribute(analysisResult, "ChecklistNumber");
        var businessName = FindAttribute(analysisResult, "BusinessName");
        // Without usable text the confidence is 0, which turns off both title inference and
        // content-based typing below.
        var textConfidence = documentText?.HasUsableText == true ? GetTextConfidence(documentText) : 0m;
        var likelyTitle = documentText?.HasUsableText == true && textConfidence >= 0.5m
            ? FindLikelyTitle(documentText)
            : null;

        var hasStructuredChecklist = !string.IsNullOrWhiteSpace(checklistReference) && !string.IsNullOrWhiteSpace(businessName);
        var cleanedSourceFileName = CleanSourceFileName(sourceFileName);
        // File name priority is the checklist title, then the cleaned source file name, then the
        // likely title from the text.
        var fileName = hasStructuredChecklist
            ? $"New Business Checklist for {businessName}"
            : cleanedSourceFileName ?? likelyTitle;
        if (!string.IsNullOrWhiteSpace(fileName))
        {
            // Confidence follows the chosen source: 0.92 for a checklist, 0.85 for a file name and
            // 0.76 for a title.
            var confidence = hasStructuredChecklist ? 0.92m : !string.IsNullOrWhiteSpace(cleanedSourceFileName) ? 0.85m : 0.76m;
            AddSuggestedField(suggestions, "File Name", fileName, confidence,
                hasStructuredChecklist
                    ? "Inferred from the extracted checklist type and business name."
                    : !string.IsNullOrWhiteSpace(cleanedSourceFileName)
                        ? "Suggested from the imported file name."
                        : "Inferred from prominent text near the beginning of the document.",
                MetadataSourceType.Suggested);
            // A proposed file name that is already on the result is kept.
            analysisResult.ProposedFileName ??= fileName;
        }

        if (!string.IsNullOrWhiteSpace(checklistReference))
        {
            // State picks the description; for example, "Connecticut" gives the fixed startup
            // text, a blank state gives the generic text, and "Ohio" gives "Ohio Business
            // Checklist".
            var state = FindAttribute(analysisResult, "State");
            AddSuggestedField(suggestions, "Description",
                state?.Equals("Connecticut", StringComparison.OrdinalIgnoreCase) == true
                    ? "Connecticut Business Startup Checklist"
                    : string.IsNullOrWhiteSpace(state) ? "Business Startup Checklist" : $"{state} Business Checklist",
                0.90m,
                $"Inferred from extracted checklist reference {checklistReference} and state metadata.",
                MetadataSourceType.Suggested);
            AddSuggestedField(suggestions, "Subject", "Business Registration and Startup Requirements", 0.88m,
                $"Inferred from extracted checklist reference {checklistReference} and supported business-registration keywords.",
                MetadataSourceType.Suggested);
            AddSuggestedField(suggestions, "Document Type", "Business Checklist", 0.92m,
                $"Inferred from the extracted checklist reference {checklistReference}.",
                MetadataSourceType.Suggested);
            // The values are read back from the list rather than used as literals, so a suggestion
            // that existed earlier for the field wins over the one just proposed. Last cannot
            // throw here because each field name is now present exactly once.
            analysisResult.Description ??= suggestions.Last(item => item.FieldName.Equals("Description", StringComparison.OrdinalIgnoreCase)).Value;
            analysisResult.Subject ??= suggestions.Last(item => item.FieldName.Equals("Subject", StringComparison.OrdinalIgnoreCase)).Value;
            analysisResult.DocumentType ??= suggestions.Last(item => item.FieldName.Equals("Document Type", StringComparison.OrdinalIgnoreCase)).Value;
        }
        else if (documentText?.HasUsableText == true)
        {
            if (!string.IsNullOrWhiteSpace(likelyTitle))
            {
                // Confidence is capped at 0.72, so a text confidence of 0.95 gives 0.72 and 0.6
                // stays 0.6.
                var confidence = Math.Min(0.72m, textConfidence);
                AddSuggestedField(suggestions, "Subject", likelyTitle, confidence,
                    "Inferred from prominent text near the beginning of the document.", MetadataSourceType.Suggested);
                analysisResult.Subject ??= likelyTitle;
            }

            // Below 0.5 confidence an empty text is passed, so only the file name can decide the
            // type.
            var documentType = InferDocumentType(sourceFileName, textConfidence >= 0.5m ? documentText.FullText : string.Empty);
            if (!string.IsNullOrWhiteSpace(documentType))
            {
                // The cap is 0.78, and a low text confidence such as 0.4 passes through, which
                // leaves the suggestion unselected by default.
                var confidence = Math.Min(0.78m, textConfidence);
                AddSuggestedField(suggestions, "Document Type", documentType, confidence,
                    $"Inferred from the document name and content ({sourceFileName ?? "unnamed document"}).",
                    MetadataSourceType.Suggested);
                analysisResult.DocumentType ??= documentType;
            }
        }

        // Notes are built last so that they see the description filled in above.
        AddNotesSuggestion(suggestions, analysisResult);

        return suggestions;
    }

    private static void AddNotesSuggestion(List<DocumentFieldSuggestion> suggestions, DocumentAnalysisResult result)
    {
        List<string> lines = [];
        var hasSummary = false;

        if (!string.IsNullOrWhiteSpace(result.Description))
        {
            lines.Add($"Summary: {result.Description.Trim()}");
            hasSummary = true;
        }

        // Attributes are grouped by a letters-and-digits lowercase name plus the trimmed value, so
        // "Business Name" and "business_name" with equal values yield one line labelled from the
        // first one.
        foreach (var attribute in result.Attributes
                     .Where(attribute => !string.IsNullOrWhiteSpace(attribute.AttributeValue))
                     .GroupBy(attribute => new
                     {
                         Name = NormalizeNoteLabel(attribute.AttributeName),
                         Value = attribute.AttributeValue.Trim()
                     })
                     .Select(group => group.First()))
        {
            lines.Add($"{HumanizeLabel(attribute.AttributeName)}: {attribute.AttributeValue.Trim()}");
        }

        // With no summary and no non-blank attributes, no Notes suggestion is added.
        if (lines.Count == 0)
        {
            return;
        }

        // When the notes hold the summary, no separate Description suggestion is offered.
        if (hasSummary)
            suggestions.RemoveAll(suggestion => suggestion.FieldName.Equals("Description", StringComparison.OrdinalIgnoreCase));
        // With a summary the confidence is fixed at 0.85. Otherwise it is the lowest confidence
        // among all attributes, including those left out of the notes, or 0.90 when none has a
        // confidence.
        var confidence = hasSummary
            ? 0.85m
            : result.Attributes
                .Where(attribute => attribute.Confidence.HasValue)
                .Select(attribute => attribute.Confidence!.Value)
                .DefaultIfEmpty(0.90m)
                .Min();

        // The source type is Mixed when a summary is included and Inferred when the notes hold
        // attributes only.
        AddSuggestedField(suggestions, "Notes", string.Join(Environment.NewLine, lines), confidence,
            "Compiled from the document summary and document-specific extracted facts.",
            hasSummary ? MetadataSourceType.Mixed : MetadataSourceType.Inferred);
    }

    private static string NormalizeNoteLabel(string value)
    {
        // For example, "Checklist_Number" becomes "checklistnumber".
        return new string(value.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
    }

    private static string HumanizeLabel(string value)
    {
        var normalized = value.Trim();
        // Spaces are inserted at camel-case boundaries, so "ChecklistNumber" becomes "Checklist
        // Number" and "HTMLReport" becomes "HTML Report".
        normalized = System.Text.RegularExpressions.Regex.Replace(normalized, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        return System.Text.RegularExpressions.Regex.Replace(normalized, "\\s+", " ");
    }

    private static string? CleanSourceFileName(string? sourceFileName)
    {
        // Underscores become spaces before the check, so "IMG_0042.jpg" is tested as "IMG 0042".
        var stem = Path.GetFileNameWithoutExtension(sourceFileName ?? string.Empty).Replace('_', ' ').Trim();
        // Generic camera or scanner stems such as "scan", "IMG 0042" or "document-3" are rejected
        // as useless names.
        if (string.IsNullOrWhiteSpace(stem) ||
            System.Text.RegularExpressions.Regex.IsMatch(stem, "^(?:scan|img|image|document)(?:[\\s-]*\\d.*)?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            return null;
        }

        return System.Text.RegularExpressions.Regex.Replace(stem, "\\s+", " ");
    }

    private static decimal GetTextConfidence(ExtractedDocumentText documentText)
    {
        var ocrConfidences = documentText.Pages
            .Where(page => page.UsedOcr && page.OcrConfidence.HasValue)
            .Select(page => page.OcrConfidence!.Value)
            .ToArray();
        // Pages without OCR are left out of the average. With no OCR confidences at all the result
        // is 0.95; otherwise it is the plain mean, so pages at 0.6 and 0.8 give 0.7.
        return ocrConfidences.Length == 0 ? 0.95m : ocrConfidences.Average();
    }

    private static string? FindLikelyTitle(ExtractedDocumentText documentText)
    {
        // Returns the first line from the first two pages, taken by page number, that is 6 to 240
        // characters long and is not "Contents", a bare page number or a web address.
        return documentText.Pages
            .OrderBy(page => page.PageNumber)
            .Take(2)
            .SelectMany(page => page.Text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0))
            .Select(line => System.Text.RegularExpressions.Regex.Replace(line, "\\s+", " ").Trim())
            .Where(line => line.Length is >= 6 and <= 240)
            .Where(line => !line.Equals("Contents", StringComparison.OrdinalIgnoreCase))
            .Where(line => !System.Text.RegularExpressions.Regex.IsMatch(line, "^(?:page\\s*)?\\d+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            .Where(line => !System.Text.RegularExpressions.Regex.IsMatch(line, "^(?:https?://|www\\.)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            .FirstOrDefault();
    }

    private static string? InferDocumentType(string? sourceFileName, string fullText)
    {
        // Order matters because the first matching pattern wins; for example, "invoice report"
        // yields Invoice, not Report.
        var patterns = new[]
        {
            (Pattern: @"\b(?:questionnaire|questionare|survey)\b", DocumentType: "Questionnaire"),
            (Pattern: @"\b(?:invoice|billing statement)\b", DocumentType: "Invoice"),
            (Pattern: @"\b(?:receipt|proof of payment)\b", DocumentType: "Receipt"),
            (Pattern: @"\b(?:contract|agreement)\b", DocumentType: "Contract / Agreement"),
            (Pattern: @"\b(?:tax return|income tax|form 1040|w-2|w2|1099)\b", DocumentType: "Tax Document"),
            (Pattern: @"\b(?:resume|curriculum vitae|\bcv\b)\b", DocumentType: "Resume"),
            (Pattern: @"\b(?:manual|user guide|installation guide)\b", DocumentType: "Manual"),
            (Pattern: @"\b(?:report|assessment)\b", DocumentType: "Report"),
            (Pattern: @"\b(?:checklist)\b", DocumentType: "Checklist"),
            (Pattern: @"\b(?:letter|dear sir|dear madam|to whom it may concern)\b", DocumentType: "Letter"),
            (Pattern: @"\b(?:label)\b", DocumentType: "Label")
        };

        var fileName = Path.GetFileNameWithoutExtension(sourceFileName ?? string.Empty);
        // When no pattern matches, the default tuple has a null type, which the check below treats
        // as no match.
        var fileNameMatch = patterns.FirstOrDefault(item =>
            System.Text.RegularExpressions.Regex.IsMatch(fileName, item.Pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase));
        if (!string.IsNullOrWhiteSpace(fileNameMatch.DocumentType))
        {
            return fileNameMatch.DocumentType;
        }

        // Only the first 2000 characters of the text are searched.
        var openingText = fullText[..Math.Min(fullText.Length, 2000)];
        // Receipt is skipped when "goods receipt" appears, so a later pattern such as report can
        // still match.
        return patterns.FirstOrDefault(item =>
                System.Text.RegularExpressions.Regex.IsMatch(openingText, item.Pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                && (item.DocumentType != "Receipt"
                    || !System.Text.RegularExpressions.Regex.IsMatch(openingText, @"\bgoods\s+receipt\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase)))
            .DocumentType;
    }

    private static string? FindAttribute(DocumentAnalysisResult result, string attributeName)
    {
        // Returns null when no attribute has that name, compared case-insensitively.
        return result.Attributes.LastOrDefault(attribute =>
            attribute.AttributeName.Equals(attributeName, StringComparison.OrdinalIgnoreCase))?.AttributeValue;
    }

    private static void AddSuggestedField(ICollection<DocumentFieldSuggestion> suggestions, string fieldName, string value,
        decimal confidence, string evidence, MetadataSourceType sourceType = MetadataSourceType.Suggested)
    {
        // The first suggestion for a field name wins, and later attempts for the same name are
        // ignored.
        if (suggestions.Any(item => item.FieldName.Equals(fieldName, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }

        // A suggestion is preselected only when its confidence is at least 0.50.
        suggestions.Add(new DocumentFieldSuggestion
        {
            FieldName = fieldName,
            Value = value,
            SourceType = sourceType,
            Confidence = confidence,
            Evidence = evidence,
            IsSelectedByDefault = confidence >= 0.50m
        });
    }
}
