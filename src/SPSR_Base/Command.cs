using SPSR_Util;

namespace SPSR_Base
{
    //預存程序命令：SPName的SPStep，條件(Condition)的值依宣告順序傳入
    public class Command
    {
        /// <summary>
        /// Dsn must be a DsnKinds name, or SPPage.Query throws when it parses it.
        /// </summary>
        public Command(FunLvl oFunLvl, string sDsn)
        {
            FunLvl = oFunLvl;
            Dsn = sDsn;
        }
        public FunLvl FunLvl { get; private set; }
        public string Dsn { get; private set; }            //連線名稱(ProjSettings.DsnKinds)
        public string SPName { get; set; }
        public string SPStep { get; set; }
        public string PrimaryKeyNames { get; set; }        //回傳資料的主鍵欄位，以逗號分隔
        public string SortKeyNames { get; set; }           //回傳資料的排序欄位
        /// <summary>
        /// Its public properties become the arguments after SPStep. A null Condition makes Query
        /// throw.
        /// </summary>
        public object Condition { get; set; }
    }
}
