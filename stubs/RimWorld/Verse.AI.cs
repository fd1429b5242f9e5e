// Stand-in for RimWorld's Verse.AI namespace, not the game: jobs, their drivers and toils, reservations, run tick by tick.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse.AI
{
    public enum JobTag
    {
        NoTag
    }

    public enum TargetIndex
    {
        A,
        B
    }

    public enum PathEndMode
    {
        Touch
    }

    public enum ToilCompleteMode
    {
        Instant,
        Delay,
        Never
    }

    public class ReservationLayerDef : Def
    {
    }

    public class Job
    {
        public JobDef def;
        public LocalTargetInfo targetA;
        public LocalTargetInfo targetB;

        public Job(JobDef def, LocalTargetInfo targetA = null, LocalTargetInfo targetB = null)
        {
            this.def = def;
            this.targetA = targetA;
            this.targetB = targetB;
        }

        public LocalTargetInfo GetTarget(TargetIndex index) => index == TargetIndex.A ? targetA : targetB;

        public void Clear()
        {
            def = null;
            targetA = null;
            targetB = null;
        }
    }

    public static class JobMaker
    {
        public static Job MakeJob(JobDef def) => new Job(def);

        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) => new Job(def, targetA, targetB);
    }

    public class Toil
    {
        public Pawn actor;
        public Action initAction;
        public Action tickAction;
        public bool handlingFacing;
        public int defaultDuration;
        public ToilCompleteMode defaultCompleteMode;
    }

    public abstract class JobDriver
    {
        public Pawn pawn;
        public Job job;
        internal List<Func<bool>> failConditions = new List<Func<bool>>();
        private List<Toil> toils;
        private int curToilIndex = -1;
        private int ticksLeftThisToil;

        protected LocalTargetInfo TargetA => job.targetA;

        public abstract bool TryMakePreToilReservations(bool errorOnFailed);

        protected abstract IEnumerable<Toil> MakeNewToils();

        private bool Ended => pawn.jobs.curDriver != this;

        internal void Start()
        {
            toils = MakeNewToils().ToList();
            toils.ForEach(t => t.actor = pawn);
            ReadyForNextToil();
        }

        public void DriverTick()
        {
            if (failConditions.Any(failed => failed()))
            {
                pawn.jobs.StopAll();
                return;
            }
            Toil toil = toils[curToilIndex];
            toil.tickAction?.Invoke();
            if (!Ended && toil.defaultCompleteMode == ToilCompleteMode.Delay && --ticksLeftThisToil <= 0)
            {
                ReadyForNextToil();
            }
        }

        private void ReadyForNextToil()
        {
            while (!Ended)
            {
                if (++curToilIndex == toils.Count)
                {
                    pawn.jobs.StopAll();
                    return;
                }
                Toil toil = toils[curToilIndex];
                ticksLeftThisToil = toil.defaultDuration;
                toil.initAction?.Invoke();
                if (toil.defaultCompleteMode != ToilCompleteMode.Instant)
                {
                    return;
                }
            }
        }
    }

    public class JobDriver_Wait : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => true;

        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return new Toil { defaultCompleteMode = ToilCompleteMode.Never };
        }
    }

    public class Pawn_JobTracker(Pawn pawn)
    {
        public Job curJob;
        public JobDriver curDriver;

        public bool TryTakeOrderedJob(Job job, JobTag tag = JobTag.NoTag)
        {
            StopAll();
            JobDriver driver = (JobDriver)Activator.CreateInstance(job.def.driverClass);
            driver.pawn = pawn;
            driver.job = job;
            if (!driver.TryMakePreToilReservations(true))
            {
                return false;
            }
            curJob = job;
            curDriver = driver;
            Log.Message(pawn + " starts " + job.def + " (A: " + job.targetA?.Thing + ", B: " + job.targetB?.Thing + ")");
            driver.Start();
            return true;
        }

        public void StopAll(bool ifLayingKeepLaying = false)
        {
            curJob = null;
            curDriver = null;
            foreach (KeyValuePair<Thing, Pawn> reservation in pawn.Map.reservations)
            {
                if (reservation.Value == pawn)
                {
                    pawn.Map.reservations.Remove(reservation.Key);
                }
            }
        }
    }

    public static class ReservationUtility
    {
        public static bool Reserve(this Pawn pawn, LocalTargetInfo target, Job job, int maxPawns, int stackCount, ReservationLayerDef layer, bool errorOnFailed)
        {
            // This stub ignores maxPawns, stackCount and layer, so a thing holds a single
            // claimant. In the game, maxPawns above 1 lets several pawns reserve one thing.
            if (pawn.Map.reservations.TryGetValue(target.Thing, out Pawn claimant) && claimant != pawn)
            {
                if (errorOnFailed)
                {
                    Log.Error(pawn + " could not reserve " + target.Thing + ": reserved by " + claimant);
                }
                return false;
            }
            pawn.Map.reservations[target.Thing] = pawn;
            return true;
        }
    }

    public static class ToilFailConditions
    {
        public static JobDriver FailOnDespawnedNullOrForbidden(this JobDriver driver, TargetIndex index)
        {
            driver.failConditions.Add(() => driver.job.GetTarget(index)?.Thing is not { Spawned: true });
            return driver;
        }

        // Nothing burns in the stand-in, so there is no condition to add.
        public static JobDriver FailOnBurningImmobile(this JobDriver driver, TargetIndex index) => driver;
    }

    public static class Toils_Goto
    {
        // Stands beside the target on the side the pawn comes from, facing it: the stand-in has no pathing.
        public static Toil GotoThing(TargetIndex index, PathEndMode peMode)
        {
            // The toil keeps the default Instant mode, so in this stub the move takes no ticks. In
            // the game the pawn walks there over many ticks.
            Toil toil = new Toil();
            toil.initAction = delegate
            {
                Thing target = toil.actor.CurJob.GetTarget(index).Thing;
                int dx = toil.actor.Position.x - target.Position.x;
                int dz = toil.actor.Position.z - target.Position.z;
                toil.actor.Position = Math.Abs(dx) > Math.Abs(dz) ? new IntVec3(target.Position.x + Math.Sign(dx), target.Position.z) : new IntVec3(target.Position.x, target.Position.z + Math.Sign(dz));
                toil.actor.rotationTracker.FaceTarget(target);
            };
            return toil;
        }
    }

    public static class Toils_General
    {
        public static Toil Wait(int ticks, TargetIndex face)
        {
            Toil toil = new Toil { defaultDuration = ticks, defaultCompleteMode = ToilCompleteMode.Delay, handlingFacing = true };
            toil.tickAction = () => toil.actor.rotationTracker.FaceTarget(toil.actor.CurJob.GetTarget(face));
            return toil;
        }
    }
}
