// One test source, built once against each game version; the mod is reached through its folder, as the game does.
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Xunit;

public class BouquetOfLoveTests
{
#if V1_0
    private const string Version = "1.0";
#else
    private const string Version = "1.4";
#endif
    private static readonly string[] Items = { "BoL_Flower", "BoL_SmallBouquet", "BoL_BigBouquet" };
    private readonly Map map = new Map();

    static BouquetOfLoveTests()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "About", "About.xml")))
        {
            root = Path.GetDirectoryName(root);
        }
        LoadedModManager.LoadMod(root, Version);
    }

    private static string JobOf(string item) => item.Replace("BoL_", "BoL_Jobs_Use");

    private static Command_Target Propose(Pawn pawn) => pawn.GetGizmos().OfType<Command_Target>().Single();

    private Pawn Spawn(int x, string item = null)
    {
        Pawn pawn = (Pawn)GenSpawn.Spawn(ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("Human")), new IntVec3(x, 0), map);
        if (item != null)
        {
            pawn.apparel.Wear((Apparel)ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed(item)));
        }
        return pawn;
    }

    // Orders the proposal to a target at x = 5 in the given relation, and ticks until the proposer is idle.
    private Pawn RunProposal(string item, PawnRelationDef relation, out Pawn target)
    {
        PlayLog.entries.Clear();
        Graphics.drawn.Clear();
        Messages.messages.Clear();
        Pawn proposer = Spawn(0, item);
        target = Spawn(5);
        if (relation != null)
        {
            target.AddDirectRelation(relation, proposer);
        }
        Propose(proposer).ProcessTarget(target);
        for (int tick = 0; proposer.CurJob != null && tick < 1000; tick++)
        {
            map.Tick();
        }
        return proposer;
    }

    [Fact]
    public void LoadingBindsTheJobDefsAndAppliesThePatches()
    {
        JobDef[] jobs = Items.Select(i => DefDatabase<JobDef>.GetNamed(JobOf(i))).ToArray();
        Assert.All(jobs, j => Assert.Equal("BouquetOfLove.BoL_JobDriver_UseBouquet", j.driverClass.FullName));
        Type defOf = jobs[0].driverClass.Assembly.GetType("BouquetOfLove.BoL_DefOf");
        Assert.Equal(jobs, Items.Select(i => (JobDef)defOf.GetField(JobOf(i)).GetValue(null)));
        string Postfix(Type type, string method) => Harmony.GetPatchInfo(AccessTools.Method(type, method)).Postfixes.Single().PatchMethod.DeclaringType.FullName;
        Assert.Equal("BouquetOfLove.Patch_RomanceAttempt_SuccessChance", Postfix(typeof(InteractionWorker_RomanceAttempt), "SuccessChance"));
        Assert.Equal("BouquetOfLove.Patch_MarriageProposal_AcceptanceChance", Postfix(typeof(InteractionWorker_MarriageProposal), "AcceptanceChance"));
#if V1_0
        Assert.Equal("BouquetOfLove.Patch_Pawn_GetGizmos", Postfix(typeof(Pawn), "GetGizmos"));
#endif
    }

    [Fact]
    public void AWornItemGivesOneProposeCommandWithItsIcon()
    {
        Command_Target command = Propose(Spawn(0, "BoL_SmallBouquet"));
        Assert.Equal(("Propose", LanguageDatabase.defaultLanguage.keyedReplacements["BoL_ProposeText"], "Things/BoL_SmallBouquet"), (command.defaultLabel, command.defaultDesc, command.icon.name));
        Assert.Empty(Spawn(1).GetGizmos());
    }

    [Fact]
    public void ALanguageWithoutTheKeysFallsBackToEnglish()
    {
        LanguageDatabase.activeLanguage = new LoadedLanguage { folderName = "Deutsch" };
        try
        {
            Assert.Equal("Propose", Propose(Spawn(0, "BoL_Flower")).defaultLabel);
        }
        finally
        {
            LanguageDatabase.activeLanguage = LanguageDatabase.defaultLanguage;
        }
    }

    [Fact]
    public void OnlyAwakeStandingHumanlikePawnsCanBeChosen()
    {
        TargetingParameters targeting = Propose(Spawn(0, "BoL_Flower")).targetingParams;
        Pawn standing = Spawn(1), downed = Spawn(2), asleep = Spawn(3), animal = Spawn(4), mechanoid = Spawn(5);
        downed.Downed = true;
        asleep.asleep = true;
        animal.def = new ThingDef { race = new RaceProperties() };
        mechanoid.def = new ThingDef { race = new RaceProperties { Humanlike = true, IsMechanoid = true } };
        Assert.Equal(new[] { true, false, false, false, false }, new[] { standing, downed, asleep, animal, mechanoid }.Select(p => targeting.CanTarget(new TargetInfo(p))));
    }

    [Fact]
    public void ChoosingATargetOrdersTheWornItemsJobUnlessTheTargetIsReserved()
    {
        Pawn target = null;
        foreach (string item in Items)
        {
            Pawn proposer = Spawn(0, item);
            target = Spawn(5);
            Assert.True(Propose(proposer).ProcessTarget(target));
            Assert.Equal((JobOf(item), target, proposer), (proposer.CurJobDef.defName, proposer.CurJob.targetA.Thing, proposer.CurJob.targetB.Thing));
        }
        Pawn rival = Spawn(1, "BoL_Flower");
        Propose(rival).ProcessTarget(target);
        Assert.Null(rival.CurJob);
    }

    [Fact]
    public void ABigBouquetToAStrangerIsARomanceAttemptWithItsBonusAndIsUsedUp()
    {
        Pawn proposer = RunProposal("BoL_BigBouquet", null, out Pawn target);
        var entry = Assert.Single(PlayLog.entries);
        Assert.Equal((InteractionDefOf.RomanceAttempt, proposer, target), (entry.def, entry.initiator, entry.recipient));
        Assert.Equal(InteractionWorker_RomanceAttempt.BaseSuccessChance + 0.15f, entry.chance, 5);
        Assert.Equal(180, Graphics.drawn.Count(d => d.material.mainTexture.name == "Things/BoL_BigBouquet" && d.mesh == MeshPool.plane10));
        Assert.Equal((Rot4.East, Rot4.West), (proposer.Rotation, target.Rotation));
        Assert.Null(target.CurJob);
        Assert.Empty(proposer.apparel.WornApparel);
    }

    [Fact]
    public void ToALoverItIsAMarriageProposal()
    {
        RunProposal("BoL_Flower", PawnRelationDefOf.Lover, out _);
        Assert.Equal(InteractionDefOf.MarriageProposal, Assert.Single(PlayLog.entries).def);
    }

    [Fact]
    public void ToAFianceItStopsWithTheAlreadyMarriedMessage()
    {
        Pawn proposer = RunProposal("BoL_Flower", PawnRelationDefOf.Fiance, out _);
        Assert.Equal(LanguageDatabase.defaultLanguage.keyedReplacements["BoL_AlreadyMaarried"], Assert.Single(Messages.messages));
        Assert.Empty(PlayLog.entries);
        Assert.Single(proposer.apparel.WornApparel);
    }

    [Fact]
    public void TheItemsJobAddsItsBonusToBothChances()
    {
        Pawn initiator = Spawn(0), recipient = Spawn(1);
        foreach ((string job, float bonus) in new[] { ("BoL_Jobs_UseFlower", 0f), ("BoL_Jobs_UseSmallBouquet", 0.07f), ("BoL_Jobs_UseBigBouquet", 0.15f), ("Wait", 0f), (null, 0f) })
        {
            initiator.jobs.curJob = job == null ? null : new Job(DefDatabase<JobDef>.GetNamed(job));
            Assert.Equal(InteractionWorker_RomanceAttempt.BaseSuccessChance + bonus, InteractionWorker_RomanceAttempt.SuccessChance(initiator, recipient), 5);
            Assert.Equal(Math.Min(1f, InteractionWorker_MarriageProposal.BaseAcceptanceChance + bonus), InteractionWorker_MarriageProposal.AcceptanceChance(initiator, recipient), 5);
        }
    }
}
