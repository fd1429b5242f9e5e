/*
 * Job defs filled in by name at startup through the DefOf attribute.
 */
using RimWorld;
using Verse;

namespace BouquetOfLove
{
    [DefOf]
    public class BoL_DefOf
    {
        public static JobDef BoL_Jobs_UseBigBouquet;
        public static JobDef BoL_Jobs_UseSmallBouquet;
        public static JobDef BoL_Jobs_UseFlower;
    }
}
