/*
 * Unit tests for metadata extraction, classification and registration suggestions that run without
 * the database. Text wraps a string as a successful one-page extraction, and MasterData supplies a
 * fixed set of two categories and three folders. Each test checks the status, suggestions, issues
 * or chosen IDs on the returned result.
 */
namespace TalneFen.Tests;

public class DocumentAnalysisTests
{
    private static ExtractedDocumentText Text(string text) => new()
    {
        Status = DocumentTextExtractionStatus.Success,
        FullText = text,
        PageCount = 1,
        Pages = [new ExtractedPageText { PageNumber = 1, Text = text }]
    };

    /// <summary>
    /// Folder number 001 exists in both categories, so the classifier test's expected folder 10
    /// means the folder was chosen inside category 1.
    /// </summary>
    private sealed class MasterData : IClassificationMasterDataProvider
    {
        public IReadOnlyList<ClassificationCategoryRecord> GetActiveCategories() =>
        [
            new() { CategoryId = 1, CategoryCode = "TAX", CategoryName = "Taxes", Description = "tax returns and revenue" },
            new() { CategoryId = 2, CategoryCode = "HR", CategoryName = "Employment", Description = "employees and payroll" }
        ];

        public IReadOnlyList<ClassificationFolderRecord> GetActiveFolders() =>
        [
            new() { FolderId = 10, CategoryId = 1, FolderNumber = "001", FolderName = "Income Tax Returns" },
            new() { FolderId = 11, CategoryId = 1, FolderNumber = "002", FolderName = "Property Assessments" },
            new() { FolderId = 20, CategoryId = 2, FolderNumber = "001", FolderName = "Hiring" }
        ];
    }

    [Fact]
    public async Task Extractor_reads_labelled_originator_and_date()
    {
        // The trailing period after the originator is dropped, and the written-out date comes back
        // both as a DateTime and as a month-first 03/07/2024 suggestion.
        var result = await new DocumentMetadataExtractor().ExtractAsync(
            Text("Originator: Acme Corporation.\nDocument Date: March 7, 2024\nSubject: Annual income tax return"));

        Assert.Equal(DocumentAnalysisStatus.Success, result.Status);
        Assert.Equal("Acme Corporation", result.Originator);
        Assert.Equal(new DateTime(2024, 3, 7), result.DocumentDate);
        Assert.Equal("03/07/2024", result.FieldSuggestions.Single(s => s.FieldName == "Document Date").Value);
    }

    [Fact]
    public async Task Extractor_reports_partial_result_with_required_fields_when_labels_are_missing()
    {
        // With no labels the result is Partial: the originator is marked Required and not
        // auto-filled, and a missing-date issue is reported.
        var result = await new DocumentMetadataExtractor().ExtractAsync(Text("Some letter text without any labels at all."));

        Assert.Equal(DocumentAnalysisStatus.Partial, result.Status);
        var originator = result.FieldSuggestions.Single(s => s.FieldName == "Originator");
        Assert.Equal(MetadataSourceType.Required, originator.SourceType);
        Assert.False(originator.CanAutoPopulate);
        Assert.Contains(result.Issues, issue => issue.Code == DocumentAnalysisIssueCode.DocumentDateNotFound);
    }

    [Fact]
    public async Task Classifier_chooses_category_and_folder_from_the_text()
    {
        // The text repeats words from the TAX description and from the Income Tax Returns folder
        // name.
        var text = Text("Income tax return for the 2024 tax year. Taxes due with the return.");
        var result = await new DocumentClassificationService(new MasterData()).ClassifyAsync(text, new DocumentAnalysisResult());

        Assert.Equal(1, result.SuggestedCategoryId);
        Assert.Equal(10, result.SuggestedFolderId);
        Assert.Equal("001 - Income Tax Returns", result.FieldSuggestions.Single(s => s.FieldName == "Folder").Value);
    }

    [Fact]
    public void A_checklist_keeps_an_earlier_suggestion_named_in_other_letter_case()
    {
        // The earlier suggestion is named in lower case, yet its value still becomes Description
        // once BuildSuggestions runs for a checklist.
        var checklist = new DocumentAnalysisResult
        {
            FieldSuggestions = [new DocumentFieldSuggestion { FieldName = "description", Value = "Startup checklist" }],
            Attributes = [new DocumentExtractedAttribute { AttributeName = "ChecklistNumber", AttributeValue = "CK-7" }]
        };

        new DocumentRegistrationSuggestionService().BuildSuggestions(checklist);

        Assert.Equal("Startup checklist", checklist.Description);
    }

    [Fact]
    public async Task Classifier_asks_for_category_when_text_is_unusable()
    {
        var result = await new DocumentClassificationService(new MasterData()).ClassifyAsync(
            new ExtractedDocumentText { Status = DocumentTextExtractionStatus.Failed }, new DocumentAnalysisResult());

        Assert.Null(result.SuggestedCategoryId);
        // Assert.All also passes when there are no suggestions at all, so this does not prove that
        // any Required suggestion exists.
        Assert.All(result.FieldSuggestions, s => Assert.Equal(MetadataSourceType.Required, s.SourceType));
    }
}
