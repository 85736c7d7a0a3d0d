using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;

namespace BaseClass.Data
{
    //SQL參數：依加入順序對應SQL中的?
    public class DBParam
    {
        /// <summary>
        /// ODBC binds parameters by position, so the list order, not Name, decides which ? gets the
        /// value.
        /// </summary>
        public string Name;
        public object Value;
        public DBParam(string sName, object oValue)
        {
            Name = sName;
            Value = oValue;
        }
    }

    public class DBParams : List<DBParam>
    {
    }

    //ODBC資料庫存取；失敗時回傳false並設定Exception
    public class DB
    {
        private string m_ConnStr;
        public Exception Exception { get; private set; }

        public static DB CreateDB(string sConnStr)
        {
            return new DB { m_ConnStr = sConnStr };
        }

        //查詢至DataTable：查無資料或失敗時回傳false
        public bool Query(ref DataTable dt, string sSql, DBParam[] aParams)
        {
            // A lambda cannot capture a ref parameter, so the table is copied to a local. Fill
            // still fills the caller's table.
            DataTable dtFill = dt;
            // No rows also gives false, so check Exception to tell an empty result from a failure.
            return Run(sSql, aParams, cmd => new OdbcDataAdapter(cmd).Fill(dtFill) > 0);
        }

        //是否查有資料
        public bool Query(string sSql, DBParam[] aParams)
        {
            DataTable dt = new DataTable();
            return Query(ref dt, sSql, aParams);
        }

        //第一列第一欄的值，查無資料時回傳oDefault
        public T QueryFld<T>(string sSql, DBParam[] aParams, T oDefault)
        {
            DataTable dt = new DataTable();
            // Rows[0] is read only after Query returned true, which means at least one row exists.
            if (!Query(ref dt, sSql, aParams) || dt.Rows[0][0] is DBNull) return oDefault;
            // A value that ChangeType cannot convert throws out of this method.
            return (T)System.Convert.ChangeType(dt.Rows[0][0], typeof(T));
        }

        public bool ExecuteSQL(string sSql, DBParam[] aParams)
        {
            return Run(sSql, aParams, cmd => { cmd.ExecuteNonQuery(); return true; });
        }

        private bool Run(string sSql, DBParam[] aParams, Func<OdbcCommand, bool> fnRun)
        {
            // Cleared first so an earlier error is never left after a later success.
            Exception = null;
            try
            {
                using (OdbcConnection cn = new OdbcConnection(m_ConnStr))
                using (OdbcCommand cmd = new OdbcCommand(sSql, cn))
                {
                    // A null aParams throws inside the try and is reported as false with Exception
                    // set.
                    foreach (DBParam p in aParams) cmd.Parameters.AddWithValue(p.Name, p.Value);
                    cn.Open();
                    return fnRun(cmd);
                }
            }
            catch (Exception ex)
            {
                // Every error, including a failed Open, becomes false plus Exception. Nothing is
                // thrown.
                Exception = ex;
                return false;
            }
        }
    }
}
