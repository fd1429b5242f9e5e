/*
 * Applies every Harmony patch in this assembly once at game startup.
 */
using System.Reflection;
using UnityEngine;
using RimWorld;
using Verse;
using HarmonyLib;

namespace BouquetOfLove
{
    [StaticConstructorOnStartup]
    class Main
    {
        static Main()
        {
            new Harmony("BouquetOfLove.HarmonyPatch").PatchAll(Assembly.GetExecutingAssembly());
        }
    }
}
