namespace Views.PanelViews.ShopPanelView.ShopItems
{
    /// <summary>
    /// Background ids. The unlock flag of each is saved in PlayerPrefs under its name and the
    /// current one as its number, so existing values keep their names and numbers. Wall (1) is
    /// the default background; None has no background.
    /// </summary>
    public enum BackgroundId
    {
        None,
        Wall,
        Background2,
        Background3,
        Background4
    }
}
