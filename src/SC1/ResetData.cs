namespace SC1
{
    /// <summary>
    /// A round's reset values held back until the running spin is over.
    /// </summary>
    public class ResetData
    {
        public bool hasData;
        public string nextSpin;
        public string spinNo;
        public int gameTime;
    }
}
