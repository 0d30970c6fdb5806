/*
 * xUnit tests for BOM import, part-number building, stock lookups, database insert, merging,
 * reference lists and engineering-notation parsing. Several tests write to and read from the real
 * stock database through dbUtils, so they need the STOCKMNG_DB connection (or the local default).
 * Query and AddStockItem are shared helpers: AddStockItem inserts a stock item and returns its new
 * Id for a test to reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CompanyMngCommon;
using MySql.Data.MySqlClient;
using Utils.EngineeringNotation;
using Xunit;

namespace BillOfMaterial.Tests
{
    public class BomTests
    {
        //Query stock database, returns first column of each row
        private static List<string> Query(string sql, params object[] values)
        {
            MySqlConnection dbConn;
            new dbUtils().dbConnect(out dbConn);

            // Values bind to @p0, @p1, … in the order they are passed, so the SQL must use those
            // names.
            MySqlCommand dbCmmd = new MySqlCommand(sql, dbConn);
            for (int i = 0; i < values.Length; i++)
                dbCmmd.Parameters.AddWithValue("@p" + i, values[i]);

            List<string> rows = new List<string>();
            using (MySqlDataReader dbReader = dbCmmd.ExecuteReader())
                while (dbReader.Read())
                    rows.Add(Convert.ToString(dbReader[0]));

            dbConn.Close();
            return rows;
        }

        private static int AddStockItem(string partNumber, string description)
        {
            // Both statements run in one command, and the SELECT's single value is the new Id.
            return int.Parse(Query("INSERT INTO stockmng.tblStockItems(ManufacturerPartNumber, Description) VALUES(@p0, @p1); SELECT LAST_INSERT_ID();", partNumber, description)[0]);
        }

        [Fact]
        public void ImportReadsRowsAndSkipsShortRowAndRowOfMissingStockItem()
        {
            int id = AddStockItem("GRM21BR71H104KA01", "Kondenzátor 100nF 50V X7R");
            // Rows, counted from the first line: 3 keeps C1 and C2 with quantity 2, 4 is short and
            // is reported, 5 builds RC0805-10k, 6 takes its description from the inserted stock
            // item, and 7 points at int.MaxValue, an Id with no stock item, and is reported. That
            // gives 3 parts, 2 skipped and 2 messages; the trailing blank line adds no error.
            string csv = "Project\nQty;Value;Device;Package;Parts;Id\n" +
                "2;100n;C-EUC0805;C0805;C1, C2;\n" +
                "1;10k;R-EUR0805\n" +
                "1;10k;R-EUR0805;R0805;R1;\n" +
                "1;100n;C-EUC0805;C0805;C3;" + id + "\n" +
                "1;1u;C-EUC0805;C0805;C4;" + int.MaxValue + "\n\n";

            BomList bom = new BomList();
            Assert.True(bom.Import(new MemoryStream(Encoding.UTF8.GetBytes(csv))));

            Assert.True(bom.isLoad);
            Assert.Equal(3, bom.parts.Count);
            Assert.Equal(2, bom.parts[0].quantity);
            Assert.Equal("RC0805-10k", bom.parts[1].stockIdName);
            Assert.Equal("Kondenzátor 100nF 50V X7R", bom.parts[2].description);
            Assert.Equal(2, bom.skiped);
            Assert.Equal(2, bom.errorMsg.Count);
            Assert.Equal("Řádka 4: řádka má méně než 6 sloupců", bom.errorMsg[0]);
            Assert.StartsWith("Řádka 7: ", bom.errorMsg[1]);
        }

        [Theory]
        [InlineData("C12", "100nF", "C0805", "CC0805-100n")]
        [InlineData("C1", "4.7uF", "EIA3216", "CT3216-4u7")]
        [InlineData("C1", "22p", "E2,5-5", "CE2,5-5-22p")]
        [InlineData("C1", "1000p", "0603", "C0603-1n")]
        [InlineData("R1", "10k", "RN1206", "RN120610k")]
        [InlineData("R1", "10k", "R0805", "RC0805-10k")]
        [InlineData("R1", "0R", "MELF0204", "RC0204-0R")]
        [InlineData("R1", "1M", "0207/10", "R0207/10-1M")]
        [InlineData("R1", "", "R0805", "RC0805-*")]
        [InlineData("L1", "10u", "L1210", "LC1210-10u")]
        [InlineData("L1", "10u", "0805", "L0805-10u")]
        [InlineData("D1", "1N4148", "SOD80", "1N4148")]
        [InlineData("U1", "NE555", "DIL8", "NE555")]
        public void PartNumberIsMadeFromCategoryPackageAndValue(string reference, string value, string package, string expected)
        {
            Assert.Equal(expected, new Item(new[] { reference }, value, "", package).stockIdName);
        }

        [Fact]
        public void StockItemIdPullsStockItem()
        {
            int id = AddStockItem("CRCW080510K0FKEA", "Rezistor 10k 1%");

            Item item = new Item { stockItemId = id };

            Assert.Equal(id, item.stockItemId);
            Assert.Equal("CRCW080510K0FKEA", item.stockIdName);
            Assert.Equal("Rezistor 10k 1%", item.description);
            // An Id with no stock row throws ArgumentException from the setter itself.
            Assert.Throws<ArgumentException>(() => new Item { stockItemId = int.MaxValue });
        }

        [Fact]
        public void DbInsertListWritesOneRowPerItem()
        {
            // A random BomId keeps rows from earlier runs out of the query.
            int bomId = new Random().Next(1, int.MaxValue);
            List<Item> items = new List<Item> { new Item(new[] { "C1", "C2" }, "100n", "", "C0805"), new Item(new[] { "R1" }, "10k", "", "R0805") };

            Assert.True(BomList.dbInsertList(items, bomId, 2));

            // Each row holds VariantId 2, Active 1, StockItemId 0 for items without a stock item,
            // the part number, the joined references and the count of references.
            Assert.Equal(new[] { "2|1|0|CC0805-100n|C1, C2|2", "2|1|0|RC0805-10k|R1|1" },
                Query("SELECT CONCAT_WS('|', VariantId, Active, StockItemId, StockItemPartNumber, ItemReference, ItemQuantity) FROM stockmng.tblBomItems WHERE BomId = @p0 ORDER BY Id;", bomId));
        }

        [Fact]
        public void MergeJoinsSortedReferences()
        {
            // References from both items are joined and sorted, and the quantity is their total;
            // an empty list gives null.
            Item merged = BomList.Merge(new List<Item> { new Item(new[] { "R3" }, "10k", "", "R0805"), new Item(new[] { "R2", "R1" }, "10k", "", "R0805") });

            Assert.Equal("R1, R2, R3", merged.Reference.ToString());
            Assert.Equal(3, merged.quantity);
            Assert.Null(BomList.Merge(new List<Item>()));
        }

        [Fact]
        public void ItemReferenceKeepsReferences()
        {
            // The constructor splits on commas and trims spaces, and Sort orders by string, so R10
            // comes before R2.
            Item.itemReference reference = new Item.itemReference("R2 , R10");
            reference.Add("R1");
            reference.Add(new[] { "C1" });
            reference.Sort();

            Assert.Equal("C1, R1, R10, R2", reference.ToString());
            Assert.Equal(4, reference.Length);
        }

        [Theory]
        [InlineData("100nF", "100n")]
        [InlineData("0.1u", "100n")]
        [InlineData("4u7", "4u7")]
        [InlineData("4.7µF", "4u7")]
        [InlineData("1000p", "1n")]
        [InlineData("2200", "2k2")]
        [InlineData("nF", null)]
        public void UnitValueWritesEngineeringNotation(string text, string expected)
        {
            if (expected == null)
                Assert.Throws<FormatException>(() => UnitValue.Parse(text));
            else
                Assert.Equal(expected, UnitValue.Parse(text).Value);
        }
    }
}
