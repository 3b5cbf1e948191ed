// Stand-in for the case-management server the add-in talks to; GET __records/<kind> is the stand-in's own inspection route for tests (no key).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    class User { public int Id; public string Email, Password, UserName, First, Last; }

    class Request
    {
        public string Method, Path, Body;
        public JObject Form = new JObject();
        public List<KeyValuePair<string, byte[]>> Files = new List<KeyValuePair<string, byte[]>>();
        public User User;
    }

    static class Program
    {
        static int port = 8765;
        static string dataDir = Path.Combine(Path.GetTempPath(), "a4l-data"), webApp = "8.2.0", api = "7.0", outlook = "5.8", latest = "5.9.0.0";
        static readonly List<User> users = new List<User>();
        static readonly Dictionary<string, User> keys = new Dictionary<string, User>();
        static readonly Dictionary<string, string> instances = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, JArray> records = new Dictionary<string, JArray>();
        static readonly Dictionary<string, int> counters = new Dictionary<string, int>();
        static readonly object gate = new object();
        static readonly string[] open = { "modules/api/users/login", "modules/api/outlook/versions", "modules/outlook/updates/latest", "modules/outlook/updates/download", "public/api/appSignin" };

        static readonly JObject countries = D("1", "Lebanon", "2", "United Arab Emirates", "3", "Saudi Arabia", "4", "United Kingdom", "5", "United States", "6", "France");
        static readonly JObject currencies = D("1", "USD", "2", "EUR", "3", "GBP", "4", "AED", "5", "LBP");
        static readonly JObject legalTypes = D("1", "Limited Liability Company", "2", "Joint Stock Company", "3", "Partnership", "4", "Sole Proprietorship");
        static readonly JObject categories = D("1", "Not Categorized", "2", "Client", "3", "Opponent", "4", "Supplier");
        static readonly JObject subCategories = D("1", "Bank", "2", "Insurance", "3", "Real Estate");
        static readonly JObject caseTypes = D("1", "Corporate", "2", "Litigation", "3", "Employment", "4", "Real Estate");
        static readonly JObject caseStatuses = D("1", "Open", "2", "In Progress", "3", "On Hold", "4", "Closed");
        static readonly JObject priorities = D("critical", "Critical", "high", "High", "medium", "Medium", "low", "Low");
        static readonly JObject stages = D("1", "Pre-Litigation", "2", "First Instance", "3", "Appeal", "4", "Execution");
        static readonly JObject taskTypes = D("1", "Follow Up", "2", "Drafting", "3", "Research", "4", "Filing");
        static readonly JObject taskStatuses = D("1", "Open", "2", "In Progress", "3", "Done");
        static readonly JObject contractTypes = D("1", "Non-Disclosure Agreement", "2", "Service Agreement", "3", "Lease", "4", "Employment Contract");
        static readonly JObject contractStatuses = D("1", "Draft", "2", "Under Review", "3", "Signed", "4", "Expired");
        static readonly JObject teams = D("1", "All Users", "2", "Litigation Team", "3", "Corporate Team");
        static readonly JObject ipRights = D("1", "Trademark", "2", "Patent", "3", "Industrial Design", "4", "Copyright");
        static readonly JObject ipClasses = D("1", "Class 9 - Electrical apparatus", "2", "Class 35 - Advertising and business", "3", "Class 41 - Education and entertainment", "4", "Class 45 - Legal services");
        static readonly JObject ipSubcategories = D("1", "Word Mark", "2", "Figurative Mark", "3", "Combined Mark");
        static readonly JObject ipStatuses = D("1", "Filed", "2", "Published", "3", "Registered", "4", "Opposed");
        static readonly JObject ipNames = D("1", "Registration", "2", "Renewal", "3", "Opposition");
        static readonly JObject clientTypes = D("company", "Company", "contact", "Contact");

        static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(v); break;
                    case "--data": dataDir = v; break;
                    case "--webapp": webApp = v; break;
                    case "--api": api = v; break;
                    case "--outlook": outlook = v; break;
                    case "--latest": latest = v; break;
                    case "--instances":
                        string[] e = v.Split(new[] { ':' }, 2);
                        instances[e[0]] = e[1];
                        break;
                    case "--user":
                        string[] p = v.Split(new[] { ':' }, 3);
                        string name = p.Length > 2 ? p[2] : p[0].Split('@')[0];
                        int us = name.IndexOf('_');
                        users.Add(new User { Id = users.Count + 1, Email = p[0], Password = p.Length > 1 ? p[1] : "", UserName = name, First = us < 0 ? name : name.Substring(0, us), Last = us < 0 ? "" : name.Substring(us + 1).Replace('_', ' ') });
                        break;
                    default:
                        Console.Error.WriteLine("usage: Server.exe --port N --data DIR --user email:password:First_Last ... --webapp V --api V --outlook V --latest V --instances email:id,id...");
                        return 2;
                }
            }
            Directory.CreateDirectory(dataDir);
            foreach (string k in new[] { "companies", "contacts", "cases", "tasks", "contracts", "hearings", "meetings", "notes", "money_accounts", "transitions" })
            {
                records[k] = new JArray();
                Save(k);
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Server stand-in listening on http://127.0.0.1:" + port + "/ (data: " + dataDir + ")");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            byte[] body;
            string type = "application/json; charset=utf-8";
            try
            {
                var rq = Read(ctx.Request);
                object reply;
                lock (gate) reply = Route(rq, ref status);
                if (reply is byte[] zip)
                {
                    body = zip;
                    type = "application/zip";
                    ctx.Response.AddHeader("Content-Disposition", "attachment; filename=\"App4LegalOutlookSetup.zip\"");
                }
                else body = Encoding.UTF8.GetBytes(((JToken)reply).ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(new JObject { ["error"] = e.Message }.ToString());
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static Request Read(HttpListenerRequest r)
        {
            // A cloud instance's routes, cloud/<id>/..., are served as at the root.
            var rq = new Request { Method = r.HttpMethod, Path = Regex.Replace(r.Url.AbsolutePath.Trim('/'), "^cloud/[^/]+/?", "") };
            byte[] raw;
            using (var ms = new MemoryStream()) { r.InputStream.CopyTo(ms); raw = ms.ToArray(); }
            string ct = r.ContentType ?? "";
            int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
                Multipart(raw, "--" + ct.Substring(b + 9).Split(';')[0].Trim('"', ' '), rq);
            else
            {
                rq.Body = Encoding.UTF8.GetString(raw);
                foreach (string pair in rq.Body.Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    rq.Form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            string key = r.Headers["x-api-key"];
            if (!string.IsNullOrEmpty(key)) keys.TryGetValue(key, out rq.User);
            return rq;
        }

        static void Multipart(byte[] raw, string boundary, Request rq)
        {
            byte[] delim = Encoding.ASCII.GetBytes(boundary), sep = { 13, 10, 13, 10 };
            int pos = IndexOf(raw, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < raw.Length && raw[start] == '-' && raw[start + 1] == '-') break;
                int head = IndexOf(raw, sep, start);
                if (head < 0) break;
                int next = IndexOf(raw, Encoding.ASCII.GetBytes("\r\n" + boundary), head + 4);
                if (next < 0) break;
                string headers = Encoding.UTF8.GetString(raw, start, head - start);
                byte[] content = new byte[next - head - 4];
                Array.Copy(raw, head + 4, content, 0, content.Length);
                string name = Param(headers, "name"), file = Param(headers, "filename");
                if (file != null) { if (file.Length > 0) rq.Files.Add(new KeyValuePair<string, byte[]>(file, content)); }
                else if (name != null) rq.Form[name] = Encoding.UTF8.GetString(content);
                pos = next + 2;
            }
        }

        static string Param(string headers, string name)
        {
            foreach (string part in headers.Split(';', '\r', '\n'))
            {
                string t = part.Trim();
                if (t.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase)) return t.Substring(name.Length + 1).Trim('"');
            }
            return null;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        static object Route(Request rq, ref int status)
        {
            string path = rq.Path, m = rq.Method;
            bool get = m == "GET", post = m == "POST";
            if (path.StartsWith("__records/") && get && records.ContainsKey(path.Substring(10))) return records[path.Substring(10)];
            if (!open.Contains(path) && !path.StartsWith("__records/") && rq.User == null)
            {
                status = 401;
                return new JObject { ["error"] = "Unauthorized", ["status"] = 401 };
            }
            string a = path.StartsWith("modules/api/") ? path.Substring(12) : path;
            switch (a)
            {
                case "users/login" when post:
                    User u = users.FirstOrDefault(x => x.Email.Equals(S(rq, "email"), StringComparison.OrdinalIgnoreCase) && x.Password == S(rq, "password"));
                    if (u == null) return new JObject { ["error"] = "Invalid email or password" };
                    byte[] kb = new byte[20];
                    using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(kb);
                    string key = BitConverter.ToString(kb).Replace("-", "").ToLowerInvariant();
                    keys[key] = u;
                    return Ok("Logged in successfully.", new JObject { ["key"] = key, ["userId"] = u.Id.ToString(), ["profilePicture"] = Picture(u) });
                case "public/api/appSignin" when post:
                    User c = users.FirstOrDefault(x => x.Email.Equals(S(rq, "email"), StringComparison.OrdinalIgnoreCase));
                    if (c == null) return new JObject { ["error"] = "No cloud account uses this e-mail address." };
                    var list = new JObject();
                    foreach (string id in (instances.TryGetValue(c.Email, out string ids) ? ids : c.Id.ToString()).Split(','))
                        list[id] = "Instance " + id;
                    return new JObject { ["goToURL"] = "http://127.0.0.1:" + port + "/cloud", ["instances"] = list };
                case "outlook/versions" when get:
                    return Ok("", new JObject { ["webAppVersion"] = webApp, ["apiVersion"] = api, ["outlookVersion"] = outlook });
                case "modules/outlook/updates/latest" when get:
                    return new JObject { ["version"] = latest, ["url"] = "http://127.0.0.1:" + port + "/modules/outlook/updates/download", ["blockMsg"] = "" };
                case "modules/outlook/updates/download" when get:
                    return Setup();
                case "modules/outlook/license/checkAvailability":
                    return new JObject { ["status"] = "not-valid", ["error"] = "No licence is available for this user." };
                case "users/user_info":
                    return Ok("", new JObject { ["userId"] = rq.User.Id.ToString(), ["username"] = rq.User.UserName, ["email"] = rq.User.Email, ["firstName"] = rq.User.First, ["lastName"] = rq.User.Last, ["profilePicture"] = Picture(rq.User) });
                case "users/check_api":
                    return Ok("", new JObject { ["userId"] = rq.User.Id.ToString(), ["username"] = rq.User.UserName, ["profileName"] = (rq.User.First + " " + rq.User.Last).Trim() });
                case "companies/add" when get:
                    return Ok("", new JObject { ["Company_Legal_Types"] = legalTypes, ["Companies"] = Names("companies", "name"), ["Countries"] = countries, ["Currencies"] = currencies, ["company_categories"] = categories, ["company_sub_categories"] = subCategories });
                case "companies/add" when post:
                    return Party(rq, "companies", "company_id", "capitalCurrency", (string)rq.Form["name"], Required(rq, "name"));
                case "contacts/add" when get:
                    return Ok("", new JObject { ["formData"] = new JObject { ["countries"] = countries, ["categories"] = categories, ["currencies"] = currencies } });
                case "contacts/add" when post:
                    return Party(rq, "contacts", "contact_id", "currency_id", (S(rq, "firstName") + " " + S(rq, "lastName")).Trim(), Required(rq, "firstName", "lastName") ?? Duplicate(rq.Form));
                case "contacts/bulk_add" when post:
                    return BulkContacts(rq);
                case "contacts/manage_money_accounts" when post:
                    Add("money_accounts", new JObject { ["body"] = rq.Body, ["fields"] = rq.Form, ["userId"] = rq.User.Id });
                    return new JObject { ["result"] = true };
                case "cases/add_legal_matter" when get:
                case "cases/add_litigation" when get:
                case "cases/add" when get:
                    return Ok("", CaseLists(a.EndsWith("litigation") ? "2" : "1"));
                case "cases/load_data" when post:
                    return Ok("", S(rq, "litigationFlag") == "ip" ? IpLists() : CaseLists(S(rq, "litigationFlag") == "litigation" ? "2" : "1"));
                case "intellectual_properties/add" when get:
                    return Ok("", IpLists());
                case "cases/add_legal_matter" when post:
                case "cases/add_litigation" when post:
                case "cases/add" when post:
                case "intellectual_properties/add" when post:
                    return AddCase(rq, a);
                case "auth_users/autocomplete" when post:
                    string term = S(rq, "term").ToLowerInvariant();
                    return Ok("", new JArray(users.Where(x => teams[S(rq, "provider_group_id")] != null || rq.Form["provider_group_id"] == null)
                        .Where(x => (x.First + " " + x.Last).ToLowerInvariant().Contains(term))
                        .Select(x => new JObject { ["id"] = x.Id.ToString(), ["firstName"] = x.First, ["lastName"] = x.Last, ["name"] = x.First + " " + x.Last })));
                case "tasks/add" when get:
                    return Ok("", new JObject { ["task_types"] = taskTypes, ["priorities"] = priorities, ["statuses"] = taskStatuses, ["users"] = UserNames(), ["cases"] = CaseNames() });
                case "tasks/add" when post:
                    return Create(rq, "tasks", Required(rq, "title") ?? Exists(rq, "legal_case_id", "cases", false) ?? Exists(rq, "assigned_to", null, false));
                case "contracts/add" when get:
                    return Ok("", new JObject { ["types"] = contractTypes, ["statuses"] = contractStatuses, ["priorities"] = priorities, ["teams"] = teams, ["users"] = UserNames() });
                case "contracts/add" when post:
                    return Create(rq, "contracts", Required(rq, "name"));
                case "hearings/add" when get:
                    return Ok("", new JObject { ["cases"] = CaseNames(), ["users"] = UserNames() });
                case "hearings/add" when post:
                    return Create(rq, "hearings", Required(rq, "legal_case_id", "startDate") ?? Date(rq, "startDate") ?? Exists(rq, "legal_case_id", "cases", true));
                case "meetings/add" when get:
                    return Ok("", new JObject { ["users"] = UserNames() });
                case "meetings/add" when post:
                    return Create(rq, "meetings", Required(rq, "title", "start_date"));
                case "cases/attachment_add" when post:
                    return Attach(rq, "cases", "legal_case_id", null);
                case "cases/note_add" when post:
                    return Attach(rq, "cases", "case_id", "note");
                case "cases/email_note_add" when post:
                    return Attach(rq, "cases", "case_id", "email_note");
                case "tasks/attachment_add" when post:
                    return Attach(rq, "tasks", "task_id", null);
                case "documents/contract_upload_file" when post:
                    return Attach(rq, "contracts", "contract_id", null);
                case "contracts/email_note_add" when post:
                    return Attach(rq, "contracts", "contract_id", "email_note");
                case "cases/add_screen_transition" when post:
                    Add("transitions", new JObject { ["fields"] = rq.Form, ["userId"] = rq.User.Id });
                    return Ok("Transition saved.", new JObject());
            }
            if (get && (a.StartsWith("cases/edit/") || a.StartsWith("tasks/edit/")))
            {
                bool task = a[0] == 't';
                JObject r = Find(task ? "tasks" : "cases", a.Substring(11));
                if (r == null)
                {
                    status = 404;
                    return new JObject { ["error"] = "The record does not exist." };
                }
                var values = (JObject)r.DeepClone();
                values["dueDate"] = values["dueDate"] ?? values["due_date"] ?? "";
                values["caseArrivalDate"] = values["caseArrivalDate"] ?? values["arrivalDate"] ?? "";
                values["priority"] = values["priority"] ?? "";
                return Ok("", new JObject { ["formData"] = new JObject { ["priorities"] = priorities, ["statuses"] = task ? taskStatuses : caseStatuses, ["users"] = UserNames() }, [task ? "taskValues" : "caseValues"] = values });
            }
            status = 404;
            return new JObject { ["error"] = "Unknown route: " + m + " /" + path, ["status"] = 404 };
        }

        static JObject Ok(string msg, JToken data) => new JObject { ["error"] = "", ["success"] = new JObject { ["msg"] = msg, ["data"] = data } };

        static JObject D(params string[] kv)
        {
            var o = new JObject();
            for (int i = 0; i < kv.Length; i += 2) o[kv[i]] = kv[i + 1];
            return o;
        }

        static JArray L(JObject d) => new JArray(d.Properties().Select(p => new JObject { ["id"] = p.Name, ["name"] = p.Value }));

        static string S(Request rq, string k) => (string)rq.Form[k] ?? "";

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        static JObject Names(string kind, string field)
        {
            var o = new JObject();
            foreach (JObject r in records[kind]) o[(string)r["id"]] = (string)r[field];
            return o;
        }

        static JObject UserNames() => new JObject(users.Select(x => new JProperty(x.Id.ToString(), (x.First + " " + x.Last).Trim())));

        static JObject CaseNames() => new JObject(records["cases"].Select(r => new JProperty((string)r["id"], r["case_id"] + ": " + r["subject"])));

        static JObject CaseLists(string caseType) => new JObject
        {
            ["case_types"] = caseTypes, ["statuses"] = caseStatuses, ["priorities"] = priorities, ["stages"] = stages,
            ["provider_groups"] = teams, ["users"] = UserNames(), ["companies"] = Names("companies", "name"), ["contacts"] = Names("contacts", "fullName"),
            ["countries"] = countries, ["clientTypes"] = clientTypes, ["default_values"] = new JObject { ["provider_group_id"] = "1", ["case_type_id"] = caseType }
        };

        static JObject IpLists() => new JObject
        {
            ["IPR"] = L(ipRights), ["ip_classes"] = L(ipClasses), ["ip_subcategories"] = L(ipSubcategories), ["ip_statuses"] = L(ipStatuses),
            ["default_values"] = new JObject { ["provider_group_id"] = "1" }, ["clientTypes"] = clientTypes, ["Provider_Groups"] = L(teams),
            ["ip_names"] = L(ipNames), ["countries"] = countries, ["users"] = UserNames(), ["companies"] = Names("companies", "name"), ["contacts"] = Names("contacts", "fullName")
        };

        static JObject Required(Request rq, params string[] fields)
        {
            var e = new JObject();
            foreach (string f in fields) if (S(rq, f).Trim().Length == 0) e[f] = "The " + f + " field is required.";
            return e.Count > 0 ? new JObject { ["error"] = e } : null;
        }

        static JObject Date(Request rq, string f) =>
            DateTime.TryParseExact(S(rq, f), "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out _) ? null
            : new JObject { ["error"] = new JObject { [f] = "The " + f + " field must be a date (yyyy-MM-dd)." } };

        static JObject Exists(Request rq, string f, string kind, bool required)
        {
            string v = S(rq, f);
            if (v.Length == 0 && !required) return null;
            bool found = kind == null ? users.Any(x => x.Id.ToString() == v) : Find(kind, v) != null;
            return found ? null : new JObject { ["error"] = new JObject { [f] = "The " + f + " field does not name an existing record." } };
        }

        static JObject Duplicate(JObject f)
        {
            bool dup = records["contacts"].Any(r => string.Equals((string)r["firstName"], ((string)f["firstName"]).Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)r["lastName"], ((string)f["lastName"]).Trim(), StringComparison.OrdinalIgnoreCase));
            return dup ? new JObject { ["error"] = new JObject { ["firstName"] = "already exists", ["lastName"] = "already exists" } } : null;
        }

        static JObject Find(string kind, string id)
        {
            string n = new string((id ?? "").SkipWhile(c => !char.IsDigit(c)).ToArray());
            return records[kind].Cast<JObject>().FirstOrDefault(r => (string)r["id"] == n);
        }

        static JObject Add(string kind, JObject r)
        {
            counters.TryGetValue(kind, out int n);
            counters[kind] = ++n;
            r["id"] = n;
            r["createdOn"] = r["modifiedOn"] = Now();
            records[kind].Add(r);
            Save(kind);
            return r;
        }

        static void Save(string kind) => File.WriteAllText(Path.Combine(dataDir, kind + ".json"), records[kind].ToString());

        static JObject Stored(Request rq)
        {
            var r = (JObject)rq.Form.DeepClone();
            r["createdBy"] = rq.User.Id;
            r["files"] = new JArray();
            r["notes"] = new JArray();
            return r;
        }

        static JObject Create(Request rq, string kind, JObject error)
        {
            if (error != null) return error;
            JObject r = Add(kind, Stored(rq));
            return Ok("Record added successfully.", new JObject { ["id"] = r["id"] });
        }

        static JObject AddCase(Request rq, string route)
        {
            JObject error = Required(rq, "subject");
            if (error != null) return error;
            JObject r = Stored(rq);
            r["caseKind"] = route.StartsWith("intellectual") ? "ip" : route.EndsWith("litigation") ? "litigation" : route.EndsWith("legal_matter") ? "corporate" : S(rq, "litigationFlag") == "" ? "ip" : S(rq, "litigationFlag");
            Add("cases", r);
            string id = "M" + r["id"];
            r["case_id"] = id;
            Save("cases");
            return Ok("Case added successfully.", new JObject { ["case_id"] = id, ["id"] = id });
        }

        static JObject Party(Request rq, string kind, string idField, string currencyField, string name, JObject error)
        {
            if (error != null) return error;
            JObject r = Stored(rq);
            if (kind == "contacts")
            {
                r["firstName"] = S(rq, "firstName").Trim();
                r["lastName"] = S(rq, "lastName").Trim();
                r["fullName"] = name;
            }
            Add(kind, r);
            var accounts = new JArray();
            foreach (string c in S(rq, currencyField).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
            {
                string cid = currencies[c] != null ? c : currencies.Properties().FirstOrDefault(p => (string)p.Value == c.ToUpperInvariant())?.Name;
                if (cid == null) continue;
                accounts.Add(new JObject { ["organization_id"] = "1", ["organization_name"] = "Main Organization", ["currency_id"] = cid, ["currency"] = currencies[cid],
                    ["model_id"] = r["id"].ToString(), ["account_name"] = name.Trim() + " - " + currencies[cid], ["editable"] = "yes" });
            }
            r["money_accounts"] = accounts;
            Save(kind);
            return new JObject
            {
                ["error"] = "",
                ["success"] = new JObject
                {
                    ["msg"] = "Record added successfully.",
                    ["data"] = new JObject { [idField] = r["id"], ["money_accounts"] = accounts, ["flag_to_change_category"] = false },
                    ["categories"] = categories
                }
            };
        }

        static JObject BulkContacts(Request rq)
        {
            string body = rq.Body ?? "";
            int at = body.IndexOf("contacts=");
            string json = at < 0 ? "[]" : body.Substring(at + 9);
            JArray list;
            try { list = JArray.Parse(json); }
            catch (Exception) { list = JArray.Parse(WebUtility.UrlDecode(json)); }
            JArray created = new JArray(), existing = new JArray();
            foreach (JObject c in list.OfType<JObject>())
            {
                var one = new Request { Form = new JObject(c.Properties().Select(p => new JProperty(p.Name, p.Value.Type == JTokenType.Null ? "" : p.Value.ToString()))), User = rq.User };
                string name = (S(one, "firstName") + " " + S(one, "lastName")).Trim();
                JObject res = Party(one, "contacts", "contact_id", "currency_id", name, Required(one, "firstName", "lastName") ?? Duplicate(one.Form));
                (res["error"].Type == JTokenType.String && (string)res["error"] == "" ? created : existing).Add(name);
            }
            return Ok("Contacts processed.", new JObject { ["created"] = created, ["existing"] = existing });
        }

        static JObject Attach(Request rq, string kind, string idField, string noteKind)
        {
            JObject error = Required(rq, idField);
            if (error != null) return error;
            JObject r = Find(kind, S(rq, idField));
            if (r == null) return new JObject { ["error"] = new JObject { [idField] = "The " + idField + " field does not name an existing record." } };
            if (noteKind == null && rq.Files.Count == 0) return new JObject { ["error"] = new JObject { ["files"] = "No file was uploaded." } };
            string dir = Path.Combine(dataDir, "files", kind, r["id"].ToString());
            Directory.CreateDirectory(dir);
            var names = new JArray();
            foreach (var f in rq.Files)
            {
                string name = f.Key.Split('\\', '/').Last();
                if (name.Trim('.').Length == 0) continue;
                File.WriteAllBytes(Path.Combine(dir, name), f.Value);
                ((JArray)r["files"]).Where(x => (string)x["name"] == name).ToList().ForEach(x => x.Remove());
                ((JArray)r["files"]).Add(new JObject { ["name"] = name, ["size"] = f.Value.Length, ["path"] = "files/" + kind + "/" + r["id"] + "/" + name });
                names.Add(name);
            }
            var data = new JObject { ["files"] = names };
            if (noteKind != null)
            {
                var note = (JObject)rq.Form.DeepClone();
                note["noteKind"] = noteKind;
                note["recordKind"] = kind;
                note["recordId"] = r["id"];
                note["createdBy"] = rq.User.Id;
                note["files"] = names;
                Add("notes", note);
                ((JArray)r["notes"]).Add(note["id"]);
                data["id"] = note["id"];
            }
            r["modifiedOn"] = Now();
            Save(kind);
            return Ok(noteKind == null ? "Attachment(s) added successfully." : "Note added successfully.", data);
        }

        static JObject Picture(User u)
        {
            byte[] h = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(u.Email));
            var raw = new MemoryStream();
            for (int y = 0; y < 16; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < 16; x++) raw.Write(h, (x / 4 + y / 4) % 2 == 0 ? 0 : 3, 3);
            }
            var z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw.ToArray(), 0, (int)raw.Length);
            uint s1 = 1, s2 = 0;
            foreach (byte b in raw.ToArray()) { s1 = (s1 + b) % 65521; s2 = (s2 + s1) % 65521; }
            z.Write(BE((s2 << 16) | s1), 0, 4);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BE(16).Concat(BE(16)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return new JObject { ["type"] = "png", ["content"] = Convert.ToBase64String(png.ToArray()) };
        }

        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint c = 0xFFFFFFFF;
            foreach (byte b in td)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            s.Write(BE((uint)data.Length), 0, 4);
            s.Write(td, 0, td.Length);
            s.Write(BE(~c), 0, 4);
        }

        static byte[] Setup()
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (var w = new StreamWriter(zip.CreateEntry("version.txt").Open()))
                w.Write("App4Legal for Outlook " + latest + " (server stand-in package)\r\n");
            return ms.ToArray();
        }
    }
}
