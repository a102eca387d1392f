/*
 * Builds and updates the side menu in one static observable list shared by every ListMenuItem
 * instance. addMenu sums unread counts from the local database to choose the notifications icon
 * and set constant.ONotifi. It then appends fixed entries, adds an admin tool entry when the REST
 * ACL grants it, and appends the rest. refreshList later swaps the entry at index 2 when the
 * notification state changes, and deletList empties the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Calvinix.Interface;
using CalviNix.Model;
using Xamarin.Forms;

namespace Calvinix
{	
	public class ListMenuItem
	{
		private static ObservableCollection<MenuItem> _MenuList = new ObservableCollection<MenuItem>();
		public static ObservableCollection<MenuItem> MenuList
		{
			get { return _MenuList; }
			set
			{
				_MenuList = value;
			}
		}      

		/// <summary>
		/// Appends without clearing, so the notifications entry sits at index 2 only when the list
		/// was empty beforehand. Being async void, it returns to the caller at the first await with
		/// five entries added, and the ACL, Cuenta, Consulta and Salir entries arrive after the
		/// REST call.
		/// </summary>
		public async void addMenu() 
		{
			string color = "White";
			int count = 0;
			constant.ONotifi = false;
			string notifyIcon = "notification1.png";

			using (var localCrud = new LocalCrudCnn())
			{
				var cTable = localCrud.QueryConfigTable();
				if (cTable.Count > 0)
				{
					// OrderMode 0 sums per-vehicle notification counts and any other value sums
					// per-type counts; with no config row the count stays 0 and the icon stays
					// white.
					if (cTable[0].OrderMode == 0)
					{
						List<ListNotiTable> notify = localCrud.QueryListNotifi();

						for (int i = 0; i < notify.Count; i++)
						{
							count += notify[i].Count;
						}


					}
					else
					{
						List<ListNotiTNTable> notify = localCrud.QueryNotifiTN();
						for (int i = 0; i < notify.Count; i++)
						{
							count += notify[i].Count;
						}
					}
				}
			}


			if (count > 0)
			{
				color = "Red";
				constant.ONotifi = true;
				notifyIcon = "NotificationRed.png";
			}
			MenuList.Add(new MenuItem { Page = new MapShow(false), MenuTitle = "Mapa", MenuDetail = "Ver vehículo en el mapa", Icon = "mapa1.png", color = "White" });
			MenuList.Add(new MenuItem { Page = new EventDetailView(), MenuTitle = "Eventos", MenuDetail = "Ver Detalles de eventos", Icon = "list1.png", color = "White" });
			MenuList.Add(new MenuItem { Page = new Notificaciones(), MenuTitle = "Notificaciones", MenuDetail = "Avisos de Vehículo", Icon = notifyIcon, color = color });
			MenuList.Add(new MenuItem { Page = new Calvinix.View.Reportes.ReportView(), MenuTitle = "Reportes", MenuDetail = "Generar reportes", Icon = "reportes1.png", color = "White" });
			MenuList.Add(new MenuItem { Page = new config(), MenuTitle = "Configuración", MenuDetail = "Ajustes de cuenta", Icon = "config1.png", color = "White" });

			// Only cancellation is caught and reported as a short alert, and after a cancellation
			// the remaining entries are still appended.
			try
			{
				RestClient rest = new RestClient();
				AclUser user = await rest.getAclUser<AclUser>(constant.accountID, constant.userID);
				if (user != null && user.Acl != null)
				{
					List<Acl> list = user.Acl;
					for (int i = 0; i < list.Count; i++)
					{
						// An entry is added for each matching ACL record, so duplicated records
						// add duplicate menu items.
						if (list[i].aclID.Equals("acl.admin.zone"))
						{
							MenuList.Add(new MenuItem { Page = new DataControl(), MenuTitle = "Herramientas de Control", MenuDetail = "Creacion de Geozona / Mantenimiento", Icon = "create.png", color = "White" });	
						}
					}

				}
			}
			catch (OperationCanceledException e)
			{
				DependencyService.Get<IMessage>().ShortAlert("Error en los datos. " + e);
			}

			MenuList.Add(new MenuItem { Page = new AccountView(), MenuTitle = "Cuenta", MenuDetail = "Ver estado de cuenta del vehículo", Icon = "cuentainfo1.png", color = "White" });
			MenuList.Add(new MenuItem { Page = new Consulta(), MenuTitle = "Consulta", MenuDetail = "Soporte / Servicio al cliente", Icon = "consulta1.png", color = "White" });
			MenuList.Add(new MenuItem { Page = new Salir(), MenuTitle = "Salir", MenuDetail = "Cerrar sesión", Icon = "salida1.png", color = "White" });

		}
		public void deletList() 
		{
			MenuList.Clear();
		}
        /// <summary>
        /// Maps "Red" to the red icon and any other color to the default icon, setting
        /// constant.ONotifi to match. Item 2 is replaced only when its icon differs, which avoids
        /// needless change notifications.
        /// </summary>
        public void refreshList(string argColor)
        {
			string icon = "notification1.png";
			constant.ONotifi = false;
			if (argColor.Equals("Red"))
			{
				icon = "NotificationRed.png";
				constant.ONotifi = true;
			}

            if (icon.Equals("notification1.png"))
            {
                if (!MenuList[2].Icon.Equals("notification1.png"))
                {
					MenuList[2] = new MenuItem { 
						Page = new Notificaciones(), 
						MenuTitle = "Notificaciones",
						MenuDetail = "Avisos de Vehículo",
						Icon = icon, 
						color = argColor }; 
                }
            }
			else
			{
				if (!MenuList[2].Icon.Equals("NotificationRed.png"))
				{

					MenuList[2] = new MenuItem
					{
						Page = new Notificaciones(),
						MenuTitle = "Notificaciones",
						MenuDetail = "Avisos de Vehículo",
						Icon = icon,
						color = argColor
					};

				}
			}

        }

	}
}
