/*
 * Hosts the app's side-menu master-detail page: it fills the menu list from the static
 * ListMenuItem.MenuList and opens its first entry as the detail page. Selecting any other entry
 * swaps in that entry's page inside a fresh NavigationPage. The "Salir" entry runs logout after a
 * confirmation prompt. Logout resets the local login and config rows, clears several local tables,
 * asks the server to delete the user's key and token, then makes Login the root page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals ;
using Com.OneSignal.Abstractions  ;
using Plugin.Vibrate.Abstractions  ;
using Xamarin.Forms.Xaml ;
using Calvinix.Interface  ;
using CalviNix.Model ;

namespace Calvinix
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : MasterDetailPage
    {
        /// <summary>
        /// Static fields are set once, when the Menu type is first initialized, and are shared by
        /// every Menu instance.
        /// </summary>
        public static XamarinBuilder OneSignal = LocalNotify.notifi ;
        public static IVibrate Vnotifi = LocalNotify.vibrate;

        public Menu()
        {
            InitializeComponent();
            // Hides the outer navigation bar; each detail page is wrapped in its own
            // NavigationPage instead.
            NavigationPage.SetHasNavigationBar(this, false);
            Init();
        }

        protected override void OnAppearing()
        {           
            base.OnAppearing();
        }

        private void Init()
        {
            // MenuList is static and outlives this page, so deletList runs before addMenu on every
            // construction.
            ListMenuItem ListItem = new ListMenuItem();
            ListItem.deletList();
            ListItem.addMenu();
            ListMenu.ItemsSource = ListMenuItem.MenuList;
            // Assumes addMenu left at least one entry; an empty MenuList throws here.
            Detail = new NavigationPage( ListMenuItem.MenuList  [0].Page)  ;
            this.IsPresented = false;
        }

        /// <summary>
        /// An async void event handler, so exceptions thrown after the first await are not returned
        /// to any caller.
        /// </summary>
        public async void ListMenu_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
        {
            MenuItem item = e.SelectedItem as MenuItem;
            if (item != null)
            {
                //Navegacion a Pagina de  los Item del Menu
                if (item.MenuTitle.Equals("Salir"))
                {
                    if (await DisplayAlert("", "Esta seguro que desea salir de la cuenta?", "Si", "No") == true)
                    {
                        using (LocalCrudCnn lite = new LocalCrudCnn())
                        {
                            // Reads Select[0] without a count check, so an empty login table
                            // throws.
                            List < LoginDataTable > Select = lite.QueryLoginData ();
                            // Keeps the saved account, mail, password and row id, and only flips
                            // IsLogin to "False".
                            LoginDataTable LoginTableLocal = new LoginDataTable()
                            {
                                Account = Select[0].Account,
                                Mail = Select[0].Mail,
                                Pass = Select[0].Pass,
                                IsLogin = "False",
                                IdRow = Select[0].IdRow
                            };
                            // Resets config to fixed defaults; LastFecha is today's date,
                            // formatted like 2024/03/05.
                            ConfigTable lconfigTable = new ConfigTable()
                            {
                                AccountID  = "",
                                AutoLogin = "False",
                                Pin =  1234,
                                LoginPin = "False",                             
                                Last = "grupo",
                                LastFecha =  DateTime.Now.ToString("yyyy/MM/dd"),
                                CantEvent = 100,
                                SecondsRefresh = 60,
                                AsceDesce =0,
                                OrderMode =0,
                                ShowMessage = true
                            };

                            // Each table is deleted before its row is re-inserted, so the new row
                            // is not wiped by the delete.
                            lite.DelLoginDataTable();
                            lite.InsertLoginData (LoginTableLocal);
                            lite.DelConfigTable();
                            lite.InsertConfigTable(lconfigTable);
                            lite.DelMessageAll();
                            lite.delTableNotifi();
                            lite.delTableNotifiTN();
                            lite.DelReleaseDataTable();
                          }
        
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            constant.IsUserLoggdIn = false;
                            RestClient _restClient = new RestClient();
                            // A null reply is only skipped, and the token delete and navigation
                            // still run.
                            delKey delk = await _restClient.delKey<delKey>(constant.id);
                            if (delk != null)
                            {
                                bool Result = delk.msg.Equals("Delete");

                            }
                            delKey del = await _restClient.delToken<delKey>(constant.token);
                            if (del != null)
                            {
                                bool resu = del.msg.Contains("Delete");
                            }
                            ListMenu.SelectedItem = null;
                            // Inserting Login below this page and then popping to root leaves
                            // Login as the only page on the stack.
                            Navigation.InsertPageBefore(new Login(), this);
                            await Navigation.PopToRootAsync(false);
                        });
                    }
                }
                else
                {
                    IsPresented = false;
                    Detail = new NavigationPage(item.Page);
                }
            }
        }

        public void ListMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets a second tap on the same entry raise ItemSelected again.
            ListMenu.SelectedItem = null;
        }
   
    }
}
