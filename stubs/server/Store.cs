// Stands in for the tracking server (its database side), which can't be had here: the in-memory
// state the endpoints read and change, loaded fresh from data.json at each start. Dates in the
// file are day offsets from today (events, install, expiry) or seconds before now (messages,
// sessions), so the data stays current.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace TrackingServer
{
    public class Account { public string accountID, description, timeZone; }
    public class AclEntry { public string aclID, accessLevel; }
    public class User { public string userID, email, password, group; public List<AclEntry> acl = new(); }
    public class Device
    {
        public string deviceID, description, numberDev, tableName;
        public int install; public int? expires; public List<string> sms = new();
        public DateTime InstallDate; public DateTime? ExpiresDate;
    }
    public class Event
    {
        public string device, time, status, address;
        public int day; public double lat, lon, speed, heading, altitude, odometer, battery; public double? fuel;
        public DateTime When;
    }
    public class Zone
    {
        public string geozoneID, description, identificador, salida, llegada, alerta;
        public int zoneType, radio; public List<double[]> points = new();
    }
    public class Group { public string name; public List<string> devices = new(); }
    public class Msg { public string id, vehiculo, body, viewState; public long ago, creationTime; }
    public class Session { public string userID, token, modelo, version, modeloCelular, versionCelular; public long ago, timestamp; }
    public class Tone { public string userID, deviceID, string_tonos; }
    public class Rule { public string deviceID, content; }
    // A mail or push the server would have sent (session mail, login alert, password reset).
    public class Mail { public string Kind, Account, User, Detail; public long Time; }
    public class Renewal { public string Account, User, Contenido, Vehiculos; public long Time; }

    public class Store
    {
        public const string General = "999999999999999";
        public const string GeneralNumber = "0900000000";

        public Account account;
        public List<User> users = new();
        public List<Device> devices = new();
        public List<Group> groups = new();
        public List<Zone> geozones = new();
        public Zone borderZone;
        public List<Msg> messages = new();
        public List<Session> sessions = new();
        public List<Tone> tones = new();
        public List<Rule> rules = new();
        public List<Event> events = new();
        public HashSet<string> Keys = new();
        public List<Mail> Mails = new();
        public List<Renewal> Renewals = new();
        public HashSet<string> AlertsAccepted = new();
        // The times the app asked for newer notifications from, and how many requests for the
        // notifications of its vehicles still get no answer (a busy server).
        public List<double> Since = new();
        public int Unanswered;
        int nextId = 5000;

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path),
                new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
            DateTime today = DateTime.Today;
            long now = Now();
            foreach (var d in store.devices)
            {
                d.InstallDate = today.AddDays(d.install);
                d.ExpiresDate = d.expires.HasValue ? today.AddDays(d.expires.Value) : null;
            }
            foreach (var e in store.events)
                e.When = today.AddDays(e.day) + TimeSpan.Parse(e.time, CultureInfo.InvariantCulture);
            store.events = store.events.OrderBy(e => e.When).ToList();
            foreach (var m in store.messages) m.creationTime = now - m.ago;
            foreach (var s in store.sessions) s.timestamp = now - s.ago;
            return store;
        }

        public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        public string NewId() => (nextId++).ToString();

        public User UserOf(string accountID, string userID) =>
            accountID == account.accountID ? users.FirstOrDefault(u => u.userID == userID) : null;

        // A user bound to a group sees that group's vehicles; one without a group sees them all.
        public List<Device> DevicesOf(User u)
        {
            var g = groups.FirstOrDefault(x => x.name == u.group);
            return g == null ? devices : devices.Where(d => g.devices.Contains(d.deviceID)).ToList();
        }

        // Events that have happened by now, oldest first.
        public IEnumerable<Event> EventsOf(string deviceID) =>
            events.Where(e => e.device == deviceID && e.When <= DateTime.Now);

        public IEnumerable<Msg> MessagesOf(User u)
        {
            var ids = DevicesOf(u).Select(d => d.deviceID).ToHashSet();
            return messages.Where(m => m.vehiculo == General || ids.Contains(m.vehiculo)).OrderByDescending(m => m.creationTime);
        }

        public string PhoneOf(string vehiculo) =>
            vehiculo == General ? GeneralNumber : devices.FirstOrDefault(d => d.deviceID == vehiculo)?.numberDev ?? "";

        // The app's own reading of a message body (RefreshList.getTypeEvent).
        public static int TypeOf(string m)
        {
            if (m.Contains("encendido") || m.Contains("apagado")) return 0;
            if (m.Contains("Bloqueo") || m.Contains("Desbloqueo")) return 1;
            if (m.Contains("Aperturas") || m.Contains("Cerradura")) return 2;
            if (m.Contains("llegada") || m.Contains("salida") || m.Contains("GeoZona")) return 3;
            if (m.Contains("Boton") || m.Contains("Panico")) return 4;
            if (m.Contains("Exceso") || m.Contains("Velocidad")) return 5;
            if (m.Contains("Bateria") || m.Contains("Baja")) return 6;
            if (m.Contains("Poder") || m.Contains("Cortado")) return 7;
            if (m.Contains("Notificar")) return 8;
            if (m.Contains("Avisos") || m.Contains("Sesion") || m.Contains("Inicio")) return 9;
            return 10;
        }

        public Msg AddMessage(string vehiculo, string body)
        {
            var m = new Msg { id = NewId(), vehiculo = vehiculo, body = body, viewState = "0", creationTime = Now() };
            messages.Add(m);
            return m;
        }

        public string Rules(string deviceID) => rules.FirstOrDefault(r => r.deviceID == deviceID)?.content ?? "";

        public void SetRules(string deviceID, string content)
        {
            rules.RemoveAll(r => r.deviceID == deviceID);
            rules.Add(new Rule { deviceID = deviceID, content = content });
        }

        public List<Tone> TonesOf(string userID) => tones.Where(t => t.userID == userID).ToList();

        public void SetTones(string userID, string deviceID, string text)
        {
            tones.RemoveAll(t => t.userID == userID && t.deviceID == deviceID);
            tones.Add(new Tone { userID = userID, deviceID = deviceID, string_tonos = text });
        }
    }
}
