using UnityEngine;

/// <summary>
/// Temporary script that equips items randomly as you start the game.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			var ie = GetComponent<InvEquipment>();
			// Adds the component if missing so the equip calls below always have a target.
			if (ie == null) ie = gameObject.AddComponent<InvEquipment>();

			// The int overload of Random.Range excludes its upper bound, so quality is 0..11.
			int max = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];
				var ib = InvDatabase.FindByID(itemID);

				if (ib != null)
				{
					var item = new InvGameItem(itemID, ib);
					item.quality = (InvGameItem.Quality)Random.Range(0, max);
					item.itemLevel = NGUITools.RandomRange(ib.minItemLevel, ib.maxItemLevel);
					ie.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}

		// Nothing else remains to be done, so why waste CPU time, destroy it outright.
		Destroy(this);
	}
}
