/*
 * Offers a gem pack when the player lacks gems. Start places the window under GuiCamera, wires the
 * exit and buy buttons and shows the pack size and price. It also disables the slot machine
 * buttons when the main camera has that controller. A purchase goes through BuyController, whose
 * callback OnBuyEvent hands the pack size or zero to OnBuy. OnClose picks the mode: when it is
 * set, the caller gets "close" or "buy" and handles what follows; when it is null, the window
 * itself restores map control and the slot buttons.
 */
using UnityEngine;
using Core.Helpers;

[RequireComponent(typeof(BuyController))]
public class NotEnoughGemsWindowController : MonoBehaviour {

	public int gems_count = 0;
	public float gems_price = 0.00f;
	public string gems_price_id = string.Empty;
    public bool returnToMoreLiveWindow = false;
    public float lastWindowZPos = 0;

    public delegate void OnCloseEvent(string result, NotEnoughGemsWindowController window);
    public OnCloseEvent OnClose;
	// Use this for initialization
	void Start () 
	{
        GameAudio.Play("popup");

		THHelper.EnableMapControl(false);
        if (GameObject.Find("GuiCamera") != null) transform.parent = GameObject.Find("GuiCamera").transform; ;
		transform.localPosition = new Vector3 ( 0,0,transform.localPosition.z );

        // Zero means the prefab's z is kept; any other value becomes the world z. A z of exactly 0
        // therefore cannot be requested.
        if (lastWindowZPos != 0)
        {
            Vector3 p = transform.position;
            p.z = lastWindowZPos;
            transform.position = p;
        }
        
        transform.FindChild ( "button_exit" ).GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        transform.FindChild("button_buy").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;

        GameObjectHelper.SetText(transform.FindChild("text_gems"), gems_count.ToString());
        GameObjectHelper.SetText(transform.FindChild("text_price"), "$" + gems_price.ToString());

        // Скрываем кнопки игрового поля для того чтобы не вызывать вопросов при нажатии.
        if (Camera.main.GetComponent<SlotMachineController>())
        {
            Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(false);
        }
	}
	
	void HandleButtonPressedEvent ( tk2dButton source )
	{
        GameAudio.Play("SmallButtonClick");
		switch(source.name)
		{
			case "button_exit":
                if (OnClose == null)
                {
                    THHelper.EnableMapControl(true);
                    if (Camera.main.GetComponent<SlotMachineController>())
                    {
                        Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);
                    }
                }
				else OnClose("close", this);
				
                Destroy(gameObject);
			    break;
			case "button_buy":
                if(GetComponent<BuyController>() != null)
                {
                    GetComponent<BuyController>().Buy(gems_price_id, 1, OnBuyEvent);
                }
                else
                {
                    // Reached only when no BuyController is found; it credits the pack without a
                    // purchase.
                    OnBuy(gems_count);
                }
			break;
		}
	}

    private void OnBuyEvent(string id, int count, bool success)
    {
        if(success)
        {
            OnBuy(gems_count);
        }
        else
        {
            Debug.Log("OnBuyEvent id: " + id + ", count: " + count + ", success: " + success);
            // A failed purchase credits nothing but still closes the window the same way as a
            // success.
            OnBuy(0);
        }
    }

    private void OnBuy(int gems)
    {
        // SaveProfileToServer receives true only when no OnClose handler is set.
        bool saveNow = (OnClose == null);

        if (gems > 0)
        {
            Data.Instance.profileData.Buy(-gems_count, 0);
            if(GameObject.Find("GuiCamera") != null)
            {
                GameObject.Find("GuiCamera").GetComponent<InitDialogsController>().SaveProfileToServer(saveNow);
            }
            else
            {
                // Without GuiCamera the save is deferred by raising the flag on Data instead.
                Data.Instance.saveNowToServer = true;
            }
            
            if(GameObject.Find("topPanel") != null) GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
        }

        if(OnClose != null)
        {
            // Map control stays off while the OnClose handler takes over.
            THHelper.EnableMapControl(false);
            OnClose("buy", this);
            Destroy(gameObject);
        }
        else
        {
            THHelper.EnableMapControl(true);
            if (Camera.main.GetComponent<SlotMachineController>())
            {
                Camera.main.GetComponent<SlotMachineController>().OnEnableButtons(true);
            }

            Destroy(gameObject);

            // Opens the more-lives window after this one is queued for destruction; the new object
            // is not referenced further.
            if(returnToMoreLiveWindow)
            {
                GameObject new_win_obj = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/GetMoreLiveWindow"));
            }
        }        
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
