// Stand-in for RimWorld's RimWorld namespace, not the game: apparel, relations, interactions with their chances, messages, targeting, the game's DefOf classes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Verse;
using Verse.AI;

namespace RimWorld
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefOf : Attribute
    {
    }

    [DefOf]
    public static class JobDefOf
    {
        public static JobDef Wait;
    }

    [DefOf]
    public static class PawnRelationDefOf
    {
        public static PawnRelationDef Lover;
        public static PawnRelationDef Fiance;
        public static PawnRelationDef Spouse;
    }

    [DefOf]
    public static class InteractionDefOf
    {
        public static InteractionDef RomanceAttempt;
        public static InteractionDef MarriageProposal;
    }

    [DefOf]
    public static class MessageTypeDefOf
    {
        public static MessageTypeDef NeutralEvent;
    }

    public class PawnRelationDef : Def
    {
    }

    public class InteractionDef : Def
    {
        public Type workerClass;
    }

    public class Apparel : ThingWithComps
    {
        public Pawn Wearer;

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            Wearer?.apparel.WornApparel.Remove(this);
            Wearer = null;
            base.Destroy(mode);
        }
    }

    public class Pawn_ApparelTracker(Pawn pawn)
    {
        public List<Apparel> WornApparel = new List<Apparel>();

        public void Wear(Apparel apparel)
        {
            // This stub adds the item beside whatever is already worn. The game first removes worn
            // apparel that conflicts with it.
            WornApparel.Add(apparel);
            apparel.Wearer = pawn;
        }
    }

    public static class RestUtility
    {
        public static bool Awake(Pawn pawn) => !pawn.asleep;
    }

    public class TargetingParameters
    {
        public bool canTargetPawns;
        public bool canTargetBuildings;
        public bool canTargetItems;
        public bool mapObjectTargetsMustBeAutoAttackable;
        public Predicate<TargetInfo> validator;

        // The stand-in has no buildings: a target is a pawn or an item.
        public bool CanTarget(TargetInfo target) => (target.Thing is Pawn ? canTargetPawns : canTargetItems) && (validator == null || validator(target));
    }

    public static class Messages
    {
        public static List<string> messages = new List<string>();

        public static void Message(string text, MessageTypeDef def, bool historical = true)
        {
            messages.Add(text);
            Console.WriteLine("Message (" + def + "): " + text);
        }
    }

    public static class PlayLog
    {
        public static List<(InteractionDef def, Pawn initiator, Pawn recipient, float chance, bool success)> entries = new List<(InteractionDef def, Pawn initiator, Pawn recipient, float chance, bool success)>();
    }

    public class Pawn_InteractionsTracker(Pawn pawn)
    {
        public bool TryInteractWith(Pawn recipient, InteractionDef intDef)
        {
            InteractionWorker worker = (InteractionWorker)Activator.CreateInstance(intDef.workerClass);
            float chance = worker.Chance(pawn, recipient);
            bool success = Rand.Chance(chance);
            if (success)
            {
                worker.Succeeded(pawn, recipient);
            }
            PlayLog.entries.Add((intDef, pawn, recipient, chance, success));
            Log.Message(intDef + ": " + pawn + " to " + recipient + ", chance " + chance.ToString("0.00") + ", " + (success ? "success" : "failure"));
            // This stub returns true for any pair. The game returns false when the two pawns
            // cannot interact now.
            return true;
        }
    }

    public abstract class InteractionWorker
    {
        public abstract float Chance(Pawn initiator, Pawn recipient);

        public abstract void Succeeded(Pawn initiator, Pawn recipient);
    }

    public class InteractionWorker_RomanceAttempt : InteractionWorker
    {
        public const float BaseSuccessChance = 0.5f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float SuccessChance(Pawn initiator, Pawn recipient) => BaseSuccessChance;

        public override float Chance(Pawn initiator, Pawn recipient) => SuccessChance(initiator, recipient);

        public override void Succeeded(Pawn initiator, Pawn recipient) => initiator.AddDirectRelation(PawnRelationDefOf.Lover, recipient);
    }

    public class InteractionWorker_MarriageProposal : InteractionWorker
    {
        public const float BaseAcceptanceChance = 0.9f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float AcceptanceChance(Pawn initiator, Pawn recipient) => BaseAcceptanceChance;

        public override float Chance(Pawn initiator, Pawn recipient) => AcceptanceChance(initiator, recipient);

        public override void Succeeded(Pawn initiator, Pawn recipient)
        {
            initiator.RemoveDirectRelation(PawnRelationDefOf.Lover, recipient);
            initiator.AddDirectRelation(PawnRelationDefOf.Fiance, recipient);
        }
    }
}
