namespace SYVOLOR
{
    /// <summary>
    /// The 20C game screen. It has no betting board; tickets reach it from the server.
    /// </summary>
    public class Game20C : GameUtil.RoundScreen<InfoPanel_20C>
    {
        protected override string Mark { get { return "20C"; } }

        protected override void EnableInfoPanel(bool enable)
        {
            infoPanel.EnablePanel(enable);
        }

        protected override void RefreshInfoPanel()
        {
            if (infoPanel.gameObject.activeSelf)
                infoPanel.OnHistoryClicked(true);
        }
    }
}
