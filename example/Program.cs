// Plays BepInEx's and Muck's part for Drill Mod on the stand-ins, printing what comes back.
using System.Reflection;
using BepInEx;
using UnityEngine;
using static OtherInput;

// BepInEx's chainloader: the class marked [BepInPlugin] is created and woken.
var plugin = Assembly.Load("DrillMod").GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
// The plug-in's base constructor reads the Name from its BepInPlugin attribute for the logger, so
// the instance is created before Awake runs.
plugin.GetMethod("Awake").Invoke(Activator.CreateInstance(plugin), null);

// Muck: the game's objects that the mod reads, and its events a frame at a time.
var rock = new InventoryItem { name = "Rock" };
// InitAllItems numbers these three items 0 to 2 by array index, and the drill is later read at id
// 3, the first id after them.
ItemManager.Instance = new() { gameItems = [rock, new() { name = "Wood" }, new() { name = "Pickaxe" }] };
PlayerMovement.Instance = new();
PowerupInventory.Instance = new();
OtherInput.Instance = new();
var use = new UseInventory();
// Tab 1 holds the rock and is reopened below to print which items it lists.
var crafting = new CraftingUI { tabs = [new() { items = [] }, new() { items = [rock] }] };

ItemManager.Instance.InitAllItems();
foreach (var item in ItemManager.Instance.allItems.Values) Console.WriteLine($"item {item.id}: {item.name}");
// This sets UseInventory.Instance, which UpdateHotbar uses to set the weapon, so it must run
// before the hotbar is updated.
use.Awake();
Console.WriteLine("sound source's clip: " + use.eatSfx.clip.name);

var drill = ItemManager.Instance.allItems[3];
var hotbar = new Hotbar { items = [drill, rock] };
hotbar.UpdateHotbar();
use.renderTransform.localPosition = drill.positionOffset;

void Frames(string what, int count, Action action)
{
    Console.WriteLine(what);
    for (int i = 0; i < count; i++)
    {
        // 1/16 s per frame, so 16 frames make one second of holding use.
        Time.deltaTime = 1f / 16;
        action();
        // Started coroutines take their first step at once and each later step here, after the
        // frame's action.
        MonoBehaviour.StepCoroutines();
        Console.WriteLine($"  render {use.renderTransform.localPosition}, spun {use.renderTransform.localEulerAngles.x}, hits {use.hitBox.hits}, sound {use.eatSfx.isPlaying}, game's swings {use.swings}");
    }
}

Frames($"use held for a second with {drill.name} (offset {drill.positionOffset})", 16, use.Use);
use.UseButtonUp();
Frames("use released", 4, () => { });
Frames("use held again", 3, use.Use);
hotbar.currentActive = 1;
hotbar.UpdateHotbar();
Frames("hotbar switched to Rock", 2, () => { });
Frames("use with Rock", 1, use.Use);

// The workbench is opened twice to show whether a repeated opening adds the tab's items again.
foreach (var state in new[] { CraftingState.Inventory, CraftingState.Workbench, CraftingState.Workbench })
{
    OtherInput.Instance.craftingState = state;
    crafting.OpenTab(1);
    Console.WriteLine($"tab 1 opened at {state}: {string.Join(", ", crafting.tabs[1].items.Select(item => item.name))}");
}
