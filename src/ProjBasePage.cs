using System;
using System.Linq;
using System.Web;
using Newtonsoft.Json;

//各頁面共用的基底類別
public class ProjBasePage : System.Web.UI.Page
{
    //讀取要求值，無值時回傳預設值；bDecode：值為前端送回經UrlEncode的字串，再解碼一次
    protected T GetQueryString<T>(string sName, T oDefault, bool bDecode = false)
    {
        string sValue = Request[sName];
        if (string.IsNullOrEmpty(sValue)) return oDefault;
        if (bDecode) sValue = HttpUtility.UrlDecode(sValue);
        // Text that does not parse, such as "abc" for int, makes ChangeType throw.
        return (T)Convert.ChangeType(sValue, typeof(T));
    }

    //Grid欄位：欄位名稱與其多語系標記(JSon)
    protected string FilterL10nColumn(string sColumns, string sL10n)
    {
        return JsonConvert.SerializeObject(sColumns.Split(',')
            .Select(c => c.Trim().Trim('[', ']'))
            .Select(c => new { field = c, title = "{" + sL10n + "." + c + "}" }));
    }

    protected string GetPageUrl()
    {
        return Request.Path;
    }

    protected string UrlEncode(string sValue)
    {
        return HttpUtility.UrlEncode(sValue);
    }

    protected DateTime GetSysDateTime()
    {
        return DateTime.Now;
    }

    //錯誤記錄：寫入主機的錯誤輸出
    protected void WriteErrorLog(Exception ex)
    {
        Console.Error.WriteLine(DateTime.Now + " " + Request.Path + " " + ex);
    }
}
