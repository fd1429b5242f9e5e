// Stand-in for Harmony 1.x, which no registry serves: the few members that the 1.0 build calls, handing on to Lib.Harmony 2.4.3.
using System;

namespace Harmony
{
    public class HarmonyInstance : HarmonyLib.Harmony
    {
        private HarmonyInstance(string id) : base(id)
        {
        }

        public static HarmonyInstance Create(string id) => new HarmonyInstance(id);
    }

    // Lib.Harmony finds patch attributes by their base type HarmonyLib.HarmonyAttribute and reads their info.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class HarmonyPatch : HarmonyLib.HarmonyAttribute
    {
        public HarmonyPatch(Type declaringType) => info.declaringType = declaringType;

        public HarmonyPatch(string methodName) => info.methodName = methodName;
    }
}
