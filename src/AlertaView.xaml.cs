/*
 * Shows a Xamarin.Forms page that explains in-app notifications and lists the signed-in user's
 * vehicles with their SMS numbers, loaded through RestClient each time the page appears. The
 * static data list is shared with updateNoti: OnAppearing refills it, and updateNoti empties it
 * once the server accepts the change. Accepting rewrites the stored login row, starts updateNoti
 * and swaps this page for Menu. Cancelling wipes the local tables and swaps this page for Login.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Calvinix.Interface;

namespace Calvinix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaView : ContentPage
    {

        /// <summary>
        /// Static, so rows survive across instances of this page; OnAppearing empties it before
        /// adding the signed-in user's vehicles.
        /// </summary>
        public static List<dataNumberShow> data = new List<dataNumberShow>();
        /// <summary>
        /// Overwritten only when getNumber returns a number list; when it doesn't, it keeps
        /// whatever an earlier visit stored.
        /// </summary>
        public static List<string> imeis { get; set; }
        public AlertaView()
        {
            InitializeComponent();
            label_info.Text = "Para acceder a los beneficios de la aplicación de CalviNix es necesario aceptar lo siguiente: " +
                "\n- Todas notificaciones serán entregadas a través de la aplicación de CalviNix " +
                "\n-Las únicas notificaciones  que continuarán siendo entregadas por SMS son poder cortado y boton panico. " +
                "\n- Avisos entregados por email no serán afectados." +
                " \n-Los beneficios de recibir los avisos por la aplicación es que no hay limite diario y los avisos están organizados por vehiculo con la opción de ordenarlos en forma descendente o ascendente. " +
                "\n-Recuerde que para recibir las notificaciones por la aplicación es necesario tener conexión a internet (WiFi o datos móviles). " +
                "\n\n Estos son los vehículos asociados a su usuario:";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The loading work runs as a main-thread callback, so the spinner, the list and
            // ItemsSource are all touched from the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                activity.IsEnabled = true;
                activity.IsRunning = true;
                AlertaView.data.Clear();
                RestClient client = new RestClient();
                numberChange getImeis = await client.getNumber<numberChange>(constant.accountID,constant.userID);
                // Per-user IMEIs take priority; only when that lookup returns nothing does the
                // page fall back to every vehicle on the account.
                if (getImeis != null && getImeis.number != null)
                {
                    imeis = getImeis.number;
                    dataImei dataNumber;
                    // Requests go out one at a time, each awaited before the next, and IMEIs whose
                    // lookup returns null are left out of the list.
                    for (int i = 0; i < imeis.Count; i++)
                    {
                        dataNumber = await client.getDataNumber<dataImei>(constant.accountID, imeis[i]);
                        if (dataNumber != null)
                        {
                            // Null SMS fields concatenate as empty strings, so SMS1 "a", SMS2 null
                            // and SMS3 "c" display as "a /  / c".
                            AlertaView.data.Add(new dataNumberShow {imei = imeis[i], Descript = dataNumber.description, Number = dataNumber.SMS1+ " / "+ dataNumber.SMS2 + " / "+ dataNumber.SMS3});
                        }
                    }
                }
                else
                {
                    vehicleAll all = await client.getVehicleAll<vehicleAll>(constant.accountID);
                    if (all != null && all.data != null && all.data.Count > -1)
                    {
                        List<Datum> getVehicle = all.data;
                        for (int i = 0; i < getVehicle.Count; i++)
                        {
                            AlertaView.data.Add(new dataNumberShow { imei = getVehicle[i].uniqueID, Descript = getVehicle[i].description, Number = getVehicle[i].SMS1 + " / " + getVehicle[i].SMS2 + " / " + getVehicle[i].SMS3 });
                        }
                    }
                }
                // ItemsSource is assigned only after loading finishes, so the view receives the
                // completed list.
                list_number.ItemsSource = data;
                activity.IsEnabled = false;
                activity.IsRunning = false;
            });
        }

        private async void Aceptar_Clicked(object sender, EventArgs e)
        {
            LoginDataTable newLogin = new LoginDataTable
            {
                Account = constant.accountID,
                UserID = constant.userID,
                Mail = constant.mail,
                Pass = constant.pass,
                Token = constant.token,
                IsLogin = "True",
                ID = constant.id
            };
            using (LocalCrudCnn Hbd = new LocalCrudCnn())
            {
                var consul_reslt = Hbd.QueryLoginData();
                // The row is replaced only if one already exists; with no stored row, nothing is
                // inserted.
                if (consul_reslt != null && consul_reslt.Count > 0)
                {
                    Hbd.DelLoginDataTable();
                    Hbd.InsertLoginData(newLogin);
                }
            }
            // updateNoti is async void and isn't awaited, so navigation goes ahead while its
            // request is still running.
            updateNoti();
            // Inserting the target page below this one and then popping replaces this page, so
            // Back can't return here.
            Navigation.InsertPageBefore(new Menu(), this);
            await Navigation.PopAsync(false);
        }

        private void Cancelar_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Clears the stored login, config, message and both notification tables before
                // returning to Login.
                using (LocalCrudCnn Hbd = new LocalCrudCnn())
                {
                    Hbd.QueryLoginData();
                    Hbd.DelLoginDataTable();
                    Hbd.DelConfigTable();
                    Hbd.DelMessageAll();
                    Hbd.delTableNotifi();
                    Hbd.delTableNotifiTN();
                }

                Navigation.InsertPageBefore(new Login(), this);
                await Navigation.PopAsync(true);
            });
        }

        private async void updateNoti()
        {
            RestClient client = new RestClient();
            setInstaMesaje accept = await client.setIntamensaje<setInstaMesaje>(constant.accountID);
            if(accept!=null)
            {
                // Clearing happens only after setIntamensaje returns a non-null result; on null,
                // the list is kept.
                if(AlertaView.data != null && AlertaView.data.Count > 0)
                {
                    AlertaView.data.Clear();
                }
            }
        }
    }
}
