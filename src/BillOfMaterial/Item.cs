/*
 * Models one bill-of-material line, backed by a StockUnit looked up by stock id, with Eagle value,
 * device and package as the fallback source of a part number. The unit field feeds the stock id,
 * part number and description, so it must be assigned by the id setter or the id or value
 * constructors before those are read. Properties tagged with dbInfo and IsDbVal become columns
 * when BomList.dbInsertList reflects over the item to build its INSERT. The nested itemReference
 * holds the designator list, whose count is the quantity and whose ToString is the stored
 * reference text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using CompanyMngCommon.Stock;
using Utils;
using Utils.EngineeringNotation;

namespace BillOfMaterial
{
    public class Item
    {
        /// <summary>
        /// Stock item ID
        /// </summary>
        [dbInfo(dbName = "StockItemId", IsDbVal = true)]
        public int stockItemId
        {
            get
            {
                // A null sku maps to 0, meaning no stock link; a non-numeric sku makes int.Parse
                // throw.
                if (unit.part.sku == null)
                    return 0;

                return int.Parse(unit.part.sku);
            }
            set
            {
                // Replaces the whole unit, so a manufacturer part number set earlier through
                // stockIdName is lost.
                unit = new StockUnit();

                unit.PullData(value);
            }
        }

        [dbInfo(dbName = "StockItemPartNumber", IsDbVal = true)]
        public string stockIdName
        {
            get
            {
                // Without a manufacturer number from stock, a code is built from the Eagle fields
                // by createPartNumber.
                if (unit.part.manufacturerPartNumber == null)
                    return createPartNumber();

                return unit.part.manufacturerPartNumber;
            }
            set
            {
                unit.part.manufacturerPartNumber = value;
            }
        }

        private StockUnit unit;
        public string description { get { return unit.part.description != null ? unit.part.description : string.Empty; } }

        /// <summary>
        /// Item reference string objects
        /// </summary>
        [dbInfo(dbName = "ItemReference", IsDbVal = true)]
        public itemReference Reference { get; set; }

        /// <summary>
        /// Quantity of parts
        /// </summary>
        [dbInfo(dbName = "ItemQuantity", IsDbVal = true)]
        public int quantity { get { return Reference.Length; } }

        /// <summary>
        /// Item category object
        /// </summary>
        public Category category { get; set; }

        /// <summary>
        /// Item  value string
        /// I.E. for resistor 5k6, 232, ect...
        /// </summary>
        public string eagleValue { get; set; }

        /// <summary>
        /// Stays a fresh five-slot array from the base constructor; the strings BomList splits from
        /// its parameter column are passed as the reference list, not here.
        /// </summary>
        public string[] param { get; set; }

        /// <summary>
        /// Eagle device.
        /// I.e Resistor
        /// </summary>
        public string eagleDevice { get; set; }

        /// <summary>
        /// Eagle PCB package
        /// I.E. 0805, SOJ50, TSOT23-6, 
        /// </summary>
        public string eaglePackage { get; set; }

        /// <summary>
        /// reference must have at least one entry, since its first designator picks the category.
        /// </summary>
        public Item(string[] reference)
        {
            Reference = new itemReference(reference);

            //Parse item name to contain only alphanumeric chars.
            string replace = string.Empty;
            // Strips only trailing digits: "R12" gives "R", "C3" gives "C", while "U2A" is
            // unchanged.
            string pattern = @"\d+$";
            Regex rgx = new Regex(pattern);
            category = Category.Parse(rgx.Replace(reference[0], replace));

            param = new string[5];
        }

        /// <summary>
        /// Uses one empty designator, so the category is parsed from an empty string and unit stays
        /// unassigned.
        /// </summary>
        public Item() : this(new string[] { "" })
        {
        }

        public Item(int id, string[] reference) : this(reference)
        {
            //Item Setup
            unit = new StockUnit();

            // Stock data for id is pulled right after the base constructor has set the reference
            // and category.
            unit.PullData(id);
        }

        public Item(string[] reference, string value, string device, string package) : this(reference)
        {
            //Item Setup
            unit = new StockUnit();

            //Set item eagle catribute
            this.eagleValue = value;
            // No stock lookup happens here; the empty unit makes stockIdName fall back to the
            // Eagle-based code.
            this.eagleDevice = device;
            this.eaglePackage = package;
        }

        private string createPartNumber()
        {

            string package = string.Empty, partNumber;
            // Used by the resistor and inductor codes; a blank Eagle value becomes "*".
            string resistorVal;

            //Erewire fix
            if (string.IsNullOrEmpty(eagleValue))
                resistorVal = "*";
            else
                resistorVal = eagleValue;


            switch(this.category.devCategory)
            {
                case Category.DevCategory.Capacitor:

                    // Package "EIA3216" becomes "T3216-"; every other package keeps its text plus
                    // "-".
                    if (this.eaglePackage.StartsWith("C"))
                        package = eaglePackage + "-";
                    else if (this.eaglePackage.StartsWith("EIA"))
                        package = "T" + eaglePackage.Remove(0, 3) + "-";
                    else if(eaglePackage.StartsWith("E"))
                        package = eaglePackage + "-";
                    else
                        package = eaglePackage + "-";

                    // Parses eagleValue itself, not the "*" substitute, so a blank capacitor value
                    // reaches UnitValue.Parse.
                    UnitValue capVal = UnitValue.Parse(this.eagleValue);

                    partNumber = "C" + package + capVal.Value;
                    break;

                case Category.DevCategory.Resistors:
                    
                    // The "RN" check must stay before "R": "RN4" gives "N4" with no dash, while
                    // "R0805" with value 10k gives "RC0805-10k".
                    if(eaglePackage.StartsWith("RN"))
                        package = eaglePackage.Remove(0, 1);
                    else if (eaglePackage.StartsWith("R"))
                        package = "C" + eaglePackage.Remove(0, 1) + "-";
                    else if (eaglePackage.StartsWith("MELF"))
                        package = "C" + eaglePackage.Remove(0, 4) + "-"; 
                    else
                        package = eaglePackage + "-";

                    partNumber = "R" + package + resistorVal;

                    break;

                case Category.DevCategory.Inductor:
                    // "L1206" with value 10u gives "LC1206-10u".
                    if (eaglePackage.StartsWith("L"))
                        package = "C" + eaglePackage.Remove(0, 1) + "-";
                    else
                        package = eaglePackage + "-";

                    partNumber = "L" + package + resistorVal;
                    break;

                case Category.DevCategory.Diode:
                    // Diodes and all other categories use the Eagle value unchanged as the part
                    // number.
                    partNumber = this.eagleValue;
                    break;

                default:
                    partNumber = this.eagleValue;
                    break;
            }

            return partNumber;
        }
        /// <summary>
        /// Item reference class to keep track of items added even in different format
        /// </summary>
        public class itemReference
        {
            private List<string> reference;

            public itemReference(string item)
            {
                Update(item);
            }

            public itemReference(string[] items)
            {
                reference = new List<string>(items);
            }

            public itemReference(List<string > item)
            {
                // Keeps the caller's list itself, so later changes to either are shared.
                this.reference = item;
            }

            public int Length
            {
                get { return reference.Count; }
            }

            internal List<string> GetReference()
            {
                // Returns the live list; BomList.Merge appends it onto the first item's reference.
                return this.reference;
            }

            public void Update(string item)
            {
                // "R1, R2" gives ["R1", "R2"]; empty pieces between commas are kept as empty
                // strings.
                string[] items = item.Split(new string[] { ",", }, StringSplitOptions.None);

                for (int i = 0; i < items.Length; i++)
                    items[i] = items[i].Trim();

                reference = new List<string>(items);
            }

            public void Sort()
            {
                // Uses the default string comparer, so "R10" sorts before "R2".
                reference.Sort();
            }

            public void Add(string [] item)
            {
                for (int i = 0; i < item.Length; i++)
                    reference.Add(item[i]);
            }

            public void Add(string item)
            {
                reference.Add(item);
            }

            public void Add(List<string> item)
            {
                foreach (var i in item)
                {
                    reference.Add(i);
                }
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                foreach(string i in reference)
                {
                    sb.AppendFormat("{0}, ", i);    
                }

                // Drops the last ", "; on an empty list the length would go negative and throw.
                sb.Length -= 2;
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// Costom attribute tags
    /// </summary>
    class dbInfoAttribute : Attribute
    {
        /// <summary>
        /// Name of db field to be represented in Bom class
        /// </summary>
        public string dbName { get; set; }

        /// <summary>
        /// Represents if Bom class param is db represented or not
        /// 
        /// For analytics or non db value
        /// </summary>
        public bool IsDbVal { get; set; }
    }
}
