// The game's part and a player's, for the game version on the command line: dotnet run --project example -- 1.4 (or -- 1.0)
using System;
using System.IO;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

string version = args.Length > 0 ? args[0] : "1.4";
string root = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(root, "About", "About.xml")))
{
    root = Path.GetDirectoryName(root);
}
// Must run before any DefDatabase lookup: it reads the defs, the languages and this version's
// assemblies, fills the DefOf fields and runs the startup static constructors.
LoadedModManager.LoadMod(root, version);
Console.WriteLine("Loaded " + LoadedModManager.name + " for RimWorld " + version);
foreach (JobDef def in DefDatabase<JobDef>.AllDefs.Where(d => d.defName.StartsWith("BoL_")))
{
    Console.WriteLine("  JobDef " + def + ": driver " + def.driverClass);
}
foreach (ThingDef def in DefDatabase<ThingDef>.AllDefs.Where(d => d.defName.StartsWith("BoL_")))
{
    // Each BoL_ thing def is expected to list at least one comp, because comps[0] throws on an
    // empty list.
    Console.WriteLine("  " + def.thingClass.Name + " " + def + ": comp " + def.comps[0].GetType());
}
Console.WriteLine("  started " + string.Join(", ", LoadedModManager.startedClasses));

// A fixed seed makes the Rand.Chance draws the same on every run, and so also whether each
// interaction succeeds.
Rand.Seed = 1;
Map map = new Map();
Pawn Spawn(string name, int x, int z)
{
    Pawn pawn = (Pawn)ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("Human"));
    pawn.label = name;
    GenSpawn.Spawn(pawn, new IntVec3(x, z), map);
    return pawn;
}
Pawn gus = Spawn("Gus", 2, 2);
gus.Downed = true;
// There are three proposer, item and target cases. Bob is a stranger to Alice, Dave is Carol's
// lover (next line) and Frank is Erin's fiancé (the line after). Each item therefore meets a
// different starting relation.
var proposals = new[] { (Spawn("Alice", 0, 0), "BoL_BigBouquet", Spawn("Bob", 5, 0)), (Spawn("Carol", 0, 10), "BoL_SmallBouquet", Spawn("Dave", 0, 6)), (Spawn("Erin", 8, 8), "BoL_Flower", Spawn("Frank", 8, 12)) };
proposals[1].Item3.AddDirectRelation(PawnRelationDefOf.Lover, proposals[1].Item1);
proposals[2].Item3.AddDirectRelation(PawnRelationDefOf.Fiance, proposals[2].Item1);

Console.WriteLine();
foreach ((Pawn proposer, string item, Pawn target) in proposals)
{
    proposer.apparel.Wear((Apparel)ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed(item)));
    foreach (Command_Target command in proposer.GetGizmos().OfType<Command_Target>())
    {
        Console.WriteLine(proposer + " wears " + item + ": command \"" + command.defaultLabel + "\" (" + command.defaultDesc + "), icon " + command.icon.name);
        // Gus is downed and goes first, to show whether the command's targeting parameters accept
        // a downed pawn. A false result means the action never ran.
        Console.WriteLine("  choosing " + gus + " (downed): " + (command.ProcessTarget(gus) ? "ordered" : "refused"));
        Console.WriteLine("  choosing " + target + " (" + string.Join(", ", target.GetRelations(proposer).Select(r => r.defName).DefaultIfEmpty("stranger")) + "):");
        command.ProcessTarget(target);
    }
}

int ticks = 0;
// Ticks until no pawn has a job. The cap of 1000 stops the loop when a job's toil never completes.
while (map.pawns.Any(p => p.CurJob != null) && ticks < 1000)
{
    map.Tick();
    ticks++;
}
Console.WriteLine();
Console.WriteLine("All jobs ended after " + ticks + " ticks");
foreach ((Pawn proposer, string item, Pawn target) in proposals)
{
    // Graphics.drawn holds every DrawMesh call of the whole run. Draws are matched to this item by
    // the texture name "Things/" plus its defName.
    var draws = Graphics.drawn.Where(d => d.material.mainTexture.name == "Things/" + item).ToList();
    Console.WriteLine(proposer + " at " + proposer.Position + " facing " + proposer.Rotation + ", " + target + " at " + target.Position + " facing " + target.Rotation);
    Console.WriteLine("  " + item + " drawn " + draws.Count + " times" + string.Concat(draws.Take(1).Select(d => " with " + d.material.mainTexture.name + " on " + d.mesh.name)));
    foreach (var entry in PlayLog.entries.Where(e => e.initiator == proposer))
    {
        Console.WriteLine("  " + entry.def + " to " + entry.recipient + ": chance " + entry.chance.ToString("0.00") + ", " + (entry.success ? "success" : "failure"));
    }
    // Each proposer wears only this one item, and a worn item that is destroyed removes itself
    // from WornApparel. So an empty list reads as used up.
    Console.WriteLine("  relation now: " + string.Join(", ", proposer.GetRelations(target).Select(r => r.defName).DefaultIfEmpty("none")) + "; " + item + (proposer.apparel.WornApparel.Count == 0 ? " used up" : " still worn"));
}
