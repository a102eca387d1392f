/*
 * Sends form-encoded requests to fixed server URLs and returns the replies through one HttpClient
 * that every RestClient instance shares. Each public method follows the same path. It checks the
 * static constant.isConnect flag, copies its arguments into named form fields and posts them. One
 * method uses GET instead. On an HTTP 200 reply it either parses the JSON body into the caller's
 * type T or hands back the raw text. A cleared flag, a non-200 status or any exception ends in
 * default(T), or in an empty string for the text-returning methods, so callers see failures only
 * as those values. The class enforces no call order, and the shared client is its only state
 * between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvinix
{
    public class RestClient
    {
        /// <summary>
        /// Public static and assignable, so a new value set anywhere is what every later reader of
        /// this field gets.
        /// </summary>
        public static TimeSpan HTTP_TIMEOUT = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Like the field above, this host name is a public static value that any code may replace
        /// at run time.
        /// </summary>
        public static string Host = "tracking.example";
        /// <summary>
        /// Single HttpClient shared by every RestClient instance and every request method. It is
        /// null until the first constructor runs. Because it is public and static, code elsewhere
        /// can replace or clear it, and that affects every later call made through any instance.
        /// </summary>
        public static HttpClient client = null;
        /// <summary>
        /// The constructor only makes sure the shared client exists, so creating a fresh RestClient
        /// for each call still reuses one HttpClient and its connection pool rather than opening a
        /// new client every time.
        /// </summary>
        public RestClient()
        {
            // Lazy creation: the first instance builds the client, and later instances find it
            // non-null and skip this block.
            if (client == null)
            {
                // Built with no arguments, so the library's default timeout, headers and redirect
                // handling apply to every request sent through it.
                client = new HttpClient();
            }
        }
        /// <summary>
        /// Login request that posts the six arguments as form fields and parses the JSON reply into
        /// T. ModelCel and modelo_celular are separate parameters sent under the keys model and
        /// modelo_celular, and the same goes for version and version_celular. Callers must fill
        /// each of them, even when two hold the same value.
        /// </summary>
        public async Task<T> postLoginNewFormat<T>(String correo, String password, String ModelCel, String version, String modelo_celular, String version_celular)
        {
            // Checked before anything else. When the static constant.isConnect flag is false, no
            // body is built and nothing is sent, and the method returns default(T) at once: null
            // for a class type, zero or false for a value type.
            if (constant.isConnect)
            {
                try
                {
                    // FormUrlEncodedContent joins the pairs as key=value with & between them, in
                    // list order, and percent-encodes each value with spaces as +. For example, a
                    // password typed as x y&z goes out as password=x+y%26z, so its ampersand
                    // cannot split it into another field.
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("email",correo),
                 new KeyValuePair<string,string>("password",password),
                 new KeyValuePair<string,string>("model",ModelCel),
                  new KeyValuePair<string,string>("version",version),
                  new KeyValuePair<string,string>("modelo_celular",modelo_celular),
                  new KeyValuePair<string,string>("version_celular",version_celular)
                });
                    // PostAsync completes normally for 4xx and 5xx replies. Only transport faults,
                    // cancellation and timeouts come out as exceptions, and the catch below turns
                    // those into default(T).
                    var res = await client.PostAsync("https://tracking.example/ARF/loginTokenNewFormat.php", content);
                    // Only status 200 counts as success. A 201, a 204 or a 500 error page all take
                    // the else branch, and the body of such a reply is never read.
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        // The body is read into one string, decoded with the charset named in the
                        // reply's Content-Type header when one is given.
                        var sres = await res.Content.ReadAsStringAsync();
                        // Newtonsoft maps the JSON onto T by member name. Malformed JSON, or a
                        // value that cannot convert to a member's type, throws here, and that
                        // exception lands in the catch block below instead of reaching the caller.
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        // A non-200 reply gives default(T). A caller cannot tell this apart from a
                        // lost connection or a parse error, because all three yield the same
                        // value.
                        return default;
                    }
                }
                catch (Exception e)
                {
                    // Every exception type is caught here, including a DNS failure, a timeout, a
                    // TLS error or a JSON error. Each ends with default(T), and the exception
                    // object is not passed on to the caller.
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Posts account, user, password and token under the short keys a, u, p and tk, plus the
        /// fixed pairs g=all and l=0. It uses the same events URL as several methods below and
        /// parses the reply into T.
        /// </summary>
        public async Task<T> postVehicle<T>(String user, String account, String password, String Token)
        {
            if (constant.isConnect)
            {
                try
                {
                    // The user argument comes first in the signature, but account is placed first
                    // in the form. Swapping user and account at a call site would send each under
                    // the wrong key, and nothing here would raise an error.
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string,string>("a",account),
                 new KeyValuePair<string,string>("u",user),
                 new KeyValuePair<string,string>("p",password),
                 new KeyValuePair<string,string>("g","all"),
                  new KeyValuePair<string,string>("l","0"),
                  new KeyValuePair<string,string>("tk",Token),
                });
                    // This URL is shared with postEventData, postEventDataSimple, getGroupEvent
                    // and GetventDataReport. Those calls differ from this one only in which fields
                    // they send and in the fixed values of g and l.
                    var res = await client.PostAsync("https://tracking.example/events/data.json", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Events request that carries a device under key d and a range under rf and rt, all passed
        /// through as strings with no format check. l is the only numeric parameter and is
        /// converted to text, so l = 25 puts l=25 in the body. No g pair is included.
        /// </summary>
        public async Task<T> postEventData<T>(String account, String password, String Token, String user, String device, String rf, String rt, int l)
        {
            if (constant.isConnect)
            {
                try
                {
                    // Only the fields in this list are sent.
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("a",account),
                 new KeyValuePair<string,string>("p",password),
                  new KeyValuePair<string,string>("tk",Token),
                  new KeyValuePair<string,string>("u",user),
                  new KeyValuePair<string,string>("d",device),
                  new KeyValuePair<string,string>("rf",rf),
                   new KeyValuePair<string,string>("rt",rt),
                 new KeyValuePair<string,string>("l",l.ToString())
                });
                    // Same URL as postVehicle. Here the request is made up of d, rf and rt
                    // together with a caller-chosen l, in place of the g and fixed l pairs.
                    var res = await client.PostAsync("https://tracking.example/events/data.json", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        // One T is used for whatever reply this field set brings back, so the
                        // caller must pick a matching type. By default Newtonsoft ignores JSON
                        // members that T lacks and leaves T members absent from the JSON at their
                        // defaults, so a mismatched but well-formed reply can yield a half-empty
                        // object instead of an exception.
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }

        }
        /// <summary>
        /// Sends accountID and userID under those exact key names and parses the reply into T.
        /// These keys are full words, unlike the single-letter keys used with the events URL.
        /// </summary>
        public async Task<T> getAclUser<T>(string accountID, string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",accountID),
                 new KeyValuePair<string,string>("userID",userID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getAclUser.php", content);
                    // With the default handler, redirects are followed automatically, so the
                    // status tested here is that of the last response in the chain.
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// The parameters arrive as deviceID then accountID, yet the form lists accountID first.
        /// Both are named keys, so the order only shows when reading the raw body. Positional
        /// callers must follow the signature order.
        /// </summary>
        public async Task<T> getTypeDevice<T>(string deviceID, string accountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",accountID),
                 new KeyValuePair<string,string>("deviceID",deviceID)
                });
                    // A reply that is not valid JSON for T, such as a bare text message, throws
                    // during parsing below and so comes back as default(T).
                    var res = await client.PostAsync("https://tracking.example/ARF/getTypeDevice.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Single-field request: the AccountID argument goes out under the key accountID. The whole
        /// reply is parsed into T, which can be a list type when the reply is a JSON array.
        /// </summary>
        public async Task<T> getGeoZone<T>(string AccountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",AccountID)
                });
                    // The lookup uses POST, so the account id travels in the request body rather
                    // than in the query string of the URL.
                    var res = await client.PostAsync("https://tracking.example/ARF/getGeozone.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Sends userID, password and key, with the form key spelled Key with a capital K while the
        /// other two start in lower case. Form keys are plain text, so that exact spelling is what
        /// the body carries.
        /// </summary>
        public async Task<T> SetKey<T>(string userID, string password, string key)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("userID",userID),
                 new KeyValuePair<string,string>("password",password),
                  new KeyValuePair<string,string>("Key",key)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setKey.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Posts a device id, a command type and one argument. The argument is sent under the key
        /// arg0 and the other two under their own names, unchanged.
        /// </summary>
        public async Task<T> sendCommand<T>(string device, string cmdtype, string arg)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("device",device),
                 new KeyValuePair<string,string>("cmdtype",cmdtype),
                  new KeyValuePair<string,string>("arg0",arg)
                });
                    // A timeout or dropped connection after the body was sent also ends in
                    // default(T). A default result therefore does not show that the command never
                    // reached the server.
                    var res = await client.PostAsync("https://tracking.example/ARF/command.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Posts six named fields, including system, TDevice, idKey and version, exactly as passed.
        /// None of them is validated or trimmed here.
        /// </summary>
        public async Task<T> addKey<T>(string accountID, string userID, string system, string TDevice, string idKey, string version)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",accountID),
                 new KeyValuePair<string,string>("userID",userID),
                  new KeyValuePair<string,string>("system",system),
                   new KeyValuePair<string,string>("TDevice",TDevice),
                    new KeyValuePair<string,string>("idKey",idKey),
                     new KeyValuePair<string,string>("version",version)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/addkey.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Sends idKey alone and returns whatever T the reply parses to. The method never inspects
        /// the reply's content, so whether anything was removed has to be read from the returned
        /// value.
        /// </summary>
        public async Task<T> delKey<T>(string idKey)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("idKey",idKey)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/delKey.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Same events request as postEventData, but without the rf and rt pair and with l fixed at
        /// the text 1 instead of a caller value.
        /// </summary>
        public async Task<T> postEventDataSimple<T>(String account, String password, String Token, String user, String device)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("a",account),
                 new KeyValuePair<string,string>("p",password),
                  new KeyValuePair<string,string>("tk",Token),
                  new KeyValuePair<string,string>("u",user),
                  new KeyValuePair<string,string>("d",device),
                 new KeyValuePair<string,string>("l","1")
                });
                    // Shares the events URL with postVehicle and the other events methods, so only
                    // the field set above tells this request apart from them.
                    var res = await client.PostAsync("https://tracking.example/events/data.json", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Fetches by idkey, spelled all lower case in the form, whereas addKey and delKey send
        /// idKey with a capital K. Each method keeps its own spelling, and the body carries it
        /// exactly.
        /// </summary>
        public async Task<T> getMessageHandler<T>(string idkey)
        {


            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("idkey",idkey)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getMessage.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Same single idkey field as getMessageHandler. The two differ only in the script they
        /// post to, so the same value can be passed to both.
        /// </summary>
        public async Task<T> setStateMessage<T>(string idkey)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("idkey",idkey)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setMessage.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {


                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Events request with the same credentials as postVehicle, but l fixed at 1 instead of 0
        /// and tk placed before g in the body. Callers choose between the two methods only through
        /// that fixed value.
        /// </summary>
        public async Task<T> getGroupEvent<T>(String user, String account, String password, String Token)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("a",account),
                 new KeyValuePair<string,string>("u",user),
                 new KeyValuePair<string,string>("p",password),
                  new KeyValuePair<string,string>("tk",Token),
                 new KeyValuePair<string,string>("g","all"),
                  new KeyValuePair<string,string>("l","1")
                });
                    var res = await client.PostAsync("https://tracking.example/events/data.json", content);

                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }

        }
        /// <summary>
        /// Posts the account and user parameters under the keys accountID and userID to the
        /// getGroupDevice script, and parses the reply into T.
        /// </summary>
        public async Task<T> getNumber<T>(string account, string user)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",account),
                 new KeyValuePair<string,string>("userID",user)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getGroupDevice.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Pairs accountID with a key named device, not deviceID as in getTypeDevice, and posts
        /// them to the getNumberData script.
        /// </summary>
        public async Task<T> getDataNumber<T>(string account, string device)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",account),
                 new KeyValuePair<string,string>("device",device)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getNumberData.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Sends only accountID to the setInstaMensaje script. The method name and the script name
        /// are spelled differently, so a text search for one will not find the other.
        /// </summary>
        public async Task<T> setIntamensaje<T>(string accountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",accountID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setInstaMensaje.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// The old and new passwords go out as the form fields oldpassword and newpassword. Nothing
        /// here compares them or checks them before sending.
        /// </summary>
        public async Task<T> changePasswordUser<T>(string accountID, string userID, string oldPassword, string newPassword)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("accountID",accountID),
                 new KeyValuePair<string,string>("userID",userID),
                 new KeyValuePair<string,string>("oldpassword",oldPassword),
                  new KeyValuePair<string,string>("newpassword",newPassword)
                });
                    // Whether the change took effect can be judged only from the parsed reply. A
                    // default(T) result can also mean the request never got an answer.
                    var res = await client.PostAsync("https://tracking.example/ARF/changePasswordUser.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Takes accountID before body in its signature but puts body first in the form. It posts
        /// to a different host from the one most methods here use, so a change to the main host
        /// name in the URLs must be made here separately.
        /// </summary>
        public async Task<T> sendEmail<T>(string accountID, string body,string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("body",body),
                 new KeyValuePair<string,string>("accoutID",accountID),
                  new KeyValuePair<string,string>("userID",userID)
                });
                    var res = await client.PostAsync("https://migps.tracking.example/ARF/sendMail.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Account-wide counterpart of getDataNumber: only accountID is sent, to the
        /// getNumberDataAll script, with no device field.
        /// </summary>
        public async Task<T> getVehicleAll<T>(string accountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string,string>("accountID",accountID)});
                    var res = await client.PostAsync("https://tracking.example/ARF/getNumberDataAll.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// The only method here that sends a GET. No form body is built, the script is called with
        /// no parameters, and the reply is parsed into T as usual.
        /// </summary>
        public async Task<T> GetVersionApp<T>()
        {
            if (constant.isConnect)
            {
                try
                {
                    // GetAsync behaves like PostAsync on errors. An error status returns normally
                    // and is caught by the status check below, while network faults throw.
                    var res = await client.GetAsync("https://tracking.example/ARF/GetVersion.php");
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }
        }

        /// <summary>
        /// Same field set as postEventData, but l is fixed at the text 5000 instead of a caller
        /// value. The reply for a wide rf to rt range can be large, and all of it is read into one
        /// string before parsing.
        /// </summary>
        public async Task<T> GetventDataReport<T>(String account, String password, String Token, String user, String device, String rf, String rt)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                 new KeyValuePair<string,string>("a",account),
                 new KeyValuePair<string,string>("p",password),
                  new KeyValuePair<string,string>("tk",Token),
                  new KeyValuePair<string,string>("u",user),
                  new KeyValuePair<string,string>("d",device),
                  new KeyValuePair<string,string>("rf",rf),
                   new KeyValuePair<string,string>("rt",rt),
                 new KeyValuePair<string,string>("l","5000")
                });
                    var res = await client.PostAsync("https://tracking.example/events/data.json", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        // The body string and the object graph built from it are both held in
                        // memory until this method returns.
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    return default;
                }
            }
            else
            {
                return default;
            }

        }

        /// <summary>
        /// Sends the same a, u, p, g=all and l=0 pairs as postVehicle but leaves out tk. It posts
        /// to an events1 path on the same other host that sendEmail uses.
        /// </summary>
        public async Task<T> postVehicleCredit<T>(String user, String account, String password, String Token)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string,string>("a",account),
                 new KeyValuePair<string,string>("u",user),
                 new KeyValuePair<string,string>("p",password),
                 new KeyValuePair<string,string>("g","all"),
                  new KeyValuePair<string,string>("l","0"),
                });
                    var res = await client.PostAsync("https://migps.tracking.example/events1/data.json", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {
                    
                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Maps its four arguments to the short keys ik, aid, uid and st, in that order. The state
        /// value is forwarded as given and is not checked here.
        /// </summary>
        public async Task<T> setNotifyState<T>(string idKey,string AccountID,string userID, string state)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string,string>("ik",idKey),
                 new KeyValuePair<string,string>("aid",AccountID),
                 new KeyValuePair<string,string>("uid",userID),
                 new KeyValuePair<string,string>("st",state)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setNotifyState.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Posts accountID and userID to the gtoke script. No password field is part of this
        /// request, and the result is whatever T the reply parses to.
        /// </summary>
        public async Task<T> setNewPass<T>(string AccountID, string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
               
                    new KeyValuePair<string,string>("accountID",AccountID),
                 new KeyValuePair<string,string>("userID",userID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/gtoke.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Sends userID first and accountID second, the reverse of most methods here, to the
        /// getSesionNewFormat script.
        /// </summary>
        public async Task<T> getSesionNew<T>(string userID, string accountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("userID",userID),
                 new KeyValuePair<string,string>("accountID",accountID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getSesionNewFormat.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }

        /// <summary>
        /// Sends the token under key tk, the same key the events methods use for their Token
        /// argument.
        /// </summary>
        public async Task<T> delToken<T>(string tokenID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("tk",tokenID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/deleteToken.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Latitude, longitude and timeF arrive already as strings, so the caller decides their
        /// format. For example, a latitude written with a comma as its decimal separator is sent
        /// that way, because nothing here reformats it. The account and user go under the short
        /// keys account and user.
        /// </summary>
        public async Task<T> CreateGeozoneTemporal<T>(string accountID, string userID, string lat, string lng, string timeF)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("account",accountID),
                 new KeyValuePair<string,string>("user",userID),
                 new KeyValuePair<string,string>("lat",lat),
                  new KeyValuePair<string,string>("lng",lng),
                  new KeyValuePair<string,string>("timef",timeF)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/TemporalGeozona.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Returns raw text instead of a parsed T. The Rules argument is sent under the key
        /// content, and on success the reply text is handed back unchanged.
        /// </summary>
        public async Task<string> setConfigNotifi<T>(string accountID, string deviceID, string Rules)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("deviceID",deviceID),
                    new KeyValuePair<string,string>("content",Rules)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setNotifySelector.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        
                        // The success path gives the body verbatim. The three failure paths below
                        // all give an empty string, so an empty result cannot be told apart from a
                        // 200 reply with no body.
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Read counterpart of setConfigNotifi, with the same accountID and deviceID keys and no
        /// content field. It follows the same string-result rule, so callers parse the returned
        /// text themselves.
        /// </summary>
        public async Task<string> getConfigNotifi<T>(string accountID, string deviceID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("deviceID",deviceID)
                  
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getNotifySelector.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {

                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// devices is one string sent under one key, so a set of several devices has to be joined
        /// into a single value by the caller. No joining or splitting happens here.
        /// </summary>
        public async Task<T> getNewNotificationsTime<T>(string accountID, string userID, string devices)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("devices",devices)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getNewNotificationsTm.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// The timestamp is passed as text under the key timestamp, and no conversion or format
        /// check is applied before it is encoded.
        /// </summary>
        public async Task<T> getNewNotificationsForTime<T>(string accountID, string userID, string timestamp)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("timestamp",timestamp)
                   
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getNewNotificationsTimestamp.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// limit is a string, not a number, so a limit of 20 is passed as "20". There is no range
        /// check, and a non-numeric value reaches the body unchanged.
        /// </summary>
        public async Task<T> getNotificationsEdited<T>(string accountID, string userID, string limit, string devices)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("limit",limit),
                    new KeyValuePair<string,string>("devices",devices)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getNotificationsEdited.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Sends accountID, userID and type. The blank lines inside the list add nothing to the
        /// body, which holds exactly these three pairs.
        /// </summary>
        public async Task<T> setNewNotifications<T>(string accountID, string userID, string type)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("type",type)






                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setNewNotificationsOp.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                     
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Same shape as setNewNotifications, with number in place of type, posted to its own
        /// script.
        /// </summary>
        public async Task<T> setNewNotificationsNumber<T>(string accountID, string userID, string number)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("number",number)






                });
                    var res = await client.PostAsync("https://tracking.example/ARF/setNewNotificationsNumber.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Takes only an email and posts it under the key email. Unlike postLoginNewFormat, no
        /// password or device fields are added.
        /// </summary>
        public async Task<T> password_reset<T>(string email)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("email",email)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/password_reset_user.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Posts accountID and userID to the PHPMailerSession script and returns the parsed reply.
        /// Beyond that reply, nothing here confirms that any mail was delivered.
        /// </summary>
        public async Task<T> sendMailSession<T>(string accountID, string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/PHPMailerSession.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// The timestamp parameter is sent under the longer key timestamp_ingreso, so the parameter
        /// name and the form key differ. kilometraje, recurrencia and type_control are sent as
        /// given.
        /// </summary>
        public async Task<T> dataControl<T>(string accountID, string deviceID, string kilometraje, string timestamp, string recurrencia, string type_control)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("deviceID",deviceID),
                    new KeyValuePair<string,string>("kilometraje",kilometraje),
                    new KeyValuePair<string,string>("timestamp_ingreso",timestamp),
                    new KeyValuePair<string,string>("recurrencia",recurrencia),
                    new KeyValuePair<string,string>("type_control",type_control)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/data_control.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                   
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Reads back by accountID and deviceID from the get_data_control script. insertControlTime
        /// and get_control_time form a separate pair with scripts of their own.
        /// </summary>
        public async Task<T> getdataControl<T>(string accountID, string deviceID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("deviceID",deviceID)
                    
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/get_data_control.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// The user parameter is posted under the key userID, next to accountID, and the reply from
        /// the getDeviceListGroup script is parsed into T.
        /// </summary>
        public async Task<T> getGroup<T>(string accountID, string user)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",user)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getDeviceListGroup.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
              
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Like dataControl, but without kilometraje and with an extra time_value. Both methods
        /// send the key timestamp_ingreso, here from a parameter of the same name and there from
        /// one called timestamp.
        /// </summary>
        public async Task<T> insertControlTime<T>(string accountID, string deviceID, string timestamp_ingreso, string recurrencia, string type_control,string time_value)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                 new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("deviceID",deviceID),
                    new KeyValuePair<string,string>("timestamp_ingreso",timestamp_ingreso),
                    new KeyValuePair<string,string>("recurrencia",recurrencia),
                    new KeyValuePair<string,string>("type_control",type_control),
                    new KeyValuePair<string,string>("time_value",time_value)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/add_data_control_time.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Read counterpart of insertControlTime, keyed by accountID and deviceID only.
        /// </summary>
        public async Task<T> get_control_time<T>(string accountID, string deviceID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("deviceID",deviceID)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/get_control_time.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
           
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Identifies the zone by the pair accountID and idzone, and returns the parsed reply from
        /// the deleteZoneApp script.
        /// </summary>
        public async Task<T> deleteZone<T>(string accountID, string idzone)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("idzone",idzone)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/deleteZoneApp.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                 
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Posts the token under the key token, not tk as in delToken and the events calls, to the
        /// getTokenValidation script.
        /// </summary>
        public async Task<T> tokenValue<T>(string token)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    
                    new KeyValuePair<string,string>("token",token)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/getTokenValidation.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
               
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }


        /// <summary>
        /// Sends nine string fields, but the parameter order and the form order differ. alerta is
        /// the seventh parameter yet is appended last, after identificador and id_zone. Positional
        /// call sites must follow the signature, not the form layout.
        /// </summary>
        public async Task<T> CreateGeozoneApp<T>(string accountID, string radio, string lat, string lng, string salida, string llegada, string alerta,string identificador,string id_zone)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("account",accountID),
                    new KeyValuePair<string,string>("radio",radio),
                    new KeyValuePair<string,string>("lat",lat),
                    new KeyValuePair<string,string>("lng",lng),
                    new KeyValuePair<string,string>("salida",salida),
                    new KeyValuePair<string,string>("llegada",llegada),
                    new KeyValuePair<string,string>("identificador",identificador),
                    new KeyValuePair<string,string>("id_zone",id_zone),
                    new KeyValuePair<string,string>("alerta",alerta)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/createGeozonaVehiculoApp.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();
                      
                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Uses the short keys account and user, not accountID and userID, as CreateGeozoneTemporal
        /// and CreateGeozoneApp do. dispositivo is sent as given.
        /// </summary>
        public async Task<T> AlertaPushLogin<T>(string accountID, string userID, string dispositivo)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("account",accountID),
                    new KeyValuePair<string,string>("user",userID),
                    new KeyValuePair<string,string>("dispositivo",dispositivo)
                    
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/sendAlertLogin.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// vehiculos and contenido are each a single string, so a list of vehicles must be
        /// flattened into one value by the caller before the call.
        /// </summary>
        public async Task<T> Actions_Renovaciones<T>(string accountID, string userID,string contenido,string vehiculos)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("account",accountID),
                    new KeyValuePair<string,string>("user",userID),
                    new KeyValuePair<string,string>("contenido",contenido),
                    new KeyValuePair<string,string>("vehiculos",vehiculos)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/PHPMailerAppRenovaciones.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }


        /// <summary>
        /// String-returning read with the keys accountID, device and userID. The reply text comes
        /// back unparsed, or an empty string on any failure.
        /// </summary>
        public async Task<string> getDataTonos<T>(string accountID, string device, string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("device",device),
                    new KeyValuePair<string,string>("userID",userID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/data_tonos.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Parameters come as accountID, userID, deviceID, but the body lists accountID, device,
        /// userID. deviceID goes out under the key device and content_string under the key string.
        /// </summary>
        public async Task<string> updateTonos<T>(string accountID, string userID, string deviceID, string content_string)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("device",deviceID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("string",content_string)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/insert_tonos.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Unlike getDataTonos, this parses the reply into T and leaves out the device field.
        /// </summary>
        public async Task<T> getDataTonosUser<T>(string accountID, string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/data_tonos_user.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }

        /// <summary>
        /// Sends only the account id, under the short key account, and parses the reply into T.
        /// </summary>
        public async Task<T> createGeozoneFrontera<T>(string accountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("account",accountID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/geozonas_frontera.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Same single account field as createGeozoneFrontera, posted to the controlByAccount
        /// script.
        /// </summary>
        public async Task<T> getControlByAccount<T>(string accountID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("account",accountID)
                });
                    var res = await client.PostAsync("https://tracking.example/ARF/controlByAccount.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        var sres = await res.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<T>(sres);
                    }
                    else
                    {
                        return default;
                    }
                }
                catch (Exception e)
                {

                    return default;
                }
            }
            else
            {
                return default;
            }
        }
        /// <summary>
        /// Returns the raw reply text for the accountID, userID and idNotify fields, or an empty
        /// string on any failure.
        /// </summary>
        public async Task<String> validaStateNot<T>(string accountID, string userID, string idNotify)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                     new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("idNotify",idNotify)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/validaNotState.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Sends the same keys as getGroup, accountID and userID, but returns the reply as raw text
        /// instead of a parsed T.
        /// </summary>
        public async Task<String> valueGroupID<T>(string accountID, string user)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",user)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/valueGroupID.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// The time arguments are strings in the order time_limit, deviceID, time_start. Swapping
        /// start and limit at a call site goes unnoticed here, since neither is parsed.
        /// </summary>
        public async Task<String> insertDataLinkAccess<T>(string accountID, string userID,string time_limit,string deviceID,string time_start,string token)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("time_limit",time_limit),
                    new KeyValuePair<string,string>("deviceID",deviceID),
                    new KeyValuePair<string,string>("time_start",time_start),
                    new KeyValuePair<string,string>("token",token)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/add_access_link_app.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Shares accountID, userID, time_limit and time_start with insertDataLinkAccess, but sends
        /// vehiculos, link_access and email instead of deviceID and token. The link is not built
        /// here; the caller passes it complete.
        /// </summary>
        public async Task<String> sendMailDataLinkAccess<T>(string accountID, string userID, string time_limit, string vehiculos, string time_start, string link_access,string email)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID),
                    new KeyValuePair<string,string>("time_limit",time_limit),
                    new KeyValuePair<string,string>("vehiculos",vehiculos),
                    new KeyValuePair<string,string>("time_start",time_start),
                    new KeyValuePair<string,string>("link_access",link_access),
                    new KeyValuePair<string,string>("email",email)

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/PHPMailerNotificationAccessApp.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Returns raw text, and sends only accountID and userID.
        /// </summary>
        public async Task<String> value_password<T>(string accountID, string userID)
        {
            if (constant.isConnect)
            {
                try
                {
                    HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {

                    new KeyValuePair<string,string>("accountID",accountID),
                    new KeyValuePair<string,string>("userID",userID)
                    

                });
                    var res = await client.PostAsync("https://tracking.example/ARF/value_password.php", content);
                    if (res.StatusCode == HttpStatusCode.OK && res.Content != null)
                    {
                        return await res.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {

                    return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
