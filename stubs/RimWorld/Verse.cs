// Stand-in for RimWorld's Verse namespace, not the game: defs, things, pawns, commands, text and content, doing only what the mod, the example and the tests need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute
    {
    }

    public class Def
    {
        public string defName;

        public override string ToString() => defName;
    }

    public static class DefDatabase<T> where T : Def
    {
        public static IEnumerable<T> AllDefs => LoadedModManager.defs.OfType<T>();

        /// <summary>
        /// A name with no def throws here. The game's GetNamed logs an error and returns null.
        /// </summary>
        public static T GetNamed(string defName) => AllDefs.First(d => d.defName == defName);
    }

    public class ThingDef : Def
    {
        public Type thingClass = typeof(ThingWithComps);
        public GraphicData graphicData;
        public List<CompProperties> comps = new List<CompProperties>();
        public RaceProperties race;
    }

    public class RaceProperties
    {
        public bool Humanlike;
        public bool IsMechanoid;
    }

    public class JobDef : Def
    {
        public Type driverClass;
    }

    public class MessageTypeDef : Def
    {
    }

    public class GraphicData
    {
        public string texPath;
        private Graphic graphic;

        public Graphic Graphic => graphic ??= new Graphic { MatSingle = new Material(ContentFinder<Texture2D>.Get(texPath)) };
    }

    public class Graphic
    {
        public Material MatSingle;
    }

    // Only a plain Graphic is ever made here: with one texture, every stack count has the same graphic.
    public class Graphic_StackCount : Graphic
    {
        public Graphic SubGraphicForStackCount(int stackCount, ThingDef def) => this;
    }

    public class CompProperties
    {
        public Type compClass = typeof(ThingComp);
    }

    public class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;

        public virtual IEnumerable<Gizmo> CompGetWornGizmosExtra() => Enumerable.Empty<Gizmo>();
    }

    public record struct IntVec3(int x, int z);

    public enum Rot4
    {
        North,
        East,
        South,
        West
    }

    public enum AltitudeLayer
    {
        MapDataOverlay = 13,
        MetaOverlays = 18
    }

    public static class MeshPool
    {
        public static readonly Mesh plane10 = new Mesh("plane10");
        public static readonly Mesh plane10Flip = new Mesh("plane10Flip");
    }

    public enum DestroyMode
    {
        Vanish
    }

    public static class ThingMaker
    {
        public static Thing MakeThing(ThingDef def)
        {
            Thing thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            if (thing is ThingWithComps withComps)
            {
                foreach (CompProperties props in def.comps)
                {
                    ThingComp comp = (ThingComp)Activator.CreateInstance(props.compClass);
                    comp.parent = withComps;
                    comp.props = props;
                    withComps.comps.Add(comp);
                }
            }
            return thing;
        }
    }

    public class Thing
    {
        public ThingDef def;
        public string label;
        public IntVec3 Position;
        public Rot4 Rotation;
        public Map Map;

        public bool Spawned => Map != null;

        public Graphic Graphic => def.graphicData.Graphic;

        public Vector3 TrueCenter() => new Vector3(Position.x + 0.5f, 0f, Position.z + 0.5f);

        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            Map?.pawns.Remove(this as Pawn);
            Map = null;
        }

        public override string ToString() => label ?? def.defName;
    }

    public class ThingWithComps : Thing
    {
        public List<ThingComp> comps = new List<ThingComp>();

        public T GetComp<T>() where T : ThingComp => comps.OfType<T>().FirstOrDefault();
    }

    public class Pawn : ThingWithComps
    {
        public bool Downed;
        public bool asleep;
        public Pawn_JobTracker jobs;
        public Pawn_ApparelTracker apparel;
        public Pawn_InteractionsTracker interactions;
        public Pawn_RotationTracker rotationTracker;
        private readonly List<(PawnRelationDef def, Pawn other)> relations = new List<(PawnRelationDef def, Pawn other)>();

        public Pawn()
        {
            jobs = new Pawn_JobTracker(this);
            apparel = new Pawn_ApparelTracker(this);
            interactions = new Pawn_InteractionsTracker(this);
            rotationTracker = new Pawn_RotationTracker(this);
        }

        public RaceProperties RaceProps => def.race;

        public Job CurJob => jobs.curJob;

        public JobDef CurJobDef => CurJob?.def;

        public IEnumerable<PawnRelationDef> GetRelations(Pawn other) => relations.Where(r => r.other == other).Select(r => r.def).ToList();

        /// <summary>
        /// This stub adds the pair again even when it already exists. The game warns and leaves the
        /// relations unchanged.
        /// </summary>
        public void AddDirectRelation(PawnRelationDef def, Pawn other)
        {
            relations.Add((def, other));
            other.relations.Add((def, this));
        }

        public void RemoveDirectRelation(PawnRelationDef def, Pawn other)
        {
            relations.Remove((def, other));
            other.relations.Remove((def, this));
        }

        /// <summary>
        /// This stub yields only the gizmos of the worn apparel's comps. The game also adds the
        /// pawn's own gizmos and those of its other trackers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Gizmo> GetGizmos() => apparel.WornApparel.SelectMany(a => a.comps).SelectMany(c => c.CompGetWornGizmosExtra());
    }

    public class Pawn_RotationTracker(Pawn pawn)
    {
        public void FaceTarget(LocalTargetInfo target)
        {
            int dx = target.Thing.Position.x - pawn.Position.x;
            int dz = target.Thing.Position.z - pawn.Position.z;
            pawn.Rotation = Math.Abs(dx) > Math.Abs(dz) ? (dx > 0 ? Rot4.East : Rot4.West) : (dz > 0 ? Rot4.North : Rot4.South);
        }
    }

    public class Map
    {
        public List<Pawn> pawns = new List<Pawn>();
        public Dictionary<Thing, Pawn> reservations = new Dictionary<Thing, Pawn>();

        public void Tick()
        {
            foreach (Pawn pawn in pawns.ToList())
            {
                pawn.jobs.curDriver?.DriverTick();
            }
        }
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing thing, IntVec3 loc, Map map)
        {
            thing.Position = loc;
            thing.Map = map;
            if (thing is Pawn pawn)
            {
                map.pawns.Add(pawn);
            }
            return thing;
        }
    }

    public class TargetInfo(Thing thing)
    {
        public Thing Thing => thing;
    }

    /// <summary>
    /// This stub makes LocalTargetInfo (like TargetInfo) a class, so an absent target is null. In
    /// the game both are structs, and an absent target is LocalTargetInfo.Invalid.
    /// </summary>
    public class LocalTargetInfo(Thing thing)
    {
        public Thing Thing => thing;

        public Pawn Pawn => thing as Pawn;

        public static implicit operator LocalTargetInfo(Thing thing) => new LocalTargetInfo(thing);
    }

    public class Gizmo
    {
    }

    public class Command_Target : Gizmo
    {
        public string defaultLabel;
        public string defaultDesc;
        public Texture2D icon;
        public TargetingParameters targetingParams;
        // Action<LocalTargetInfo> in 1.4, Action<Thing> in 1.0.
        public Delegate action;

        // What the player's click on a target does: a target that the parameters refuse is not handed on.
        public bool ProcessTarget(Thing target)
        {
            if (!targetingParams.CanTarget(new TargetInfo(target)))
            {
                return false;
            }
            if (action is Action<Thing> thingAction)
            {
                thingAction(target);
            }
            else
            {
                ((Action<LocalTargetInfo>)action)(target);
            }
            return true;
        }
    }

    public static class ContentFinder<T> where T : class
    {
        public static T Get(string itemPath, bool reportFailure = true)
        {
            // This stub looks only for a .png in the loaded mod's Textures folder. The game
            // searches the content of every active mod and of the game itself.
            if (File.Exists(Path.Combine(LoadedModManager.rootDir, "Textures", itemPath + ".png")))
            {
                return new Texture2D(itemPath) as T;
            }
            if (reportFailure)
            {
                Log.Error("Could not load " + typeof(T).Name + " at " + itemPath);
            }
            return null;
        }
    }

    public static class Log
    {
        public static List<string> messages = new List<string>();

        public static void Message(string text) => Print(text);

        public static void Error(string text) => Print("Error: " + text);

        private static void Print(string text)
        {
            messages.Add(text);
            Console.WriteLine(text);
        }
    }

    public static class Rand
    {
        private static Random random = new Random();

        public static int Seed
        {
            set => random = new Random(value);
        }

        public static bool Chance(float chance) => random.NextDouble() < chance;
    }

    public readonly record struct TaggedString(string RawText)
    {
        public static implicit operator string(TaggedString text) => text.RawText;

        public static implicit operator TaggedString(string text) => new TaggedString(text);
    }

    public class LoadedLanguage
    {
        public string folderName;
        public Dictionary<string, string> keyedReplacements = new Dictionary<string, string>();

        public bool TryGetTextFromKey(string key, out string text) => keyedReplacements.TryGetValue(key, out text);

        public bool TryGetTextFromKey(string key, out TaggedString text)
        {
            bool found = TryGetTextFromKey(key, out string raw);
            text = raw;
            return found;
        }
    }

    public static class LanguageDatabase
    {
        public static List<LoadedLanguage> languages = new List<LoadedLanguage>();
        public static LoadedLanguage defaultLanguage;
        public static LoadedLanguage activeLanguage;
    }

    public static class Translator
    {
        public static bool TryTranslate(string key, out string text) => LanguageDatabase.activeLanguage.TryGetTextFromKey(key, out text);

        public static bool TryTranslate(string key, out TaggedString text) => LanguageDatabase.activeLanguage.TryGetTextFromKey(key, out text);
    }
}
