namespace GameUtil
{
    /// <summary>
    /// One past result: the lucky number, its power-spin multiplier and the draw time.
    /// </summary>
    public class SpinHistory
    {
        public string luckyNo;
        public int bonus;
        public string time;

        public SpinHistory(string luckyNo, int bonus, string time)
        {
            this.luckyNo = luckyNo;
            this.bonus = bonus;
            this.time = time;
        }
    }
}
