/// <summary>
/// Saved as its number in levels/boosts and set on InitBoostTypes in the scene, so the order of
/// the members must not change.
/// </summary>
public enum BoostType
{
    Bomb,
    Color_Dynamite,
    Magic_Hammer,
    Master_key,
    LockedBoost,
    Vine_Clipper,
    Magic_Magnet,
    Rocket
}
