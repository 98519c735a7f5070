/*
 * Builds the message window prefab by hand, with the child names its controller uses, and shows it
 * twice through InterfaceHelper.ShowMessage. The test checks that the Ok and Close buttons reach a
 * listener added to the window's EventDispatcher and that each window is destroyed after use. It
 * also checks that the map button is disabled while a box is open and enabled again afterwards.
 * The listener receives the events through its method names.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MessageBoxTests
{
	/// <summary>An object that listens to the message box, as the legacy level's controller does.</summary>
	class Listener : MonoBehaviour
	{
		/// <summary>
		/// Records the events in order; the test expects Ok from the first box, then Close from the
		/// second.
		/// </summary>
		public List<string> heard = new List<string>();

		void OnEvent_MessageWindowOk(GameObject sender)
		{
			heard.Add("Ok");
		}

		void OnEvent_MessageWindowClose(GameObject sender)
		{
			heard.Add("Close");
		}
	}

	[Fact]
	public void OkAndCloseOfTheMessageBoxReachTheListener()
	{
		GameWorld.Fresh();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Only the "button" child of interfaceButtons gets a tk2dButton; the open box disables it
		// and closing the boxes enables it again.
		tk2dButton mapButton = GameWorld.Child(new GameObject("interfaceButtons"), "button").AddComponent<tk2dButton>();
		new GameObject("levels");
		GameObject prefab = EngineHost.CreatePrefab("Prefabs/interface_elements/MessageWindow");
		prefab.AddComponent<EventDispatcher>();
		prefab.AddComponent<MessageWindowController>();
		GameWorld.Child(prefab, "title").AddComponent<tk2dTextMesh>();
		GameWorld.Child(prefab, "text").AddComponent<tk2dTextMesh>();
		foreach (string name in new string[] { "okButton", "closeButton" })
		{
			GameObject button = GameWorld.Child(prefab, name);
			button.AddComponent<tk2dButton>();
			GameWorld.Child(button, "btnText").AddComponent<tk2dTextMesh>();
		}
		Listener listener = new GameObject("listener").AddComponent<Listener>();

		// ShowMessage returns the window's transform, and the listener is added before the frame
		// that lets the window start.
		Transform first = InterfaceHelper.ShowMessage("Exit Level", "Are you sure?", "Yes", "Cancel");
		first.GetComponent<EventDispatcher>().AddListener(listener.gameObject);
		EngineHost.Frame();
		Assert.Equal("Are you sure?", first.Find("text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("Yes", first.Find("okButton/btnText").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("Cancel", first.Find("closeButton/btnText").GetComponent<tk2dTextMesh>().text);
		Assert.False(mapButton.enabled);
		first.Find("okButton").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();

		Transform second = InterfaceHelper.ShowMessage("Exit Level", "Are you sure?", "Yes", "Cancel");
		second.GetComponent<EventDispatcher>().AddListener(listener.gameObject);
		EngineHost.Frame();
		second.Find("closeButton").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();

		Assert.Equal(new string[] { "Ok", "Close" }, listener.heard.ToArray());
		// UnityEngine.Object converts to false once destroyed, so these two checks show that both
		// windows were removed.
		Assert.False(first);
		Assert.False(second);
		Assert.True(mapButton.enabled);
	}
}
