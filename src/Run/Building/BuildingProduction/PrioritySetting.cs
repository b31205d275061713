namespace Kingdom.Run.Building.BuildingProduction
{
    /// <summary>
    /// Importance levels given to tooltip computation lines: 0 is a main line, a higher level is
    /// indented under it in a smaller font.
    /// </summary>
    public static class PrioritySetting
    {
        public const int Low = 1;
    }
}
