// Stand-in for the sign-in service, which is not rebuilt here.
// GET /SignIn.axd?userId=U&sysType=S&grp=G puts that user into the session as UserInfo.
using System.Web;
using System.Web.SessionState;

public class SignIn : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        context.Session["UserInfo"] = new UserInfo
        {
            login_UserId = context.Request["userId"],
            SysType = context.Request["sysType"],
            GRP_CD = context.Request["grp"]
        };
        context.Response.Write("signed in");
    }
}
