// SQL Server stand-in (stubs/): runs T-SQL batches on SQLite. One (server, database) pair is one SQLite file
// in the data folder named by SQLSERVER_STANDIN_DATA (default ~/.local/share/sqlserver-standin). Control flow,
// variables, catalogue checks and THROW are interpreted here; every other statement is rewritten to SQLite SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public sealed class ResultSet
{
    public List<string> Columns { get; } = new();
    public List<object?[]> Rows { get; } = new();
}

public sealed class TSqlSession : IDisposable
{
    private static readonly string[] StatementStarts =
    [
        "BEGIN", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "EXEC", "EXECUTE", "THROW", "RETURN", "SET",
        "DECLARE", "MERGE", "IF", "SELECT", "WITH", "DROP", "COMMIT", "ROLLBACK"
    ];
    private static readonly string[] CharacterTypes = ["char", "varchar", "nchar", "nvarchar", "text", "ntext"];
    private static readonly string[] LockHints = ["UPDLOCK", "HOLDLOCK", "NOLOCK", "ROWLOCK", "READPAST", "TABLOCK", "TABLOCKX"];

    private readonly SqliteConnection connection;
    private readonly string server;
    private readonly Dictionary<string, object?> variables = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> tableVariables = new(StringComparer.OrdinalIgnoreCase);
    private Action<ResultSet> onResult = _ => { };
    private long rowCount;
    private bool returned;
    private bool batchOpenedTransaction;
    private bool inTransaction;

    static TSqlSession()
    {
        SqliteFunction.RegisterFunction(typeof(DateAddFunction));
    }

    public TSqlSession(string server, string database)
    {
        this.server = server;
        Database = database;
        string file = DatabaseFile(server, database);
        if (IsMaster)
        {
            // The master database is an in-memory SQLite database here, so it starts empty and
            // loses anything created in it on dispose. SQL Server's master persists and holds the
            // system catalogue.
            file = ":memory:";
        }
        else if (!File.Exists(file))
        {
            throw new TSqlException(4060, $"Cannot open database \"{database}\" requested by the login. The login failed.", 11);
        }

        connection = Open(file);
    }

    public string Database { get; }

    private bool IsMaster => Database.Equals("master", StringComparison.OrdinalIgnoreCase);

