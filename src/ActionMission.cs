/// <summary>
/// What ManagerMission passes on to each mission.
/// </summary>
public enum ActionMission
{
    OnDelBlock,
    OnMatch,
    OnEndMatch
}
