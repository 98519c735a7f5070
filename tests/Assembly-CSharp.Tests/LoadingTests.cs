using UnityEngine;
using Xunit;

public class LoadingTests
{
	[Fact]
	public void LoadingGoesToLevelOneOnFirstRunAndToTheMapWhenLoadedAgain()
	{
		GameWorld.Fresh();
		Screen.height = 1136;
		float storedAspect = Data.Instance.aspect_ratio_diff;
		Data.Instance.aspect_ratio_diff = (480f / 720f) / (640f / 1136f);
		Data.Instance.notFirstRun = false;
		Data.Instance.levelsData.currentLevel = 5;
		Data.Instance.profileData.isFacebookConnected = false;
		Data.Instance.profileData.defaultInitFromInternet = false;
		Data.Instance.profileData.gems = 10;
		tk2dSprite back = null;
		GameObject leftPlane = null;
		tk2dClippedSprite clip = null;
		EngineHost.RegisterScene("loading", delegate
		{
			GameObject loading = new GameObject("Loading");
			loading.AddComponent<HTTPRequest>();
			loading.AddComponent<LoadingController>();
			GameObject progress = GameWorld.Child(loading, "Progress");
			GameWorld.Child(progress, "Back").AddComponent<tk2dSprite>();
			GameObject line = GameWorld.Child(progress, "Line");
			clip = line.AddComponent<tk2dClippedSprite>();
			line.AddComponent<FakeLoading>();
			back = new GameObject("back").AddComponent<tk2dSprite>();
			leftPlane = new GameObject("leftPlane");
		});

		try
		{
			EngineHost.LoadScene("loading");
			Assert.True(EngineHost.RunUntil(delegate { return Application.loadedLevelName == "level_new"; }, 300));

			Assert.Equal(0, Data.Instance.levelsData.currentLevel);
			Assert.True(Data.Instance.notFirstRun);
			Assert.Equal(7, Data.Instance.dailyBonusesList.Count);
			Assert.Equal(30, Data.Instance.profileData.gems);
			Assert.Equal(25, Data.Instance.profileData.winCombos[1].gems);
			Assert.Equal(1f, clip.ClipRect.width, 3);
			float fit = 1f / Data.Instance.aspect_ratio_diff;
			Assert.Equal("640x1136", back.spriteName);
			Assert.Equal(fit, back.transform.localScale.x, 3);
			Assert.Equal(-320f * fit, leftPlane.transform.localPosition.x, 2);

			// The debug scene selector loads "loading" again in the same process.
			Application.LoadLevel("loading");
			Assert.True(EngineHost.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 300));
			Assert.Equal(7, Data.Instance.dailyBonusesList.Count);
		}
		finally
		{
			Data.Instance.aspect_ratio_diff = storedAspect;
		}
	}
}
