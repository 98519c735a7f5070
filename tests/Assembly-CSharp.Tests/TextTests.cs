/*
 * Checks that text reaches each display component and that the frame-rate readouts report expected
 * values, with each test starting from GameWorld.Fresh(). The first test builds a text mesh, a
 * sprite font, a fake font with named child slots and a digit controller, sets text on each, then
 * checks child names, sprite names, text and positions.
 */
using Core.Helpers;
using UnityEngine;
using Xunit;

/// <summary>
/// Text display (tk2dTextMesh, MySpriteFont with the Prefabs/fonts/number glyph, MySpriteFontFake,
/// TextController's digit sprites) and the frame-rate readouts.
/// </summary>
public class TextTests
{
	/// <summary>
	/// Assumes the named child exists and carries a tk2dTextMesh.
	/// </summary>
	static string Text(Transform parent, string child)
	{
		return parent.FindChild(child).GetComponent<tk2dTextMesh>().text;
	}

	[Fact]
	public void TextReachesTextMeshesSpriteFontsFakeFontsAndDigitSprites()
	{
		GameWorld.Fresh();
		// The score controller below loads this same prefab path.
		EngineHost.CreatePrefab("Prefabs/fonts/number").AddComponent<tk2dSprite>();
		GameObject mesh = new GameObject("mesh");
		mesh.AddComponent<tk2dTextMesh>();
		GameObject font = new GameObject("font");
		font.AddComponent<MySpriteFont>();
		GameObject fake = new GameObject("fake");
		foreach (string name in new string[] { "sym1", "sym1_shadow", "sym2", "sym3" })
		{
			GameWorld.Child(fake, name).AddComponent<tk2dTextMesh>();
		}
		GameWorld.Child(fake, "back_shadow_for_numbers").AddComponent<tk2dSprite>();
		fake.AddComponent<MySpriteFontFake>();
		GameObject score = new GameObject("score");
		// The controller is added while inactive so its prefab is assigned before it is activated.
		score.SetActive(false);
		score.AddComponent<TextController>().prefab = Resources.Load("Prefabs/fonts/number") as GameObject;
		score.SetActive(true);

		GameObjectHelper.SetText(mesh, "Level 7");
		GameObjectHelper.SetText(font.transform, "9");
		GameObjectHelper.SetText(font, "1 2");
		GameObjectHelper.SetText(fake, "42");
		score.GetComponent<TextController>().SetText("120");

		Assert.Equal("Level 7", mesh.GetComponent<tk2dTextMesh>().text);
		// "1 2" produces two glyph children; the space is not among them, and the two glyphs sit
		// 11 apart, centred on zero.
		Assert.Equal(2, font.transform.childCount);
		Transform one = font.transform.FindChild("num0_1");
		Transform two = font.transform.FindChild("num2_2");
		Assert.Equal("2", two.GetComponent<tk2dSprite>().spriteName);
		Assert.Equal(-5.5f, one.localPosition.x, 3);
		Assert.Equal(5.5f, two.localPosition.x, 3);
		// With "42", sym1 and its shadow hold the first digit, sym2 the second, and sym3 is left
		// empty.
		Assert.Equal("4", Text(fake.transform, "sym1"));
		Assert.Equal("4", Text(fake.transform, "sym1_shadow"));
		Assert.Equal("2", Text(fake.transform, "sym2"));
		Assert.Equal("", Text(fake.transform, "sym3"));
		Transform shadow = fake.transform.FindChild("back_shadow_for_numbers");
		Assert.Equal("shadow_for_3numbers", shadow.GetComponent<tk2dSprite>().spriteName);
		Assert.Equal(0.7f, shadow.localScale.x);
		// Four digits widen the shadow to scale 1 at x 0.
		GameObjectHelper.SetText(fake, "1234");
		Assert.Equal(1f, shadow.localScale.x);
		Assert.Equal(0f, shadow.localPosition.x);
		GameObjectHelper.SetText(fake, "7");
		GameObjectHelper.SetText(fake, "8");
		Assert.Equal("", Text(fake.transform, "sym3"));
		Assert.Equal(10f, shadow.localPosition.x);
		string digits = "";
		// i from 5 down to 0 visits children 0 to 5, so x runs from -140 up to 10 in steps of 30.
		for (int i = 5; i >= 0; i--)
		{
			Transform digit = score.transform.GetChild(5 - i);
			Assert.Equal(10f - i * 30f, digit.localPosition.x);
			digits += digit.GetComponent<tk2dSprite>().spriteName.Substring("score_number_".Length);
		}
		Assert.Equal("000120", digits);
	}

	[Fact]
	public void FrameRateReadoutsCountTheFrames()
	{
		GameWorld.Fresh();
		Application.targetFrameRate = 60;
		GameObject hud = new GameObject("fps");
		hud.AddComponent<GUIText>();
		hud.AddComponent<HUDFPS>();
		HUDFPS bare = new GameObject("no text").AddComponent<HUDFPS>();
		FpsCounter counter = new GameObject("counter").AddComponent<FpsCounter>();

		EngineHost.Frame();
		Assert.Equal(60f, counter.FrameRate);
		// The HUDFPS with no GUIText is disabled after one frame.
		Assert.False(bare.enabled);
		EngineHost.RunFrames(31);

		Assert.Equal("30.00 FPS", hud.GetComponent<GUIText>().text);
		Assert.Equal(30f, counter.FrameRate);
	}
}
