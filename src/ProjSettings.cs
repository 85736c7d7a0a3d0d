using System.Configuration;
using Newtonsoft.Json;

//專案設定：資料庫連線與回應訊息
public static class ProjSettings
{
    public enum DsnKinds { Main, System }
    public enum MsgKinds { Info, Warning, Stop }

    //Web.config的connectionStrings，以DsnKinds為名稱
    public static string GetOdbcConnSettings(DsnKinds eKind)
    {
        // A missing entry returns null, so reading ConnectionString throws NullReferenceException.
        return ConfigurationManager.ConnectionStrings[eKind.ToString()].ConnectionString;
    }

    //回應前端的訊息物件(JSon)
    public static string GenMsgObj(MsgKinds eKind, string sMsg)
    {
        // The key is sent as an empty string.
        return GenMsgObj(eKind, "", sMsg);
    }
    public static string GenMsgObj(MsgKinds eKind, string sKey, string sMsg)
    {
        return JsonConvert.SerializeObject(new { kind = eKind.ToString(), key = sKey, msg = sMsg });
    }
}
