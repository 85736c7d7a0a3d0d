using System.Web;

//目前Session的登入使用者(由登入服務放入Session)
public class UserInfo
{
    public string login_UserId { get; set; }     //使用者代號
    public string SysType { get; set; }          //系統代碼
    public string GRP_CD { get; set; }           //群組代碼

    //未登入時回傳null
    public static UserInfo GetCurrent()
    {
        // Throws when there is no current HttpContext or Session.
        return HttpContext.Current.Session["UserInfo"] as UserInfo;
    }
}
