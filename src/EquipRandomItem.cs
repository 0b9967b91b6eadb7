using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach to a button to have a random item equipped every time it's clicked.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if(equipment == null)
			return;

		// Only the first database in the list is drawn from.
		List<InvBaseItem> items = InvDatabase.list[0].items;

		if(items.Count == 0)
			return;

		int max = 12;

		// The int Random.Range excludes its upper bound, so i is always a valid index.
		int i = Random.Range(0, items.Count);
		InvBaseItem bi = items[i];

		InvGameItem item = new InvGameItem(i, bi);
		// Quality lands in 0..11, as the upper bound is exclusive.
		item.quality = (InvGameItem.Quality)Random.Range(0, max);

		// Affix this data into the item
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		equipment.Equip(item);
	}
}
