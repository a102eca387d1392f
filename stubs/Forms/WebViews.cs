// Stand-in for the Xamarin.Forms Android platform, which no one serves for this machine; no renderer.
// The web view: when a WebView's source is HTML, the inline <script> elements run in a Jint
// JavaScript engine (no DOM), and the app's Eval / EvaluateJavaScriptAsync calls run there.
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Jint;
using Jint.Native;
using Jint.Native.Json;

namespace Xamarin.Forms.Host
{
    /// <summary>
    /// Keeps one Jint engine per WebView and builds a fresh one on each change to Source, running
    /// only the inline text of each script element, so a script given by src runs nothing; a URL
    /// source loads no page and raises no Navigated, unlike Xamarin.Forms, which loads the page and
    /// reports it.
    /// </summary>
    static class WebViews
    {
        class State
        {
            public Engine Engine;
        }

        static readonly ConditionalWeakTable<WebView, State> states = new ConditionalWeakTable<WebView, State>();
        static readonly Regex scriptTag = new Regex(@"<script\b[^>]*>(.*?)</script\s*>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);

        internal static void Attach(WebView web)
        {
            lock (states)
            {
                if (states.TryGetValue(web, out _)) return;
                states.Add(web, new State());
            }
            web.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(web);
            };
            web.EvalRequested += (s, e) => Evaluate(web, e.Script);
            web.EvaluateJavaScriptRequested += script => Task.FromResult(Evaluate(web, script));
            Load(web);
        }

        static void Load(WebView web)
        {
            if (!(web.Source is HtmlWebViewSource html)) return;
            State state = states.GetValue(web, _ => new State());
            var engine = new Engine();
            engine.SetValue("__log", new Action<string>(text => Console.WriteLine("[js] " + text)));
            engine.Execute("var window = this; var console = { log: function () { __log(Array.prototype.join.call(arguments, ' ')); } };");
            lock (state)
            {
                state.Engine = engine;
                foreach (Match m in scriptTag.Matches(html.Html ?? ""))
                {
                    try { engine.Execute(m.Groups[1].Value); }
                    catch (Exception e) { Console.WriteLine("[js error] " + e.Message); }
                }
            }
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source,
                html.BaseUrl ?? "about:blank", WebNavigationResult.Success));
        }

        // The value as text: strings as they are, null/undefined as null, objects as JSON.
        internal static string Evaluate(WebView web, string script)
        {
            if (!states.TryGetValue(web, out State state) || state.Engine == null)
            {
                Console.WriteLine("[js] no page loaded for: " + script);
                return null;
            }
            lock (state)
            {
                try
                {
                    JsValue v = state.Engine.Evaluate(script);
                    if (v.IsNull() || v.IsUndefined()) return null;
                    if (v.IsString()) return v.AsString();
                    if (v.IsObject() && !(v is Jint.Native.Function.Function))
                        return new JsonSerializer(state.Engine).Serialize(v).ToString();
                    return v.ToString();
                }
                catch (Exception e)
                {
                    Console.WriteLine("[js error] " + script + ": " + e.Message);
                    return null;
                }
            }
        }
    }
}
