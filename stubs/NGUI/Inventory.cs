// Stand-in for NGUI's inventory example classes, which src's EquipItems, EquipRandomItem,
// UIEquipmentSlot and UIStorageSlot build on: item kinds kept in databases, items made from them,
// a character's equipment by slot, a storage by index, and UI slots that show an item and swap it
// with the one in hand when clicked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A kind of item, as a database lists it.
/// </summary>
[Serializable]
public class InvBaseItem
{
    public enum Slot
    {
        None,
        Weapon,
        Shield,
        Body,
        Shoulder,
        Bracers,
        Boots,
        Trinket,
    }

    /// <summary>
    /// The item's id within its database (the low 16 bits of its full id).
    /// </summary>
    public int id16;
    public string name;
    public Slot slot = Slot.None;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
    public string iconName = string.Empty;
}

/// <summary>
/// One item made from a kind, with its own quality and level.
/// </summary>
public class InvGameItem
{
    /// <summary>
    /// Twelve grades, 0 to 11.
    /// </summary>
    public enum Quality
    {
        Broken,
        Cursed,
        Damaged,
        Worn,
        Sturdy,
        Polished,
        Improved,
        Crafted,
        Superior,
        Enchanted,
        Epic,
        Legendary,
    }

    readonly int _baseItemID;
    InvBaseItem _baseItem;

    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;

    public InvGameItem(int id, InvBaseItem bi)
    {
        _baseItemID = id;
        _baseItem = bi;
    }

    public int baseItemID
    {
        get { return _baseItemID; }
    }

    /// <summary>
    /// The kind given at creation, else the one the id names in the databases.
    /// </summary>
    public InvBaseItem baseItem
    {
        get
        {
            if (_baseItem == null)
                _baseItem = InvDatabase.FindByID(_baseItemID);
            return _baseItem;
        }
    }

    public string name
    {
        get { return baseItem == null ? null : quality + " " + baseItem.name; }
    }
}

public class InvDatabase : MonoBehaviour
{
    static readonly List<InvDatabase> s_active = new List<InvDatabase>();

    /// <summary>
    /// The high 16 bits of its items' full ids.
    /// </summary>
    public int databaseID;
    public List<InvBaseItem> items = new List<InvBaseItem>();

    /// <summary>
    /// The databases of active objects, in the order they were enabled.
    /// </summary>
    public static InvDatabase[] list
    {
        get { return s_active.ToArray(); }
    }

    void OnEnable()
    {
        s_active.Add(this);
    }

    void OnDisable()
    {
        s_active.Remove(this);
    }

    /// <summary>
    /// The kind whose full id is id32: database id in the high 16 bits, item id16 in the low ones.
    /// </summary>
    public static InvBaseItem FindByID(int id32)
    {
        var db = s_active.FirstOrDefault(d => d.databaseID == (id32 >> 16));
        if (db == null)
            return null;
        return db.items.FirstOrDefault(i => i != null && i.id16 == (id32 & 0xFFFF));
    }
}

/// <summary>
/// What a character wears, one item per slot.
/// </summary>
public class InvEquipment : MonoBehaviour
{
    readonly InvGameItem[] _items = new InvGameItem[Enum.GetValues(typeof(InvBaseItem.Slot)).Length];

    /// <summary>
    /// Puts the item in its kind's slot; gives back the item it displaced, or the item itself
    /// when it can't be worn.
    /// </summary>
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null || item.baseItem == null)
            return item;
        return Replace(item.baseItem.slot, item);
    }

    /// <summary>
    /// Puts the item (or nothing) in the slot and gives back what was there; an item of another
    /// slot is refused and given back.
    /// </summary>
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        if (slot == InvBaseItem.Slot.None || (item != null && (item.baseItem == null || item.baseItem.slot != slot)))
            return item;
        var previous = _items[(int)slot];
        _items[(int)slot] = item;
        return previous;
    }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        return _items[(int)slot];
    }
}

/// <summary>
/// A bag of items by index.
/// </summary>
public class UIItemStorage : MonoBehaviour
{
    public int maxItemCount = 8;

    readonly List<InvGameItem> _items = new List<InvGameItem>();

    public InvGameItem GetItem(int slot)
    {
        return slot >= 0 && slot < _items.Count ? _items[slot] : null;
    }

    /// <summary>
    /// Puts the item (or nothing) at the index and gives back what was there; an index outside
    /// the storage gives the item back.
    /// </summary>
    public InvGameItem Replace(int slot, InvGameItem item)
    {
        if (slot < 0 || slot >= maxItemCount)
            return item;
        while (_items.Count <= slot)
            _items.Add(null);
        var previous = _items[slot];
        _items[slot] = item;
        return previous;
    }
}

/// <summary>
/// A slot of the UI: its label shows the observed item's name and its icon the item's icon. A
/// click while an item is in hand puts it in the slot and takes what was there into the hand (the
/// hand keeps the item when the slot refuses it); a click with an empty hand picks the item up.
/// </summary>
public abstract class UIItemSlot : MonoBehaviour
{
    static InvGameItem s_held;

    public UISprite icon;
    public UILabel label;

    protected abstract InvGameItem observedItem { get; }

    protected abstract InvGameItem Replace(InvGameItem item);

    /// <summary>
    /// The item in hand, picked up from a slot.
    /// </summary>
    public static InvGameItem heldItem
    {
        get { return s_held; }
    }

    void OnClick()
    {
        if (s_held != null)
        {
            s_held = Replace(s_held);
        }
        else if (observedItem != null)
        {
            s_held = Replace(null);
        }
        UpdateView();
    }

    void Update()
    {
        UpdateView();
    }

    void UpdateView()
    {
        var item = observedItem;
        var kind = item != null ? item.baseItem : null;
        if (label != null)
            label.text = item != null ? item.name : string.Empty;
        if (icon != null)
        {
            icon.spriteName = kind != null ? kind.iconName : string.Empty;
            icon.enabled = kind != null && !string.IsNullOrEmpty(kind.iconName);
        }
    }
}
