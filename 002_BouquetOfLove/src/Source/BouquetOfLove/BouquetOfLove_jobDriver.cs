/*
 * Drives a pawn giving a worn bouquet or flower to another pawn, then turns the gift into a
 * romance attempt or a marriage proposal. Target A is the recipient and target B is the giver, as
 * the gizmo patch builds the job. The toils run in order: stop if the pair is already engaged or
 * married, hold the recipient in place facing the giver, walk up, pause, hold out the gift for 180
 * ticks while drawing it, then interact and consume the gift. The worn gift is looked up once when
 * the toils are built, and the drawing and consuming toils share it through closures.
 */
using Verse;
using Verse.AI;
using System.Collections.Generic;
using RimWorld;
using UnityEngine;

namespace BouquetOfLove
{
    public class BoL_JobDriver_UseBouquet : JobDriver
    {
        protected Debug m_debug
        {
            get
            {
                return Debug.GetInstance();
            }
        }

        protected CommonFunc m_func
        {
            get
            {
                return CommonFunc.GetInstance();
            }
        }

        /// <summary>
        /// Recipient; the cast assumes target A is a pawn, which the gizmo's target validator
        /// requires.
        /// </summary>
        private Pawn target
        {
            get
            {
                return (Pawn)this.job.targetA.Thing;
            }
        }

        /// <summary>
        /// Reserves the recipient for one pawn so no other job claims it during the gift; fails
        /// when target A is unset or the reservation is refused.
        /// </summary>
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            if (this.job.targetA != null)
            {
                if (this.pawn.Reserve(this.job.targetA, this.job, 1, -1, null, errorOnFailed))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            // 이미 약혼 또는 결혼한 상대면 중단
            yield return new Toil
            {
                initAction = delegate
                {
                    // Any fiance or spouse relation ends the giver's jobs, so the gift is not used
                    // and no proposal is made.
                    foreach (var relation in this.pawn.GetRelations(target))
                    {
                        if(relation == PawnRelationDefOf.Fiance || relation == PawnRelationDefOf.Spouse)
                        {
                            Messages.Message(m_func.BoL_TryTranslate("BoL_AlreadyMaarried"), MessageTypeDefOf.NeutralEvent, false);
                            pawn.jobs.StopAll(false);
                        }
                    }
                }
            };

            // The first worn apparel whose defName starts with "BoL_" is the gift drawn in hand
            // and destroyed at the end; it stays null if none is worn.
            Apparel bufApparel = null;
            foreach (var wear in this.pawn.apparel.WornApparel)
            {
                if (wear.def.defName.IndexOf("BoL_") == 0)
                {
                    bufApparel = wear;
                    break;
                }
            }

            // 타겟에 고정
            this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
            // Together with the line above, this ends the job if the recipient despawns, is null
            // or forbidden, is burning, or cannot move.
            this.FailOnBurningImmobile(TargetIndex.A);
            yield return new Toil
            {
                initAction = delegate
                {
                    // The recipient turns to the giver (target B) and takes an ordered Wait job,
                    // so it stays put until the last toil stops its jobs.
                    target.rotationTracker.FaceTarget(job.GetTarget(TargetIndex.B));
                    Job waitJob = new Job(JobDefOf.Wait);
                    target.jobs.TryTakeOrderedJob(waitJob);
                },
                defaultCompleteMode = ToilCompleteMode.Delay
            };

            // 이동
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);

            // 잠시 대기
            yield return Toils_General.Wait(1, TargetIndex.A);

            // 선물주기
            yield return new Toil
            {
                tickAction = delegate
                {
                    target.rotationTracker.FaceTarget(job.GetTarget(TargetIndex.B));
                    // Runs on every tick of the 180-tick toil, so the gift is redrawn by the giver
                    // for about three seconds at normal game speed.
                    DrawBouquet(pawn, bufApparel);
                },
                handlingFacing = true,
                defaultDuration = 180,
                defaultCompleteMode = ToilCompleteMode.Delay
            };
            
