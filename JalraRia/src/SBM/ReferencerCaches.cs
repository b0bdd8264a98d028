using System;
using System.Collections.Generic;

namespace SBM
{
    // The sound bank miner's referencer caches. Their state is kept by the cache's address in
    // ReferencerIndex, so the memory the miner gets for each holds nothing.
    internal struct CharacterReferencerCacheBase
    {
    }

    internal struct CharacterReferencerCache
    {
    }

    internal struct ParticleReferencerCacheBase
    {
    }

    internal struct ParticleReferencerCache
    {
    }

    /// <summary>
    /// Reverse-reference indexes over the objects of the world's levels: for each object of a
    /// class (character templates, particle systems), the level objects that reference it.
    /// </summary>
    internal static unsafe class ReferencerIndex
    {
        static readonly Dictionary<IntPtr, Dictionary<IntPtr, List<IntPtr>>> s_indexes = new Dictionary<IntPtr, Dictionary<IntPtr, List<IntPtr>>>();

        /// <summary>
        /// Scans every object of every level of the world once; a primed cache is primed again.
        /// </summary>
        internal static void Prime(void* cache, UClass* referencedClass)
        {
            var index = new Dictionary<IntPtr, List<IntPtr>>();
            ULevelArray* levels = &Module1.GWorld->Levels;
            for (Int32 i = 0; i < Module1.GetArrayNum(levels); ++i) {
                UObjectArray* objects = &Module1.GetArrayElement(levels, i)->Actors;
                for (Int32 j = 0; j < Module1.GetArrayNum(objects); ++j) {
                    UObject* referencer = Module1.GetArrayElement(objects, j);
                    foreach (IntPtr referenced in Module1.GetReferencedObjects(referencer)) {
                        if (Module1.IsA((UObject*) referenced, referencedClass) != 0) {
                            List<IntPtr> referencers;
                            if (!index.TryGetValue(referenced, out referencers)) {
                                referencers = new List<IntPtr>();
                                index.Add(referenced, referencers);
                            }
                            referencers.Add((IntPtr) referencer);
                        }
                    }
                }
            }
            s_indexes[(IntPtr) cache] = index;
        }

        internal static void Unprime(void* cache)
        {
            s_indexes.Remove((IntPtr) cache);
        }

        /// <summary>
        /// The indexed objects that objects of the level reference, each with those objects.
        /// Empty when the cache is not primed.
        /// </summary>
        internal static Dictionary<IntPtr, List<IntPtr>> FindReferencers(void* cache, ULevel* level)
        {
            var found = new Dictionary<IntPtr, List<IntPtr>>();
            Dictionary<IntPtr, List<IntPtr>> index;
            if (s_indexes.TryGetValue((IntPtr) cache, out index)) {
                foreach (KeyValuePair<IntPtr, List<IntPtr>> entry in index) {
                    foreach (IntPtr referencer in entry.Value) {
                        if (Module1.GetOuter((UObject*) referencer) == (UObject*) level) {
                            if (!found.ContainsKey(entry.Key)) {
                                found.Add(entry.Key, new List<IntPtr>());
                            }
                            found[entry.Key].Add(referencer);
                        }
                    }
                }
            }
            return found;
        }
    }
}

unsafe internal partial class Module1
{
    internal static unsafe SBM.CharacterReferencerCache* ConstructCharacterReferencerCache(SBM.CharacterReferencerCache* cache)
    {
        return cache;
    }

    internal static unsafe SBM.ParticleReferencerCache* ConstructParticleReferencerCache(SBM.ParticleReferencerCache* cache)
    {
        return cache;
    }

    internal static unsafe void Unprime(SBM.CharacterReferencerCacheBase* cache)
    {
        SBM.ReferencerIndex.Unprime(cache);
    }

    internal static unsafe void Unprime(SBM.ParticleReferencerCacheBase* cache)
    {
        SBM.ReferencerIndex.Unprime(cache);
    }
}
