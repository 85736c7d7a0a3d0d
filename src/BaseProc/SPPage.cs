using System;
using System.Data;
using System.Linq;
using System.Reflection;
using BaseClass.Data;
using SPSR_Base;
using SPSR_Util;

namespace BaseProc
{
    //預存程序頁面的基底類別
    public class SPPage : ProjBasePage
    {
        protected string[] UCList = new string[0];     //頁面載入的使用者控制項
        public FunLvl FunLvl { get; set; }

        public UserInfo UserInfo
        {
            get { return UserInfo.GetCurrent(); }
        }

        protected virtual bool _isPostBack
        {
            get { return IsPostBack; }
        }

        //載入UCList的使用者控制項，略過空白項目
        protected virtual void LoadModules()
        {
            foreach (string sUC in UCList.Where(s => !string.IsNullOrEmpty(s)))
                Form.Controls.Add(LoadControl(sUC));
        }

        //要求值_method指名標示CAMS.API.Method的公開方法時，回應其結果
        protected override void OnLoad(EventArgs e)
        {
            // An empty name matches nothing. An overloaded name throws AmbiguousMatchException.
            MethodInfo mi = GetType().GetMethod(Request["_method"] ?? "");
            // Only methods carrying the attribute may be called this way. Inherited attributes
            // count.
            if (mi != null && mi.IsDefined(typeof(CAMS.API.MethodAttribute), true))
            {
                Response.Clear();
                // Invoked with no arguments, so the method must take none. Its result is written
                // as text.
                Response.Write(mi.Invoke(this, null));
                // Response.End aborts the request, so LoadModules and base.OnLoad never run for
                // these calls.
                Response.End();
            }
            if (!_isPostBack) LoadModules();
            base.OnLoad(e);
        }

        //執行預存程序：依序傳入SPStep與Condition的值，回傳以PrimaryKeyNames為鍵、依SortKeyNames排序的資料
        protected DataTable Query(Command oCmd)
        {
            DBParams aParams = new DBParams();
            // @SPStep always goes first, ahead of the condition values.
            aParams.Add(new DBParam("@SPStep", oCmd.SPStep));
            foreach (PropertyInfo p in oCmd.Condition.GetType().GetProperties())
                aParams.Add(new DBParam("@" + p.Name, p.GetValue(oCmd.Condition, null)));
            // With two Condition properties this gives {call SPName(?,?,?)}.
            string sSql = "{call " + oCmd.SPName + "(" + string.Join(",", aParams.Select(p => "?")) + ")}";

            DB cn = DB.CreateDB(ProjSettings.GetOdbcConnSettings(
                (ProjSettings.DsnKinds)Enum.Parse(typeof(ProjSettings.DsnKinds), oCmd.Dsn)));
            DataTable dt = new DataTable();
            // An empty result leaves Exception null, so only real failures throw.
            if (!cn.Query(ref dt, sSql, aParams.ToArray()) && cn.Exception != null) throw cn.Exception;
            dt.DefaultView.Sort = oCmd.SortKeyNames;
            // ToTable copies the rows in view order, which makes the sort permanent.
            dt = dt.DefaultView.ToTable();
            // Names are trimmed, so "A, B" works. Duplicate key values make this throw.
            dt.PrimaryKey = oCmd.PrimaryKeyNames.Split(',').Select(s => dt.Columns[s.Trim()]).ToArray();
            return dt;
        }
    }
}
