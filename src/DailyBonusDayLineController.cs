/*
 * Shows one row of the daily bonus list from a DailyBonusData record. The row is placed by its
 * index, and it shows the first nonzero reward among gems, coins and lives, falling back to spins,
 * with a matching sprite and a day icon.
 */
using UnityEngine;

public class DailyBonusDayLineController : MonoBehaviour
{
	public int index = 0;
	public Data.DailyBonusData dbd = new Data.DailyBonusData();

	void Start ()
	{
		// Rows are 67 units apart, starting at -240; index 3 gives y = -39.
		transform.localPosition = new Vector3(0f, -240f + index * 67, -0.1f);

		Transform countText = transform.FindChild("count");
		if (countText != null)
		{
			int count = dbd.gems > 0 ? dbd.gems : 
				(dbd.coins > 0 ? dbd.coins :
					(dbd.lives > 0 ? dbd.lives : dbd.spins));
			countText.GetComponent<MySpriteFont>().text = count.ToString();
		}
		
		Transform itemSprite = transform.FindChild ("item");
		if (itemSprite != null)
		{
			string sprite_name = (dbd.gems > 0 ? "stuff_gem" :
				(dbd.coins > 0 ? "stuff_coin" : 
					(dbd.lives > 0 ? "stuff_heart" : "stuff_slot")));
			itemSprite.GetComponent<tk2dSprite>().SetSprite(sprite_name);
		}

		Transform dayIco = transform.FindChild("day");
		if(dayIco != null)
		{
			dayIco.GetComponent<tk2dSprite>().SetSprite("day" + dbd.day);
		}
	}

	void Update ()
	{

	}
}
