/*
 * Calls the game server's HTTP API for leaderboard users, the game version and invitations. Each
 * static method joins its fields as Name=value pairs, appends the shared key and MD5-hashes that
 * string into Sign. It then sends the same fields plus Sign as a form string through HttpUtils, by
 * POST or GET depending on the endpoint. The JSON reply is mapped with LitJson onto a ResponseBase
 * subclass. No method catches exceptions, so network and parse failures reach the caller.
 */
using System.Collections.Generic;
using GemTD_API.Communication.Request;
using GemTD_API.Communication.Response;
using System.Security.Cryptography;
using LitJson;

public class ApiManager
{

    /// <summary>
    /// The key is part of every signature string but never goes into the post data, so client and
    /// server must hold the same value for signatures to match.
    /// </summary>
    private static string key = "YOUR_API_SIGN_KEY";
    /// <summary>
    /// Rebuilt on each access, so a change to GlobalManager.serverHost applies from the next call
    /// on.
    /// </summary>
    private static string apiUrl { get { return "http://" + GlobalManager.serverHost + ":9003/api/"; } }

    public ApiManager()
    {
    }


    public static bool Create(string deviceID, string name, string imageName, int level, int score, int chickenCount, int damage)
    {
        // The hashed string has no separators and follows the field order of postData, with Gold
        // always 0. Name enters the hash unescaped while postData escapes it, so the signature
        // covers the decoded name.
        string sign = EncryptUtils.MD5Encrypt("DeviceID=" + deviceID + "Name=" + name + "ImageName=" + imageName + "Level=" + level + "Score=" + score + "Gold=0Damage=" + damage + "ChickenTimes=" + chickenCount + "Key=" + key);
        // Only name is URL-escaped here; the other values are sent as given.
        string postData = "DeviceID=" + deviceID + "&Name=" + System.Uri.EscapeDataString(name) + "&ImageName=" + imageName + "&Level=" + level + "&Score=" + score + "&Gold=0&Damage=" + damage + "&ChickenTimes=" + chickenCount + "&Sign=" + sign;
        var url = apiUrl + "user/Create";
        var result = HttpUtils.HttpPost(url, postData);

        var resp = JsonMapper.ToObject<CreateResponse>(result);
        // Only Result reaches the caller, and the reply's ErrorCode and ErrorMsg are dropped.
        return resp.Result;
    }

    public static bool Update(string deviceID, int level, int score, int chickenCount, int damage)
    {
        // Same signing scheme as Create, without Name and ImageName.
        string sign = EncryptUtils.MD5Encrypt("DeviceID=" + deviceID + "Level=" + level + "Score=" + score + "Gold=0Damage=" + damage + "ChickenTimes=" + chickenCount + "Key=" + key);
        string postData = "DeviceID=" + deviceID + "&Level=" + level + "&Score=" + score + "&Gold=0&Damage=" + damage + "&ChickenTimes=" + chickenCount + "&Sign=" + sign;

        var url = apiUrl + "user/Update";
        var result = HttpUtils.HttpPost(url, postData);

        var resp = JsonMapper.ToObject<UpdateResponse>(result);
        return resp.Result;
    }

    public static List<UserT> List(int rankType)
    {
        // For rankType 1 the hashed string is "RankType=1Key=" followed by the key.
        string sign = EncryptUtils.MD5Encrypt("RankType=" + rankType + "Key=" + key);
        string postData = "RankType=" + rankType + "&Sign=" + sign;

        var url = apiUrl + "user/List";
        // The read calls pass the same kind of form string to HttpGet.
        var result = HttpUtils.HttpGet(url, postData);

        var resp = JsonMapper.ToObject<ListResponse>(result);
        // LitJson leaves List null when the reply has no List key.
        return resp.List;
    }
    public static int Rank(string deviceID, int rankType)
    {
        string sign = EncryptUtils.MD5Encrypt("DeviceID=" + deviceID + "RankType=" + rankType + "Key=" + key);
        string postData = "DeviceID=" + deviceID + "&RankType=" + rankType + "&Sign=" + sign;

        var url = apiUrl + "user/Rank";
        var result = HttpUtils.HttpGet(url, postData);

        var resp = JsonMapper.ToObject<RankResponse>(result);
        return resp.Rank;

    }

    /// <summary>
    /// Returns the whole response, so callers get GameVersion, RedirectURL and ServerDate along
    /// with Result.
    /// </summary>
    public static VersionResponse GetGameVersion(string platform) 
    {
        string sign = EncryptUtils.MD5Encrypt("Platform=" + platform + "Key=" + key);
        string postData = "Platform=" + platform + "&Sign=" + sign;  
        var url = apiUrl + "version";
        var result = HttpUtils.HttpGet(url, postData);

        var resp = JsonMapper.ToObject<VersionResponse>(result);
        return resp;  
    }

    /// <summary>
    /// The invitation calls return the full response, so callers must check Result and ErrorCode
    /// themselves.
    /// </summary>
    public static CreateInvitationResponse CreateInvitation(string deviceID)
    { 
        string sign = EncryptUtils.MD5Encrypt("DeviceID=" + deviceID + "Key=" + key);
        string postData = "DeviceID=" + deviceID + "&Sign=" + sign;  
        var url = apiUrl + "CreateInvitation";
        var result = HttpUtils.HttpPost(url, postData);

        var resp = JsonMapper.ToObject<CreateInvitationResponse>(result);
        return resp;  
    }

