/*
 * Pans and zooms the attached orthographic camera over a fixed-size map using touch input, and can
 * draw debug markers. Each Update first handles a two-finger pinch, scaling orthographicSize
 * against the size and finger spacing captured when the pinch began. It then sets a target
 * position, newPos, from how far the finger (or the two-finger midpoint) has moved in world units
 * since its anchor. Finally it eases the zoom back inside a soft margin, clamps it, and moves the
 * transform smoothly toward newPos inside a rectangle that keeps the view over the map. OnGUI
 * draws local_touch and MidPoint, which Update fills.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour 
{
	public Texture touch_icon;
	public bool Debug_Active = false;

	// Внутренние переменные
	private bool drag = false;
	private bool zoom = false;
	private Vector3 initialTouchPosition;
	private Vector3 initialCameraPosition;
	private Vector3 initialTouch0Position;
	private Vector3 initialTouch1Position;
	private Vector3 initialMidPointScreen;
	private float initialOrthographicSize;
	
	/// <summary>
	/// Allowed area for the camera centre, rebuilt every frame from the current zoom. Clamping uses
	/// the mirrored range -x..x and -y..y, so the map is taken to be centred on the origin.
	/// </summary>
	public Rect r; // Ограничение движения камеры
	/// <summary>
	/// Target position set by dragging. The transform only eases toward it, so it can be ahead of
	/// the camera's real position.
	/// </summary>
	private Vector3 newPos;
	/// <summary>
	/// Finger spacing when the pinch began. It is not updated during the pinch, so every scale
	/// factor is relative to the start.
	/// </summary>
	private float last_dist_mid;
	
	// Настройка скорости в редакторе
	public float Speed_Cam = 5f;
	public float Speed_Fixed_Zoom = 5.0f;
	public float Speed_Zoom = 1.0f;

	// Настройки масштабирования
	public float MaxSize_Zoom = 910f;
	public float MinSize_Zoom = 410f;
	/// <summary>
	/// Sets a soft margin inside the hard limits. With 910, 410 and 14, sizes settle between 467.4
	/// (410 + 57.4) and 782.6 (910 - 127.4) after release, while pinching can still reach 410..910.
	/// </summary>
	public int Procent_Fixed_Scale = 14;

	// Размеры области отрисовки
	public readonly Vector2 MapDimensions = new Vector2(2046, 1919);

	public Vector3 MidPoint;
	
	public List<Vector2> local_touch = new List<Vector2>();
	
	// Объект для подсчета 2х косания
	bool init_t_2 = false;
	Vector2 move_init_pos_00 = new Vector2();
	Vector2 move_init_post_01 = new Vector2();
	Vector2 move_init_mid = new Vector2();
	
	
	/// <summary>
	/// False while a second finger is down. The first one-finger frame afterwards re-anchors the
	/// drag at the remaining finger and the current target, so lifting a finger does not make the
	/// camera jump.
	/// </summary>
	bool is_2ch_up = true;
	
	private static bool IsTouching (Touch touch)
	{
		return (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary);
	}
	
	/// <summary>
	/// Ratio of the current spacing to the starting spacing: 400 over 200 gives 2, which halves the
	/// size (zoom in). If either distance is zero it returns 1, so the caller never divides by
	/// zero.
	/// </summary>
	public static float GetScaleFactor(float old_new_dist, float last_dist)
	{
		if (last_dist == 0f || old_new_dist == 0f)
			return 1f;
		else
			return old_new_dist / last_dist;
	}
	
	/// <summary>
	/// Returns the sum, not the mean, of all touch positions: touches at (100,0) and (300,0) give
	/// (400,0).
	/// </summary>
	private Vector2 GetAllPosition()
	{
		Vector2 result = new Vector2();
		
		foreach (Touch touch in Input.touches)
		{
			result+=touch.position;
		}
		
		return result;
	}
	
	void Start() 
	{
		newPos = transform.position;
	}
	
	/// <summary>
	/// Shadows UnityEngine.Input inside this class, so every unqualified Input call here goes
	/// through these forwarding members. Anything else, such as mousePosition, must be reached as
	/// UnityEngine.Input.
	/// </summary>
	internal static class Input
	{
		public static Touch[] touches
		{
			get
			{
				return UnityEngine.Input.touches;
			}
		}
		
		public static int touchCount
		{
			get
			{
				return UnityEngine.Input.touchCount;
			}
		}
		
		public static Touch GetTouch(int index)
		{
			return UnityEngine.Input.GetTouch(index);
		}
	}
	
	
	void Update()
	{
		local_touch.Clear();
		
		// Обработка тач а данной области
		if (Input.touchCount == 1)
		{
			local_touch.Add(UnityEngine.Input.mousePosition);
		}
		
		// Зумирование картинки
		if (Input.touchCount >= 2)
		{
			Touch t0 = Input.GetTouch(0);
			Touch t1 = Input.GetTouch(1);
			if (!zoom)
			{
				// Событие нажатия 
				initialTouch0Position = t0.position;
				initialTouch1Position = t1.position;
				initialOrthographicSize = Camera.main.orthographicSize;
				initialMidPointScreen = (t0.position + t1.position)/2;
				last_dist_mid = Vector2.Distance(initialMidPointScreen, t0.position) + Vector2.Distance(initialMidPointScreen, t1.position);
				
				zoom = true;
			}
			else
			{
				// Restoring the starting size first makes each frame's zoom absolute. For example,
				// size 800 with spacing grown from 200 to 400 px gives 400 when Speed_Zoom is 1;
				// Mathf.Lerp clamps Speed_Zoom to 0..1.
				camera.orthographicSize = initialOrthographicSize;
				// Событие движения
				Vector2 new_mid_screen = (t0.position+ t1.position)/2;
				
				float new_dist_mid = Vector2.Distance(new_mid_screen, t0.position) + Vector2.Distance(new_mid_screen, t1.position);
				float scale_factor = GetScaleFactor(new_dist_mid, last_dist_mid);
				Vector3 old_mid = camera.ScreenToWorldPoint(initialMidPointScreen);
				camera.orthographicSize = Mathf.Lerp(initialOrthographicSize, initialOrthographicSize / scale_factor, Speed_Zoom);
				
				Vector3 new_mid = camera.ScreenToWorldPoint(initialMidPointScreen);
				Vector2 v_new_mid = (Vector2)(old_mid - new_mid);
				
				MidPoint = (t0.position + t1.position)/2;
				Vector2 delta_mid = (Vector2)(camera.ScreenToWorldPoint(new_mid_screen) - camera.ScreenToWorldPoint(initialMidPointScreen));
				
				MidPoint = new_mid_screen;
			}
		}
		else
		{
			zoom = false;
		}
		
		// Движение камеры рукой по экрану
		if (Input.touchCount >= 1)
		{
			Vector2 t0_pos = Input.GetTouch(0).position; Touch t1 = new Touch();
			
			if (Input.touchCount >= 2) 
			{ 
				is_2ch_up = false;
				t1 = Input.GetTouch(1); 
				if (!init_t_2)
				{
					move_init_post_01 = t1.position;
					move_init_mid = (t0_pos + t1.position) / 2;
					initialCameraPosition = newPos;
					init_t_2 = true;
				}
			}
			else 
			{ 
				if (!is_2ch_up)
				{
					move_init_pos_00 = t0_pos;
					initialCameraPosition = newPos;
					is_2ch_up = true;
				}
				init_t_2 = false;
			}
			// First touch frame: anchors at the camera's real position, overriding the anchor set
			// just above when two fingers land together.
			if (!drag)
			{
				// Событие нажатие
				initialCameraPosition = transform.position; 
				move_init_pos_00 = Input.GetTouch(0).position;
				drag = true;
			}
			else
			{
				
				// Событие движения
				Vector2 t_new = t0_pos;
				
				if (init_t_2)
				{
					t_new = (t0_pos + t1.position)/2;
				}
				
				Vector2 t_old = move_init_pos_00;
				if (init_t_2)
				{
					t_old = move_init_mid;
				}
				
				// Movement since the anchor in world units, measured at this frame's zoom. For an
				// orthographic camera this is the pixel delta × 2 × orthographicSize /
				// Screen.height, so 100 px at size 500 on a 1000 px screen is 100 units.
				// Subtracting it makes the map follow the finger.
				Vector2 local_world_t_new = (Vector2)(camera.ScreenToWorldPoint(t_new) - camera.ScreenToWorldPoint(t_old));
				Debug.Log((initialCameraPosition.x - (local_world_t_new.x)).ToString() + " : " + (initialCameraPosition.y - (local_world_t_new.y)).ToString());
				
				if (local_world_t_new.x != 0f || local_world_t_new.y != 0f)
				{
					newPos = initialCameraPosition;
					newPos.x -=local_world_t_new.x;
					newPos.y -=local_world_t_new.y;
				}
			}
		}
		else
		{
			// With no fingers down, the next touch starts a fresh drag from wherever the camera is
			// then.
			drag = false;
			init_t_2 = false;
		}
		
		// With no touches, a size more than 2 units above the soft upper bound is pulled back to
		// it. Lerp clamps Speed_Fixed_Zoom to 1, so the default of 5 snaps there in one frame.
		if (camera.orthographicSize > MaxSize_Zoom - ((MaxSize_Zoom/100) * Procent_Fixed_Scale) && Input.touchCount == 0 && 
			(camera.orthographicSize - (MaxSize_Zoom - ((MaxSize_Zoom/100) * Procent_Fixed_Scale)) > 2) )
		{
			camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, MaxSize_Zoom - ((MaxSize_Zoom/100) * Procent_Fixed_Scale), Speed_Fixed_Zoom);
		}
		
		if (camera.orthographicSize < MinSize_Zoom + ((MinSize_Zoom / 100) * Procent_Fixed_Scale) && Input.touchCount == 0 && 
			((MinSize_Zoom + ((MinSize_Zoom / 100) * Procent_Fixed_Scale)) - camera.orthographicSize > 2) )
		{
			camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, MinSize_Zoom + ((MinSize_Zoom / 100) * Procent_Fixed_Scale), Speed_Fixed_Zoom);
		}
		
		camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, MinSize_Zoom, MaxSize_Zoom);

		// Shrinks the map by half the view on each side. A 2046 × 1919 map at size 500 and aspect
		// 1.5 gives x in -273..273 and y in -459.5..459.5.
		r = new Rect(-MapDimensions.x / 2 + camera.orthographicSize * camera.aspect, -MapDimensions.y / 2 + camera.orthographicSize,
			MapDimensions.x - camera.orthographicSize * camera.aspect * 2, MapDimensions.y - camera.orthographicSize * 2);

		// Each frame covers the fraction Speed_Cam × deltaTime of the remaining distance, so the
		// camera eases toward newPos; z is kept unchanged.
		Vector3 transNew = Vector3.Lerp(transform.position, newPos, Speed_Cam * Time.deltaTime );
		transform.position = new Vector3(Mathf.Clamp(transNew.x, r.x, -r.x),Mathf.Clamp(transNew.y, r.y, -r.y),transNew.z);
	}
	
	void OnGUI()
	{
		if (Debug_Active)
		{
			foreach (Vector2 touch in local_touch)
			{
				// GUI coordinates count from the top, so y is flipped with Screen.height and the
				// icon is centred on the touch.
				GUI.DrawTexture(new Rect(touch.x - touch_icon.width / 2, Screen.height - touch.y - touch_icon.height / 2, touch_icon.width, touch_icon.height), touch_icon);
			}
			
			if (zoom) // Если есть зум
			{
				GUI.DrawTexture(new Rect(MidPoint.x - ((touch_icon.width - 20) / 2), Screen.height - MidPoint.y - ((touch_icon.height - 20) / 2), (touch_icon.width - 20), (touch_icon.height - 20)), touch_icon);
			}
		}
	}
}
