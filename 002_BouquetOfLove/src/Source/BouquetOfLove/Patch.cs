/*
 * Applies this assembly's Harmony patches once at startup and uses them to tie the gift jobs into
 * vanilla romance. Two postfixes raise romance and proposal chances while the initiator runs a
 * gift job, keyed by job defName. A third postfix gives humanlike pawns a targeting command when
 * their first worn "BoL_" item has the bouquet comp. Choosing a target queues the job that matches
 * the worn item, with the target as A and the wearer as B, which the job driver relies on.
 */
using UnityEngine;
using Verse;
using Verse.AI;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using Harmony;
using System.Reflection;

namespace BouquetOfLove
{
    // 처음 실행 harmony 패치
    [StaticConstructorOnStartup]
    class HarmonyPatches
    {
        static HarmonyPatches()
        {
            // PatchAll scans this assembly for HarmonyPatch attributes, so every patch class below
            // is applied here.
            var harmony = HarmonyInstance.Create("BouquetOfLoveV100.HarmonyPatch");
            harmony.PatchAll(Assembly.GetExecutingAssembly());
        }
    }

    // 꽃, 부캐, 부대 고백 패치
    [HarmonyPatch(typeof(InteractionWorker_RomanceAttempt))]
    [HarmonyPatch("SuccessChance")]
    public class Patch_RomanceAttempt_SuccessChance
    {
        /// <summary>
        /// Runs after the original chance. A small bouquet adds 0.07, a big one 0.15 and a flower
        /// 0, and the result is capped at 1; for example 0.9 + 0.15 = 1.05 becomes 1.
        /// </summary>
        static void Postfix(ref float __result, Pawn initiator)
        {
            if (initiator.CurJobDef == null)
            {
                return;
            }
            if (initiator.CurJobDef.defName == "BoL_Jobs_UseFlower")
            {
                __result = Math.Min(1.0f, __result + 0.0f);
            }
            else if (initiator.CurJobDef.defName == "BoL_Jobs_UseSmallBouquet")
            {
                __result = Math.Min(1.0f, __result + 0.07f);
            }
            else if (initiator.CurJobDef.defName == "BoL_Jobs_UseBigBouquet")
            {
                __result = Math.Min(1.0f, __result + 0.15f);
            }
        }
    }

    // 꽃, 부캐, 부대 결혼 패치
    [HarmonyPatch(typeof(InteractionWorker_MarriageProposal))]
    [HarmonyPatch("AcceptanceChance")]
    public class Patch_MarriageProposal_AcceptanceChance
    {
        /// <summary>
        /// Uses the same bonus table and cap as the romance postfix, applied to proposal
        /// acceptance.
        /// </summary>
        static void Postfix(ref float __result, Pawn initiator)
        {
            if (initiator.CurJobDef == null)
            {
                return;
            }
            if (initiator.CurJobDef.defName == "BoL_Jobs_UseFlower")
            {
                __result = Math.Min(1.0f, __result + 0.0f);
            }
            else if (initiator.CurJobDef.defName == "BoL_Jobs_UseSmallBouquet")
            {
                __result = Math.Min(1.0f, __result + 0.07f);
            }
            else if (initiator.CurJobDef.defName == "BoL_Jobs_UseBigBouquet")
            {
                __result = Math.Min(1.0f, __result + 0.15f);
            }
        }
    }

    // 폰의 명령 패치
    [HarmonyPatch(typeof(Pawn))]
    [HarmonyPatch("GetGizmos")]
    public class Patch_Pawn_GetGizmos
    {
        static void Postfix(ref IEnumerable<Gizmo> __result, Pawn __instance)
        {
            if (__result == null)
            {
                return;
            }

            // Copied into a list so the command can be appended after the original gizmos.
            List<Gizmo> list = __result.ToList();

            if (__instance.RaceProps.Humanlike)
            {
                // This query is deferred, so each First() call, including the one in the command's
                // action, re-reads the pawn's current apparel.
                IEnumerable<Apparel> wears = from a in __instance.apparel.WornApparel
                                             where ((a.def.defName).IndexOf("BoL_") == 0)
                                             select a;

                if (wears != null)
                {
                    if (wears.Count() > 0)
                    {
                        // Only the first matching item is checked for the comp; without it, no
                        // command is added.
                        BoL_Comp_UseBouquet comp = wears.First().GetComp<BoL_Comp_UseBouquet>();
                        if (comp != null)
                        {
                            Command_Target command_Target = new Command_Target();
                            command_Target.defaultLabel = BoL_TryTranslate("BoL_DoPropose");
                            command_Target.defaultDesc = BoL_TryTranslate("BoL_ProposeText");
                            command_Target.icon = ContentFinder<Texture2D>.Get(comp.Props.texPath, true);
                            command_Target.targetingParams = new TargetingParameters
                            {
                                canTargetPawns = true,
                                canTargetBuildings = false,
                                canTargetItems = false,
                                mapObjectTargetsMustBeAutoAttackable = false,
                                validator = delegate (TargetInfo targ)
                                {
                                    Pawn targetPawn = targ.Thing as Pawn;
                                    // Only awake, non-downed, humanlike, non-mechanoid pawns can
                                    // be chosen.
                                    if (targetPawn != null && !targetPawn.Downed && targetPawn.RaceProps.Humanlike && !targetPawn.RaceProps.IsMechanoid && RestUtility.Awake(targetPawn))
                                    {
                                        return true;
                                    }
                                    return false;
                                }
                            };
                            // The worn item's defName chooses the job, and the wearer goes in as
                            // target B so the driver can make the recipient face it. Any other
                            // "BoL_" defName queues nothing.
                            command_Target.action = delegate (Thing target)
                            {
                                if (wears.First() != null)
                                {
                                    if (wears.First().def.defName == "BoL_Flower")
                                    {
                                        Job job = new Job(BoL_DefOf.BoL_Jobs_UseFlower, target, __instance);
                                        __instance.jobs.TryTakeOrderedJob(job);
                                    }
                                    else if (wears.First().def.defName == "BoL_SmallBouquet")
                                    {
                                        Job job = new Job(BoL_DefOf.BoL_Jobs_UseSmallBouquet, target, __instance);
                                        __instance.jobs.TryTakeOrderedJob(job);
                                    }
                                    else if (wears.First().def.defName == "BoL_BigBouquet")
                                    {
                                        Job job = new Job(BoL_DefOf.BoL_Jobs_UseBigBouquet, target, __instance);
                                        __instance.jobs.TryTakeOrderedJob(job);
                                    }
                                }
                            };
                            list.Add(command_Target);
                        }
                    }
                }
            }
            // Reassigned on every path past the null check, so pawns without the command still get
            // their original gizmos back as a list.
            __result = list;
        }

        /// <summary>
        /// Does the same lookup and default-language fallback as CommonFunc.BoL_TryTranslate.
        /// </summary>
        public static string BoL_TryTranslate(string key)
        {
            string text;
            if(!Translator.TryTranslate(key, out text))
            {
                LanguageDatabase.defaultLanguage.TryGetTextFromKey(key, out text);
            }
            return text;
        }

    }
}