            yield return new Toil
            {
                initAction = delegate
                {
                    // Lover leads to a marriage proposal, fiance or spouse leads to no
                    // interaction, and any other relation or none leads to a romance attempt. The
                    // first matching relation ends the scan.
                    bool isPartner = false;

                    foreach(var relation in this.pawn.GetRelations(target))
                    {
                        m_debug.Print("relation : " + relation.defName);
                        if(relation == PawnRelationDefOf.Lover)
                        {
                            // The interaction runs while this gift job is current, so the chance
                            // postfixes in the patch file add the gift's bonus.
                            pawn.interactions.TryInteractWith(target, InteractionDefOf.MarriageProposal);
                            isPartner = true;
                            break;
                        }
                        else if (relation == PawnRelationDefOf.Fiance)
                        {
                            isPartner = true;
                            break;
                        }
                        else if (relation == PawnRelationDefOf.Spouse)
                        {
                            isPartner = true;
                            break;
                        }
                    }

                    if (isPartner == false)
                    {
                        pawn.interactions.TryInteractWith(target, InteractionDefOf.RomanceAttempt);
                    }

                    // Releases the recipient from its ordered Wait job.
                    target.jobs.StopAll(false);

                    if (bufApparel != null)
                    {
                        // Consumes the gift; Vanish removes it without leaving anything behind.
                        bufApparel.Destroy(DestroyMode.Vanish);
                    }
                }
            };
        }

        private void DrawBouquet(Pawn user, Apparel bouquet)
        {
            // Each facing uses its own offset from the giver's centre and its own aim angle.
            Vector3 drawBouquetPos = user.TrueCenter();

            if (user.Rotation == Rot4.South)
            {
                Vector3 drawLoc = drawBouquetPos + new Vector3(0f, 0f, -0.22f);
                // The y bump raises the gift's draw altitude above the pawn; north-facing adds
                // none.
                drawLoc.y += 0.036734693f;
                DrawBouquetAiming(bouquet, drawLoc, 143f, AltitudeLayer.MetaOverlays);
            }
            else if (user.Rotation == Rot4.North)
            {
                Vector3 drawLoc = drawBouquetPos + new Vector3(0f, 0f, -0.11f);
                drawLoc.y += 0f;
                DrawBouquetAiming(bouquet, drawLoc, 143f, AltitudeLayer.MapDataOverlay);
            }
            else if (user.Rotation == Rot4.East)
            {
                Vector3 drawLoc = drawBouquetPos + new Vector3(0.2f, 0f, -0.22f);
                drawLoc.y += 0.036734693f;
                DrawBouquetAiming(bouquet, drawLoc, 143f, AltitudeLayer.MetaOverlays);
            }
            else if (user.Rotation == Rot4.West)
            {
                Vector3 drawLoc = drawBouquetPos + new Vector3(-0.2f, 0f, -0.22f);
                drawLoc.y += 0.036734693f;
                // 217 is east's 143 mirrored about 180, so the flipped mesh shows the same pose
                // facing left.
                DrawBouquetAiming(bouquet, drawLoc, 217f, AltitudeLayer.MetaOverlays);
            }
            else
            {
                return;
            }
        }

        private void DrawBouquetAiming(Apparel bouquet, Vector3 drawLoc, float aimAngle, AltitudeLayer layer)
        {
            // Worked for east: 143 − 90 = 53 degrees on the plain mesh. For west: 217 lies between
            // 200 and 340, so the flipped mesh is used and 127 − 180 gives −53, the mirrored
            // rotation. Angles outside both ranges use the plain mesh.
            float angle = aimAngle - 90f;
            Mesh mesh;
            if (aimAngle > 20 && aimAngle < 160)
            {
                mesh = MeshPool.plane10;
            }
            else if (aimAngle > 200 && aimAngle < 340)
            {
                mesh = MeshPool.plane10Flip;
                angle -= 180f;
            }
            else
            {
                mesh = MeshPool.plane10;
            }

            // The C# remainder keeps the sign, so a negative angle such as −53 stays negative,
            // which Quaternion.AngleAxis accepts.
            angle %= 360;
            // Stack-count graphics are reduced to their single-item sub-graphic, so one gift is
            // drawn whatever the stack.
            Graphic_StackCount graphicStackCount = bouquet.Graphic as Graphic_StackCount;
            Material material;
            if (graphicStackCount != null)
            {
                material = graphicStackCount.SubGraphicForStackCount(1, bouquet.def).MatSingle;
            }
            else
            {
                material = bouquet.Graphic.MatSingle;
            }
            // The rotation is about the vertical axis because the map is drawn on the XZ plane; 2
            // is the Unity layer passed to DrawMesh.
            Graphics.DrawMesh(mesh, drawLoc, Quaternion.AngleAxis(angle, Vector3.up), material, 2);
        }
    }
}
