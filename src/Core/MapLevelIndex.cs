namespace Core
{
    /// <summary>
    /// Zero-based level numbers that the tutorial checks against currentLevel.
    /// </summary>
    public enum MapLevelIndex
    {
        Sfera16 = 16
    }
}
