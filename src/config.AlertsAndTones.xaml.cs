/*
 * Holds the per-vehicle alert settings, notification sounds, PIN entry and sound previews of the
 * config page. The vehicle pickers list the descriptions from constant.DeviceList in an action
 * sheet and map the chosen row back to a device ID: deviceIDSelect for alerts, deviceIDSelectTonos
 * for sounds. They then fetch that device's saved settings over RestClient and tick checkboxes by
 * finding keywords in the comma-separated reply. The save handlers read those same fields and call
 * setNotific or setTonos, which build the string that is sent, so a vehicle has to be picked (or
 * loaded by valida_tonos_group) before saving. The PIN handlers enable agregar only when both
 * four-character entries match, and the Clicked_ handlers play embedded mp3 resources through the
 * shared audio player.
 */
using Calvinix.Interface;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace Calvinix
{
    public partial class config : ContentPage
    {
         
        /// <summary>
        /// Touches only IsEnabled, on the eleven alert checkboxes, and leaves their checked state
        /// alone. Both alert pickers call it once deviceIDSelect holds the chosen device, so the
        /// boxes become usable only after a vehicle is known.
        /// </summary>
        public void enableCheked()
        {
            Bloqueo_Desbloqueo.IsEnabled = true;
            Grua.IsEnabled = true;
            Batt.IsEnabled = true;
            Geozone.IsEnabled = true;
            power_cout.IsEnabled = true;
            Notifi.IsEnabled = true;
            panico.IsEnabled = true;
            EncendidoChange.IsEnabled = true;
            velocidad.IsEnabled = true;
            off.IsEnabled = true;
            cmd_frontera.IsEnabled = true;
            
        }
        /// <summary>
        /// Unchecks all eight sound boxes. Every loader of sound settings below calls it first,
        /// because their parsing can only set boxes to checked. Without it, a sound missing from
        /// the new reply would stay ticked from the previous vehicle.
        /// </summary>
        public void cleanChekedTonos()
        {
            sonido_on.IsChecked = false;
            sonido_off.IsChecked = false;
            sonido_llegada.IsChecked = false;
            sonido_salida.IsChecked = false;
            sonido_poder.IsChecked = false;
            sonido_grua.IsChecked = false;
            sonido_boton.IsChecked = false;
            sonido_velocidad.IsChecked = false;
        }
        /// <summary>
        /// Alert-section picker: asks for a vehicle, records its device ID in deviceIDSelect,
        /// enables saving and the alert boxes, then ticks the boxes named in the device's saved
        /// alert configuration.
        /// </summary>
        private async void pickerVehicle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Position i in this array is the description of DeviceList[i], so a tapped text can
            // be mapped back to its device.
            string[] array_vehicle = new string[constant.DeviceList.Count];
            int index_selected = 0;
            for (int i = 0; i < constant.DeviceList.Count; i++)
            {
                array_vehicle[i] = constant.DeviceList[i].Device_desc;
            }

           string action = await DisplayActionSheet("Vehiculos", "Cancelar", null, array_vehicle);

            // Both null and the cancel text mean nothing was chosen, and the current selection and
            // boxes stay as they were.
            if (action != null && action != "Cancelar")
            {
                pickerVehicle.Text = action;
                // If two devices share a description, the later index wins because the loop does
                // not stop at the first match.
                for (int i = 0; i < array_vehicle.Length; i++)
                {
                    if (action.Equals(array_vehicle[i]))
                    {
                        index_selected = i;
                    }
                }
                // The reply parsing below only ever sets boxes to checked, so any clearing has to
                // happen before it.
                cleanCheked();
                SpeedKM.Text = "";
                
                // SaveNotifi_Clicked reads this field. Until a vehicle has been picked here,
                // saving is refused.
                deviceIDSelect = constant.DeviceList[index_selected].Device;
                SaveNotifi.IsEnabled = true;
                enableCheked();
                RestClient rest = new RestClient();
                string result = await rest.getConfigNotifi<string>(constant.accountID, deviceIDSelect);
                if (result != null)
                {
                    // Strips JSON-array punctuation so the reply can be split on commas. For
                    // example, ["bloqueo","overSpeed(80)"] becomes a string with spaces in place
                    // of the brackets and quotes, and splits into two tokens that still carry
                    // spaces; Contains below ignores the spaces.
                    result = result.Replace('[', ' ');
                    result = result.Replace(']', ' ');
                    result = result.Replace('"', ' ');
                    string[] myconfig = result.Split(',');
                    for (int i = 0; i < myconfig.Length; i++)
                    {
                        // Matching is by case-sensitive substring, so keys must appear exactly as
                        // spelled here. A token that contains several keys ticks several boxes.
                        if (myconfig[i].Contains("bloqueo"))
                        {
                            Bloqueo_Desbloqueo.IsChecked = true;
                        }
                        if (myconfig[i].Contains("grua"))
                        {
                            Grua.IsChecked = true;
                        }
                        if (myconfig[i].Contains("bateria"))
                        {
                            Batt.IsChecked = true;
                        }
                        if (myconfig[i].Contains("equipozone"))
                        {
                            Geozone.IsChecked = true;
                        }
                        if (myconfig[i].Contains("poder"))
                        {
                            power_cout.IsChecked = true;
                        }
                        if (myconfig[i].Contains("google"))
                        {
                            Notifi.IsChecked = true;
                        }
                        if (myconfig[i].Contains("panico"))
                        {
                            panico.IsChecked = true;
                        }
                        if (myconfig[i].Contains("engineon"))
                        {
                            EncendidoChange.IsChecked = true;
                        }
                        // A speed limit travels inside parentheses. For the token " overSpeed(80)
                        // ", Split('(')[1] gives "80) " and Split(')')[0] gives "80". Without
                        // parentheses the box is ticked and SpeedKM is enabled but stays empty.
                        if (myconfig[i].Contains("overSpeed"))
                        {
                            velocidad.IsChecked = true;
                            if (myconfig[i].Contains("("))
                            {
                                string[] vel = myconfig[i].Split('(')[1].Split(')');
                                SpeedKM.Text = vel[0];
                            }
                            SpeedKM.IsEnabled = true;
                        }
                        // "engineon" is not a substring of "engineoff", so the engine-on and
                        // engine-off keys never tick each other's box.
                        if (myconfig[i].Contains("engineoff"))
                        {
                            off.IsChecked = true;
                        }
                        if (myconfig[i].Contains("cmdfrontera"))
                        {
                            cmd_frontera.IsChecked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same steps as pickerVehicle_SelectedIndexChanged, including the same reply
        /// parsing, so a change to the keys or to the parsing has to be made in both handlers.
        /// </summary>
        private async void pickerVehicle_SelectedIndexChanged_Label(object sender, EventArgs e)
        {
            string[] array_vehicle = new string[constant.DeviceList.Count];
            int index_selected = 0;
            for (int i = 0; i < constant.DeviceList.Count; i++)
            {
                array_vehicle[i] = constant.DeviceList[i].Device_desc;
            }

            string action = await DisplayActionSheet("Vehiculos", "Cancelar", null, array_vehicle);

            if (action != null && action != "Cancelar")
            {
                pickerVehicle.Text = action;
                for (int i = 0; i < array_vehicle.Length; i++)
                {
                    if (action.Equals(array_vehicle[i]))
                    {
                        index_selected = i;
                    }
                }
                cleanCheked();
                SpeedKM.Text = "";
                
                // As in the first handler, this sets the deviceIDSelect that SaveNotifi_Clicked
                // uses.
                deviceIDSelect = constant.DeviceList[index_selected].Device;
                SaveNotifi.IsEnabled = true;
                enableCheked();
                RestClient rest = new RestClient();
                string result = await rest.getConfigNotifi<string>(constant.accountID, deviceIDSelect);
                if (result != null)
                {
                    result = result.Replace('[', ' ');
                    result = result.Replace(']', ' ');
                    result = result.Replace('"', ' ');
                    string[] myconfig = result.Split(',');
                    for (int i = 0; i < myconfig.Length; i++)
                    {
                        if (myconfig[i].Contains("bloqueo"))
                        {
                            Bloqueo_Desbloqueo.IsChecked = true;
                        }
                        if (myconfig[i].Contains("grua"))
                        {
                            Grua.IsChecked = true;
                        }
                        if (myconfig[i].Contains("bateria"))
                        {
                            Batt.IsChecked = true;
                        }
                        if (myconfig[i].Contains("equipozone"))
                        {
                            Geozone.IsChecked = true;
                        }
                        if (myconfig[i].Contains("poder"))
                        {
                            power_cout.IsChecked = true;
                        }
                        if (myconfig[i].Contains("google"))
                        {
                            Notifi.IsChecked = true;
                        }
                        if (myconfig[i].Contains("panico"))
                        {
                            panico.IsChecked = true;
                        }
                        if (myconfig[i].Contains("engineon"))
                        {
                            EncendidoChange.IsChecked = true;
                        }
                        if (myconfig[i].Contains("overSpeed"))
                        {
                            velocidad.IsChecked = true;
                            if (myconfig[i].Contains("("))
                            {
                                // Same extraction as above: "overSpeed(120)" yields "120".
                                string[] vel = myconfig[i].Split('(')[1].Split(')');
                                SpeedKM.Text = vel[0];
                            }
                            SpeedKM.IsEnabled = true;
                        }
                        if (myconfig[i].Contains("engineoff"))
                        {
                            off.IsChecked = true;
                        }
                        if (myconfig[i].Contains("cmdfrontera"))
                        {
                            cmd_frontera.IsChecked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sound-section picker: writes the chosen vehicle into pickerVehicle1, stores its device
        /// ID in deviceIDSelectTonos and ticks the sound boxes named in the stored sounds for that
        /// account, device and user.
        /// </summary>
        private async void pickerVehicle_SelectedIndexChanged_Label1(object sender, EventArgs e)
        {
            string[] array_vehicle = new string[constant.DeviceList.Count];
            int index_selected = 0;
            for (int i = 0; i < constant.DeviceList.Count; i++)
            {
                array_vehicle[i] = constant.DeviceList[i].Device_desc;
            }

            string action = await DisplayActionSheet("Vehiculos", "Cancelar", null, array_vehicle);

            if (action != null && action != "Cancelar")
            {
                pickerVehicle1.Text = action;
                for (int i = 0; i < array_vehicle.Length; i++)
                {
                    if (action.Equals(array_vehicle[i]))
                    {
                        index_selected = i;
                    }
                }
                cleanChekedTonos();
                // UpdateTonos_Clicked sends to this device when vehicle_specific is checked, and
                // refuses to save while the field is empty.
                deviceIDSelectTonos = constant.DeviceList[index_selected].Device;
                RestClient rest = new RestClient();
                // Unlike the alert fetch, the sound fetch also passes constant.userID.
                string result = await rest.getDataTonos<string>(constant.accountID, deviceIDSelectTonos, constant.userID);
                if (result != null)
                {
                    // Same bracket and quote stripping as the alert reply, so a reply such as
                    // ["encendido","grua"] splits into two tokens.
                    result = result.Replace('[', ' ');
                    result = result.Replace(']', ' ');
                    result = result.Replace('"', ' ');
                    string[] myconfig = result.Split(',');
                    for (int i = 0; i < myconfig.Length; i++)
                    {
                        if (myconfig[i].Contains("encendido"))
                        {
                            sonido_on.IsChecked = true;
                        }
                        if (myconfig[i].Contains("apagado"))
                        {
                            sonido_off.IsChecked = true;
                        }
                        if (myconfig[i].Contains("llegada"))
                        {
                            sonido_llegada.IsChecked = true;
                        }
                        if (myconfig[i].Contains("salida"))
                        {
                            sonido_salida.IsChecked = true;
                        }
                        // The power-cut sound arrives as "cortado" and ticks sonido_poder.
                        if (myconfig[i].Contains("cortado"))
                        {
                            sonido_poder.IsChecked = true;
                        }
                        if (myconfig[i].Contains("grua"))
                        {
                            sonido_grua.IsChecked = true;
                        }
                        if (myconfig[i].Contains("velocidad"))
                        {
                            sonido_velocidad.IsChecked = true;
                        }
                        if (myconfig[i].Contains("boton"))
                        {
                            sonido_boton.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same steps as pickerVehicle_SelectedIndexChanged_Label1, so parsing changes
        /// have to be mirrored in both sound pickers.
        /// </summary>
        private async void pickerVehicle_SelectedIndexChanged_btn1(object sender, EventArgs e)
        {
            string[] array_vehicle = new string[constant.DeviceList.Count];
            int index_selected = 0;
            for (int i = 0; i < constant.DeviceList.Count; i++)
            {
                array_vehicle[i] = constant.DeviceList[i].Device_desc;
            }

            string action = await DisplayActionSheet("Vehiculos", "Cancelar", null, array_vehicle);

            if (action != null && action != "Cancelar")
            {
                pickerVehicle1.Text = action;
                for (int i = 0; i < array_vehicle.Length; i++)
                {
                    if (action.Equals(array_vehicle[i]))
                    {
                        index_selected = i;
                    }
                }
                cleanChekedTonos();
                deviceIDSelectTonos = constant.DeviceList[index_selected].Device;
                RestClient rest = new RestClient();
                string result = await rest.getDataTonos<string>(constant.accountID, deviceIDSelectTonos, constant.userID);
                if (result != null)
                {
                    result = result.Replace('[', ' ');
                    result = result.Replace(']', ' ');
                    result = result.Replace('"', ' ');
                    string[] myconfig = result.Split(',');
                    for (int i = 0; i < myconfig.Length; i++)
                    {
                        if (myconfig[i].Contains("encendido"))
                        {
                            sonido_on.IsChecked = true;
                        }
                        if (myconfig[i].Contains("apagado"))
                        {
                            sonido_off.IsChecked = true;
                        }
                        if (myconfig[i].Contains("llegada"))
                        {
                            sonido_llegada.IsChecked = true;
                        }
                        if (myconfig[i].Contains("salida"))
                        {
                            sonido_salida.IsChecked = true;
                        }
                        if (myconfig[i].Contains("cortado"))
                        {
                            sonido_poder.IsChecked = true;
                        }
                        if (myconfig[i].Contains("grua"))
                        {
                            sonido_grua.IsChecked = true;
                        }
                        if (myconfig[i].Contains("velocidad"))
                        {
                            sonido_velocidad.IsChecked = true;
                        }
                        if (myconfig[i].Contains("boton"))
                        {
                            sonido_boton.IsChecked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the user's saved sound settings for the whole account and ticks the boxes. Entries
        /// for "all" select the all-vehicles mode. An entry for a single device is applied only
        /// when the account has exactly that one device, which also selects it as the target for
        /// saving.
        /// </summary>
        public async void valida_tonos_group()
        {
            cleanChekedTonos();
            RestClient rest = new RestClient();
            // The reply is a typed object here rather than the raw string the pickers parse.
            TonosData tonosUser = await rest.getDataTonosUser<TonosData>(constant.accountID, constant.userID);

            // error is compared as the text "False". Any other value, including different casing,
            // and a failed request (null reply) fall through to defaulTonos.
            if (tonosUser != null && tonosUser.error.Equals("False"))
            {
                // An empty or missing list leaves every sound box cleared, and defaulTonos is not
                // called in that case.
                if (tonosUser.Tonos != null && tonosUser.Tonos.Count > 0)
                {
                    // Boxes are cleared only once, before the loop, so an "all" entry and a
                    // matching device entry add their sounds together. The last entry processed
                    // decides which of all_vehicles or vehicle_specific ends up checked.
                    for (int i = 0; i < tonosUser.Tonos.Count; i++)
                    {
                        if (tonosUser.Tonos[i].deviceID.Equals("all"))
                        {
                            all_vehicles.IsChecked = true;
                            vehicle_specific.IsChecked = false;
                            // string_tonos is split directly on commas, with no bracket or quote
                            // stripping, so it is expected as a plain list such as
                            // "encendido,grua".
                            string[] myconfig = tonosUser.Tonos[i].string_tonos.Split(',');
                            for (int j = 0; j < myconfig.Length; j++)
                            {
                                if (myconfig[j].Contains("encendido"))
                                {
                                    sonido_on.IsChecked = true;
                                }
                                if (myconfig[j].Contains("apagado"))
                                {
                                    sonido_off.IsChecked = true;
                                }
                                if (myconfig[j].Contains("llegada"))
                                {
                                    sonido_llegada.IsChecked = true;
                                }
                                if (myconfig[j].Contains("salida"))
                                {
                                    sonido_salida.IsChecked = true;
                                }
                                // "cortado" is the power sound, as setTonos writes it.
                                if (myconfig[j].Contains("cortado"))
                                {
                                    sonido_poder.IsChecked = true;
                                }
                                if (myconfig[j].Contains("grua"))
                                {
                                    sonido_grua.IsChecked = true;
                                }
                                if (myconfig[j].Contains("velocidad"))
                                {
                                    sonido_velocidad.IsChecked = true;
                                }
                                if (myconfig[j].Contains("boton"))
                                {
                                    sonido_boton.IsChecked = true;
                                }
                            }
                        }
                        else
                        {
                            // With two or more devices, per-device entries are skipped here; those
                            // are loaded through the sound pickers instead.
                            if (constant.DeviceList.Count == 1 && constant.DeviceList[0].Device.Equals(tonosUser.Tonos[i].deviceID))
                            {
                                // deviceIDUnique receives the description, not the device ID;
                                // deviceIDSelectTonos the device ID that saving uses.
                                deviceIDUnique = constant.DeviceList[0].Device_desc;
                                deviceIDSelectTonos = constant.DeviceList[0].Device;
                                pickerVehicle1.Text = constant.DeviceList[0].Device_desc;
                                all_vehicles.IsChecked = false;
                                vehicle_specific.IsChecked = true;
                                string[] myconfig = tonosUser.Tonos[i].string_tonos.Split(',');
                                for (int j = 0; j < myconfig.Length; j++)
                                {
                                    if (myconfig[j].Contains("encendido"))
                                    {
                                        sonido_on.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("apagado"))
                                    {
                                        sonido_off.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("llegada"))
                                    {
                                        sonido_llegada.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("salida"))
                                    {
                                        sonido_salida.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("cortado"))
                                    {
                                        sonido_poder.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("grua"))
                                    {
                                        sonido_grua.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("velocidad"))
                                    {
                                        sonido_velocidad.IsChecked = true;
                                    }
                                    if (myconfig[j].Contains("boton"))
                                    {
                                        sonido_boton.IsChecked = true;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                defaulTonos();
            }
        }
        
        /// <summary>
        /// Saves the sound boxes for either every vehicle, using the literal device ID "all", or
        /// the one vehicle in deviceIDSelectTonos. With neither mode checked it only shows a
        /// message.
        /// </summary>
        private async void UpdateTonos_Clicked(object sender, EventArgs e)
        {
            if (all_vehicles.IsChecked)
            {
                // setTonos has to run first: it fills string_tonos_value from the current boxes,
                // and that value is read on the next call.
                setTonos();
                RestClient rest = new RestClient();
                string res = await rest.updateTonos<string>(constant.accountID, constant.userID, "all", string_tonos_value);
                // A null reply shows no message, so a failed save gives no feedback here.
                if (res != null)
                {
                    await DisplayAlert("Tonos de notificaciones", "Tonos Modificados", "Ok");
                }

            }
            else
            {
                if (vehicle_specific.IsChecked)
                {
                    // deviceIDSelectTonos is set by picking a vehicle in the sound section, or by
                    // loading a single vehicle's sounds in valida_tonos_group.
                    if (!String.IsNullOrEmpty(deviceIDSelectTonos))
                    {
                        setTonos();
                        RestClient rest = new RestClient();
                        string res = await rest.updateTonos<string>(constant.accountID, constant.userID, deviceIDSelectTonos, string_tonos_value);
                        if (res != null)
                        {
                            await DisplayAlert("Tonos de notificaciones", "Tonos Modificados", "Ok");
                        }

                    }
                    else{ await DisplayAlert("Tonos de notificaciones", "Tiene que seleccionar un vehiculo", "Ok"); }
                }
                else{ await DisplayAlert("", "TIENE QUE SELECCIONAR GRUPOS O UN VEHICULO ESPECIFICO", "OK"); }
            }
        }

        /// <summary>
        /// Turning vehicle_specific on reveals the vehicle picker area and turns all_vehicles off.
        /// Turning it off hides the area.
        /// </summary>
        private void Vehicle_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
           if (vehicle_specific.IsChecked)
            {
                content_opt_selected_vehicle.IsVisible = true;
                all_vehicles.IsChecked = false;
            }
            else
            {
                content_opt_selected_vehicle.IsVisible = false;
            }
        }

        /// <summary>
        /// Works in one direction only: unchecking all_vehicles does not check vehicle_specific, so
        /// both may end up unchecked. UpdateTonos_Clicked covers that case with its last message.
        /// </summary>
        private void All_Vehicles_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
           if (all_vehicles.IsChecked)
            {
                vehicle_specific.IsChecked = false;
                content_opt_selected_vehicle.IsVisible = false;
            }
        }

        /// <summary>
        /// Saves the alert boxes for deviceIDSelect. A speed value is demanded only when the speed
        /// alert is ticked.
        /// </summary>
        private async void SaveNotifi_Clicked(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(deviceIDSelect))
            {
                if (velocidad.IsChecked)
                {
                    // Only emptiness is checked; the text is passed on to setNotific without
                    // parsing it as a number here.
                    if (!String.IsNullOrEmpty(SpeedKM.Text))
                    {
                        // setNotific fills ruleCreatorString from the current boxes and must run
                        // before the send reads that field.
                        setNotific();
                        RestClient rest = new RestClient();
                        string guardar = await rest.setConfigNotifi<string>(constant.accountID, deviceIDSelect, ruleCreatorString);
                        // As with sounds, a null reply ends silently.
                        if (guardar != null)
                        {
                            await DisplayAlert("Alertas", "Alertas Guardadas.", "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alertas", "Por favor tiene que agregar la velocidad para control.", "Ok");
                    }
                }
                else
                {
                    setNotific();
                    RestClient rest = new RestClient();
                    string guardar = await rest.setConfigNotifi<string>(constant.accountID, deviceIDSelect, ruleCreatorString);
                    if (guardar != null)
                    {
                        await DisplayAlert("Alertas", "Alertas Guardadas.", "Ok");
                    }
                }             
             }
            else
            {
                await DisplayAlert("Alertas", "Por favor seleccione un vehiculo.", "Ok");
            }
        }

        /// <summary>
        /// Undoes a started PIN or fingerprint setup by switching the matching toggle off and
        /// clearing both PIN entries. switch_selected must be non-null here, and any value other
        /// than "pin" or "finger" does nothing.
        /// </summary>
        private void Cancelar_Clicked(object sender, EventArgs e)
        {
            if (switch_selected.Equals("pin"))
            {
                SwitchPIN.IsToggled = false;
                EntryPIN.Text = "";
                RepitPIN.Text = "";
            }
            else if (switch_selected.Equals("finger"))
            {
                // The fingerprint path clears the same PIN entries, since both setups share them.
                SwitchFinger.IsToggled = false;
                EntryPIN.Text = "";
                RepitPIN.Text = "";
            }
            
        }

        /// <summary>
        /// Stores the entered PIN for the account in the local table and marks a PIN as defined.
        /// The button is enabled only when the TextChanged handlers below have seen two equal
        /// four-character entries.
        /// </summary>
        private void agregar_Clicked(object sender, EventArgs e)
        {
            // The using block disposes the local connection before the view is hidden and the
            // toast shown.
            using (LocalCrudCnn crudTable = new LocalCrudCnn())
            {
                // In PIN mode the existing login PIN record is deleted first; in fingerprint mode
                // nothing is deleted before the new value is stored.
                if (switch_selected.Equals("pin"))
                {
                     crudTable.DelLoginPIN("true", constant.accountID);
                }
                // Int32.Parse stores the PIN as a number, so "0042" is stored as 42, and text that
                // is not digits throws FormatException.
                crudTable.SetPINConfigTable(Int32.Parse(EntryPIN.Text), constant.accountID);
                // Static flag, so other pages reading ConfigTableModel see the new state at once.
                ConfigTableModel.PinDefined = true;

            }
            view_setpin.IsVisible = false;
            EntryPIN.Text = "";
            RepitPIN.Text = "";

            // The toast comes from the platform IMessage implementation registered with
            // DependencyService.
            DependencyService.Get<IMessage>().ShortAlert("Pin o Huella guardadas correctamente.");

        }


        /// <summary>
        /// Keeps the repeat entry at most four characters and enables agregar only while it equals
        /// EntryPIN.
        /// </summary>
        private void RepitPIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(e.NewTextValue.Length == 4)
            {
                if (RepitPIN.Text.Equals(EntryPIN.Text))
                {
                    stado.Text = "Correcto";
                    stado.TextColor = Color.Green;
                    agregar.IsEnabled = true;
                }
                else
                {
                    stado.Text = "El PIN no coincide porfavor verifique";
                    stado.TextColor = Color.Red;
                    agregar.IsEnabled = false;
                }
            }
            else
            {
                // A fifth character is dropped by rewriting Text, which raises this handler again
                // with four characters, so the comparison still runs. For example, "12345" becomes
                // "1234", and that text is compared.
                if(e.NewTextValue.Length > 4)
                {
                    string last = RepitPIN.Text;
                    RepitPIN.Text = last.Remove(last.Length -1);
                }
                else
                {
                    // Fewer than four characters always counts as a mismatch, even if both entries
                    // are equal so far.
                    stado.Text = "El PIN no coincide porfavor verifique";
                    stado.TextColor = Color.Red;
                    agregar.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Mirror of RepitPIN_TextChanged for the first entry. Both are needed so that editing
        /// either field re-runs the comparison and can disable agregar again.
        /// </summary>
        private void EntryPIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length == 4)
            {
                if (EntryPIN.Text.Equals(RepitPIN.Text))
                {
                    stado.Text = "Correcto";
                    stado.TextColor = Color.Green;
                    agregar.IsEnabled = true;
                }
                else
                {
                    stado.Text = "El PIN no coincide porfavor verifique";
                    stado.TextColor = Color.Red;
                    agregar.IsEnabled = false;
                }
            }
            else
            {
                if (e.NewTextValue.Length > 4)
                {
                    string last = EntryPIN.Text;
                    EntryPIN.Text = last.Remove(last.Length - 1);
                }
                else
                {
                    stado.Text = "El PIN no coincide porfavor verifique";
                    stado.TextColor = Color.Red;
                    agregar.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Shows the command section when the user's access list has a relay permission. It never
        /// hides the section, so once shown it stays visible for the life of the page.
        /// </summary>
        public async void getPermissions()
        {
            try
            {
                RestClient client = new RestClient();
                AclUser respose = await client.getAclUser<AclUser>(constant.accountID, constant.userID);

                if (respose != null)
                {
                    if (respose.Acl != null)
                    {

                        List<Acl> mAcl = respose.Acl;
                        for (int i = 0; i < mAcl.Count; i++)
                        {
                            // Substring match, so any aclID containing "relay0" or "relay1"
                            // counts.
                            if (mAcl[i].aclID.Contains("relay0") || mAcl[i].aclID.Contains("relay1"))
                            {

                                content_cmd.IsVisible = true;
                            }

                        }
                    }
                }
            }
            catch (OperationCanceledException operationCanceledException)
            {
                // Only cancellation is caught, which includes TaskCanceledException because it
                // derives from OperationCanceledException. The exception text is appended to the
                // toast.
                DependencyService.Get<IMessage>().ShortAlert("Error en los datos. " + operationCanceledException);
            }
        }
        /// <summary>
        /// Preview for the engine-off sound: reads the mp3 embedded in the App assembly and plays
        /// it.
        /// </summary>
        private void Clicked_Apagado(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                // Embedded resource names are the default namespace followed by the file name.
                // GetManifestResourceStream returns null when no resource has that name.
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.engine_off.mp3");
                // Every preview uses this one shared player instance, loading its own stream into
                // it before playing.
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                // Not awaited because the handler is synchronous: the alert is requested and the
                // handler returns at once.
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado, using the engine_on resource.
        /// </summary>
        private void Clicked_Encendido(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.engine_on.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado, using the llegada resource.
        /// </summary>
        private void Clicked_Llegada(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.llegada.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado, using the salida resource.
        /// </summary>
        private void Clicked_Salida(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.salida.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado, using the boton resource.
        /// </summary>
        private void Clicked_Boton(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.boton.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado, using the poder resource.
        /// </summary>
        private void Clicked_Poder(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.poder.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado, using the velocidad resource.
        /// </summary>
        private void Clicked_Velocidad(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.velocidad.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
        /// <summary>
        /// Same steps as Clicked_Apagado. The resource here is aviso_grua.mp3, whose name differs
        /// from the "grua" key used in the settings strings.
        /// </summary>
        private void Clicked_Grua(object sender, EventArgs e)
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                System.IO.Stream audioStream = assembly.GetManifestResourceStream("Calvinix.aviso_grua.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            catch
            {
                DisplayAlert("", "ALGO SALIO MAL CON LOS SONIDOS", "OK");
            }
        }
    }
}
