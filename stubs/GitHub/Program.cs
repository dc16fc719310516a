// Stand-in for GitHub's releases API: not GitHub. GitHub can't be reached here; this answers, on 127.0.0.1,
// the two calls that RevitAddinUpdater makes, from a folder laid out as <owner>/<repo>/<tag>/<asset files>:
//   GET [api/v3/]repos/{owner}/{repo}/releases/latest      the release whose tag has the highest numbers
//   GET [api/v3/]repos/{owner}/{repo}/releases/assets/{id} the bytes of that asset
// A request whose token is not the one given at the start gets 401; one that fits nothing gets 404.
// Start: mono GitHub.exe <port> <folder> <token>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace GitHubStandIn
{
    public static class Programma
    {
        public static void Main(string[] args)
        {
            HttpListener ascoltatore = Avvia(int.Parse(args[0]));
            Console.WriteLine("In ascolto su 127.0.0.1:" + args[0] + ", rilasci da " + Path.GetFullPath(args[1]));
            Servi(ascoltatore, args[1], args[2]);
        }

        public static HttpListener Avvia(int porta)
        {
            HttpListener ascoltatore = new HttpListener();
            ascoltatore.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            ascoltatore.Start();
            return ascoltatore;
        }

        public static void Servi(HttpListener ascoltatore, string cartella, string token)
        {
            while (true)
            {
                HttpListenerContext contesto = ascoltatore.GetContext();
                try
                {
                    Rispondi(contesto, cartella, token);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    contesto.Response.StatusCode = 500;
                }
                contesto.Response.Close();
            }
        }

        private static void Rispondi(HttpListenerContext contesto, string cartella, string token)
        {
            HttpListenerResponse risposta = contesto.Response;
            string autorizzazione = contesto.Request.Headers["Authorization"] ?? "";
            if (autorizzazione.Split(' ').Last() != token)
            {
                risposta.StatusCode = 401;
                return;
            }
            // Octokit mette "api/v3/" davanti al percorso per un indirizzo che non è quello di GitHub
            string percorso = Regex.Replace(contesto.Request.Url.AbsolutePath, "^/(api/v3/)?", "");
            Match richiesta = Regex.Match(percorso, "^repos/([^/]+)/([^/]+)/releases/(latest|assets/([0-9]+))$");
            string cartellaRepo = Path.Combine(cartella, richiesta.Groups[1].Value, richiesta.Groups[2].Value);
            if (!richiesta.Success || !Directory.Exists(cartellaRepo))
            {
                risposta.StatusCode = 404;
                return;
            }
            // Gli id degli asset sono le posizioni dei file del repository, in ordine di percorso
            string[] asset = Directory.GetFiles(cartellaRepo, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            if (richiesta.Groups[4].Success)
            {
                int id = int.Parse(richiesta.Groups[4].Value);
                if (id < 1 || id > asset.Length)
                {
                    risposta.StatusCode = 404;
                    return;
                }
                risposta.ContentType = "application/octet-stream";
                byte[] contenuto = File.ReadAllBytes(asset[id - 1]);
                risposta.OutputStream.Write(contenuto, 0, contenuto.Length);
                return;
            }
            string ultimo = Directory.GetDirectories(cartellaRepo).Select(Path.GetFileName).OrderBy(Numeri, new ConfrontoNumeri()).LastOrDefault();
            if (ultimo is null)
            {
                risposta.StatusCode = 404;
                return;
            }
            string cartellaRilascio = Path.Combine(cartellaRepo, ultimo);
            var rilascio = new
            {
                tag_name = ultimo,
                assets = asset.Select((f, i) => new { id = i + 1, name = Path.GetFileName(f), cartella = Path.GetDirectoryName(f) })
                    .Where(a => a.cartella == cartellaRilascio)
                    .Select(a => new { a.id, a.name })
            };
            risposta.ContentType = "application/json";
            byte[] json = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(rilascio));
            risposta.OutputStream.Write(json, 0, json.Length);
        }

        private static int[] Numeri(string tag) => Regex.Matches(tag, "[0-9]+").Cast<Match>().Select(m => int.Parse(m.Value)).ToArray();

        // Il primo numero che differisce decide
        private class ConfrontoNumeri : System.Collections.Generic.IComparer<int[]>
        {
            public int Compare(int[] a, int[] b)
            {
                for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
                {
                    if (a[i] != b[i])
                        return a[i].CompareTo(b[i]);
                }
                return a.Length.CompareTo(b.Length);
            }
        }
    }
}
