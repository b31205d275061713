namespace Kingdom.Run.Villager.VillagerPopup
{
    /// <summary>
    /// The tabs of the villager popup, by page index.
    /// </summary>
    public enum AllVillagerPopupTab
    {
        Life = 0,
        SocialRelations = 1,
        Legacy = 2
    }
}
