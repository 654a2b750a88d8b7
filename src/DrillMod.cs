/*
 * Adds drill items to the game through Harmony patches: it loads them from an embedded asset
 * bundle, registers them as items, appends them to a workbench crafting tab, and replaces the
 * normal use action while a drill is held with a spinning, looping-sound hitbox attack. The static
 * fields in Patches are shared by all the patches. The item-loading postfix fills drills and
 * drillSound, which the sound, use and crafting patches then read. holdingLeftClick ties the use,
 * button-release and hotbar patches together, and both movement coroutines check it every frame so
 * they can abort.
 */
using System;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using System.IO;
using System.Linq;

namespace Mod
{
    [BepInPlugin("renrabex.plugins.drillmod", "Drill Mod", "1.0.0.0")]
    public class DrillMod : BaseUnityPlugin
    {
        public void Awake()
        {
            Logger.LogInfo("hello!");

            var harmony = new Harmony("renrabex.plugins.drillmod");
            harmony.PatchAll();
        }
        
        /// <summary>
        /// Finds the embedded resource whose name ends with fileName. Single throws if no resource
        /// name matches or if more than one does.
        /// </summary>
        public static AssetBundle GetAssetBundleFromResources(string fileName)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith(fileName));

            // The stream stays open: Unity reads the bundle's assets from it after LoadFromStream.
            return AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resourceName));
        }
    }
    
    [HarmonyPatch]
    class Patches
    {
        public static InventoryItem[] drills;
        public static AudioClip drillSound;
        public static AudioSource drillSfx;
        public static bool holdingLeftClick = false;
        public static float timePassed = 0f;
        public static bool addedDrillCrafting = false;

        [HarmonyPatch(typeof(ItemManager), "InitAllItems")]
        [HarmonyPostfix]
        static void initItems()
        {
            var bundle = DrillMod.GetAssetBundleFromResources("quinnsmod");

            drills = bundle.LoadAllAssets<InventoryItem>();
            drillSound = bundle.LoadAsset<AudioClip>("assets/1 custom imported/sfx/drillsound.wav");
            foreach (InventoryItem drill in drills)
            {
                // Each drill's id is the dictionary count at that moment. For example, with 50
                // items the first drill gets 50, the count becomes 51, and the next drill gets 51.
                drill.id = ItemManager.Instance.allItems.Count;
                ItemManager.Instance.allItems.Add(drill.id, drill);
                Debug.Log("Added " + drill.name);
            }
        }

        [HarmonyPatch(typeof(UseInventory), "Awake")]
        [HarmonyPostfix]
        static void initDrillSound(UseInventory __instance)
        {
            // drillSfx is the same AudioSource object as eatSfx, so this assignment replaces that
            // source's clip.
            drillSfx = __instance.eatSfx;
            drillSfx.clip = drillSound;
        }
        
        /// <summary>
        /// Moves the drill model from its current local position toward (1,0,0). The step is 4 per
        /// second, so the move takes about a quarter second. It exits as soon as the button is
        /// released, and it never snaps exactly to the end position.
        /// </summary>
        static System.Collections.IEnumerator drillStart(UseInventory instance)
        {
            float lerp = 0f;
            Vector3 startpos = instance.renderTransform.localPosition;
            Vector3 endpos = new Vector3(1f, 0f, 0f);
            while(lerp < 1f) //while drill isn't in center
            {
                if(!holdingLeftClick)
                {
                    yield break;
                }
                instance.renderTransform.localPosition = Vector3.Lerp(startpos, endpos, lerp);
                lerp += Time.deltaTime * 4f; //quickly lerp it in
                yield return null;
            }
        }

        static System.Collections.IEnumerator drillStop(UseInventory instance, InventoryItem currentItem)
        {
            float lerp = 0f;
            Vector3 startpos = instance.renderTransform.localPosition;
            Vector3 endpos = currentItem.positionOffset;
            while(lerp < 1f) //while drill isn't back to normal
            {
                if(holdingLeftClick)
                {
                    yield break;
                }
                instance.renderTransform.localPosition = Vector3.Lerp(startpos, endpos, lerp);
                lerp += Time.deltaTime * 4f;
                yield return null;
            }
            // Snaps to the exact offset after the last partial step. useDrill compares the
            // position to positionOffset with equality.
            instance.renderTransform.localPosition = endpos;
        }

        [HarmonyPatch(typeof(UseInventory), "Use")]
        [HarmonyPrefix]
        static bool useDrill(UseInventory __instance)
        {
            // currentItem is not accessible here, so Traverse reads it by reflection.
            InventoryItem currentItem = (InventoryItem)Traverse.Create(__instance).Field("currentItem").GetValue();
            if(currentItem != null && currentItem.name.Contains("Drill") && currentItem.type == InventoryItem.ItemType.Using)
            {
                Transform playerCam = PlayerMovement.Instance.playerCam;
                // Use is called repeatedly while the button is held. The flag makes sure the
                // move-in coroutine is started only on the first call.
                if(!holdingLeftClick) //just pressed left click
                {
                    holdingLeftClick = true;
                    __instance.StartCoroutine(drillStart(__instance));
                }

                if(!drillSfx.isPlaying)
                {
                    drillSfx.Play();
                }
                __instance.renderTransform.Rotate(new Vector3(1f, 0f, 0f), 5f);
                
                // For example, attackTime 0.5 and attackSpeed 1 with a multiplier of 2 give a
                // threshold of 0.25 seconds of accumulated time between hits.
                float attackTime = (float)Traverse.Create(__instance).Field("attackTime").GetValue();
                float attackSpeed = currentItem.attackSpeed * PowerupInventory.Instance.GetAttackSpeedMultiplier(null);
                timePassed += Time.deltaTime;
                if(timePassed >= attackTime / attackSpeed && __instance.renderTransform.localPosition != currentItem.positionOffset) //if pos != offset prevents hitting players mid-transition
                {
                    timePassed = 0f;
                    __instance.hitBox.playerCam = playerCam;
                    __instance.hitBox.UseHitbox();
                    Debug.Log("Using Drill!");
                }

                // A Harmony prefix that returns false skips the original Use entirely.
                return false; //prevent other click stuff from executing
            }

            return true; //run the default use logic
        }

        [HarmonyPatch(typeof(UseInventory), "UseButtonUp")]
        [HarmonyPostfix]
        static void stopUsingDrill(UseInventory __instance)
        {
            InventoryItem currentItem = (InventoryItem)Traverse.Create(__instance).Field("currentItem").GetValue();
            // Acts only if a drill use was active, so releasing the button with other items does
            // nothing here.
            if(holdingLeftClick)
            {
                holdingLeftClick = false;
                timePassed = 0f;
                drillSfx.Stop();
                // Animates back to the current item's offset. If the button is pressed again, the
                // coroutine stops.
                __instance.StartCoroutine(drillStop(__instance, currentItem));
            }
        }

        [HarmonyPatch(typeof(Hotbar), "UpdateHotbar")]
        [HarmonyPostfix]
        static void hotbarSwitch()
        {
            // Switching hotbar slots ends the drill state without animating back. A running
            // drillStart sees the flag as false and stops on its next frame.
            if(holdingLeftClick)
            {
                holdingLeftClick = false;
                timePassed = 0f;
                drillSfx.Stop();
            }
        }

        [HarmonyPatch(typeof(CraftingUI), "OpenTab", new Type[] { typeof(int) })]
        [HarmonyPrefix]
        static void addCrafting(CraftingUI __instance, int i)
        {
            // Only tab 1, opened at a workbench, receives the drills.
            if(i == 1 && OtherInput.Instance.craftingState == OtherInput.CraftingState.Workbench)
            {
                // The flag is static and is never reset, so the tab is extended at most once per
                // session.
                if(!addedDrillCrafting) //prevents duplicate crafting
                {
                    InventoryItem[] old = __instance.tabs[1].items;
                    // Arrays can't grow, so a new array holds the old entries followed by every
                    // loaded drill.
                    InventoryItem[] newItems = new InventoryItem[old.Length + drills.Length];
                    old.CopyTo(newItems, 0);
                    drills.CopyTo(newItems, old.Length);
                    __instance.tabs[1].items = newItems;
                    addedDrillCrafting = true;
                    Debug.Log("Added Drill Crafting");
                }
            }
        }
    }
}
