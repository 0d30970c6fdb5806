using System;
using System.IO;
using BillOfMaterial;

namespace BomImport
{
    /// <summary>
    /// Example: import Eagle BOM file and save it into stock database
    /// Usage: BomImport FILE.csv [BOMID VARIANTID]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            BomList bom = new BomList();

            // The file is closed as soon as Import returns, so Import has to read the whole stream
            // before that.
            using (FileStream file = File.OpenRead(args[0]))
                bom.Import(file);

            foreach (string msg in bom.errorMsg)
                Console.WriteLine(msg);

            Console.WriteLine("Skipped: " + bom.skiped);

            foreach (Item item in bom.parts)
                Console.WriteLine("{0}x {1}: {2} {3}", item.quantity, item.Reference, item.stockIdName, item.description);

            // Saving runs only when both BOMID and VARIANTID follow the file name; int.Parse
            // throws if either is not a whole number.
            if (args.Length >= 3)
                Console.WriteLine("Saved: " + BomList.dbInsertList(bom.parts, int.Parse(args[1]), int.Parse(args[2])));
        }
    }
}
