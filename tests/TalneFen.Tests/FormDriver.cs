using System.Reflection;

namespace TalneFen.Tests;

/// <summary>
/// Drives the program's forms in-process: reads their private controls, lets queued work run, and answers
/// the message boxes and dialogs they open.
/// </summary>
internal static class FormDriver
{
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    public static T Field<T>(object form, string name) => (T)form.GetType().GetField(name, Private)!.GetValue(form)!;

    public static object? Call(object form, string method, params object?[] arguments) =>
        form.GetType().GetMethod(method, Private | BindingFlags.Static)!.Invoke(form, arguments);

    /// <summary>Runs the message loop until the condition holds, for at most thirty seconds.</summary>
    public static void PumpUntil(Func<bool> condition)
    {
        var deadline = DateTime.Now.AddSeconds(30);
        do
        {
            Application.DoEvents();
            (SynchronizationContext.Current as TestThreadContext)?.RunPosted();
            Thread.Sleep(20);
        }
        while (!condition() && DateTime.Now < deadline);
    }

    /// <summary>
    /// Runs the action; each message box it shows gets the answer and each other dialog goes to respond.
    /// Returns the texts of the message boxes.
    /// </summary>
    public static List<string> Answering(Action action, DialogResult answer = DialogResult.OK, Action<Form>? respond = null)
    {
        // As under Application.Run, the forms' awaits continue on this thread, here while PumpUntil runs.
        if (SynchronizationContext.Current is not TestThreadContext)
        {
            SynchronizationContext.SetSynchronizationContext(new TestThreadContext());
        }

        var before = Application.OpenForms.Cast<Form>().ToList();
        var handled = new HashSet<Form>();
        var texts = new List<string>();
        using var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            foreach (var dialog in Application.OpenForms.Cast<Form>().Except(before).Where(handled.Add).ToList())
            {
                if (dialog.GetType().Name == "MessageBoxForm")
                {
                    texts.Add((string)dialog.GetType().GetField("msgbox_text", Private)!.GetValue(dialog)!);
                    dialog.DialogResult = answer;
                }
                else
                {
                    respond?.Invoke(dialog);
                }
            }
        };
        timer.Start();
        action();
        return texts;
    }

    /// <summary>Keeps what the forms post after an await and runs it on the test thread.</summary>
    private sealed class TestThreadContext : SynchronizationContext
    {
        private readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback Callback, object? State)> posted = new();

        public override void Post(SendOrPostCallback d, object? state) => posted.Enqueue((d, state));

        public void RunPosted()
        {
            while (posted.TryDequeue(out var item))
            {
                item.Callback(item.State);
            }
        }
    }
}
