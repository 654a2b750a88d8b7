using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using Xunit;

// The patches keep their state in static fields, so the tests run one after another in this class.
public class DrillModTests
{
    static readonly string wakeLog;

    // BepInEx's part, once, as in the game: the class marked [BepInPlugin] is created and woken.
    static DrillModTests()
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        var type = Assembly.Load("DrillMod").GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
        type.GetMethod("Awake").Invoke(Activator.CreateInstance(type), null);
        Console.SetOut(console);
        wakeLog = log.ToString();
    }

    InventoryItem rock = new() { name = "Rock" }, drill;
    UseInventory use = new();
    Hotbar hotbar;

    // Muck's part: the game's items, and the player with a drill selected, its render at rest.
    public DrillModTests()
    {
        ItemManager.Instance = new() { gameItems = [rock, new() { name = "Wood" }] };
        ItemManager.Instance.InitAllItems();
        use.Awake();
        drill = ItemManager.Instance.allItems[2];
        hotbar = new() { items = [drill, rock] };
        hotbar.UpdateHotbar();
        use.renderTransform.localPosition = drill.positionOffset;
    }

    [Fact]
    public void LoadingThePluginAppliesEveryPatch()
    {
        Assert.Contains("[Info   :Drill Mod] hello!", wakeLog);
        var patched = Harmony.GetAllPatchedMethods().ToList();
        Assert.Equal(6, patched.Count);
        Assert.All(patched, method => Assert.Equal(new[] { "renrabex.plugins.drillmod" }, Harmony.GetPatchInfo(method).Owners));
    }

    [Fact]
    public void DrillsJoinTheGameItemsUnderTheNextFreeIds()
    {
        Assert.Equal([0, 1, 2, 3], ItemManager.Instance.allItems.Keys);
        Assert.Equal(["Rock", "Wood", "Iron Drill", "Mithril Drill"], ItemManager.Instance.allItems.Values.Select(item => item.name));
        Assert.All(ItemManager.Instance.allItems, pair => Assert.Equal(pair.Key, pair.Value.id));
        Assert.Equal("drillsound", Traverse.CreateWithType("Mod.Patches").Field<AudioClip>("drillSound").Value.name);
    }
}
