/*
 * Settings page that loads the account's stored preferences into its switches and labels, and
 * writes each new choice back. On each appearance it reads the first row of the local config table
 * through LocalCrudCnn and fills the switches and picker labels. It then refreshes
 * constant.DeviceList from the server when a list is already present. Each picker handler opens an
 * action sheet and saves the choice locally, keyed by constant.accountID. Event order, fingerprint
 * and PIN state live only in static ConfigTableModel fields. setNotific and setTonos turn the
 * checked boxes into comma-separated strings held in ruleCreatorString and string_tonos_value.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Calvinix.View;
using Plugin.Connectivity;
using Calvinix.Interface;
using CalviNix.Model;
using Plugin.Fingerprint;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class config : ContentPage
    {
        /// <summary>
        /// Set to true during OnAppearing once the stored configuration has been applied to the
        /// controls.
        /// </summary>
        public bool isIngresed { get; set; }
        /// <summary>
        /// Selected device id; cmd_frontera_CheckedChanged asks for confirmation only when this is
        /// non-empty.
        /// </summary>
        public string deviceIDSelect { get; set; }
        public string deviceIDSelectControl { get; set; }
        public string deviceIDSelectTonos { get; set; }
        public string deviceIDUnique { get; set; }
        /// <summary>
        /// Comma-separated sound keys rebuilt by setTonos through addStringTonos; empty when no
        /// sound box is checked.
        /// </summary>
        public string string_tonos_value = "";
        /// <summary>
        /// Comma-separated notification rules rebuilt by setNotific through addRuleToSelector.
        /// </summary>
        public string ruleCreatorString = "";
        /// <summary>
        /// Holds "pin" or "finger", set by whichever switch was last turned on.
        /// </summary>
        public string switch_selected { get; set; }
        public config()
        {
            // Must run first, because the named controls used below (LabelVersion and the
            // checkboxes) are created by it.
            InitializeComponent();

            // The version string comes from the platform's IgetVersion implementation resolved
            // through DependencyService.
            LabelVersion.Text = "CalviNix Version: " + DependencyService.Get<Calvinix.Interface.IgetVersion> ().GetVersion ();
            // The eleven notification checkboxes start disabled, so the user cannot change them
            // until other code enables them.
            disableCheked ();
            getPermissions();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            LabelVersion.Text = "CalviNix Version: " + DependencyService.Get<Calvinix.Interface.IgetVersion>().GetVersion();
            using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
            {
                // Only the first row is read, so the table is assumed to hold at least one row; an
                // empty list makes stacklist[0] throw ArgumentOutOfRangeException.
                List<ConfigTable> stacklist = connection.QueryConfigTable();

                // AutoLogin and LoginPin are stored as text and parsed case-insensitively as
                // "True"/"False"; other text throws FormatException. When the value changes,
                // setting IsToggled raises the matching OnChanged handler, which writes the value
                // back.
                SwitchSession.IsToggled = Boolean.Parse(stacklist[0].AutoLogin);
                SwitchPIN.IsToggled = Boolean.Parse(stacklist[0].LoginPin);
                // When this changes the switch, SwitchFinger_OnChanged runs and may check
                // fingerprint hardware or show the PIN view during loading.
                SwitchFinger.IsToggled = Calvinix.ConfigTableModel.SwitchFinger;
                // This text is overwritten a few lines below from
                // ConfigTableModel.orderEventDetail.
                pickerOrderEvent.Text = "Desde el evento mas reciente";
                selected_opt.Text = stacklist[0].CantEvent.ToString();
                selected_opt_time.Text = stacklist[0].SecondsRefresh.ToString();

                // Stored code 0 means ascending and 1 descending; any other value leaves the label
                // as set in the XAML.
                if (stacklist[0].AsceDesce == 0)
                {
                    picker_ascedesce.Text = "Ascendente";
                }
                else if (stacklist[0].AsceDesce == 1) {
                    picker_ascedesce.Text = "Descendente";
                }

                // OrderMode 0 groups by vehicle and 1 by notification type, matching the values
                // written by groupPicker_SelectedIndexChanged.
                if (stacklist[0].OrderMode == 0){
                    groupPicker.Text = "Vehiculo";
                }else if(stacklist[0].OrderMode == 1){
                    groupPicker.Text = "Tipo de notificacion";
                }

                //Actualizar evento
                isIngresed = true;
                // orderEventDetail is in-memory only: 0 shows oldest first and any other value,
                // including the default set elsewhere, shows newest first.
                if (Calvinix.ConfigTableModel.orderEventDetail == 0)
                {
                    pickerOrderEvent.Text = "Desde el evento mas antiguo";
                }
                else
                {
                    pickerOrderEvent.Text = "Desde el evento mas reciente";
                }
            }

            //Obtener lista actualizada
            if(constant.DeviceList.Count > 0){
                // The refresh runs only when a device list already exists; the reply is fetched
                // with the stored user, account, password and token.
                RestClient restClient = new RestClient();
                Consult_event consultEvent = await restClient.getGroupEvent<Consult_event>(constant.userID, constant.accountID, constant.pass, constant.token);
                // A null reply, for example after a failed request, leaves constant.DeviceList as
                // it was.
                if (consultEvent != null){
                    List<DeviceList> tstDevices = new List<DeviceList>();
                    // The new list takes the server reply's vehicles and replaces
                    // constant.DeviceList, which the pickers of this page read.
                    for (int i = 0; i < consultEvent.DeviceList.Count; i++){
                        tstDevices.Add(new DeviceList
                        {
                            Device = consultEvent.DeviceList[i].Device,
                            Device_desc = consultEvent.DeviceList[i].Device_desc,
                            NumberDev = consultEvent.DeviceList[i].NumberDev,
                            TableName = consultEvent.DeviceList[i].TableName,
                            Install = consultEvent.DeviceList[i].Install,
                            Expires = consultEvent.DeviceList[i].Expires
                        });
                    }
                    // Replaced as a whole after the loop, so readers see either the old list or
                    // the complete new one.
                    constant.DeviceList = tstDevices;
                }
            }

            //Obtener los tonos desde el serv
            valida_tonos_group();


        }
        private void TextCell_Tapped(object sender, EventArgs e)
        {
            // The PIN screen receives the current switch state, so it can tell whether the PIN
            // option is on.
            Navigation.PushAsync(new SetPIN(SwitchPIN.IsToggled));
        }

        private void newPasswordView_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new newPasswordView());
        }

        private void newpassword_Tapped(object sender, EventArgs e)
        {
            // Runs on the UI thread because DisplayAlert must be called there after the awaited
            // network request.
            Device.BeginInvokeOnMainThread(async () =>
            {
                RestClient restClient = new RestClient();
                // Requests a reset for the stored user mail; a null result is treated as a
                // connection failure below.
                reset_password reset = await restClient.password_reset<reset_password>(constant.mail);

                if (reset != null)
                {
                    string validacion_email = reset.email;
                    // A null email, like an empty one, takes the error branch.
                    if (!string.IsNullOrEmpty(validacion_email))
                    {
                        await DisplayAlert("", "Se ha enviado a su correo: " + validacion_email + " las instrucciones para seguir con el cambio de la contraseña.", "OK");

                    }
                    else
                    {
                        await DisplayAlert("Cambio de contraseña", "Ocurrio un error al solicitar el cambio de contraseña. Para más información puede comunicarse con nosotros al número: 0990000000, o escribirnos al correo: info@empresa.example", "OK");

                    }
                }
                else
                {
                    await DisplayAlert("", "Ocurrio un error de conexión, intente nuevamente", "OK");
                }
            });
        }

        /// <summary>
        /// Both states store the toggle as "True" or "False" for the current account, the same
        /// strings OnAppearing parses back.
        /// </summary>
        void SwitchSession_OnChanged(object sender, ToggledEventArgs e)
        {
            if (e.Value == true){
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.AutoSessionConfigTable(e.Value.ToString(), constant.accountID);
                }
            }else if (e.Value == false){
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.AutoSessionConfigTable(e.Value.ToString(), constant.accountID);
                }
            }
        }
        void SwitchPIN_OnChanged(object sender, ToggledEventArgs e)
        {
            // Turning the switch on shows the PIN entry view when no PIN exists; if one exists,
            // the "True" value is passed to DelLoginPIN for this account.
            if (e.Value == true)
            {
                switch_selected = "pin";
                if (Calvinix.ConfigTableModel.PinDefined == false)
                    {
                    //Mostrar vista para PIN
                    view_setpin.IsVisible = true;
                }else{
                        using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                        {
                            connection.DelLoginPIN(e.Value.ToString(), constant.accountID);
                    }

                }
                
                
                
            }
            else if (e.Value == false)
            {
                // Turning the switch off passes "False" to DelLoginPIN, hides the PIN view and
                // clears PinDefined, so turning it on again asks for a new PIN.
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.DelLoginPIN(e.Value.ToString(), constant.accountID);
                }

                //Ocultar vista para PIN
                view_setpin.IsVisible = false;
                Calvinix.ConfigTableModel.PinDefined = false;

            }
        }

        async void picker_ascedesce_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The sheet returns the chosen text, "Cancelar" for the cancel button, or null when
            // dismissed; both non-choices are ignored.
            var simpleActionSheet = await DisplayActionSheet("Orden de notificaciones", "Cancelar", null, new string[]
            {
                "Ascendente",
                "Descendente"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                // Ascending is stored as 0 and descending as 1, the codes OnAppearing maps back to
                // labels.
                if (simpleActionSheet.Equals("Ascendente"))
                {
                    picker_ascedesce.Text = "Ascendente";
                    //update
                    using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                    {
                        connection.setAsceDesce(0, constant.accountID);
                    }
                }
                else if (simpleActionSheet.Equals("Descendente"))
                {
                    picker_ascedesce.Text = "Descendente";
                    //update
                    using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                    {
                        connection.setAsceDesce(1, constant.accountID);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as picker_ascedesce_SelectedIndexChanged; both store the same codes.
        /// </summary>
        async void picker_ascedesce_SelectedIndexChanged_Label(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Orden de notificaciones", "Cancelar", null, new string[]
            {
                "Ascendente",
                "Descendente"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                if (simpleActionSheet.Equals("Ascendente"))
                {
                    picker_ascedesce.Text = "Ascendente";
                    //update
                    using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                    {
                        connection.setAsceDesce(0, constant.accountID);
                    }
                }
                else if (simpleActionSheet.Equals("Descendente"))
                {
                    picker_ascedesce.Text = "Descendente";
                    //update
                    using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                    {
                        connection.setAsceDesce(1, constant.accountID);
                    }
                }
            }
        }

        async void Picker_cantEvent_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Every option is a plain integer, so Int32.Parse below succeeds for any chosen entry.
            var simpleActionSheet = await DisplayActionSheet("Cantidad de eventos", "Cancelar", null, new string[]
            {"50",
                "100",
                "200",
                "300",
                "400",
                "600",
                "700",
                "800",
                "900",
                "1000"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                // The label shows the choice at once; the number is then stored as CantEvent,
                // which OnAppearing displays.
                selected_opt.Text = simpleActionSheet;
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.setCantEvent(Int32.Parse(simpleActionSheet), constant.accountID);
                }
            }
        }

        /// <summary>
        /// Same flow as Picker_cantEvent_SelectedIndexChanged, writing the same CantEvent value.
        /// </summary>
        async void Picker_cantEvent_SelectedIndexChanged_Label(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Cantidad de eventos", "Cancelar", null, new string[]
            {"50",
                "100",
                "200",
                "300",
                "400",
                "600",
                "700",
                "800",
                "900",
                "1000"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                selected_opt.Text = simpleActionSheet;
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.setCantEvent(Int32.Parse(simpleActionSheet), constant.accountID);
                }
            }
        }

        async void Picker_cantTime_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Tiempo Actualizacion", "Cancelar", null, new string[]
            {

                                "60 Segundos",
                                 "75 Segundos",
                                 "90 Segundos",
                                 "105 Segundos",
                                 "120 Segundos",
                                 "135 Segundos",
                                 "150 Segundos",
                                 "165 Segundos",
                                 "180 Segundos"
            });

            // Collects only the digits of the chosen text, so "105 Segundos" becomes "105" and is
            // stored as 105 seconds.
            string strResult = string.Empty;
            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                selected_opt_time.Text = simpleActionSheet;

                // Each digit is appended in order, so multi-digit values keep their order: "60
                // Segundos" gives "6", then "60".
                for (int i = 0; i < simpleActionSheet.Length; i++)
                {
                    if (Char.IsDigit(simpleActionSheet[i]))
                        strResult += simpleActionSheet[i];
                }

                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.setSecondsRefresh(constant.accountID, Int32.Parse(strResult));
                }
            }
        }

        /// <summary>
        /// Same flow as Picker_cantTime_SelectedIndexChanged, storing the same SecondsRefresh
        /// value.
        /// </summary>
        async void Picker_cantTime_SelectedIndexChanged_Label(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Tiempo Actualizacion", "Cancelar", null, new string[]
            {

                                "60 Segundos",
                                 "75 Segundos",
                                 "90 Segundos",
                                 "105 Segundos",
                                 "120 Segundos",
                                 "135 Segundos",
                                 "150 Segundos",
                                 "165 Segundos",
                                 "180 Segundos"
            });

            string strResult = string.Empty;
            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                selected_opt_time.Text = simpleActionSheet;

                for (int i = 0; i < simpleActionSheet.Length; i++)
                {
                    if (Char.IsDigit(simpleActionSheet[i]))
                        strResult += simpleActionSheet[i];
                }

                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    connection.setSecondsRefresh(constant.accountID, Int32.Parse(strResult));
                }
            }
        }

        /// <summary>
        /// Grouping by type first makes sure every message type has a row in the notification-type
        /// list, then stores OrderMode 1. Grouping by vehicle only stores OrderMode 0.
        /// </summary>
        async void groupPicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Agrupar por", "Cancelar", null, new string[]{
                "Vehiculo",
                "Tipo de notificacion"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar"){
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn()){
                    // "Tipo" is tested before "Vehiculo"; the two options share no keyword, so
                    // exactly one branch matches a real choice.
                    if (simpleActionSheet.Contains("Tipo")){
                        //update orderMode 1  
                        groupPicker.Text = "Tipo de notificacion";
                        //Obtener los eventos
                        List<ListMessageTable> currentMessages = connection.getListMessage();
                        //Obtener la lista de chats
                        List<ListNotiTNTable> tstNotifi = connection.QueryNotifiTN();
                        // With no stored messages no rows are added, but OrderMode is still set to
                        // 1 after this block.
                        if (currentMessages != null){
                            //Recorro lista de mensajes
                            foreach (ListMessageTable message in currentMessages){
                                int typeNoti = message.Type;
                                // The message's numeric type is turned into the title that
                                // identifies its row, so messages of the same type share one row.
                                string thisType = new RefreshList().GetStringType(message.Type);
                                if (tstNotifi != null){
                                    bool createType = true;
                                    //Recorro la lista de notificaciones
                                    foreach (ListNotiTNTable noti in tstNotifi){
                                        // Any existing row whose TitleChat equals this title
                                        // blocks creation; the loop keeps scanning but the outcome
                                        // is the same.
                                        if (noti.TitleChat.Equals(thisType)){
                                            createType = false;
                                        }
                                    }
                                    if (createType){
                                        // A new type row starts with a zero count and the text
                                        // "false" for badges; its description comes from the
                                        // numeric type.
                                        ListNotiTNTable dati = new ListNotiTNTable
                                        {
                                            TitleChat = thisType,
                                            Count = 0,
                                            Badges = "false",
                                            PhoneNumber = new RefreshList().getNotiTypeDescripcion(typeNoti)
                                        };
                                        connection.addNewItemListTN(dati);
                                        // The list is re-read after each insert, so a later
                                        // message of the same type finds the new row. Example:
                                        // types A, A, B on an empty table add two rows, A and B.
                                        tstNotifi.Clear();
                                        tstNotifi = connection.QueryNotifiTN();
                                    }
                                }
                                else{
                                    // When the query gave null there is nothing to compare
                                    // against, so a row is added directly and the list is re-read,
                                    // letting later messages take the comparison branch.
                                    ListNotiTNTable dati = new ListNotiTNTable
                                    {
                                        TitleChat = thisType,
                                        Count = 0,
                                        Badges = "false",
                                        PhoneNumber = new RefreshList().getNotiTypeDescripcion(typeNoti)
                                    };
                                    connection.addNewItemListTN(dati);
                                    tstNotifi = connection.QueryNotifiTN();
                                }
                            }
                        }
                        // Saved after the rows exist, so a reader that sees OrderMode 1 also finds
                        // the type rows.
                        connection.setOderMode(1, constant.accountID);
                    }
                    else if(simpleActionSheet.Contains("Vehiculo")){//update orderMode 0 
                        groupPicker.Text = "Vehiculo";
                        connection.setOderMode(0, constant.accountID);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as groupPicker_SelectedIndexChanged: it fills missing type rows and stores the
        /// same OrderMode codes.
        /// </summary>
        async void groupPicker_SelectedIndexChanged_Label(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Agrupar por", "Cancelar", null, new string[]{
                "Vehiculo",
                "Tipo de notificacion"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                using (Calvinix.Interface.LocalCrudCnn connection = new Calvinix.Interface.LocalCrudCnn())
                {
                    if (simpleActionSheet.Contains("Tipo"))
                    {
                        //update orderMode 1  
                        groupPicker.Text = "Tipo de notificacion";
                        //Obtener los eventos
                        List<ListMessageTable> currentMessages = connection.getListMessage();
                        //Obtener la lista de chats
                        List<ListNotiTNTable> tstNotifi = connection.QueryNotifiTN();
                        if (currentMessages != null)
                        {
                            //Recorro lista de mensajes
                            foreach (ListMessageTable message in currentMessages)
                            {
                                int typeNoti = message.Type;
                                string thisType = new RefreshList().GetStringType(message.Type);
                                if (tstNotifi != null)
                                {
                                    bool createType = true;
                                    //Recorro la lista de notificaciones
                                    foreach (ListNotiTNTable noti in tstNotifi)
                                    {
                                        if (noti.TitleChat.Equals(thisType))
                                        {
                                            createType = false;
                                        }
                                    }
                                    if (createType)
                                    {
                                        ListNotiTNTable dati = new ListNotiTNTable
                                        {
                                            TitleChat = thisType,
                                            Count = 0,
                                            Badges = "false",
                                            PhoneNumber = new RefreshList().getNotiTypeDescripcion(typeNoti)
                                        };
                                        connection.addNewItemListTN(dati);
                                        tstNotifi.Clear();
                                        tstNotifi = connection.QueryNotifiTN();
                                    }
                                }
                                else
                                {
                                    ListNotiTNTable dati = new ListNotiTNTable
                                    {
                                        TitleChat = thisType,
                                        Count = 0,
                                        Badges = "false",
                                        PhoneNumber = new RefreshList().getNotiTypeDescripcion(typeNoti)
                                    };
                                    connection.addNewItemListTN(dati);
                                    tstNotifi = connection.QueryNotifiTN();
                                }
                            }
                        }
                        connection.setOderMode(1, constant.accountID);
                    }
                    else if (simpleActionSheet.Contains("Vehiculo"))
                    {//update orderMode 0 
                        groupPicker.Text = "Vehiculo";
                        connection.setOderMode(0, constant.accountID);
                    }
                }
            }
        }

        /// <summary>
        /// Only the static ConfigTableModel.orderEventDetail changes here (0 oldest, 1 newest); the
        /// choice is not written to the local table by this code.
        /// </summary>
        async void PickerOrderEvent_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Ordenar:", "Cancelar", null, new string[]{
                "Desde el evento mas antiguo",
                "Desde el evento mas reciente"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                if (simpleActionSheet.Contains("antiguo"))
                {
                    pickerOrderEvent.Text = "Desde el evento mas antiguo";
                    ConfigTableModel.orderEventDetail = 0;
                }
               else if (simpleActionSheet.Contains("reciente"))
                        {
                    pickerOrderEvent.Text = "Desde el evento mas reciente";
                    ConfigTableModel.orderEventDetail = 1;
                        }
            }
        }

        /// <summary>
        /// Same flow as PickerOrderEvent_SelectedIndexChanged, setting the same static value.
        /// </summary>
        async void PickerOrderEvent_SelectedIndexChanged_Label(object sender, System.EventArgs e)
        {
            var simpleActionSheet = await DisplayActionSheet("Ordenar:", "Cancelar", null, new string[]{
                "Desde el evento mas antiguo",
                "Desde el evento mas reciente"
            });

            if (simpleActionSheet != null && simpleActionSheet != "Cancelar")
            {
                if (simpleActionSheet.Contains("antiguo"))
                {
                    pickerOrderEvent.Text = "Desde el evento mas antiguo";
                    ConfigTableModel.orderEventDetail = 0;
                }
                else if (simpleActionSheet.Contains("reciente"))
                {
                    pickerOrderEvent.Text = "Desde el evento mas reciente";
                    ConfigTableModel.orderEventDetail = 1;
                }
            }
        }

        async void SwitchFinger_OnChanged(object sender, ToggledEventArgs e)
        {
            if (e.Value == true){
                switch_selected = "finger";
                // Passing true to IsAvailableAsync lets devices with alternative authentication
                // count as available.
                bool isAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);
                if (isAvailable == true){
                    // Fingerprint login also needs a PIN, so the PIN entry view is shown when none
                    // is defined yet.
                    if (Calvinix.ConfigTableModel.PinDefined == false)
                    {
                        //Mostrar vista para PIN
                        view_setpin.IsVisible = true;
                    }
                  Calvinix.ConfigTableModel.SwitchFinger = true;  
                }else{
                    await DisplayAlert("Alerta", "Su dispositivo no cuenta con lector de huella o no es compatible", "Ok");
                    // Turning the switch off here raises this handler again with false, which
                    // clears ConfigTableModel.SwitchFinger and hides the PIN view.
                    SwitchFinger.IsToggled = false;
                }
            }else{
                // Turning fingerprint off hides the PIN view but leaves PinDefined and the stored
                // PIN setting as they are.
                Calvinix.ConfigTableModel.SwitchFinger = false;
                 //Ocultar vista para PIN
                view_setpin.IsVisible = false;
                
            }
        }

        async void SwitchNotify_OnChanged(object sender, ToggledEventArgs e)
        {
            // Only turning notifications off shows a prompt, a sheet with "Si" as its option and
            // "No" as cancel; turning them on does nothing here.
            if (e.Value == false){
                var answer = await DisplayActionSheet("Alerta. Seguro quiere dejar de recibir notificaciones?", "No", null, new string[]{
                    "Si"
                });
            }
           
        }


        //Check Configuracion
        private void Bloqueo_Desbloqueo_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
        private void Grua_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
        private void Batt_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }

        private void Geozone_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
        private void power_cout_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
        private void Notifi_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
        private void panico_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }
        private void EncendidoChange_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }

        private void velocidad_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The speed entry is editable only while the speed rule is checked; unchecking also
            // clears it, so checking again starts from an empty value.
            SpeedKM.IsEnabled = velocidad.IsChecked;
            if(velocidad.IsChecked == false){
                SpeedKM.Text = string.Empty;
            }
        }

        private void off_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }

        private async void cmd_frontera_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        // Confirmation is asked only when checking and a device is selected; unchecking, or
        // checking with no device, passes through unchanged.
        if (cmd_frontera.IsChecked && !string.IsNullOrEmpty(deviceIDSelect))
                {
                    var answer = await DisplayAlert("Bloqueo automatico en Frontera", "Al seleccionar esta opcion el sistema envia un bloqueo automatico al vehiculo cuando entre a una geozona de Frontera. Recuerde que el servidor intentara enviar el bloqueo y si hay poca cobertura es probable que no acepte el comando. Le recomendamos estar pendiente de la notificacion de Bloqueo una vez que reciba la alerta por Geozona de Frontera para realizar el respectivo desbloqueo. ¿Esta seguro que desea configurar el bloqueo automatico?", "Si", "No");
                    if (answer == true){
                        cmd_frontera.IsChecked = true;

                    }
                    else{
                        // Unchecking raises this handler again, but IsChecked is now false, so no
                        // second prompt appears.
                        cmd_frontera.IsChecked = false;

                    }
                }
            }
        
        /// <summary>
        /// Builds the rule list from the checkboxes in a fixed order and always adds alarmavibrar
        /// and equipovelocidad last. Example: Grua and velocidad with "80" gives
        /// "grua,overSpeed(80),alarmavibrar,equipovelocidad"; nothing checked gives
        /// "alarmavibrar,equipovelocidad".
        /// </summary>
        public void setNotific(){
            
            // Reset first so repeated calls don't append to the previous result.
            ruleCreatorString = "";
            if (Bloqueo_Desbloqueo.IsChecked == true)
                    addRuleToSelector("bloqueo(noSMS)");
          
            if (Grua.IsChecked == true)
               addRuleToSelector("grua");

            
            if (Batt.IsChecked == true)
               addRuleToSelector("bateria");


            if (Geozone.IsChecked == true)
                addRuleToSelector("equipozone");


            
            if (power_cout.IsChecked == true)
                addRuleToSelector("poder");


            
            if (Notifi.IsChecked == true)
               addRuleToSelector("google");


            
            if (panico.IsChecked == true)
               addRuleToSelector("panico");


            
            if (EncendidoChange.IsChecked == true)
                addRuleToSelector("engineon(noSMS)");


            
            // The speed text is inserted as typed between the parentheses; an empty entry yields
            // "overSpeed()".
            if (velocidad.IsChecked == true)
                addRuleToSelector("overSpeed(" + SpeedKM.Text + ")");


            
            if (off.IsChecked == true)
                addRuleToSelector("engineoff(noSMS)");


            
            if (cmd_frontera.IsChecked == true)
                addRuleToSelector("cmdfrontera");

            addRuleToSelector("alarmavibrar");
            addRuleToSelector("equipovelocidad");

        }


        /// <summary>
        /// Rebuilds the sound list from the eight sound checkboxes in fixed order. Example:
        /// sonido_on and sonido_poder give "encendido,cortado"; none checked leaves an empty
        /// string.
        /// </summary>
        public void setTonos(){
            string_tonos_value = "";

            if (sonido_on.IsChecked == true)
                addStringTonos("encendido");

            if (sonido_off.IsChecked == true)
                addStringTonos("apagado");

            if (sonido_grua.IsChecked == true)
                addStringTonos("grua");


            if (sonido_llegada.IsChecked == true)
                addStringTonos("llegada");


            if (sonido_salida.IsChecked == true)
                addStringTonos("salida");


            if (sonido_boton.IsChecked == true)
                addStringTonos("boton");


            if (sonido_velocidad.IsChecked == true)
                addStringTonos("velocidad");


            if (sonido_poder.IsChecked == true)
                addStringTonos("cortado");


        }

        /// <summary>
        /// Checks all eight sound boxes and all_vehicles, so setTonos would then list every sound
        /// key.
        /// </summary>
        public void defaulTonos()
        {
            sonido_on.IsChecked = true;
            sonido_off.IsChecked = true;
            sonido_grua.IsChecked = true;
            sonido_llegada.IsChecked = true;
            sonido_salida.IsChecked = true;
            sonido_boton.IsChecked = true;
            sonido_velocidad.IsChecked = true;
            sonido_poder.IsChecked = true;
            all_vehicles.IsChecked = true;
        }

        /// <summary>
        /// Adds a comma only after the first item, so the result has no leading or trailing comma:
        /// "" plus "grua" gives "grua", then adding "boton" gives "grua,boton".
        /// </summary>
        public void addStringTonos(string rule)
        {
            if (string.IsNullOrEmpty(string_tonos_value))
            {
                string_tonos_value += rule;
            }
            else
            {
                string_tonos_value += "," + rule;
            }
        }

        /// <summary>
        /// Same joining rule as addStringTonos, applied to ruleCreatorString.
        /// </summary>
        public void addRuleToSelector(string rule)
        {
            if (string.IsNullOrEmpty(ruleCreatorString))
            {
                ruleCreatorString += rule;
            }
            else
            {
                ruleCreatorString += "," + rule;
            }
        }


        /// <summary>
        /// Unchecks all eleven notification boxes; unchecking velocidad also runs its handler,
        /// which disables and clears SpeedKM.
        /// </summary>
        public void cleanCheked()
        {

            Bloqueo_Desbloqueo.IsChecked = false;
            Grua.IsChecked = false;
            Batt.IsChecked = false;
            Geozone.IsChecked = false;
            power_cout.IsChecked = false;
            Notifi.IsChecked = false;
            panico.IsChecked = false;
            EncendidoChange.IsChecked = false;
            velocidad.IsChecked = false;
            off.IsChecked = false;
            cmd_frontera.IsChecked = false;

        }


        /// <summary>
        /// Disables the same eleven boxes as cleanCheked without changing their checked state or
        /// SpeedKM.
        /// </summary>
        public void disableCheked()
        {

            Bloqueo_Desbloqueo.IsEnabled = false;
            Grua.IsEnabled = false;
            Batt.IsEnabled = false;
            Geozone.IsEnabled = false;
            power_cout.IsEnabled = false;
            Notifi.IsEnabled = false;
            panico.IsEnabled = false;
            EncendidoChange.IsEnabled = false;
            velocidad.IsEnabled = false;
            off.IsEnabled = false;
            cmd_frontera.IsEnabled = false;

        }

    }
}
