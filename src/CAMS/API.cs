using System;

namespace CAMS.API
{
    public enum MethodTypes { Query }

    //標示可由要求呼叫的頁面方法(SPPage依要求值_method呼叫)
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodAttribute : Attribute
    {
        /// <summary>
        /// Type is stored, but SPPage checks only that the attribute is present.
        /// </summary>
        public MethodAttribute(MethodTypes eType)
        {
            Type = eType;
        }
        public MethodTypes Type { get; private set; }
    }
}
