namespace Views.PanelViews.ShopPanelView.ShopItems
{
    /// <summary>
    /// Snake skin ids. The unlock flag of each is saved in PlayerPrefs under its name and the
    /// equipped one as its number, so existing values keep their names and numbers.
    /// </summary>
    public enum SkinId
    {
        Default,
        Skin1,
        Skin2,
        Skin3,
        Skin4
    }
}
