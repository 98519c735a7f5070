// Stand-in for the game's server: answers the form POSTs that HTTPRequest sends, on 127.0.0.1,
// from its own data file (server-data.json) and from what setProfile stored per uid (in memory);
// GETs of the level/map downloads get the file at that path under the data file's folder, or 404.
// Answers are compact JSON with string values, always {"response": ...}; the signature is not checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        private static readonly JsonSerializerOptions compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly string[] requestFields = new string[] { "method", "format", "v", "api_id", "sig", "uid" };
        private static readonly string[] winFields = new string[] { "id", "combo", "gems", "coins", "lives", "spins" };
        private static readonly string[] bonusFields = new string[] { "gems", "coins", "lives", "spins" };

        /// <summary>
        /// The game's own store ids of the gem packs begin with this; the data file holds only
        /// their last part ("gem.199"), and the host hands the game's prefix in.
        /// </summary>
        public string PriceIdPrefix = "";

        /// <summary>
        /// Days added to the machine's date for the daily bonus, so a test can move the server's day.
        /// </summary>
        public int DayOffset = 0;

        /// <summary>
        /// Methods answered with an error code instead of their result, so a test can make a request fail.
        /// </summary>
        public Dictionary<string, string> Errors = new Dictionary<string, string>();

        private JsonObject data;
        private string folder;
        private Dictionary<string, JsonObject> profiles = new Dictionary<string, JsonObject>();
        private Dictionary<string, DateTime> bonusDates = new Dictionary<string, DateTime>();
        private Dictionary<string, int> bonusDays = new Dictionary<string, int>();
        private Random winSpins = new Random(1);
        private HttpListener listener;
        private Thread thread;

        public Server(string dataFile = null)
        {
            if (dataFile == null)
            {
                dataFile = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "server-data.json");
            }
            data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            folder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
        }

        /// <summary>
        /// Starts serving on 127.0.0.1 (port 0 picks a free one) and returns the API address.
        /// </summary>
        public string Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start(listener);
            return "http://127.0.0.1:" + port + "/api.php";
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            thread.Join();
            listener = null;
        }

        private void Serve(object state)
        {
            HttpListener l = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    byte[] bytes;
                    if (context.Request.HttpMethod == "GET")
                    {
                        bytes = ReadFile(context.Request.Url.AbsolutePath);
                        if (bytes == null)
                        {
                            context.Response.StatusCode = 404;
                            bytes = new byte[0];
                        }
                    }
                    else
                    {
                        bytes = Encoding.UTF8.GetBytes(Answer(ReadForm(context.Request)));
                        context.Response.ContentType = "application/json; charset=utf-8";
                    }
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The file at the request path under the data file's folder; null if there is none.
        /// </summary>
        private byte[] ReadFile(string path)
        {
            string file = Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/'));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>
        /// The answer for one request; an unknown method gets the error API-0001.
        /// </summary>
        private string Answer(Dictionary<string, string> form)
        {
            string method;
            form.TryGetValue("method", out method);
            JsonNode response;
            switch (method)
            {
                case string failing when Errors.ContainsKey(failing): response = Error(Errors[failing]); break;
                case "getProgressiveDailyBonus": response = data["daily_bonuses"].DeepClone(); break;
                case "getSpinTotalWinCombos": response = data["win_combos"].DeepClone(); break;
                case "getShop": response = Priced("shop"); break;
                case "getNews": response = data["news"].DeepClone(); break;
                case "getShopOffers": response = Priced("shop_offers"); break;
                case "getDefaultProfile": response = data["default_profile"].DeepClone(); break;
                case "getLevelUpdates": response = Newer("level_updates", "level_version", form); break;
                case "getGameClientUpdates": response = Newer("client_updates", "client_version", form); break;
                case "setProfile": response = SetProfile(form); break;
                case "getProfile": response = GetProfile(form); break;
                case "getWinSpins": response = WinSpin(); break;
                default: response = Error("API-0001"); break;
            }
            JsonObject answer = new JsonObject();
            answer["response"] = response;
            return answer.ToJsonString(compact);
        }

        /// <summary>
        /// The rows of the list with the gem packs' price ids made whole.
        /// </summary>
        private JsonNode Priced(string list)
        {
            JsonNode rows = data[list].DeepClone();
            foreach (JsonNode row in rows.AsArray())
            {
                string price = (string)row["price_id"];
                if (price.StartsWith("gem."))
                {
                    row["price_id"] = PriceIdPrefix + price;
                }
            }
            return rows;
        }

        private static JsonObject Error(string code)
        {
            JsonObject error = new JsonObject();
            error["error_code"] = code;
            return error;
        }

        /// <summary>
        /// Rows of the list whose version field is above the posted one; none gives [].
        /// </summary>
        private JsonArray Newer(string list, string field, Dictionary<string, string> form)
        {
            int posted = -1;
            string value;
            if (form.TryGetValue(field, out value))
            {
                int.TryParse(value, out posted);
            }
            JsonArray rows = new JsonArray();
            foreach (JsonNode row in data[list].AsArray())
            {
                int version;
                if (int.TryParse((string)row[field], out version) && version > posted)
                {
                    rows.Add(row.DeepClone());
                }
            }
            return rows;
        }

        /// <summary>
        /// Merges the posted fields into the uid's stored profile; the day a uid is first stored
        /// counts as its visit of that day (no daily bonus).
        /// </summary>
        private JsonObject SetProfile(Dictionary<string, string> form)
        {
            string uid;
            if (!form.TryGetValue("uid", out uid) || uid == string.Empty)
            {
                return Error("API-0002");
            }
            JsonObject profile;
            if (!profiles.TryGetValue(uid, out profile))
            {
                profile = new JsonObject();
                profiles[uid] = profile;
                bonusDates[uid] = DateTime.Today.AddDays(DayOffset);
                bonusDays[uid] = -1;
            }
            foreach (KeyValuePair<string, string> field in form)
            {
                if (Array.IndexOf(requestFields, field.Key) < 0)
                {
                    profile[field.Key] = field.Value;
                }
            }
            JsonObject state = new JsonObject();
            state["state"] = "0";
            return state;
        }

        /// <summary>
        /// The stored profile of the uid; an unknown uid gets the error DB-0001 (no level_progress:
        /// the game treats the player as new). The uid's first call on a new day takes the next row of
        /// daily_bonuses (the first after the last or a missed day), adds its wallet values to the
        /// stored profile and names the row's id in bonus_daily_id.
        /// </summary>
        private JsonObject GetProfile(Dictionary<string, string> form)
        {
            string uid;
            JsonObject profile;
            if (form.TryGetValue("uid", out uid) && profiles.TryGetValue(uid, out profile))
            {
                DateTime today = DateTime.Today.AddDays(DayOffset);
                if (bonusDates[uid] == today)
                {
                    return profile.DeepClone().AsObject();
                }
                JsonArray days = data["daily_bonuses"].AsArray();
                int day = bonusDates[uid] == today.AddDays(-1) ? (bonusDays[uid] + 1) % days.Count : 0;
                foreach (string field in bonusFields)
                {
                    int have, add;
                    int.TryParse((string)profile[field], out have);
                    int.TryParse((string)days[day][field], out add);
                    profile[field] = (have + add).ToString();
                }
                bonusDates[uid] = today;
                bonusDays[uid] = day;
                JsonObject answer = profile.DeepClone().AsObject();
                answer["bonus_daily_id"] = (string)days[day]["id"];
                return answer;
            }
            return Error("DB-0001");
        }

        /// <summary>
        /// A roll of 0..100 in steps of 0.001 from one Random seeded 1 per server, so the n-th spin
        /// of a fresh server always rolls the same; the combos' chances are stacked bands, past them
        /// there is no win, [].
        /// </summary>
        private JsonNode WinSpin()
        {
            double roll = winSpins.Next(0, 100001) / 1000.0;
            double low = 0;
            foreach (JsonNode row in data["win_combos"].AsArray())
            {
                double chance = double.Parse((string)row["chance"], CultureInfo.InvariantCulture);
                if (roll >= low && roll < low + chance)
                {
                    JsonObject win = new JsonObject();
                    foreach (string field in winFields)
                    {
                        win[field] = (string)row[field];
                    }
                    return win;
                }
                low += chance;
            }
            return new JsonArray();
        }

        /// <summary>
        /// Fields of the query string and of a urlencoded or multipart body.
        /// </summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    form[key] = request.QueryString[key];
                }
            }
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string type = request.ContentType == null ? string.Empty : request.ContentType;
            int boundary = type.IndexOf("boundary=");
            if (type.StartsWith("multipart/form-data") && boundary >= 0)
            {
                foreach (string part in body.Split("--" + type.Substring(boundary + 9).Trim('"')))
                {
                    int name = part.IndexOf("name=");
                    int start = part.IndexOf("\r\n\r\n");
                    if (name < 0 || start < 0)
                    {
                        continue;
                    }
                    string key = part.Substring(name + 5, part.IndexOfAny(new char[] { ';', '\r' }, name) - name - 5).Trim('"');
                    string value = part.Substring(start + 4);
                    form[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return form;
            }
            foreach (string pair in body.Split('&'))
            {
                if (pair == string.Empty)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                form[WebUtility.UrlDecode(key)] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }
    }
}
