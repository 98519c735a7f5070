/*
 * A boost with no behaviour of its own beyond what BaseBoost supplies.
 */
using UnityEngine;
public class BoostLockedBoost : BaseBoost
{
    public BoostLockedBoost() { }
}
