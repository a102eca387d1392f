/*
 * Builds one of two OxyPlot charts for a vehicle report page, chosen in the constructor: an area
 * chart of fuel level per event, or a column chart of kilometres per day taken from odometer
 * readings. The odometer path stores the events in static ListEvent, groups them by Timestamp_date
 * into static listDayCollect, and plots each day's last reading minus its first. Both lists are
 * shared by every instance and are emptied in OnDisappearing. Numeric strings pass through
 * parseDouble, which maps either separator to the current culture's decimal separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Calvinix.View.Reportes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportGraficView : ContentPage
    {
        /// <summary>
        /// Static, so shared across instances; only the odometer path fills it, by replacing it
        /// with the constructor's data.
        /// </summary>
        public static List<EventData> ListEvent=new List<EventData>();
        /// <summary>
        /// One entry per distinct day, in the order days first appear in ListEvent.
        /// </summary>
        public static List<listDay> listDayCollect = new List<listDay>(); 
        /// <summary>
        /// Read once when the type initializes, so a later culture change is not picked up.
        /// </summary>
        public static string CultureDecimalSeparador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public static string url_pas;
        public static string Ltotal = "El total de kilometros recorridos son: ";
        public ReportGraficView(List<EventData> data,string Title,string vehiculo, int typeGrafica, string url_send)
        {
            InitializeComponent();
            url_pas = url_send;
            // A value of 1 selects the fuel area chart; any other value selects the odometer
            // chart. ListEvent must be set before createOdo, which reads it instead of a
            // parameter.
            if (typeGrafica == 1)
            {
                Serie.IsVisible = true;
                Odo.IsVisible = false;
                CreateArea(data, Title, vehiculo, typeGrafica);
            }
            else
            {
                Serie.IsVisible = false;
                Odo.IsVisible = true;
                ListEvent = data;
                createOdo(vehiculo, Title);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without clearing, Contain would match days left over from an earlier page and skip
            // them.
            ListEvent.Clear();
            listDayCollect.Clear();
        }

        private async void Generar_KM_Clicked(object sender, EventArgs e)
        {
            // new Uri needs an absolute URI string; otherwise it throws before the browser opens.
            await Browser.OpenAsync(new Uri(url_pas));
        }

        private void createOdo(string vehiculo, string titulo)
        {
            var plot = new OxyPlot.PlotModel { Title = titulo, Subtitle = "Resumen" };
            var series1 = new OxyPlot.Series.ColumnSeries
            {
            Title = vehiculo
            };

            var xAxis = new OxyPlot.Axes.CategoryAxis { Position = OxyPlot.Axes.AxisPosition.Bottom, Key = "Dias" };
            List<string> keys = new List<string>();           
            // The period total is the last event's odometer minus the first's. This needs
            // ListEvent to be in chronological order; an empty list gives 0.
            double kmInit = ListEvent.Count > 0 ? parseDouble( ListEvent[0].Odometer) : 0;
            // Readings 1000 and 1350.5 give a total of 350.5, shown as "350.5Km".
            double maxkm = (ListEvent.Count > 0 ? parseDouble( ListEvent[ListEvent.Count-1].Odometer) : 0) - kmInit;
            totalLabel.Text = Ltotal + maxkm.ToString("0.##") + "Km";
            // Days A, A, B give two groups: A holding events 0 and 1, and B holding event 2.
            for (int i = 0; i < ListEvent.Count; i++)
            {
                string day = ListEvent[i].Timestamp_date;
                if (listDayCollect.Count > 0)
                {
                    if (Contain(day) == false)
                    {
                        List<EventData> listEvents = addListEvent(day);
                        listDayCollect.Add(new listDay { day = day, data = listEvents });
                    }
                } else
                {
                    List<EventData> listEvents = addListEvent(day);
                    listDayCollect.Add(new listDay { day = day, data = listEvents });
                }
            }
            for(int i = 0; i < listDayCollect.Count; i++)
            {
                var listTemp = listDayCollect.OrderBy(items => int.Parse(items.day.Split('/')[2]));               
                string day = listDayCollect[i].day;
                // A day's value is its last reading minus its first, so a day with one event plots
                // 0.
                double km_min = listDayCollect[i].data.Count > 0 ? parseDouble(listDayCollect[i].data[0].Odometer): 0;
                double km_max = (listDayCollect[i].data.Count > 0 ? parseDouble(listDayCollect[i].data[listDayCollect[i].data.Count-1].Odometer):0) - km_min;
                // CategoryIndex i lines up with the label added to keys at the same index.
                series1.Items.Add(new OxyPlot.Series.ColumnItem { CategoryIndex = i, Value = km_max });
                // The label is the third and second slash-separated parts, so "x/y/z" becomes
                // "z/y". A day with fewer than three parts throws IndexOutOfRangeException.
                keys.Add(day.Split('/')[2]+"/"+ day.Split('/')[1]);                
            }
            xAxis.ItemsSource = keys;
            plot.Axes.Add(xAxis);         
            plot.Series.Add(series1);           
            graficaOdo.Model = plot;
        }

        /// <summary>
        /// Null or empty gives 0. Because both separators are mapped to the culture's separator,
        /// "12,5" and "12.5" parse alike. A value that also has a thousands separator ends up with
        /// two decimal separators, and double.Parse throws FormatException.
        /// </summary>
        private double parseDouble(string numberText)
        {
            if (string.IsNullOrEmpty(numberText)) return 0.0;
            string value=numberText;
            if (CultureDecimalSeparador.Equals(".")){
                value = numberText.Replace(',', '.');
            }else
            {
                value = numberText.Replace('.', ',');
            }
            return double.Parse(value);
        }

        private List<EventData> addListEvent(string day)
        {
            List<EventData> listReturn = new List<EventData>();
            // This scans all events for every new day, so grouping is quadratic in the event
            // count.
            for(int i = 0; i < ListEvent.Count; i++)
            {
                if (ListEvent[i].Timestamp_date.Equals(day))
                {
                    listReturn.Add(ListEvent[i]);
                }
            }            
            return listReturn;
        }

        public bool Contain(string day)
        {
            bool found = false;
            for (int i = 0; i < listDayCollect.Count; i++)
            {
                if (listDayCollect[i].day.Equals(day))                
                    found = true;                
            }            
            return found;
        }
        private void CreateArea(List<EventData> data,string Title,string vehiculo, int typo)
        {
            var plot = new OxyPlot.PlotModel { Title = Title, Subtitle = "Resumen" };
            var series1 = new OxyPlot.Series.AreaSeries
            {
                Title = vehiculo
            };                        
            // X is the event's position, not its time. Any typo other than 1 leaves the series
            // empty.
            for (int i = 0; i < data.Count; i++)
            {
                if(typo == 1)
                    series1.Points.Add(new OxyPlot.DataPoint(i, parseDouble(data[i].FuelLevel)));
            }
            plot.Series.Add(series1);
            Grafica.Model = plot;
        }

        private async void BackReport(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }

}
