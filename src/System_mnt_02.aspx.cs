/*
 * Serves a maintenance page for SYS_INI rows, each keyed by INI_SYSTYPE. Page_Load first reads
 * every request value into fields, then dispatches on the action value. List and count requests
 * return paged grid JSON, and qryDetail returns one row. doInsert, doUpdate and doDelete change
 * the table and return a message object, and each of these actions writes its text and ends the
 * response. A request with no matching action falls through to set up the page markup on first
 * load. Column and ORDER BY text from the query string is spliced into SQL only after a pattern
 * check, while user values go in as positional parameters.
 */
using System;
using System.Data;

using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using BaseClass.Data;

//程式代號比照功能檔：01依系統主目錄、02依記錄類別
[Program("01-03-02")]   
public class Modules_System_mnt_System_mnt_02 : ProjBasePage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Typed access to the request's profile and application objects, obtained by casting the ones
    /// the current context holds.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    //====宣告變數====
    private String m_Action;                //送出動作
    /// <summary>
    /// Parsed with int.Parse in listJSon, so a loadJSon request with an empty or non-numeric size
    /// throws there; countJSon never parses it.
    /// </summary>
    private String m_Size;                  //每頁顯示筆數(Grid控制項參數)
    /// <summary>
    /// Zero-based page number: index 0 with size 10 yields rows 1 to 10.
    /// </summary>
    private String m_Index;                 //頁數(Grid控制項參數)
    private string m_INI_SYSTYPE;           //(SYS_INI)系統代碼（條件式欄位）
    private string m_INI_SYSNAME;           //(SYS_INI)系統名稱（條件式欄位）
    /// <summary>
    /// Key of the row whose detail qryDetail returns.
    /// </summary>
    private string m_Value;
    /// <summary>
    /// Placed verbatim inside ROW_NUMBER() over (...), so GetRequestValue replaces it with the
    /// default unless it passes OrderPattern.
    /// </summary>
    private String m_KeyORDER;              //預設(可由服務灌入所需條件)
    /// <summary>
    /// Placed verbatim in the outer select list of the loadJSon query, so it is kept only if it
    /// passes ColumnPattern.
    /// </summary>
    private String m_KeyCOLUMN;             //Grid控制項設定(可由服務灌入所需條件)
    private String m_KeyGridColumn;         

    //====頁面控制項====
    protected HtmlGenericControl divINI_USED;
    protected HtmlGenericControl System_mnt_02;

    //允許的欄位與排序字串格式
    private const string ColumnPattern = @"^\s*\[?\w+\]?(\s*,\s*\[?\w+\]?)*\s*$";
    /// <summary>
    /// Accepts "order by" followed by one or more such names, each optionally followed by asc or
    /// desc, e.g. "order by [INI_SYSNAME] desc, INI_SYSTYPE"; case is ignored because IsSafeSqlPart
    /// passes IgnoreCase.
    /// </summary>
    private const string OrderPattern = @"^\s*order\s+by\s+\[?\w+\]?(\s+(asc|desc))?(\s*,\s*\[?\w+\]?(\s+(asc|desc))?)*\s*$";

    //要求傳入值
    private void GetRequestValue()
    {
        m_INI_SYSTYPE = GetQueryString<String>("qryINI_SYSTYPE", "");
        m_INI_SYSNAME = GetQueryString<String>("qryINI_SYSNAME", "");
        m_KeyORDER = GetQueryString<String>("order", " order by [INI_SYSTYPE] ", true);
        m_KeyCOLUMN = GetQueryString<String>("column", "[INI_SYSTYPE],[INI_SYSNAME],[function]", true);
        // The check runs after reading, so a rejected value is silently replaced by the same
        // default that an absent one gets.
        if (!IsSafeSqlPart(m_KeyORDER, OrderPattern)) m_KeyORDER = " order by [INI_SYSTYPE] ";
        if (!IsSafeSqlPart(m_KeyCOLUMN, ColumnPattern)) m_KeyCOLUMN = "[INI_SYSTYPE],[INI_SYSNAME],[function]";
        // Derived after the pattern check, so the grid column list is built from the value the
        // queries will actually use.
        m_KeyGridColumn = FilterL10nColumn(m_KeyCOLUMN, "l10n_System_mnt_02");
        m_Action = GetQueryString<String>("action", "");
        m_Size = GetQueryString<String>("size", "");
        m_Index = GetQueryString<String>("index", "");
        m_Value = GetQueryString<String>("value", "");
    }

    //檢查由前端傳入、將組入SQL的欄位與排序字串
    private static bool IsSafeSqlPart(string sValue, string sPattern)
    {
        // A null value fails; both patterns are anchored with ^ and $, so the whole string must
        // match, not just part of it.
        return sValue != null && Regex.IsMatch(sValue, sPattern, RegexOptions.IgnoreCase);
    }

    //====START EntryPoint====
    protected void Page_Load(object sender, EventArgs e)
    {
        //讀入使用者命令及參數
        GetRequestValue();
        // Each recognised action writes its own output and calls Response.End, which stops the
        // request, so the markup setup below runs only when the action is absent or unknown.
        switch (m_Action)
        {
            case "loadJSon":                //查詢Grid列表資料
            case "countJSon":
                Response.Clear();
                Response.Write(listJSon(m_Action, m_Size, m_Index));
                Response.End();
                break;
            case "qryDetail":                //查詢Detail明細資料
                Response.Clear();
                Response.Write(detailJSon(m_Value));
                Response.End();
                break;
            case "doInsert":                //新增記錄
                Response.Clear();
                Response.Write(doInsert());
                Response.End();
                break;
            case "doUpdate":                //修改記錄
                Response.Clear();
                Response.Write(doUpdate());
                Response.End();
                break;
            case "doDelete":                //刪除記錄
                Response.Clear();
                Response.Write(doDelete());
                Response.End();
                break;
        }

        if (!IsPostBack)
        {
            // The grid receives its data URL, the column/order state and the localized column list
            // through attributes on the container element.
            System_mnt_02.Attributes["url"] = GetPageUrl();
            System_mnt_02.Attributes["params"] = sParams();
            System_mnt_02.Attributes["column"] = m_KeyGridColumn; 

            BuildControl MyControl = new BuildControl();
            divINI_USED.Attributes["source"] =
                MyControl.ArrayObjectFilter("l10n_Word_SYS", "SYS", "YesOrNo");
        }
    }
    //====END EntryPoint====

    //以JSon格式呈現Grid列表
    private string listJSon(string sAction, string sSize, string sIndex)
    {
        string RetJSon = "";
        var cnMain = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.Main));
        switch (sAction)
        {
            case "loadJSon":
                DataTable dt;                                           //查詢結果
                // With size 10 and index 2 this is 20, so the query below returns ROWNUM 21
                // through 30.
                int iLoadJSon = int.Parse(sSize) * int.Parse(sIndex);   //iLoadJSon：每筆資料的起始序號值 = 每頁顯示筆數*頁數
                StringBuilder sbLoadJSon = new StringBuilder();         //Build組合查詢字串
                DBParams paramsLoadJSon = new DBParams();               //Build組合查詢字串時所需要的參數(以防SQL Injection攻擊)

                // The outer select keeps ROWNUM plus only the requested columns from the numbered
                // inner rows.
                sbLoadJSon.Append(" select ROWNUM,"+ m_KeyCOLUMN +" from (");   //m_KeyCOLUMN動態分欄位
                sbLoadJSon.Append(" 	select  ");
                sbLoadJSon.Append(" 	ROW_NUMBER() over (" + m_KeyORDER + ") as ROWNUM,*  ");
                sbLoadJSon.Append(" 	from(");
                // The inner SQL adds four positional parameters; they precede the two ROWNUM
                // bounds here because their ? marks come first in the text, and binding follows
                // position, not the DBParam names.
                sbLoadJSon.Append(strInnerSql(sAction, ref paramsLoadJSon));
                sbLoadJSon.Append(" 	) as LoadJSon_Inner");
                sbLoadJSon.Append(" ) as LoadJSon_Outer");
                sbLoadJSon.Append(" where ROWNUM>=? ");   //條件式：(page第N頁-1)*每頁顯示筆數+1
                sbLoadJSon.Append(" and ROWNUM<?");       //page*每頁顯示筆數+1
                paramsLoadJSon.Add(new DBParam("@ROWNUM", (iLoadJSon + 1)));
                paramsLoadJSon.Add(new DBParam("@ROWNUM", iLoadJSon + 1 + int.Parse(sSize)));
                dt = new DataTable();
                // A false result with no exception reports the noDataFound placeholder; with an
                // exception, its message becomes the response text instead.
                if (!cnMain.Query(ref dt, sbLoadJSon.ToString(), paramsLoadJSon.ToArray()))
                {
                    RetJSon = "{l10n_Common.noDataFound}";
                    if (cnMain.Exception != null) RetJSon = cnMain.Exception.Message;
                }
                else RetJSon = BaseClass.Convert.ConvDtToJSon(dt);
                break;
            case "countJSon":
                DBParams paramsCountJSon = new DBParams(); //Build組合查詢字串時所需要的參數(以防SQL Injection攻擊)
                StringBuilder sbCountJSon = new StringBuilder();
                sbCountJSon.Append(" select ");
                sbCountJSon.Append(" count(*)");
                sbCountJSon.Append(" from (");
                sbCountJSon.Append(strInnerSql(sAction, ref paramsCountJSon));
                sbCountJSon.Append(" ) as CountJSon");
                // Returns the count as text, with "0" as the fallback value.
                RetJSon = cnMain.QueryFld<string>(sbCountJSon.ToString(), paramsCountJSon.ToArray(), "0");
                break;
        }
        return RetJSon;
    }
    //查詢語法回傳字串
    private string strInnerSql(String sAction, ref DBParams aParams)
    {
        StringBuilder sbRet = new StringBuilder();
        switch (sAction)
        {
            case "loadJSon":
                // The function column packs the edit label placeholder and the key as
                // "label|||key" for the grid.
                sbRet.Append(@" 
                select 
                INI_SYSTYPE as [INI_SYSTYPE],
                concat('{l10n_Common.edit}', '|||',INI_SYSTYPE) as [function], 
                INI_SYSNAME as [INI_SYSNAME]
                ");
                break;
            case "countJSon":
                sbRet.Append(@" 
                select 
                INI_SYSTYPE
                ");
                break;
        }
        // An empty filter makes ?='' true and disables that condition; a filter "AB" instead binds
        // '%AB%' and matches any value containing AB. Each filter is therefore added twice below,
        // raw first and then wrapped in %, to match the order of the ? marks.
        sbRet.Append(@"
        from SYS_INI
        where (?='' or INI_SYSTYPE like ?)
        and (?='' or INI_SYSNAME like ?)
        ");
        aParams.Add(new DBParam("@INI_SYSTYPE", m_INI_SYSTYPE));
        aParams.Add(new DBParam("@INI_SYSTYPE", "%" + m_INI_SYSTYPE + "%"));
        aParams.Add(new DBParam("@INI_SYSNAME", m_INI_SYSNAME));
        aParams.Add(new DBParam("@INI_SYSNAME", "%" + m_INI_SYSNAME + "%"));

        return sbRet.ToString();
    }
    //URL的Parameters格式：顯示欄位(column)與排序命令(order)
    private string sParams()
    {
        StringBuilder sbRet = new StringBuilder();

        sbRet.Append("{");
        // Both values have already passed the pattern checks; URL-encoding turns their spaces,
        // brackets and quotes into escapes so they cannot end the JSON string.
        sbRet.Append("\"column\": \"" + UrlEncode(m_KeyCOLUMN) + "\",");
        sbRet.Append("\"order\": \"" + UrlEncode(m_KeyORDER) + "\"");
        sbRet.Append("}");
        return sbRet.ToString();
    }
    //以JSon的格式回傳Detail
    private string detailJSon(string sValue)
    {
        string RetJSon = "";
        var cnMain = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.Main));
        DataTable dt;
        StringBuilder sbSql = new StringBuilder();
        DBParams paramsSql = new DBParams();

        sbSql.Append(@" 
        select  
        INI_SYSTYPE as [KEY],
        INI_SYSTYPE, INI_SYSNAME, INI_TIMEOUT, INI_USED, INI_LINK,
        INI_UPDDATE, INI_UPDUSER 
        from SYS_INI 
        where INI_SYSTYPE=?
        ");
        paramsSql.Add(new DBParam("@INI_SYSTYPE", sValue));

        dt = new DataTable();
        if (!cnMain.Query(ref dt, sbSql.ToString(), paramsSql.ToArray()))
        {
            RetJSon = "{l10n_Common.noDataFound}";
            if (cnMain.Exception != null) RetJSon = cnMain.Exception.Message;
        }
        else RetJSon = BaseClass.Convert.ConvDtToJSon(dt);
        return RetJSon;
    }
    //新增
    private string doInsert()
    {
        DBParams paramsSql;
        var cnMain = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.Main));
        string strSql = @"
        select 
        INI_SYSTYPE 
        from SYS_INI 
        where INI_SYSTYPE=?
        ";

        //-----檢查是否存在Key值與其他欄位重複-----
        paramsSql = new DBParams();
        // A true result from Query is taken to mean the key is already in use, and the insert is
        // refused with a warning before any write.
        paramsSql.Add(new DBParam("@INI_SYSTYPE", GetQueryString<String>("txtINI_SYSTYPE", "")));
        if (cnMain.Query(strSql, paramsSql.ToArray()))
        {
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Warning, "&lt;@l10n_System_mnt_02.INI_SYSTYPE@&gt; @l10n_Common.duplicate@");
        }

        //-----新增資料-----
        try
        {
            strSql = @"
            insert into SYS_INI (  
            INI_SYSTYPE, INI_SYSNAME, INI_TIMEOUT, INI_USED, INI_LINK,
            INI_UPDDATE, INI_UPDUSER 
            ) values ( 
            ? , ? , ? , ? , ? ,
            ? , ?  
            ) 
            ";
            paramsSql = new DBParams();
            paramsSql.Add(new DBParam("@INI_SYSTYPE", GetQueryString<String>("txtINI_SYSTYPE", "")));
            paramsSql.Add(new DBParam("@INI_SYSNAME", GetQueryString<String>("txtINI_SYSNAME", "")));
            paramsSql.Add(new DBParam("@INI_TIMEOUT", GetQueryString<String>("txtINI_TIMEOUT", "")));
            paramsSql.Add(new DBParam("@INI_USED", GetQueryString<String>("divINI_USED", "")));
            paramsSql.Add(new DBParam("@INI_LINK", GetQueryString<String>("txtINI_LINK", "")));
            // Timestamp and user come from the server side, not from the request.
            paramsSql.Add(new DBParam("@INI_UPDDATE", GetSysDateTime()));
            paramsSql.Add(new DBParam("@INI_UPDUSER", UserInfo.GetCurrent().login_UserId));
            // The order of the Add calls above must follow the ? marks in the column list, since
            // binding is positional.
            if (!cnMain.ExecuteSQL(strSql, paramsSql.ToArray()))
            {
                if (cnMain.Exception != null) throw new System.Exception(cnMain.Exception.Message);
            }
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Info, GetQueryString<String>("txtINI_SYSTYPE", ""), "@l10n_Common.insertSuccess@");
        }
        catch (Exception ex)
        {
            // A database failure is rethrown above as a plain exception so this one catch both
            // logs it and returns a Stop message carrying the error text.
            WriteErrorLog(ex); 
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Stop, "@l10n_Common.insertFailed@<br/>" + ex.Message);
        }
    }
    //修改
    private string doUpdate()
    {
        DBParams paramsSql;
        var cnMain = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.Main));
        string strSql;

        //-----檢查是否有變更、及存在Key值與其他欄位重複-----
        if (GetQueryString<String>("txtINI_SYSTYPE", "").ToLower()
        != GetQueryString<String>("hidKEY", "").ToLower())
        {
            //Key欄位是否已存在 (輸入欄位[條件1])
            strSql = @"
            select 
            INI_SYSTYPE 
            from SYS_INI 
            where INI_SYSTYPE=?
            ";
            paramsSql = new DBParams();
            paramsSql.Add(new DBParam("@INI_SYSTYPE", GetQueryString<String>("txtINI_SYSTYPE", "")));
            if (cnMain.Query(strSql, paramsSql.ToArray()))
            {
                return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Warning, "&lt;@l10n_System_mnt_02.INI_SYSTYPE@&gt; @l10n_Common.duplicate@");
            }
        }

        //-----更新資料-----
        try
        {
            strSql = @"
            update SYS_INI set  
            INI_SYSTYPE=? , INI_SYSNAME=? , INI_TIMEOUT=? , INI_USED=? , INI_LINK=? , 
            INI_UPDDATE=? , INI_UPDUSER=? 
            where  INI_SYSTYPE=? 
            ";
            // Eight parameters: the first seven set the columns, including a possibly new
            // INI_SYSTYPE; the last, hidKEY, selects the row by its key as it was before the edit.
            paramsSql = new DBParams();
            paramsSql.Add(new DBParam("@INI_SYSTYPE", GetQueryString<String>("txtINI_SYSTYPE", "")));
            paramsSql.Add(new DBParam("@INI_SYSNAME", GetQueryString<String>("txtINI_SYSNAME", "")));
            paramsSql.Add(new DBParam("@INI_TIMEOUT", GetQueryString<String>("txtINI_TIMEOUT", "")));
            paramsSql.Add(new DBParam("@INI_USED", GetQueryString<String>("divINI_USED", "")));
            paramsSql.Add(new DBParam("@INI_LINK", GetQueryString<String>("txtINI_LINK", "")));
            paramsSql.Add(new DBParam("@INI_UPDDATE", GetSysDateTime()));
            paramsSql.Add(new DBParam("@INI_UPDUSER", UserInfo.GetCurrent().login_UserId));
            paramsSql.Add(new DBParam("@INI_SYSTYPE", GetQueryString<String>("hidKEY", "")));
            if (!cnMain.ExecuteSQL(strSql, paramsSql.ToArray()))
            {
                if (cnMain.Exception != null) throw new System.Exception(cnMain.Exception.Message);
            }
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Info, GetQueryString<String>("txtINI_SYSTYPE", ""), "@l10n_Common.updateSuccess@");
        }
        catch (Exception ex)
        {
            WriteErrorLog(ex); 
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Stop, "@l10n_Common.updateFailed@<br/>" + ex.Message);
        }
    }
    //刪除
    private string doDelete()
    {
        DBParams paramsSql;
        var cnMain = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.Main));
        String strSql;

        try
        {
            strSql = @"
            delete from SYS_INI
            where INI_SYSTYPE=? 
            ";
            paramsSql = new DBParams();
            // The row is located by hidKEY, the key sent back by the page.
            paramsSql.Add(new DBParam("@INI_SYSTYPE", GetQueryString<String>("hidKEY", "")));
            if (!cnMain.ExecuteSQL(strSql, paramsSql.ToArray()))
            {
                if (cnMain.Exception != null) throw new System.Exception(cnMain.Exception.Message);
            }
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Info, "@l10n_Common.deleteSuccess@");
        }
        catch (Exception ex)
        {
            // As in doInsert and doUpdate, the logged error's message is appended to the failure
            // text returned to the page.
            WriteErrorLog(ex); 
            return ProjSettings.GenMsgObj(ProjSettings.MsgKinds.Stop, "@l10n_Common.deleteFailed@<br/>" + ex.Message);
        }
    }
}
