/*
 * Boost component that sits on a tk2d button. Create looks up the concrete BaseBoost subclass in
 * BoostManager.TypeBoostCS by boost type, copies the manager, type, count and slot index onto it,
 * runs the subclass Setup hook and leaves it in the sleep state. A button press raises
 * OnClickBoost and TutorialNextStep only while Count is above zero. Subclasses then finish in one
 * of two ways: CompleadUse reports to the manager's GPC and to the manager, while Cancel goes back
 * to sleep and hands the charge back by raising Count. GetPos maps the slot index to a fixed
 * offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseBoost : MonoBehaviour {

    #region Private Values
    public bool LockedGraphics = false;

    BoostType BoostType = BoostType.LockedBoost;

    BoostManager _manager;
    int _index;

    public int Count = 0;
    #endregion
    #region getter-setter
    public state Status { get; set; }
    public BoostManager GetManager {
        get {
            return _manager;
        }
        set {
            this._manager = value;
        }
    }
    /// <summary>
    /// Write-only twin of GetManager's setter; both assign the same field.
    /// </summary>
    public BoostManager SetManager {
        set {
            _manager = value;
        }
    }
    protected BoostType SetBoostType {
        set {
            this.BoostType = value;
        }
    }
    public BoostType GetBoostType {
        get {
            return this.BoostType;
        }
        set {
            this.BoostType = value;
        }
    }
    public int GetIndex {
        get {
            return _index;
        }
    }
    public int SetIndex {
        set {
            _index = value;
        }
    }
    #endregion

    public static BaseBoost Create(
        BoostManager manager, 
        LevelsData.Boost_Data boost_type, 
        tk2dButton btn_, int index
        ) {
        // AddComponent with a Type returns a Component, so the as-cast gives null if the mapped
        // type does not derive from BaseBoost.
        BaseBoost inst = btn_.gameObject.AddComponent(BoostManager.TypeBoostCS[boost_type.type]) as BaseBoost;
        inst._manager = manager;
        inst.SetBoostType = boost_type.type;
        inst.Count = boost_type.Count;
        inst._index = index;

        // Setup runs before the button is wired and before Status is set, so subclass setup
        // already sees the manager, type, Count and index.
        inst.Setup();
        // Locked boosts get no click handler, so pressing their button does nothing.
        if (boost_type.type != BoostType.LockedBoost) {
            inst.InitButton(btn_);
        }
        inst.Status = state.sleep;
        return inst;
    }

    protected virtual void Setup() {
    }

    protected virtual void Use() {
        CompleadUse();
    }

    public virtual void ClickBox(BaseBlock block) {
    }

    protected virtual void Cancel() {
        Status = state.sleep;
        GetManager.GPC.BoostComplead(this);
        // Cancel gives one charge back by raising Count.
        Count++;
    }

    // Модуль работы с бустерами :

    public void UseBoost() {
        Use();
    }
    protected void CompleadUse() {
        // OnClickBox carries a null payload and is raised before the controller and the manager
        // are told the boost has finished.
        EventManager.CreateEvent("OnClickBox", null);

        GetManager.GPC.BoostComplead(this);
        GetManager.CompletedBoost(this);
        EventManager.CreateEvent("TutorialNextStep", this);
    }
    // Модуль работы с кнопками

    tk2dButton btn = null;
    public tk2dButton GetButton() {
        return btn;
    }

    public void InitButton(tk2dButton btn_) {
        this.btn = btn_;
        if (btn != null) {
            btn.ButtonUpEvent += new tk2dButton.ButtonHandlerDelegate(BtnClick);
        }
    }

    void BtnClick(tk2dButton source) {
        GameAudio.Play("SmallButtonClick");
        // With no charges left, a click only plays the sound.
        if (Count > 0) {
            Debug.Log("OnClickBtn");
            EventManager.CreateEvent("OnClickBoost", this);
            EventManager.CreateEvent("TutorialNextStep", this);
        }
    }

    public void CancelBoost() {
        Cancel();
    }

    public Dictionary<int, PositionF> block_pos = new Dictionary<int, PositionF>(){
        {0,new PositionF(0.2f,-1.5f)},
        {1,new PositionF(2f,-1.5f)},
        {2,new PositionF(3.45f,-1.5f)},
        {3,new PositionF(5,-1.5f)},
        {4,new PositionF(6.6f,-1.5f)},
        {5,new PositionF(8,-2f)},
    };

    public PositionF GetPos {
        get {
            // Only slots 0 to 5 have entries; any other index, such as 7, falls back to (0, 0).
            return (block_pos.ContainsKey(GetIndex)) ? block_pos[GetIndex] : new PositionF(0, 0);
        }
    }

    public enum state {
        sleep, used, waitclick
    }
}
