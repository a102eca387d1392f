/*
 * Keeps two in-memory chat lists in step with the local tables through LocalCrudCnn:
 * ListaChat.chatlist for vehicle chats and ListaChatTN.chatlist for event-type chats. The badge
 * methods find an entry by exact TitleChat and replace it with a new ChatList, which makes the
 * ObservableCollection raise a Replace change for bound views. They then pass the same count and
 * flag to the database handle. Event types run from 0 to 10. getTypeEvent maps message text to a
 * number, GetStringType maps it back to the chat title, and getNotiTypeDescripcion maps it to the
 * subtitle, so title lookups depend on these three staying consistent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Calvinix.Interface;
using Xamarin.Forms;

namespace Calvinix
{
    public class RefreshList
    {
        /// <summary>
        /// Static, so one device list is shared by every RefreshList instance across the process.
        /// </summary>
        public static List<DeviceList> DeviceList { get; set; }

        /// <summary>
        /// Updates the unread badge of every vehicle chat titled title. A viewState of "0" raises
        /// the count by one; any other viewState sets it to 0 and clears the badge. For example,
        /// Count "2" with viewState "0" becomes "3" with a badge, while with viewState "1" it
        /// becomes "0" with none. A title that is not in the list changes nothing.
        /// </summary>
        public void addBadges(string title, string phoneNumber, string viewState)
        {
            ObservableCollection<ChatList> ListaNotify = ListaChat.chatlist;
            if (ListaNotify.Count > 0)
            {
                for (int i = 0; i < ListaNotify.Count; i++)
                {
                    if (ListaNotify[i].TitleChat.Equals(title))
                    {
                        int value = 0;
                        if (viewState == "0")
                        {
                            // int.Parse throws if Count is not an integer string. Every Count this
                            // class assigns is numeric: value.ToString(), "0" or "1".
                            value = int.Parse(ListaNotify[i].Count) + 1;
                        }
                        var _Title = ListaNotify[i].TitleChat;
                        var _Number = ListaNotify[i].NumberPhone;
                        // Assigning through the indexer makes the ObservableCollection raise a
                        // Replace notification for bound views. TitleChat and NumberPhone are
                        // copied across because the new object starts empty.
                        ListaNotify[i] = new ChatList() { TitleChat = _Title, NumberPhone = _Number, Count = value.ToString(), badges = ((value > 0) ? true : false) };
                        // A handle is opened and disposed for each matching entry.
                        using (LocalCrudCnn dbHandle = new LocalCrudCnn())
                        {
                            dbHandle.UpdateListNotiBadges(title, value, (value > 0) ? "true" : "false");
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Clears the badge and resets Count to "0" for every vehicle chat titled title, both in
        /// memory and through UpdateListNotiBadges.
        /// </summary>
        public void delBadges(string title)
        {
            ObservableCollection<ChatList> ListaNotify = ListaChat.chatlist;
            for (int i = 0; i < ListaNotify.Count; i++)
            {
                if (ListaNotify[i].TitleChat.Equals(title))
                {
                    var _Title = ListaNotify[i].TitleChat;
                    var _Number = ListaNotify[i].NumberPhone;
                    ListaNotify[i] = new ChatList() { TitleChat = _Title, NumberPhone = _Number, Count = "0", badges = false };
                    using (LocalCrudCnn dbHandle = new LocalCrudCnn())
                    {
                        dbHandle.UpdateListNotiBadges(title, 0, "false");
                    }
                };
            }
        }
        /// <summary>
        /// Removes vehicle chats titled title from the in-memory list only; no database call is
        /// made here.
        /// </summary>
        public void delItemChat(string title)
        {
            ObservableCollection<ChatList> ListaNotify = ListaChat.chatlist;
            for (int i = 0; i < ListaNotify.Count; i++)
            {
                if (ListaNotify[i].TitleChat.Equals(title))
                {
                    ListaNotify.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds count unread items to the event-type chat for type. The title comes from
        /// GetStringType, so types 0 to 9 get their own titles and any other value uses "Movimiento
        /// Bloqueado". An existing entry's Count grows by count (for example, "4" plus 3 gives "7")
        /// and its badge turns on. When no entry has that title, types 0 to 9 get a new table row
        /// and a new list entry, both starting at Count 1 whatever count was passed.
        /// </summary>
        public void addBadgesTN(int type, int count)
        {
            // Stays true unless an existing entry matches; after the loop it decides whether a new
            // row and entry are created.
            bool isNew = true;
            var TitleChat = GetStringType(type);
            ObservableCollection<ChatList> ListaNotify = ListaChatTN.chatlist;
           
           
                // One handle serves both the update path and the insert path.
                using (LocalCrudCnn dbHandle = new LocalCrudCnn())
                {
                    for (int i = 0; i < ListaNotify.Count; i++)
                    {
                        if (ListaNotify[i].TitleChat.Equals(TitleChat))
                        {
                            isNew = false;
                            int value = int.Parse(ListaNotify[i].Count) + count;
                            // The initializer reads ListaNotify[i] before the assignment replaces
                            // it, so the old title and NumberPhone carry over.
                            ListaNotify[i] = new ChatList()
                            {
                                TitleChat = ListaNotify[i].TitleChat,
                                badges = true,
                                Count = value.ToString(),
                                NumberPhone = ListaNotify[i].NumberPhone
                            };
                            dbHandle.UpdateBadgesTN(TitleChat, value, "true");

                        };
                    }
                    // Each branch builds the row for one type, and each title literal equals
                    // GetStringType(type). If a literal stopped matching, the next call would fail
                    // to find the entry and would add another.
                    if (isNew == true)
                    {
                        if (type==0)
                        {
                        // The stored PhoneNumber sentences are written inline here and use
                        // accents. For type 5 the wording also differs from
                        // getNotiTypeDescripcion, which supplies the in-memory entry's subtitle.
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Encendido/Apago de Vehiculo",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Eventos de ignición de sus vehículos"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==1)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Bloqueo/Desbloqueo de Motor",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Eventos de bloqueo o desbloqueo de ignición"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==2)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Cerradura/Apertura de Puertas",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Eventos de Comandos para aperturar o cerrar puerta"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==3)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Llegada/Salida de Geozona",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Evento de llegada o salida de una Zona específica ya marcada"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==4)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Boton Panico",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Eventos de alerta emergente"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==5)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Exceso de velocidad",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Evento cuando un vehículo pasa la velocidad máxima permitida"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==6)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Bateria Baja",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Evento cuando el dispositivo tiene un nivel de bateria bajo"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==7)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Poder Cortado",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Evento generado cuando se desconecta el dispositivo o la bateria del vehículo"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==8)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Notificar",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Evento que retorna el dispositivo con su ubicación al llamar al dispositivo"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        if (type==9)
                        {
                        ListNotiTNTable value = new ListNotiTNTable()
                        {
                            TitleChat = "Avisos Generales",
                            Badges = "true",
                            Count = 1,
                            PhoneNumber = "Avisos generales o alertas por inicio de sesion"
                        };
                        dbHandle.addNewItemListTN(value);
                        }
                        // A type of 10 or above matches none of the branches above and fails this
                        // test, so it creates neither a table row nor a list entry.
                        if (type < 10)
                        {
                            ListaNotify.Add(new ChatList() { TitleChat = TitleChat, badges = true, Count = "1", NumberPhone = getNotiTypeDescripcion(type) });
                        }
                    }
                }
                
        }
        /// <summary>
        /// Zeroes the count and clears the badge of the event-type chat for type, in the list and
        /// through UpdateBadgesTN. Nothing changes if no entry has that title.
        /// </summary>
        public void delBadgesTN(int type)
        {
            var TitleChat = GetStringType(type);
            ObservableCollection<ChatList> ListaNotify = ListaChatTN.chatlist;
            using (LocalCrudCnn dbHandle = new LocalCrudCnn())
            {
                for (int i = 0; i < ListaNotify.Count; i++)
                {
                    if (ListaNotify[i].TitleChat.Equals(TitleChat))
                    {
                        ListaNotify[i] = new ChatList()
                        {
                            TitleChat = ListaNotify[i].TitleChat,
                            badges = false,
                            Count = "0",
                            NumberPhone = ListaNotify[i].NumberPhone
                        };
                        dbHandle.UpdateBadgesTN(TitleChat, 0, "false");
                    };
                }
            }

        }

        /// <summary>
        /// Builds the vehicle chat list from a comma-separated string of title=phone pairs, but
        /// only while the list is empty, so repeated calls add nothing once it is filled. For
        /// example, "111=555,999999999999999=777," gives titles "111" with phone "555" and "Avisos
        /// Generales" with "777"; the empty piece after the last comma is skipped.
        /// </summary>
        public void loadVehiclesNotify(string vehicles)
        {
            //Sacaremos todos los vehiculos que están en la cuenta;
            var Vehiculos = vehicles.Split(',');
            ObservableCollection<ChatList> ListaNotify = ListaChat.chatlist;
            if (ListaNotify.Count <= 0)
            {
                for (int i = 0; i < Vehiculos.Length; i++)
                {
                    var x = Vehiculos[i];
                    if (x != "")
                    {
                        // Every nonempty piece must contain '='; without one, datos[1] throws
                        // IndexOutOfRangeException.
                        var datos = x.Split('=');
                        var title = datos[0];
                        var phone = datos[1];
                        var TitleChat = "";
                        // This exact title string is renamed to "Avisos Generales", the same title
                        // GetStringType gives type 9.
                        if (title.Equals("999999999999999"))
                        {
                            TitleChat = "Avisos Generales";
                        }
                        else
                        {
                            TitleChat = title;
                        }
                        using (LocalCrudCnn dbHandle = new LocalCrudCnn())
                        {
                            var existeChat = dbHandle.QueryMessageListNotify(TitleChat);
                            // A vehicle is added only when QueryMessageListNotify returns a
                            // non-null, non-empty result for its title; otherwise it is left out
                            // of the list.
                            if (existeChat != null && existeChat.Count>0)
                            {
                                
                                    // Each added chat starts at Count "0" with no badge. A
                                    // matching ListNotiTable row is inserted through a second,
                                    // nested handle.
                                    ListaNotify.Add(new ChatList()
                                    {
                                        TitleChat = TitleChat,
                                        NumberPhone = phone,
                                        Count = "0",
                                        badges = false
                                    });
                                    using (LocalCrudCnn dbHandle2 = new LocalCrudCnn())
                                    {
                                    ListNotiTable model = new ListNotiTable()
                                    {
                                        TitleChat = TitleChat,
                                        PhoneNumber = phone,
                                        Count = 0,
                                        Badges = "false"
                                    };
                                    dbHandle2.InsertListNotifi(model);
                                    }
                                
                            }
                        };
                    };
                }
            }


        }





        /// <summary>
        /// Each read opens a fresh handle and returns what getListMessage gives. Nothing is cached,
        /// so every read repeats the query.
        /// </summary>
        public List<ListMessageTable> ListMessageConstant
        {
            get
            {
                using (LocalCrudCnn dbHandle = new LocalCrudCnn())
                {
                    return dbHandle.getListMessage();
                }
            }

        }


        /// <summary>
        /// Classifies a message by testing keyword groups in a fixed order and returning the first
        /// match. Contains is ordinal, so matching is case-sensitive: "Vehiculo encendido" returns
        /// 0, while "Encendido" alone falls through to 10. Text containing both "Exceso" and
        /// "Bateria" returns 5, because type 5 is tested first. Each title from GetStringType maps
        /// back to its own type, including "Movimiento Bloqueado" to 10.
        /// </summary>
        public int getTypeEvent(string Message)
        {
            if (Message.Contains("encendido") || Message.Contains("apagado") || Message.Equals("Encendido/Apago de Vehiculo"))
            {
                return 0;
            }
            if (Message.Contains("Bloqueo") || Message.Contains("Desbloqueo") || Message.Equals("Bloqueo/Desbloqueo de Motor"))
            {
                return 1;
            }
            if (Message.Contains("Aperturas") || Message.Contains("Cerradura") || Message.Equals("Cerradura/Apertura de Puertas"))
            {
                return 2;
            }
            if (Message.Contains("llegada") || Message.Contains("salida") || Message.Contains("GeoZona") || Message.Equals("Llegada/Salida de Geozona"))
            {
                return 3;
            }
            if (Message.Contains("Boton") || Message.Contains("Panico") || Message.Equals("Boton Panico"))
            {
                return 4;
            }
            if (Message.Contains("Exceso") || Message.Contains("Velocidad") || Message.Equals("Exceso de velocidad"))
            {
                return 5;
            }
            if (Message.Contains("Bateria") || Message.Contains("Baja") || Message.Equals("Bateria Baja"))
            {
                return 6;
            }
            if (Message.Contains("Poder") || Message.Contains("Cortado") || Message.Equals("Poder Cortado"))
            {
                return 7;
            }
            if (Message.Contains("Notificar") || Message.Equals("Notificar"))

            {
                return 8;
            }
            if (Message.Contains("Avisos") || Message.Contains("Sesion") || Message.Contains("Inicio") || Message.Contains("Avisos Generales"))
            {
                return 9;
            }
			// Anything unmatched, the empty string included, becomes type 10.
			return 10;
        }
        /// <summary>
        /// Maps 0 to 9 to the chat titles that the event-type badge methods use as lookup keys.
        /// Every other value, negatives included, yields "Movimiento Bloqueado".
        /// </summary>
        public string GetStringType(int type)
        {
            if (type == 0)
            {
                return "Encendido/Apago de Vehiculo";
            };
            if (type == 1)
            {
                return "Bloqueo/Desbloqueo de Motor";
            }
            if (type == 2)
            {
                return "Cerradura/Apertura de Puertas";
            }
            if (type == 3)
            {
                return "Llegada/Salida de Geozona";
            }
            if (type == 4)
            {
                return "Boton Panico";
            }
            if (type == 5)
            {
                return "Exceso de velocidad";
            }
            if (type == 6)
            {
                return "Bateria Baja";
            }
            if (type == 7)
            {
                return "Poder Cortado";
            }
            if (type == 8)
            {
                return "Notificar";
            }
            if (type == 9)
            {
                return "Avisos Generales";
            }
			return "Movimiento Bloqueado";
        }
        /// <summary>
        /// Subtitle for an event type's chat entry, indexed like GetStringType and with the same
        /// catch-all for values outside 0 to 9. These texts are unaccented, unlike the ones
        /// addBadgesTN stores in its table rows.
        /// </summary>
        public string getNotiTypeDescripcion(int type)
        {
            if (type == 0)
            {
                return "Eventos de ignicion de sus vehiculos";
            }
            if (type == 1)
            {
                return "Eventos de bloqueo o desbloqueo de ignicion";
            }
            if (type == 2)
            {
                return "Eventos de Comandos para aperturar o cerrar puerta";
            }
            if (type == 3)
            {
                return "Evento de llegada o salida de una Zona especifica ya marcada";
            }
            if (type == 4)
            {
                return "Eventos de alerta emergente";
            }
            if (type == 5)
            {
                return "Evento cuando un vehiculo sobre pasa la velocidad maxima permitida";
            }
            if (type == 6)
            {
                return "Evento cuando el dispositivo tiene un nivel de bateria bajo";
            }
            if (type == 7)
            {
                return "Evento generado cuando se desconecta el dispositivo o la bateria del vehiculo";
            }
            if (type == 8)
            {
                return "Evento que retorna el dispositivo con su ubicacion al llamar al dispositivo";
            }
            if (type == 9)
            {
                return "Avisos generales o alertas por inicio de sesion";
            }
			return "Alerta que se emite cuando el vehiculo esta bloqueado y esta en movimiento";

        }


    }
}
