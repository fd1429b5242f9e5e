/*
 * Defines the comp carried by wearable gift items. Its properties hold the propose command's icon
 * path, and the gizmo patch offers the command only when the first worn "BoL_" item has this comp.
 */
using UnityEngine;
using Verse;
using RimWorld;

namespace BouquetOfLove
{
    public class BoL_CompProperties_UseBouquet : CompProperties
    {
        public BoL_CompProperties_UseBouquet()
        {
            this.compClass = typeof(BoL_Comp_UseBouquet);
        }

        /// <summary>
        /// Resource path of the propose command's icon, loaded through ContentFinder in the gizmo
        /// patch.
        /// </summary>
        public string texPath = "";
    }

    [StaticConstructorOnStartup]
    public class BoL_Comp_UseBouquet : ThingComp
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

        public BoL_CompProperties_UseBouquet Props
        {
            get
            {
                return (BoL_CompProperties_UseBouquet)this.props;
            }
        }

    }
}
