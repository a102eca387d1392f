/*
 * Holds one row of app settings, used both for SQLite storage and for data binding. Each public
 * property wraps a private one, and its setter stores the value and raises PropertyChanged only
 * when the value differs from the current one, so assigning the same value twice fires no event.
 * IdRow is the auto-increment primary key. AutoLogin and LoginPin are strings; App reads them from
 * the first row and treats only the exact text "True" as enabled.
 */
using System.ComponentModel;

namespace CalviNix.Model {
    public class ConfigTable : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a subscriber is attached. The name passed must match the
        /// property name exactly, or bound views will not refresh.
        /// </summary>
        protected virtual void OnPropertyChange(string propiedad) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propiedad));
            }
        }
        int idRow { get; set; }
        /// <summary>
        /// SQLite assigns this key when the row is inserted.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int IdRow {
            get { return idRow; }
            set { if (idRow != value) {
                    idRow = value; OnPropertyChange("IdRow"); } }
        }
        string accoutID { get; set; }
        public string AccountID {
            get { return accoutID; }
            set { if (accoutID != value) {
                    accoutID = value; OnPropertyChange("AccountID"); } }
        }
        string autoLogin { get; set; }
        public string AutoLogin {
            get { return autoLogin; }
            set { if (autoLogin != value) {
                    autoLogin = value; OnPropertyChange("AutoLogin"); } }
        }
        string loginPin { get; set; }
        public string LoginPin {
            get { return loginPin; }
            set { if (loginPin != value) {
                    loginPin = value; OnPropertyChange("LoginPin"); } }
        }
        /// <summary>
        /// Pin is stored as an int, so an entered PIN loses any leading zeros; for example, "0042"
        /// becomes 42.
        /// </summary>
        int pin { get; set; }
        public int Pin {
            get { return pin; }
            set { if (pin != value) {
                    pin = value; OnPropertyChange("Pin"); } }
        }
        string last{ get; set; }
        public string Last {
            get { return last; }
            set { if (last != value) {
                    last = value; OnPropertyChange("Last"); } }
        }
        string lastFecha { get; set; }
        public string LastFecha {
            get { return lastFecha; }
            set { if (lastFecha != value) {
                    lastFecha = value; OnPropertyChange("LastFecha"); } }
        }

        /// <summary>
        /// This and the other int settings below read 0 until they are set or loaded from a row.
        /// </summary>
        int cantEvent { get; set; }
        public int CantEvent {
            get { return cantEvent; }
            set { if (cantEvent != value) {
                    cantEvent = value; OnPropertyChange("CantEvent"); } }
        }

        int secondsrefresh { get; set; }
        public int SecondsRefresh {
            get { return secondsrefresh; }
            set { if (secondsrefresh != value) {
                    secondsrefresh = value; OnPropertyChange("SecondsRefresh"); } }
        }

        int asceDesce { get; set; }
        public int AsceDesce {
            get { return asceDesce; }
            set { if (asceDesce != value) {
                    asceDesce = value; OnPropertyChange("AsceDesce"); } }
        }

        int orderMode { get; set; }
        public int OrderMode {
            get { return orderMode; }
            set { if (orderMode != value) {
                    orderMode = value; OnPropertyChange("OrderMode"); } }
        }

        /// <summary>
        /// ShowMessage is the only bool setting and reads false until it is set.
        /// </summary>
        bool showMessage { get; set; }
        public bool ShowMessage {
            get { return showMessage; }
            set { if (showMessage != value) {
                    showMessage = value; OnPropertyChange("ShowMessage"); } }
        }
    }
}
