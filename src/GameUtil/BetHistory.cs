using System.Collections.Generic;

namespace GameUtil
{
    /// <summary>
    /// The chips each action added to a seat, newest last, for undo. It follows the seat's totals:
    /// a higher total adds the difference, a lower one (a typed amount) starts over from it.
    /// </summary>
    public class BetHistory : List<int>
    {
        int total;

        public void Record(int newTotal)
        {
            if (newTotal == 0)
                Clear();
            else if (newTotal > total)
                Add(newTotal - total);
            else if (newTotal < total)
            {
                Clear();
                Add(newTotal);
            }
            total = newTotal;
        }

        /// <summary>Drops the last action; newTotal is what the seat holds after it.</summary>
        public void Undo(int newTotal)
        {
            if (Count > 0)
                RemoveAt(Count - 1);
            total = newTotal;
        }

        public void Reset()
        {
            Clear();
            total = 0;
        }
    }
}
