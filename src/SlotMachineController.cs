/*
 * Runs the slot machine scene. Start fits the layout to the screen aspect, subscribes the spin,
 * pay table and exit buttons, caches the rotating and stopped reel objects, and shows a random
 * losing board. Pressing spin uses a stored spin or buys one with gems, after which the StartSpin
 * coroutine consumes it and gets the result from the server or a local generator. eventGetWinSpins
 * then credits the reward and lays out the stopped icons. Update reveals one reel every half
 * second once the result is ready, and after the third it refreshes the counters and either shows
 * the win dialog or re-enables the buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Helpers;
using Core.Parsing;
using Core.Render;
using System;
public class SlotMachineController : MonoBehaviour {
	/// <summary>
	/// Time of the last spin start or reel stop. Zero means no spin is running, so Update does
	/// nothing.
	/// </summary>
	private float rotation_timer;
	static readonly int COUNT_SPINS = 3;
	static readonly float ONE_SPIN_ROTATION_TIME = 0.5f;
	/// <summary>
	/// Index of the next reel Update will stop, from 0 up to COUNT_SPINS; it is reset to 0 after
	/// the last reel.
	/// </summary>
	private int stop_counter;
    /// <summary>
    /// Set by eventGetWinSpins; Update keeps every reel spinning until it is true.
    /// </summary>
    private bool resultIsReady;

    /// <summary>
    /// Index into profileData.winCombos of the combo landed on the last spin, or -1 for no win.
    /// </summary>
    private int winCombo = -1;

    /// <summary>
    /// Reward parsed from the last reply; it stays null when the reply had no usable response.
    /// </summary>
    private ProfileData.SlotMachineWinCombo gettedCombo;

    /// <summary>
    /// Gems won across all spins since this controller was created, shown by UpdateTotalWin.
    /// </summary>
    private int totalWinGems = 0;
	
	private GameObject[] rotationSpins = new GameObject[COUNT_SPINS];
    /// <summary>
    /// Stopped icons indexed [reel, row], filled from objects named "spin11" to "spin33".
    /// </summary>
    private GameObject[,] stoppedSpins = new GameObject[COUNT_SPINS, 3];

    private GameObject buttonSpin;

    private GameObject spinGameObject;

    /// <summary>
    /// Looked up by name on first use and cached; the two properties below follow the same pattern.
    /// </summary>
    public GameObject SpinGameObject {
        get {
            if (spinGameObject == null) {
                spinGameObject = GameObject.Find("freeSpinTable_value");
            }
            return spinGameObject;
        }
    }

    private GameObject oneSpinInfoGameObjectOrigin;

    public GameObject OneSpinInfoGameObjectOrigin {
        get {
            if (oneSpinInfoGameObjectOrigin == null) {
                oneSpinInfoGameObjectOrigin = GameObject.Find("one_spin_cost_value");
            }
            return oneSpinInfoGameObjectOrigin;
        }
    }

    private GameObject oneSpinInfoGameObjectgFree;

    public GameObject OneSpinInfoGameObjectFree {
        get {
            if(oneSpinInfoGameObjectgFree == null) {
                oneSpinInfoGameObjectgFree = GameObject.Find("one_spin_cost_free_value");
            }
            return oneSpinInfoGameObjectgFree;
        }
    }

    /// <summary>
    /// True from a spin press until StartSpin has issued its result request; spin presses are
    /// ignored while it is set.
    /// </summary>
    private bool activeSlotMachine;

	// Use this for initialization
	void Start () {
        GameObject value = SpinGameObject;
        GameObject one_spin_free = OneSpinInfoGameObjectFree;
        GameObject one_spin_price = OneSpinInfoGameObjectOrigin;
        bool is_enabled_steil = Data.Instance.hints_enabled;
        GameObject topPanel = GameObject.Find("topPanel");
        if (topPanel != null)
        {
            Vector3 pos = topPanel.transform.position;
            // Scales the panel's y by the aspect factor, so y 300 with a factor of 0.9 becomes
            // 270.
            pos.y *= Data.Instance.aspect_ratio_diff;
            topPanel.transform.position = pos;
        }

        GameObject back = GameObject.Find("back");
        // Only one background is adjusted. "back" is enlarged for factors above 1, while
        // "back_sunduk" is shrunk and moved down for factors of 1 or less.
        if (back != null && Data.Instance.aspect_ratio_diff > 1)
        {
            back.transform.localScale = new Vector3(Data.Instance.aspect_ratio_diff, Data.Instance.aspect_ratio_diff, 1);
        }

        GameObject back_sunduk = GameObject.Find("back_sunduk");
        if (back_sunduk != null && Data.Instance.aspect_ratio_diff <= 1)
        {
            back_sunduk.transform.localScale = new Vector3(Data.Instance.aspect_ratio_diff, Data.Instance.aspect_ratio_diff, 1);
            // Moves down by 50 divided by the factor, e.g. 62.5 units at 0.8.
            back_sunduk.transform.Translate(0, -1 / Data.Instance.aspect_ratio_diff * 50, 0);
        }


        //Set Event
        buttonSpin = GameObject.Find("button_spin");
        if (buttonSpin != null) {
            // All three buttons share OnEventButtonPressed, which tells them apart by GameObject
            // name.
            buttonSpin.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
        }

        GameObject buttonExitToMap = GameObject.Find("button_exit_to_map");
        if (buttonExitToMap != null) {
            buttonExitToMap.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
        }

        GameObject buttonPayTable = GameObject.Find("buttonPayTable");
        if (buttonPayTable != null) {
            buttonPayTable.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
        }

        UpdateSpinsCountInfo();
		UpdateTotalWin();

        //Get Rotation & Stopped spins
		GameObject spins = GameObject.Find("spins");
		if (spins != null) {
			GameObject spinsRotation = spins.Search("rotation");
			if (spinsRotation != null) {
				for(int i = 0; i < COUNT_SPINS; i++) {
                    // Yields "spin1" to "spin3"; the stop loop below builds the names "spin11" to
                    // "spin33" as reel then row.
                    string spin_name = "spin" + String.Format("{0:0}", i + 1); 
					GameObject spin = spinsRotation.Search(spin_name);
					if (spin != null) {
						rotationSpins[i] = spin;
					}
				}
			}
			
			GameObject spinsStop = spins.Search("stop");
			if (spinsStop != null) {
				for(int i = 0; i < COUNT_SPINS; i++) {
					for(int j = 0; j < 3; j++) {
                        string spin_name = "spin" + String.Format("{0:0}{1:0}", i + 1, j + 1);
						GameObject spin = spinsStop.Search(spin_name);
						if (spin != null) {
							stoppedSpins[i,j] = spin;
						}
					}
				}
			}
		}

		// Passing -1 keeps every row free of any win combo, so the scene opens on a losing board.
		StopReelsGenerateRandom(-1);

        UpdateSpinInfo();
	}


    /// <summary>
    /// Draws a random 3x3 board indexed [reel, row] with icons 1 to COUNT_ICONS, redrawing until no
    /// row matches any combo exactly. For a valid winComboIndex it then writes that combo across
    /// the middle row, so the two outer rows never show a win combo. Finally it sets the stopped
    /// sprites to match the board.
    /// </summary>
    private void StopReelsGenerateRandom(int winComboIndex) {
        int[,] reelsCombo = new int[3, 3];

        bool found = false;
        while (!found) {
            for (int i = 0; i < 9; i++) {
                int icon = UnityEngine.Random.Range(1, ProfileData.SlotMachineWinCombo.COUNT_ICONS + 1);
                reelsCombo[i / 3, i % 3] = icon;
            }

            int resultCompare = 0;
            for (int winComboIndexCompare = 0; winComboIndexCompare < Data.Instance.profileData.winCombos.Count; winComboIndexCompare++) {
                ProfileData.SlotMachineWinCombo combo = Data.Instance.profileData.winCombos[winComboIndexCompare];

                // Counts the board's rows that equal this combo reel by reel; the break makes each
                // mismatching row subtract only once.
                int matchingRows = 3;

                for (int j = 0; j < 3; j++) {
                    for (int i = 0; i < 3; i++) {
                        if (combo.combo[i] != reelsCombo[i, j]) {
                            matchingRows--;
                            break;
                        }
                    }
                }
                resultCompare += matchingRows;
            }

            // Any matching row against any combo forces a fresh draw of all nine icons.
            found = resultCompare == 0;
        }

        if (winComboIndex != -1) {
            int middleRow = 1;
            for(int i = 0; i < 3; i++) {
                reelsCombo[i, middleRow] = Data.Instance.profileData.winCombos[winComboIndex].combo[i];
            }
        }

        GameObject spins = GameObject.Find("spins");
        if (spins != null)
        {
            GameObject spinsStop = spins.Search("stop");
            if (spinsStop != null)
            {
                for (int i = 0; i < COUNT_SPINS; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        string spin_name = "spin" + (i + 1).ToString() + (j + 1).ToString();
                        GameObject spin = spinsStop.Search(spin_name);
                        if (spin != null)
                        {
                            // Icon numbers are zero-padded, so 7 gives "icon07".
                            string sprite_name = "icon" + String.Format("{0:00}", reelsCombo[i, j]);
                            spin.GetComponent<tk2dSprite>().SetSprite(sprite_name);
                        }
                    }
                }
            }
        }
	}


    private void OnEventButtonPressed(tk2dButton btn) {
		if (btn.name == "buttonPayTable") {
            GameAudio.Play("SmallButtonClick");
			//Обработка нажатия на кнопку Pay Table
			GameObject winDialog = Instantiate(Resources.Load("Prefabs/slot_machine/winCombosDialog")) as GameObject;
		}
		else if (btn.name == "button_spin") {
            //Обработка нажатия на кнопку Spin

            if(!activeSlotMachine) { 
                //Если спинов нет, покупаем спин за кристаллы или показываем диалог их покупки
                if (Data.Instance.profileData.spins == 0) {
                    //Вычитаем только если есть
                    if (Data.Instance.profileData.gems - Data.Instance.profileData.one_spin_price >= 0) {
                        // A spin is bought only with enough gems; 10 gems at a price of 10 leaves
                        // 0 and still buys.
                        Data.Instance.profileData.gems -= Data.Instance.profileData.one_spin_price;

                        // The bought spin is consumed at once by StartSpin's decrement, so the
                        // stored count returns to 0.
                        Data.Instance.profileData.spins++;
                        Data.Instance.Save();
                        Data.Instance.saveNowToServer = true;

                        StartCoroutine("StartSpin");
                    }
                    else {
                        // The buttons stay disabled while the gem window is open;
                        // OnCloseWindowAddGems turns them back on.
                        OnEnableButtons(false);
                        GameObject addGemsWindow = Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsWindow")) as GameObject;
                        if (addGemsWindow != null) {
                            addGemsWindow.GetComponent<AddGemsWindowController>().OnCloseWindow = OnCloseWindowAddGems;
                            addGemsWindow.GetComponent<AddGemsWindowController>().OnBuyEvent = OnBuyAddGems;
                        }
                    }
                }
                else {
                    StartCoroutine("StartSpin");
                }
            }
		}
		else if (btn.name == "button_exit_to_map") {
            GameAudio.Play("SmallButtonClick");
            Application.LoadLevel("map");
		}
	}

    /// <summary>
    /// Only logs the purchase and flags a server save. No spin starts here, so the player must
    /// press spin again.
    /// </summary>
    private void OnBuyAddGems(string id, int count, bool success) {
        Debug.Log("OnBuyAddGems id: " + id + ", count: " + count + ", success: " + success);
        Data.Instance.saveNowToServer = true;
    }

    private void OnCloseWindowAddGems(GameObject go) {
        OnEnableButtons(true);
        // обновляем ресурсы
        if (GameObject.Find("topPanel")) {
            GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
        }
    }

    /// <summary>
    /// Run by name from OnEventButtonPressed. The gnome animation plays during a 0.7 second delay;
    /// after it, the buttons are disabled, the rotating reels are shown, and one spin is consumed
    /// and saved. It then clears the result state and sets rotation_timer, which starts Update's
    /// reveal. Finally it requests the result from the server for a Facebook-connected profile, or
    /// builds it locally otherwise.
    /// </summary>
    private IEnumerator StartSpin()
    {
        activeSlotMachine = true;
        GameObject.Find("interface/gnome").GetComponent<tk2dAnimatedSprite>().Play("slot_gnome_ani");
        GameObject.Find("interface/gnome").GetComponent<tk2dAnimatedSprite>().animationCompleteDelegate = AnimationCompleteDelegate;

        yield return new WaitForSeconds(0.7f);

        GameAudio.Play("SpinButtonClick");

        OnEnableButtons(false);

        GameObject spins = GameObject.Find("spins");
        if (spins != null) {
            RenderHelper.EnableRenderer(spins.transform, true, true);
        }
        Data.Instance.profileData.spins--;
        Data.Instance.Save();
        UpdateSpinsCountInfo();
        UpdateSpinInfo();
        Data.Instance.saveNowToServer = true;

        //Start rotation spins
        rotation_timer = Time.time;
        // Cleared before the request so Update cannot stop the reels with the previous spin's
        // result.
        resultIsReady = false;
        gettedCombo = null;
        winCombo = -1;


        GameAudio.Play("WheelRotate");

        if (Data.Instance.profileData.isFacebookConnected)
        {
            Dictionary<string, string> params_ = new Dictionary<string, string>();
            params_.Add("uid", Data.Instance.profileData.FacebookId);
            // eventGetWinSpins is the callback; until it runs, resultIsReady stays false and the
            // reels keep spinning.
            GetComponent<HTTPRequest>().Request("getWinSpins", params_, new Action<string>(eventGetWinSpins));
        }
        else
        {
            resultIsReady = true;
            System.String answer = System.String.Empty;
            // The locally built reply is parsed by eventGetWinSpins the same way as a server
            // answer, but synchronously.
            answer = THHelper.GenerateWinCombos(Data.Instance.profileData.winCombos);
            eventGetWinSpins(answer);
        }

        // Cleared as soon as the request is issued, not when the reels stop. The buttons stay
        // disabled until Update or the win dialog enables them.
        activeSlotMachine = false;
    }

    /// <summary>
    /// Returns the gnome to its idle clip and unhooks itself, so later clips do not call it again.
    /// </summary>
    public void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId)
    {
        GameObject.Find("interface/gnome").GetComponent<tk2dAnimatedSprite>().Play("slot_gnome_idle");
        GameObject.Find("interface/gnome").GetComponent<tk2dAnimatedSprite>().animationCompleteDelegate = null;
    }

    /// <summary>
    /// Parses {"response":{"id","combo","gems","coins","lives","spins"}}, where combo is a
    /// comma-separated list of icon numbers. A missing response, or one with error_code, leaves the
    /// index at -1, so the reels stop on a losing board. On success the reward is credited, and the
    /// first win combo whose three icons all equal the reply's combo supplies the index used for
    /// the middle row.
    /// </summary>
    void eventGetWinSpins(System.String answer) {
        // Set first so the reels stop even when the reply cannot be used.
        resultIsReady = true;
        int winComboIndex = -1;

        Dictionary<string, object> reply = JSONParser.JSONToDict(answer);
        if ((reply != null) && (reply.ContainsKey("response")))
        {
            Dictionary<string, object> response = reply["response"] as Dictionary<string, object>;

            if ((response != null) && (!response.ContainsKey("error_code")))
            {
                Dictionary<string, object> item = reply["response"] as Dictionary<string, object>;

                gettedCombo = new ProfileData.SlotMachineWinCombo();
                gettedCombo.id = int.Parse(item["id"].ToString());
                string[] combo_ids = item["combo"].ToString().Split(',');
                // Entries beyond the combo array's length are ignored; fewer entries leave the
                // remaining slots as they were created.
                for (int i = 0; (i < combo_ids.Length) && (i < gettedCombo.combo.Length); i++) {
                    gettedCombo.combo[i] = int.Parse(combo_ids[i]);
                }

                gettedCombo.gems = int.Parse((item["gems"].ToString()));
                gettedCombo.coins = int.Parse((item["coins"].ToString()));
                gettedCombo.lives = int.Parse((item["lives"].ToString()));
                gettedCombo.spins = int.Parse((item["spins"].ToString()));

                totalWinGems += gettedCombo.gems;
                

                Data.Instance.profileData.IncWinComboResources(gettedCombo);

                for (int winComboIndexCompare = 0; winComboIndexCompare < Data.Instance.profileData.winCombos.Count; winComboIndexCompare++) {
                    int matchingIcons = 0;

                    for (int i = 0; i < 3; i++) {
                        if (Data.Instance.profileData.winCombos[winComboIndexCompare].combo[i] == gettedCombo.combo[i]) {
                            matchingIcons++;
                        }
                    }

                    if (matchingIcons == 3) {
                        winComboIndex = winComboIndexCompare;
                        break;
                    }
                }
            }
        }
        StopReelsGenerateRandom(winComboIndex);

        winCombo = winComboIndex;
    }

	// Update is called once per frame
	void Update () {
		if (rotation_timer != 0) {
			// Stops one reel every 0.5 seconds once the result is ready; if the result arrives
			// late, the first reel stops on the first frame after it.
			if (((Time.time - rotation_timer) > ONE_SPIN_ROTATION_TIME) && resultIsReady) {
				rotationSpins[stop_counter].renderer.enabled = false;

                stoppedSpins[stop_counter, 0].renderer.enabled = true;
                stoppedSpins[stop_counter, 1].renderer.enabled = true;
                stoppedSpins[stop_counter, 2].renderer.enabled = true;

				stop_counter++;
				rotation_timer = Time.time;
			}
			
			if (stop_counter == COUNT_SPINS) {
				// Destroys the object named "WheelRotate", the same name passed to GameAudio.Play
				// when the spin started.
				GameObject wheelRotate = GameObject.Find("WheelRotate");
				if (wheelRotate != null) {
					DestroyObject(wheelRotate);
				}
				rotation_timer = 0;
				stop_counter = 0;

                UpdateSpinsCountInfo();
                UpdateSpinInfo();
				UpdateTotalWin();


				if (winCombo != -1) {
					//Выпала выигрышная комбинация
					if (UnityEngine.Random.Range(0, 100) > 50) {
						GameAudio.Play("BigWinSlots");
					}
					else {
						GameAudio.Play("SmallWinSlots");
					}
					Assets.Scripts.SlotMachineStatistics.curLevel = THHelper.GetLastUncompletedLevel();
					Assets.Scripts.SlotMachineStatistics.facebookId = Data.Instance.profileData.FacebookId;
					Assets.Scripts.SlotMachineStatistics.freeSpins = Data.Instance.profileData.spins + 1;
					Assets.Scripts.SlotMachineStatistics.gems = Data.Instance.profileData.gems;
					Assets.Scripts.SlotMachineStatistics.gemsWon = gettedCombo.gems;
					Assets.Scripts.SlotMachineStatistics.lives = Data.Instance.profileData.lives;
					Assets.Scripts.SlotMachineStatistics.livesWon = gettedCombo.lives;
					Assets.Scripts.SlotMachineStatistics.spinsWon = gettedCombo.spins;
					
					GameObject winDialog = Instantiate(Resources.Load("Prefabs/slot_machine/youWonDialog")) as GameObject;
					if (winDialog) {
						winDialog.name = "youWonDialog";
						winDialog.GetComponent<YouWonDialogController>().winCombo = gettedCombo;
					}
				}
                else {
                    // On a win the buttons stay disabled here; the win dialog's close button
                    // enables them again.
                    OnEnableButtons(true);
                }
			}
		}
	}


	private void UpdateSpinsCountInfo() {
        GameObject spins_last_gameobject = GameObject.Find("_spins_last");
		if (spins_last_gameobject != null) {
            spins_last_gameobject.GetComponent<tk2dTextMesh>().text = "Last spins : " + Data.Instance.profileData.spins.ToString();
            spins_last_gameobject.GetComponent<tk2dTextMesh>().ForceBuild();
		}
        // обновляем ресурсы
        if (GameObject.Find("topPanel"))
        {
            GameObject.Find("topPanel").GetComponent<TopPanelController>().UpdateInfo();
        }
	}

    public void UpdateSpinInfo() {
		int one_spin_price = Data.Instance.profileData.one_spin_price;
		int spins = Data.Instance.profileData.spins;

		// With no spins left the price label replaces the free label, and its text is refreshed
		// only in this case.
		if(spins == 0) {
            OneSpinInfoGameObjectOrigin.SetActive(true);
            OneSpinInfoGameObjectFree.SetActive(false);

            GameObjectHelper.SetText(OneSpinInfoGameObjectOrigin, one_spin_price.ToString());
		}
		else {
            OneSpinInfoGameObjectOrigin.SetActive(false);
            OneSpinInfoGameObjectFree.SetActive(true);
		}

		GameObjectHelper.SetText(SpinGameObject, spins.ToString());
	}

	void UpdateTotalWin() {
		var value = GameObject.Find("totalBonusTable/value");
		if (value != null) {
			GameObjectHelper.SetText(value, totalWinGems.ToString());
		}
	}

    /// <summary>
    /// Finds the three slot buttons and the top panel by name and switches their input on or off;
    /// the buttons are expected to exist.
    /// </summary>
    public void OnEnableButtons(bool enable) {
        GameObject.Find("button_spin").GetComponent<tk2dButton>().enabled = enable;
        GameObject.Find("button_exit_to_map").GetComponent<tk2dButton>().enabled = enable;
        GameObject.Find("buttonPayTable").GetComponent<tk2dButton>().enabled = enable;

        // обновляем ресурсы
        if (GameObject.Find("topPanel")) {
            GameObject.Find("topPanel").GetComponent<TopPanelController>().Enable(enable);
        }
	}
}