    public static string DataFolder
    {
        get
        {
            string? folder = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DATA");
            return string.IsNullOrWhiteSpace(folder)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "sqlserver-standin")
                : folder!;
        }
    }

    /// <summary>The server name keeps letters and digits only, so ".\SQLEXPRESS" and ".SQLEXPRESS" are one server.</summary>
    public static string DatabaseFile(string server, string database)
    {
        string serverPart = new string(server.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        return Path.Combine(DataFolder, $"{(serverPart.Length == 0 ? "local" : serverPart)}_{database.ToLowerInvariant()}.sqlite");
    }

    private static SqliteConnection Open(string file)
    {
        // Mono.Data.Sqlite sets the journal mode named here on every open (Delete when none is named), and
        // leaving WAL waits for every other connection to close.
        var opened = new SqliteConnection($"Data Source={file};Version=3;Journal Mode=WAL;");
        opened.Open();
        foreach (string pragma in new[] { "PRAGMA busy_timeout = 30000;", "PRAGMA foreign_keys = ON;" })
        {
            using var command = new SqliteCommand(pragma, opened);
            command.ExecuteNonQuery();
        }

        return opened;
    }

    public void Dispose() => connection.Dispose();

    public void BeginTransaction()
    {
        // BEGIN IMMEDIATE takes SQLite's write lock on the whole database file at once. SQL
        // Server's BEGIN TRAN takes no locks until statements run, and then locks rows or pages. A
        // second BEGIN while one is open fails here rather than nesting and raising @@TRANCOUNT.
        RunSql("BEGIN IMMEDIATE", null);
        inTransaction = true;
    }

    public void EndTransaction(bool commit)
    {
        // COMMIT or ROLLBACK with no open transaction does nothing here, where SQL Server raises
        // errors 3902 and 3903.
        if (!inTransaction) return;
        inTransaction = false;
        try
        {
            RunSql(commit ? "COMMIT" : "ROLLBACK", null);
        }
        catch (SqliteException) when (!commit)
        {
            // SQLite has already rolled the transaction back.
        }
    }

    /// <summary>Runs a whole batch; every result set goes to <paramref name="results"/>.</summary>
    public void Execute(string batch, IReadOnlyDictionary<string, object?>? parameters, Action<ResultSet> results)
    {
        onResult = results;
        variables.Clear();
        returned = false;
        batchOpenedTransaction = false;
        if (parameters is not null)
        {
            foreach (var parameter in parameters)
            {
                variables[parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key] = parameter.Value;
            }
        }

        try
        {
            RunBatch(batch);
        }
        catch
        {
            // Any error ends the whole batch and rolls back a transaction the batch opened. With
            // XACT_ABORT off, SQL Server ends only the failing statement for errors such as
            // constraint violations, runs the rest of the batch and leaves the transaction open.
            if (batchOpenedTransaction)
            {
                EndTransaction(commit: false);
            }

            throw;
        }
        finally
        {
            foreach (string table in tableVariables.Values)
            {
                RunSql($"DROP TABLE IF EXISTS temp.{table}", null);
            }

            tableVariables.Clear();
        }
    }

    private void RunBatch(string batch)
    {
        var tokens = TSqlLexer.Tokenize(batch);
        int position = 0;
        var statements = new List<Statement>();
        while (position < tokens.Count)
        {
            if (tokens[position].IsSymbol(";"))
            {
                position++;
                continue;
            }

            statements.Add(ParseStatement(tokens, ref position));
        }

        foreach (var statement in statements)
        {
            Run(statement);
        }
    }

    // ---------------------------------------------------------------- parsing

    private abstract class Statement
    {
        public int Line { get; set; }
    }

    private sealed class IfStatement : Statement
    {
        public List<Token> Condition { get; } = new();
        public Statement Then { get; set; } = null!;
        public Statement? Else { get; set; }
    }

    private sealed class BlockStatement : Statement
    {
        public List<Statement> Statements { get; } = new();
    }

    private sealed class PlainStatement : Statement
    {
        public List<Token> Tokens { get; } = new();
    }

    private static bool IsStatementStart(Token token) => token.Kind == TokenKind.Word && !token.Bracketed
        && StatementStarts.Contains(token.Text, StringComparer.OrdinalIgnoreCase);

    private static Statement ParseStatement(List<Token> tokens, ref int position)
    {
        var first = tokens[position];
        if (first.Is("IF"))
        {
            var statement = new IfStatement { Line = first.Line };
            position++;
            int depth = 0;
            while (position < tokens.Count)
            {
                var token = tokens[position];
                if (token.IsSymbol("(")) depth++;
                else if (token.IsSymbol(")")) depth--;
                else if (depth == 0 && statement.Condition.Count > 0 && IsStatementStart(token)) break;
                statement.Condition.Add(token);
                position++;
            }

            statement.Then = ParseStatement(tokens, ref position);
            int afterThen = position;
            while (position < tokens.Count && tokens[position].IsSymbol(";")) position++;
            if (position < tokens.Count && tokens[position].Is("ELSE"))
            {
                position++;
                statement.Else = ParseStatement(tokens, ref position);
            }
            else
            {
                position = afterThen;
            }

            return statement;
        }

        if (first.Is("BEGIN") && !(position + 1 < tokens.Count && (tokens[position + 1].Is("TRAN") || tokens[position + 1].Is("TRANSACTION"))))
        {
            var block = new BlockStatement { Line = first.Line };
            position++;
            while (position < tokens.Count && !tokens[position].Is("END"))
            {
                if (tokens[position].IsSymbol(";"))
                {
                    position++;
                    continue;
                }

                block.Statements.Add(ParseStatement(tokens, ref position));
            }

            position++;
            return block;
        }

        var plain = new PlainStatement { Line = first.Line };
        int parenDepth = 0, caseDepth = 0;
        while (position < tokens.Count)
        {
            var token = tokens[position];
            if (token.IsSymbol("(")) parenDepth++;
            else if (token.IsSymbol(")")) parenDepth--;
            else if (parenDepth == 0)
            {
                if (token.IsSymbol(";")) break;
                if (token.Is("CASE")) caseDepth++;
                else if (token.Is("END") && caseDepth-- == 0) break;
                else if (token.Is("ELSE") && caseDepth == 0) break;
            }

            plain.Tokens.Add(token);
            position++;
        }

        if (position < tokens.Count && tokens[position].IsSymbol(";")) position++;
        return plain;
    }

    // ---------------------------------------------------------------- execution

    private void Run(Statement statement)
    {
        if (returned) return;
        try
        {
            switch (statement)
            {
                case IfStatement conditional:
                    if (EvaluateCondition(conditional.Condition)) Run(conditional.Then);
                    else if (conditional.Else is not null) Run(conditional.Else);
                    break;
                case BlockStatement block:
                    foreach (var inner in block.Statements) Run(inner);
                    break;
                case PlainStatement plain:
                    RunPlain(plain.Tokens);
                    break;
            }
        }
        catch (TSqlException exception) when (exception.LineNumber == 1 && statement.Line > 1)
        {
            exception.LineNumber = statement.Line;
            throw;
        }
        catch (SqliteException exception)
        {
            throw new TSqlException(ErrorNumber(exception.Message), exception.Message.Replace(Environment.NewLine, " "), 16) { LineNumber = statement.Line };
        }
    }

    /// <summary>
    /// Every UNIQUE message becomes 2627, even for a unique index, where SQL Server gives 2601. Any
    /// SQLite error not matched here becomes 50000, and the message text is SQLite's rather than
    /// SQL Server's.
    /// </summary>
    private static int ErrorNumber(string message) =>
        message.Contains("UNIQUE") || message.Contains("PRIMARY KEY") ? 2627
        : message.Contains("FOREIGN KEY") ? 547
        : message.Contains("CHECK") ? 547
        : message.Contains("NOT NULL") ? 515
        : 50000;

    private bool EvaluateCondition(List<Token> condition)
    {
        object? value = Scalar("SELECT CASE WHEN " + Emit(Rewrite(condition)) + " THEN 1 ELSE 0 END");
        return Convert.ToInt64(value, CultureInfo.InvariantCulture) == 1;
    }

    private object? Scalar(string sql)
    {
        object? value = null;
        RunSql(sql, null, set => value = set.Rows.Count > 0 ? set.Rows[0][0] : null);
        return value;
    }

    private void RunPlain(List<Token> tokens)
    {
        var first = tokens[0];
        if (first.Is("SET"))
        {
            if (tokens.Count > 3 && tokens[1].Kind == TokenKind.Variable && tokens[2].IsSymbol("="))
            {
                variables[tokens[1].Text] = Scalar("SELECT " + Emit(Rewrite(tokens.Skip(3).ToList())));
            }

            // Any other SET, such as SET NOCOUNT or SET XACT_ABORT, is ignored without an error.
            return;
        }

        if (first.Is("DECLARE"))
        {
            Declare(tokens);
            return;
        }

        if (first.Is("THROW"))
        {
            var arguments = TSqlLexer.SplitTopLevel(tokens, 1, tokens.Count);
            object? number = Scalar("SELECT " + Emit(Rewrite(arguments[0])));
            object? message = Scalar("SELECT " + Emit(Rewrite(arguments[1])));
            int state = arguments.Count > 2 ? Convert.ToInt32(Scalar("SELECT " + Emit(Rewrite(arguments[2]))), CultureInfo.InvariantCulture) : 1;
            throw new TSqlException(Convert.ToInt32(number, CultureInfo.InvariantCulture), Convert.ToString(message, CultureInfo.InvariantCulture) ?? string.Empty, 16, state);
        }

        if (first.Is("RETURN"))
        {
            returned = true;
            return;
        }

        if (first.Is("EXEC") || first.Is("EXECUTE"))
        {
            var body = tokens.FirstOrDefault(token => token.Kind == TokenKind.String)
                ?? throw new TSqlException(2812, "Only EXEC of a string is supported.");
            // The first string literal runs with the caller's variables and table variables, so
            // dynamic SQL sees them and its DECLAREs stay visible afterwards, whereas SQL Server
            // runs it in a separate scope. EXEC of a procedure name or of a variable gives error
            // 2812 here.
            RunBatch(body.Text);
            return;
        }

        if (first.Is("CREATE") && tokens.Count > 2 && tokens[1].Is("DATABASE"))
        {
            string file = DatabaseFile(server, tokens[2].Text);
            if (File.Exists(file))
            {
                throw new TSqlException(1801, $"Database '{tokens[2].Text}' already exists. Choose a different database name.");
            }

            Directory.CreateDirectory(DataFolder);
            Open(file).Dispose();
            return;
        }

        if (first.Is("BEGIN") || first.Is("COMMIT") || first.Is("ROLLBACK"))
        {
            if (first.Is("BEGIN"))
            {
                BeginTransaction();
                batchOpenedTransaction = true;
            }
            else
            {
                EndTransaction(first.Is("COMMIT"));
                batchOpenedTransaction = false;
            }

            return;
        }

        if (first.Is("MERGE"))
        {
            long changed = 0;
            foreach (var part in TranslateMerge(tokens))
            {
                RunSql(Emit(part), null);
                changed += rowCount;
            }

            rowCount = changed;
            return;
        }

        if (first.Is("SELECT") && tokens.Count > 2 && tokens[1].Kind == TokenKind.Variable && tokens[2].IsSymbol("="))
        {
            var select = new List<Token> { first };
            select.AddRange(tokens.Skip(3));
            object? assigned = null;
            bool any = false;
            RunSql(Emit(Rewrite(select)), null, set =>
            {
                if (set.Rows.Count == 0) return;
                any = true;
                assigned = set.Rows[set.Rows.Count - 1][0];
            });
            if (any) variables[tokens[1].Text] = assigned;
            return;
        }

        string? outputTable = null;
        var rewritten = Rewrite(ExtractOutput(tokens, ref outputTable));
        RunSql(Emit(rewritten), outputTable);
    }

    private void Declare(List<Token> tokens)
    {
        string name = tokens[1].Text;
        if (tokens.Count > 2 && tokens[2].Is("table"))
        {
            string table = "tv_" + name.TrimStart('@') + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int open = 3;
            int close = TSqlLexer.MatchingParen(tokens, open);
            RunSql($"CREATE TEMP TABLE {table} " + Emit(tokens.GetRange(open, close - open + 1), ddl: true), null);
            tableVariables[name] = table;
            return;
        }

        int equals = tokens.FindIndex(token => token.IsSymbol("="));
        variables[name] = equals < 0 ? null : Scalar("SELECT " + Emit(Rewrite(tokens.Skip(equals + 1).ToList())));
    }

    private void RunSql(string sql, string? outputTable, Action<ResultSet>? results = null)
    {
        using var command = new SqliteCommand(sql, connection);
        using var reader = command.ExecuteReader();
        var set = new ResultSet();
        if (reader.FieldCount > 0)
        {
            for (int i = 0; i < reader.FieldCount; i++) set.Columns.Add(reader.GetName(i));
            while (reader.Read())
            {
                var row = new object?[reader.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                set.Rows.Add(row);
            }
        }

        bool hasColumns = reader.FieldCount > 0;
        reader.Close();
        if (!hasColumns)
        {
            rowCount = Math.Max(reader.RecordsAffected, 0);
            return;
        }

        if (outputTable is not null)
        {
            foreach (var row in set.Rows)
            {
                RunSql($"INSERT INTO temp.{outputTable} VALUES ({string.Join(", ", row.Select(Literal))})", null);
            }
        }
        else
        {
            (results ?? onResult)(set);
        }

        rowCount = set.Rows.Count;
    }

    // ---------------------------------------------------------------- statement rewrites

    private static Token Raw(string sql) => new(TokenKind.Word, sql, 0);

    private static Token Symbol(string symbol) => new(TokenKind.Symbol, symbol, 0);

    /// <summary>OUTPUT inserted.c INTO @t becomes RETURNING c; the rows go into the table variable.</summary>
    private List<Token> ExtractOutput(List<Token> tokens, ref string? outputTable)
    {
        int output = TSqlLexer.FindTopLevel(tokens, 0, tokens.Count, "OUTPUT");
        if (output < 0) return tokens;
        int into = TSqlLexer.FindTopLevel(tokens, output, tokens.Count, "INTO");
        string variable = tokens[into + 1].Text;
        outputTable = tableVariables.TryGetValue(variable, out string? table)
            ? table
            : throw new TSqlException(1087, $"Must declare the table variable \"{variable}\".");
        var returning = tokens.GetRange(output + 1, into - output - 1)
            .Where((token, index) => !(token.Is("inserted") || token.Is("deleted")) && !(token.IsSymbol(".") && index > 0))
            .ToList();
        var result = tokens.Take(output).Concat(tokens.Skip(into + 2)).ToList();
        result.Add(Raw("RETURNING"));
        result.AddRange(returning);
        return result;
    }

    /// <summary>OUTER APPLY, STUFF(... FOR XML PATH) and UPDATE ... FROM ... JOIN, rewritten for SQLite.</summary>
    private static List<Token> Rewrite(List<Token> tokens)
    {
        tokens = RewriteOuterApply(tokens);
        tokens = RewriteForXmlPath(tokens);
        return RewriteUpdateFrom(tokens);
    }

    private static List<Token> RewriteOuterApply(List<Token> tokens)
    {
        int apply = tokens.FindIndex(token => token.Is("APPLY"));
        if (apply < 1 || !tokens[apply - 1].Is("OUTER")) return tokens;
        int open = apply + 1;
        int close = TSqlLexer.MatchingParen(tokens, open);
        string alias = tokens[close + 1].Is("AS") ? tokens[close + 2].Text : tokens[close + 1].Text;
        int aliasEnd = tokens[close + 1].Is("AS") ? close + 3 : close + 2;

        int select = open + 1;
        int itemsStart = select + 1;
        if (tokens[itemsStart].Is("TOP")) itemsStart += tokens[itemsStart + 1].IsSymbol("(") ? 4 : 2;
        int from = TSqlLexer.FindTopLevel(tokens, itemsStart, close, "FROM");
        var rest = tokens.GetRange(from, close - from);
        var columns = new Dictionary<string, List<Token>>(StringComparer.OrdinalIgnoreCase);
        foreach (var item in TSqlLexer.SplitTopLevel(tokens, itemsStart, from))
        {
            int asIndex = TSqlLexer.FindTopLevel(item, 0, item.Count, "AS");
            if (asIndex >= 0) columns[item[asIndex + 1].Text] = item.Take(asIndex).ToList();
            else columns[item[item.Count - 1].Text] = item;
        }

        var result = new List<Token>();
        var outer = tokens.Take(apply - 1).Concat(tokens.Skip(aliasEnd)).ToList();
        for (int i = 0; i < outer.Count; i++)
        {
            if (i + 2 < outer.Count && outer[i].Kind == TokenKind.Word && outer[i].Text.Equals(alias, StringComparison.OrdinalIgnoreCase)
                && outer[i + 1].IsSymbol(".") && columns.TryGetValue(outer[i + 2].Text, out var expression))
            {
                result.Add(Symbol("("));
                result.Add(Raw("SELECT"));
                result.Add(Raw("TOP"));
                result.Add(new Token(TokenKind.Number, "1", 0));
                result.AddRange(expression);
                result.AddRange(rest);
                result.Add(Symbol(")"));
                i += 2;
                continue;
            }

            result.Add(outer[i]);
        }

        return result;
    }

    private static List<Token> RewriteForXmlPath(List<Token> tokens)
    {
        for (int stuff = 0; stuff + 2 < tokens.Count; stuff++)
        {
            if (!(tokens[stuff].Is("STUFF") && tokens[stuff + 1].IsSymbol("(") && tokens[stuff + 2].IsSymbol("("))) continue;
            int close = TSqlLexer.MatchingParen(tokens, stuff + 1);
            int inner = stuff + 2;
            int innerClose = TSqlLexer.MatchingParen(tokens, inner);
            int forIndex = TSqlLexer.FindTopLevel(tokens, inner + 1, innerClose, "FOR");
            if (forIndex < 0) continue;
            // SELECT sep + value FROM ... ORDER BY ...
            var separator = tokens[inner + 2];
            int from = TSqlLexer.FindTopLevel(tokens, inner + 1, forIndex, "FROM");
            var value = tokens.GetRange(inner + 4, from - inner - 4);
            var replacement = new List<Token> { Symbol("("), Raw("SELECT"), Raw("group_concat"), Symbol("("), Raw("v"), Symbol(","), separator, Symbol(")"),
                Raw("FROM"), Symbol("("), Raw("SELECT") };
            replacement.AddRange(value);
            replacement.Add(Raw("AS"));
            replacement.Add(Raw("v"));
            replacement.AddRange(tokens.GetRange(from, forIndex - from));
            replacement.Add(Symbol(")"));
            replacement.Add(Symbol(")"));
            var result = tokens.Take(stuff).ToList();
            result.AddRange(replacement);
            result.AddRange(tokens.Skip(close + 1));
            return RewriteForXmlPath(result);
        }

        return tokens;
    }

    /// <summary>UPDATE alias SET ... FROM T alias JOIN X ON c [WHERE w] becomes UPDATE T AS alias SET ... FROM X WHERE c AND (w).</summary>
    private static List<Token> RewriteUpdateFrom(List<Token> tokens)
    {
        int update = TSqlLexer.FindTopLevel(tokens, 0, tokens.Count, "UPDATE");
        if (update < 0 || update + 2 >= tokens.Count || !tokens[update + 2].Is("SET")) return tokens;
        int from = TSqlLexer.FindTopLevel(tokens, update + 2, tokens.Count, "FROM");
        if (from < 0) return tokens;
        int join = TSqlLexer.FindTopLevel(tokens, from, tokens.Count, "JOIN");
        int on = TSqlLexer.FindTopLevel(tokens, from, tokens.Count, "ON");
        if (join < 0 || on < 0) return tokens;
        int where = TSqlLexer.FindTopLevel(tokens, on, tokens.Count, "WHERE");
        int tableEnd = tokens[join - 1].Is("INNER") || tokens[join - 1].Is("LEFT") ? join - 1 : join;

        var prefix = tokens.Take(update).ToList();
        var joined = tokens.GetRange(join + 1, on - join - 1);
        if (joined[0].IsSymbol("(") && joined[1].Is("VALUES"))
        {
            int valuesClose = TSqlLexer.MatchingParen(joined, 0);
            var cte = new List<Token>();
            cte.AddRange(joined.Skip(valuesClose + 1).Where(token => !token.Is("AS")));
            cte.Add(Raw("AS"));
            cte.AddRange(joined.Take(valuesClose + 1));
            prefix = prefix.Count == 0 ? new List<Token> { Raw("WITH") } : prefix.Concat(new[] { Symbol(",") }).ToList();
            prefix.AddRange(cte);
            joined = new List<Token> { joined[valuesClose + 1] };
        }

        var result = prefix;
        result.Add(tokens[update]);
        result.AddRange(tokens.GetRange(from + 1, tableEnd - from - 2).Where(token => !token.Is("AS")));
        result.Add(Raw("AS"));
        result.Add(tokens[update + 1]);
        result.AddRange(tokens.GetRange(update + 2, from - update - 2));
        result.Add(Raw("FROM"));
        result.AddRange(joined);
        result.Add(Raw("WHERE"));
        result.Add(Symbol("("));
        result.AddRange(tokens.GetRange(on + 1, (where < 0 ? tokens.Count : where) - on - 1));
        result.Add(Symbol(")"));
        if (where >= 0)
        {
            result.Add(Raw("AND"));
            result.Add(Symbol("("));
            result.AddRange(tokens.Skip(where + 1));
            result.Add(Symbol(")"));
        }

        return result;
    }

    /// <summary>MERGE target USING source ON key WHEN MATCHED ... WHEN NOT MATCHED ...: an UPDATE and an INSERT.</summary>
    private static List<List<Token>> TranslateMerge(List<Token> tokens)
    {
        int usingIndex = TSqlLexer.FindTopLevel(tokens, 0, tokens.Count, "USING");
        var target = tokens.GetRange(1, usingIndex - 1);
        int targetAs = target.FindIndex(token => token.Is("AS"));
        var targetTable = targetAs < 0 ? target.Take(target.Count - (target.Count > 1 && !target[target.Count - 2].IsSymbol(".") ? 1 : 0)).ToList() : target.Take(targetAs).ToList();
        string targetAlias = targetAs < 0 ? target[target.Count - 1].Text : target[targetAs + 1].Text;

        int sourceOpen = usingIndex + 1;
        int sourceClose = TSqlLexer.MatchingParen(tokens, sourceOpen);
        int position = sourceClose + 1;
        if (tokens[position].Is("AS")) position++;
        string sourceAlias = tokens[position++].Text;
        var cte = new List<Token> { Raw("WITH"), Raw(sourceAlias) };
        if (tokens[position].IsSymbol("("))
        {
            int columnsClose = TSqlLexer.MatchingParen(tokens, position);
            cte.AddRange(tokens.GetRange(position, columnsClose - position + 1));
            position = columnsClose + 1;
        }

        cte.Add(Raw("AS"));
        cte.AddRange(tokens.GetRange(sourceOpen, sourceClose - sourceOpen + 1));

        int on = position;
        int firstWhen = TSqlLexer.FindTopLevel(tokens, on, tokens.Count, "WHEN");
        var key = tokens.GetRange(on + 1, firstWhen - on - 1);
        var statements = new List<List<Token>>();
        int when = firstWhen;
        while (when >= 0)
        {
            int next = TSqlLexer.FindTopLevel(tokens, when + 1, tokens.Count, "WHEN");
            int end = next < 0 ? tokens.Count : next;
            int then = TSqlLexer.FindTopLevel(tokens, when, end, "THEN");
            bool matched = !tokens[when + 1].Is("NOT");
            var action = tokens.GetRange(then + 1, end - then - 1);
            var statement = new List<Token>(cte);
            if (matched)
            {
                statement.Add(Raw("UPDATE"));
                statement.AddRange(targetTable);
                statement.Add(Raw("AS"));
                statement.Add(Raw(targetAlias));
                statement.AddRange(action.Skip(1));
                statement.Add(Raw("FROM"));
                statement.Add(Raw(sourceAlias));
                statement.Add(Raw("WHERE"));
                statement.AddRange(key);
            }
            else
            {
                int values = TSqlLexer.FindTopLevel(action, 0, action.Count, "VALUES");
                statement.Add(Raw("INSERT"));
                statement.Add(Raw("INTO"));
                statement.AddRange(targetTable);
                statement.AddRange(action.GetRange(1, values - 1));
                statement.Add(Raw("SELECT"));
                statement.AddRange(action.GetRange(values + 2, action.Count - values - 3));
                statement.Add(Raw("FROM"));
                statement.Add(Raw(sourceAlias));
                statement.Add(Raw("WHERE"));
                statement.Add(Raw("NOT"));
                statement.Add(Raw("EXISTS"));
                statement.Add(Symbol("("));
                statement.Add(Raw("SELECT"));
                statement.Add(Raw("1"));
                statement.Add(Raw("FROM"));
                statement.AddRange(targetTable);
                statement.Add(Raw("AS"));
                statement.Add(Raw(targetAlias));
                statement.Add(Raw("WHERE"));
                statement.AddRange(key);
                statement.Add(Symbol(")"));
            }

            statements.Add(statement);
            when = next;
        }

        // Matched rows are updated before new ones are inserted, so a row is never both.
        return statements.OrderBy(statement => statement.Any(token => token.Is("INSERT")) ? 1 : 0).ToList();
    }

    // ---------------------------------------------------------------- expression rewrites

    private string Emit(List<Token> tokens, bool ddl = false)
    {
        bool isDdl = ddl || (tokens.Count > 1 && (tokens[0].Is("CREATE") || tokens[0].Is("ALTER")) && tokens[1].Is("TABLE"));
        var sql = new StringBuilder();
        var limits = new Dictionary<int, string>();
        int depth = 0;
        bool autoIncrement = false;

        void Append(string text) => sql.Append(text).Append(' ');

        for (int i = 0; i < tokens.Count; i++)
        {
            var token = tokens[i];
            Token? next = i + 1 < tokens.Count ? tokens[i + 1] : null;
            Token? previous = i > 0 ? tokens[i - 1] : null;
            bool call = next?.IsSymbol("(") == true;

            if (token.Is("dbo") && next?.IsSymbol(".") == true) { i++; continue; }
            if (token.Is("sys") && next?.IsSymbol(".") == true && i + 2 < tokens.Count)
            {
                Append(SystemView(tokens[i + 2].Text));
                i += 2;
                continue;
            }

            if (token.Kind == TokenKind.Word && !token.Bracketed && call)
            {
                int close = TSqlLexer.MatchingParen(tokens, i + 1);
                var arguments = TSqlLexer.SplitTopLevel(tokens, i + 2, close);
                string? replaced = Function(token.Text.ToUpperInvariant(), arguments);
                if (replaced is not null)
                {
                    Append(replaced);
                    i = close;
                    continue;
                }
            }

            if (token.Is("TOP"))
            {
                if (next!.IsSymbol("("))
                {
                    int close = TSqlLexer.MatchingParen(tokens, i + 1);
                    limits[depth] = Emit(tokens.GetRange(i + 2, close - i - 2));
                    i = close;
                }
                else
                {
                    limits[depth] = next.Text;
                    i++;
                }

                continue;
            }

            // Table hints such as UPDLOCK, OPTION(...) and an index's INCLUDE list are dropped, so
            // locking comes only from SQLite's whole-database locks.
            if ((token.Is("WITH") && call && LockHints.Contains(tokens[i + 2].Text, StringComparer.OrdinalIgnoreCase))
                || ((token.Is("OPTION") || token.Is("INCLUDE")) && call))
            {
                i = TSqlLexer.MatchingParen(tokens, i + 1);
                continue;
            }

            if (token.Is("IDENTITY") && call)
            {
                // The identity seed and increment are dropped, and the column only autoincrements
                // when PRIMARY KEY follows it. IDENTITY(100, 1) therefore starts at 1 here, where
                // SQL Server starts at 100.
                i = TSqlLexer.MatchingParen(tokens, i + 1);
                autoIncrement = true;
                continue;
            }

            if ((token.Is("int") || token.Is("bigint")) && next?.Is("IDENTITY") == true) { Append("INTEGER"); continue; }
            if (token.Is("PRIMARY") && autoIncrement && next?.Is("KEY") == true)
            {
                Append("PRIMARY KEY AUTOINCREMENT");
                autoIncrement = false;
                i++;
                continue;
            }

            // The declared length stays only as text because SQLite does not enforce it, so a
            // value longer than varchar(n) is stored whole where SQL Server raises a truncation
            // error. COLLATE NOCASE folds only ASCII letters, while SQL Server's case-insensitive
            // collations fold other letters too.
            if (isDdl && CharacterTypes.Contains(token.Text, StringComparer.OrdinalIgnoreCase) && token.Kind == TokenKind.Word && !token.Bracketed
                && previous?.Kind == TokenKind.Word)
            {
                Append(token.Text);
                if (call)
                {
                    int close = TSqlLexer.MatchingParen(tokens, i + 1);
                    if (!tokens[i + 2].Is("max")) Append(Emit(tokens.GetRange(i + 1, close - i)));
                    i = close;
                }

                Append("COLLATE NOCASE");
                continue;
            }

            if (token.IsSymbol("(") && next?.Is("max") == true && i + 2 < tokens.Count && tokens[i + 2].IsSymbol(")")) { i += 2; continue; }

            // + becomes || only next to a string literal. So @a + @b, or two text columns, are
            // added as numbers by SQLite, where SQL Server would concatenate them.
            if (token.IsSymbol("+") && (previous?.Kind == TokenKind.String || next?.Kind == TokenKind.String)) { Append("||"); continue; }

            if (token.Is("LIKE") && next?.Kind == TokenKind.String && (next.Text.Contains("[") || next.Text.Contains("\\")))
            {
                Append("LIKE " + Literal(LikePattern(next.Text)) + " ESCAPE '\\'");
                i++;
                continue;
            }

            if (token.Kind == TokenKind.Variable)
            {
                Append(VariableSql(token.Text));
                continue;
            }

            if (token.IsSymbol("(")) depth++;
            if (token.IsSymbol(")"))
            {
                if (limits.TryGetValue(depth, out string? limit))
                {
                    Append("LIMIT " + limit);
                    limits.Remove(depth);
                }

                depth--;
            }

            Append(token.ToSql());
        }

        if (limits.TryGetValue(0, out string? outerLimit)) Append("LIMIT " + outerLimit);
        return sql.ToString().TrimEnd();
    }

    private string VariableSql(string name)
    {
        if (name.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) return rowCount.ToString(CultureInfo.InvariantCulture);
        if (tableVariables.TryGetValue(name, out string? table)) return "temp." + table;
        if (variables.TryGetValue(name, out object? value)) return Literal(value);
        throw new TSqlException(137, $"Must declare the scalar variable \"{name}\".", 15);
    }

    private string? Function(string name, List<List<Token>> arguments)
    {
        string Argument(int index) => Emit(arguments[index]);
        string TypeName(List<Token> type) => type[0].Text.ToLowerInvariant();

        switch (name)
        {
            case "ISNULL":
                return $"IFNULL({Argument(0)}, {Argument(1)})";
            // GETDATE gives local time to whole seconds, while SQL Server's datetime keeps
            // fractions of a second.
            case "GETDATE" when arguments[0].Count == 0:
                return "datetime('now', 'localtime')";
            case "SYSDATETIME" when arguments[0].Count == 0:
                return "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')";
            case "SYSUTCDATETIME" when arguments[0].Count == 0:
                return "strftime('%Y-%m-%d %H:%M:%f', 'now')";
            case "DATEADD":
                return $"TSQL_DATEADD('{arguments[0][0].Text}', {Argument(1)}, {Argument(2)})";
            case "CONVERT":
            {
                string style = arguments.Count > 2 ? arguments[2][0].Text : string.Empty;
                // Only CONVERT styles 23 and 101 are applied; any other style is ignored and the
                // value is cast as without one.
                return style switch
                {
                    "23" => $"substr({Argument(1)}, 1, 10)",
                    "101" => $"strftime('%m/%d/%Y', {Argument(1)})",
                    _ => Cast(Argument(1), TypeName(arguments[0]))
                };
            }
            case "CAST":
            {
                var inner = arguments[0];
                int asIndex = TSqlLexer.FindTopLevel(inner, 0, inner.Count, "AS");
                return Cast(Emit(inner.Take(asIndex).ToList()), inner[asIndex + 1].Text.ToLowerInvariant());
            }
            case "OBJECT_ID":
                // OBJECT_ID gives the table's name instead of an integer id, and it finds tables
                // only, so views and procedures give NULL. COL_LENGTH gives 1 instead of a byte
                // length, and DB_ID gives 1 for every existing database.
                return $"(SELECT name FROM sqlite_master WHERE type = 'table' AND name = {Literal(ObjectName(arguments[0]))} COLLATE NOCASE)";
            case "COL_LENGTH":
                return $"(SELECT 1 FROM pragma_table_info({Literal(ObjectName(arguments[0]))}) WHERE name = {Literal(arguments[1][0].Text)} COLLATE NOCASE)";
            case "DB_ID":
            {
                string database = arguments[0][0].Text;
                return database.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(DatabaseFile(server, database)) ? "1" : "NULL";
            }
            default:
                return null;
        }
    }

    private static string ObjectName(List<Token> argument)
    {
        string name = argument[0].Text;
        return name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? name.Substring(4) : name;
    }

    /// <summary>
    /// Lengths are ignored, so CAST('abcdef' AS varchar(3)) keeps all six letters where SQL Server
    /// gives 'abc'. Text that is not a number cast to an integer gives 0 here instead of a
    /// conversion error. Decimal and numeric become floating point, losing SQL Server's exact
    /// arithmetic, and unlisted types such as datetime pass through uncast.
    /// </summary>
    private static string Cast(string expression, string type) => type switch
    {
        "date" => $"substr({expression}, 1, 10)",
        "char" or "varchar" or "nchar" or "nvarchar" => $"CAST({expression} AS TEXT)",
        "int" or "bigint" or "smallint" or "tinyint" or "bit" => $"CAST({expression} AS INTEGER)",
        "decimal" or "numeric" or "float" or "real" => $"CAST({expression} AS REAL)",
        _ => expression
    };

    /// <summary>sys.indexes, sys.foreign_keys and sys.check_constraints, read from the SQLite schema.</summary>
    private string SystemView(string view)
    {
        if (view.Equals("indexes", StringComparison.OrdinalIgnoreCase))
        {
            return "(SELECT tbl_name AS object_id, name FROM sqlite_master WHERE type = 'index')";
        }

        var names = new List<string>();
        // sys.foreign_keys and sys.check_constraints have only a name column here. They list only
        // constraints written as CONSTRAINT name in a CREATE TABLE, across all tables, whereas SQL
        // Server's views have many more columns. sys.indexes gives object_id as the table name
        // text.
        RunSql("SELECT sql FROM sqlite_master WHERE type = 'table' AND sql IS NOT NULL", null, set =>
        {
            foreach (var row in set.Rows)
            {
                foreach (Match match in Regex.Matches(Convert.ToString(row[0], CultureInfo.InvariantCulture) ?? string.Empty, @"CONSTRAINT\s+(\w+)\s+(\w+)", RegexOptions.IgnoreCase))
                {
                    bool foreignKey = match.Groups[2].Value.Equals("FOREIGN", StringComparison.OrdinalIgnoreCase);
                    bool check = match.Groups[2].Value.Equals("CHECK", StringComparison.OrdinalIgnoreCase);
                    if (view.Equals("foreign_keys", StringComparison.OrdinalIgnoreCase) ? foreignKey : check) names.Add(match.Groups[1].Value);
                }
            }
        });
        return names.Count == 0
            ? "(SELECT NULL AS name WHERE 0)"
            : "(" + string.Join(" UNION ALL ", names.Select(name => "SELECT " + Literal(name) + " AS name")) + ")";
    }

    /// <summary>T-SQL's [x] escapes in a LIKE pattern become \x with ESCAPE '\'.</summary>
    private static string LikePattern(string pattern)
    {
        var result = new StringBuilder();
        for (int i = 0; i < pattern.Length; i++)
        {
            char c = pattern[i];
            if (c == '[' && i + 2 < pattern.Length && pattern[i + 2] == ']')
            {
                char literal = pattern[i + 1];
                result.Append(literal is '%' or '_' or '\\' ? "\\" + literal : literal.ToString());
                i += 2;
            }
            else if (c == '\\')
            {
                result.Append("\\\\");
            }
            else
            {
                result.Append(c);
            }
        }

        return result.ToString();
    }

    internal static string Literal(object? value) => value switch
    {
        null or DBNull => "NULL",
        string text => "'" + text.Replace("'", "''") + "'",
        bool flag => flag ? "1" : "0",
        DateTime date => "'" + (date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)) + "'",
        double or float or decimal => Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture),
        byte[] bytes => "X'" + BitConverter.ToString(bytes).Replace("-", string.Empty) + "'",
        IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
        _ => "'" + value.ToString()!.Replace("'", "''") + "'"
    };
}

