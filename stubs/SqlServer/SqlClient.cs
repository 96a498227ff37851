// SQL Server stand-in (stubs/): the members of Microsoft.Data.SqlClient that the program calls, running each
// command's T-SQL batch on SQLite through TSqlSession.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace Microsoft.Data.SqlClient;

public sealed class SqlConnectionEncryptOption
{
    private SqlConnectionEncryptOption(string name) => Name = name;

    public static SqlConnectionEncryptOption Optional { get; } = new("Optional");
    public static SqlConnectionEncryptOption Mandatory { get; } = new("Mandatory");
    public static SqlConnectionEncryptOption Strict { get; } = new("Strict");

    public string Name { get; }

    public override string ToString() => Name;
}

public sealed class SqlConnectionStringBuilder : DbConnectionStringBuilder
{
    public SqlConnectionStringBuilder()
    {
    }

    public SqlConnectionStringBuilder(string connectionString) => ConnectionString = connectionString;

    public string DataSource { get => Get("Data Source"); set => this["Data Source"] = value; }
    public string InitialCatalog { get => Get("Initial Catalog"); set => this["Initial Catalog"] = value; }
    /// <summary>
    /// A connection string with "Integrated Security=true" or "SSPI" gives false here, because only
    /// the exact text "True" counts; the library's builder accepts both.
    /// </summary>
    public bool IntegratedSecurity { get => Get("Integrated Security") == "True"; set => this["Integrated Security"] = value; }
    /// <summary>
    /// Unlike the library's builder, Encrypt, ConnectTimeout, Pooling and the pool sizes here are
    /// plain properties: setting them leaves ConnectionString unchanged, and parsing a connection
    /// string does not fill them.
    /// </summary>
    public SqlConnectionEncryptOption Encrypt { get; set; } = SqlConnectionEncryptOption.Mandatory;
    public bool TrustServerCertificate { get => Get("Trust Server Certificate") == "True"; set => this["Trust Server Certificate"] = value; }
    public string ApplicationName { get => Get("Application Name"); set => this["Application Name"] = value; }
    public int ConnectTimeout { get; set; } = 15;
    public bool Pooling { get; set; } = true;
    public int MinPoolSize { get; set; }
    public int MaxPoolSize { get; set; } = 100;

    private string Get(string key) => TryGetValue(key, out object? value) ? Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty : string.Empty;
}

public sealed class SqlConnection : IDisposable
{
    private TSqlSession? session;

    public SqlConnection(string connectionString) => ConnectionString = connectionString;

    public string ConnectionString { get; }

    public ConnectionState State => session is null ? ConnectionState.Closed : ConnectionState.Open;

    internal TSqlSession Session => session ?? throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");

    public void Open()
    {
        var builder = new SqlConnectionStringBuilder(ConnectionString);
        session = new TSqlSession(builder.DataSource, string.IsNullOrWhiteSpace(builder.InitialCatalog) ? "master" : builder.InitialCatalog);
    }

    public SqlCommand CreateCommand() => new() { Connection = this };

    public SqlTransaction BeginTransaction()
    {
        Session.BeginTransaction();
        return new SqlTransaction(this);
    }

    public void Close()
    {
        session?.Dispose();
        session = null;
    }

    public void Dispose() => Close();
}

public sealed class SqlTransaction : IDisposable
{
    private bool finished;

    internal SqlTransaction(SqlConnection connection) => Connection = connection;

    public SqlConnection Connection { get; }

    public void Commit()
    {
        finished = true;
        Connection.Session.EndTransaction(commit: true);
    }

    public void Rollback()
    {
        finished = true;
        Connection.Session.EndTransaction(commit: false);
    }

    public void Dispose()
    {
        if (!finished && Connection.State == ConnectionState.Open) Rollback();
    }
}

public sealed class SqlParameter
{
    public SqlParameter(string parameterName, object? value)
    {
        ParameterName = parameterName;
        Value = value;
    }

    public string ParameterName { get; }
    public object? Value { get; set; }
}

public sealed class SqlParameterCollection : List<SqlParameter>
{
    public SqlParameter AddWithValue(string parameterName, object? value)
    {
        var parameter = new SqlParameter(parameterName, value);
        Add(parameter);
        return parameter;
    }
}

public sealed class SqlCommand : IDisposable
{
    public SqlConnection? Connection { get; set; }
    /// <summary>
    /// Never checked in this stub; the library throws when a connection has a pending local
    /// transaction and the command's Transaction is unset.
    /// </summary>
    public SqlTransaction? Transaction { get; set; }
    public string CommandText { get; set; } = string.Empty;
    public int CommandTimeout { get; set; } = 30;
    public SqlParameterCollection Parameters { get; } = new();

    private List<ResultSet> Run()
    {
        var results = new List<ResultSet>();
        var connection = Connection ?? throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
        connection.Session.Execute(CommandText, Parameters.ToDictionary(p => p.ParameterName, p => p.Value), results.Add);
        return results;
    }

    public int ExecuteNonQuery()
    {
        Run();
        // Always -1 here, while the library returns the rows affected by an INSERT, UPDATE or
        // DELETE.
        return -1;
    }

    public object? ExecuteScalar()
    {
        var first = Run().FirstOrDefault();
        return first is null || first.Rows.Count == 0 ? null : first.Rows[0][0] ?? DBNull.Value;
    }

    /// <summary>Runs the whole batch, then reads its first result set.</summary>
    public SqlDataReader ExecuteReader(CommandBehavior behavior = CommandBehavior.Default) => new(Run().FirstOrDefault() ?? new ResultSet());

    public void Dispose()
    {
    }
}

public sealed class SqlDataReader : IDisposable
{
    private readonly ResultSet results;
    private int row = -1;

    internal SqlDataReader(ResultSet results) => this.results = results;

    public int FieldCount => results.Columns.Count;

    public bool HasRows => results.Rows.Count > 0;

    public object this[string name] => GetValue(GetOrdinal(name));

    public bool Read() => ++row < results.Rows.Count;

    public string GetName(int ordinal) => results.Columns[ordinal];

    /// <summary>
    /// Gives -1 for an unknown column, where the library throws IndexOutOfRangeException.
    /// </summary>
    public int GetOrdinal(string name) => results.Columns.FindIndex(column => column.Equals(name, StringComparison.OrdinalIgnoreCase));

    public bool IsDBNull(int ordinal) => results.Rows[row][ordinal] is null;

    public object GetValue(int ordinal) => results.Rows[row][ordinal] ?? DBNull.Value;

    /// <summary>
    /// These convert any value, while the library throws InvalidCastException when the column's
    /// type does not match.
    /// </summary>
    public string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture) ?? string.Empty;

    public int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture);

    public long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture);

    public void Dispose()
    {
    }
}
