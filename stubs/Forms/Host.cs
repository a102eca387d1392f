// Stand-in for the Xamarin.Forms Android platform, which no one serves for this machine; no renderer.
// The host: installs the platform services, follows which page is on screen (main page,
// navigation stacks, flyout detail, modals, popups), sends Appearing/Disappearing as the
// renderers would, and gives tests a few ways to act like a user (on the main thread, MainThread.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Host
{
    public static class Host
    {
        static bool initialized;
        static Application app;
        static readonly List<Page> modals = new List<Page>();
        static List<Page> shown = new List<Page>();
        static readonly ConditionalWeakTable<Element, object> hooked = new ConditionalWeakTable<Element, object>();
        static readonly object gate = new object();
        static bool refreshing, again;

        // Installs the platform services; safe to call more than once.
        public static void Init()
        {
            lock (gate)
            {
                if (initialized) return;
                initialized = true;
            }
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DialogCenter.Subscribe();
            PopupNavigation.Pushed += (s, p) => Refresh();
            PopupNavigation.Popped += (s, p) => Refresh();
        }

        // Starts the app as the platform would: OnStart, then its main page on screen.
        public static void Run(Application application)
        {
            Init();
            lock (gate)
            {
                app = application;
                modals.Clear();
                shown = new List<Page>();
            }
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage)) Refresh();
            };
            application.ModalPushed += (s, e) =>
            {
                lock (gate) modals.Add(e.Modal);
                Refresh();
            };
            application.ModalPopped += (s, e) =>
            {
                lock (gate) modals.Remove(e.Modal);
                Refresh();
            };
            application.DescendantAdded += (s, e) => Hook(e.Element);
            application.SendStart();
            Refresh();
        }

        // The page on screen: top popup, else top modal, else the main page, followed through
        // navigation pages and flyout details.
        public static Page CurrentPage => VisibleChain().LastOrDefault();

        public static IReadOnlyList<Dialog> Dialogs => DialogCenter.Snapshot();

        // Presses a dialog button (or, for a prompt, types the text): the oldest open dialog gets
        // it, or the next one to open.
        public static void Answer(string text) => DialogCenter.Answer(text);

        // Between tests: forgets dialogs and queued answers, closes popups, stops app timers.
        public static void Reset()
        {
            DialogCenter.Clear();
            PlatformServices.StopTimers();
            while (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync(false).Wait();
        }

        // Runs what a test does on the main thread, as the platform would (taps, typing, a push).
        public static void OnMain(Action action) => MainThread.Run(() => { action(); return 0; });

        public static T OnMain<T>(Func<T> f) => MainThread.Run(f);

        // The condition is checked on the main thread, between the app's own steps.
        public static async Task<bool> WaitFor(Func<bool> condition, int ms = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
            while (true)
            {
                bool ok;
                try { ok = MainThread.Run(condition, Math.Max(1, (int)(end - DateTime.UtcNow).TotalMilliseconds)); }
                catch (Exception) { ok = false; }
                if (ok) return true;
                if (DateTime.UtcNow > end) return false;
                await Task.Delay(50);
            }
        }

        // Runs a script in the web view's page and gives its value as text (null for null/undefined).
        public static string Eval(WebView web, string script) => WebViews.Evaluate(web, script);

        public static T Find<T>(Element root, string name) => root.FindByName<T>(name);

        public static void Tap(View view) => OnMain(() =>
        {
            foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        });

        public static void Click(Button button) => OnMain(() => ((IButtonController)button).SendClicked());

        static List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            Application a;
            Page root;
            lock (gate)
            {
                a = app;
                root = modals.Count > 0 ? modals[modals.Count - 1] : a?.MainPage;
            }
            Walk(root, chain);
            chain.AddRange(PopupNavigation.PopupStack);
            return chain;
        }

        static void Walk(Page page, List<Page> chain)
        {
            if (page == null) return;
            chain.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.Flyout != null) chain.Add(flyout.Flyout);
                Walk(flyout.Detail, chain);
            }
            else if (page is IPageContainer<Page> container)
                Walk(container.CurrentPage, chain);
        }

        // Works out the page on screen again and sends Disappearing/Appearing to what changed.
        // A change made while this runs (say by OnAppearing) makes it go round once more.
        static void Refresh()
        {
            lock (gate)
            {
                if (refreshing) { again = true; return; }
                refreshing = true;
            }
            try
            {
                while (true)
                {
                    List<Page> chain = VisibleChain();
                    foreach (Page p in chain) Enable(p);
                    List<Page> gone = shown.Where(p => !chain.Contains(p)).Reverse().ToList();
                    List<Page> fresh = chain.Where(p => !shown.Contains(p)).ToList();
                    Page oldTop = shown.LastOrDefault();
                    shown = chain;
                    if (chain.LastOrDefault() != oldTop && chain.Count > 0)
                        Console.WriteLine("[page] " + chain.Last().GetType().FullName);
                    foreach (Page p in gone) p.SendDisappearing();
                    foreach (Page p in fresh)
                    {
                        HookTree(p);
                        p.SendAppearing();
                    }
                    lock (gate)
                    {
                        if (!again) { refreshing = false; break; }
                        again = false;
                    }
                }
            }
            catch
            {
                lock (gate) refreshing = false;
                throw;
            }
        }

        // Marks a page and its child pages as shown by a platform, so that their dialogs are sent.
        static void Enable(Page page)
        {
            page.IsPlatformEnabled = true;
            Hook(page);
            foreach (Page child in ((IElementController)page).LogicalChildren.OfType<Page>().ToList())
                Enable(child);
        }

        static void HookTree(Element element)
        {
            Hook(element);
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
                HookTree(child);
        }

        // Follows navigation pages, flyout pages and web views the first time they are met.
        static void Hook(Element element)
        {
            lock (hooked)
            {
                if (hooked.TryGetValue(element, out _)) return;
                hooked.Add(element, null);
            }
            switch (element)
            {
                case NavigationPage nav:
                    nav.Pushed += (s, e) => Refresh();
                    nav.Popped += (s, e) => Refresh();
                    nav.PoppedToRoot += (s, e) => Refresh();
                    break;
                case FlyoutPage flyout:
                    flyout.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail) || e.PropertyName == nameof(FlyoutPage.Flyout)
                            || e.PropertyName == "Master")
                            Refresh();
                    };
                    break;
                case WebView web:
                    WebViews.Attach(web);
                    break;
            }
        }
    }
}
