using UnityEngine;

/// <summary>
/// Simple storage slot implementation.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	/// <summary>
	/// Index into storage that this slot shows and replaces.
	/// </summary>
	public int slot = 0;

	protected override InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }

	/// <summary>
	/// Try to replace the item.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no storage assigned, the item is returned unchanged and nothing is stored.
		return (storage != null) ? storage.Replace(slot, item) : item;
	}
}