    public static GetInvitationInfoResponse GetInvitationInfo(int invitationID) 
    {
        string sign = EncryptUtils.MD5Encrypt("InvitationID=" + invitationID + "Key=" + key);
        string postData = "InvitationID=" + invitationID + "&Sign=" + sign;  
        var url = apiUrl + "GetInvitationInfo";
        var result = HttpUtils.HttpGet(url, postData);
 
        var resp = JsonMapper.ToObject<GetInvitationInfoResponse>(result);
        return resp;
    }

    public static ValidationInvitationResponse ValidationInvitation(int invitationID)
    {
        // ToString gives the same text as the implicit conversion used in the other invitation
        // calls.
        string sign = EncryptUtils.MD5Encrypt("InvitationID=" + invitationID.ToString() + "Key=" + key);
        string postData = "InvitationID=" + invitationID.ToString() + "&Sign=" + sign;  
        var url = apiUrl + "ValidationInvitation";
        var result = HttpUtils.HttpPost(url, postData);

        var resp = JsonMapper.ToObject<ValidationInvitationResponse>(result);
        return resp;  
    }

    public static ReceiveInvitationCoinResponse ReceiveInvitationCoin(int invitationID) 
    {
        string sign = EncryptUtils.MD5Encrypt("InvitationID=" + invitationID + "Key=" + key);
        string postData = "InvitationID=" + invitationID + "&Sign=" + sign;  
        var url = apiUrl + "ReceiveInvitationCoin";
        var result = HttpUtils.HttpPost(url, postData);
 
        var resp = JsonMapper.ToObject<ReceiveInvitationCoinResponse>(result);
        return resp;
    }

    

    /// <summary>
    /// This is an instance method, unlike the calls above. It maps the ErrorCode values "01" to
    /// "05" to messages, and any other code, null included, to an empty string.
    /// </summary>
    public string getErrMessage(string errCode)
    {

        switch (errCode)
        {
            case "01":
                return "未知错误!";
            case "02":
                return "签名验证失败!";
            case "03":
                return "没有影响行数!";
            case "04":
                return "验证码无效!";
            case "05":
                return "邀请超上限!";
        }

        return string.Empty;

    }

}


namespace GemTD_API.Communication.Request
{
    public class CreateRequest
    {
        public CreateRequest()
        {
        }

        public string DeviceID { get; set; }
        public string Name { get; set; }
        public string Sign { get; set; }

    }

    public class UpdateRequest
    {
        public UpdateRequest()
        {
        }

        public string Sign { get; set; }
        public int Level { get; set; }
        public string DeviceID { get; set; }
    }

    public class UpdateUserRequest
    {
        public UpdateUserRequest()
        {
        }

        public string Sign { get; set; }
        public string Name { get; set; }
        public string ImageName { get; set; }
        public string DeviceID { get; set; }
    }
}

namespace GemTD_API.Communication.Response
{
    /// <summary>
    /// Base of every reply. JsonMapper matches JSON keys to these property names, so a renamed
    /// property is left at its default.
    /// </summary>
    public class ResponseBase
    {
        public ResponseBase()
        {

        }

        public bool Result { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class CreateInvitationResponse : ResponseBase
    {
        public CreateInvitationResponse()
        {
        }
        public int InvitationID { get; set; }
    }

    public class CreateResponse : ResponseBase
    {
        public CreateResponse()
        {
        }
    }

    public class GetInvitationInfoResponse : ResponseBase
    {
        public GetInvitationInfoResponse()
        {
        }

        public int TotalInvitationCount { get; set; }
        public int TotalCoinCount { get; set; }
        public int UnclaimedCoinCount { get; set; }
    }

    public class ListResponse : ResponseBase
    {
        public ListResponse()
        {
        }
        public  List<UserT> List { get; set; }
    }

    public class RankResponse : ResponseBase
    {
        public RankResponse()
        {
        }
        public int Rank { get; set; }
    }

    public class ReceiveInvitationCoinResponse : ResponseBase
    {
        public ReceiveInvitationCoinResponse()
        {
        }
    }

    public class UpdateResponse : ResponseBase
    {
        public UpdateResponse()
        {
        }
    }

    public class UpdateUserResponse : ResponseBase
    {
        public UpdateUserResponse()
        {
        }
    }

    public class ValidationInvitationResponse : ResponseBase
    {
        public ValidationInvitationResponse()
        {
        }
    }

    public class VersionResponse : ResponseBase
    {
        public VersionResponse() { }
        public string GameVersion { get; set; }
        public string RedirectURL { get; set; }
        public string ServerDate { get; set;}
    }
}

/// <summary>
/// One leaderboard row inside ListResponse; its property names must match the reply's JSON keys for
/// LitJson to fill them.
/// </summary>
public class UserT
{
    public UserT()
    {
    }

    public int ID { get; set; }
    public string DeviceID { get; set; }
    public string Name { get; set; }
    public string ImageName { get; set; }
    public int Level { get; set; }
    public int Score { get; set; }
    public int Gold { get; set; }
    public int Rank { get; set; }

    public int Damage { get; set; }
    public int ChickenTimes { get; set; }     
}
