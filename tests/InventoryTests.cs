/*
 * Builds an inventory scene in the engine host, runs two frames and checks that the item IDs
 * listed on the player were equipped, that the weapon slot's label and icon follow the equipped
 * weapon, and that a click on the button adds exactly one new item. The locals are filled in by
 * the scene callback, so they are read only after Start and RunFrames. The host is reset before
 * and after, so no scene or error from another test carries over.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J46: NGUI's inventory example scripts: listed items are equipped at start, a click equips a
// random item, a slot shows the item it holds.
public class InventoryTests
{
    [Fact]
    public void EquipsListedItemsThenARandomOneAndTheSlotShowsIt()
    {
        InvDatabase database = null;
        InvEquipment equipment = null;
        GameObject player = null;
        GameObject button = null;
        UIEquipmentSlot slot = null;
        EngineHost.Reset();
        EngineHost.RegisterScene("InventoryScene", () =>
        {
            database = new GameObject("Database").AddComponent<InvDatabase>();
            database.databaseID = 3;
            database.items.Add(new InvBaseItem { id16 = 1, name = "Sword", slot = InvBaseItem.Slot.Weapon, minItemLevel = 5, maxItemLevel = 9, iconName = "sword" });
            database.items.Add(new InvBaseItem { id16 = 2, name = "Shield", slot = InvBaseItem.Slot.Shield, minItemLevel = 1, maxItemLevel = 2, iconName = "shield" });

            player = new GameObject("Player");
            equipment = player.AddComponent<InvEquipment>();
            // Each ID packs the database ID 3 into the upper 16 bits and the item's id16 into the
            // lower ones: (3 << 16) | 1 is 196609 for the sword and 196610 for the shield.
            player.AddComponent<EquipItems>().itemIDs = new[] { (3 << 16) | 1, (3 << 16) | 2 };

            button = new GameObject("EquipButton", typeof(BoxCollider));
            button.AddComponent<EquipRandomItem>().equipment = equipment;

            var slotObject = new GameObject("WeaponSlot");
            slot = slotObject.AddComponent<UIEquipmentSlot>();
            slot.equipment = equipment;
            slot.slot = InvBaseItem.Slot.Weapon;
            slot.label = new GameObject("Name").AddComponent<UILabel>();
            slot.label.transform.parent = slotObject.transform;
            slot.icon = new GameObject("Icon").AddComponent<UISprite>();
            slot.icon.transform.parent = slotObject.transform;
        });
        EngineHost.Start("InventoryScene");
        EngineHost.RunFrames(2);

        var sword = equipment.GetItem(InvBaseItem.Slot.Weapon);
        var shield = equipment.GetItem(InvBaseItem.Slot.Shield);
        Assert.Same(database.items[0], sword.baseItem);
        Assert.Same(database.items[1], shield.baseItem);
        // The sword's level must fall within its own min and max of 5 and 9.
        Assert.InRange(sword.itemLevel, 5, 9);
        Assert.InRange((int)shield.quality, 0, 11);
        // The listed items are equipped by then, and the test expects EquipItems to have removed
        // itself from the player.
        Assert.Null(player.GetComponent<EquipItems>());
        Assert.Equal(sword.name, slot.label.text);
        Assert.Equal("sword", slot.icon.spriteName);

        UICamera.Notify(button, "OnClick", null);
        EngineHost.RunFrames(1);

        var now = new[] { equipment.GetItem(InvBaseItem.Slot.Weapon), equipment.GetItem(InvBaseItem.Slot.Shield) };
        // Items are compared by reference with those from before the click, so exactly one slot
        // must hold a new item, whichever slot the random pick went to.
        var added = now.Where(i => i != sword && i != shield).ToList();
        Assert.Single(added);
        Assert.Contains(added[0].baseItem, database.items);
        Assert.InRange(added[0].itemLevel, added[0].baseItem.minItemLevel, added[0].baseItem.maxItemLevel);
        Assert.Equal(equipment.GetItem(InvBaseItem.Slot.Weapon).name, slot.label.text);
        // Either the weapon was replaced or the original sword is still there, so the label holds
        // a Sword-based name that is expected to end with a space and the base name.
        Assert.EndsWith(" Sword", slot.label.text);
        // Any error the host collected while the frames ran fails the test.
        Assert.Empty(EngineHost.Errors);
        EngineHost.Reset();
    }
}
