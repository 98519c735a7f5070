/*
 * Builds a level back from a downloaded maps/game_back_02 file. After one frame GameBackLoader has
 * removed the camera's old back child and put a sprite back in its place. The new back keeps x and
 * y, moves z from 5 to 10 and is scaled to 1.05.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GameBackLoaderTests
{
	[Fact]
	public void LevelBackIsBuiltFromTheMapsGameBack()
	{
		GameWorld.Fresh();
		Data.Instance.levelsData.currentLevel = 2;
		Data.Instance.levelsData.map_data = new LevelsData.MapData();
		byte[] png = new byte[24];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
		png[18] = 1;
		png[19] = 0xE0;
		png[22] = 3;
		png[23] = 0xC0;
		Directory.CreateDirectory(Path.Combine(EngineHost.PersistentDataPath, "maps"));
		File.WriteAllBytes(Path.Combine(EngineHost.PersistentDataPath, "maps", "game_back_02"), png);
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		GameObject oldBack = GameWorld.Child(cam, "back");
		oldBack.transform.localPosition = new Vector3(0f, 30f, 5f);
		cam.AddComponent<GameBackLoader>();

		EngineHost.Frame();

		// Unity's bool conversion is false for a destroyed object, so this checks that the old
		// back is gone.
		Assert.False(oldBack);
		Transform back = cam.transform.Find("back");
		Assert.NotNull(back.GetComponent<tk2dSprite>());
		Assert.Equal(new Vector3(0f, 30f, 10f), back.localPosition);
		Assert.Equal(new Vector3(1.05f, 1.05f, 1f), back.localScale);
	}
}
