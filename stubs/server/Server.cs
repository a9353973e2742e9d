// Stand-in for MegaClash's game server (the manageuser, manageunit, manageupgrade and manageattack calls under
// /megaclash/): players kept in memory by localID, on 127.0.0.1 at the port given as argument.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public class Player
{
    public int id;
    public string username = "";
    public string email = "";
    public int gems = 500;
    public int knights = 0;
    public int level = 1;
    public DateTime upgradeEnd = DateTime.MinValue;
}

public class Server
{
    public Dictionary<string, Player> players = new Dictionary<string, Player>();
    int clashes = 0;

    public static void Main(string[] args)
    {
        new Server(int.Parse(args[0]));
        Console.WriteLine("MegaClash server stand-in on http://127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public Server(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/megaclash/");
        listener.Start();
        new Thread(() =>
        {
            while (true) Answer(listener.GetContext());
        }) { IsBackground = true }.Start();
    }

    void Answer(HttpListenerContext context)
    {
        NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
        string localID = form["localID"] ?? "";
        if (!players.TryGetValue(localID, out Player p)) players[localID] = p = new Player { id = players.Count + 1 };
        string answer = null;
        switch (context.Request.Url.AbsolutePath)
        {
            case "/megaclash/manageuser.php":
                p.username = form["username"] ?? p.username;
                p.email = form["email"] ?? p.email;
                p.gems += Field(form, "bonus");
                answer = p.gems + "*" + p.knights + "*0*0*" + p.level + "*" + CastleTime(p) + "*";
                break;
            case "/megaclash/manageunit.php":
                int knights = Field(form, "knight");
                if (knights > 0) p.gems -= knights;
                p.knights += knights;
                answer = p.gems + "*" + p.knights + "*";
                break;
            case "/megaclash/manageupgrade.php":
                if (form["type"] == "buy" && form["object"] == "castle" && p.gems >= StaticData.Price(p.level) && CastleTime(p) == 0)
                {
                    p.gems -= StaticData.Price(p.level);
                    p.upgradeEnd = DateTime.UtcNow.AddSeconds(StaticData.TimeToUpgrade(p.level));
                }
                answer = p.gems + "*" + CastleTime(p) + "*";
                break;
            case "/megaclash/manageattack.php":
                int type = Field(form, "type");
                int killed = type > 0 ? Field(form, "knight") : 0;
                int clashId = type == 0 ? ++clashes : Field(form, "clashid");
                if (type == 1) p.gems += 2 * killed;
                Player red = type == 0
                    ? players.Values.FirstOrDefault(o => o != p && o.knights > 0)
                    : players.Values.FirstOrDefault(o => o.id == Field(form, "redid"));
                if (red == null) answer = Math.Max(0, 10 * p.level - killed) + "*0*0*" + p.level + "*0*Castle*" + clashId + "*";
                else
                {
                    red.knights = Math.Max(0, red.knights - killed);
                    answer = red.knights + "*0*0*" + red.level + "*" + red.id + "*" + red.username + "*" + clashId + "*";
                }
                break;
        }
        context.Response.StatusCode = answer == null ? 404 : 200;
        byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static int Field(NameValueCollection form, string name)
    {
        int.TryParse(form[name], out int value);
        return value;
    }

    static int CastleTime(Player p)
    {
        int left = (int)Math.Ceiling((p.upgradeEnd - DateTime.UtcNow).TotalSeconds);
        if (left > 0) return left;
        if (p.upgradeEnd != DateTime.MinValue) p.level += 1;
        p.upgradeEnd = DateTime.MinValue;
        return 0;
    }
}
