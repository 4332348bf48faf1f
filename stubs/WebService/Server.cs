// Stand-in for the game's web service: an HttpListener on 127.0.0.1 answering the spreadsheet actions from CSV sheets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace WebServiceStandIn
{
    /// <summary>One sheet: a CSV file whose first row is the header. Cells are addressed 0-based, header included.</summary>
    public sealed class Sheet
    {
        public List<List<string>> Grid = new List<List<string>>();
        public List<string> Header { get { return Grid[0]; } }
        public IEnumerable<List<string>> Rows { get { return Grid.Skip(1); } }

        public int Col(string name) { return Header.IndexOf(name); }
        public string Get(List<string> row, string col) { int c = Col(col); return c >= 0 && c < row.Count ? row[c] : ""; }
        public string Cell(int r, int c) { return r < Grid.Count && c < Grid[r].Count ? Grid[r][c] : ""; }

        public void Set(List<string> row, string col, string value) { SetCell(Grid.IndexOf(row), Col(col), value); }
        public void SetCell(int r, int c, string value)
        {
            while (Grid.Count <= r) Grid.Add(new List<string>());
            while (Grid[r].Count <= c) Grid[r].Add("");
            Grid[r][c] = value ?? "";
        }

        public List<string> Find(string col, string value) { return Rows.FirstOrDefault(r => Get(r, col) == value); }
        public List<string> AddRow() { var row = Header.Select(_ => "").ToList(); Grid.Add(row); return row; }

        public static Sheet Load(string path)
        {
            var sheet = new Sheet();
            string text = File.ReadAllText(path);
            var row = new List<string>(); var cell = new StringBuilder(); bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') cell.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear(); sheet.Grid.Add(row); row = new List<string>();
                }
                else cell.Append(ch);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); sheet.Grid.Add(row); }
            if (sheet.Grid.Count == 0) sheet.Grid.Add(new List<string>());
            return sheet;
        }

        public void Save(string path)
        {
            var sb = new StringBuilder();
            foreach (var row in Grid)
                sb.Append(string.Join(",", row.Select(v => v.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v))).Append('\n');
            File.WriteAllText(path + ".tmp", sb.ToString());
            File.Move(path + ".tmp", path, true);
        }
    }

    /// <summary>
    /// The web service: every GET is ?ssid=..&amp;sheet=..&amp;pass=..&amp;action=..; replies are plain text
    /// (true/false or key:value; lists) or JSON, in the form each request class of the game parses.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private static readonly object Gate = new object();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly int[] Lines = Enumerable.Range(1, 12).ToArray();

        private readonly HttpListener mListener = new HttpListener();
        private readonly string mFolder, mSsid, mPass;
        private Dictionary<string, string> mQuery;

        public string Url { get; private set; }

        private Server(int port, string dataFolder, string ssid, string pass)
        {
            mFolder = Path.GetFullPath(dataFolder); mSsid = ssid; mPass = pass;
            Url = "http://127.0.0.1:" + port + "/";
            mListener.Prefixes.Add(Url);
        }

        /// <summary>Starts serving at once; port 0 takes a free loopback port (see Url).</summary>
        public static Server Start(int port, string dataFolder, string ssid, string pass)
        {
            if (port == 0) { var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop(); }
            var server = new Server(port, dataFolder, ssid, pass);
            server.mListener.Start();
            Task.Run(server.Loop);
            return server;
        }

        public void Dispose() { if (mListener.IsListening) mListener.Stop(); mListener.Close(); }

        private async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await mListener.GetContextAsync(); } catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status; string body, type = "text/plain";
            try
            {
                var query = new Dictionary<string, string>();
                foreach (string pair in context.Request.Url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                    if (!query.ContainsKey(key)) query[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                lock (Gate) { mQuery = query; (status, body) = Answer(); }
                if (body.StartsWith("[")) type = "application/json";
            }
            catch (FileNotFoundException) { status = 404; body = "false"; }
            catch (Exception e) { status = 500; body = "false"; Console.Error.WriteLine(e); }

            Console.WriteLine(status + " " + context.Request.Url.PathAndQuery);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Q(string key) { string v; return mQuery.TryGetValue(key, out v) ? v : ""; }
        private int QInt(string key) { int v; return int.TryParse(Q(key), out v) ? v : 0; }
        private string PathOf(string sheet) { return Path.Combine(mFolder, sheet + ".csv"); }
        private Sheet Load(string sheet)
        {
            if (sheet.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(PathOf(sheet))) throw new FileNotFoundException(sheet);
            return Sheet.Load(PathOf(sheet));
        }
        private void Save(string sheet, Sheet s) { s.Save(PathOf(sheet)); }

        private static string Kv(IEnumerable<(string key, string value)> pairs) { return string.Concat(pairs.Select(p => p.key + ":" + p.value + ";")); }
        private static IEnumerable<(string, string)> RowPairs(Sheet s, List<string> row, string suffix = "") { return s.Header.Select(h => (h + suffix, s.Get(row, h))); }
        private static IEnumerable<(string, string)> Indexed(IEnumerable<List<string>> rows, Func<List<string>, string, IEnumerable<(string, string)>> pairs)
        {
            var list = rows.ToList();
            return new[] { ("length", list.Count.ToString()) }.Concat(list.SelectMany((r, i) => pairs(r, "_" + i)));
        }
        private static string Json(object value) { return JsonSerializer.Serialize(value, JsonOptions); }
        private static string Bool(bool value) { return value ? "true" : "false"; }

        private (int, string) Answer()
        {
            if (Q("ssid") != mSsid || Q("pass") != mPass) return (403, "false");
            string sheet = Q("sheet");
            switch (Q("action"))
            {
                // Framework's Google module (NGoogle_WR_*): rows and columns are 1-based, row 1 is the header.
                case "ValidateCredentials": return (200, "true");
                case "SignIn":
                {
                    var s = Load(sheet);
                    return (200, Bool(s.Rows.Any(r => s.Get(r, "user_name") == Q("userName") && s.Get(r, "password") == Q("userPassword"))));
                }
                case "GetWholeSpreadsheet":
                {
                    var s = Load(sheet); int width = s.Grid.Max(r => r.Count);
                    return (200, Json(s.Grid.Select((r, i) => Enumerable.Range(0, width).Select(c => s.Cell(i, c)))));
                }
                case "GetMultipleDataAt":
                {
                    var s = Load(sheet);
                    return (200, Json(Enumerable.Range(QInt("row") - 1, QInt("numRows")).Select(r => Enumerable.Range(QInt("column") - 1, QInt("numColumns")).Select(c => s.Cell(r, c)))));
                }
                case "GetSingleDataAt":
                {
                    string v = Load(sheet).Cell(QInt("row") - 1, QInt("column") - 1); double d;
                    return (200, double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? v : "\"" + v + "\"");
                }
                case "AppendNewRow":
                {
                    var s = Load(sheet); int r = s.Grid.Count;
                    for (int i = 0; i < QInt("count"); i++) s.SetCell(r, i, Q("value" + i));
                    Save(sheet, s); return (200, "true");
                }
                case "SetSingleDataAt":
                {
                    var s = Load(sheet); s.SetCell(QInt("row") - 1, QInt("column") - 1, Q("value"));
                    Save(sheet, s); return (200, "true");
                }
                case "SetMultipleDataAt":
                {
                    var s = Load(sheet);
                    for (int i = 0; i < QInt("numRows"); i++)
                        for (int j = 0; j < QInt("numColumns"); j++)
                            s.SetCell(QInt("row") - 1 + i, QInt("column") - 1 + j, Q("c" + j + "r" + i));
                    Save(sheet, s); return (200, "true");
                }

                // The game's own actions (TV_WR_* and TV_Database's requests).
                case "TV_GetInitConfiguration":
                {
                    var doctors = Load(Q("doctors_sheet")); var d = doctors.Find("user_name", Q("user_name"));
                    if (d == null) return (404, "false");
                    return (200, Configuration() + Kv(DoctorPairs(doctors, d, "")));
                }
                case "TV_GetInitConfiguration_Offline": return (200, Configuration());
                case "TV_GetQuestionsAndAnswers":
                {
                    var s = Load(sheet);
                    return (200, Json(s.Rows.Where(r => s.Get(r, "level") == Q("difficultyGroup")).Select(r => Kv(RowPairs(s, r)))));
                }
                case "TV_GetGameData":
                case "TV_GetUserData_Offline":
                {
                    var s = Load(sheet); var u = s.Find("user_doctor", Q("user_name"));
                    return (200, u == null ? "success:false;" : "success:true;" + Kv(UserPairs(s, u, "")));
                }
                case "TV_GetHighScore":
                {
                    var doctors = Load(sheet); var users = Load(Q("sheet_users"));
                    var rows = doctors.Rows.Where(d => doctors.Get(d, "user_category") == Q("user_category") && users.Find("user_doctor", doctors.Get(d, "user_name")) != null);
                    return (200, Kv(Indexed(rows, (d, i) => new[] {
                        ("username" + i, doctors.Get(d, "user_name")), ("name" + i, doctors.Get(d, "name")), ("lastname" + i, doctors.Get(d, "last_name")),
                        ("sex" + i, doctors.Get(d, "sex")), ("total_score" + i, users.Get(users.Find("user_doctor", doctors.Get(d, "user_name")), "total_score")) })));
                }
                case "TV_LoginSpectator":
                {
                    var s = Load(sheet); var v = s.Find("access_code", Q("access_code"));
                    return (200, v == null ? "success:false;" : "success:true;" + Kv(RowPairs(s, v)));
                }
                case "TV_GetAllDoctors":
                {
                    var s = Load(sheet);
                    return (200, "success:true;" + Kv(Indexed(s.Rows, (d, i) => new[] {
                        ("id" + i, s.Get(d, "id_doctor")), ("name" + i, s.Get(d, "name")), ("lastname" + i, s.Get(d, "last_name")), ("username" + i, s.Get(d, "user_name")),
                        ("data_userCategory" + i, s.Get(d, "user_category")), ("data_speciality" + i, s.Get(d, "speciality")) })));
                }
                case "TV_GetAllDoctors_Offline": { var s = Load(sheet); return (200, Kv(Indexed(s.Rows, (d, i) => DoctorPairs(s, d, i)))); }
                case "TV_GetSpectators_Offline": { var s = Load(sheet); return (200, Kv(Indexed(s.Rows, (v, i) => RowPairs(s, v, i)))); }
                case "TV_SaveGameData":
                {
                    var s = Load(sheet);
                    if (s.Col(Q("spectrum")) < 0) return (200, "false");
                    var u = UserRow(s); s.Set(u, Q("spectrum"), Q("game_data"));
                    Save(sheet, s); return (200, "true");
                }
                case "TV_SaveBatchGameData":
                {
                    var s = Load(sheet); var u = UserRow(s);
                    foreach (int n in Lines) s.Set(u, "gama_" + n + "_data", Q("game_data_" + n));
                    Save(sheet, s); return (200, "true");
                }
                case "TV_GetWholeDatabase":
                {
                    var doctors = Load("doctores"); var visitors = Load("visitante"); var users = Load("usuario");
                    var lines = Lines.Where(n => File.Exists(PathOf("gama_" + n))).Select(n => { var g = Load("gama_" + n); return g.Rows.Select(r => Kv(RowPairs(g, r).Append(("spectrum_index", (n - 1).ToString())))).ToArray(); });
                    return (200, Json(new object[] { Configuration(), Kv(Indexed(doctors.Rows, (d, i) => DoctorPairs(doctors, d, i))),
                        Kv(Indexed(visitors.Rows, (v, i) => RowPairs(visitors, v, i))), Kv(Indexed(users.Rows, (u, i) => UserPairs(users, u, i))), lines.ToArray() }));
                }

                // Sessions, score history and notifications (wire format in /work/notes/new-actions.md).
                case "TV_ActiveSessionLogin":
                case "TV_ActiveSessionGame":
                {
                    var s = Load(sheet); var row = s.Find("id_doctor", Q("id_doctor")) ?? s.AddRow();
                    bool login = Q("action") == "TV_ActiveSessionLogin";
                    s.Set(row, "id_doctor", Q("id_doctor")); s.Set(row, "access_code", Q("access_code"));
                    if (login) s.Set(row, "user_type", Q("user_type"));
                    s.Set(row, "spectrum", login ? "-1" : Q("spectrum")); s.Set(row, "level", login ? "-1" : Q("level"));
                    Save(sheet, s); return (200, "true");
                }
                case "TV_RemoveSession":
                {
                    var s = Load(sheet); int count = s.Grid.Count;
                    s.Grid = s.Grid.Take(1).Concat(s.Rows.Where(r => s.Get(r, "id_doctor") != Q("id_doctor"))).ToList();
                    Save(sheet, s); return (200, Bool(s.Grid.Count < count));
                }
                case "TV_InsertToScoreHistory":
                {
                    var s = Load(sheet); var row = s.AddRow();
                    foreach (string col in new[] { "id_doctor", "spectrum", "level", "score", "stars" }) s.Set(row, col, Q(col));
                    s.Set(row, "date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    Save(sheet, s); return (200, "true");
                }
                case "TV_GetNotificationsByDoctor":
                {
                    var s = Load(sheet);
                    var rows = s.Rows.Where(r => s.Get(r, "id_doctor") == Q("id_doctor")).Reverse().Take(QInt("max_count"));
                    return (200, Kv(Indexed(rows, (r, i) => new[] {
                        ("id" + i, s.Get(r, "id")), ("description" + i, s.Get(r, "description")), ("type" + i, s.Get(r, "type")), ("seen" + i, Bool(s.Get(r, "seen") == "true")) })));
                }
                case "TV_GetNotSeenNotificationsNumber":
                {
                    var s = Load(sheet);
                    return (200, Kv(new[] { ("unwatched", s.Rows.Count(r => s.Get(r, "id_doctor") == Q("id_doctor") && s.Get(r, "seen") != "true").ToString()) }));
                }
                case "TV_SetSeenNotification":
                {
                    var s = Load(sheet); var row = s.Find("id", Q("id_notification"));
                    if (row == null) return (200, "false");
                    s.Set(row, "seen", "true"); Save(sheet, s); return (200, "true");
                }
                default: return (400, "false");
            }
        }

        /// <summary>The "configuracion" sheet's first row, whatever sheet the request names.</summary>
        private string Configuration() { var s = Load("configuracion"); return Kv(RowPairs(s, s.Rows.First())); }

        private static IEnumerable<(string, string)> DoctorPairs(Sheet s, List<string> d, string i)
        {
            return new[] {
                ("ud_id_doctor" + i, s.Get(d, "id_doctor")), ("ud_name" + i, s.Get(d, "name")), ("ud_last_name" + i, s.Get(d, "last_name")),
                ("ud_speciality" + i, s.Get(d, "speciality")), ("ud_userName" + i, s.Get(d, "user_name")), ("ud_password" + i, s.Get(d, "password")),
                ("ud_email1" + i, s.Get(d, "email1")), ("ud_email2" + i, s.Get(d, "email2")), ("ud_email3" + i, s.Get(d, "email3")), ("ud_email4" + i, s.Get(d, "email4")),
                ("user_category" + i, s.Get(d, "user_category")), ("sex" + i, s.Get(d, "sex")) };
        }

        /// <summary>The "usuario" row: column gama_N_data is sent as gd_N.</summary>
        private static IEnumerable<(string, string)> UserPairs(Sheet s, List<string> u, string i)
        {
            return new[] { ("user_doctor" + i, s.Get(u, "user_doctor")), ("total_score" + i, s.Get(u, "total_score")) }
                .Concat(Lines.Select(n => ("gd_" + n + i, s.Get(u, "gama_" + n + "_data"))));
        }

        private List<string> UserRow(Sheet s)
        {
            var u = s.Find("user_doctor", Q("user_name")) ?? s.AddRow();
            s.Set(u, "user_doctor", Q("user_name")); s.Set(u, "total_score", Q("total_score"));
            return u;
        }
    }
}
