/*
 * Using it raises OnUnlock with this boost as the parameter and finishes at once, without waiting
 * for a click.
 */
using UnityEngine;

public class BoostMaster_key : BaseBoost
{
    public BoostMaster_key() { }

    protected override void Use()
    {
        EventManager.CreateEvent("OnUnlock", this);
        CompleadUse();
    }
}
