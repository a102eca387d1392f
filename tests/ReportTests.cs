/*
 * Drives the app's report page end to end against the tracking server replacement. Each test
 * starts a fresh harness, signs in and opens Reportes, then answers the vehicle and type sheets,
 * sets the date and time pickers and presses the generate button. Results are read from the page's
 * list views, from its web view through JavaScript, from OxyPlot chart models, and from the URLs
 * the app handed to the browser. Tests run one at a time, by the assembly attribute in Harness,
 * because they share statics such as constant.DeviceList and Host's dialog log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvinix.View.Reportes;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Host;
using Xunit;

namespace Calvinix.Tests
{
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so the server is
        /// stopped after every test.
        /// </summary>
        public void Dispose() => Harness.Stop();

        // Signs in as admin (with this password, if given) and opens "Reportes" from the menu once
        // the vehicles are loaded.
        static async Task<ReportView> OpenReports(string password = null)
        {
            Harness.Start();
            if (password != null) Harness.Server.Store.users.First(u => u.userID == "admin").password = password;
            await StartTests.ToMenu(password: password ?? "admin123");
            // Opening Reportes waits until the app has loaded its vehicle list.
            Assert.True(await Host.WaitFor(() => constant.DeviceList != null));
            return (ReportView)await StartTests.Open("Reportes");
        }

        // Answers the vehicle sheet, then the type sheet (returns the types it offered).
        static IReadOnlyList<string> Pick(ReportView page, string vehicle, string type)
        {
            if (vehicle != null)
            {
                // Each answer is queued with Host.Answer before the tap that shows its sheet. A
                // null vehicle leaves the vehicle picked earlier in place.
                Host.Answer(vehicle);
                Host.Tap(Host.Find<Label>(page, "PickerVehiculo"));
            }
            Host.Answer(type);
            Host.Tap(Host.Find<Label>(page, "TypeReportPicker"));
            // The last dialog is the type sheet just answered, so its buttons are the report types
            // it offered for the current vehicle.
            return Host.Dialogs.Last().Buttons;
        }

        // Days are offsets from today; the times are the day bounds the pickers hold.
        static async Task Generate(ReportView page, string vehicle, string type, int from, int to,
            TimeSpan? fromTime = null, TimeSpan? toTime = null, string speed = null)
        {
            Pick(page, vehicle, type);
            // Controls are set on the main thread, and the speed is set before the dates.
            Host.OnMain(() =>
            {
                if (speed != null) Host.Find<Entry>(page, "EntrySpeed").Text = speed;
                // With from = -3 and to = -1 and no times given, the range runs from 00:00 three
                // days ago to 23:59 yesterday.
                Host.Find<DatePicker>(page, "desdePciker").Date = DateTime.Today.AddDays(from);
                Host.Find<DatePicker>(page, "hastaPicker").Date = DateTime.Today.AddDays(to);
                Host.Find<TimePicker>(page, "time_desde_Picker").Time = fromTime ?? TimeSpan.Zero;
                Host.Find<TimePicker>(page, "time_hasta_Picker").Time = toTime ?? new TimeSpan(23, 59, 0);
            });
            Host.Click(Host.Find<Button>(page, "ReprotGo"));
            // Generation counts as done when the indicator stops, for reports that stay on this
            // page, or when the app has moved to ReportGraficView for the kilometres chart.
            Assert.True(await Host.WaitFor(() => !Host.Find<ActivityIndicator>(page, "controlIndicator").IsRunning
                || Host.CurrentPage is ReportGraficView));
        }

        /// <summary>
        /// Runs the script in the page's web view and returns its result as a string, so the tests
        /// join values with '|' to compare several at once.
        /// </summary>
        static string Js(ReportView page, string script) => Host.Eval(Host.Find<WebView>(page, "webView"), script);

        /// <summary>
        /// Takes the first button labelled "Visualizar PDF", so it serves both the report page and
        /// the chart page.
        /// </summary>
        static void ClickPdf(Page page) =>
            Host.Click(StartTests.All(page).OfType<Button>().First(b => b.Text == "Visualizar PDF"));

        /// <summary>
        /// Going back means activating the page's first toolbar item.
        /// </summary>
        static void Back(Page page) => Host.OnMain(() => ((IMenuItemController)page.ToolbarItems[0]).Activate());

        [Fact]
        public async Task Events_and_speed_reports_fill_the_map_and_list_and_open_the_pdf()
        {
            var page = await OpenReports("admin&123#");
            await Generate(page, "Camioneta 02", "Reporte de eventos", -3, -1);
            var rows = ((IEnumerable)Host.Find<ListView>(page, "ListPinView").ItemsSource).Cast<EventData>().ToList();
            Assert.Equal(63, rows.Count);
            Assert.Equal(("1", "Motor encendido", "31410", DateTime.Today.AddDays(-3).ToString("yyyy/MM/dd") + " 07:25:27"),
                (rows[0].Index, rows[0].StatusCode_desc, rows[0].Odometer, rows[0].Timestamp_time));
            Assert.Equal("Camioneta 02", Host.Find<Label>(page, "title").Text);
            // There is one marker and one line per row, 63 of each, and the last marker is row 63,
            // an engine-off event.
            Assert.Equal("63|63|63|Motor apagado|true|true", Js(page,
                "[markers.length, lines.length, lastMarker.index, lastMarker.status, markersShown, linesShown].join('|')"));
            Assert.Equal("{\"lat\":-2.170998,\"lon\":-79.922359}", Js(page, "center"));

            ClickPdf(page);
            // The PDF URL writes dates without zero padding (yyyy/M/d), so the fifth day of a
            // month appears as /5. The times are the picker bounds with seconds added.
            string d = DateTime.Today.AddDays(-3).ToString("yyyy/M/d");
            Assert.Contains(Xamarin.Essentials.Browser.Opened, u => u.Contains("&pass=admin%26123%23&device=860000000000002&from=" + d + "/00:00:00&to=")
                && u.EndsWith("/23:59:00&tipo_reporte=total_eventos"));

            // A row picked on the list opens its marker; clearing the pick leaves it open.
            var list = Host.Find<ListView>(page, "ListPinView");
            // Row 5 carries Index "6". Setting the selection back to null afterwards must leave
            // that marker open.
            Host.OnMain(() => list.SelectedItem = rows[5]);
            Host.OnMain(() => list.SelectedItem = null);
            Assert.Equal("6", Js(page, "opened.index"));

            // A speed that is not a number is told, and the report can be run again.
            Back(page);
            Pick(page, "Auto 03", "Reporte por velocidad");
            // "8..0" is not a number, so the alert is shown and the generate button must be
            // enabled again after OK.
            Host.OnMain(() => Host.Find<Entry>(page, "EntrySpeed").Text = "8..0");
            Host.Click(Host.Find<Button>(page, "ReprotGo"));
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(x => x.Message == "Velocidad ingresada no es valida")));
            Host.Answer("OK");
            Assert.True(await Host.WaitFor(() => Host.Find<Button>(page, "ReprotGo").IsEnabled));

            // Speed above 80 km/h for Auto 03: only those events, and the map of the events report is gone.
            await Generate(page, "Auto 03", "Reporte por velocidad", -3, -2, speed: "80");
            rows = ((IEnumerable)Host.Find<ListView>(page, "ListPinView").ItemsSource).Cast<EventData>().ToList();
            Assert.Equal(4, rows.Count);
            // Only four of Auto 03's events exceed 80 km/h, all at 82.0. The report draws their
            // markers but no lines, and it clears the 63 markers from before.
            Assert.All(rows, r => Assert.Equal("82.0", r.Speed));
            Assert.Equal("4|0", Js(page, "[markers.length, lines.length].join('|')"));
            ClickPdf(page);
            Assert.EndsWith("tipo_reporte=80_velocidad", Xamarin.Essentials.Browser.Opened.Last());
        }

        [Fact]
        public async Task Engine_on_off_pairs_each_on_with_the_next_off_within_the_range()
        {
            var page = await OpenReports();
            await Generate(page, "Camioneta 02", "Motor encendido/apagado", -3, -1);
            // Over the full three days the report holds nine on/off pairs.
            Assert.Equal(9, ((IList)Host.Find<ListView>(page, "ListEventDetail").ItemsSource).Count);

            // From 07:30 (after the first on) to 16:30 (after the last on): the cut pairs are left out.
            Back(page);
            // The window runs from 07:30 three days ago to 16:30 two days ago. Any pair whose on
            // or off falls outside it is dropped, which leaves four.
            await Generate(page, "Camioneta 02", "Motor encendido/apagado", -3, -2, new TimeSpan(7, 30, 0), new TimeSpan(16, 30, 0));
            var pairs = ((IEnumerable)Host.Find<ListView>(page, "ListEventDetail").ItemsSource).Cast<listEventClass>().ToList();
            Assert.Equal(new[] { "00:36:38/11.1", "00:32:12/12.7", "00:30:32/5.4", "00:28:58/11.1" },
                pairs.Select(p => p.Tiempo + "/" + p.Km));
            Assert.Equal(DateTime.Today.AddDays(-3).AddHours(11).AddMinutes(6).AddSeconds(52).ToString(), pairs[0].Encendido);
            Assert.Equal(DateTime.Today.AddDays(-2).AddHours(11).AddMinutes(36).AddSeconds(8).ToString(), pairs[3].Apagado);
            // The total time is the sum of the four pairs: 36:38 + 32:12 + 30:32 + 28:58 = 128:20,
            // which is 02:08:20. The distance is 11.1 + 12.7 + 5.4 + 11.1 = 40.3 km.
            Assert.Equal("02:08:20", Host.Find<Label>(page, "time").Text);
            Assert.Equal("40.3", Host.Find<Label>(page, "km").Text);
            // The map holds this report's four pairs only; a pair picked on the list is drawn again,
            // and clearing the pick draws nothing.
            Assert.Equal("4|0", Js(page, "[onOff.length, markers.length].join('|')"));
            var list = Host.Find<ListView>(page, "ListEventDetail");
            Host.OnMain(() => list.SelectedItem = pairs[1]);
            Host.OnMain(() => list.SelectedItem = null);
            // The four drawn pairs plus the re-drawn pair make five.
            Assert.Equal("5", Js(page, "onOff.length"));
        }

        [Fact]
        public async Task Kilometres_per_day_give_one_bar_a_day_and_the_period_total()
        {
            var page = await OpenReports();
            await Generate(page, "Camion 01", "Kilometros recorridos", -3, -1);
            // The kilometres report moves to its own chart page, so the current page is the graph
            // and not the report page.
            var graph = Host.CurrentPage;
            var model = Host.Find<OxyPlot.Xamarin.Forms.PlotView>(graph, "graficaOdo").Model;
            // There is one column per day from three days ago to yesterday, rounded to two places.
            // The label's total is their sum: 31.2 + 31.3 + 31.2 = 93.7.
            Assert.Equal(new[] { 31.2, 31.3, 31.2 }, ((ColumnSeries)model.Series[0]).Items.Select(i => Math.Round(i.Value, 2)));
            Assert.Equal(Enumerable.Range(-3, 3).Select(i => DateTime.Today.AddDays(i).ToString("dd/MM")),
                ((OxyPlot.Axes.CategoryAxis)model.Axes[0]).ItemsSource.Cast<string>());
            Assert.Equal("El total de kilometros recorridos son: 93.7Km", Host.Find<Label>(graph, "totalLabel").Text);
            ClickPdf(graph);
            Assert.EndsWith("tipo_reporte=kilometraje", Xamarin.Essentials.Browser.Opened.Last());

            // Back on the report page, a second report holds only its own day.
            Back(graph);
            // The next report must wait for the navigation back, or its controls would be looked
            // up too early.
            Assert.True(await Host.WaitFor(() => Host.CurrentPage == page));
            await Generate(page, "Camion 01", "Kilometros recorridos", -1, -1);
            model = Host.Find<OxyPlot.Xamarin.Forms.PlotView>(Host.CurrentPage, "graficaOdo").Model;
            // The second chart holds only yesterday's column, so the series is built anew each
            // time rather than added to.
            Assert.Equal(new[] { 31.2 }, ((ColumnSeries)model.Series[0]).Items.Select(i => Math.Round(i.Value, 2)));
        }

        [Fact]
        public async Task Fuel_chart_is_offered_only_for_vehicles_of_table_C_or_D()
        {
            var page = await OpenReports();
            // Answering "Cancelar" closes the type sheet without a report. The null vehicle at the
            // next line keeps Camioneta 02, so the fuel chart is still offered there.
            Assert.Contains("Grafica de combustible", Pick(page, "Camioneta 02", "Cancelar"));
            Assert.Contains("Grafica de combustible", Pick(page, null, "Cancelar"));
            Assert.DoesNotContain("Grafica de combustible", Pick(page, "Auto 03", "Cancelar"));

            await Generate(page, "Camioneta 02", "Grafica de combustible", -3, -2);
            var model = Host.Find<OxyPlot.Xamarin.Forms.PlotView>(Host.CurrentPage, "Grafica").Model;
            var points = ((AreaSeries)model.Series[0]).Points;
            // The fuel chart for these two days has 42 points, from 85.0 at the first to 88.5 at
            // the last.
            Assert.Equal((42, 85.0, 88.5), (points.Count, points[0].Y, points[41].Y));
        }

        [Fact]
        public async Task Dates_are_checked_and_an_empty_range_is_told()
        {
            var page = await OpenReports();
            Pick(page, "Camioneta 02", "Reporte de eventos");
            var desde = Host.Find<DatePicker>(page, "desdePciker");
            var hasta = Host.Find<DatePicker>(page, "hastaPicker");
            // Three "Ok" answers are queued for the three alerts the date checks below raise.
            for (int i = 0; i < 3; i++) Host.Answer("Ok");
            Host.OnMain(() => desde.Date = DateTime.Today.AddDays(1));
            // A start date after today is put back to today.
            Assert.True(await Host.WaitFor(() => desde.Date == DateTime.Today));
            Host.OnMain(() => desde.Date = DateTime.Today.AddDays(-6));
            Host.OnMain(() => hasta.Date = DateTime.Today.AddDays(-7));
            // An end date before the start (−7 against −6) is put back to today.
            Assert.True(await Host.WaitFor(() => hasta.Date == DateTime.Today));
            Host.OnMain(() => hasta.Date = DateTime.Today.AddDays(-5));
            // A start after the end goes back to the end, not to today (which is after the end too).
            Host.OnMain(() => desde.Date = DateTime.Today.AddDays(-4));
            Assert.True(await Host.WaitFor(() => desde.Date == DateTime.Today.AddDays(-5)));
            // The alerts must appear in the order the three checks ran.
            Assert.Equal(new[] { "La fecha seleccionada no puede ser mayor a la fecha actual",
                "La fecha seleccionada no puede ser menor a la fecha de inicio.",
                "La fecha seleccionada no puede ser mayor hasta la fecha final seleccionada" },
                Host.Dialogs.Where(x => x.Kind == "alert").Select(x => x.Message));

            Host.Click(Host.Find<Button>(page, "ReprotGo"));
            // The range left by the steps above, five days ago for both start and end, holds no
            // data. The page tells this, re-enables the button and stays on its options.
            Assert.True(await Host.WaitFor(() => Host.Dialogs.Any(x => x.Message == "El rango de fechas seleccionadas no contienen datos para mostrar")));
            Host.Answer("Ok");
            Assert.True(await Host.WaitFor(() => Host.Find<Button>(page, "ReprotGo").IsEnabled));
            Assert.True(Host.Find<StackLayout>(page, "optionsContent").IsVisible);
        }
    }
}
