/*
 * Stand-in for the game's server machine: the web API ApiManager calls under /api/. Each request's
 * Sign must be the lowercase hex MD5 (UTF-8) of the fields ApiManager signs, in its order, then
 * "Key=" and the key; a bad one is refused with ErrorCode "02". Users and invitations are kept in
 * memory; answers take the JSON shapes of ApiManager's Response classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public class WebApi
{
    private const string Key = "YOUR_API_SIGN_KEY";
    private const int ListSize = 100;
    private const int InvitationLimit = 10;
    private const int InvitationCoins = 100;

    // One row of user/List, as UserT reads it.
    public class User
    {
        public int ID;
        public string DeviceID;
        public string Name;
        public string ImageName;
        public int Level;
        public int Score;
        public int Gold;
        public int Rank;
        public int Damage;
        public int ChickenTimes;
    }

    private class Invitation
    {
        public string DeviceID;
        public int Count;
        public int Coins;
        public int Unclaimed;
    }

    private static readonly Dictionary<string, string[]> signedFields = new Dictionary<string, string[]>
    {
        { "user/Create", new[] { "DeviceID", "Name", "ImageName", "Level", "Score", "Gold", "Damage", "ChickenTimes" } },
        { "user/Update", new[] { "DeviceID", "Level", "Score", "Gold", "Damage", "ChickenTimes" } },
        { "user/List", new[] { "RankType" } },
        { "user/Rank", new[] { "DeviceID", "RankType" } },
        { "version", new[] { "Platform" } },
        { "CreateInvitation", new[] { "DeviceID" } },
        { "GetInvitationInfo", new[] { "InvitationID" } },
        { "ValidationInvitation", new[] { "InvitationID" } },
        { "ReceiveInvitationCoin", new[] { "InvitationID" } },
    };

    private readonly HttpListener listener = new HttpListener();
    private readonly List<User> users = new List<User>();
    private readonly Dictionary<int, Invitation> invitations = new Dictionary<int, Invitation>();
    private int nextInvitationId = 100000;

    public void Start(string host, int port)
    {
        listener.Prefixes.Add("http://" + host + ":" + port + "/api/");
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            // One phone's dropped connection ends only its own request.
            try
            {
                HttpListenerRequest request = context.Request;
                string path = request.Url.AbsolutePath.Substring("/api/".Length);
                string query = request.HttpMethod == "POST" ? new StreamReader(request.InputStream).ReadToEnd() : request.Url.Query.TrimStart('?');
                string json = signedFields.ContainsKey(path) ? Answer(path, Parse(query)) : null;
                byte[] body = Encoding.UTF8.GetBytes(json ?? string.Empty);
                context.Response.StatusCode = json == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }
    }

    private static Dictionary<string, string> Parse(string query)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in query.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0)
            {
                form[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }
        return form;
    }

    private string Answer(string path, Dictionary<string, string> form)
    {
        Func<string, string> text = name => form.ContainsKey(name) ? form[name] : string.Empty;
        Func<string, int> number = name => int.Parse(text(name));
        string signed = string.Concat(signedFields[path].Select(name => name + "=" + text(name))) + "Key=" + Key;
        if (text("Sign") != EncryptUtils.MD5Encrypt(signed))
        {
            return Error("02", "sign check failed");
        }
        try
        {
            User user = users.Find(u => u.DeviceID == text("DeviceID"));
            Invitation invitation = null;
            if (form.ContainsKey("InvitationID"))
            {
                invitations.TryGetValue(number("InvitationID"), out invitation);
            }
            switch (path)
            {
                case "user/Create":
                case "user/Update":
                    if (user == null && path == "user/Update")
                    {
                        return Error("03", "no such user");
                    }
                    if (user == null)
                    {
                        user = new User { ID = users.Count + 1, DeviceID = text("DeviceID") };
                        users.Add(user);
                    }
                    if (path == "user/Create")
                    {
                        user.Name = text("Name");
                        user.ImageName = text("ImageName");
                    }
                    user.Level = number("Level");
                    user.Score = number("Score");
                    user.Gold = number("Gold");
                    user.Damage = number("Damage");
                    user.ChickenTimes = number("ChickenTimes");
                    return Ok();
                case "user/List":
                    List<User> list = Ranked(number("RankType")).Take(ListSize).ToList();
                    return Ok("List", list);
                case "user/Rank":
                    return Ok("Rank", Ranked(number("RankType")).IndexOf(user) + 1);
                case "version":
                    return Ok("GameVersion", "1.0.5", "RedirectURL", string.Empty, "ServerDate", DateTime.Now.ToString("yyyyMMdd"));
                case "CreateInvitation":
                    int id = invitations.FirstOrDefault(pair => pair.Value.DeviceID == text("DeviceID")).Key;
                    if (id == 0)
                    {
                        id = ++nextInvitationId;
                        invitations[id] = new Invitation { DeviceID = text("DeviceID") };
                    }
                    return Ok("InvitationID", id);
            }
            if (invitation == null)
            {
                return Error("04", "no such invitation");
            }
            switch (path)
            {
                case "GetInvitationInfo":
                    return Ok("TotalInvitationCount", invitation.Count, "TotalCoinCount", invitation.Coins, "UnclaimedCoinCount", invitation.Unclaimed);
                case "ValidationInvitation":
                    if (invitation.Count >= InvitationLimit)
                    {
                        return Error("05", "invitation limit reached");
                    }
                    invitation.Count++;
                    invitation.Coins += InvitationCoins;
                    invitation.Unclaimed += InvitationCoins;
                    return Ok();
                default:
                    if (invitation.Unclaimed == 0)
                    {
                        return Error("03", "nothing to claim");
                    }
                    invitation.Unclaimed = 0;
                    return Ok();
            }
        }
        catch (Exception e)
        {
            return Error("01", e.Message);
        }
    }

    /// <summary>
    /// Users by the figure RankPanel shows for the rank type, highest first; each Rank is the place.
    /// </summary>
    private List<User> Ranked(int rankType)
    {
        Func<User, int>[] figures = { u => u.Level, u => u.Score, u => u.Gold, u => u.Damage, u => u.ChickenTimes };
        List<User> ranked = users.OrderByDescending(figures[rankType]).ToList();
        for (int i = 0; i < ranked.Count; i++)
        {
            ranked[i].Rank = i + 1;
        }
        return ranked;
    }

    private static string Ok(params object[] fields)
    {
        Dictionary<string, object> answer = new Dictionary<string, object> { { "Result", true } };
        for (int i = 0; i < fields.Length; i += 2)
        {
            answer[(string)fields[i]] = fields[i + 1];
        }
        return JsonMapper.ToJson(answer);
    }

    private static string Error(string code, string message)
    {
        return JsonMapper.ToJson(new Dictionary<string, object> { { "Result", false }, { "ErrorCode", code }, { "ErrorMsg", message } });
    }
}
