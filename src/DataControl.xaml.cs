using Calvinix.Interface;
using Calvinix.View.Geozonas;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataControl : ContentPage
    {
        /// <summary>
        /// Zone id accepted by Ubicar_Clicked and later sent by Crear_Geozona as the new zone's id.
        /// </summary>
        public static string geozona_id;
        public string deviceIDSelectControl { get; set; }
        public bool value_aceite { get; set; }
        public bool value_mantenimiento { get; set; }
        public bool value_matricula { get; set; }
        public string fecha_value { get; set; }
        public string frm_control { get; set; }
        public string type_control { get; set; }
        /// <summary>
        /// Read once, when the type is initialized, from the current culture's percent decimal
        /// separator, so a later change of culture does not update it.
        /// </summary>
        public static string CultureDecimalSeparador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentDecimalSeparator;

        /// <summary>
        /// These flags are set by the loaders and read by Asignacion_Selected and Crear_Geozona to
        /// tell what each assignment picker index means. Being static, they keep their values
        /// across page instances until a loader overwrites them.
        /// </summary>
        public static bool hasGroup = false;
        public static bool hasVehicle = false;
        public static int count_device = 0;
        public static bool isGroup = false;

        public static List<DeviceList> DeviceList;
        /// <summary>
        /// Raw "lat,lng,radius" string returned by transport_data() in the map page, or "noData" when
        /// nothing was tapped.
        /// </summary>
        public static string almacen_coordenadas;
        /// <summary>
        /// Assignment target sent to the server as the zone's identifier: a group name, a device
        /// id, "sinGrupo" or the default group. It is written by valGroupID, Asignacion_Selected,
        /// Selected_Grupo and Selected_Vehiculo.
        /// </summary>
        public static string identificador_grupoID;
        /// <summary>
        /// Default group name from valGroupID; Asignacion_Selected puts it back as the target when
        /// option 0 is chosen.
        /// </summary>
        public static string desc_group { get; set; }

        /// <summary>
        /// The loaders are not awaited, so they run concurrently and fill the pickers in whatever
        /// order their responses arrive; "Grupo" is inserted first so that item_options keeps the
        /// indexes Asignacion_Selected reads (Grupo, Todos, Vehiculo).
        /// </summary>
        public DataControl()
        {
            // Must run before the loaders, because each of them reads or fills named controls from
            // the XAML.
            InitializeComponent();
            GeoZone();
            LoadMapAsync();
            GetGroupID();
            LoadDevices();
            valGroupID();
        }

        #region Funciones de Geozonas

        /// <summary>
        /// First step of creating a zone: hides the create button and the extra content, and shows
        /// the header where the id is typed.
        /// </summary>
        private void Geozonas_Clicked(object sender, EventArgs e)
        {
            content_adicional.IsVisible = false;
            btn_create.IsVisible = false;
            header_content.IsVisible = true;
        }

        async private void Ubicar_Clicked(object sender, EventArgs e)
        {
            // An empty id is rejected. Only the plain space character is checked, so an id
            // containing a tab still passes.
            var validarGeozona = id_zone.Text;
            if (String.IsNullOrEmpty(validarGeozona))
            {
                await DisplayAlert("ERROR", "Tiene que ingrese un Id para la geozona!.", "OK");
                return;
            }

            if (validarGeozona.Contains(" "))
            {
                await DisplayAlert("ERROR", "El Id de la geozona no puede contener espacios!.", "OK");
                return;
            }

            // The radius box is reset to "200" each time a zone is located, and the map view is
            // shown in place of the header.
            geozona_id = id_zone.Text;
            radio_geozona.Text = "200";
            opciones.IsVisible = true;
            header_content.IsVisible = false;
            webviewubicacion.IsVisible = true;
        }

        /// <summary>
        /// Fetches the account's zones and binds fresh Zone copies of them to the list. With no
        /// zones, the container and its label are hidden and an empty list is bound. A null reply
        /// leaves the list untouched. Only OperationCanceledException (and so
        /// TaskCanceledException) is caught; other exceptions end up in the returned Task.
        /// </summary>
        public async Task GeoZone()
        {
            try
            {
                RestClient client = new RestClient();
                GeoZone response = await client.getGeoZone<GeoZone>(constant.accountID);

                if (response != null)
                {
                    List<Zone> lista = new List<Zone>();
                    if (response.Zone != null && response.Zone.Count > 0)
                    {
                        contenedorGeozonas.IsVisible = true;
                        lbldescripcion.IsVisible = true;
                        for (int i = 0; i < response.Zone.Count; i++)
                        {
                            // Caps the list at 20 entries; for example, with 35 zones only indexes
                            // 0 to 19 are shown, although the loop still visits all 35.
                            if (i < 20)
                            {
                                lista.Add(new Zone { description = response.Zone[i].description, latitude = response.Zone[i].latitude, longitude = response.Zone[i].longitude, geozoneID = response.Zone[i].geozoneID, radio = response.Zone[i].radio });
                            }
                        }
                    }
                    else
                    {
                        contenedorGeozonas.IsVisible = false;
                        lbldescripcion.IsVisible = false;
                    }

                    ListGeozonas.ItemsSource = lista;
                }
            }
            catch (OperationCanceledException error)
            {
                DependencyService.Get<IMessage>().ShortAlert("Error en los datos. " + error);
            }
        }

        /// <summary>
        /// Offers a single "Eliminar" action for the tapped zone; a tap on a zone without a
        /// geozoneID is ignored.
        /// </summary>
        async private void Geozona_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedZone = (Zone)e.SelectedItem;
            if (selectedZone != null && selectedZone.geozoneID != null)
            {
                string action = await DisplayActionSheet("Opciones", "Cancelar", null, "Eliminar");
                if (action != "Cancelar" || action != "")
                {
                    // Only the "Eliminar" choice reaches the delete call; cancelling or dismissing
                    // the sheet does nothing.
                    if (action == "Eliminar")
                    {
                        RestClient client = new RestClient();
                        dZone response = await client.deleteZone<dZone>(constant.accountID,
                            selectedZone.geozoneID);
                        // Success requires msg to equal "delete" exactly; any other reply ends
                        // silently, and the list is reloaded only on success.
                        if (response != null && response.msg.Equals("delete"))
                        {
                            await DisplayAlert("Geozonas", "Geozona eliminada.", "OK");
                            await GeoZone();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, asks the server to create a border geozone for the account. Success
        /// is an exact "Agregado" match, unlike Crear_Geozona, which only checks that msg contains
        /// it.
        /// </summary>
        async private void Geozonas_Fronteras_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Geozonas", "Seguro que quiere crear una Geozona en la Frontera ?", "Si", "No");

            if (answer)
            {
                RestClient client = new RestClient();
                dZone response = await client.createGeozoneFrontera<dZone>(constant.accountID);
                if (response != null && response.msg.Equals("Agregado"))
                {
                    await DisplayAlert("Geozonas", "Geozona en fronteras fue creada correctamente.", "OK");
                    await GeoZone();
                }
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. It loads the embedded resource
        /// "Calvinix.locationzone.html" from the assembly that holds GeozonaView into the location
        /// web view. BaseUrl comes from the platform's IBaseUrl service, so relative links in that
        /// HTML resolve against it.
        /// </summary>
        private void LoadMapAsync()
        {
            var assembly = typeof(GeozonaView).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("Calvinix." + "locationzone.html");

            var html = new HtmlWebViewSource();
            html.BaseUrl = DependencyService.Get<IBaseUrl>().Get();

            if (stream == null)
            {
                // The alert is not awaited; the method returns at once and the web view keeps no
                // source.
                DisplayAlert("Aviso!", "error al cargar el mapa...", "entendido");
                return;
            }

            string text = "";
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            html.Html = text;
            webviewubicacion.Source = html;
        }

        /// <summary>
        /// Puts "Grupo" first in the assignment picker and fills item_group in server order, so a group's
        /// index matches its position in response.Group.
        /// </summary>
        public async Task GetGroupID()
        {
            // Reset before the request, so a true value left by an earlier page does not survive a
            // reply with no groups.
            hasGroup = false;
            RestClient client = new RestClient();

            GetGroupList response = await client.getGroup<GetGroupList>(constant.accountID, constant.userID);

            if (response != null)
            {
                List<Group> listGroup = response.Group;
                if (listGroup != null)
                {
                    if (listGroup.Count > 0)
                    {
                        item_options.IsVisible = true;
                        item_options.Items.Insert(0, "Grupo");
                        hasGroup = true;

                        for (int i = 0; i < listGroup.Count; i++)
                        {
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

        async private void LoadDevices()
        {
            RestClient client = new RestClient();

            Consult_event response = await client.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);

            if (response != null)
            {
                // count_device keeps the raw device count, even when it is 0 or 1.
                count_device = response.DeviceList.Count;
                if (response.DeviceList.Count > 1)
                {
                    item_options.IsVisible = true;
                    item_options.Items.Add("Todos");
                    item_options.Items.Add("Vehiculo");
                    hasVehicle = true;
                    for (int i = 0; i < response.DeviceList.Count; i++)
                    {
                        item_vehicle.Items.Add(response.DeviceList[i].Device_desc);
                    }
                }
                else
                {
                    item_options.IsVisible = hasGroup;
                    hasVehicle = false;
                    crear_geozona.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Builds the request from the static target and the three checkboxes, each sent as "1" or
        /// "0", plus the coordinates read from the map page. Returns early with an alert when no
        /// location was picked, and returns silently when any required value is empty.
        /// </summary>
        async private void Crear_Geozona(object sender, EventArgs e)
        {
            var radio = "";
            var identificador = "";
            var latitud = "";
            var longitud = "";

            identificador = identificador_grupoID;

            var variableSalida = "";
            var variableLlegada = "";
            var variableAlerta = "";

            // The id box is cleared before any check, so an aborted attempt still needs the id
            // typed again, while geozona_id keeps the last accepted value.
            id_zone.Text = "";

            // A user with no groups and at most one device has no choice to make, so the target
            // becomes "sinGrupo".
            if (!hasGroup && !hasVehicle)
            {
                identificador = "sinGrupo";
            }

            if (isGroup)
            {
                identificador = identificador_grupoID;
            }

            if (checked_alerta.IsChecked)
            {
                variableAlerta = "1";
            }
            else
            {
                variableAlerta = "0";
            }

            if (checked_salida.IsChecked)
            {
                variableSalida = "1";
            }
            else
            {
                variableSalida = "0";
            }

            if (checked_llegada.IsChecked)
            {
                variableLlegada = "1";
            }
            else
            {
                variableLlegada = "0";
            }

            // The result of transport_data() in the loaded page comes back as a string.
            almacen_coordenadas = await webviewubicacion.EvaluateJavaScriptAsync("transport_data()");

            // For example, "10.5,-66.9,200" gives latitud "10.5", longitud "-66.9" and radio
            // "200".
            if (!String.IsNullOrEmpty(almacen_coordenadas) && almacen_coordenadas != "noData")
            {
                // Expects at least three comma-separated parts: latitude, longitude, radius.
                string[] splitt = almacen_coordenadas.Split(',');
                latitud = splitt[0];
                longitud = splitt[1];
                radio = splitt[2];
            }
            else
            {
                await DisplayAlert("ALERTA", "Tiene que seleccionar una ubicacion en el Mapa.", "OK");
                return;
            }
            
            // A null identificador fails here; geozona_id is compared only to "".
            if ((radio != "" && latitud != "" && longitud != "" && !String.IsNullOrEmpty(identificador) && geozona_id != ""))
            {
                RestClient client = new RestClient();
                CreateZonaApp response = await client.CreateGeozoneApp<CreateZonaApp>(
                    constant.accountID,
                    radio,
                    latitud,
                    longitud,
                    variableSalida,
                    variableLlegada,
                    variableAlerta,
                    identificador,
                    geozona_id);

                if (response != null && response.msg.Contains("Agregado"))
                {
                    await DisplayAlert("GEOZONAS", "Geozona Creada con Exito.", "OK");
                    // Leaves the page first; the zone list reload that follows is not awaited.
                    await Navigation.PopAsync();
                    GeoZone();
                    content_adicional.IsVisible = false;
                    btn_create.IsVisible = true;
                    opciones.IsVisible = false;
                    webviewubicacion.IsVisible = false;
                    content_adicional.IsVisible = true;
                }
            }
        }

        private void Asignacion_Selected(object sender, EventArgs e)
        {
            var index_options = item_options.SelectedIndex;
            if (index_options != -1)
            {
                crear_geozona.IsVisible = true;
            }

            if (index_options == (hasGroup ? 1 : 0) && !isGroup)
            {
                identificador_grupoID = "sinGrupo";
                item_group.IsVisible = false;
                item_vehicle.IsVisible = false;

            }

            if (hasGroup && hasVehicle)
            {
                if (index_options == 0)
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
            else if (hasGroup && !hasVehicle)
            {
                if (index_options == 0)
                {
                    item_group.IsVisible = true;
                    item_vehicle.IsVisible = false;
                }
            }
            else if (!hasGroup && hasVehicle)
            {
                if (index_options == 1)
                {
                    item_group.IsVisible = false;
                    item_vehicle.IsVisible = true;
                }
            }

            // With a default group, index 1 opens the vehicle picker and index 0 puts the default
            // group back as the target.
            if (isGroup && hasVehicle)
            {
                if (index_options == 1)
                {
                    item_vehicle.IsVisible = true;
                }
                else if (index_options == 0)
                {
                    identificador_grupoID = desc_group;
                }
            }
        }

        /// <summary>
        /// Wraps the typed value in double quotes, so it reaches the page as a JavaScript string:
        /// for "350" it runs setRadiusGeozona("350").
        /// </summary>
        private void Cambiar_Radio(object sender, EventArgs e)
        {
            var nuevo_radio = radio_geozona.Text;
            nuevo_radio = "\""+nuevo_radio+"\"";
            webviewubicacion.Eval(string.Format("setRadiusGeozona({0})", nuevo_radio));
        }

        /// <summary>
        /// Fetches the groups again and takes the name at the selected index. This relies on
        /// item_group having been filled in the same server order. An index of -1 or one past the
        /// end leaves the target unchanged.
        /// </summary>
        async private void Selected_Grupo(object sender, EventArgs e)
        {
            var item_grupo_selected = item_group.SelectedIndex;
            RestClient client = new RestClient();

            GetGroupList response = await client.getGroup<GetGroupList>(constant.accountID, constant.userID);

            if (response != null)
            {
                List<Group> listGroup = response.Group;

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

        /// <summary>
        /// Fetches the devices again and, when there are more than one, targets the Device id at
        /// the selected index. item_vehicle lists Device_desc in the same server order, so the two
        /// lists line up by position.
        /// </summary>
        async private void Selected_Vehiculo(object sender, EventArgs e)
        {
            var item_vehiculo_selected = item_vehicle.SelectedIndex;
            Console.WriteLine(item_vehiculo_selected);
            RestClient client = new RestClient();

            Consult_event response = await client.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);

            if (response != null)
            {
                if (response.DeviceList.Count > 1)
                {
                    for (int i = 0; i < response.DeviceList.Count; i++)
                    {
                        if (i == item_vehiculo_selected)
                        {
                            identificador_grupoID = response.DeviceList[i].Device;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the target and isGroup an earlier page left. When the user has a default group (a
        /// non-empty reply), it becomes the initial assignment target and isGroup is set.
        /// </summary>
        async public Task valGroupID()
        {
            isGroup = false;
            identificador_grupoID = null;
            RestClient client = new RestClient();
            var response = await client.valueGroupID<string>(constant.accountID, constant.userID);
            if (response != null)
            {
                if (response != "")
                {
                    desc_group = response;
                    identificador_grupoID = response;
                    isGroup = true;
                }
            }
        }

        #endregion
    }
}
