// Stand-in for RimWorld's mod loading, not the game: loads one mod folder for a game version in the game's order, beside the game's own few defs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using Verse.AI;

namespace Verse
{
    public static class LoadedModManager
    {
        public static string rootDir;
        public static string name;
        public static List<Type> startedClasses = new List<Type>();
        public static List<Def> defs = new List<Def>
        {
            new JobDef { defName = "Wait", driverClass = typeof(JobDriver_Wait) },
            new PawnRelationDef { defName = "Lover" },
            new PawnRelationDef { defName = "Fiance" },
            new PawnRelationDef { defName = "Spouse" },
            new InteractionDef { defName = "RomanceAttempt", workerClass = typeof(InteractionWorker_RomanceAttempt) },
            new InteractionDef { defName = "MarriageProposal", workerClass = typeof(InteractionWorker_MarriageProposal) },
            new MessageTypeDef { defName = "NeutralEvent" },
            new ThingDef { defName = "Human", thingClass = typeof(Pawn), race = new RaceProperties { Humanlike = true } }
        };

        public static void LoadMod(string rootDir, string version)
        {
            LoadedModManager.rootDir = rootDir;
            name = XDocument.Load(Path.Combine(rootDir, "About", "About.xml")).Root.Element("name").Value;
            List<Assembly> assemblies = Directory.GetFiles(Path.Combine(rootDir, version, "Assemblies"), "*.dll").Select(Assembly.LoadFrom).ToList();
            foreach (string file in Directory.GetFiles(Path.Combine(rootDir, "Defs"), "*.xml", SearchOption.AllDirectories))
            {
                // Each root child becomes one def on its own, and Abstract and ParentName
                // attributes are ignored in this stub. RimWorld instead merges a def with its
                // parent.
                defs.AddRange(XDocument.Load(file).Root.Elements().Select(e => (Def)Read(e, FindType(e.Name.LocalName))));
            }
            foreach (string folder in Directory.GetDirectories(Path.Combine(rootDir, "Languages")))
            {
                LoadedLanguage language = new LoadedLanguage { folderName = Path.GetFileName(folder) };
                foreach (XElement key in Directory.GetFiles(Path.Combine(folder, "Keyed"), "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements()))
                {
                    language.keyedReplacements[key.Name.LocalName] = key.Value;
                }
                LanguageDatabase.languages.Add(language);
            }
            // This stub always makes English active. The game uses the language chosen in the
            // player's settings.
            LanguageDatabase.defaultLanguage = LanguageDatabase.activeLanguage = LanguageDatabase.languages.First(l => l.folderName == "English");
            List<Type> types = assemblies.Prepend(typeof(Def).Assembly).SelectMany(a => a.GetTypes()).ToList();
            foreach (FieldInfo field in types.Where(t => t.IsDefined(typeof(DefOf))).SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)))
            {
                // Here a DefOf field with no matching def throws. The game logs an error and
                // leaves the field null.
                field.SetValue(null, defs.First(d => field.FieldType.IsInstanceOfType(d) && d.defName == field.Name));
            }
            foreach (Type type in types.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup)) && t.TypeInitializer != null))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                startedClasses.Add(type);
            }
        }

        private static Type FindType(string typeName) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName) ?? a.GetType("Verse." + typeName) ?? a.GetType("RimWorld." + typeName)).First(t => t != null);

        // Element name = type, child elements = fields, <li> = list items, Class="..." = the item's type.
        private static object Read(XElement element, Type type)
        {
            type = element.Attribute("Class") is XAttribute typeName ? FindType(typeName.Value) : type;
            if (type == typeof(Type))
            {
                return FindType(element.Value);
            }
            if (type == typeof(string))
            {
                return element.Value;
            }
            object result = Activator.CreateInstance(type);
            foreach (XElement child in element.Elements())
            {
                if (result is IList list)
                {
                    list.Add(Read(child, type.GetGenericArguments()[0]));
                }
                else
                {
                    FieldInfo field = type.GetField(child.Name.LocalName);
                    field.SetValue(result, Read(child, field.FieldType));
                }
            }
            return result;
        }
    }
}
