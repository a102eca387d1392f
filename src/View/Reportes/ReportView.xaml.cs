/*
 * Lets the user pick a vehicle, a report type and a date and time range, then fetches that
 * vehicle's events and shows them in one of three ways. Events can be drawn on an HTML map hosted
 * in a WebView and listed beside it, paired into engine on/off intervals with totals, or handed to
 * ReportGraficView on a new page. The pickers share state through static fields: the vehicle and
 * type handlers fill vehicleSelect, tableName, TypeReportSelect and tipo_reporte_selected, and
 * ReprotGo_Clicked reads them. The order is fixed: OnAppearing loads the map page, a vehicle must
 * be chosen before a type, and ReprotGo is enabled only once a type is chosen. Text reaches the
 * map script only as literals built by JsString and JsValue.
 */
using Calvinix.Interface;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Calvinix.View.Reportes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportView : ContentPage
    {
        /// <summary>
        /// Assigned constant.DeviceList in OnAppearing, so it is the same list object the action
        /// sheet entries are built from. An index found among those entries therefore picks the
        /// matching device here.
        /// </summary>
        public static List<DeviceList> listDevice { get; set; }
        /// <summary>
        /// Device identifier of the chosen vehicle. It is sent both to RestClient and in the report
        /// link.
        /// </summary>
        public static string vehicleSelect { get; set; }

        public static string VehicleSelectDescr { get; set; }
        /// <summary>
        /// Report kind chosen in the type picker: 0 events, 1 speed, 2 kilometres, 3 engine on/off,
        /// 4 fuel chart. ReprotGo_Clicked branches on it.
        /// </summary>
        public static int TypeReportSelect { get; set; }
        /// <summary>
        /// Set from the chosen device. A value of "D" or "C" sets type_reporte, which adds the fuel
        /// chart option to the type picker.
        /// </summary>
        public static string tableName { get; set; }
        /// <summary>
        /// Read once when the type is first used. parseDouble rewrites both '.' and ',' to this
        /// separator before parsing.
        /// </summary>
        public static string CultureDecimalSeparador = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        /// <summary>
        /// Culture name used to build the CultureInfo that parses engine on/off timestamps.
        /// </summary>
        public static string CultureDateTimeParser = CultureInfo.CurrentCulture.Name;
        public static string EventDetail = "Reporte de Evento Detallado";

        public static string OdometroReport = "Reporte de Odometro";
        /// <summary>
        /// The fields from here to indx hold the current event's values while the map loop runs.
        /// Most are already formatted as script literals. After the loop, lat and lon still hold
        /// the last plotted point, which centerMap uses.
        /// </summary>
        public static string device;
        public static string StatusCode_desc;
        public static string Speed;
        public static string Altitude;
        public static string Odometer;
        public static string Address;
        public static DateTime lastFech;
        public static string rf;
        public static string rt;
        public static string lat;
        public static string lon;
        public static string lastlat;
        public static string lastlon;
        public static string userID;
        public static string accoundID;
        public static string pass;
        public static string imei;
        public static string descipcion;
        public static string fetch;
        public static string hour;
        public static string gps;
        public static string Heading_Desc;
        public static string heading;
        public static string indx;
        /// <summary>
        /// True when the chosen device's tableName is "D" or "C". It decides whether "Grafica de
        /// combustible" appears in the type picker.
        /// </summary>
        public static bool type_reporte = false;
        /// <summary>
        /// Gates the type picker. It is set when a vehicle is chosen and cleared at the end of
        /// every report run, so each new report needs a fresh vehicle choice.
        /// </summary>
        public static bool vehicle_value_selected = false;
        /// <summary>
        /// Engine on/off intervals built by the type 3 report. It is replaced with a new list on
        /// each run and bound to ListEventDetail.
        /// </summary>
        public static List<listEventClass> modelAdd = new List<listEventClass>();
        public static string textCant = "Total de eventos: ";
        public static string EngineON = "Motor encendido";
        public static string EngineOff = "Motor apagado";
        /// <summary>
        /// Value sent as the tipo_reporte query parameter. For speed reports ReprotGo_Clicked
        /// rewrites it to the entered speed plus "_velocidad", for example "80_velocidad".
        /// </summary>
        public static string tipo_reporte_selected = "";
        /// <summary>
        /// Report link rebuilt on every ReprotGo_Clicked and opened by Generar_PDF_Clicked. It is
        /// also passed to ReportGraficView for the kilometre report.
        /// </summary>
        public static string url_page_pdf;
        public ReportView()
        {
            // Placeholder texts are set after InitializeComponent, because the controls do not
            // exist before it runs.
            InitializeComponent();
            PickerVehiculo.Text = "Seleccione un vehiculo";
            TypeReportPicker.Text = "Seleccione el tipo de reporte";
        }

        protected override void OnAppearing()
        {

            // Runs each time the page is shown. It hides the speed entry, disables ReprotGo and
            // shows the options panel, so a new selection is required before the next run.
            // Reloading the map source also discards markers drawn by an earlier report.
            base.OnAppearing();
            controlIndicator.IsVisible = false;
            controlIndicator.IsRunning = false;
            listDevice = constant.DeviceList;

            if (speedData.IsVisible == true)
            {
                speedData.IsVisible = false;
            }
            if (ReprotGo.IsEnabled == true)
            {
                ReprotGo.IsEnabled = false;
            }

            optionsContent.IsVisible = true;

            contenido_webview.IsVisible = false;

            contenido_webview_on_off.IsVisible = false;
            LoadMapAsync();
        }

        private async void PickerVehiculo_SelectedIndexChanged(object sender, EventArgs e)
        {

            // The action sheet entries are the device descriptions, in the same order as
            // constant.DeviceList.
            String[] array_vehicle = new String[constant.DeviceList.Count];
            int index_selected = 0;
            for (int x = 0; x < constant.DeviceList.Count; x++)
            {
                array_vehicle[x] = constant.DeviceList[x].Device_desc;
            }

            // DisplayActionSheet returns the chosen text, or null when the sheet is dismissed.
            // Both that and "Cancelar" leave the current selection unchanged.
            String response = await DisplayActionSheet("Vehiculos", "Cancelar", null, array_vehicle);
            if (response != null && response != "Cancelar")
            {

                PickerVehiculo.Text = response;
                vehicle_value_selected = true;
                TypeReportPicker.IsEnabled = true;
                // The loop does not break, so if descriptions repeat the last match wins. For
                // example, entries "A","B","A" with "A" chosen give index 2.
                for (int y = 0; y < array_vehicle.Length; y++)
                {
                    if (response.Equals(array_vehicle[y]))
                    {
                        index_selected = y;
                    }
                }

                if (index_selected != -1)
                {
                    // Stores table, device id and description for the report run. tableName then
                    // decides whether the fuel option is offered.
                    tableName = listDevice[index_selected].TableName;
                    vehicleSelect = listDevice[index_selected].Device;
                    VehicleSelectDescr = listDevice[index_selected].Device_desc;
                    type_reporte = false;
                    if (tableName.Equals("D") || tableName.Equals("C"))
                    {
                        type_reporte = true;
                    }
                }
            }
        }

        private async void PickerVehiculo_SelectedIndexChanged_Label(object sender, EventArgs e)
        {

            // Same steps as PickerVehiculo_SelectedIndexChanged, bound to a second control. A
            // change to one should be made to both.
            String[] array_vehicle = new String[constant.DeviceList.Count];
            int index_selected = 0;
            for (int x = 0; x < constant.DeviceList.Count; x++)
            {
                array_vehicle[x] = constant.DeviceList[x].Device_desc;
            }

            String response = await DisplayActionSheet("Vehiculos", "Cancelar", null, array_vehicle);
            if (response != null && response != "Cancelar")
            {

                PickerVehiculo.Text = response;
                vehicle_value_selected = true;
                TypeReportPicker.IsEnabled = true;
                for (int y = 0; y < array_vehicle.Length; y++)
                {
                    if (response.Equals(array_vehicle[y]))
                    {
                        index_selected = y;
                    }
                }

                if (index_selected != -1)
                {
                    tableName = listDevice[index_selected].TableName;
                    vehicleSelect = listDevice[index_selected].Device;
                    VehicleSelectDescr = listDevice[index_selected].Device_desc;
                    type_reporte = false;
                    if (tableName.Equals("D") || tableName.Equals("C"))
                    {
                        type_reporte = true;
                    }
                }
            }
        }

        private async void TypeReportPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stays empty unless the sheet is shown. The vehicle flag is checked first, so the
            // type list is offered only after a vehicle choice.
            string response = "";
            if (vehicle_value_selected)
            {
                if (!type_reporte)
                {
                    // The fuel chart entry is appended only when type_reporte is true.
                    response = await DisplayActionSheet("Tipor de reporte", "Cancelar", null, "Reporte de eventos"
                   , "Reporte por velocidad", "Kilometros recorridos", "Motor encendido/apagado");
                }
                else
                {
                    response = await DisplayActionSheet("Tipor de reporte", "Cancelar", null, "Reporte de eventos"
                  , "Reporte por velocidad", "Kilometros recorridos", "Motor encendido/apagado", "Grafica de combustible");
                }

                if (response != null && response != "Cancelar")
                {
                    TypeReportPicker.Text = response;
                    // The speed threshold entry is shown only for the speed report and hidden for
                    // every other choice.
                    if (response.Contains("velocidad"))
                    {
                        speedData.IsVisible = true;
                    }
                    else
                    {
                        speedData.IsVisible = false;
                    }
                    // The order of these Contains checks picks the type. For example, "Motor
                    // encendido/apagado" fails "eventos", "velocidad" and "recorridos", then
                    // matches "encendido" and gives 3 and "on/off". "Reporte de eventos" is caught
                    // by the first check.
                    if (response.Contains("eventos"))
                    {
                        TypeReportSelect = 0;
                        tipo_reporte_selected = "total_eventos";
                    }
                    else if (response.Contains("velocidad"))
                    {
                        TypeReportSelect = 1;
                        tipo_reporte_selected = "velocidad";
                    }
                    else if (response.Contains("recorridos"))
                    {
                        TypeReportSelect = 2;
                        tipo_reporte_selected = "kilometraje";
                    }
                    else if (response.Contains("encendido"))
                    {
                        TypeReportSelect = 3;
                        tipo_reporte_selected = "on/off";
                    }
                    else if (response.Contains("combustible"))
                    {
                        TypeReportSelect = 4;
                        tipo_reporte_selected = "";
                    }
                    // Enabling the run button only here means a report cannot start without a
                    // chosen type.
                    ReprotGo.IsEnabled = true;
                }
            }
            else
            {
                await DisplayAlert("REPORTES", "Tiene que seleccionar un vehiculo para continuar.", "OK");
            }
        }

        private async void TypeReportPicker_SelectedIndexChanged_Label(object sender, EventArgs e)
        {
            // Same steps as TypeReportPicker_SelectedIndexChanged, bound to a second control. Both
            // must be kept in step.
            string response = "";
            if (vehicle_value_selected)
            {
                if (!type_reporte)
                {
                    response = await DisplayActionSheet("Tipor de reporte", "Cancelar", null, "Reporte de eventos"
                      , "Reporte por velocidad", "Kilometros recorridos", "Motor encendido/apagado");
                }
                else
                {
                    response = await DisplayActionSheet("Tipor de reporte", "Cancelar", null, "Reporte de eventos"
                   , "Reporte por velocidad", "Kilometros recorridos", "Motor encendido/apagado", "Grafica de combustible");
                }

                if (response != null && response != "Cancelar")
                {
                    TypeReportPicker.Text = response;
                    if (response.Contains("velocidad"))
                    {
                        speedData.IsVisible = true;
                    }
                    else
                    {
                        speedData.IsVisible = false;
                    }
                    if (response.Contains("eventos"))
                    {
                        TypeReportSelect = 0;
                        tipo_reporte_selected = "total_eventos";
                    }
                    else if (response.Contains("velocidad"))
                    {
                        TypeReportSelect = 1;
                        tipo_reporte_selected = "velocidad";
                    }
                    else if (response.Contains("recorridos"))
                    {
                        TypeReportSelect = 2;
                        tipo_reporte_selected = "kilometraje";
                    }
                    else if (response.Contains("encendido"))
                    {
                        TypeReportSelect = 3;
                        tipo_reporte_selected = "on/off";
                    }
                    else if(response.Contains("combustible"))
                    {
                        TypeReportSelect = 4;
                        tipo_reporte_selected = "";
                    }
                    ReprotGo.IsEnabled = true;
                }
            }
            else
            {
                await DisplayAlert("REPORTES", "Tiene que seleccionar un vehiculo para continuar.", "OK");
            }
        }

        private async void DesdePciker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // A picker date is midnight, so today itself is not later than DateTime.Now and is
            // accepted. A future date is replaced with now.
            if (e.NewDate > DateTime.Now)
            {
                await DisplayAlert("Alerta", "La fecha seleccionada no puede ser mayor a la fecha actual", "Ok");
                desdePciker.Date = DateTime.Now;
                desdePciker.Focus();
            }
            else if (e.NewDate > hastaPicker.Date)
            {
                await DisplayAlert("Alerta", "La fecha seleccionada no puede ser mayor hasta la fecha final seleccionada", "Ok");
                desdePciker.Date = hastaPicker.Date;
                desdePciker.Focus();
            }
        }

        private async void HastaPicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // An end date before the start date is reset to now rather than to the start date.
            if (e.NewDate < desdePciker.Date)
            {
                await DisplayAlert("Alerta", "La fecha seleccionada no puede ser menor a la fecha de inicio.", "Ok");
                hastaPicker.Date = DateTime.Now;
                hastaPicker.Focus();
            }
            else if (e.NewDate > DateTime.Now)
            {
                await DisplayAlert("Alerta", "La fecha seleccionada no puede ser mayor a la fecha actual", "Ok");
                hastaPicker.Date = DateTime.Now;
                hastaPicker.Focus();
            }
        }
        private void ReprotGo_Clicked(object sender, EventArgs e)
        {
            //Seteando variables
            PickerVehiculo.Text = "Seleccione un vehiculo";
            TypeReportPicker.Text = "Seleccione el tipo de reporte";
            // The busy indicator stays on until a branch of the callback below turns it off. The
            // button is disabled so a second run cannot start meanwhile.
            controlIndicator.IsVisible = true;
            controlIndicator.IsRunning = true;
            ReprotGo.IsEnabled = false;
            // Builds year/month/day/time without zero padding on month and day. For example, month
            // 3, day 5 and a time of 8:30 give ".../3/5/08:30:00", because TimeSpan.ToString pads
            // the hours. These locals, not the static rf and rt fields, are what the request and
            // link use.
            string rf = desdePciker.Date.Year.ToString() + "/" + desdePciker.Date.Month.ToString() + "/" + desdePciker.Date.Day.ToString() + "/" + time_desde_Picker.Time.ToString();
            string rt = hastaPicker.Date.Year.ToString() + "/" + hastaPicker.Date.Month.ToString() + "/" + hastaPicker.Date.Day.ToString() + "/" + time_hasta_Picker.Time.ToString();
            if (TypeReportSelect == 1)
            {
                // The threshold is folded into the type parameter, so the speed report link
                // carries the entered value.
                tipo_reporte_selected = EntrySpeed.Text + "_velocidad";
            }

            // Account, user, password, device and type are passed through Uri.EscapeDataString.
            // The from and to strings are appended exactly as built above.
            url_page_pdf = "https://tracking.example/reports/view_reports.php?account=" + Uri.EscapeDataString(constant.accountID) + "&user=" + Uri.EscapeDataString(constant.userID) + "&pass=" + Uri.EscapeDataString(constant.pass) + "&device=" + Uri.EscapeDataString(vehicleSelect) + "&from=" + rf + "&to=" + rt + "&tipo_reporte=" + Uri.EscapeDataString(tipo_reporte_selected);
            // Work that updates controls and calls webView.Eval is posted to the main thread.
            // Because the lambda is async, ReprotGo_Clicked returns before the data arrives.
            Device.BeginInvokeOnMainThread(async () =>
           {
               RestClient client = new RestClient();

               // Fetches the events for the chosen device and range. The code treats a null result
               // as a server error and shows the alert in the last else branch.
               Consult_event model = await client.GetventDataReport<Consult_event>(constant.accountID, constant.pass, constant.token, constant.userID, vehicleSelect, rf, rt);


               if (model != null)
               {
                   //Obtenemos la informacion en un objeto para mostrar datos en los controles
                   List<EventData> dataEvent = model.DeviceList[0].EventData;
                   title.Text = model.DeviceList[0].Device_desc;
                   if (dataEvent != null && dataEvent.Count > 0)
                   {
                       List<EventData> listentEvent = new List<EventData>();
                       // Clears markers, line groups and points from any earlier report before new
                       // ones are drawn.
                       webView.Eval("delMarker()");
                       webView.Eval("delLineGroup()");
                       webView.Eval("delPoint()");


                       //Seteamos el view de tipo de eventos
                       if (TypeReportSelect == 0)
                       {
                           optionsContent.IsVisible = false;

                           contenido_webview.IsVisible = true;
                           ListPinView.IsVisible = true;
                           contenido_webview_on_off.IsVisible = false;

                           // Each event is turned into script literals and drawn. lastlat and
                           // lastlon first take the current point, then the previous event's point
                           // when i > 0. So addLine draws a zero-length segment for the first
                           // event and previous-to-current segments after that.
                           for (int i = 0; i < dataEvent.Count; i++)
                           {
                               //Seteamos los valores de las graficas

                               if (dataEvent[i].Heading == null || dataEvent[i].Heading.Equals("") || string.IsNullOrEmpty(dataEvent[i].Heading))
                               {
                                   heading = "0";
                               }
                               else
                               {
                                   heading = JsValue(dataEvent[i].Heading);
                               }
                               Heading_Desc = dataEvent[i].Heading_desc;

                               lat = JsValue(dataEvent[i].GPSPoint_lat);
                               lon = JsValue(dataEvent[i].GPSPoint_lon);
                               device = JsValue(dataEvent[i].Device);
                               StatusCode_desc = JsString(dataEvent[i].StatusCode_desc);
                               Speed = JsValue(dataEvent[i].Speed);
                               // Altitude and Odometer are kept raw. They are not passed to the
                               // map calls.
                               Altitude = dataEvent[i].Altitude;
                               Odometer = dataEvent[i].Odometer;
                               Address = JsString(dataEvent[i].Address);
                               lastlat = JsValue(dataEvent[i].GPSPoint_lat);
                               lastlon = JsValue(dataEvent[i].GPSPoint_lon);
                               fetch = JsString(dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time);
                               hour = dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time;
                               gps = JsString(dataEvent[i].GPSPoint);
                               indx = (i + 1).ToString();

                               if (i != 0)
                               {
                                   lastlat = JsValue(dataEvent[i - 1].GPSPoint_lat);
                                   lastlon = JsValue(dataEvent[i - 1].GPSPoint_lon);
                               }

                               // Only the final event gets the addlastmarker call, and it is made
                               // before that event's ordinary marker.
                               if (i == (dataEvent.Count - 1))
                               {
                                   // Device.RuntimePlatform reports "iOS" on that platform. The
                                   // three spellings all choose the IOS variants of the script
                                   // functions.
                                   if (Device.RuntimePlatform.Equals("IOS") || Device.RuntimePlatform.Equals("iOS") || Device.RuntimePlatform.Equals("ios"))
                                   {
                                       webView.Eval(string.Format("addlastmarkerIOS({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                                   }
                                   else
                                   {
                                       webView.Eval(string.Format("addlastmarker({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                                   }
                               }

                               webView.Eval(string.Format("addLine({0},{1},{2},{3})", lastlat, lastlon, lat, lon));

                               if (Device.RuntimePlatform.Equals("IOS") || Device.RuntimePlatform.Equals("iOS") || Device.RuntimePlatform.Equals("ios"))
                               {
                                   webView.Eval(string.Format("addmarkerIOS({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                               }
                               else
                               {
                                   webView.Eval(string.Format("addmarker({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                               }

                               // The list row keeps raw text for status, time and speed. The
                               // odometer is parsed and rounded with "0.#", so for example
                               // "1234.56" becomes "1234.6" when the current culture uses '.' as
                               // its separator.
                               listentEvent.Add(new EventData()
                               {
                                   Index = (i + 1).ToString(),
                                   StatusCode_desc = dataEvent[i].StatusCode_desc,
                                   Odometer = parseDouble(dataEvent[i].Odometer).ToString("0.#"),
                                   Timestamp_time = dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time,
                                   Speed = dataEvent[i].Speed
                               });
                           }

                           // Index in each row equals the indx passed to the marker, which lets
                           // ListPinView_ItemSelected open that marker's layer.
                           ListPinView.ItemsSource = listentEvent;

                           // Centers the map on the last event drawn, since lat and lon keep their
                           // values from the final iteration.
                           webView.Eval(string.Format($"centerMap({lat}," + $"{lon})"));
                           webView.Eval(string.Format("show()"));
                           webView.Eval(string.Format("showLine()"));

                           controlIndicator.IsVisible = false;
                           controlIndicator.IsRunning = false;
                       }
                       else if (TypeReportSelect == 1)
                       {
                           // Tracks whether any event reaches the threshold, so the view switches
                           // to the map only when there is something to show.
                           bool puedo = false;
                           double speedMin;
                           try
                           {
                               // parseDouble returns 0 for empty text, so an empty entry lets
                               // every event pass. Non-numeric text throws FormatException, which
                               // resets the controls here.
                               speedMin = parseDouble(EntrySpeed.Text);
                           }
                           catch (FormatException)
                           {
                               await DisplayAlert("Alerta", "Velocidad ingresada no es valida", "OK");
                               ReprotGo.IsEnabled = true;
                               controlIndicator.IsVisible = false;
                               controlIndicator.IsRunning = false;
                               return;
                           }
                           // The scan stops at the first event whose speed is at least speedMin.
                           // For example, a threshold of 80 is met by an event at 80 but not by
                           // one at 79.9.
                           for (int i = 0; i < dataEvent.Count; i++)
                           {
                               if (parseDouble(dataEvent[i].Speed) >= speedMin)
                               {
                                   puedo = true;
                                   break;
                               }
                           }

                           if (puedo)
                           {
                               optionsContent.IsVisible = false;

                               contenido_webview.IsVisible = true;
                               ListPinView.IsVisible = true;
                               contenido_webview_on_off.IsVisible = false;

                               webView.Eval(string.Format("delMarker()"));
                               webView.Eval(string.Format("delLineGroup()"));
                               webView.Eval(string.Format("delPoint()"));
                               for (int i = 0; i < dataEvent.Count; i++)
                               {
                                   // Only events at or above the threshold get markers. No addLine
                                   // call is made in this branch, so the map shows points without
                                   // connecting segments.
                                   if (parseDouble(dataEvent[i].Speed) >= speedMin)
                                   {
                                       //Seteamos los valores de las graficas

                                       if (dataEvent[i].Heading == null || dataEvent[i].Heading.Equals("") || string.IsNullOrEmpty(dataEvent[i].Heading))
                                       {
                                           heading = "0";
                                       }
                                       else
                                       {
                                           heading = JsValue(dataEvent[i].Heading);
                                       }
                                       Heading_Desc = dataEvent[i].Heading_desc;

                                       lat = JsValue(dataEvent[i].GPSPoint_lat);
                                       lon = JsValue(dataEvent[i].GPSPoint_lon);
                                       device = JsValue(dataEvent[i].Device);
                                       StatusCode_desc = JsString(dataEvent[i].StatusCode_desc);
                                       Speed = JsValue(dataEvent[i].Speed);
                                       Altitude = dataEvent[i].Altitude;
                                       Odometer = dataEvent[i].Odometer;
                                       Address = JsString(dataEvent[i].Address);
                                       lastlat = JsValue(dataEvent[i].GPSPoint_lat);
                                       lastlon = JsValue(dataEvent[i].GPSPoint_lon);
                                       fetch = JsString(dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time);
                                       hour = dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time;
                                       gps = JsString(dataEvent[i].GPSPoint);
                                       indx = (i + 1).ToString();

                                       // lastlat and lastlon come from the preceding event in the
                                       // full list, whether or not that event passed the
                                       // threshold.
                                       if (i != 0)
                                       {
                                           lastlat = JsValue(dataEvent[i - 1].GPSPoint_lat);
                                           lastlon = JsValue(dataEvent[i - 1].GPSPoint_lon);
                                       }

                                       if (i == (dataEvent.Count - 1))
                                       {
                                           if (Device.RuntimePlatform.Equals("IOS") || Device.RuntimePlatform.Equals("iOS") || Device.RuntimePlatform.Equals("ios"))
                                           {
                                               webView.Eval(string.Format("addlastmarkerIOS({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                                           }
                                           else
                                           {
                                               webView.Eval(string.Format("addlastmarker({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                                           }
                                       }

                                       if (Device.RuntimePlatform.Equals("IOS") || Device.RuntimePlatform.Equals("iOS") || Device.RuntimePlatform.Equals("ios"))
                                       {
                                           webView.Eval(string.Format("addmarkerIOS({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                                       }
                                       else
                                       {
                                           webView.Eval(string.Format("addmarker({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})", lat, lon, lastlat, lastlon, device, Speed, StatusCode_desc, Address, fetch, gps, heading, indx));
                                       }

                                       // Index is the event's position in the full list, so row
                                       // numbers can skip. They still match the indx given to each
                                       // marker.
                                       listentEvent.Add(new EventData()
                                       {
                                           Index = (i + 1).ToString(),
                                           StatusCode_desc = dataEvent[i].StatusCode_desc,
                                           Odometer = parseDouble(dataEvent[i].Odometer).ToString("0.#"),
                                           Timestamp_time = dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time,
                                           Speed = dataEvent[i].Speed
                                       });
                                   }
                               }

                               ListPinView.ItemsSource = listentEvent;
                               webView.Eval(string.Format($"centerMap({lat}," + $"{lon})"));
                               webView.Eval(string.Format("show()"));

                               controlIndicator.IsVisible = false;
                               controlIndicator.IsRunning = false;
                           }
                           else
                           {
                               await DisplayAlert("Alerta", "Velocidad ingresada no contiene eventos para mostrar", "OK");
                               ReprotGo.IsEnabled = true;
                               controlIndicator.IsVisible = false;
                               controlIndicator.IsRunning = false;
                               return;
                           }
                       }
                       else if (TypeReportSelect == 2)
                       {
                           // The kilometre report is drawn by ReportGraficView in mode 2, which
                           // receives the raw events, title, vehicle description and report link.
                           await Navigation.PushAsync(new ReportGraficView(dataEvent, OdometroReport, VehicleSelectDescr, 2, url_page_pdf));
                       }
                       else if (TypeReportSelect == 3)
                       {
                           if (dataEvent != null)
                           {
                               ListPinView.IsVisible = false;

                               contenido_webview_on_off.IsVisible = true;
                               optionsContent.IsVisible = false;

                               contenido_webview.IsVisible = true;
                               // Each interval is opened by an "Motor encendido" event and closed
                               // by the next "Motor apagado". Another ON before an OFF overwrites
                               // the start, and an OFF with no open start is skipped. For example,
                               // ON, ON, OFF, OFF gives one interval, from the second ON to the
                               // first OFF.
                               modelAdd = new List<listEventClass>();
                               bool poder = false;
                               DateTime init_engine = DateTime.Now;
                               DateTime finish_engine;
                               string odometro_start = "";
                               string odometro_End = "";
                               string lat_enc = "0.0";
                               string lat_apgd = "0.0";
                               string lon_enc = "0.0";
                               string lon_apgd = "0.0";
                               // Running totals filled after the pairing loop from the finished
                               // intervals.
                               TimeSpan time_acumulated = TimeSpan.Parse("00:00:00");
                               double km_accumulated = 0;
                               for (int i = 0; i < dataEvent.Count; i++)
                               {

                                   if (dataEvent[i].StatusCode_desc.Equals(EngineON))
                                   {
                                       // Date and time text is joined and parsed with the culture
                                       // named in CultureDateTimeParser.
                                       init_engine = Convert.ToDateTime(dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time, new CultureInfo(CultureDateTimeParser));
                                       odometro_start = dataEvent[i].Odometer;
                                       lat_enc = dataEvent[i].GPSPoint_lat;
                                       lon_enc = dataEvent[i].GPSPoint_lon;
                                       poder = true;
                                   }

                                   if (dataEvent[i].StatusCode_desc.Equals(EngineOff))
                                   {
                                       finish_engine = Convert.ToDateTime(dataEvent[i].Timestamp_date + " " + dataEvent[i].Timestamp_time, new CultureInfo(CultureDateTimeParser));
                                       odometro_End = dataEvent[i].Odometer;
                                       lat_apgd = dataEvent[i].GPSPoint_lat;
                                       lon_apgd = dataEvent[i].GPSPoint_lon;
                                       if (poder)
                                       {
                                           // Both ends of the interval are stored so
                                           // ListEventDetail_ItemSelected can redraw the pair
                                           // later.
                                           LatLngOnOff coords = new LatLngOnOff()
                                           {
                                               latOn = lat_enc,
                                               latOff = lat_apgd,
                                               lngOff = lon_apgd,
                                               lngOn = lon_enc
                                           };

                                           // Km is the odometer difference rounded with "0.##",
                                           // for example 1520.4 − 1500.15 = 20.25. Index counts
                                           // intervals from 1 in the order they close.
                                           modelAdd.Add(new listEventClass()
                                           {
                                               Index = (modelAdd.Count + 1).ToString(),
                                               Encendido = init_engine.ToString(),
                                               Apagado = finish_engine.ToString(),
                                               Km = (parseDouble(odometro_End) - parseDouble(odometro_start)).ToString("0.##"),
                                               TimeCount = finish_engine - init_engine,
                                               Tiempo = (finish_engine - init_engine).ToString(),
                                               latlng = coords
                                           });

                                           //Añadiendo trazo al mapa
                                           webView.Eval(string.Format("addmarkerOnOff({0},{1},{2},{3})", JsValue(lat_enc), JsValue(lon_enc), JsValue(lat_apgd), JsValue(lon_apgd)));
                                           webView.Eval(string.Format("show()"));
                                           // Clearing the flag means the next OFF closes an
                                           // interval only if a new ON has been seen.
                                           poder = false;
                                       }
                                   }
                               }

                               // Adds up the durations and re-parses each Km string with
                               // double.Parse. That string was written with the current culture,
                               // so it reads back in the same format. For example, intervals of
                               // 20.25 and 5.5 km total 25.75.
                               for (int i = 0; i < modelAdd.Count; i++)
                               {
                                   time_acumulated += modelAdd[i].TimeCount;
                                   km_accumulated += double.Parse(modelAdd[i].Km);
                               }

                               ListEventDetail.ItemsSource = modelAdd;
                               time.Text = time_acumulated.ToString();
                               km.Text = km_accumulated.ToString("0.##");
                           }
                           // The indicator is turned off here even when no interval was formed,
                           // and the empty list is shown.
                           controlIndicator.IsVisible = false;
                           controlIndicator.IsRunning = false;
                       }
                       else if (TypeReportSelect == 4)
                       {
                           // The fuel chart uses ReportGraficView in mode 1 and passes
                           // "not_defined" instead of the report link.
                           await Navigation.PushAsync(new ReportGraficView(dataEvent, "Reporte de Combustible", VehicleSelectDescr, 1,"not_defined"));
                       }
                   }
                   else
                   {
                       // A non-null response with no events turns the run button back on so the
                       // range can be changed.
                       await DisplayAlert("Alerta", "El rango de fechas seleccionadas no contienen datos para mostrar", "Ok");
                       ReprotGo.IsEnabled = true;
                       controlIndicator.IsVisible = false;
                       controlIndicator.IsRunning = false;
                   }


               }
               else
               {
                   await DisplayAlert("Alerta", "Error al cargar los datos del servidor, intente nuevamente.", "Ok");
                   ReprotGo.IsEnabled = true;
                   controlIndicator.IsVisible = false;
                   controlIndicator.IsRunning = false;
               }
               // Runs after every branch, including the error alerts. The next type choice
               // therefore shows the vehicle alert until a vehicle is picked again.
               vehicle_value_selected = false;
           });
        }

        private Double parseDouble(string numberText)
        {
            // Null or empty text counts as 0, which the speed report and the odometer math rely
            // on.
            if (string.IsNullOrEmpty(numberText))
            {
                return 0;
            }
            else
            {
                string cifra = numberText;
                // Both '.' and ',' are rewritten to the current culture's separator, then parsed
                // with the current culture. For example, with ',' as the separator, "12.5" becomes
                // "12,5" and parses as 12.5. Text that is still not numeric throws
                // FormatException.
                if (CultureDecimalSeparador.Equals("."))
                {
                    cifra = numberText.Replace(',', '.');
                }
                else
                {
                    cifra = numberText.Replace('.', ',');
                }
                return double.Parse(cifra);
            }
        }

        internal static string JsString(string value)
        {
            var sb = new System.Text.StringBuilder("\"");
            foreach (char c in value ?? string.Empty)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 0x20 || c == '\'' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }

        internal static string JsValue(string value)
        {
            // Text that parses as a number under the invariant culture is passed unquoted, so the
            // script receives a number. Anything else is quoted, for example "-12.5" stays as it
            // is while "12,5" becomes "\"12,5\"". Null goes to JsString and comes back as an empty
            // quoted string.
            if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                return value;
            }
            return JsString(value);
        }

        private void BackReport(object sender, EventArgs e)
        {
            // Returns from the map panel to the options panel without clearing what was drawn.
            contenido_webview.IsVisible = false;

            optionsContent.IsVisible = true;
        }

        //SE ENCARGA DE CREAR MAPA
        private void LoadMapAsync()
        {
            // Loads the map page from the embedded resource "Calvinix.webview.html" in the
            // assembly that holds MapShow, and runs synchronously. BaseUrl comes from the platform
            // IBaseUrl service so the page's relative assets resolve. A missing resource shows an
            // alert that is not awaited.
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            htmlSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();

            System.IO.Stream stream = typeof(Calvinix.MapShow).GetTypeInfo().Assembly.GetManifestResourceStream("Calvinix.webview.html");
            if (stream != null)
            {
                using (var reader = new System.IO.StreamReader(stream))
                {
                    htmlSource.Html = reader.ReadToEnd();
                }

                webView.Source = htmlSource;
            }
            else
            {
                DisplayAlert("Aviso!", "error al cargar el mapa...", "entendido");
            }

           
        }

        //METODO USADO PARA VER DETALLE DEL EVENTO
        private void ListPinView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The row's Index equals the indx the marker was created with, so openLayer opens that
            // marker's popup. A null selection, such as after the list is cleared, is ignored.
            EventData seletedEvent = (EventData)e.SelectedItem;
            if (seletedEvent == null)
            {
                return;
            }
            webView.Eval(string.Format($"openLayer({seletedEvent.Index})"));
        }

        private void ListEventDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Redraws the ON and OFF points of the chosen interval. The coordinates go through
            // JsValue so numeric text stays numeric, and the map is then shown again with show().
            listEventClass item = e.SelectedItem as listEventClass;
            if (item == null)
            {
                return;
            }

            string lat_icon = JsValue(item.latlng.latOn);
            string lng_icon = JsValue(item.latlng.lngOn);
            string lat_icon2 = JsValue(item.latlng.latOff);
            string lng_icon2 = JsValue(item.latlng.lngOff);

            webView.Eval(string.Format($"addmarkerOnOff({lat_icon},{lng_icon},{lat_icon2},{lng_icon2})"));
            webView.Eval(string.Format("show()"));
        }
        private async void Generar_PDF_Clicked(object sender, EventArgs e)
        {
            // Opens the link built by the last ReprotGo_Clicked in the platform browser through
            // Xamarin.Essentials.
            await Xamarin.Essentials.Browser.OpenAsync(new Uri(url_page_pdf));      
        }
    }
}
