using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace BillOfMaterial
{
    public class BomList
    {
        public bool isLoad { get; private set; }

        public List<Item> parts;

        public List<string> errorMsg { get; private set; }

        public int skiped { get; private set; }

        /// <summary>
        /// Constructor of Bom list of items
        /// </summary>
        public BomList()
        {
            errorMsg = new List<string>();

            isLoad = false;
        }

        /// <summary>
        /// Import Bill of material from file
        /// </summary>
        /// <param name="myStream"></param>
        /// <returns></returns>
        public bool Import(System.IO.Stream myStream)
        {
            //Re-initialize variables
            parts = new List<Item>();
            // Reset so that messages and counts describe only this stream.
            errorMsg = new List<string>();

            skiped = 0;

            //Init CSV reader
            StreamReader r = new StreamReader(myStream);

            //First line - project name.
            string line = r.ReadLine();

            //Variable for counting BOM line
            int bomLine = 2;

            //Headers of submiited file
            string[] headers = r.ReadLine().Split(';');

            // Errors escaping the row loop end the import early; they are logged but not added to
            // skiped.
            try
            {
                while (!r.EndOfStream)
                {
                    //Read line and split by defined separator
                    string[] values = r.ReadLine().Split(';');

                    // bomLine starts at 2 for the project and header lines, so the first data row
                    // is reported as row 3.
                    bomLine++;

                    //Skip blank line, report and skip row with less than six columns
                    if (values.Length < 6)
                    {
                        // A split always yields at least one field, so a single blank field is an
                        // empty line, which is dropped silently; any other short row is reported
                        // and counted.
                        if (values.Length > 1 || values[0].Trim().Length > 0)
                        {
                            errorMsg.Add("Řádka " + bomLine + ": řádka má méně než 6 sloupců");

                            skiped++;
                        }
                        continue;
                    }

                    //Parse values from csv file based on offcial Eagle CAD BOM ULP
                    //BOM ULP generates five column offcial bom file at file revision V04
                    string value = values[1].Trim();

                    // Column 0 is not read; columns 1 to 5 are value, device, package, extra
                    // parameters and stock id.
                    string device = values[2].Trim();

                    //Parse in package column to cleaned string
                    string package = values[3].Trim();

                    //Stringbuilder is used for aditional information
                    StringBuilder param = new StringBuilder(values[4]);

                    //Paarse id from ULP BOM file
                    string id = values[5].Trim();

                    // The parameter column, with spaces removed and split by comma, becomes the
                    // reference list, e.g. "R1, R2" gives R1 and R2. A failing row skips only
                    // itself.
                    try
                    {
                        //Remove all white spaces from items
                        param = param.Replace(" ", string.Empty);

                        //Split aditional string series by , character
                        string[] paramArray = param.ToString().Split(',');

                        Item item = null;

                        if (string.IsNullOrEmpty(id) == false)
                        {
                            int stockItemId;

                            // A non-numeric id leaves 0, so non-positive ids fall back to an item
                            // built from the Eagle fields alone.
                            int.TryParse(id, out stockItemId);

                            if(stockItemId > 0)
                            {
                                // Stock data are pulled by id; the Eagle fields are still kept for
                                // part number generation.
                                item = new Item(stockItemId, paramArray);
                                item.eaglePackage = package;
                                item.eagleDevice = device;
                                item.eagleValue = value;
                            }
                        }

                        if (item == null)
                            parts.Add(new Item(paramArray, value, device, package));
                        else
                            parts.Add(item);
                    }
                    catch (ArgumentException e)
                    {
                        // ArgumentException messages keep the plain row prefix; any other
                        // exception is tagged so the two can be told apart.
                        errorMsg.Add("Řádka " + bomLine + ": " + e.Message);

                        skiped++;
                    }
                    catch (Exception e)
                    {
                        errorMsg.Add("Exception řádka " + bomLine + ": " + e.Message);

                        skiped++;
                    }
                }
            }
            catch (Exception e) { errorMsg.Add("Exception řádka " + bomLine + ": " + e.Message); }

            // Closing the reader also closes the caller's stream.
            r.Close();

            // Loaded and true are reported even when rows were skipped; errorMsg and skiped show
            // partial results.
            isLoad = true;

            return true;
        }

        /// <summary>
        /// After parameter list of item is set. Insert BomItem into DB.
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        public static bool dbInsertList(List<Item> itemList, int dbBomId, int dbBomVariantId)
        {
            //Function return true if all goes well
            bool ret = true;

            //Create DB connection and comand
            CompanyMngCommon.dbUtils dbComn = new CompanyMngCommon.dbUtils();

            // One tblBomItems row is inserted per item, with a connection opened for each; rows
            // already written stay if a later insert fails, and the method then returns false.
            MySqlConnection dbConn;

            MySqlCommand dbCmmd = new MySqlCommand();

            MySqlDataReader dbReader;

            foreach (Item item in itemList)
            {
                //Get current date time
                string dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                //Prepare db sql insert
                StringBuilder dbInsertFieldStr = new StringBuilder();
                StringBuilder dbInsertValueStr = new StringBuilder();

                // The same command is reused, so the previous item's parameters must be cleared
                // first.
                dbCmmd.Parameters.Clear();

                //Insert defined values
                dbInsertFieldStr.AppendFormat("BomId,VariantId,Active,Edited,");
                dbInsertValueStr.Append("@BomId,@VariantId,True,@Edited,");
                dbCmmd.Parameters.AddWithValue("@BomId", dbBomId.ToString());
                dbCmmd.Parameters.AddWithValue("@VariantId", dbBomVariantId.ToString());
                // Edited is local time to the second.
                dbCmmd.Parameters.AddWithValue("@Edited", dateTime);

                //Iterate trough itam object properties
                PropertyInfo[] props = item.GetType().GetProperties();
                // Only public properties carrying dbInfo with IsDbVal set are written, each sent
                // as a string; Reference goes through its ToString, e.g. "R1, R2".
                foreach (var prop in props)
                {
                    //Check for dbInfo attribute
                    if (!Attribute.IsDefined(prop, typeof(dbInfoAttribute)))
                        continue;

                    var attribute = prop.GetCustomAttribute<dbInfoAttribute>();
                    if (!attribute.IsDbVal)
                        continue;

                    //Bild db query string
                    dbInsertFieldStr.AppendFormat("{0},", attribute.dbName);
                    dbInsertValueStr.AppendFormat("@{0},", attribute.dbName);
                    dbCmmd.Parameters.AddWithValue("@" + attribute.dbName, Convert.ToString(prop.GetValue(item)));
                }

                //Remove last chararter ","
                dbInsertFieldStr.Length -= 1;
                // The fixed columns always end in a comma, so this single trim works even when no
                // property is tagged.
                dbInsertValueStr.Length -= 1;

                //Create rest of sql query
                StringBuilder dbInsertStr = new StringBuilder();

                // Schema and table are fixed; column and parameter names are taken verbatim from
                // dbName.
                dbInsertStr.AppendFormat("INSERT INTO {0}.{1}({2}) VALUES({3});", "stockmng", "tblBomItems", dbInsertFieldStr, dbInsertValueStr);

                //Open db connection
                dbComn.dbConnect(out dbConn);

                //Write into db
                try
                {
                    //Create db comand
                    dbCmmd.Connection = dbConn;
                    dbCmmd.CommandText = dbInsertStr.ToString();

                    // The insert returns no rows; the reader is drained before the connection is
                    // closed.
                    dbReader = dbCmmd.ExecuteReader();

                    while (dbReader.Read())
                    {
                        //Dummy operation
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                dbComn.dbClose(dbConn);
            }

            return ret;
        }

        /// <summary>
        /// Merges duplicate parsed items into one
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        public static Item Merge(List<Item> itemList)
        {
            // An empty list gives null; a single item comes back unsorted.
            if (itemList.Count == 0)
                return null;

            if (itemList.Count == 1)
                return itemList[0];

            // The first item is changed in place and returned; the other references are appended
            // with duplicates kept, so its quantity becomes the total count.
            Item convergedItem = itemList[0];

            for (int i = 1; i < itemList.Count; i++)
            {
                //Get reference array
                List<string> reference = itemList[i].Reference.GetReference();

                convergedItem.Reference.Add(reference);
            }

            // Default string ordering, so R10 sorts before R2.
            convergedItem.Reference.Sort();

            return convergedItem;
        }
    } // !Class BomList
}
