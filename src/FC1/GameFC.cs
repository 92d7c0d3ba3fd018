namespace FC1
{
    /// <summary>
    /// The FC game screen. It has no betting board; tickets reach it from the server.
    /// </summary>
    public class GameFC : GameUtil.RoundScreen<InfoPanel_FC>
    {
        protected override string Mark { get { return "FC"; } }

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
