// Stands in for the TP200 upgrade service that 013 Mirorel.TP200.Upgrader calls (PCLogin, PCLogout, PCGetMaster,
// PCCheckVersion) and for its download server (GET /files/...). Everything comes from the data folder
// upgrader-data/ beside this file (or the folder named by the UPGRADER_DATA environment variable):
//   users.txt      account=password,serial          (the sign-in list; kept plain)
//   packages.txt   lang|name|folder|fwid|fwver|up_time|tree   (tree: a folder under packages/)
//   packages/<tree>/...   the device tree of one package; its zip gets a 4-character prefix on every file name
//   app/<version>/...     an app build; PCCheckVersion offers the newest one above the caller's version
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Mirorel.ServiceStub
{
    static class UpgraderMethods
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        private static string DataFolder
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UPGRADER_DATA");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string data = Path.Combine(dir.FullName, "upgrader-data");
                    if (Directory.Exists(data)) return data;
                }
                throw new StubException(500, "upgrader-data not found");
            }
        }

        private static string BaseUrl(StubRequest req)
        {
            return "http://127.0.0.1:" + req.Context.Request.Url.Port + "/files/";
        }

        private static string[] Lines(string file)
        {
            return System.IO.File.ReadAllLines(Path.Combine(DataFolder, file), Encoding.UTF8)
                .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
        }

        private static void CheckToken(StubRequest req)
        {
            lock (tokens)
            {
                if (string.IsNullOrEmpty(req["token"]) || !tokens.ContainsKey(req["token"]))
                    throw new StubException(406, "session timeout");
            }
        }

        [StubMethod("PCLogin")]
        static object PCLogin(StubRequest req)
        {
            foreach (string line in Lines("users.txt"))
            {
                string[] kv = line.Split(new[] { '=' }, 2);
                string[] pw = kv[1].Split(',');
                if (kv[0] == req["account"] && pw[0] == req["password"])
                {
                    string token = Guid.NewGuid().ToString("N");
                    lock (tokens) tokens[token] = kv[0];
                    return new { token = token, sno = pw[1] };
                }
            }
            throw new StubException(1001, "Wrong account or password");
        }

        [StubMethod("PCLogout")]
        static object PCLogout(StubRequest req)
        {
            lock (tokens) tokens.Remove(req["token"] ?? "");
            return true;
        }

        [StubMethod("PCGetMaster")]
        static object PCGetMaster(StubRequest req)
        {
            CheckToken(req);
            return Lines("packages.txt").Select(l => l.Split('|')).Where(f => f[0] == req["lang"])
                .Select(f => new { name = f[1], folder = f[2], fwid = f[3], fwver = f[4], up_time = DateTime.Parse(f[5]), url = BaseUrl(req) + "packages/" + f[6] + ".zip" })
                .ToArray();
        }

        [StubMethod("PCCheckVersion")]
        static object PCCheckVersion(StubRequest req)
        {
            CheckToken(req);
            string appDir = Path.Combine(DataFolder, "app");
            Version ver = new Version(req["ver"]);
            Version newest = !Directory.Exists(appDir) ? null : Directory.GetDirectories(appDir)
                .Select(d => new Version(Path.GetFileName(d))).OrderByDescending(v => v).FirstOrDefault();
            return newest != null && newest > ver ? BaseUrl(req) + "app/" + newest + ".zip" : "";
        }

        /// <summary>
        /// GET /files/packages/&lt;tree&gt;.zip or /files/app/&lt;version&gt;.zip: the folder zipped on the fly.
        /// </summary>
        [StubMethod("/files/")]
        static object Files(StubRequest req)
        {
            string rel = Uri.UnescapeDataString(req.Path.Substring("/files/".Length));
            string source = rel.EndsWith(".zip") ? Path.Combine(DataFolder, rel.Substring(0, rel.Length - ".zip".Length)) : "";
            if (!Directory.Exists(source))
                return new RawReply(Encoding.UTF8.GetBytes("not found"), "text/plain", 404);
            bool prefixed = rel.StartsWith("packages/");
            using (var zip = new Ionic.Zip.ZipFile(Encoding.UTF8))
            {
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string name = file.Substring(source.Length + 1).Replace('\\', '/');
                    int slash = name.LastIndexOf('/') + 1;
                    if (prefixed) name = name.Substring(0, slash) + Guid.NewGuid().ToString("N").Substring(0, 4) + name.Substring(slash);
                    zip.AddEntry(name, System.IO.File.ReadAllBytes(file));
                }
                var ms = new MemoryStream();
                zip.Save(ms);
                return new RawReply(ms.ToArray(), "application/zip");
            }
        }
    }
}
