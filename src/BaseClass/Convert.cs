using System.Data;
using Newtonsoft.Json;

namespace BaseClass
{
    public static class Convert
    {
        //DataTable轉為JSon陣列，每列一個物件
        public static string ConvDtToJSon(DataTable dt)
        {
            return JsonConvert.SerializeObject(dt);
        }
    }
}
