/*
 * Clears the clicked block's column and plays the effects. ClickBox destroys or unlocks the blocks
 * in that vertical line and queues some of them. The LogicEffect coroutine then shows electricity
 * on one queued block every 0.1 s. Once the queue is empty it stops emission, finishes the boost,
 * and one second later hides this object and raises CompleadMatch. Use shows the ready smoke and
 * waits for a click. Cancel and OnDestroy remove the "RocketReady" object.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostRocket : BaseBoost
{
    List<BaseBlock> rocketDelblock = new List<BaseBlock>();

    BaseBlock start_block;

    bool complead = false;

    public BoostRocket() { }

    public override void ClickBox(BaseBlock block)
    {
        rocketDelblock.Clear();
        start_block = block;

        var blocks = GetManager.GPC.GetVerticalLine(block.Data.X);

        // Only blocks that are destroyable or are gnomes are taken. Gnomes are queued for the
        // effect only when GetLockMatch is true, while every other taken block is queued. Each
        // taken block has its obstacles unlocked, and only destroyable ones are destroyed.
        foreach (BaseBlock b in blocks.Where(b => b.CheckDestroy() || b.Data.type == BlockData.BLOCK_TYPE.GNOME))
        {
            if ((b.Data.type == BlockData.BLOCK_TYPE.GNOME && b.GetObstacles.GetLockMatch) || (b.Data.type != BlockData.BLOCK_TYPE.GNOME))
            {
                rocketDelblock.Add(b);
            }

            if (b.CheckDestroy())
                b.DestroyObject(false, false);

            b.GetObstacles.PreUnLock();
        }

        GameAudio.Play("RocketStart");

        // The "RocketReady" object is removed once the rocket fires.
        var rocketReady = GameObject.Find("RocketReady");

        if (rocketReady != null)
            Object.DestroyObject(rocketReady);

        complead = true;

        ManagerEffect.DelDublicat("CFX_SmokePuffsAltRocket");


        // The coroutine is started by its name string, so renaming LogicEffect would break this
        // call.
        StartCoroutine("LogicEffect");
    }



    /// <summary>
    /// Takes one queued block per 0.1 s. With five blocks that is 0.5 s of bolts, then 0.5 s before
    /// emission stops, then 1 s before the object is hidden.
    /// </summary>
    IEnumerator LogicEffect()
    {
        int offset = 0;

        while (true)
        {

            BaseBlock block = null;

            if (rocketDelblock.Count > 0)
            {
                block = rocketDelblock[0];
                rocketDelblock.RemoveAt(0);
            }


            if (block != null)
            {
                ManagerEffect.ShowEffect("CFX_ElectricityBall", new Position(block));
                ManagerEffect.ShowEffect("CFX_ElectricityBolt", new Position(block));
                offset++;

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);

                ManagerEffect.DisableEffect("CFX_ElectricityBall");
                ManagerEffect.DisableEffect("CFX_ElectricityBolt");
                Status = state.sleep;
                CompleadUse();
                break;
            }
        }

        yield return new WaitForSeconds(1.0f);

        // The rocket's own object is deactivated here, which is why BoostManager can only show it
        // again through ActiveRocket.
        gameObject.SetActive(false);
        EventManager.CreateEvent("CompleadMatch", null);
        ManagerEffect.DelDublicat("CFX_ElectricityBall");
        ManagerEffect.DelDublicat("CFX_ElectricityBolt");
    }

    void OnDestroy()
    {
        GameObject rocketReady = GameObject.Find("RocketReady");

        if (rocketReady != null)
            Object.DestroyObject(rocketReady);
    }

    /// <summary>
    /// Sets up the ready state: the smoke at the rocket's position plus the "RocketReady" sound,
    /// then the boost waits for ClickBox.
    /// </summary>
    protected override void Use()
    {
        Debug.Log("Use");
        complead = false;

        ManagerEffect.ShowEffect("CFX_SmokePuffsAltRocket", GetPos);
        GameAudio.Play("RocketReady", true);

        Status = state.waitclick;
    }


    /// <summary>
    /// Removes the ready object and the smoke before the base Cancel runs.
    /// </summary>
    protected override void Cancel()
    {
        GameObject rocketReady = GameObject.Find("RocketReady");

        if (rocketReady != null)
            Object.DestroyObject(rocketReady);

        ManagerEffect.DelDublicat("CFX_SmokePuffsAltRocket");

        base.Cancel();
    }

}
