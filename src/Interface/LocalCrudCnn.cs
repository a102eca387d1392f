/*
 * Wraps one SQLite connection to the app's local database and exposes fixed SQL commands for login
 * data, notification lists, messages, configuration, release notes and renewal notes. The
 * constructor gets the folder from the platform ILocalDB service and opens CalviNixDB.db3 there.
 * It then makes sure all seven tables exist, so any method can run right after construction.
 * Values are bound as parameters, and several methods turn numbers or flags into text first. The
 * instance owns the connection until Dispose, so callers create one, run their commands and
 * dispose it.
 */
using Calvinix.Interface;
using CalviNix.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace Calvinix.Interface
{
    internal class LocalCrudCnn : IDisposable
    {
        /// <summary>
        /// Opened by the constructor and shared by every method of this instance; only Dispose
        /// releases it.
        /// </summary>
        SQLiteConnection cnn;

        /// <summary>
        /// Needs an ILocalDB implementation registered with DependencyService, since its directorio
        /// supplies the folder for the database file.
        /// </summary>
        public LocalCrudCnn()
        {
            //Propiedad
            ILocalDB DirDB = Xamarin.Forms.DependencyService.Get<ILocalDB>();

            //Directorio y propiedades de la BD
            cnn = new SQLiteConnection(Path.Combine(DirDB.directorio, "CalviNixDB.db3"));

            // sqlite-net's CreateTable creates a table only when it is missing, so running these
            // on every construction keeps existing rows, and each later command can assume its
            // table is present.
            cnn.CreateTable<LoginDataTable>();
            cnn.CreateTable<ListNotiTable>();
            cnn.CreateTable<ListNotiTNTable>();
            cnn.CreateTable<ListMessageTable>();
            cnn.CreateTable<CalviNix.Model.ConfigTable>();
            cnn.CreateTable<NotesReleaseTable>();
            cnn.CreateTable<NotesRenovacion>();

        }
        /// <summary>
        /// Releases the connection this instance opened in its constructor.
        /// </summary>
        public void Dispose()
        {
            cnn.Dispose();
        }

        #region LoginDataTable
        public void InsertLoginData(LoginDataTable modelo)
        {
            cnn.Insert(modelo);
        }

        /// <summary>
        /// Update finds the row by the model's primary key, so the model must carry the key of an
        /// existing row.
        /// </summary>
        public void UpdateLoginData(LoginDataTable modelo)
        {
            cnn.Update(modelo);
        }

        /// <summary>
        /// Sets IsLogin to the given text on every row whose User equals mail; for example, opcion
        /// "False" stores the text False for that user.
        /// </summary>
        public void UpdateLoginDataState(string opcion, string mail)
        {
            cnn.Execute("UPDATE LoginDataTable SET IsLogin = ? WHERE User = ?", opcion, mail);
        }



        /// <summary>
        /// No WHERE clause, so every stored login row is removed.
        /// </summary>
        public void DelLoginDataTable()
        {
            cnn.Execute("DELETE FROM LoginDataTable");
        }

        /// <summary>
        /// Matches on UserID rather than User, unlike UpdateLoginDataState; every row with that ID
        /// gets the new Pass.
        /// </summary>
        public void changePassword(string userID, string pass)
        {
            cnn.Execute("UPDATE LoginDataTable SET Pass = ? WHERE UserID = ?", pass, userID);
        }

        /// <summary>
        /// Returns all rows; an empty table gives an empty list.
        /// </summary>
        public List<LoginDataTable> QueryLoginData()
        {

            return cnn.Query<LoginDataTable>("Select * FROM LoginDataTable");


        }
        #endregion

   

        #region ListNotiTable
        public void InsertListNotifi(ListNotiTable modelo)
        {
            cnn.Insert(modelo);
        }
        /// <summary>
        /// Writes to ListNotiTNTable, not ListNotiTable, matching rows by TitleChat; count is bound
        /// as text, so 5 becomes "5".
        /// </summary>
        public void UpdateBadgesTN(string Campo, int count, string badges)
        {
            cnn.Execute("UPDATE ListNotiTNTable SET Count = ?, Badges = ? WHERE TitleChat = ?", count.ToString(), badges, Campo);
          
        }
        /// <summary>
        /// Matched by the model's primary key, as with the other model-based updates.
        /// </summary>
        public void UpdateListNotifi(ListNotiTable modelo)
        {
            cnn.Update(modelo);
        }

        public void DelListNotifi(ListNotiTable modelo)
        {
            cnn.Delete(modelo);
        }

        /// <summary>
        /// Removes every ListNotiTable row with that chat title; rows with other titles stay.
        /// </summary>
        public void CleanListNotiTable(string titlechat)
        {
            cnn.Execute("DELETE FROM ListNotiTable WHERE TitleChat = ?", titlechat);

        }
        /// <summary>
        /// Same statement as UpdateBadgesTN, but against ListNotiTable; for example, count 0 and
        /// badges "false" reset a title's badge fields.
        /// </summary>
        public void UpdateListNotiBadges(string title, int count, string badges)
        {
            cnn.Execute("UPDATE ListNotiTable SET Count = ?, Badges = ? WHERE TitleChat = ?", count.ToString(), badges, title);
        }

        /// <summary>
        /// Returns the category rows seeded by addnewList plus any rows added through
        /// addNewItemListTN.
        /// </summary>
        public List<ListNotiTNTable> QueryNotifiTN()
        {
            return cnn.Query<ListNotiTNTable>("SELECT * FROM ListNotiTNTable");
        }

        public void addNewItemListTN(ListNotiTNTable model)
        {
            cnn.Insert(model);
        }

        /// <summary>
        /// Seeds eleven fixed notification categories, each with Badges "false", Count 0 and a
        /// descriptive sentence stored in PhoneNumber. TitleChat is the value the badge updates
        /// match on. Nothing here checks for rows already present; delTableNotifiTN empties the
        /// table.
        /// </summary>
        public void addnewList()
        {
            ListNotiTNTable one_model = new ListNotiTNTable();
            one_model.TitleChat = "Encendido/Apago de Vehiculo";
            one_model.Badges = "false";
            one_model.Count = 0;
            one_model.PhoneNumber = "Eventos de ignicion de sus vehiculos";

            ListNotiTNTable two_model = new ListNotiTNTable();
            two_model.TitleChat = "Bloqueo/Desbloqueo de Motor";
            two_model.Badges = "false";
            two_model.Count = 0;
            two_model.PhoneNumber = "Eventos de bloqueo o desbloqueo de ignicion";


            ListNotiTNTable three_model = new ListNotiTNTable();
            three_model.TitleChat = "Cerradura/Apertura de Puertas";
            three_model.Badges = "false";
            three_model.Count = 0;
            three_model.PhoneNumber = "Eventos de Comandos para aperturar o cerrar puerta";


            ListNotiTNTable four_model = new ListNotiTNTable();
            four_model.TitleChat = "Llegada/Salida de Geozona";
            four_model.Badges = "false";
            four_model.Count = 0;
            four_model.PhoneNumber = "Evento de llegada o salida de una Zona especifica ya marcada";

            ListNotiTNTable five_model = new ListNotiTNTable();
            five_model.TitleChat = "Boton Panico";
            five_model.Badges = "false";
            five_model.Count = 0;
            five_model.PhoneNumber = "Eventos de alerta emergente";

            ListNotiTNTable six_model = new ListNotiTNTable();
            six_model.TitleChat = "Exceso de velocidad";
            six_model.Badges = "false";
            six_model.Count = 0;
            six_model.PhoneNumber = "Evento cuando un vehiculo sobre pasa la velocidad maxima permitida";

            ListNotiTNTable seven_model = new ListNotiTNTable();
            seven_model.TitleChat = "Bateria Baja";
            seven_model.Badges = "false";
            seven_model.Count = 0;
            seven_model.PhoneNumber = "Evento cuando el dispositivo tiene un nivel de bateria bajo";

            ListNotiTNTable eigth_model = new ListNotiTNTable();
            eigth_model.TitleChat = "Poder Cortado";
            eigth_model.Badges = "false";
            eigth_model.Count = 0;
            eigth_model.PhoneNumber = "Evento generado cuando se desconecta el dispositivo o la bateria del vehiculo";

            ListNotiTNTable nine_model = new ListNotiTNTable();
            nine_model.TitleChat = "Notificar";
            nine_model.Badges = "false";
            nine_model.Count = 0;
            nine_model.PhoneNumber = "Evento que retorna el dispositivo con su ubicacion al llamar al dispositivo";

            ListNotiTNTable ten_model = new ListNotiTNTable();
            ten_model.TitleChat = "Avisos Generales";
            ten_model.Badges = "false";
            ten_model.Count = 0;
            ten_model.PhoneNumber = "Avisos generales o alertas por inicio de sesion";

            ListNotiTNTable eleven_model = new ListNotiTNTable();
            eleven_model.TitleChat = "Movimiento Bloqueado";
            eleven_model.Badges = "false";
            eleven_model.Count = 0;
            eleven_model.PhoneNumber = "Alerta que se emite cuando el vehiculo esta bloqueado y esta en movimiento";


            

            cnn.Insert(one_model);
            cnn.Insert(two_model);
            cnn.Insert(three_model);
            cnn.Insert(four_model);
            cnn.Insert(five_model);

          
            cnn.Insert(six_model);
            cnn.Insert(seven_model);
            cnn.Insert(eigth_model);
            cnn.Insert(nine_model);
           
            cnn.Insert(ten_model);
            cnn.Insert(eleven_model);

        }

        /// <summary>
        /// Empties the category table, for example before addnewList seeds it again.
        /// </summary>
        public void delTableNotifiTN()
        {
            cnn.Execute("DELETE FROM ListNotiTNTable");
        }
        /// <summary>
        /// Empties ListNotiTable for every title; CleanListNotiTable removes only one title's rows.
        /// </summary>
        public void delTableNotifi()
        {
            cnn.Execute("DELETE FROM ListNotiTable");
        }
        public List<ListNotiTable> QueryListNotifi()
        {
            return cnn.Query<ListNotiTable>("SELECT * FROM ListNotiTable");
        }

        #endregion

        #region ListMessageTable
        /// <summary>
        /// Loads every message row and returns true if at least one has IsIncoming set. The loop
        /// keeps scanning after a hit, and an empty table gives false.
        /// </summary>
        public bool isThereMessage()
        {
            bool isthere = false;

            List<ListMessageTable> list_messa = cnn.Table<ListMessageTable>().ToList();

            for (int i = 0; i < list_messa.Count; i++)
            {
                if (list_messa[i].IsIncoming)
                {
                    isthere = true;
                }
            }



            return isthere;
        }
        /// <summary>
        /// Reads the whole table through the typed Table API rather than raw SQL.
        /// </summary>
        public List<ListMessageTable> getListMessage()
        {
            return cnn.Table<ListMessageTable>().ToList(); ;
        }
        /// <summary>
        /// Removes every message row regardless of idNotifi or Type.
        /// </summary>
        public void DelMessageAll()
        {
            cnn.Execute("DELETE FROM ListMessageTable");
        }
        public void InsertMessageListNotify(ListMessageTable modelo)
        {
            cnn.Insert(modelo);
        }

        public void UpdateMessageListNotify(ListMessageTable modelo)
        {
            cnn.Update(modelo);
        }

        public void DelMessageListNotify(ListMessageTable modelo)
        {
            cnn.Delete(modelo);
        }

        /// <summary>
        /// Removes every message whose idNotifi equals idChat.
        /// </summary>
        public void delChatListNotify(string idChat)
        {
            cnn.Execute("DELETE FROM ListMessageTable WHERE idNotifi = ?", idChat);

        }

        /// <summary>
        /// Uses the same idNotifi filter as delChatListNotify, but returns the rows instead of
        /// deleting them.
        /// </summary>
        public List<ListMessageTable> QueryMessageListNotify(string idChat)
        {

            return cnn.Query<ListMessageTable>("SELECT * FROM ListMessageTable WHERE idNotifi = ?", idChat);
        }

        /// <summary>
        /// Stores the text 'false' in IsIncoming for every message whose idNotifi equals titlechat.
        /// </summary>
        public void UpdateViewMessage(string titlechat)
        {
            cnn.Execute("UPDATE ListMessageTable SET IsIncoming = 'false' WHERE idNotifi = ?", titlechat);

        }
        /// <summary>
        /// Same change keyed on Type; typeAlert is bound as text, so 3 is sent as "3".
        /// </summary>
        public void UpdateViewMessageTN(int typeAlert)
        {
            cnn.Execute("UPDATE ListMessageTable SET IsIncoming = 'false' WHERE Type = ?", typeAlert.ToString());

        }

        /// <summary>
        /// Narrowest of the three view updates: it touches only rows with that UniqueId.
        /// </summary>
        public void UpdateViewMessageId(string uniqueid)
        {
            cnn.Execute("UPDATE ListMessageTable SET IsIncoming = 'false' WHERE UniqueId = ?", uniqueid);

        }

        /// <summary>
        /// type is bound as text, as in delMessageType and UpdateViewMessageTN.
        /// </summary>
        public List<ListMessageTable> QueryMessageListNT(int type)
        {

            return cnn.Query<ListMessageTable>("SELECT * FROM ListMessageTable WHERE Type = ?", type.ToString());

        }

        /// <summary>
        /// Binds the bool true as the IsIncoming parameter.
        /// </summary>
        public List<ListMessageTable> QueryVerifiTrue()
        {

            return cnn.Query<ListMessageTable>("SELECT * FROM ListMessageTable WHERE IsIncoming = ?", true);

        }

        public void delMessageType(int type)
        {
            cnn.Execute("DELETE FROM ListMessageTable WHERE Type = ?", type.ToString());
        }

        #endregion

        #region ConfigTable
        public void InsertConfigTable(CalviNix.Model.ConfigTable modelo)
        {
            cnn.Insert(modelo);
        }

        /// <summary>
        /// Generic setter. campo names the column and is wrapped in double quotes, with any inner
        /// quote doubled, so the name stays one quoted identifier; null becomes an empty name.
        /// valor is bound as a parameter. There is no WHERE clause, so every ConfigTable row gets
        /// the value; for example, campo Last and valor X set Last to X on all rows.
        /// </summary>
        public void UpdateConfigTable(string campo, string valor)
        {
            cnn.Execute("UPDATE ConfigTable SET \"" + (campo ?? string.Empty).Replace("\"", "\"\"") + "\" = ?", valor);
        }
        /// <summary>
        /// Unfiltered, so it changes all rows; setOderMode limits the same change to one AccountID.
        /// </summary>
        public void UpdateConfigTableOrderMode(int valor)
        {
            cnn.Execute("UPDATE ConfigTable SET OrderMode = ?", valor.ToString());
        }
        public List<CalviNix.Model.ConfigTable> QueryConfigTable()
        {
            return cnn.Query<CalviNix.Model.ConfigTable>("SELECT * FROM ConfigTable");
        }
        /// <summary>
        /// bool.ToString gives "True" or "False", and that text is what ShowMessage receives.
        /// </summary>
        public void UpdateStateMessage(bool opcion, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET ShowMessage = ? WHERE AccountID = ?", opcion.ToString(), accountID);
        }
        public void DelConfigTable()
        {
            cnn.Execute("DELETE FROM ConfigTable");
        }

        /// <summary>
        /// Updates rather than deletes: sets LoginPin to opcion for the given account.
        /// </summary>
        public void DelLoginPIN(string opcion, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET LoginPin = ? WHERE AccountID = ?", opcion, accountID);
        }

        public void AutoSessionConfigTable(string opcion, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET AutoLogin = ? WHERE AccountID = ?", opcion, accountID);
        }

        /// <summary>
        /// Sets both columns in one statement, PIN as text and LoginPin as "True"; for example,
        /// 1234 stores "1234".
        /// </summary>
        public void SetPINConfigTable(int PIN, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET Pin = ?, LoginPin = ? WHERE AccountID = ?", PIN.ToString(), "True", accountID);

        }
        public void SetVehicleQueryConfigTable(string last, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET Last = ? WHERE AccountID = ?", last, accountID);
        }

        public void SetFetchQueryConfigTable(string fetch, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET LastFecha = ? WHERE AccountID = ?", fetch, accountID);
        }
        /// <summary>
        /// Parameter order is accountID, then seconds, the reverse of the neighbouring setters;
        /// seconds is bound as text.
        /// </summary>
        public void setSecondsRefresh(string accountID, int seconds)
        {
            cnn.Execute("UPDATE ConfigTable SET SecondsRefresh = ? WHERE AccountID = ?", seconds.ToString(), accountID);
        }
        /// <summary>
        /// cant is bound as text and applied only to that account's rows.
        /// </summary>
        public void setCantEvent(int cant, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET CantEvent = ? WHERE AccountID = ?", cant.ToString(), accountID);
        }
        public void setAsceDesce(int value, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET AsceDesce = ? WHERE AccountID = ?", value.ToString(), accountID);
        }
        public void setOderMode(int value, string accountID)
        {
            cnn.Execute("UPDATE ConfigTable SET OrderMode = ? WHERE AccountID = ?", value.ToString(), accountID);
        }
        #endregion

       

   

 

        #region NotesReleaseTable
        public void InsertReleaseData(NotesReleaseTable modelo)
        {
            cnn.Insert(modelo);
        }

        /// <summary>
        /// Sets View_release only on rows whose AccountID matches.
        /// </summary>
        public void UpdateReleaseData(string view_release, string accountID)
        {
            cnn.Execute("UPDATE NotesReleaseTable SET View_release = ? WHERE AccountID = ?", view_release, accountID);
        }

        /// <summary>
        /// Sets Version only on rows whose AccountID matches.
        /// </summary>
        public void UpdateReleaseDataVersion(string version_release, string accountID)
        {
            cnn.Execute("UPDATE NotesReleaseTable SET Version = ? WHERE AccountID = ?", version_release, accountID);
        }

        public void DelReleaseDataTable()
        {
            cnn.Execute("DELETE FROM NotesReleaseTable");
        }

        public List<NotesReleaseTable> QueryReleaseData()
        {

            return cnn.Query<NotesReleaseTable>("Select * FROM NotesReleaseTable");

        }
        #endregion
        #region NotesRenovacion
        public void InsertNotesRenovacion(NotesRenovacion modelo)
        {
            cnn.Insert(modelo);
        }

        /// <summary>
        /// No WHERE clause, so FechaVista changes on every NotesRenovacion row.
        /// </summary>
        public void UpdateNotesRenovacion(string fechaVista)
        {
            cnn.Execute("UPDATE NotesRenovacion SET FechaVista = ?", fechaVista);
        }

        public List<NotesRenovacion> QueryNotesRenovacion()
        {

            return cnn.Query<NotesRenovacion>("Select * FROM NotesRenovacion");

        }
        
        /// <summary>
        /// Empties the table; QueryNotesRenovacion then returns an empty list.
        /// </summary>
        public void DeleteNotesRenovacion()
        {
            cnn.Execute("DELETE FROM NotesRenovacion");
        }
        #endregion


    }
}
