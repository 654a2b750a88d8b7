using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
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

    [Fact]
    public void LoadingThePluginAppliesEveryPatch()
    {
        Assert.Contains("[Info   :Drill Mod] hello!", wakeLog);
        var patched = Harmony.GetAllPatchedMethods().ToList();
        Assert.Equal(6, patched.Count);
        Assert.All(patched, method => Assert.Equal(new[] { "renrabex.plugins.drillmod" }, Harmony.GetPatchInfo(method).Owners));
    }
}
