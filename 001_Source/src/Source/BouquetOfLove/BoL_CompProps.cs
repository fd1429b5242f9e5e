/*
 * Comp properties that hold the gizmo icon path and bind the bouquet comp class.
 */
using RimWorld;
using Verse;

namespace BouquetOfLove
{
    public class BoL_CompProperties_UseBouquet : CompProperties
    {	
    	public string texPath = "";
    	public BoL_CompProperties_UseBouquet() {
    	    compClass = typeof(BoL_Comp_UseBouquet);
    	}
    }
}
