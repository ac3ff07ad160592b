/*
 * Keeps one AssemblyMetaDataCache per assembly: CCCheck creates the dictionary on first use,
 * builds a cache on first request for an assembly and afterwards returns the stored one.
 */
using System.Collections.Generic;
using System.Reflection;

public class Globals {
    internal static Dictionary<Assembly, AssemblyMetaDataCache> createdCaches;
    public static AssemblyMetaDataCache CCCheck(Assembly ass) {
        AssemblyMetaDataCache ac = null;

        if (null == createdCaches) createdCaches = new Dictionary<Assembly, AssemblyMetaDataCache>();

        if (!createdCaches.TryGetValue(ass, out ac)) {
            ac = new AssemblyMetaDataCache(ass);
            createdCaches.Add(ass, ac);
        }
        return ac;
    }
}
