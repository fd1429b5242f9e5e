/*
 * Harmony postfixes raise the romance-attempt success chance and the marriage-proposal acceptance
 * chance when the initiator's current job is a bouquet job. The job is matched by defName.
 */
using System;
using Verse;
using RimWorld;
using HarmonyLib;

namespace BouquetOfLove
{
	[HarmonyPatch(typeof(InteractionWorker_RomanceAttempt))]
	[HarmonyPatch("SuccessChance")]
	public class Patch_RomanceAttempt_SuccessChance
	{
		static void Postfix(ref float __result, Pawn initiator)
		{
			// A pawn with no current job keeps the unchanged chance.
			if (initiator.CurJobDef == null){
				return;
			}
			// The bonus is capped at 1: a base of 0.9 with the big bouquet gives min(1, 1.05) = 1.
			// The flower adds nothing.
			if (initiator.CurJobDef.defName == "BoL_Jobs_UseFlower"){
				__result = Math.Min(1f, __result + 0.0f);
			} else if (initiator.CurJobDef.defName == "BoL_Jobs_UseSmallBouquet"){
				__result = Math.Min(1f, __result + 0.07f);
			} else if (initiator.CurJobDef.defName == "BoL_Jobs_UseBigBouquet"){
				__result = Math.Min(1f, __result + 0.15f);
			}
		}
	}
	
	[HarmonyPatch(typeof(InteractionWorker_MarriageProposal))]
	[HarmonyPatch("AcceptanceChance")]
	public class Patch_MarriageProposal_AcceptanceChance
	{
		/// <summary>
		/// The same per-item bonuses and cap, applied to marriage proposal acceptance.
		/// </summary>
		static void Postfix(ref float __result, Pawn initiator)
		{
			if (initiator.CurJobDef == null){
				return;
			}
			if (initiator.CurJobDef.defName == "BoL_Jobs_UseFlower"){
				__result = Math.Min(1f, __result + 0.0f);
			} else if (initiator.CurJobDef.defName == "BoL_Jobs_UseSmallBouquet"){
				__result = Math.Min(1f, __result + 0.07f);
			} else if (initiator.CurJobDef.defName == "BoL_Jobs_UseBigBouquet"){
				__result = Math.Min(1f, __result + 0.15f);
			}
		}
	}
}
