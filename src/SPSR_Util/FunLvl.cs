namespace SPSR_Util
{
    //頁面的功能層級，由頁面交給每個Command
    public class FunLvl
    {
    }
}
