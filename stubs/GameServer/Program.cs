// Stand-in for the game server, which can't be had here: answers the app's point and stamp
// requests on 127.0.0.1 at the port given (`dotnet run --project stubs/GameServer -- 8080`).
// A user gets each point or stamp once a day by this server's clock (PointGet, else NoGet); a
// point adds 1 to the user's total, a stamp its getPoint. Replies "<Status> <total>". State is in
// memory only.
using System.Net;

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
listener.Start();
Console.WriteLine("game server on port " + args[0]);

var granted = new HashSet<string>();
var totals = new Dictionary<string, int>();
while (true)
{
    HttpListenerContext context = listener.GetContext();
    var query = context.Request.QueryString;
    string kind = context.Request.Url.AbsolutePath.Trim('/');
    string uuid = query["uuid"] ?? "";
    string reply;
    if (kind == "point" || kind == "stamp")
    {
        string item = kind == "point" ? query["itemID"] : query["eventID"] + "/" + query["pointID"];
        bool get = granted.Add(string.Join("|", uuid, kind, item, DateTime.Now.ToString("yyyy-MM-dd")));
        if (get) totals[uuid] = totals.GetValueOrDefault(uuid) + (kind == "point" ? 1 : int.Parse(query["getPoint"] ?? "0"));
        reply = (get ? "PointGet " : "NoGet ") + totals.GetValueOrDefault(uuid);
    }
    else
    {
        context.Response.StatusCode = 404;
        reply = "not found";
    }
    using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(reply);
}
