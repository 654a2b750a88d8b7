// Stand-in for Muck, the game, which is not rebuilt: only the classes and members Drill Mod uses,
// each doing the plainest thing its name says.
using System.Collections.Generic;
using UnityEngine;

public class InventoryItem : ScriptableObject
{
    public enum ItemType { Item, Using }

    public int id;
    public ItemType type;
    public float attackSpeed = 1f;
    public Vector3 positionOffset;
}

public class ItemManager
{
    public static ItemManager Instance;
    public Dictionary<int, InventoryItem> allItems = new();
    public InventoryItem[] gameItems;

    public void InitAllItems()
    {
        allItems.Clear();
        for (int i = 0; i < gameItems.Length; i++)
        {
            gameItems[i].id = i;
            allItems.Add(i, gameItems[i]);
        }
    }
}

public class UseInventory : MonoBehaviour
{
    public static UseInventory Instance;
    public AudioSource eatSfx = new();
    public Transform renderTransform = new();
    public HitBox hitBox = new();
    public int swings;
    InventoryItem currentItem;
#pragma warning disable CS0414 // read by the mod through Traverse
    float attackTime = 0.5f;

    public void Awake() => Instance = this;

    public void SetWeapon(InventoryItem item) => currentItem = item;

    // The game's own swing; a count is its trace here.
    public void Use() => swings++;

    public void UseButtonUp() { }
}

public class HitBox
{
    public Transform playerCam;
    public int hits;

    public void UseHitbox() => hits++;
}

public class PlayerMovement
{
    public static PlayerMovement Instance;
    public Transform playerCam = new();
}

public class PowerupInventory
{
    public static PowerupInventory Instance;

    // No powerups are picked up here, so attack speed is not raised.
    public float GetAttackSpeedMultiplier(int[] powerups) => 1f;
}

public class Hotbar
{
    public InventoryItem[] items;
    public int currentActive;

    public void UpdateHotbar() => UseInventory.Instance.SetWeapon(items[currentActive]);
}

public class CraftingUI
{
    public class Tab
    {
        public InventoryItem[] items;
    }

    public Tab[] tabs;
    public void OpenTab(int i) { }
}

public class OtherInput
{
    public enum CraftingState { Inventory, Workbench }

    public static OtherInput Instance;
    public CraftingState craftingState;
}
