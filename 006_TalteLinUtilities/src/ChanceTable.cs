using System.Collections;


namespace TalteLin.Utilities
{
    /// <summary>
    /// A class used to generate probabilistic outcomes from a weighted distribution.
    /// </summary>
    public class ChanceTable
    {
        /// <summary>
        /// Holds running totals, not weights; e.g. weights 3, 0, 5 are stored as 3, 3 and 8, so a
        /// zero weight keeps its index but is never rolled.
        /// </summary>
        private ArrayList chances = new ArrayList();
        private int totalChances = 0;

        /// <summary>
        /// Create a ChanceTable with the passed chances.
        /// </summary>
        /// <param name="chances"></param>
        public ChanceTable(params int[] chances)
        {
            this.AddChances(chances);
        }

        /// <summary>
        /// The index of the result of the roll through the ChanceTable's distribution.
        /// </summary>
        /// <returns></returns>
        public int Roll()
        {
            if (chances.Count == 0)
                throw new SmartException(this, "There are no chances in the chance table.");

            // Assumes Roll returns a value between its two bounds, inclusive of both.
            int r = Rand.Default.Roll(0, totalChances - 1);
            for (int i = 0; i < chances.Count; i++)
            {
                // The first running total above r wins; e.g. with totals 3 and 8, r of 0 to 2
                // gives index 0 and r of 3 to 7 gives index 1.
                if (r < (int) chances[i])
                    return i;
            }
            throw new SmartException(this, "Chance not found.");
        }

        /// <summary>
        /// Add a chance with a given weight.
        /// </summary>
        /// <param name="chance"></param>
        public void AddChance(int chance)
        {
            if (chance < 0)
                throw new SmartException(this, "The weight of a chance may not be negative.");
            this.totalChances += chance;
            this.chances.Add(this.totalChances);
        }
        /// <summary>
        /// Add the chances with the weights passed.
        /// </summary>
        /// <param name="chances"></param>
        public void AddChances(params int[] chances)
        {
            foreach (int chance in chances)
                this.AddChance(chance);
        }

        /// <summary>
        /// Empties the chance table.
        /// </summary>
        public void Clear()
        {
            this.chances.Clear();
            this.totalChances = 0;
        }

        /// <summary>
        /// Returns the raw array of chance data this ChanceTable
        /// </summary>
        /// <returns></returns>
        public int[] ToArray()
        {
            // Returns the running totals, not the weights that were passed in.
            int[] c = new int[this.chances.Count];
            for (int i = 0; i < this.chances.Count; i++)
                c[i] = (int) this.chances[i];
            return c;
        }
    }
}
