using System;
using MySql.Data.MySqlClient;

namespace CompanyMngCommon
{
    /// <summary>
    /// Connection to the stock database
    /// </summary>
    public class dbUtils
    {
        /// <summary>
        /// Open connection, connection string is taken from STOCKMNG_DB environment variable
        /// </summary>
        /// <param name="dbConn"></param>
        public void dbConnect(out MySqlConnection dbConn)
        {
            // An unset STOCKMNG_DB falls back to the local default connection.
            string connStr = Environment.GetEnvironmentVariable("STOCKMNG_DB") ?? "Server=localhost;Database=stockmng;Uid=stockmng;Pwd=stockmng";

            dbConn = new MySqlConnection(connStr);
            // Throws if the server is unreachable; the caller owns the open connection and closes
            // it with dbClose.
            dbConn.Open();
        }

        public void dbClose(MySqlConnection dbConn)
        {
            dbConn.Close();
        }
    }
}
