using UnityEngine;

/// <summary>
/// Specialized item slot meant to show what the player has equipped.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// Items that are equipped belong to no tab -- they should not be saved.
	/// </summary>
 
	protected override InvGameItem observedItem
		{ get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	/// <summary>
	/// Equipment is a little different than item storage in that it prevents you from replacing items
	/// by drag-dropping a new item into the slot. Instead what happens is you remove the replacement
	/// item like you normally would, but it gets equipped right away, causing the previously worn
	/// item to go into the player's hand instead of being dropped on the ground.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no equipment assigned, the same item is handed back unchanged, so nothing is taken
		// from the player.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
