/*
 * Lets a user create a geozone: enter an id, place a circle on an embedded HTML map, choose
 * whether it applies to all units, one group or one vehicle, set alert flags, and send it all to
 * the server. The constructor loads the map and starts two server queries that fill the assignment
 * pickers and set the static hasGroup and hasVehicle flags. Picker handlers store the chosen group
 * name or device in the static identificador_grupoID, and Ubicar_Clicked stores geozona_id and
 * reveals the map. Crear_Geozona then reads the circle from the page's JavaScript and sends
 * everything in one request.
 */
using Calvinix.Interface;
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Calvinix.View.Geozonas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeozonaView : ContentPage
    {
        /// <summary>
        /// These fields are static, so they keep their values across page instances. For example,
        /// geozona_id from an earlier visit persists until it is overwritten; identificador_grupoID
        /// and hasGroup are cleared for each new page.
        /// </summary>
        public static List<DeviceList> DeviceList;
        public static string almacen_coordenadas;
        public static string identificador_grupoID;
        public static bool hasGroup;
        public static bool hasVehicle;
        //Control de actualizacion.
        public static string geozona_id;

        public GeozonaView()
        {
            InitializeComponent();
            // LoadMapAsync runs synchronously despite its name, while GetGroupID and LoadDevices
            // are started without being awaited, so either query may finish first and add its
            // picker entries.
            LoadMapAsync();
            item_options.Items.Add("TODOS");
            opciones.IsVisible = false;
            // Default radius text for the entry; Cambiar_Radio forwards the entry's text to the
            // map.
            radio_geozona.Text = "200";
            identificador_grupoID = null;
            GetGroupID();
            LoadDevices();
        }

        /* Con esta funcion accedemos al id del grupo. */
        public async Task GetGroupID()
        {
            // Reset before the query so that a null response or missing list leaves the flag
            // false.
            hasGroup = false;
            RestClient _restService = new RestClient();

            // The "Grupo" option (always second, after "TODOS") and the group names are added only
            // when at least one group exists.
            GetGroupList getGroupList = await _restService.getGroup<GetGroupList>(constant.accountID, constant.userID);
            if (getGroupList != null)
            {
                List<Group> listGroup = getGroupList.Group;
                if (listGroup != null)
                {
                    if (listGroup.Count > 0)
                    {
                        item_options.IsVisible = true;
                        item_options.Items.Insert(1, "Grupo");
                        hasGroup = true;
                        for (int i = 0; i < listGroup.Count; i++)
                        {
                            // Names are added in server order, so a picker index equals the list
                            // index that Selected_Grupo looks up after fetching the list again.
                            item_group.Items.Add(listGroup[i].name);
                        }
                    }
                }
                else
                {
                    hasGroup = false;
                }
            }
        }

        /* Nos dirige al Mapa y carga los recursos */
        private void LoadMapAsync()
        {
            var htmlSource = new HtmlWebViewSource();
            // The BaseUrl comes from the platform's IBaseUrl implementation, so relative
            // references inside the HTML resolve against platform files.
            htmlSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            var assembly = typeof(GeozonaView).GetTypeInfo().Assembly;
            // Returns null when no embedded resource has this exact namespace-qualified name.
            Stream stream = assembly.GetManifestResourceStream("Calvinix.geozona.html");
            string text = "";
            if (stream != null)
            {
                using (var reader = new System.IO.StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
                htmlSource.Html = text;
                webView.Source = htmlSource;
            }
            else
            {
                // With the resource missing, the web view gets no source and only this alert is
                // shown.
                DisplayAlert("Aviso!", "error al cargar el mapa...", "entendido");
            }
        }

        /* Consultamos la lista de Vehiculos */
        private async void LoadDevices()
        {
            RestClient _restService = new RestClient();
            Consult_event event_obj = await _restService.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);
            if (event_obj != null)
            {
                // The vehicle option is offered only with two or more devices. A single device or
                // none hides the assignment picker unless groups were found.
                if (event_obj.DeviceList.Count > 1)//Agregamos la opcion de Vehiculo, si tiene +1 vehiculos
                {
                    item_options.IsVisible = true;
                    item_options.Items.Add("Vehiculo");
                    hasVehicle = true;
                    for (int i = 0; i < event_obj.DeviceList.Count; i++)
                    {
                        // The picker shows Device_desc, but Selected_Vehiculo stores the Device
                        // field of the entry at the same index.
                        item_vehicle.Items.Add(event_obj.DeviceList[i].Device_desc);
                    }
                }
                else//Caso contrario ocultamos la opcion si tiene 1 o no tiene vehiculos.
                {
                    item_options.IsVisible = hasGroup;
                    hasVehicle = false;
                }
            }
        }


        /// <summary>
        /// Collects the assignment, the three flags and the map circle, then calls CreateGeozoneApp
        /// with the static geozona_id set earlier by Ubicar_Clicked.
        /// </summary>
        private async void Crear_Geozona(System.Object sender, EventArgs e)
        {
            string radio = "";
            string identificador = "";
            string lat = "";
            string lng = "";
            identificador = identificador_grupoID;
            string salida = "";
            string llegada = "";
            string alerta = "";
            // With no groups and no vehicles the assignment picker is never offered, so the
            // geozone falls back to "sinGrupo" (all units).
            if (!hasGroup && !hasVehicle)
            {
                identificador = "sinGrupo";
            }
            // Each checkbox becomes the string "1" when checked and "0" otherwise.
            if (checked_alerta.IsChecked == true)
            {
                alerta = "1";
            }
            else
            {
                alerta = "0";
            }
            if (checked_salida.IsChecked == true)
            {
                salida = "1";
            }
            else
            {
                salida = "0";
            }
            if (checked_llegada.IsChecked == true)
            {
                llegada = "1";
            }
            else
            {
                llegada = "0";
            }

            // The map page returns the picked spot as one comma-separated string, "lat,lng,radio", for
            // example "-12.04,-77.03,200", or the text "noData" when nothing has been picked.
            almacen_coordenadas = await webView.EvaluateJavaScriptAsync("transport_data()");
            if (!string.IsNullOrEmpty(almacen_coordenadas) && almacen_coordenadas != "noData")
            {
                // For "-12.04,-77.03,200" the split gives three parts: index 0 is latitude, 1
                // longitude and 2 the radius.
                string[] nueva = almacen_coordenadas.Split(',');

                lat = nueva[0];
                lng = nueva[1];
                radio = nueva[2];
            }
            else
            {
                await DisplayAlert("ALERTA", "Tiene que seleccionar una ubicacion en el Mapa.", "OK");
                return;
            }

            // The request goes out only when every value is non-empty; for example, choosing
            // "Grupo" without picking a group leaves identificador null and the method ends with
            // no message.
            if (radio != "" && lat != "" && lng != "" && !string.IsNullOrEmpty(identificador) && geozona_id != "")
            {
                //Consumimos el servicio para crear la Geozona nueva en el interfaz de usuario.
                RestClient _restService = new RestClient();
                CreateZonaApp createZona = await _restService.CreateGeozoneApp<CreateZonaApp>(constant.accountID, radio, lat, lng, salida, llegada, alerta, identificador, geozona_id);
                if (createZona != null)
                {
                    // Success is recognised only by "Agregado" in msg; any other reply leaves the
                    // page open without an alert.
                    if (createZona.msg.Contains("Agregado"))
                    {
                        await DisplayAlert("GEOZONAS", "Geozona Creada con Exito.", "OK");
                        // After success the page is popped, returning to the previous page.
                        await Navigation.PopAsync();
                    }
                }
            }
        }

        /* Enviamos los datos de la geozona actual a mostrar por medio de un id al mapa*/
        private async void Ubicar_Clicked(object sender, EventArgs e)
        {
            string id_zone_text = id_zone.Text;
            // Requires an id before the map is shown, because Crear_Geozona sends geozona_id with
            // the new zone.
            if (string.IsNullOrEmpty(id_zone_text))
            {
                await DisplayAlert("ERROR", "Tiene que ingrese un Id para la geozona!.", "OK");
                return;
            }
            else
            {
                // Ids with spaces are refused, so "zona 1" is rejected and "zona1" accepted.
                if (id_zone_text.Contains(" "))
                {
                    await DisplayAlert("ERROR", "El Id de la geozona no puede contener espacios!.", "OK");
                    return;
                }
            }

            // Stored in the static field that Crear_Geozona later sends to the service.
            geozona_id = id_zone.Text;

            // The id header is swapped for the map and the creation options only after a valid id
            // has been entered.
            webView.IsVisible = true;
            opciones.IsVisible = true;
            header_content.IsVisible = false;
        }


        /* Cambiamos segun la opcion seleccionada, nos indica si se cambia el radio desde todos u otro grupo y/o vehiculo */
        private void Asignacion_Selected(object sender, EventArgs e)
        {
            var index_options = item_options.SelectedIndex;

            if (index_options == 0)
            {
                identificador_grupoID = "sinGrupo";
            }

            if (hasGroup == true && hasVehicle == true)
            {
                if(index_options == 1)
                {
                    item_group.IsVisible = true;
                    item_vehicle.IsVisible = false;
                }
                else if (index_options == 2)
                {
                    item_group.IsVisible = false;
                    item_vehicle.IsVisible = true;
                }
            }
            else if (hasGroup == true && hasVehicle == false)
            {
                if (index_options == 1)
                {
                    item_group.IsVisible = true;
                    item_vehicle.IsVisible = false;
                }
            }
            else if (hasGroup == false && hasVehicle == true)
            {
                if (index_options == 1)
                {
                    item_group.IsVisible = false;
                    item_vehicle.IsVisible = true;
                }
            }
        }


        /* Cambiaremos el tamaño del radio del mapa */
        private void Cambiar_Radio(object sender, EventArgs e)
        {
            var radio = radio_geozona.Text;
            // Wrapped in double quotes so the JavaScript receives a string literal; "350" becomes
            // setRadiusGeozona("350").
            radio = "\"" + radio + "\"";
            // Eval does not return a result, so nothing here confirms the map applied the radius.
            webView.Eval(string.Format("setRadiusGeozona({0})", radio));
        }


        /* Obtenemos el ID del Grupo que queremos actualizar. */
        private async void Selected_Grupo(object sender, EventArgs e)
        {
            // Fetches the group list again and stores the name of the entry at the picker's index;
            // an index of -1 matches nothing and leaves identificador_grupoID unchanged.
            var item_grupo_selected = item_group.SelectedIndex;
            RestClient _restService = new RestClient();
            GetGroupList getGroupList = await _restService.getGroup<GetGroupList>(constant.accountID, constant.userID);
            if (getGroupList != null)
            {
                List<Group> listGroup = getGroupList.Group;
                if (listGroup != null)
                {
                    if (listGroup.Count > 1)
                    {
                        for (int i = 0; i < listGroup.Count; i++)
                        {
                            if (i == item_grupo_selected)
                            {
                                identificador_grupoID = listGroup[i].name;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < listGroup.Count; i++)
                        {
                            if (i == item_grupo_selected)
                            {
                                identificador_grupoID = listGroup[i].name;
                            }
                        }
                    }
                }
            }
        }


        /* Accedemos al ID del vehiculo seleccionado */
        private async void Selected_Vehiculo(object sender, EventArgs e)
        {
            // Fetches the device list again and maps the picker index to that list, the same order
            // LoadDevices used to fill the picker.
            var item_vehiculo_selected = item_vehicle.SelectedIndex;
            Console.WriteLine(item_vehiculo_selected);
            RestClient _restService = new RestClient();
            Consult_event event_obj = await _restService.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);
            if (event_obj != null)
            {
                // Only lists of more than one device are searched, matching LoadDevices, which
                // fills the vehicle picker only in that case.
                if (event_obj.DeviceList.Count > 1)
                {
                    for (int i = 0; i < event_obj.DeviceList.Count; i++)
                    {
                        if (i == item_vehiculo_selected)
                        {
                            // Stores the Device value rather than the displayed description, so
                            // the identifier sent by Crear_Geozona is the device field.
                            identificador_grupoID = event_obj.DeviceList[i].Device;
                        }
                    }
                }
            }
        }
    }
}
