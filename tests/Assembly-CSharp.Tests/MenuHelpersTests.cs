/*
 * Tests three small helpers on scenes built from bare GameObjects: the scene selector's buttons,
 * the touch scroller's range clamping and its movement after release, and a click forwarder that
 * sends a named message to another object. EngineHost steps the frames and injects the touches and
 * mouse events.
 */
using UnityEngine;
using Xunit;

public class MenuHelpersTests
{
	/// <summary>
	/// The order matches the loads array in the selector test; the entries at the same index belong
	/// together.
	/// </summary>
	static readonly string[] selectorButtons = { "button_scene_game_with_time", "button_scene_game_with_steps", "button_scene_loading",
		"button_scene_map_with_news", "button_scene_map_with_upgrade", "button_scene_store", "button_scene_slot_machine" };

	[Fact]
	public void SceneSelectorButtonsLoadTheirScenes()
	{
		GameWorld.Fresh();
		// The selector scene is registered as a builder and loaded again for each button, since
		// every press leaves it for another scene.
		EngineHost.RegisterScene("scene_selector", delegate
		{
			new GameObject("selector").AddComponent<SceneSelector>();
			foreach (string name in selectorButtons)
			{
				new GameObject(name).AddComponent<tk2dButton>();
			}
		});
		string[] loads = { "level_new", "level_new", "loading", "map", "map", "store", "slot_machine" };

		for (int i = 0; i < selectorButtons.Length; i++)
		{
			EngineHost.LoadScene("scene_selector");
			EngineHost.Frame();
			// currentLevel is set to 5 before each press, so the check that the first two buttons
			// (both loading level_new) reset it to 0 means something.
			Data.Instance.levelsData.currentLevel = 5;
			GameObject.Find(selectorButtons[i]).GetComponent<tk2dButton>().Press();
			EngineHost.Frame();
			Assert.Equal(loads[i], Application.loadedLevelName);
			if (i < 2)
			{
				Assert.Equal(0, Data.Instance.levelsData.currentLevel);
			}
		}
	}

	[Fact]
	public void TouchScrollerFollowsTheFingerAndStopsAtItsRange()
	{
		GameWorld.Fresh();
		GameObject list = new GameObject("FriendsList");
		TouchMoveController scroller = list.AddComponent<TouchMoveController>();
		scroller.minRange = 10;
		scroller.maxRange = 200;
		EngineHost.Frame();
		// After one frame the list sits at minRange on y, which is 10.
		Assert.Equal(new Vector3(0, 10, 0), list.transform.localPosition);

		EngineHost.SetTouches(new Touch(0, new Vector2(300, 400), TouchPhase.Began));
		EngineHost.Frame();
		// The finger moves by (30, 40), so y goes from 10 to 50 and x stays 0.
		EngineHost.SetTouches(new Touch(0, new Vector2(330, 440), TouchPhase.Moved));
		EngineHost.Frame();
		// Only the vertical part moves the list.
		Assert.Equal(new Vector3(0, 50, 0), list.transform.localPosition);

		EngineHost.SetTouches(new Touch(0, new Vector2(330, 440), TouchPhase.Ended));
		EngineHost.Frame();
		// With the finger lifted and no touches left, the list keeps moving past 50; after 60
		// frames it is clamped at maxRange, 200.
		EngineHost.SetTouches();
		Assert.True(list.transform.localPosition.y > 50);
		EngineHost.RunFrames(60);
		Assert.Equal(200f, list.transform.localPosition.y);
	}

	[Fact]
	public void ClickForwarderSendsOnlyItsNamedMessage()
	{
		GameWorld.Fresh();
		Data.Instance.profileData.gems = 7;
		GameObject panel = new GameObject("topPanel");
		panel.AddComponent<TopPanelController>();
		GameWorld.Child(GameWorld.Child(panel, "gems"), "gems_text").AddComponent<tk2dTextMesh>();
		ExtEventClick click = new GameObject("back").AddComponent<ExtEventClick>();
		click.ReciverMessage = panel;
		click.NameEventOnUp = "UpdateInfo";
		// This frame lets the panel show 7; the gems are then raised to 1500 without refreshing
		// the text.
		EngineHost.Frame();
		Data.Instance.profileData.gems = 1500;
		tk2dTextMesh text = GameObject.Find("gems/gems_text").GetComponent<tk2dTextMesh>();

		// Mouse down sends nothing, so the text still shows 7; only mouse up sends UpdateInfo,
		// which redraws the text as 1,500.
		EngineHost.MouseDown(click.gameObject);
		Assert.Equal("7", text.text);
		EngineHost.MouseUp(click.gameObject);
		Assert.Equal("1,500", text.text);
	}
}
