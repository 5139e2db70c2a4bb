// Stand-in for MegaClash's game server: not the real one, just enough for the client's code to run and keep
// its state. It listens on 127.0.0.1 on the port it is given, keeps the accounts in memory by localID and
// answers the four pages with the client's own rules (StaticData's tables). Castles to attack: castles.csv.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;

public class GameServer : IDisposable
{
    class Account
    {
        public int gems = 500, knights, archers, mage, level;
        public DateTime upgradeEnd;
    }

    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    readonly string[][] castles = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "castles.csv")).Skip(2).Select(l => l.Split(',')).ToArray();
    readonly HttpListener listener = new HttpListener();
    int nextCastle, clashes;

    public GameServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string answer;
            lock (accounts)
            {
                answer = Answer(Path.GetFileName(context.Request.Url.AbsolutePath), form);
            }
            if (answer == null)
            {
                context.Response.StatusCode = 404;
                answer = "Not found";
            }
            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
            {
                writer.Write(answer);
            }
        }
    }

    string Answer(string page, NameValueCollection form)
    {
        string localID = form["localID"] ?? string.Empty;
        if (!accounts.TryGetValue(localID, out Account a))
        {
            accounts[localID] = a = new Account();
        }
        int Field(string name) => int.TryParse(form[name], out int value) ? value : 0;
        DateTime now = DateTime.UtcNow;
        switch (page)
        {
            case "manageuser.php":
                if (a.upgradeEnd != default && now >= a.upgradeEnd)
                {
                    a.level++;
                    a.upgradeEnd = default;
                }
                return a.gems + "*" + a.knights + "*" + a.archers + "*" + a.mage + "*" + a.level + "*" + Math.Max(0, (int)Math.Ceiling((a.upgradeEnd - now).TotalSeconds)) + "*";
            case "manageunit.php":
                a.gems -= Math.Max(Field("knight"), 0) + 2 * Math.Max(Field("archer"), 0);
                a.knights += Field("knight");
                a.archers += Field("archer");
                return "OK";
            case "manageupgrade.php":
                if (form["type"] == "buy" && form["object"] == "castle" && a.gems >= StaticData.Price(a.level))
                {
                    a.gems -= StaticData.Price(a.level);
                    a.upgradeEnd = now.AddSeconds(StaticData.TimeToUpgrade(a.level));
                }
                return "OK";
            case "manageattack.php":
                switch (Field("type"))
                {
                    case 0:
                        int i = nextCastle++ % castles.Length;
                        string[] c = castles[i];
                        return c[2] + "*" + c[3] + "*" + c[4] + "*" + c[1] + "*" + (i + 1) + "*" + c[0] + "*" + ++clashes + "*";
                    case 1:
                        a.gems += 2 * (Field("knight") + Field("archer"));
                        break;
                    case 3:
                        a.gems += 200;
                        break;
                }
                return "OK";
        }
        return null;
    }

    public void Dispose()
    {
        listener.Close();
    }
}