/// <summary>DATEADD(part, n, value) with SQL Server's results (a 29 February plus one year is 28 February).</summary>
[SqliteFunction(Name = "TSQL_DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
internal sealed class DateAddFunction : SqliteFunction
{
    public override object Invoke(object[] args)
    {
        if (args[1] is null or DBNull || args[2] is null or DBNull) return DBNull.Value;
        string text = Convert.ToString(args[2], CultureInfo.InvariantCulture)!;
        var value = DateTime.Parse(text, CultureInfo.InvariantCulture);
        int amount = Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
        // Only year, month, day, hour, minute and second are supported. SQL Server's other parts,
        // such as week, quarter or millisecond, give error 155 here.
        value = Convert.ToString(args[0], CultureInfo.InvariantCulture)!.ToLowerInvariant() switch
        {
            "year" or "yy" or "yyyy" => value.AddYears(amount),
            "month" or "mm" or "m" => value.AddMonths(amount),
            "day" or "dd" or "d" => value.AddDays(amount),
            "hour" or "hh" => value.AddHours(amount),
            "minute" or "mi" or "n" => value.AddMinutes(amount),
            "second" or "ss" or "s" => value.AddSeconds(amount),
            _ => throw new TSqlException(155, $"'{args[0]}' is not a recognized dateadd option.", 15)
        };
        return text.Length <= 10
            ? value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            : value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    }
}
