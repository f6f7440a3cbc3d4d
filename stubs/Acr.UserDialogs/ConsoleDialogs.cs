// Stands in for Acr.UserDialogs' platform dialogs on a console: the text goes to standard output, answers come from
// standard input when a line is there; otherwise the question is answered as by a user who dismissed it.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    internal class ConsoleDialogs : IUserDialogs
    {
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        static Thread reader;

        // Input from a file or pipe gets a short wait; a terminal waits for the user (end of input dismisses).
        static string ReadAnswer()
        {
            lock (lines)
            {
                if (reader == null)
                {
                    reader = new Thread(() =>
                    {
                        string l;
                        while ((l = Console.In.ReadLine()) != null)
                            lines.Add(l);
                        lines.CompleteAdding();
                    }) { IsBackground = true };
                    reader.Start();
                }
            }
            return lines.TryTake(out var s, Console.IsInputRedirected ? 200 : Timeout.Infinite) ? s.Trim() : null;
        }

        static void Write(string title, string message)
        {
            if (!string.IsNullOrEmpty(title))
                Console.Out.WriteLine(title);
            if (!string.IsNullOrEmpty(message))
                Console.Out.WriteLine(message);
        }

        /// <summary>
        /// onCancel and cancelText are ignored here, so no cancel is ever offered, whereas the
        /// library's loading dialog shows a cancel button that calls onCancel.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            return new ConsoleProgress(title, show);
        }

        public IProgressDialog Progress(string title = null)
        {
            return new ConsoleProgress(title, true);
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            Write(title, message);
        }

        /// <summary>
        /// Completes as soon as the text is printed, whereas the library's AlertAsync completes
        /// only when the user dismisses the alert.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Write(title, message);
            return Task.CompletedTask;
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config)
        {
            var date = config.SelectedDate ?? DateTime.Today;
            Write(config.Title, $"[{date:d}] ({config.OkText ?? "OK"}: Enter or a date; {config.CancelText ?? "Cancel"}: no answer)");
            var a = ReadAnswer();
            if (a == null)
                return Task.FromResult(new DatePromptResult(false, date));
            if (a.Length == 0)
                return Task.FromResult(new DatePromptResult(true, date));
            var ok = DateTime.TryParse(a, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d)
                || DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
            return Task.FromResult(new DatePromptResult(ok, ok ? d : date));
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null)
        {
            return DatePromptAsync(new DatePromptConfig { Title = title, SelectedDate = selectedDate });
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            Write(config.Title, config.Message);
            for (int i = 0; i < config.Options.Count; i++)
                Console.Out.WriteLine($"  {i + 1}. {config.Options[i].Text}");
            if (config.Cancel != null)
                Console.Out.WriteLine($"  0. {config.Cancel.Text}");
            var a = ReadAnswer();
            ActionSheetOption pick = null;
            if (int.TryParse(a, out var n) && n >= 1 && n <= config.Options.Count)
                pick = config.Options[n - 1];
            else if (!string.IsNullOrEmpty(a))
                foreach (var o in config.Options)
                    if (string.Equals(o.Text, a, StringComparison.CurrentCultureIgnoreCase))
                        pick = o;
            (pick ?? config.Cancel)?.Action?.Invoke();
        }

        class ConsoleProgress : IProgressDialog
        {
            readonly string title;
            int percent = -1;

            public ConsoleProgress(string title, bool show)
            {
                this.title = title;
                if (show)
                    Write(title, null);
            }

            public int PercentComplete
            {
                get => Math.Max(percent, 0);
                set
                {
                    if (value == percent)
                        return;
                    percent = value;
                    Console.Out.WriteLine($"{title} {value}%");
                }
            }

            /// <summary>
            /// Does nothing here, unlike the library, where Hide removes the progress dialog from
            /// the screen.
            /// </summary>
            public void Hide()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
