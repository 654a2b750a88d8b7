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
    /// <summary>
    /// The console output written while the plug-in woke, which is checked for its greeting.
    /// </summary>
    static readonly string wakeLog;

    // BepInEx's part, once, as in the game: the class marked [BepInPlugin] is created and woken.
    static DrillModTests()
    {
        var console = Console.Out;
        var log = new StringWriter();
        // The plug-in's logger writes through Console, so its lines land in this writer until the
        // real output is restored.
        Console.SetOut(log);
        var type = Assembly.Load("DrillMod").GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
        type.GetMethod("Awake").Invoke(Activator.CreateInstance(type), null);
        Console.SetOut(console);
        wakeLog = log.ToString();
        // These are set only once, so every test shares the same camera Transform that the hitbox
        // is compared against.
        PlayerMovement.Instance = new();
        PowerupInventory.Instance = new();
    }

    InventoryItem rock = new() { name = "Rock" }, drill;
    UseInventory use = new();
    Hotbar hotbar;

    // Muck's part: the game's items, and the player with a drill selected, its render at rest.
    public DrillModTests()
    {
        // Two game items, so InitAllItems gives them ids 0 and 1 and the drills are expected at
        // ids 2 and 3.
        ItemManager.Instance = new() { gameItems = [rock, new() { name = "Wood" }] };
        ItemManager.Instance.InitAllItems();
        // This sets UseInventory.Instance, which UpdateHotbar needs in order to hand the weapon to
        // this player.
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
        // Every one of the six patched methods must be owned by this one Harmony id.
        Assert.All(patched, method => Assert.Equal(new[] { "renrabex.plugins.drillmod" }, Harmony.GetPatchInfo(method).Owners));
    }

    [Fact]
    public void DrillsJoinTheGameItemsUnderTheNextFreeIds()
    {
        Assert.Equal([0, 1, 2, 3], ItemManager.Instance.allItems.Keys);
        Assert.Equal(["Rock", "Wood", "Iron Drill", "Mithril Drill"], ItemManager.Instance.allItems.Values.Select(item => item.name));
        // Each item's id must match its dictionary key, as InitAllItems does for the game's own
        // items.
        Assert.All(ItemManager.Instance.allItems, pair => Assert.Equal(pair.Key, pair.Value.id));
        Assert.Equal("drillsound", Traverse.CreateWithType("Mod.Patches").Field<AudioClip>("drillSound").Value.name);
    }

    [Fact]
    public void TheDrillSoundPlaysThroughTheEatSoundSource() => Assert.Equal("drillsound", use.eatSfx.clip.name);

    static void Frames(int count, Action action)
    {
        for (int i = 0; i < count; i++)
        {
            // One frame is 1/16 s, so four frames make the 0.25 s between drill hits.
            Time.deltaTime = 1f / 16;
            action();
            MonoBehaviour.StepCoroutines();
        }
    }

    // The Iron Drill hits once per 0.5 / 2 s, every fourth frame.
    [Fact]
    public void HoldingUseWithADrillDrills()
    {
        // At 1/16 s per frame, three frames add up to 0.1875 s, which is short of 0.25 s, so no
        // hit yet. The fourth frame reaches 0.25 s and brings the first hit.
        Frames(3, use.Use);
        Assert.Equal(0, use.hitBox.hits);
        Frames(1, use.Use);
        Assert.Equal(1, use.hitBox.hits);
        Assert.Same(PlayerMovement.Instance.playerCam, use.hitBox.playerCam);
        Assert.Equal(Vector3.Lerp(drill.positionOffset, new(1, 0, 0), 0.75f), use.renderTransform.localPosition);
        Assert.Equal(20f, use.renderTransform.localEulerAngles.x);
        Assert.True(use.eatSfx.isPlaying);
        // While drilling, the game's own swing never runs.
        Assert.Equal(0, use.swings);
        // With the render put back at rest, four more frames of use still leave the count at one
        // hit.
        use.renderTransform.localPosition = drill.positionOffset;
        Frames(4, use.Use);
        Assert.Equal(1, use.hitBox.hits);
    }

    [Fact]
    public void UseWithoutADrillSwingsAsTheGameDoes()
    {
        // A plain item, an item whose name only contains "Drill", and an empty slot each fall
        // through to the game's swing, giving three swings.
        hotbar.items = [rock, new() { name = "Drill Bit" }, null];
        for (hotbar.currentActive = 0; hotbar.currentActive < 3; hotbar.currentActive++)
        {
            hotbar.UpdateHotbar();
            Frames(1, use.Use);
        }
        Assert.Equal(3, use.swings);
        Assert.False(use.eatSfx.isPlaying);
    }

    [Fact]
    public void ReleasingUseMovesTheDrillBack()
    {
        // Releasing before any drilling leaves the render where it is.
        use.renderTransform.localPosition = new(1, 0, 0);
        use.UseButtonUp();
        Frames(4, () => { });
        Assert.Equal(new(1, 0, 0), use.renderTransform.localPosition);
        Frames(6, use.Use);
        use.UseButtonUp();
        Assert.False(use.eatSfx.isPlaying);
        // After release, four frames return the render to the drill's rest offset.
        Frames(4, () => { });
        Assert.Equal(drill.positionOffset, use.renderTransform.localPosition);
        // After the release, three frames of use do not reach a second hit.
        Frames(3, use.Use);
        Assert.Equal(1, use.hitBox.hits);
    }

    [Fact]
    public void SwitchingTheHotbarEndsDrilling()
    {
        Frames(4, use.Use);
        var drilled = use.renderTransform.localPosition;
        // Switching to the rock stops the sound and leaves the render where drilling left it.
        hotbar.currentActive = 1;
        hotbar.UpdateHotbar();
        Frames(4, () => { });
        Assert.False(use.eatSfx.isPlaying);
        Assert.Equal(drilled, use.renderTransform.localPosition);
        hotbar.currentActive = 0;
        hotbar.UpdateHotbar();
        Frames(1, use.Use);
        Assert.NotEqual(drilled, use.renderTransform.localPosition);
    }

    [Fact]
    public void DrillRecipesJoinTheWorkbenchTabOnce()
    {
        // Both tabs start with only the rock. Opening tab 1 outside the workbench, or tab 0 at it,
        // adds nothing. Opening tab 1 at the workbench twice adds both drills only once.
        var crafting = new CraftingUI { tabs = [new() { items = [rock] }, new() { items = [rock] }] };
        OtherInput.Instance = new();
        crafting.OpenTab(1);
        OtherInput.Instance.craftingState = OtherInput.CraftingState.Workbench;
        crafting.OpenTab(0);
        Assert.Equal([rock], crafting.tabs[0].items);
        Assert.Equal([rock], crafting.tabs[1].items);
        crafting.OpenTab(1);
        crafting.OpenTab(1);
        Assert.Equal([rock, drill, ItemManager.Instance.allItems[3]], crafting.tabs[1].items);
    }
}
