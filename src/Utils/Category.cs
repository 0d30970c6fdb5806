namespace Utils
{
    /// <summary>
    /// Device category of a part, parsed from its reference designator prefix
    /// </summary>
    public class Category
    {
        public enum DevCategory
        {
            Capacitor,
            Resistors,
            Inductor,
            Diode,
            Other
        }

        /// <summary>
        /// Set only by Parse.
        /// </summary>
        public DevCategory devCategory { get; private set; }

        /// <summary>
        /// Parse reference prefix without number, I.E. "C" of C12
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static Category Parse(string prefix)
        {
            Category category = new Category();

            // Exact, case-sensitive match: the caller must strip the number (C12 gives "C"), and
            // "c" or "CP" fall to Other.
            switch (prefix)
            {
                case "C":
                    category.devCategory = DevCategory.Capacitor;
                    break;
                case "R":
                    category.devCategory = DevCategory.Resistors;
                    break;
                case "L":
                    category.devCategory = DevCategory.Inductor;
                    break;
                case "D":
                    category.devCategory = DevCategory.Diode;
                    break;
                // Any other prefix, including null or empty, becomes Other.
                default:
                    category.devCategory = DevCategory.Other;
                    break;
            }

            return category;
        }
    }
}
