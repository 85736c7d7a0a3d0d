using System.IO;
using System.Linq;
using System.Web.Hosting;
using Newtonsoft.Json;

//前端控制項的資料來源
public class BuildControl
{
    //選項(App_Data/Choices.tsv：系統、群組、值、字詞)，文字為多語系標記
    public string ArrayObjectFilter(string sL10n, string sSysType, string sGroup)
    {
        // The file is read on every call, and a matched line needs four tab fields. For example,
        // sL10n "Common" and "Yes" give {Common.Yes}.
        return JsonConvert.SerializeObject(File.ReadAllLines(HostingEnvironment.MapPath("~/App_Data/Choices.tsv"))
            .Select(l => l.Split('\t'))
            .Where(f => f[0] == sSysType && f[1] == sGroup)
            .Select(f => new { value = f[2], text = "{" + sL10n + "." + f[3] + "}" }));
    }
}
