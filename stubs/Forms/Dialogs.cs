// Stand-in for the Xamarin.Forms Android platform, which no one serves for this machine; no renderer.
// The dialogs the platform would show for DisplayAlert, DisplayActionSheet and DisplayPromptAsync:
// each is printed, recorded, and answered from the answers a test queued with Host.Answer; with
// none queued it stays open until a later Host.Answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Host
{
    // One dialog the app showed. Answer stays null while it is open.
    public class Dialog
    {
        public string Kind { get; internal set; }      // "alert", "sheet" or "prompt"
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public IReadOnlyList<string> Buttons { get; internal set; }
        public string Answer { get; internal set; }
        public bool IsOpen => Answer == null;
        internal Action<string> respond;

        public override string ToString() =>
            "[" + Kind + "] " + Title + " | " + Message + " | " + string.Join("/", Buttons);
    }

    static class DialogCenter
    {
        static readonly object gate = new object();
        internal static readonly List<Dialog> all = new List<Dialog>();
        static readonly Queue<string> answers = new Queue<string>();
        static readonly object subscriber = new object();

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                Show(new Dialog
                {
                    Kind = "alert", Title = a.Title, Message = a.Message,
                    Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                    respond = text => a.SetResult(text == a.Accept),
                }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                Show(new Dialog
                {
                    Kind = "sheet", Title = a.Title, Message = null,
                    Buttons = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel })
                        .Where(b => b != null).ToList(),
                    respond = text => a.SetResult(text),
                }));
            // For a prompt the answer is the typed text; the Cancel button's text cancels (null).
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
                Show(new Dialog
                {
                    Kind = "prompt", Title = a.Title, Message = a.Message,
                    Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                    respond = text => a.SetResult(text == a.Cancel ? null : text),
                }));
        }

        static void Show(Dialog d)
        {
            Console.WriteLine(d);
            string answer = null;
            lock (gate)
            {
                all.Add(d);
                if (answers.Count > 0)
                {
                    answer = answers.Dequeue();
                    d.Answer = answer;
                }
            }
            if (answer != null) Respond(d, answer);
        }

        // Answers the oldest open dialog, or queues the answer for the next one.
        internal static void Answer(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            Dialog d;
            lock (gate)
            {
                d = all.FirstOrDefault(x => x.IsOpen);
                if (d == null) { answers.Enqueue(text); return; }
                d.Answer = text;
            }
            Respond(d, text);
        }

        static void Respond(Dialog d, string text)
        {
            Console.WriteLine("[answer] " + text);
            d.respond(text);
        }

        internal static IReadOnlyList<Dialog> Snapshot()
        {
            lock (gate) return all.ToList();
        }

        internal static void Clear()
        {
            lock (gate) { all.Clear(); answers.Clear(); }
        }
    }
}
