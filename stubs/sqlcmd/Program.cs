// SQL Server stand-in (stubs/): the sqlcmd options the program passes (-S -d -E -b -W -x -s -h -Q -i),
// printing rows and errors the way sqlcmd prints them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.SqlClient;

internal static class Program
{
    private static int Main(string[] args)
    {
        string server = ".", database = "master", separator = " ", query = string.Empty;
        bool exitOnError = false, trimSpaces = false, headers = true;
        for (int i = 0; i < args.Length; i++)
        {
            string option = args[i];
            string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"Sqlcmd: '{option}': Missing argument.");
            switch (option)
            {
                case "-S": server = Value(); break;
                case "-d": database = Value(); break;
                case "-b": exitOnError = true; break;
                case "-W": trimSpaces = true; break;
                case "-s": separator = Value(); break;
                // Only -1 counts here; any other value keeps one header per result set, while
                // sqlcmd reads it as the number of rows between repeated headers.
                case "-h": headers = Value() != "-1"; break;
                case "-Q": query = Value(); break;
                case "-i": query = File.ReadAllText(Value(), Encoding.UTF8); break;
                case "-E": case "-x": break;
                default: Console.Error.WriteLine($"Sqlcmd: '{option}': Unknown Option. Enter '-?' for help."); return 1;
            }
        }

        var output = new StringBuilder();
        try
        {
            using var session = new TSqlSession(server, database);
            session.Execute(query, null, set =>
            {
                if (headers)
                {
                    output.Append(string.Join(separator, set.Columns)).Append('\n');
                    output.Append(string.Join(separator, set.Columns.Select(column => new string('-', Math.Max(column.Length, 1))))).Append('\n');
                }

                foreach (var row in set.Rows)
                {
                    // Columns are not padded and no row-count line follows, unlike sqlcmd, which
                    // pads to column width without -W and prints rows affected unless NOCOUNT is
                    // on.
                    output.Append(string.Join(separator, row.Select(value => Format(value, trimSpaces)))).Append('\n');
                }
            });
            Console.Out.Write(output.ToString());
            return 0;
        }
        catch (TSqlException exception)
        {
            Console.Out.Write(output.ToString());
            Console.Out.Write($"Msg {exception.Number}, Level {exception.Severity}, State {exception.State}, Server {server}, Line {exception.LineNumber}\n{exception.Message}\n");
            return exitOnError && exception.Severity > 10 ? 1 : 0;
        }
    }

    private static string Format(object? value, bool trimSpaces)
    {
        string text = value switch
        {
            null => "NULL",
            bool flag => flag ? "1" : "0",
            DateTime date => date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : date.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture),
            IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString() ?? string.Empty
        };
        return trimSpaces ? text.TrimEnd(' ') : text;
    }
}
