namespace ASP
{
    //網站的應用程式類別
    public class global_asax : System.Web.HttpApplication
    {
    }
}
