/*
 * Runs the sign-in screen. The constructor sets up OneSignal push handling, records the push user
 * id and keeps the shared connectivity flag current. The login handler posts the credentials
 * through RestClient. On success it fills the static constant session fields, rewrites the local
 * login and config rows through LocalCrudCnn, sends two follow-up requests and replaces this page
 * with AlertaView. The remaining handlers adjust the entry fields or open the help alert and the
 * password-reset and support popups.
 */
using System;
using System.Collections.Generic;
using Calvinix.Interface;
using CalviNix.Model;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvinix {
	
	
	/// <summary>
	/// Login
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage {
		
		/// <summary>
		/// Filled by the OneSignal IdsAvailable callback. If a login succeeds before that callback
		/// runs, null is copied into constant.id and into the stored login row.
		/// </summary>
		public static string id;
		
		public Login() {
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			// Each new instance of the page marks the session as signed out; only a successful
			// login in the handler below sets it back to true.
			constant.IsUserLoggdIn = false;
			LocalNotify.notifi = Com.OneSignal.OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID");
			// Notifications that arrive while the app is in the foreground are shown as system
			// notifications; EndInit completes the builder chain that StartInit began.
			LocalNotify.notifi.InFocusDisplaying(Com.OneSignal.Abstractions.OSInFocusDisplayOption.Notification).EndInit();
			Com.OneSignal.OneSignal.Current.IdsAvailable(IdsAvailable);
			LocalNotify.vibrate = Plugin.Vibrate.CrossVibrate.Current;
			Plugin.Connectivity.Abstractions.IConnectivity connect = Plugin.Connectivity.CrossConnectivity.Current;
			// Seeds the shared flag that login_button_Clicked reads; the ConnectivityChanged
			// handler keeps it current afterwards.
			constant.isConnect = connect.IsConnected;
			constant.initLogin = true;
			connect.ConnectivityChanged += Connect_ConnectivityChanged;
			// Opening a notification only sets constant.open_notif; this page does not navigate in
			// response.
			LocalNotify.notifi.HandleNotificationOpened(notificacion =>
			{
				OpenNotifi(notificacion);
			});
		}
		
		private void Connect_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e) {
			constant.isConnect = e.IsConnected;
		}
		
		private void OpenNotifi(Com.OneSignal.Abstractions.OSNotificationOpenedResult notificacion) {
			constant.open_notif = true;
		}
		
		private void IdsAvailable(string userID, string pushToken) {
			id = userID;
		}
		
		/// <summary>
		/// Reads the cached connectivity flag rather than probing the network. Empty fields stop
		/// the attempt before any request is sent.
		/// </summary>
		private async void login_button_Clicked(object sender, EventArgs e) {
			if (constant.isConnect) {
				if (string.IsNullOrEmpty(correo_txt.Text) || string.IsNullOrEmpty(password_txt.Text)) {
					await DisplayAlert("Alerta", "Tiene que completar los datos para poder ingresar", "Aceptar");
				}
				else {
					loginactivity.IsVisible = true;
					loginactivity.IsRunning = true;
					// The button stays disabled while a request runs, so repeated taps cannot
					// start parallel logins; every outcome path below re-enables it.
					login_button.IsEnabled = false;
					Device.BeginInvokeOnMainThread(async () =>
					{
						RestClient client = new RestClient();
						// Sends the trimmed email and password, the platform name, the app
						// version, the device model and the OS version. A null reply is handled
						// the same way as rejected credentials.
						resultAPI login = await client.postLoginNewFormat<resultAPI>(correo_txt.Text.Trim(), password_txt.Text.Trim(), Device.RuntimePlatform, DependencyService.Get<IgetVersion>().GetVersion(), DeviceInfo.Model, DeviceInfo.VersionString);
						if (login != null) {
							string error = login.error;
							// Only these three exact spellings count as success. For example,
							// "True", "False " or "fALSE" all lead to the invalid-credentials
							// alert.
							if (error.Equals("False") 
										|| error.Equals("FALSE") 
										|| error.Equals("false")) {
								constant.id = id;
								constant.userID = login.userID;
								constant.accountID = login.accountID;
								constant.pass = login.password;
								constant.mail = correo_txt.Text;
								constant.token = login.token;
								constant.IsUserLoggdIn = true;
								constant.mapCharged = false;
								constant.PositionVisible = false;
								ConfigTableModel.orderEventDetail = 1;
								// IsLogin is always saved as "False" here, and the password is
								// taken untrimmed from the entry.
								LoginDataTable data = new LoginDataTable() {
									Account = login.accountID,
									UserID = login.userID,
									Mail = correo_txt.Text,
									Pass = password_txt.Text,
									Token = login.token,
									IsLogin = "False",
									ID = id
								};
								// Default settings for the account. LastFecha uses the device's
								// local date, for example "2024/03/05" with the yyyy/MM/dd
								// pattern.
								ConfigTable config = new ConfigTable() {
									AccountID = login.accountID,
									AutoLogin = "True",
									Pin = 1234,
									LoginPin = "False",
									Last = "grupo",
									LastFecha = DateTime.Now.ToString("yyyy/MM/dd"),
									CantEvent = 100,
									SecondsRefresh = 60,
									AsceDesce = 0,
									OrderMode = 0,
									ShowMessage = true
								};
								using (LocalCrudCnn cnn = new LocalCrudCnn()) {
									// Handles four cases: no result, no stored row, a stored row
									// for another email, and a stored row for the same email.
									List<LoginDataTable> list = cnn.QueryLoginData();
									if (list != null) {
										if (list.Count > 0) {
											// Case-sensitive comparison of the raw text, so
											// "User@x" and "user@x" count as different users.
											if (!correo_txt.Text.Equals(list[0].Mail)) {
												// The cached message list is rebuilt only when the
												// notification-list table is empty. The messages are
												// read before DelMessageAll so they are not lost,
												// then each one is reinserted with its Type
												// recomputed from its text.
												List<ListNotiTNTable> notify = cnn.QueryNotifiTN();
												if (notify.Count == 0) {
													cnn.addnewList();
													List<ListMessageTable> msgCache = cnn.getListMessage();
													cnn.DelMessageAll();
													if (msgCache.Count > 0) {
														for (int i = 0; i < msgCache.Count; i++) {
															ListMessageTable msg = new ListMessageTable();
															msg.IdNotifi = msgCache[i].IdNotifi;
															msg.IsIncoming = msgCache[i].IsIncoming;
															msg.MessageText = msgCache[i].MessageText;
															msg.Origin = msgCache[i].Origin;
															msg.TimeMessage = msgCache[i].TimeMessage;
															msg.Type = new RefreshList().getTypeEvent(msgCache[i].MessageText);
															cnn.InsertMessageListNotify(msg);
														}
													}
												}
												// For a different user, the login and config rows
												// are cleared and replaced, and the renewal notes
												// and release data are deleted too.
												cnn.DelLoginDataTable();
												cnn.DelConfigTable();
												cnn.InsertLoginData(data);
												cnn.InsertConfigTable(config);
												cnn.DeleteNotesRenovacion();
												cnn.DelReleaseDataTable();
											}
											else {
												List<ListNotiTNTable> notify = cnn.QueryNotifiTN();
												if (notify.Count == 0) {
													cnn.addnewList();
													List<ListMessageTable> msgCache = cnn.getListMessage();
													cnn.DelMessageAll();
													if (msgCache.Count > 0) {
														for (int i = 0; i < msgCache.Count; i++) {
															ListMessageTable msg = new ListMessageTable();
															msg.IdNotifi = msgCache[i].IdNotifi;
															msg.IsIncoming = msgCache[i].IsIncoming;
															msg.MessageText = msgCache[i].MessageText;
															msg.Origin = msgCache[i].Origin;
															msg.TimeMessage = msgCache[i].TimeMessage;
															msg.Type = new RefreshList().getTypeEvent(msgCache[i].MessageText);
															cnn.InsertMessageListNotify(msg);
														}
													}
												}
												// For the same user, the rows are deleted and
												// inserted in the same way, but each delete is
												// immediately followed by its insert.
												cnn.DelLoginDataTable();
												cnn.InsertLoginData(data);
												cnn.DelConfigTable();
												cnn.InsertConfigTable(config);
												cnn.DeleteNotesRenovacion();
												cnn.DelReleaseDataTable();
											}
										}
										else {
											List<ListNotiTNTable> notify = cnn.QueryNotifiTN();
											if (notify.Count == 0) {
												cnn.addnewList();
												List<ListMessageTable> msgCache = cnn.getListMessage();
												cnn.DelMessageAll();
												if (msgCache.Count > 0) {
													for (int i = 0; i < msgCache.Count; i++) {
														ListMessageTable msg = new ListMessageTable();
														msg.IdNotifi = msgCache[i].IdNotifi;
														msg.IsIncoming = msgCache[i].IsIncoming;
														msg.MessageText = msgCache[i].MessageText;
														msg.Origin = msgCache[i].Origin;
														msg.TimeMessage = msgCache[i].TimeMessage;
														msg.Type = new RefreshList().getTypeEvent(msgCache[i].MessageText);
														cnn.InsertMessageListNotify(msg);
													}
												}
											}
											// No stored row exists, so the new rows are only
											// inserted and nothing is deleted.
											cnn.InsertLoginData(data);
											cnn.InsertConfigTable(config);
										}
									}
									else {
										// No result came back, so this handles the case the same
										// way as an empty table.
										List<ListNotiTNTable> notify = cnn.QueryNotifiTN();
										if (notify.Count == 0) {
											cnn.addnewList();
											List<ListMessageTable> msgCache = cnn.getListMessage();
											cnn.DelMessageAll();
											if (msgCache.Count > 0) {
												for (int i = 0; i < msgCache.Count; i++) {
													ListMessageTable msg = new ListMessageTable();
													msg.IdNotifi = msgCache[i].IdNotifi;
													msg.IsIncoming = msgCache[i].IsIncoming;
													msg.MessageText = msgCache[i].MessageText;
													msg.Origin = msgCache[i].Origin;
													msg.TimeMessage = msgCache[i].TimeMessage;
													msg.Type = new RefreshList().getTypeEvent(msgCache[i].MessageText);
													cnn.InsertMessageListNotify(msg);
												}
											}
										}
										cnn.InsertLoginData(data);
										cnn.InsertConfigTable(config);
									}
								}
								// The busy UI is reset before the follow-up requests, so the
								// button is usable while those requests are awaited.
								login_button.IsEnabled = true;
								loginactivity.IsVisible = false;
								loginactivity.IsRunning = false;
								Analytics.TrackEvent(string.Format("Nuevo inicio de sesion: Cuenta: {0} Usuario: {1} ", constant.accountID, constant.userID));
								await client.sendMailSession<setInstaMesaje>(constant.accountID, constant.userID);
								await client.AlertaPushLogin<setInstaMesaje>(constant.accountID, constant.userID, DeviceInfo.Model);
								// AlertaView is inserted beneath this page and then this page is
								// popped, so AlertaView becomes the current page and the login
								// page leaves the stack.
								Navigation.InsertPageBefore(new AlertaView(), this);
								await Navigation.PopAsync();
							}
							else {
								await DisplayAlert("Alerta", "Correo o Contraseña invalida, Porfavor verifique!", "Aceptar");
								// Only the email field is cleared; the password entry keeps its
								// text.
								correo_txt.Text = "";
								login_button.IsEnabled = true;
								loginactivity.IsVisible = false;
								loginactivity.IsRunning = false;
							}
						}
						else {
							await DisplayAlert("Alerta", "Correo o Contraseña invalida, Porfavor verifique!", "Aceptar");
							correo_txt.Text = "";
							login_button.IsEnabled = true;
							loginactivity.IsVisible = false;
							loginactivity.IsRunning = false;
						}
					});
				}
			}
			else {
				await DisplayAlert("Alerta", "Verifique su connecion a internet", "OK");
				login_button.IsEnabled = true;
				loginactivity.IsVisible = false;
				loginactivity.IsRunning = false;
			}
		}
		
		private void Onfocus_Correo(object sender, FocusEventArgs e) {
			// The placeholder is cleared on focus, and no handler on this page restores it.
			correo_txt.Placeholder = "";
			correo_txt.Focus();
		}
		
		private void OnFocus_password(object sender, FocusEventArgs e) {
			password_txt.Placeholder = "";
			password_txt.Focus();
		}
		
		/// <summary>
		/// toggle password visibility
		/// </summary>
		public void ShowPass(object sender, EventArgs args) {
			// Flips between masked and plain text; refocusing the entry keeps it active for
			// typing.
			password_txt.IsPassword = !password_txt.IsPassword;
			password_txt.Focus();
		}
		
		private void Help_Clicked_1(object sender, EventArgs e) {
			DisplayAlert("", "Esta aplicacion, es para uso exclusivo de usuarios de CalviNix. Si no tiene credenciales para entrar, llamar a 0990000000 o enviar un correo a info@soporte.example", "Salir");
		}
		
		private async void OnForgotPassword(object sender, EventArgs e) {
			// Opens the popup with animation on top of the current page instead of pushing a
			// navigation page.
			await PopupNavigation.PushAsync(new Calvinix.View.Login.Pass_reset(), true);
		}
		
		private async void OnSupport(object sender, EventArgs e) {
			await PopupNavigation.PushAsync(new Calvinix.View.OnSupportModal(), true);
		}
	}
}
