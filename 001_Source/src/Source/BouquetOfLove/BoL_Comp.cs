/*
 * Adds a targeting command to worn bouquet apparel. The wearer picks an awake, standing humanlike
 * pawn, and that pawn plus the wearer go into a job whose def matches the item's defName. The job
 * driver reads the chosen pawn as target A and the wearer as target B.
 */
using System.Collections.Generic;
using UnityEngine;
using RimWorld;
using Verse;
using Verse.AI;

namespace BouquetOfLove
{
    [StaticConstructorOnStartup]
    public class BoL_Comp_UseBouquet : ThingComp
    {
    	protected Debug m_debug => Debug.GetInstance();
        protected CommonFunc m_func => CommonFunc.GetInstance();
	
    	public BoL_CompProperties_UseBouquet Props => (BoL_CompProperties_UseBouquet)props;	
    	
    	public override IEnumerable<Gizmo> CompGetWornGizmosExtra() {
	    	foreach (Gizmo g in base.CompGetWornGizmosExtra()) {
	            yield return g;
	        }
			
    		// The label and description go through the translation helper, and the icon is loaded
    		// from the texPath set in the comp properties.
    		Command_Target command = new Command_Target {
    			defaultLabel = m_func.BoL_TryTranslate("BoL_DoPropose"),
    			defaultDesc = m_func.BoL_TryTranslate("BoL_ProposeText"),
    			icon = ContentFinder<Texture2D>.Get(Props.texPath, true),
    			targetingParams = new TargetingParameters {
    				canTargetPawns = true,
    				canTargetBuildings = false,
    				canTargetItems = false,
					mapObjectTargetsMustBeAutoAttackable = false,
					validator = delegate(TargetInfo targ)
					{
						// Only pawns that are not downed, humanlike, not mechanoid and awake can
						// be picked; everything else is rejected, including things that are not
						// pawns.
						if (targ.Thing is Pawn targetPawn && !targetPawn.Downed && targetPawn.RaceProps.Humanlike && !targetPawn.RaceProps.IsMechanoid && RestUtility.Awake(targetPawn)) {
								return true;
						}
						else {
							return false;
						}
					}
    			},
				action = delegate(LocalTargetInfo target)
				{
					// Each defName maps to its own job def so the Harmony postfixes can tell the
					// items apart by the running job. An unlisted defName, or a parent that is not
					// apparel, issues no job.
					Apparel apparel = this.parent as Apparel;
					if (apparel != null) {
						if (apparel.def.defName == "BoL_Flower") {
							Job job = JobMaker.MakeJob(BoL_DefOf.BoL_Jobs_UseFlower, target, apparel.Wearer);
							apparel.Wearer.jobs.TryTakeOrderedJob(job, JobTag.NoTag);
						}
						else if (apparel.def.defName == "BoL_SmallBouquet") {
							Job job = JobMaker.MakeJob(BoL_DefOf.BoL_Jobs_UseSmallBouquet, target, apparel.Wearer);
							apparel.Wearer.jobs.TryTakeOrderedJob(job, JobTag.NoTag);
						}
						else if (apparel.def.defName == "BoL_BigBouquet") {
							Job job = JobMaker.MakeJob(BoL_DefOf.BoL_Jobs_UseBigBouquet, target, apparel.Wearer);
							apparel.Wearer.jobs.TryTakeOrderedJob(job, JobTag.NoTag);
						}
					}
				},
    		};
    		yield return command;
    	}
    }
}
