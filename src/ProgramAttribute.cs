using System;

//程式代號：標示頁面對應的功能代號
[AttributeUsage(AttributeTargets.Class)]
public class ProgramAttribute : Attribute
{
    /// <summary>
    /// Classes only, and one per class, since AllowMultiple defaults to false.
    /// </summary>
    public ProgramAttribute(string sCode)
    {
        Code = sCode;
    }
    public string Code { get; private set; }
}
