/*
 * Pulls registration metadata out of already-extracted page text with fixed regular expressions
 * and returns it as one analysis result. ExtractAsync is the only entry point: it stops early when
 * no usable text exists, then adds the page count, originator and document date, then the
 * dedicated attribute finders, then a capped pass over generic "Label: value" rows, and last the
 * fixed keyword phrases. Every finder builds its values through Fact, which trims them and caps
 * confidence by the page's OCR confidence. A missing originator or date adds a placeholder
 * suggestion plus a warning issue, and any such issue makes the status Partial. The fixed
 * attributes must be added before the generic pass, because that pass skips labels they already
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace TalneFen;

/// <summary>Finds values only when their label, format, and origin are unambiguous.</summary>
public sealed partial class DocumentMetadataExtractor : IDocumentMetadataExtractor
{
    /// <summary>
    /// Counts every attribute in the result, including the fixed ones added before the generic
    /// pass, so fewer than 30 generic rows may fit.
    /// </summary>
    private const int MaxGenericAttributesPerDocument = 30;

    /// <summary>
    /// Tried against the regex-captured date text; a capture such as "2024/01/05" fits the regex
    /// but no format here, so it ends as a missing-date issue.
    /// </summary>
    private static readonly string[] SupportedDateFormats =
    [
        "M/d/yyyy", "MM/dd/yyyy", "M/d/yy", "MM/dd/yy", "yyyy-MM-dd", "MMMM d, yyyy", "MMM d, yyyy"
    ];

    /// <summary>Extracts explicit labels and fixed administrative phrases.</summary>
    public Task<DocumentAnalysisResult> ExtractAsync(ExtractedDocumentText documentText, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(documentText);
        cancellationToken.ThrowIfCancellationRequested();

        // Returns with no suggestions or attributes, only the source's issues and message, so
        // nothing below runs on empty text.
        if (!documentText.HasUsableText)
        {
            return Task.FromResult(new DocumentAnalysisResult
            {
                Status = DocumentAnalysisStatus.TextUnavailable,
                StatusMessage = documentText.StatusMessage ?? "Document text is unavailable. Continue registration manually.",
                Issues = [.. documentText.Issues]
            });
        }

        var result = new DocumentAnalysisResult { Pages = (int?)documentText.PageCount };
        // The page count comes straight from the file, so it is the one suggestion given full
        // confidence.
        AddFieldSuggestion(result, "Pages", documentText.PageCount.ToString(System.Globalization.CultureInfo.InvariantCulture), 1.00m, "Actual page count read from the imported file.");

        var originator = FindOriginator(documentText);
        if (originator is not null)
        {
            result.Originator = originator.Value;
            AddFieldSuggestion(result, "Originator", originator.Value, originator.Confidence, originator.Evidence);
        }
        else
        {
            AddRequiredIssue(result, "Originator", DocumentAnalysisIssueCode.OriginatorNotFound,
                "No explicit document originator was found.");
        }

        var dateFact = FindDocumentDate(documentText);
        // A regex hit still counts as missing unless it also parses exactly, so "13/45/2024"
        // raises the same issue as no date at all.
        if (dateFact is not null && DateTime.TryParseExact(dateFact.Value, SupportedDateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out var documentDate))
        {
            result.DocumentDate = documentDate.Date;
            // The suggestion is reformatted, so "Jan 5, 2024" is shown as "01/05/2024" while the
            // evidence keeps the source text.
            AddFieldSuggestion(result, "Document Date", documentDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), dateFact.Confidence, dateFact.Evidence);
        }
        else
        {
            AddRequiredIssue(result, "Document Date", DocumentAnalysisIssueCode.DocumentDateNotFound,
                "No explicit document date was found. Sequential cannot be finalized.");
        }

        // Runs before AddGenericLabeledAttributes so these names land in its handled set;
        // "Business Name:" rows are then not added twice.
        AddAttributeIfFound(result, "BusinessName", FindBusinessName(documentText));
        AddAttributeIfFound(result, "ChecklistNumber", FindChecklistNumber(documentText));
        AddAttributeIfFound(result, "LegalStructure", FindLegalStructure(documentText));
        // Either the code or the sub-code may be absent; AddAttributeIfFound ignores the null
        // members.
        var naicsFacts = FindNaics(documentText);
        if (naicsFacts is not null)
        {
            AddAttributeIfFound(result, "NAICSCode", naicsFacts.Code);
            AddAttributeIfFound(result, "NAICSClassification", naicsFacts.Classification);
            AddAttributeIfFound(result, "NAICSSubCode", naicsFacts.SubCode);
            AddAttributeIfFound(result, "NAICSSubClassification", naicsFacts.SubClassification);
        }
        AddAttributeIfFound(result, "State", FindState(documentText));
        AddGenericLabeledAttributes(result, documentText);

        AddExactKeywords(result, documentText);
        // The only issues added here come from AddRequiredIssue, so Success means both originator
        // and date were found and parsed.
        result.Status = result.Issues.Count == 0 ? DocumentAnalysisStatus.Success : DocumentAnalysisStatus.Partial;
        result.StatusMessage = result.Status == DocumentAnalysisStatus.Success
            ? "Explicit document metadata was extracted successfully."
            : "Some metadata was not explicitly present. Review the available facts and complete the remaining fields manually.";

        return Task.FromResult(result);
    }

    /// <summary>
    /// Collects the first labelled line of each page and every standalone domain line, then picks
    /// the value seen most often, breaking ties by highest confidence. For example, "ct.gov" on
    /// pages 1 and 3 beats one "From: Records Office" line, and its confidence is raised to 0.99
    /// because it repeats.
    /// </summary>
    private static ExtractedFact? FindOriginator(ExtractedDocumentText document)
    {
        var candidates = new List<ExtractedFact>();
        foreach (var page in document.Pages)
        {
            var labelled = OriginatorLabelRegex().Match(page.Text);
            if (labelled.Success)
            {
                candidates.Add(Fact(labelled.Groups["value"].Value, page, labelled.Value, confidence: 0.99m));
            }

            foreach (Match domain in StandaloneDomainRegex().Matches(page.Text))
            {
                candidates.Add(Fact(domain.Groups["value"].Value, page, domain.Value, confidence: 0.98m));
            }
        }

        // Grouping ignores case; First keeps the page and evidence of the earliest occurrence, and
        // an empty list yields null.
        return candidates
            .GroupBy(candidate => candidate.Value, StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(group => group.Count())
            .ThenByDescending(group => group.Max(candidate => candidate.Confidence))
            .Select(group => group.First() with { Confidence = group.Count() > 1 ? 0.99m : group.First().Confidence })
            .FirstOrDefault();
    }

    /// <summary>
    /// The first page with a match wins and only its first match is used; later pages are never
    /// compared.
    /// </summary>
    private static ExtractedFact? FindDocumentDate(ExtractedDocumentText document)
    {
        foreach (var page in document.Pages)
        {
            var match = DocumentDateRegex().Match(page.Text);
            if (match.Success)
            {
                return Fact(match.Groups["value"].Value, page, match.Value, confidence: 0.99m);
            }
        }

        return null;
    }

    /// <summary>
    /// Page order outranks pattern order: a checklist heading on page 1 wins over a "Business
    /// Name:" label on page 2.
    /// </summary>
    private static ExtractedFact? FindBusinessName(ExtractedDocumentText document)
    {
        foreach (var page in document.Pages)
        {
            var labelled = BusinessNameLabelRegex().Match(page.Text);
            if (labelled.Success)
            {
                return Fact(labelled.Groups["value"].Value, page, labelled.Value, confidence: 0.99m);
            }

            var checklist = ChecklistForRegex().Match(page.Text);
            if (checklist.Success)
            {
                return Fact(checklist.Groups["value"].Value, page, checklist.Value, confidence: 0.98m);
            }
        }

        return null;
    }

    /// <summary>
    /// Falls back to a bare identifier of two letters, a hyphen and eight digits, such as
    /// "AB-12345678", using the whole match as the value.
    /// </summary>
    private static ExtractedFact? FindChecklistNumber(ExtractedDocumentText document)
    {
        foreach (var page in document.Pages)
        {
            var labelled = ChecklistNumberLabelRegex().Match(page.Text);
            if (labelled.Success)
            {
                return Fact(labelled.Groups["value"].Value, page, labelled.Value, confidence: 0.99m);
            }

            var identifier = ChecklistIdentifierRegex().Match(page.Text);
            if (identifier.Success)
            {
                return Fact(identifier.Value, page, identifier.Value, confidence: 0.97m);
            }
        }

        return null;
    }

    private static ExtractedFact? FindLegalStructure(ExtractedDocumentText document)
    {
        foreach (var page in document.Pages)
        {
            var match = LegalStructureRegex().Match(page.Text);
            if (match.Success)
            {
                var value = match.Groups["value"].Value.Trim();
                // The regex only captures the full phrase, so every match becomes "LLC".
                var normalized = value.Contains("Limited Liability Company", StringComparison.OrdinalIgnoreCase) ? "LLC" : value;
                return Fact(normalized, page, match.Value, confidence: 0.98m);
            }
        }

        return null;
    }

    /// <summary>
    /// Code and sub-code are searched independently, each keeping its first page hit, and each
    /// classification comes from the same match as its code. Null is returned only when neither was
    /// found.
    /// </summary>
    private static NaicsFacts? FindNaics(ExtractedDocumentText document)
    {
        ExtractedFact? resultCode = null;
        ExtractedFact? resultClassification = null;
        ExtractedFact? subCode = null;
        ExtractedFact? subClassification = null;

        foreach (var page in document.Pages)
        {
            if (resultCode is null)
            {
                var codeMatch = NaicsCodeRegex().Match(page.Text);
                if (codeMatch.Success)
                {
                    resultCode = Fact(codeMatch.Groups["code"].Value, page, codeMatch.Value, confidence: 0.99m);
                    resultClassification = Fact(codeMatch.Groups["name"].Value, page, codeMatch.Value, confidence: 0.99m);
                }
            }

            if (subCode is null)
            {
                var subCodeMatch = NaicsSubCodeRegex().Match(page.Text);
                if (subCodeMatch.Success)
                {
                    subCode = Fact(subCodeMatch.Groups["code"].Value, page, subCodeMatch.Value, confidence: 0.99m);
                    subClassification = Fact(subCodeMatch.Groups["name"].Value, page, subCodeMatch.Value, confidence: 0.99m);
                }
            }
        }

        return resultCode is null && subCode is null
            ? null
            : new NaicsFacts(resultCode, resultClassification, subCode, subClassification);
    }

    /// <summary>
    /// The pattern accepts only "State of Connecticut", so the value is that word as written in the
    /// source.
    /// </summary>
    private static ExtractedFact? FindState(ExtractedDocumentText document)
    {
        foreach (var page in document.Pages)
        {
            var match = StateRegex().Match(page.Text);
            if (match.Success)
            {
                return Fact(match.Groups["value"].Value, page, match.Value, confidence: 0.98m);
            }
        }

        return null;
    }

    /// <summary>
    /// Each phrase is added at most once, linked to the first page that contains it by a
    /// case-insensitive substring test rather than a whole-word match, with a fixed 0.99 confidence
    /// that Fact's OCR cap does not touch.
    /// </summary>
    private static void AddExactKeywords(DocumentAnalysisResult result, ExtractedDocumentText document)
    {
        string[] phrases =
        [
            "Connecticut", "LLC", "Business registration", "Secretary of the State", "Certificate of Organization",
            "Operating Agreement", "DBA", "EIN", "NAICS", "238320", "Painting and Wall Covering Contractors",
            "Department of Revenue Services", "Sales and Use Tax", "Income Tax Withholding", "Workers Compensation",
            "CT Paid Leave"
        ];

        for (var index = 0; index < phrases.Length; index++)
        {
            var phrase = phrases[index];
            var page = document.Pages.FirstOrDefault(item => item.Text.Contains(phrase, StringComparison.OrdinalIgnoreCase));
            if (page is null)
            {
                continue;
            }

            // The phrase has no line break, so some line of the matching page normally contains
            // it.
            var evidence = FindEvidenceLine(page.Text, phrase);
            result.Keywords.Add(phrase);
            result.KeywordDetails.Add(new DocumentKeyword
            {
                Value = phrase,
                SourceType = MetadataSourceType.Extracted,
                Confidence = 0.99m,
                Evidence = evidence,
                PageNumber = page.PageNumber
            });
        }
    }

    /// <summary>
    /// Adds short "Label: value" rows as extra attributes, skipping reserved, handled, long,
    /// sentence-like or title-like labels. The first accepted occurrence of each normalized label
    /// wins across all pages.
    /// </summary>
    private static void AddGenericLabeledAttributes(DocumentAnalysisResult result, ExtractedDocumentText document)
    {
        var reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "originator", "documentorigin", "issuedby", "preparedby", "sender", "from",
            "createdon", "createddate", "documentdate", "invoicedate", "statementdate", "issueddate", "issuedate", "effectivedate", "letterdate", "date",
            "subject", "documenttype", "category", "folder", "pages", "filename", "description"
        };
        // Fixed extractors own their normalized labels; generic mode must not add a second property.
        var handledNames = result.Attributes.Select(attribute => NormalizeAttributeName(attribute.AttributeName)).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var page in document.Pages)
        {
            foreach (Match match in LabeledAttributeRegex().Matches(page.Text))
            {
                // The return ends the whole pass, not just the current page.
                if (result.Attributes.Count >= MaxGenericAttributesPerDocument)
                {
                    return;
                }

                var name = Regex.Replace(match.Groups["name"].Value, @"\s+", " ").Trim();
                var value = Regex.Replace(match.Groups["value"].Value, @"\s+", " ").Trim();
                var normalizedName = NormalizeAttributeName(name);
                // The suffix test also drops compound labels, so "Mailing Date" ("mailingdate")
                // and "Ship From" ("shipfrom") are skipped like "Date" and "From".
                if (reserved.Contains(normalizedName)
                    || reserved.Any(excluded => normalizedName.EndsWith(excluded, StringComparison.OrdinalIgnoreCase))
                    || handledNames.Contains(normalizedName)
                    || name.Length > 40 || value.Length > 200 || name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length > 4
                    // Skip ordinary sentences; keep short source-labeled rows.
                    || Regex.IsMatch(name, @"^(?:For|Other|Your|To|Note|Important|Step|Example)\b", RegexOptions.IgnoreCase)
                    // These are cue phrases, not row labels.
                    || Regex.IsMatch(name, @"\b(?:Assistance|Considerations?)$", RegexOptions.IgnoreCase)
                    // This is a document title, not a field value.
                    || value.EndsWith("(PDF)", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // A value of only punctuation, such as "--", is dropped without marking the label
                // handled, so a later row with that label can still be taken.
                if (value.Any(char.IsLetterOrDigit))
                {
                    // The stored name is the whitespace-collapsed label as written, not its
                    // normalized form.
                    AddAttributeIfFound(result, name, Fact(value, page, match.Value, confidence: 0.95m));
                    handledNames.Add(normalizedName);
                }
            }
        }
    }

    /// <summary>
    /// Keeps only letters and digits, lowercased: "NAICS Code" and the fixed "NAICSCode" both
    /// become "naicscode" and so collide as intended.
    /// </summary>
    private static string NormalizeAttributeName(string value) => new string([.. value.Where(char.IsLetterOrDigit)])
        .ToLowerInvariant();

    /// <summary>
    /// Returns the first non-empty trimmed line containing the value, or the value itself when no
    /// line does.
    /// </summary>
    private static string FindEvidenceLine(string pageText, string value)
    {
        var line = pageText.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0)
            .FirstOrDefault(item => item.Contains(value, StringComparison.OrdinalIgnoreCase));
        return line ?? value;
    }

    private static void AddFieldSuggestion(DocumentAnalysisResult result, string fieldName, string value, decimal confidence, string evidence)
    {
        result.FieldSuggestions.Add(new DocumentFieldSuggestion
        {
            FieldName = fieldName,
            Value = value.Trim(),
            SourceType = MetadataSourceType.Extracted,
            Confidence = confidence,
            Evidence = evidence.Trim(),
            IsSelectedByDefault = true
        });
    }

    /// <summary>
    /// A null fact is a no-op, so finder results can be passed in directly.
    /// </summary>
    private static void AddAttributeIfFound(DocumentAnalysisResult result, string attributeName, ExtractedFact? fact)
    {
        if (fact is null)
        {
            return;
        }

        result.Attributes.Add(new DocumentExtractedAttribute
        {
            AttributeName = attributeName,
            AttributeValue = fact.Value,
            SourceText = fact.Evidence,
            PageNumber = fact.PageNumber,
            SourceType = MetadataSourceType.Extracted,
            Confidence = fact.Confidence
        });
    }

    /// <summary>
    /// Adds an empty placeholder suggestion, not selected and with zero confidence, plus a warning
    /// issue; the issue is what turns the status to Partial.
    /// </summary>
    private static void AddRequiredIssue(DocumentAnalysisResult result, string fieldName, DocumentAnalysisIssueCode issueCode, string message)
    {
        result.FieldSuggestions.Add(new DocumentFieldSuggestion
        {
            FieldName = fieldName,
            SourceType = MetadataSourceType.Required,
            Confidence = 0m,
            IsSelectedByDefault = false
        });
        result.Issues.Add(new DocumentAnalysisIssue
        {
            Code = issueCode,
            Severity = DocumentAnalysisIssueSeverity.Warning,
            FieldName = fieldName,
            Message = message
        });
    }

    private static ExtractedFact Fact(string value, ExtractedPageText page, string evidence, decimal confidence)
    {
        // OCR pages can only lower confidence: 0.99 on a page read at 0.82 becomes 0.82;
        // text-layer pages keep the base value.
        confidence = page.UsedOcr && page.OcrConfidence.HasValue ? Math.Min(confidence, page.OcrConfidence.Value) : confidence;
        // Trailing ".", "," and ";" are stripped from the value only, so "Acme LLC." becomes "Acme
        // LLC" while the evidence is kept whole.
        return new ExtractedFact(value.Trim().TrimEnd('.', ',', ';'), evidence.Trim(), page.PageNumber, confidence);
    }

    /// <summary>
    /// The label must open the line and be followed by a colon or hyphen; the value is the rest of
    /// that line.
    /// </summary>
    private static readonly Regex OriginatorLabelRegexInstance = new(@"(?im)^\s*(?:Originator|Document\s+Origin|Issued\s+By|Prepared\s+By|Sender|From)\s*[:\-]\s*(?<value>[^\r\n]+)");
    private static Regex OriginatorLabelRegex() => OriginatorLabelRegexInstance;

    private static readonly Regex StandaloneDomainRegexInstance = new(@"(?im)^\s*(?<value>(?:www\.)?[a-z0-9][a-z0-9.-]*\.(?:gov|com|org|net|edu))\s*$", RegexOptions.IgnoreCase);
    private static Regex StandaloneDomainRegex() => StandaloneDomainRegexInstance;

    /// <summary>
    /// Not anchored to a line start, and the separator is optional; the value is either three
    /// numeric parts joined by "/" or "-", or "Month d, yyyy".
    /// </summary>
    private static readonly Regex DocumentDateRegexInstance = new(@"(?im)\b(?:Created\s+on|Created\s+Date|Document\s+Date|Invoice\s+Date|Statement\s+Date|Issue\s+Date|Issued\s+Date|Effective\s+Date|Letter\s+Date|Date)\s*[:\-]?\s*(?<value>(?:\d{1,4}[/-]){2}\d{1,4}|[A-Za-z]{3,9}\s+\d{1,2},\s+\d{4})");
    private static Regex DocumentDateRegex() => DocumentDateRegexInstance;

    private static readonly Regex BusinessNameLabelRegexInstance = new(@"(?im)^\s*Business\s+Name\s*[:\-]\s*(?<value>[^\r\n]+)");
    private static Regex BusinessNameLabelRegex() => BusinessNameLabelRegexInstance;

    /// <summary>
    /// The value is the next non-blank line after the heading, since the line breaks and spaces
    /// between them are skipped.
    /// </summary>
    private static readonly Regex ChecklistForRegexInstance = new(@"(?im)New\s+business\s+checklist\s+for\s*[\r\n]+\s*(?<value>[^\r\n]+)");
    private static Regex ChecklistForRegex() => ChecklistForRegexInstance;

    /// <summary>
    /// The value stops at the first character outside letters, digits and hyphens.
    /// </summary>
    private static readonly Regex ChecklistNumberLabelRegexInstance = new(@"(?im)^\s*(?:Checklist|Reference)(?:\s+(?:Number|No\.?|Nr\.?))?\s*[:\-]\s*(?<value>[A-Z0-9-]+)");
    private static Regex ChecklistNumberLabelRegex() => ChecklistNumberLabelRegexInstance;

    private static readonly Regex ChecklistIdentifierRegexInstance = new(@"\b[A-Z]{2}-\d{8}\b", RegexOptions.IgnoreCase);
    private static Regex ChecklistIdentifierRegex() => ChecklistIdentifierRegexInstance;

    private static readonly Regex LegalStructureRegexInstance = new(@"(?i)(?:As\s+a|register\s+your)\s+(?<value>Limited\s+Liability\s+Company(?:\s*\(LLC\))?)");
    private static Regex LegalStructureRegex() => LegalStructureRegexInstance;

    /// <summary>
    /// The name stops at a line break or "(", and the code must be 2 to 6 digits in parentheses;
    /// Fact trims the space left before "(".
    /// </summary>
    private static readonly Regex NaicsCodeRegexInstance = new(@"(?is)Your\s+NAICS\s+code\s*:\s*(?<name>[^\r\n(]+)\s*\((?<code>\d{2,6})\)");
    private static Regex NaicsCodeRegex() => NaicsCodeRegexInstance;

    private static readonly Regex NaicsSubCodeRegexInstance = new(@"(?is)Your\s+NAICS\s+sub-?code\s*:\s*(?<name>[^\r\n(]+)\s*\((?<code>\d{4,8})\)");
    private static Regex NaicsSubCodeRegex() => NaicsSubCodeRegexInstance;

    private static readonly Regex StateRegexInstance = new(@"(?i)\bState\s+of\s+(?<value>Connecticut)\b");
    private static Regex StateRegex() => StateRegexInstance;

    /// <summary>
    /// The name cannot contain a colon, so the row splits at its first colon: "Time: 10:30" gives
    /// name "Time" and value "10:30".
    /// </summary>
    private static readonly Regex LabeledAttributeRegexInstance = new(@"(?im)^\s*(?<name>[A-Za-z][A-Za-z0-9 /#().&'\-]{1,60})\s*:\s*(?<value>[^\r\n]{1,500})\s*$");
    private static Regex LabeledAttributeRegex() => LabeledAttributeRegexInstance;
    /// <summary>
    /// A record, so FindOriginator can copy a fact with a new confidence through a with expression.
    /// </summary>
    private sealed record ExtractedFact(string Value, string Evidence, int PageNumber, decimal Confidence);
    private sealed record NaicsFacts(
        ExtractedFact? Code,
        ExtractedFact? Classification,
        ExtractedFact? SubCode,
        ExtractedFact? SubClassification);
}
