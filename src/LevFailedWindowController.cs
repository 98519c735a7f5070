/*
 * Failure popup that titles itself with the one-based level number and, on the restart button,
 * calls Restart on the assigned GameplayController.
 */
using UnityEngine;

public class LevFailedWindowController : MonoBehaviour
{
	public GameplayController game;
	
	void Start ()
	{
        GameAudio.Play("popup");
		Transform titleText = transform.Find("title");
		if (titleText != null)
		{
			// currentLevel is zero-based, so the level played is shown as currentLevel + 1.
			titleText.GetComponent<tk2dTextMesh>().text = "Level " + (Data.Instance.levelsData.currentLevel + 1) + "\nfailed";
            titleText.GetComponent<tk2dTextMesh>().ForceBuild();
		}
		Transform restartButton = transform.Find("restart_button");
		if (restartButton != null)
		{
			restartButton.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
		}
	}
	
	void OnEventButtonPressed(tk2dButton btn)
	{
        GameAudio.Play("SmallButtonClick");
		if (btn.name == "restart_button")
		{
			// game must be assigned before the button is pressed, or this line throws a
			// NullReferenceException.
			game.Restart();
		}
	}
	
	void Update ()
	{
	
	}
}
