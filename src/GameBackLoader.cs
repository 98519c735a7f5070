using UnityEngine;

public class GameBackLoader : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		string sz_back_path = THHelper.FindActualBack(Data.Instance.levelsData.currentLevel );
		// An empty path means the level has no background of its own, and the scene's existing one
		// is kept.
		if (sz_back_path != string.Empty)
		{
			Texture2D back = THHelper.LoadTexture(sz_back_path, sz_back_path, true);
			if (back != null)
			{
				// настраиваем координаты. т.к. у камеры для окраски бэка установлен z-индэкс много меньше, чем батона, загружаемый бэк будет перекрывать батоны
				Vector3 pos = new Vector3(0f, 0f, 0f);
				Transform dectr_back = Camera.main.transform.FindChild("back");
				if (dectr_back != null)
				{
					pos = dectr_back.transform.localPosition;
					// The new sprite takes the old back's position; destroying it immediately
					// stops both appearing for a frame.
					DestroyImmediate(dectr_back.gameObject);
				}
				// создаем спрайт другого размера и не на фиксированном месте, как метод по умолчанию
				tk2dSpriteCollectionSize cs = tk2dSpriteCollectionSize.Explicit(480f, 960f);
				
				// устанавливаем размер тайла
				Rect r = new Rect(0f,0f, back.width, back.height);
				
				// смещаем центр, чтобы тайл был в центре
				Vector2 anchor = new Vector2(r.width/2f, r.height/2f);
					
				// создаем спрайт по тексруре
				GameObject g_back = tk2dSprite.CreateFromTexture(back, cs, r, anchor);
				g_back.name = "back";
				
				// ставим как соседа
				g_back.transform.parent = transform;
				// A z of 10 places the background behind the playing field.
				pos.z = 10f;
				g_back.transform.localPosition = pos;
				// A slight overscale hides edges left by aspect-ratio differences.
				g_back.transform.localScale = new Vector3(1.05f, 1.05f, 1);
			}
		}
	}

}
