/*
 * Row types for the local SQLite store that also serve as bindable objects. Each class marks IdRow
 * as its auto-incremented primary key. Every column sits behind a property that raises
 * PropertyChanged only when the value actually changes. The classes keep chat messages, two
 * chat-list tables, saved login data, release-notes state and a renewal date. ListNotiTable holds
 * per-vehicle chats and ListNotiTNTable holds per-event-type chats, as RefreshList fills them.
 * Several boolean-like values are stored as text: Badges holds "true" or "false" and IsLogin is a
 * string.
 */
using System;
using System.ComponentModel;

namespace Calvinix
{
    /// <summary>
    /// One stored chat message. IsIncoming, Type and Origin describe the message, and TimeMessage
    /// is an int rather than a date, so whatever time encoding writers use must fit in an int.
    /// </summary>
    public class ListMessageTable : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a binding or other listener subscribes; OnPropertyChange checks for that
        /// before raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name. Bindings match that name as text,
        /// so it must equal the property name exactly; a misspelt name updates nothing and raises
        /// no error. Being protected virtual, it can be overridden by a subclass.
        /// </summary>
        protected virtual void OnPropertyChange(string propiedad)
        {
            // An event with no subscribers is null, so invoking it without this check would throw
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propiedad));
            }
        }

        /// <summary>
        /// Backing field for IdRow; only the public property carries the key attributes.
        /// </summary>
        int idRow;
        /// <summary>
        /// sqlite-net treats this property as the table key and generates its value on insert.
        /// Callers such as RefreshList create rows with IdRow left at its default of 0.
        /// </summary>
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int IdRow
        {
            get { return idRow; }
            set
            {
                // Comparing first means that assigning the same value again raises nothing. For
                // example, setting IdRow to 5 twice notifies once.
                if (idRow != value)
                {
                    idRow = value;
                    OnPropertyChange("IdRow");
                }
            }
        }

        string idNotifi;
        public string IdNotifi
        {
            get { return idNotifi; }
            set
            {
                // For strings, != compares content, not reference, so an equal string built
                // elsewhere does not trigger a notification.
                if (idNotifi != value)
                {
                    idNotifi = value;
                    OnPropertyChange("IdNotifi");
                }
            }
        }

        string messageText;
        public string MessageText
        {
            get { return messageText; }
            set
            {
                if (messageText != value)
                {
                    messageText = value;
                    OnPropertyChange("MessageText");
                }
            }
        }

        bool isIncoming;
        public bool IsIncoming
        {
            get { return isIncoming; }
            set
            {
                if (isIncoming != value)
                {
                    isIncoming = value;
                    OnPropertyChange("IsIncoming");
                }
            }
        }       

		/// <summary>
		/// TimeMessage is a plain int; the class defines no unit, so readers and writers must agree
		/// on one.
		/// </summary>
		int timeMessage;
		public int TimeMessage
		{
			get { return timeMessage; }
			set
			{
				if (timeMessage != value)
				{
					timeMessage = value;
					OnPropertyChange("TimeMessage");
				}
			}
		}

		int type;
        public int Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    OnPropertyChange("Type");
                }
            }
        }


        string origin;
        public string Origin
        {
            get { return origin; }
            set
            {
                if (origin != value)
                {
                    origin = value;
                    OnPropertyChange("Origin");
                }
            }
        }


        string numbernotifi;
        public string NumberNotifi
        {
            get { return numbernotifi; }
            set
            {
                if (numbernotifi != value)
                {
                    numbernotifi = value;
                    OnPropertyChange("NumberNotifi");
                }
            }
        }

        string uniqueId;
        public string UniqueId
        {
            get { return uniqueId; }
            set
            {
                if (uniqueId != value)
                {
                    uniqueId = value;
                    OnPropertyChange("UniqueId");
                }
            }
        }

    }



    /// <summary>
    /// One per-vehicle chat entry. RefreshList.loadVehiclesNotify inserts these with Count 0 and
    /// Badges "false". addBadges and delBadges pass the new count and flag, keyed by title, to the
    /// database handle.
    /// </summary>
    public class ListNotiTable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChange(string propiedad)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propiedad));
            }
        }

        int idRow;
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int IdRow
        {
            get { return idRow; }
            set
            {
                if (idRow != value)
                {
                    idRow = value;
                    OnPropertyChange("IdRow");
                }
            }
        }
        /// <summary>
        /// RefreshList finds chats by exact TitleChat. The table itself does not make titles
        /// unique; only IdRow is a key.
        /// </summary>
        string titleChat;
        public string TitleChat
        {
            get { return titleChat; }
            set
            {
                if (titleChat != value)
                {
                    titleChat = value;
                    OnPropertyChange("TitleChat");
                }
            }
        }

        /// <summary>
        /// For these rows, the value comes from the text after '=' in each entry of
        /// loadVehiclesNotify's input string.
        /// </summary>
        string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                if (phoneNumber != value)
                {
                    phoneNumber = value;
                    OnPropertyChange("PhoneNumber");
                }
            }
        }

        /// <summary>
        /// The unread counter is an int here, while the in-memory ChatList.Count that RefreshList
        /// keeps beside it is a string, so values pass through int.Parse and ToString on the way.
        /// </summary>
        int count;
        public int Count
        {
            get { return count; }
            set
            {
                if (count != value)
                {
                    count = value;
                    OnPropertyChange("Count");
                }
            }
        }

        /// <summary>
        /// Stored as text. RefreshList writes "true" or "false" here rather than using a bool
        /// column.
        /// </summary>
        string badges;
        public string Badges
        {
            get { return badges; }
            set
            {
                if (badges != value)
                {
                    badges = value;
                    OnPropertyChange("Badges");
                }
            }
        }

    }


    /// <summary>
    /// Same columns as ListNotiTable, used for notification-type chats. addBadgesTN inserts one row
    /// the first time each type from 0 to 9 is seen, with Count 1, Badges "true" and the
    /// GetStringType title.
    /// </summary>
    public class ListNotiTNTable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChange(string propiedad)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propiedad));
            }
        }

        int idRow;
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int IdRow
        {
            get { return idRow; }
            set
            {
                if (idRow != value)
                {
                    idRow = value;
                    OnPropertyChange("IdRow");
                }
            }
        }
        string titleChat;
        public string TitleChat
        {
            get { return titleChat; }
            set
            {
                if (titleChat != value)
                {
                    titleChat = value;
                    OnPropertyChange("TitleChat");
                }
            }
        }

        /// <summary>
        /// For these rows PhoneNumber holds the event type's description sentence, not a phone
        /// number.
        /// </summary>
        string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                if (phoneNumber != value)
                {
                    phoneNumber = value;
                    OnPropertyChange("PhoneNumber");
                }
            }
        }

        /// <summary>
        /// addBadgesTN passes the summed count to UpdateBadgesTN, and delBadgesTN passes 0.
        /// </summary>
        int count;
        public int Count
        {
            get { return count; }
            set
            {
                if (count != value)
                {
                    count = value;
                    OnPropertyChange("Count");
                }
            }
        }

        string badges;
        public string Badges
        {
            get { return badges; }
            set
            {
                if (badges != value)
                {
                    badges = value;
                    OnPropertyChange("Badges");
                }
            }
        }

    }




    /// <summary>
    /// Saved login state. Account, UserID, Mail, Pass, Token and ID are plain strings, and IsLogin
    /// is text rather than a bool.
    /// </summary>
    public class LoginDataTable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChange(string propiedad)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propiedad));
            }
        }

        int idRow;
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int IdRow
        {
            get { return idRow; }
            set
            {
                if (idRow != value)
                {
                    idRow = value;
                    OnPropertyChange("IdRow");
                }
            }
        }

        string account;
        public string Account
        {
            get { return account; }
            set
            {
                if (account != value)
                {
                    account = value;
                    OnPropertyChange("Account");
                }
            }
        }

        string userID;
        public string UserID
        {
            get { return userID; }
            set
            {
                if (userID != value)
                {
                    userID = value;
                    OnPropertyChange("UserID");
                }
            }
        }

        string mail;
        public string Mail
        {
            get { return mail; }
            set
            {
                if (mail != value)
                {
                    mail = value;
                    OnPropertyChange("Mail");
                }
            }
        }

        string pass;
        public string Pass
        {
            get { return pass; }
            set
            {
                if (pass != value)
                {
                    pass = value;
                    OnPropertyChange("Pass");
                }
            }
        }

        string token;
        public string Token
        {
            get { return token; }
            set
            {
                if (token != value)
                {
                    token = value;
                    OnPropertyChange("Token");
                }
            }
        }

        /// <summary>
        /// The class places no limit on IsLogin's values, so every reader must compare it against
        /// the exact text that writers store.
        /// </summary>
        string isLogin;
        public string IsLogin
        {
            get { return isLogin; }
            set
            {
                if (isLogin != value)
                {
                    isLogin = value;
                    OnPropertyChange("IsLogin");
                }
            }
        }

        string id;
        public string ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChange("ID");
                }
            }
        }


        /// <summary>
        /// The public property keeps its leading underscore and is announced as "_verificacion".
        /// Renaming it also renames the stored column under sqlite-net's default mapping, and the
        /// string in the setter must be changed to match.
        /// </summary>
        bool verificacion;
        public bool _verificacion
        {
            get { return verificacion; }
            set
            {
                if (verificacion != value)
                {
                    verificacion = value;
                    OnPropertyChange("_verificacion");
                }
            }
        }


    }

    /// <summary>
    /// Release-notes state per account. Version, View_release and AccountID are strings, so
    /// versions order as text unless parsed; for example, "1.10" sorts before "1.9".
    /// </summary>
    public class NotesReleaseTable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChange(string propiedad)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propiedad));
            }
        }

        int idRow;
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int IdRow
        {
            get { return idRow; }
            set
            {
                if (idRow != value)
                {
                    idRow = value;
                    OnPropertyChange("IdRow");
                }
            }
        }


        string version;
        public string Version
        {
            get { return version; }
            set
            {
                if (version != value)
                {
                    version = value;
                    OnPropertyChange("Version");
                }
            }
        }

        string view_release;
        public string View_release
        {
            get { return view_release; }
            set
            {
                if (view_release != value)
                {
                    view_release = value;
                    OnPropertyChange("View_release");
                }
            }
        }

        string accountID;
        public string AccountID
        {
            get { return accountID; }
            set
            {
                if (accountID != value)
                {
                    accountID = value;
                    OnPropertyChange("AccountID");
                }
            }
        }

    }


    /// <summary>
    /// Besides the key, holds a single string column, FechaVista, so any date it records is kept as
    /// text.
    /// </summary>
    public class NotesRenovacion : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChange(string propiedad)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propiedad));
            }
        }
        int idRow;
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int IdRow
        {
            get { return idRow; }
            set
            {
                if (idRow != value)
                {
                    idRow = value;
                    OnPropertyChange("IdRow");
                }
            }
        }


        string fechaVista;
        public string FechaVista
        {
            get { return fechaVista; }
            set
            {
                if (fechaVista != value)
                {
                    fechaVista = value;
                    OnPropertyChange("FechaVista");
                }
            }
        }

    }
}
