// Stands in for the tracking server, which can't be had here: answers on 127.0.0.1 the paths and
// form fields the app's RestClient posts (the platform start sends every request here keeping
// path and query, so only paths are matched), from the state in Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TrackingServer
{
    public class Server
    {
        public string Url { get; private set; }
        public Store Store { get; private set; }
        WebApplication app;

        // A test may hold back the answer to a path: the request waits for the task given for it,
        // as a phone's network may answer one request later than another.
        public Func<string, System.Threading.Tasks.Task> Hold = path => System.Threading.Tasks.Task.CompletedTask;

        static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            var server = Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5180");
            Console.WriteLine("Tracking server listening on " + server.Url);
            server.app.WaitForShutdown();
        }

        // Starts listening on url ("http://127.0.0.1:0" picks a free port) and returns at once.
        public static Server Start(string url, string dataFile = null)
        {
            var s = new Server { Store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")) };
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(Server).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            s.app = builder.Build();
            s.Map();
            s.app.StartAsync().GetAwaiter().GetResult();
            s.Url = s.app.Urls.First().TrimEnd('/');
            return s;
        }

        public void Stop()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        static string F(IFormCollection f, string key) => f[key].ToString();
        static IResult Ok(object o) => Results.Json(o, Json);
        static IResult Text(string s) => Results.Text(s, "text/plain; charset=utf-8");
        static object Reply(bool ok, string msg) => new { error = ok ? "false" : "true", msg };

        void Post(string path, Func<IFormCollection, IResult> handler)
        {
            app.MapPost(path, async (HttpRequest req) =>
            {
                var form = req.HasFormContentType ? await req.ReadFormAsync() : new FormCollection(null);
                await Hold(path);
                lock (Store) return handler(form);
            });
        }

        void Map()
        {
            var st = Store;

            // ---- sign-in, tokens, sessions, keys, password ----
            Post("/ARF/loginTokenNewFormat.php", f =>
            {
                var u = st.users.FirstOrDefault(x => string.Equals(x.email, F(f, "email").Trim(), StringComparison.OrdinalIgnoreCase));
                if (u == null || u.password != F(f, "password"))
                    return Ok(new { error = "true", msg = "Correo o clave incorrecta" });
                var session = new Session
                {
                    userID = u.userID, token = Store.NewToken(), modelo = F(f, "model"), version = F(f, "version"),
                    modeloCelular = F(f, "modelo_celular"), versionCelular = F(f, "version_celular"), timestamp = Store.Now(),
                };
                st.sessions.Add(session);
                return Ok(new { error = "false", accountID = st.account.accountID, userID = u.userID, password = u.password, token = session.token });
            });
            Post("/ARF/getTokenValidation.php", f =>
                Ok(new { msg = st.sessions.Any(s => s.token == F(f, "token")) ? "found" : "not found" }));
            Post("/ARF/deleteToken.php", f =>
                Ok(st.sessions.RemoveAll(s => s.token == F(f, "tk")) > 0 ? Reply(true, "Token Delete") : Reply(false, "Token not found")));
            Post("/ARF/getSesionNewFormat.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                return Ok(new
                {
                    Sesion = st.sessions.Where(s => s.userID == u.userID).OrderByDescending(s => s.timestamp).Select(s => new
                    { Modelo = s.modelo, Version = s.version, Timestamp = s.timestamp.ToString(Inv), ModeloCelular = s.modeloCelular, Token = s.token }),
                });
            });
            Post("/ARF/addkey.php", f => { st.Keys.Add(F(f, "idKey")); return Ok(Reply(true, "Agregado")); });
            Post("/ARF/delKey.php", f => Ok(st.Keys.Remove(F(f, "idKey")) ? Reply(true, "Delete") : Reply(false, "Key not found")));
            Post("/ARF/getAclUser.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                return u == null ? Results.NotFound() : Ok(new { Acl = u.acl.Select(a => new { a.aclID, a.accessLevel }) });
            });
            Post("/ARF/password_reset_user.php", f =>
            {
                var u = st.users.FirstOrDefault(x => string.Equals(x.email, F(f, "email").Trim(), StringComparison.OrdinalIgnoreCase));
                if (u != null) st.Mails.Add(new Mail { Kind = "password_reset", Account = st.account.accountID, User = u.userID, Detail = u.email, Time = Store.Now() });
                return Ok(new { email = u?.email ?? "" });
            });
            Post("/ARF/changePasswordUser.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null || u.password != F(f, "oldpassword") || F(f, "newpassword") == "")
                    return Ok(Reply(false, "Clave actual incorrecta"));
                u.password = F(f, "newpassword");
                return Ok(Reply(true, "Clave cambiada"));
            });

            // ---- mails and alerts the server sends ----
            Post("/ARF/PHPMailerSession.php", f =>
            {
                st.Mails.Add(new Mail { Kind = "session", Account = F(f, "accountID"), User = F(f, "userID"), Time = Store.Now() });
                return Ok(Reply(true, "Enviado"));
            });
            Post("/ARF/sendAlertLogin.php", f =>
            {
                var u = st.UserOf(F(f, "account"), F(f, "user"));
                if (u == null) return Results.NotFound();
                st.Mails.Add(new Mail { Kind = "login_alert", Account = F(f, "account"), User = u.userID, Detail = F(f, "dispositivo"), Time = Store.Now() });
                st.AddMessage(Store.General, "Avisos Generales: Nuevo Inicio de Sesion de " + u.email + " desde " + F(f, "dispositivo"));
                return Ok(Reply(true, "Enviado"));
            });
            Post("/ARF/setInstaMensaje.php", f =>
            {
                if (F(f, "accountID") != st.account.accountID) return Results.NotFound();
                st.AlertsAccepted.Add(F(f, "accountID"));
                return Ok(Reply(true, "Actualizado"));
            });
            Post("/ARF/PHPMailerAppRenovaciones.php", f =>
            {
                st.Renewals.Add(new Renewal { Account = F(f, "account"), User = F(f, "user"), Contenido = F(f, "contenido"), Vehiculos = F(f, "vehiculos"), Time = Store.Now() });
                return Ok(Reply(true, "Enviado"));
            });

            // ---- vehicles, groups, SMS numbers ----
            Post("/ARF/getGroupDevice.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                // Only a user bound to a group has group devices; the app then falls back to getNumberDataAll.
                var g = st.groups.FirstOrDefault(x => x.name == u.group);
                return Ok(new { number = g?.devices });
            });
            Post("/ARF/getNumberData.php", f =>
            {
                var d = st.account.accountID == F(f, "accountID") ? st.devices.FirstOrDefault(x => x.deviceID == F(f, "device")) : null;
                return d == null ? Results.NotFound() : Ok(new { imei = d.deviceID, d.description, SMS1 = Sms(d, 0), SMS2 = Sms(d, 1), SMS3 = Sms(d, 2) });
            });
            Post("/ARF/getNumberDataAll.php", f =>
            {
                if (F(f, "accountID") != st.account.accountID) return Results.NotFound();
                return Ok(new { data = st.devices.Select(d => new { uniqueID = d.deviceID, d.description, SMS1 = Sms(d, 0), SMS2 = Sms(d, 1), SMS3 = Sms(d, 2) }) });
            });
            Post("/ARF/getDeviceListGroup.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                // A user bound to a group assigns only to that group (valueGroupID): no other groups are offered.
                return u == null ? Results.NotFound() : Ok(new { Group = st.groups.Where(g => u.group == "").Select(g => new { g.name }) });
            });
            Post("/ARF/valueGroupID.php", f => Text(st.UserOf(F(f, "accountID"), F(f, "userID"))?.group ?? ""));

            // ---- events ----
            Post("/events/data.json", f => Events(f));
            Post("/events1/data.json", f => Events(f));

            // ---- notifications ----
            Post("/ARF/getNewNotificationsTm.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                if (st.Unanswered > 0) { st.Unanswered--; return Results.StatusCode(503); }
                var wanted = F(f, "devices").Split(',', StringSplitOptions.TrimEntries).ToHashSet();
                return Messages(st.MessagesOf(u).Where(m => wanted.Contains(m.vehiculo)));
            });
            Post("/ARF/getNewNotificationsTimestamp.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                double.TryParse(F(f, "timestamp"), NumberStyles.Float, Inv, out double since);
                st.Since.Add(since);
                // Nothing newer is no error: an empty list.
                var newer = st.MessagesOf(u).Where(m => m.creationTime > since).ToList();
                return newer.Count > 0 ? Messages(newer) : Ok(new { error = "false", message = newer });
            });
            Post("/ARF/setNewNotificationsOp.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                int.TryParse(F(f, "type"), out int type);
                return MarkRead(st.MessagesOf(u).Where(m => Store.TypeOf(m.body) == type));
            });
            Post("/ARF/setNewNotificationsNumber.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                return MarkRead(st.MessagesOf(u).Where(m => st.PhoneOf(m.vehiculo) == F(f, "number")));
            });

            // ---- geozones ----
            Post("/ARF/getGeozone.php", f =>
            {
                if (F(f, "accountID") != st.account.accountID) return Results.NotFound();
                if (st.geozones.Count == 0) return Ok(new { error = "true", error_msg = "No tiene geozonas" });
                return Ok(new { error = "false", Zone = st.geozones.Select(ZoneJson) });
            });
            Post("/ARF/deleteZoneApp.php", f =>
            {
                bool ok = F(f, "accountID") == st.account.accountID && st.geozones.RemoveAll(z => z.geozoneID == F(f, "idzone")) > 0;
                return Ok(ok ? Reply(true, "delete") : Reply(false, "Geozona no encontrada"));
            });
            Post("/ARF/geozonas_frontera.php", f =>
            {
                var b = st.borderZone;
                if (F(f, "account") != st.account.accountID || st.geozones.Any(z => z.geozoneID == b.geozoneID))
                    return Ok(Reply(false, "La geozona de frontera ya existe"));
                st.geozones.Add(new Zone { geozoneID = b.geozoneID, description = b.description, zoneType = b.zoneType, radio = b.radio, points = b.points, identificador = b.identificador });
                return Ok(Reply(true, "Agregado"));
            });
            Post("/ARF/createGeozonaVehiculoApp.php", f =>
            {
                string id = F(f, "id_zone").Trim();
                if (F(f, "account") != st.account.accountID || id == "")
                    return Ok(Reply(false, "Datos incompletos"));
                if (st.geozones.Any(z => z.geozoneID == id))
                    return Ok(Reply(false, "La geozona " + id + " ya existe"));
                if (!double.TryParse(F(f, "lat"), NumberStyles.Float, Inv, out double lat) || !double.TryParse(F(f, "lng"), NumberStyles.Float, Inv, out double lng))
                    return Ok(Reply(false, "Coordenadas invalidas"));
                int.TryParse(F(f, "radio"), NumberStyles.Integer, Inv, out int radio);
                st.geozones.Add(new Zone
                {
                    geozoneID = id, description = id, zoneType = 0, radio = radio > 0 ? radio : 200, points = new() { new[] { lat, lng } },
                    identificador = F(f, "identificador"), salida = F(f, "salida"), llegada = F(f, "llegada"), alerta = F(f, "alerta"),
                });
                return Ok(Reply(true, "Geozona " + id + " Agregado"));
            });

            // ---- alert rules and tones ----
            Post("/ARF/getNotifySelector.php", f => Text(F(f, "accountID") == st.account.accountID ? st.Rules(F(f, "deviceID")) : ""));
            Post("/ARF/setNotifySelector.php", f =>
            {
                if (F(f, "accountID") != st.account.accountID || !st.devices.Any(d => d.deviceID == F(f, "deviceID")))
                    return Ok(Reply(false, "Vehiculo no encontrado"));
                st.SetRules(F(f, "deviceID"), F(f, "content"));
                return Ok(Reply(true, "Guardado"));
            });
            Post("/ARF/data_tonos_user.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                var list = st.TonesOf(u.userID);
                return Ok(new { error = list.Count > 0 ? "False" : "True", Tonos = list.Select(t => new { t.deviceID, t.string_tonos }) });
            });
            Post("/ARF/data_tonos.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Text("");
                var list = st.TonesOf(u.userID);
                // A vehicle without tones of its own follows the user's "all" tones.
                var t = list.FirstOrDefault(x => x.deviceID == F(f, "device")) ?? list.FirstOrDefault(x => x.deviceID == "all");
                return Text(t?.string_tonos ?? "");
            });
            Post("/ARF/insert_tonos.php", f =>
            {
                var u = st.UserOf(F(f, "accountID"), F(f, "userID"));
                if (u == null) return Results.NotFound();
                st.SetTones(u.userID, F(f, "device"), F(f, "string"));
                return Ok(new { error = "False", msg = "Agregado" });
            });
        }

        static string Sms(Device d, int i) => i < d.sms.Count ? d.sms[i] : "";

        // events/data.json: a (account), u (user), p (password); g ("all" or a group) or d (one
        // device); rf/rt "YYYY/M/D/HH:MM:SS" bounds; l the number of latest events per device
        // (0: none, missing: all). Events come oldest first.
        IResult Events(IFormCollection f)
        {
            var st = Store;
            var u = st.UserOf(F(f, "a"), F(f, "u"));
            if (u == null || u.password != F(f, "p")) return Results.Unauthorized();
            var list = st.DevicesOf(u);
            string d = F(f, "d"), g = F(f, "g");
            if (d != "")
            {
                list = list.Where(x => x.deviceID == d).ToList();
                if (list.Count == 0) return Results.NotFound();
            }
            else if (g != "" && g != "all")
            {
                var grp = st.groups.FirstOrDefault(x => x.name == g);
                list = list.Where(x => grp != null && grp.devices.Contains(x.deviceID)).ToList();
            }
            DateTime? from = ParseDate(F(f, "rf")), to = ParseDate(F(f, "rt"));
            int limit = int.TryParse(F(f, "l"), out int l) ? l : int.MaxValue;
            return Ok(new
            {
                Account = st.account.accountID,
                Account_desc = st.account.description,
                TimeZone = st.account.timeZone,
                DeviceList = list.Select(dev =>
                {
                    var evs = st.EventsOf(dev.deviceID).Where(e => (from == null || e.When >= from) && (to == null || e.When <= to)).ToList();
                    return new
                    {
                        Device = dev.deviceID,
                        Device_desc = dev.description,
                        NumberDev = dev.numberDev,
                        TableName = dev.tableName,
                        Install = dev.InstallDate.ToString("yyyy-MM-dd", Inv),
                        Expires = dev.ExpiresDate?.ToString("yyyy-MM-dd", Inv) ?? "Not Valid",
                        EventData = evs.Skip(Math.Max(0, evs.Count - Math.Max(0, limit))).Select(EventJson),
                    };
                }),
            });
        }

        static DateTime? ParseDate(string s)
        {
            var p = s.Split('/', 4);
            if (p.Length < 3 || !int.TryParse(p[0], out int y) || !int.TryParse(p[1], out int m) || !int.TryParse(p[2], out int d)) return null;
            var date = new DateTime(y, m, d);
            return p.Length == 4 && TimeSpan.TryParse(p[3], Inv, out var t) ? date + t : date;
        }

        static string N(double v) => v.ToString("0.######", Inv);

        static object EventJson(Event e)
        {
            string[] names = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
            return new
            {
                Device = e.device,
                StatusCode_desc = e.status,
                Timestamp = new DateTimeOffset(e.When).ToUnixTimeSeconds().ToString(Inv),
                Timestamp_date = e.When.ToString("yyyy/MM/dd", Inv),
                Timestamp_time = e.When.ToString("HH:mm:ss", Inv),
                GPSPoint = N(e.lat) + "," + N(e.lon),
                GPSPoint_lat = N(e.lat),
                GPSPoint_lon = N(e.lon),
                Speed = e.speed.ToString("0.0", Inv),
                Heading = e.heading.ToString("0.0", Inv),
                Heading_desc = names[(int)Math.Round(e.heading / 45.0) % 8],
                Altitude = N(e.altitude),
                Odometer = e.odometer.ToString("0.0", Inv),
                Address = e.address,
                VehicleBatteryVolts = e.battery.ToString("0.0", Inv),
                FuelLevel = e.fuel?.ToString("0.0", Inv) ?? "",
            };
        }

        static object ZoneJson(Zone z)
        {
            var o = new Dictionary<string, object>
            {
                ["geozoneID"] = z.geozoneID, ["description"] = z.description, ["radio"] = z.radio, ["zoneType"] = z.zoneType,
                ["latitude"] = N(z.points[0][0]), ["longitude"] = N(z.points[0][1]), ["identificador"] = z.identificador,
            };
            for (int i = 1; i < z.points.Count && i < 10; i++)
            {
                o["latitude" + (i + 1)] = N(z.points[i][0]);
                o["longitude" + (i + 1)] = N(z.points[i][1]);
            }
            return o;
        }

        // Newest first. With nothing to send the reply carries error_msg and no message list.
        IResult Messages(IEnumerable<Msg> list)
        {
            var l = list.ToList();
            if (l.Count == 0) return Ok(new { error = "true", error_msg = "Sin notificaciones" });
            return Ok(new
            {
                error = "false",
                message = l.Select(m => new
                {
                    m.id, creationTime = m.creationTime, m.viewState, m.vehiculo, m.body,
                    phoneNumber = Store.PhoneOf(m.vehiculo), typeNotify = Store.TypeOf(m.body).ToString(Inv),
                }),
            });
        }

        IResult MarkRead(IEnumerable<Msg> list)
        {
            int n = 0;
            foreach (var m in list.Where(m => m.viewState == "0")) { m.viewState = "1"; n++; }
            return Ok(new { error = "false", msg = n + " notificaciones leidas" });
        }
    }
}
