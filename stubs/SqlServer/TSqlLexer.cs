// SQL Server stand-in (stubs/): splits a T-SQL batch into tokens for TSqlSession.
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Data.SqlClient;

internal enum TokenKind { Word, String, Number, Variable, Symbol }

internal sealed class Token
{
    public Token(TokenKind kind, string text, int line, bool bracketed = false)
    {
        Kind = kind;
        Text = text;
        Line = line;
        Bracketed = bracketed;
    }

    public TokenKind Kind { get; }
    /// <summary>For strings the value without quotes; for bracketed names the name without brackets.</summary>
    public string Text { get; }
    public int Line { get; }
    public bool Bracketed { get; }

    public bool Is(string word) => Kind == TokenKind.Word && !Bracketed && string.Equals(Text, word, System.StringComparison.OrdinalIgnoreCase);

    public bool IsSymbol(string symbol) => Kind == TokenKind.Symbol && Text == symbol;

    public string ToSql() => Kind switch
    {
        TokenKind.String => "'" + Text.Replace("'", "''") + "'",
        TokenKind.Word when Bracketed => "[" + Text + "]",
        _ => Text
    };

    public override string ToString() => ToSql();
}

internal static class TSqlLexer
{
    public static List<Token> Tokenize(string sql)
    {
        var tokens = new List<Token>();
        int i = 0, line = 1;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (c == '\n') { line++; i++; continue; }
            if (char.IsWhiteSpace(c) || c == '\uFEFF') { i++; continue; }
            if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                while (i < sql.Length && sql[i] != '\n') i++;
                continue;
            }

            int start = i;
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
            {
                if (c != '\'') i++;
                i++;
                var text = new StringBuilder();
                int startLine = line;
                while (i < sql.Length)
                {
                    if (sql[i] == '\'')
                    {
                        if (i + 1 < sql.Length && sql[i + 1] == '\'') { text.Append('\''); i += 2; continue; }
                        i++;
                        break;
                    }
                    if (sql[i] == '\n') line++;
                    text.Append(sql[i++]);
                }
                tokens.Add(new Token(TokenKind.String, text.ToString(), startLine));
            }
            else if (c == '[')
            {
                i++;
                var text = new StringBuilder();
                while (i < sql.Length)
                {
                    if (sql[i] == ']')
                    {
                        if (i + 1 < sql.Length && sql[i + 1] == ']') { text.Append(']'); i += 2; continue; }
                        i++;
                        break;
                    }
                    text.Append(sql[i++]);
                }
                tokens.Add(new Token(TokenKind.Word, text.ToString(), line, bracketed: true));
            }
            else if (c == '@')
            {
                i++;
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] is '_' or '@' or '#' or '$')) i++;
                tokens.Add(new Token(TokenKind.Variable, sql.Substring(start, i - start), line));
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
            {
                while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                tokens.Add(new Token(TokenKind.Number, sql.Substring(start, i - start), line));
            }
            else if (char.IsLetter(c) || c is '_' or '#')
            {
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] is '_' or '#' or '$')) i++;
                tokens.Add(new Token(TokenKind.Word, sql.Substring(start, i - start), line));
            }
            else
            {
                string two = i + 1 < sql.Length ? sql.Substring(i, 2) : string.Empty;
                if (two is "<>" or "<=" or ">=" or "!=" or "||")
                {
                    tokens.Add(new Token(TokenKind.Symbol, two, line));
                    i += 2;
                }
                else
                {
                    tokens.Add(new Token(TokenKind.Symbol, c.ToString(), line));
                    i++;
                }
            }
        }

        return tokens;
    }

    /// <summary>Index of the parenthesis that closes the one at <paramref name="open"/>.</summary>
    public static int MatchingParen(IReadOnlyList<Token> tokens, int open)
    {
        int depth = 0;
        for (int i = open; i < tokens.Count; i++)
        {
            if (tokens[i].IsSymbol("(")) depth++;
            else if (tokens[i].IsSymbol(")") && --depth == 0) return i;
        }

        throw new TSqlException(102, "Incorrect syntax: a parenthesis is not closed.");
    }

    /// <summary>Splits tokens[from..to) on commas outside parentheses.</summary>
    public static List<List<Token>> SplitTopLevel(IReadOnlyList<Token> tokens, int from, int to, string separator = ",")
    {
        var parts = new List<List<Token>> { new() };
        int depth = 0;
        for (int i = from; i < to; i++)
        {
            var token = tokens[i];
            if (token.IsSymbol("(")) depth++;
            if (token.IsSymbol(")")) depth--;
            if (depth == 0 && (token.IsSymbol(separator) || token.Is(separator)))
            {
                parts.Add(new List<Token>());
                continue;
            }

            parts[parts.Count - 1].Add(token);
        }

        return parts;
    }

    /// <summary>First index in [from, to) at parenthesis depth zero whose token is the word.</summary>
    public static int FindTopLevel(IReadOnlyList<Token> tokens, int from, int to, string word)
    {
        int depth = 0;
        for (int i = from; i < to; i++)
        {
            if (tokens[i].IsSymbol("(")) depth++;
            else if (tokens[i].IsSymbol(")")) depth--;
            else if (depth == 0 && tokens[i].Is(word)) return i;
        }

        return -1;
    }
}

/// <summary>A server error, as SQL Server reports it: number, severity and text.</summary>
public sealed class TSqlException : System.Exception
{
    /// <summary>
    /// Derives directly from Exception, unlike the library's SqlException, which derives from
    /// DbException, so a handler for SqlException or DbException does not catch it.
    /// </summary>
    public TSqlException(int number, string message, int severity = 16, int state = 1) : base(message)
    {
        Number = number;
        Severity = severity;
        State = state;
    }

    public int Number { get; }
    public int Severity { get; }
    public int State { get; }
    public int LineNumber { get; internal set; } = 1;
}
