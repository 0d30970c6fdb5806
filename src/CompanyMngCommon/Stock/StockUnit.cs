/*
 * Loads one stock item by its Id from stockmng.tblStockItems into a nested Part record. PullData
 * gets a connection from dbUtils, runs a parameterized SELECT and closes the connection in the
 * finally block, so a failed query or a missing item still releases it.
 */
using System;
using MySql.Data.MySqlClient;

namespace CompanyMngCommon.Stock
{
    /// <summary>
    /// Stock item from stockmng.tblStockItems
    /// </summary>
    public class StockUnit
    {
        public Part part { get; set; }

        public StockUnit()
        {
            // Starts with an empty Part, so part is never null before PullData runs.
            part = new Part();
        }

        /// <summary>
        /// Fill part from stock item with given Id
        /// </summary>
        /// <param name="id"></param>
        public void PullData(int id)
        {
            dbUtils dbComn = new dbUtils();

            MySqlConnection dbConn;

            dbComn.dbConnect(out dbConn);

            try
            {
                MySqlCommand dbCmmd = new MySqlCommand("SELECT ManufacturerPartNumber, Description FROM stockmng.tblStockItems WHERE Id = @Id;", dbConn);
                dbCmmd.Parameters.AddWithValue("@Id", id);

                using (MySqlDataReader dbReader = dbCmmd.ExecuteReader())
                {
                    // With no matching row it throws ArgumentException and part keeps its previous
                    // value.
                    if (!dbReader.Read())
                        throw new ArgumentException("Skladová položka s Id " + id + " neexistuje.");

                    // The "as string" casts turn a NULL column, read as DBNull, into a null
                    // string; sku is the requested id as text.
                    part = new Part
                    {
                        sku = id.ToString(),
                        manufacturerPartNumber = dbReader["ManufacturerPartNumber"] as string,
                        description = dbReader["Description"] as string
                    };
                }
            }
            finally
            {
                dbComn.dbClose(dbConn);
            }
        }

        /// <summary>
        /// Part data of stock item
        /// </summary>
        public class Part
        {
            public string sku { get; set; }

            public string manufacturerPartNumber { get; set; }

            public string description { get; set; }
        }
    }
}
