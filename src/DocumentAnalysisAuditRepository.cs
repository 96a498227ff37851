/*
 * Records which analysis-proposed field values a user accepted for a registration, one audit row
 * per changed field, inside a single SQL Server transaction. Suggestions are first filtered by
 * IsTraceableChange, and no connection is opened when none pass. Connections come from
 * CreateConnection, using Windows authentication against the configured server and database.
 */
using Microsoft.Data.SqlClient;

namespace TalneFen;

internal sealed class DocumentAnalysisAuditRepository
{
    /// <summary>
    /// Either every filtered suggestion is inserted or, on any failure, the transaction is rolled
    /// back and the exception rethrown, so no partial set of rows is left.
    /// </summary>
    public void SaveAcceptedValues(long registrationNr, IEnumerable<DocumentFieldSuggestion> acceptedSuggestions, string acceptedBy)
    {
        ArgumentNullException.ThrowIfNull(acceptedSuggestions);

        var suggestions = acceptedSuggestions
            .Where(IsTraceableChange)
            .ToList();
        if (suggestions.Count == 0)
        {
            return;
        }

        using var connection = CreateConnection();
        connection.Open();
        using var transaction = connection.BeginTransaction();

        try
        {
            foreach (var suggestion in suggestions)
            {
                using var command = connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandText = """
                    INSERT INTO dbo.tblDocumentAnalysisAudit
                    (
                        RegistrationNr,
                        FieldName,
                        OriginalValue,
                        AcceptedValue,
                        SourceType,
                        Confidence,
                        AcceptedBy
                    )
                    VALUES
                    (
                        @RegistrationNr,
                        @FieldName,
                        @OriginalValue,
                        @AcceptedValue,
                        @SourceType,
                        @Confidence,
                        @AcceptedBy
                    );
                    """;
                command.Parameters.AddWithValue("@RegistrationNr", registrationNr);
                command.Parameters.AddWithValue("@FieldName", suggestion.FieldName.Trim());
                // Stored values are trimmed, and a blank current value is stored as NULL.
                command.Parameters.AddWithValue("@OriginalValue", string.IsNullOrWhiteSpace(suggestion.CurrentValue) ? DBNull.Value : suggestion.CurrentValue.Trim());
                // Value is non-blank here because IsTraceableChange rejects blank values.
                command.Parameters.AddWithValue("@AcceptedValue", suggestion.Value!.Trim());
                command.Parameters.AddWithValue("@SourceType", suggestion.SourceType.ToString());
                command.Parameters.AddWithValue("@Confidence", suggestion.Confidence);
                // A blank acceptedBy falls back to the Windows user name of the running process.
                command.Parameters.AddWithValue("@AcceptedBy", string.IsNullOrWhiteSpace(acceptedBy)
                    ? Environment.UserName
                    : acceptedBy.Trim());
                command.ExecuteNonQuery();
            }

            transaction.Commit();
        }
        catch
        {
            transaction.Rollback();
            throw;
        }
    }

    /// <summary>
    /// Only Extracted or Suggested sources are recorded, and only when field name and value are
    /// non-blank and the value differs from the current one after trimming, ignoring case. For
    /// example, current " Smith " with value "smith" is not recorded, while a null current value
    /// with value "Smith" is.
    /// </summary>
    private static bool IsTraceableChange(DocumentFieldSuggestion suggestion)
    {
        if (suggestion.SourceType is not MetadataSourceType.Extracted and not MetadataSourceType.Suggested)
        {
            return false;
        }

        return !string.IsNullOrWhiteSpace(suggestion.FieldName)
               && !string.IsNullOrWhiteSpace(suggestion.Value)
               && !string.Equals(suggestion.CurrentValue?.Trim(), suggestion.Value.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    private static SqlConnection CreateConnection()
    {
        // Encryption is required with a validated server certificate, and the pool keeps at least
        // one connection once it has been opened.
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = AppDatabaseConfig.ServerName,
            InitialCatalog = AppDatabaseConfig.DatabaseName,
            IntegratedSecurity = true,
            Encrypt = SqlConnectionEncryptOption.Mandatory,
            TrustServerCertificate = false,
            ApplicationName = "Trovalo",
            ConnectTimeout = 10,
            Pooling = true,
            MinPoolSize = 1,
            MaxPoolSize = 50
        };

        return new SqlConnection(builder.ConnectionString);
    }
}
