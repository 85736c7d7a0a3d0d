using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using BaseProc;
using SPSR_Base;
using SPSR_Util;
using System.Text;

public partial class Modules_System_mnt_System_mnt_04 : SPPage
{
    protected override bool _isPostBack
    {
        // A missing or empty _isPB counts as a postback; only a value other than "true" (any case)
        // turns it off.
        get { return string.IsNullOrEmpty(Request["_isPB"]) || Request["_isPB"].ToLower() == "true"; }
    }

    // 页面载入时：加载
    protected override void LoadModules()
    {
        base.UCList = new string[] { "" };
        base.LoadModules();
    }

    /// <summary>
    /// 填充整理列表
    /// </summary>
    private string FillSortData(DataTable dataTable)
    {
        // The text starts with "?" and every field, including the first, is preceded by a tab, so
        // a reader splitting on tabs gets "?" first and then id, name and module triples; an empty
        // table yields just "?".
        StringBuilder content = new StringBuilder("?");
        foreach (DataRow item in dataTable.Rows)
        {
            content.Append("\t");                // 开始符号
            content.Append(item["AUTH_AUTH_ID"]);
            content.Append("\t");                // 开始符号
            content.Append(item["AUTH_NAME"]);
            content.Append("\t");                // 开始符号
            content.Append(item["MOD_NAME"]);
        }
        return content.ToString();
    }

    [CAMS.API.Method(CAMS.API.MethodTypes.Query)]
    public string qryGRP_SC()
    {
        // Entries are limited to the signed-in user's system type and group, sorted by permission
        // name.
        return FillSortData(Query(new Command(this.FunLvl, "System") { 
             SPName = "SP_SYS_AUTH_PRI"
            ,SPStep = "P_SYS_AUTH"
            ,PrimaryKeyNames = "AUTH_SYSTYPE,AUTH_GRP,AUTH_AUTH_ID,AUTH_OPE_LVL"
            ,SortKeyNames = "AUTH_NAME"
            ,Condition = new
            {
                 AUTH_SYSTYPE = UserInfo.SysType
                ,AUTH_GRP     = UserInfo.GRP_CD
                ,TYPE         = '3'
            }
        }));
    }
}
