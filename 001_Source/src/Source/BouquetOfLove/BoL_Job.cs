/*
 * Drives the proposal job. The user first checks existing ties, then makes the target stop and
 * face them, walks up and holds the bouquet out for 180 ticks. It then starts a marriage proposal
 * with a lover or a romance attempt with anyone else. TargetA is the recipient and TargetB is the
 * user, as set when the job is made. The bouquet item found while the toils are built is drawn
 * each tick and destroyed at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RimWorld;
using Verse;
using Verse.AI;

namespace BouquetOfLove
{
    public class BoL_JobDriver_UseBouquet : JobDriver
    {
    	protected Debug m_debug => Debug.GetInstance();
        protected CommonFunc m_func => CommonFunc.GetInstance();
        
        private Pawn target => TargetA.Pawn;

        /// <summary>
        /// Reserves the recipient for this job for one pawn at a time; a missing target fails the
        /// reservation, so the job does not start.
        /// </summary>
        public override bool TryMakePreToilReservations(bool errorOnFailed) {
            if (TargetA != null) {
                if (pawn.Reserve(TargetA, job, 1, -1, null, errorOnFailed)) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
		
		protected override IEnumerable<Toil> MakeNewToils()
		{
			yield return new Toil {
				initAction = delegate {
					// A fiancé or spouse leaves nothing to propose, so a notice is shown and the
					// user's jobs are cleared and stopped.
					foreach (PawnRelationDef relation in pawn.GetRelations(target)) {
						if (relation == PawnRelationDefOf.Fiance || relation == PawnRelationDefOf.Spouse) {
							Messages.Message(m_func.BoL_TryTranslate("BoL_AlreadyMaarried"), MessageTypeDefOf.NeutralEvent, historical: false);
							pawn.CurJob.Clear();
							pawn.jobs.StopAll();
						}
					}
				}
			};

			// Takes the first worn item whose defName starts with BoL_. This runs while the toils
			// are being enumerated, so it is the item worn at that point, and it may stay null.
			Apparel bufApparel = null;
            foreach (Apparel apparel in pawn.apparel.WornApparel)
            {
                if (apparel.def.defName.IndexOf("BoL_") == 0) {
					bufApparel = apparel;
					break;
				}
			}
			
			this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
			this.FailOnBurningImmobile(TargetIndex.A);
			
			yield return new Toil
			{
				initAction = delegate {
					// Turns the recipient toward the user in slot B and gives it an ordered Wait
					// job so it stays put while the user approaches.
					target.rotationTracker.FaceTarget(job.GetTarget(TargetIndex.B));
					Job waitJob = JobMaker.MakeJob(JobDefOf.Wait);
					target.jobs.TryTakeOrderedJob(waitJob, JobTag.NoTag);
				},
				defaultCompleteMode = ToilCompleteMode.Delay
			};
			yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
			// A one-tick pause facing the recipient after arriving.
			yield return Toils_General.Wait(1, TargetIndex.A);
			
			// For 180 ticks the recipient keeps facing the user while the bouquet is drawn at the
			// user's hands. handlingFacing keeps the default facing logic from turning the user.
			yield return new Toil
			{
				tickAction = delegate {
					target.rotationTracker.FaceTarget(job.GetTarget(TargetIndex.B));
					DrawBouquet(pawn, bufApparel);
				},		
				handlingFacing = true,
				defaultDuration = 180,
				defaultCompleteMode = ToilCompleteMode.Delay
			};	
			yield return new Toil
			{
				initAction = delegate {
					// A lover gets a marriage proposal, and a fiancé or spouse gets no
					// interaction. Any other relation, or none, leads to a romance attempt. The
					// interaction runs while this job is current, and the postfixes key on that.
					bool isPartner = false;
					foreach (PawnRelationDef relation in pawn.GetRelations(target)) {
						m_debug.Print("relation : " + relation.defName);
						if (relation == PawnRelationDefOf.Lover) {
							pawn.interactions.TryInteractWith(target,InteractionDefOf.MarriageProposal);							
							isPartner = true;
							break;
						}
						else if (relation == PawnRelationDefOf.Fiance) {
							isPartner = true;
							break;
						}
						else if (relation == PawnRelationDefOf.Spouse) {
							isPartner = true;
							break;
						}
					}
					if (!isPartner) {
						pawn.interactions.TryInteractWith(target,InteractionDefOf.RomanceAttempt);
					}

					// Releases the recipient from its Wait job, then consumes the bouquet if one
					// was found.
					target.CurJob.Clear();
					target.jobs.StopAll();
					if (bufApparel != null) {
						bufApparel.Destroy();
					}
				}
			};
		}

		/// <summary>
		/// Places the bouquet relative to the user's centre for each facing. South, east and west
		/// add a small y lift; north adds none and is offset less toward the bottom.
		/// </summary>
		private void DrawBouquet(Pawn user, Apparel bouquet){
			Vector3 drawBouquetPos = user.TrueCenter();
			if (user.Rotation == Rot4.South) {
				Vector3 drawLoc = drawBouquetPos + new Vector3(0.0f, 0.0f, -0.22f);
				drawLoc.y += 0.036734693f;
				DrawBouquetAiming(bouquet, drawLoc, 143f, AltitudeLayer.MetaOverlays);
			}
			else if (user.Rotation == Rot4.North) {
				Vector3 drawLoc = drawBouquetPos + new Vector3(0.0f, 0.0f, -0.11f);
				drawLoc.y += 0.0f;
				DrawBouquetAiming(bouquet, drawLoc, 143f, AltitudeLayer.MapDataOverlay);
			}
			else if (user.Rotation == Rot4.East) {
				Vector3 drawLoc = drawBouquetPos + new Vector3(0.2f, 0.0f, -0.22f);
				drawLoc.y += 0.036734693f;
				DrawBouquetAiming(bouquet, drawLoc, 143f, AltitudeLayer.MetaOverlays);
			}
			else if (user.Rotation == Rot4.West) {
				Vector3 drawLoc = drawBouquetPos + new Vector3(-0.2f, 0.0f, -0.22f);
				drawLoc.y += 0.036734693f;
				DrawBouquetAiming(bouquet, drawLoc, 217f, AltitudeLayer.MetaOverlays);
			}
		}

		private void DrawBouquetAiming(Apparel bouquet, Vector3 drawLoc, float aimAngle, AltitudeLayer layer){
			// Worked angles: 143 lies in 20..160, so plane10 is used at 53 degrees. 217 lies in
			// 200..340, so the flipped plane is used at 217-90-180 = -53, which mirrors the west
			// pose.
			float angle = aimAngle - 90f;
			Mesh mesh;
			if (aimAngle > 20f && aimAngle < 160f){
				mesh = MeshPool.plane10;
			}
			else if (aimAngle > 200f && aimAngle < 340f){
				mesh = MeshPool.plane10Flip;
				angle -= 180f;
			}
			else{
				mesh = MeshPool.plane10;
			}
			angle %= 360f;
			// A stack-count graphic is resolved to its single-item variant so the drawn image does
			// not depend on stack size.
			Graphic_StackCount graphic_StackCount = bouquet.Graphic as Graphic_StackCount;
			Material material;
			if (graphic_StackCount != null){
				material = graphic_StackCount.SubGraphicForStackCount(1, bouquet.def).MatSingle;
			}
			else{
				material = bouquet.Graphic.MatSingle;
			}
			Graphics.DrawMesh(mesh, drawLoc, Quaternion.AngleAxis(angle, Vector3.up), material, 2);
		}
	}
}
