/*
 * Suggests an existing Category, and then a Folder inside it, for an analyzed document. It scores
 * active master data records against the document text plus the extracted attributes and keywords.
 * ClassifyAsync runs Classify on the thread pool. Classify clears earlier classification output,
 * loads categories and folders from the provider and ranks categories with ScoreCategory; only
 * when one category clearly wins does it rank that category's folders with ScoreFolder. Both
 * scorers rest on ScoreText, which looks for whole-word matches widened through a fixed
 * related-terms table. Whenever no confident, unambiguous choice exists, AddRequiredClassification
 * flags the field for user selection instead of suggesting a value.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace TalneFen;

public sealed partial class DocumentClassificationService : IDocumentClassificationService
{
    /// <summary>
    /// Source of active Category and Folder records, read through GetActiveCategories and
    /// GetActiveFolders on each classification.
    /// </summary>
    private readonly IClassificationMasterDataProvider _masterDataProvider;

    /// <summary>
    /// When no provider is supplied, falls back to a SqlClassificationMasterDataProvider
    /// constructed with null.
    /// </summary>
    public DocumentClassificationService(IClassificationMasterDataProvider? masterDataProvider = null)
    {
        _masterDataProvider = masterDataProvider
            ?? new SqlClassificationMasterDataProvider(null);
    }

    /// <summary>
    /// Validates arguments on the caller's thread, so null input throws at once rather than
    /// faulting the task. The returned result is the same extractedMetadata instance, modified in
    /// place.
    /// </summary>
    public Task<DocumentAnalysisResult> ClassifyAsync(
        ExtractedDocumentText documentText,
        DocumentAnalysisResult extractedMetadata,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(documentText);
        ArgumentNullException.ThrowIfNull(extractedMetadata);

        // Because the token is passed to Task.Run, a token cancelled before the work starts yields
        // a cancelled task without running Classify.
        return Task.Run(
            () => Classify(documentText, extractedMetadata, cancellationToken),
            cancellationToken);
    }

    /// <summary>
    /// Fills in or replaces the Category and Folder suggestions on result and returns it. It exits
    /// early at each stage that needs user selection: no usable text, no categories, a weak or
    /// ambiguous category, then a missing, weak or ambiguous folder.
    /// </summary>
    private DocumentAnalysisResult Classify(
        ExtractedDocumentText documentText,
        DocumentAnalysisResult result,
        CancellationToken cancellationToken)
    {
        // Clearing first makes a repeated run on the same result replace, rather than stack, the
        // Category and Folder suggestions and their issues.
        RemovePreviousClassification(result);

        // Without text there is nothing to score, so both fields are flagged as required before
        // any master data is read.
        if (!documentText.HasUsableText)
        {
            AddRequiredClassification(
                result,
                "Category",
                DocumentAnalysisIssueCode.CategoryMatchNotFound,
                "Category requires user selection because document text is unavailable.");
            AddRequiredClassification(
                result,
                "Folder",
                DocumentAnalysisIssueCode.FolderMatchNotFound,
                "Folder requires user selection because no category was selected.");

            return result;
        }

        try
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Classification is driven by existing Master Data records only.
            // No Category, Folder, Subject, Tag, Security Level, or other master data is created here.
            var categories = _masterDataProvider.GetActiveCategories();
            var folders = _masterDataProvider.GetActiveFolders();

            cancellationToken.ThrowIfCancellationRequested();

            // rankedCategories[0] below relies on this check for at least one category.
            if (categories.Count == 0)
            {
                AddRequiredClassification(
                    result,
                    "Category",
                    DocumentAnalysisIssueCode.CategoryMatchNotFound,
                    "No active Category records exist. Select or create one in Master Data.");
                AddRequiredClassification(
                    result,
                    "Folder",
                    DocumentAnalysisIssueCode.FolderMatchNotFound,
                    "Folder cannot be suggested until a Category is selected.");

                return result;
            }

            var searchableText = BuildSearchableText(documentText, result);
            // Ties in confidence are broken by name, ignoring case, so the same data gives the
            // same order and the same ambiguity message.
            var rankedCategories = categories
                .Select(category => ScoreCategory(category, folders, searchableText))
                .OrderByDescending(match => match.Confidence)
                .ThenBy(match => match.Category.CategoryName, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var bestCategory = rankedCategories[0];
            var secondCategory = rankedCategories.Skip(1).FirstOrDefault();
            // Ambiguity counts only when both top candidates clear the minimum and differ by less
            // than the margin. Scores of 0.84 and 0.80 differ by 0.04, under 0.08, so the user
            // must choose; 0.84 and 0.45 is not ambiguous because the runner-up is too weak.
            var categoryIsAmbiguous = secondCategory is not null
                && bestCategory.Confidence >= MinimumCategoryConfidence
                && secondCategory.Confidence >= MinimumCategoryConfidence
                && (bestCategory.Confidence - secondCategory.Confidence) < AmbiguousMatchMargin;

            if (bestCategory.Confidence < MinimumCategoryConfidence || categoryIsAmbiguous)
            {
                var message = categoryIsAmbiguous
                    ? $"Category is ambiguous between '{bestCategory.Category.CategoryName}' and '{secondCategory!.Category.CategoryName}'. User selection is required."
                    : "No existing Category matches the document strongly enough. User selection is required.";

                AddRequiredClassification(
                    result,
                    "Category",
                    DocumentAnalysisIssueCode.CategoryMatchNotFound,
                    message);
                AddRequiredClassification(
                    result,
                    "Folder",
                    DocumentAnalysisIssueCode.FolderMatchNotFound,
                    "Folder cannot be suggested until the Category is confirmed.");

                return result;
            }

            // Category is the primary anchor; Folder is evaluated only inside the selected Category.
            // This prevents a Folder-only match from incorrectly changing the Category suggestion.
            result.SuggestedCategoryId = bestCategory.Category.CategoryId;
            // The Category suggestion is added before folders are scored, so it is kept even when
            // the Folder later falls back to a required selection.
            result.FieldSuggestions.Add(new DocumentFieldSuggestion
            {
                FieldName = "Category",
                Value = FormatCategory(bestCategory.Category),
                SourceType = MetadataSourceType.Suggested,
                Confidence = bestCategory.Confidence,
                Evidence = bestCategory.Evidence,
                IsSelectedByDefault = bestCategory.Confidence >= MinimumCategoryConfidence
            });

            // Only folders whose CategoryId equals the chosen category are ranked; a category with
            // no folders leaves bestFolder null and lands in the required-folder branch.
            var rankedFolders = folders
                .Where(folder => folder.CategoryId == bestCategory.Category.CategoryId)
                .Select(folder => ScoreFolder(folder, searchableText))
                .OrderByDescending(match => match.Confidence)
                .ThenBy(match => match.Folder.FolderName, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var bestFolder = rankedFolders.FirstOrDefault();
            var secondFolder = rankedFolders.Skip(1).FirstOrDefault();

            // Same rule as for categories, but measured against the higher 0.55 folder minimum.
            var folderIsAmbiguous = bestFolder is not null
                && secondFolder is not null
                && bestFolder.Confidence >= MinimumFolderConfidence
                && secondFolder.Confidence >= MinimumFolderConfidence
                && (bestFolder.Confidence - secondFolder.Confidence) < AmbiguousMatchMargin;

            if (bestFolder is null
                || bestFolder.Confidence < MinimumFolderConfidence
                || folderIsAmbiguous)
            {
                var message = folderIsAmbiguous
                    ? $"Folder is ambiguous between '{bestFolder!.Folder.FolderName}' and '{secondFolder!.Folder.FolderName}'. User selection is required."
                    : $"No existing Folder under '{bestCategory.Category.CategoryName}' matches strongly enough. User selection is required.";

                AddRequiredClassification(
                    result,
                    "Folder",
                    DocumentAnalysisIssueCode.FolderMatchNotFound,
                    message);

                return result;
            }

            result.SuggestedFolderId = bestFolder.Folder.FolderId;
            result.FieldSuggestions.Add(new DocumentFieldSuggestion
            {
                FieldName = "Folder",
                Value = FormatFolder(bestFolder.Folder),
                SourceType = MetadataSourceType.Suggested,
                Confidence = bestFolder.Confidence,
                Evidence = bestFolder.Evidence,
                IsSelectedByDefault = bestFolder.Confidence >= MinimumFolderConfidence
            });

            return result;
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so it reaches the caller as a cancelled task, instead of
            // being caught below and reported as a master data failure.
            throw;
        }
        catch (Exception exception)
        {
            // Master Data failure is visible and recoverable: the user can continue manually.
            result.Issues.Add(new DocumentAnalysisIssue
            {
                Code = DocumentAnalysisIssueCode.IntelligenceServiceUnavailable,
                Severity = DocumentAnalysisIssueSeverity.Warning,
                Message = "Category and Folder master data could not be read. Continue manually. "
                    + exception.Message
            });
            // If a Category suggestion was added before the exception, it stays, because
            // AddRequiredClassification adds a placeholder only when the field has none; the issue
            // is still recorded.
            AddRequiredClassification(
                result,
                "Category",
                DocumentAnalysisIssueCode.CategoryMatchNotFound,
                "Category suggestion is unavailable. User selection is required.");
            AddRequiredClassification(
                result,
                "Folder",
                DocumentAnalysisIssueCode.FolderMatchNotFound,
                "Folder suggestion is unavailable. User selection is required.");

            return result;
        }
    }

    /// <summary>
    /// Category confidence is the best of its name match, its description match times 0.85, and its
    /// strongest child folder match times 0.72. A child folder scoring 0.96 contributes 0.6912,
    /// which passes the 0.50 category minimum on folder evidence alone. A single-term folder capped
    /// at 0.86 gives 0.6192.
    /// </summary>
    private static CategoryMatch ScoreCategory(
        ClassificationCategoryRecord category,
        IReadOnlyList<ClassificationFolderRecord> allFolders,
        string documentText)
    {
        var nameScore = ScoreText(category.CategoryName, documentText);
        var descriptionScore = ScoreText(category.Description, documentText);

        // Existing child Folder names are supporting evidence, not independent Folder suggestions.
        var folderSupport = allFolders
            .Where(folder => folder.CategoryId == category.CategoryId)
            .Select(folder => ScoreFolder(folder, documentText))
            .OrderByDescending(match => match.Confidence)
            .FirstOrDefault();

        var directCategoryConfidence = Math.Max(nameScore.Confidence, descriptionScore.Confidence * 0.85m);
        var childFolderConfidence = (folderSupport?.Confidence ?? 0m) * 0.72m;
        var combinedConfidence = Math.Max(directCategoryConfidence, childFolderConfidence);

        // Evidence cites the category's own terms when direct matching is at least as strong.
        // Otherwise it cites the winning folder, which must exist, since childFolderConfidence
        // then exceeds a non-negative direct score.
        var evidence = directCategoryConfidence >= childFolderConfidence
            ? BuildEvidence("category", category.CategoryName, nameScore, descriptionScore)
            : $"Existing folder '{folderSupport!.Folder.FolderName}' under category '{category.CategoryName}' matched: {string.Join(", ", folderSupport.MatchedTerms)}.";

        return new CategoryMatch(category, combinedConfidence, evidence);
    }

    /// <summary>
    /// Folder confidence is the name score or 0.85 times the description score, whichever is
    /// larger. MatchedTerms come from the name when it matched anything, otherwise from the
    /// description, and feed the category evidence text.
    /// </summary>
    private static FolderMatch ScoreFolder(ClassificationFolderRecord folder, string documentText)
    {
        var nameScore = ScoreText(folder.FolderName, documentText);
        var descriptionScore = ScoreText(folder.Description, documentText);
        var confidence = Math.Max(nameScore.Confidence, descriptionScore.Confidence * 0.85m);
        var evidence = BuildEvidence("folder", folder.FolderName, nameScore, descriptionScore);
        var matchedTerms = nameScore.MatchedTerms.Count > 0
            ? nameScore.MatchedTerms
            : descriptionScore.MatchedTerms;

        return new FolderMatch(folder, confidence, evidence, matchedTerms);
    }

    /// <summary>
    /// Scores how well a record name or description appears in the normalized document text, from 0
    /// to 1. The share of distinct terms matched gives up to 0.80, the whole phrase adds 0.12, and
    /// repetition adds 0.08, otherwise 0.04. For 'Tax Returns' with both terms found, the phrase
    /// present and one term twice: 0.80 + 0.12 + 0.08 = 1.00. With only 'tax' found once: 0.40 +
    /// 0.04 = 0.44.
    /// </summary>
    private static TextScore ScoreText(string candidateText, string documentText)
    {
        var terms = Tokenize(candidateText)
            .Where(term => !IgnoredTerms.Contains(term))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // A candidate made only of short or ignored words scores zero.
        if (terms.Count == 0)
        {
            return new TextScore(0m, Array.Empty<string>());
        }

        var matchedTerms = terms
            .Where(term => ContainsWholeTerm(documentText, term))
            .ToList();

        if (matchedTerms.Count == 0)
        {
            return new TextScore(0m, Array.Empty<string>());
        }

        var coverage = (decimal)matchedTerms.Count / terms.Count;
        var confidence = coverage * 0.80m;

        var phrase = string.Join(' ', terms);
        // The phrase check is a plain substring test on the joined terms, with no related-word
        // widening and no word boundaries. It needs more than one term, so single words get no
        // phrase bonus.
        if (terms.Count > 1 && documentText.Contains(phrase, StringComparison.OrdinalIgnoreCase))
        {
            confidence += 0.12m;
        }

        // CountWholeTerm includes related words, so 'tax' once and 'revenue' once counts as 2 and
        // earns the larger bonus.
        confidence += matchedTerms.Any(term => CountWholeTerm(documentText, term) >= 2) ? 0.08m : 0.04m;
        // A fully matched single term would reach 0.84 or 0.88; the cap holds it at 0.86, below
        // what a matched multi-word phrase can reach.
        if (terms.Count == 1)
        {
            confidence = Math.Min(confidence, 0.86m);
        }

        return new TextScore(Math.Clamp(confidence, 0m, 1m), matchedTerms);
    }

    /// <summary>
    /// Appends each attribute value and keyword after the full text, separated by spaces, so
    /// extracted metadata can supply matches the body lacks. The combined string is normalized once
    /// and reused for all scoring.
    /// </summary>
    private static string BuildSearchableText(
        ExtractedDocumentText documentText,
        DocumentAnalysisResult metadata)
    {
        var builder = new StringBuilder(documentText.FullText);

        foreach (var attribute in metadata.Attributes)
        {
            builder.Append(' ').Append(attribute.AttributeValue);
        }

        foreach (var keyword in metadata.Keywords)
        {
            builder.Append(' ').Append(keyword);
        }

        return NormalizeForMatching(builder.ToString());
    }

    /// <summary>
    /// Lowercases, turns each run of characters outside a-z and 0-9 into a space, then collapses
    /// whitespace and trims; 'A/B-12' becomes 'a b 12'. Letters outside a-z, such as accented ones,
    /// become separators.
    /// </summary>
    private static string NormalizeForMatching(string value)
    {
        var lowered = value.ToLowerInvariant();
        var cleaned = NonAlphaNumericRegex().Replace(lowered, " ");
        return MultipleSpacesRegex().Replace(cleaned, " ").Trim();
    }

    /// <summary>
    /// Keeps tokens of three or more characters, plus shorter all-digit tokens, so a number like
    /// '7' still counts as a term.
    /// </summary>
    private static IEnumerable<string> Tokenize(string value)
    {
        return NormalizeForMatching(value)
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Where(term => term.Length >= 3 || term.All(char.IsDigit));
    }

    /// <summary>
    /// Matches the term or a related word only where no letter or digit directly borders it, so
    /// 'tax' alone does not match inside 'taxes'; 'taxes' matches only because it is listed as
    /// related.
    /// </summary>
    private static bool ContainsWholeTerm(string normalizedText, string term)
    {
        return GetRelatedTerms(term).Any(candidate =>
            Regex.IsMatch(
                normalizedText,
                @"(?<![a-z0-9])" + Regex.Escape(candidate) + @"(?![a-z0-9])",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
    }

    /// <summary>
    /// Totals whole-word occurrences across the term and all its related words.
    /// </summary>
    private static int CountWholeTerm(string normalizedText, string term)
    {
        return GetRelatedTerms(term).Sum(candidate =>
            Regex.Matches(
                normalizedText,
                @"(?<![a-z0-9])" + Regex.Escape(candidate) + @"(?![a-z0-9])",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Count);
    }

    /// <summary>
    /// Lookup ignores case, and each table entry lists the term itself first, so the original word
    /// is still tried.
    /// </summary>
    private static IReadOnlyList<string> GetRelatedTerms(string term)
    {
        return RelatedTerms.TryGetValue(term, out var related)
            ? related
            : new[] { term };
    }

    /// <summary>
    /// Reports the name's matched terms when there are any, otherwise the description's, the same
    /// order ScoreFolder uses for its MatchedTerms.
    /// </summary>
    private static string BuildEvidence(
        string recordType,
        string recordName,
        TextScore name,
        TextScore description)
    {
        var matched = name.MatchedTerms.Count > 0 ? name.MatchedTerms : description.MatchedTerms;
        if (matched.Count == 0)
        {
            return $"Existing {recordType} '{recordName}' had no meaningful term match.";
        }

        return $"Existing {recordType} '{recordName}' matched: {string.Join(", ", matched)}.";
    }

    /// <summary>
    /// Only the Category and Folder suggestions and the two not-found issue codes are cleared;
    /// other suggestions and issues on the result stay.
    /// </summary>
    private static void RemovePreviousClassification(DocumentAnalysisResult result)
    {
        result.SuggestedCategoryId = null;
        result.SuggestedFolderId = null;
        result.FieldSuggestions.RemoveAll(suggestion =>
            suggestion.FieldName == "Category" || suggestion.FieldName == "Folder");
        result.Issues.RemoveAll(issue =>
            issue.Code == DocumentAnalysisIssueCode.CategoryMatchNotFound
            || issue.Code == DocumentAnalysisIssueCode.FolderMatchNotFound);
    }

    /// <summary>
    /// Marks a field as needing user selection. Status is downgraded only from Success to Partial,
    /// so other statuses are kept, while StatusMessage is overwritten on each call. A placeholder
    /// suggestion is added only if the field has none, and an issue only if that code and field are
    /// not yet recorded, so repeated calls add nothing twice.
    /// </summary>
    private static void AddRequiredClassification(
        DocumentAnalysisResult result,
        string fieldName,
        DocumentAnalysisIssueCode issueCode,
        string message)
    {
        if (result.Status == DocumentAnalysisStatus.Success)
        {
            result.Status = DocumentAnalysisStatus.Partial;
        }

        result.StatusMessage = "Classification requires user review. No master data records were created.";

        if (!result.FieldSuggestions.Any(suggestion => suggestion.FieldName == fieldName))
        {
            result.FieldSuggestions.Add(new DocumentFieldSuggestion
            {
                FieldName = fieldName,
                SourceType = MetadataSourceType.Required,
                Confidence = 0m,
                IsSelectedByDefault = false
            });
        }

        if (!result.Issues.Any(issue => issue.Code == issueCode && issue.FieldName == fieldName))
        {
            result.Issues.Add(new DocumentAnalysisIssue
            {
                Code = issueCode,
                Severity = DocumentAnalysisIssueSeverity.Warning,
                FieldName = fieldName,
                Message = message
            });
        }
    }

    /// <summary>
    /// Shows 'code - name' when a code exists, otherwise just the name.
    /// </summary>
    private static string FormatCategory(ClassificationCategoryRecord category)
    {
        return string.IsNullOrWhiteSpace(category.CategoryCode)
            ? category.CategoryName
            : $"{category.CategoryCode} - {category.CategoryName}";
    }

    private static string FormatFolder(ClassificationFolderRecord folder)
    {
        return string.IsNullOrWhiteSpace(folder.FolderNumber)
            ? folder.FolderName
            : $"{folder.FolderNumber} - {folder.FolderName}";
    }

    /// <summary>
    /// Result of ScoreText: a confidence from 0 to 1 and the candidate terms found in the text.
    /// </summary>
    private sealed record TextScore(decimal Confidence, IReadOnlyList<string> MatchedTerms);

    private sealed record CategoryMatch(
        ClassificationCategoryRecord Category,
        decimal Confidence,
        string Evidence);

    private sealed record FolderMatch(
        ClassificationFolderRecord Folder,
        decimal Confidence,
        string Evidence,
        IReadOnlyList<string> MatchedTerms);

    /// <summary>
    /// Folders need a slightly stronger match than categories. The margin is the smallest lead the
    /// top candidate needs over a runner-up that also clears the minimum.
    /// </summary>
    private const decimal MinimumCategoryConfidence = 0.50m;
    private const decimal MinimumFolderConfidence = 0.55m;
    private const decimal AmbiguousMatchMargin = 0.08m;

    /// <summary>
    /// Words dropped from record names and descriptions before scoring, compared without regard to
    /// case.
    /// </summary>
    private static readonly HashSet<string> IgnoredTerms = new(StringComparer.OrdinalIgnoreCase)
    {
        "and", "are", "for", "from", "into", "not", "of", "on", "or", "the", "this", "to",
        "with", "document", "documents", "file", "files", "pdf", "page", "pages", "record", "records"
    };

    /// <summary>
    /// Maps a record term to the words that also count as a match for it in the document text. Only
    /// record terms are expanded; document words are not mapped back.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string[]> RelatedTerms
        = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
    {
        ["business"] = new[] { "business", "company", "corporate", "corporation", "llc" },
        ["company"] = new[] { "company", "business", "corporate", "corporation", "llc" },
        ["corporate"] = new[] { "corporate", "corporation", "business", "company", "llc" },
        ["formation"] = new[] { "formation", "registration", "organization", "incorporation", "startup" },
        ["registration"] = new[] { "registration", "formation", "organization", "incorporation" },
        ["tax"] = new[] { "tax", "taxes", "revenue", "withholding" },
        ["taxes"] = new[] { "taxes", "tax", "revenue", "withholding" },
        ["employment"] = new[] { "employment", "employee", "employees", "employer", "labor" },
        ["health"] = new[] { "health", "medical", "medicare", "treatment" },
        ["medical"] = new[] { "medical", "health", "medicare", "treatment" },
        ["legal"] = new[] { "legal", "law", "court" },
        ["permit"] = new[] { "permit", "permits", "license", "licenses" },
        ["permits"] = new[] { "permits", "permit", "license", "licenses" }
    };

    /// <summary>
    /// With IgnoreCase, uppercase letters are not treated as separators even in text that was not
    /// lowercased first.
    /// </summary>
    private static readonly Regex NonAlphaNumericRegexInstance = new(@"[^a-z0-9]+", RegexOptions.IgnoreCase);
    private static Regex NonAlphaNumericRegex() => NonAlphaNumericRegexInstance;

    /// <summary>
    /// Collapses each whitespace run to a single space after separators have been replaced.
    /// </summary>
    private static readonly Regex MultipleSpacesRegexInstance = new(@"\s+");
    private static Regex MultipleSpacesRegex() => MultipleSpacesRegexInstance;
}
