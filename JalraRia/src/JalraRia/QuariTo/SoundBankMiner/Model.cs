/*
 * Mines the levels of the current world for the sound events they can fire and saves the sound
 * banks those events need. Miner.MineCurrentWorld walks GWorld's levels and gives each one its own
 * LevelMiner. That miner primes native referencer caches according to MineOptions, character
 * templates through its CharacterFinder and particle systems through its own cache, and then mines
 * the level into a LevelResult. LevelMiner reports progress through a delegate that Miner routes
 * so each message carries the current level's name. SaveResults matches results back to levels by
 * name and appends any missing banks to the persistent level's world info or to the streaming
 * level's always-loaded list. UnrealEdProxy exposes an editor setting and object viewing to the
 * model.
 */
using System;
using System.Collections.Generic;
using JalraRia.SybeRel.SoundBankMiner.Model;

namespace JalraRia.QuariTo.SoundBankMiner
{
    using System.Runtime.InteropServices;
    using Exception = System.Exception;

    /// <summary>
    /// Owns a native character referencer cache: it is built in the constructor, primed on demand,
    /// queried per level, and unprimed and freed on disposal.
    /// </summary>
    class CharacterFinder : IDisposable
    {
        public unsafe CharacterFinder()
        {
            SBM.CharacterReferencerCache* cacheMemory = (SBM.CharacterReferencerCache*) Module1.@new(60u);
            // Raw memory is allocated first and the cache is constructed into it; if construction
            // throws, that memory is freed and the exception rethrown.
            try {
                // A failed allocation leaves the cache null, which both disposal methods check
                // before unpriming.
                m_characterTemplateReferencerCache = (cacheMemory != null) ? Module1.ConstructCharacterReferencerCache(cacheMemory) : null;
            }
            catch (Exception) {
                Module1.delete(cacheMemory);
                throw;
            }
        }

        unsafe void DestroyCharacterFinder()
        {
            if (m_characterTemplateReferencerCache != null) {
                // Unprime is called through the base-class pointer before the memory is deleted.
                Module1.Unprime((SBM.CharacterReferencerCacheBase*) m_characterTemplateReferencerCache);
                Module1.delete(m_characterTemplateReferencerCache);
            }
        }

        unsafe void FinalizeCharacterFinder()
        {
            if (m_characterTemplateReferencerCache != null) {
                Module1.Unprime((SBM.CharacterReferencerCacheBase*) m_characterTemplateReferencerCache);
                Module1.delete(m_characterTemplateReferencerCache);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] Boolean memberAlreadyDisposed)
        {
            // Both branches unprime and delete the cache in the same way.
            if (memberAlreadyDisposed) {
                DestroyCharacterFinder();
            }
            else {
                FinalizeCharacterFinder();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public unsafe void PrimeCharacterTemplateReferenceCache()
        {
            // Indexes the objects that reference the CharacterTemplate class;
            // PrimeObjectReferenceCaches calls this only when characters are to be mined.
            SBM.ReferencerIndex.Prime(m_characterTemplateReferencerCache, Module1.FindClass("CharacterTemplate"));
        }

        /// <summary>
        /// The character templates that objects of the level reference, each with those objects.
        /// </summary>
        public unsafe Dictionary<IntPtr, List<IntPtr>> FindCharacterTemplates(ULevel* level)
        {
            return SBM.ReferencerIndex.FindReferencers(m_characterTemplateReferencerCache, level);
        }

        unsafe SBM.CharacterReferencerCache* m_characterTemplateReferencerCache;
    }

    partial class LevelMiner : IDisposable
    {
        /// <summary>
        /// Uses the same allocate-then-construct pattern as CharacterFinder, here for the particle
        /// referencer cache, so each LevelMiner owns two native caches.
        /// </summary>
        public unsafe LevelMiner(MineOptions mineOptions)
        {
            SBM.ParticleReferencerCache* cacheMemory = (SBM.ParticleReferencerCache*) Module1.@new(60u);
            try {
                m_particleReferencerCache = (cacheMemory != null) ? Module1.ConstructParticleReferencerCache(cacheMemory) : null;
            }
            catch (Exception) {
                Module1.delete(cacheMemory);
                throw;
            }
            // Created on every construction; MineOptions decides only whether its cache is primed.
            m_characterFinder = new CharacterFinder();
            m_mineOptions = mineOptions;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean memberAlreadyDisposed)
        {
            // Both branches call DestroyLevelMiner, which unprimes and frees the particle cache
            // and disposes the CharacterFinder.
            if (memberAlreadyDisposed) {
                // Called from destructor

                DestroyLevelMiner();
            }
            else {
                DestroyLevelMiner();
            }
        }

        void DisposeLevelMiner()
        {
            DestroyLevelMiner();
        }

        unsafe void DestroyLevelMiner()
        {
            if (m_particleReferencerCache != null) {
                Module1.Unprime((SBM.ParticleReferencerCacheBase*) m_particleReferencerCache);
                Module1.delete(m_particleReferencerCache);
            }
            if (m_characterFinder != null) {
                // Disposing the finder also unprimes and frees its character cache.
                m_characterFinder.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A plain delegate field rather than an event, invoked without a null check, so it must be
        /// assigned before PrimeObjectReferenceCaches runs; Miner does this.
        /// </summary>
        public System.Action<String> ProgressChanged;

        public void PrimeObjectReferenceCaches()
        {
            // Only prime the caches if we definitely need to (to speed up the process)

            if (m_mineOptions.MineCharacters) {
                ProgressChanged("Finding objects that reference character templates...");
                m_characterFinder.PrimeCharacterTemplateReferenceCache();
            }

            if (m_mineOptions.MineParticleSystems) {
                // Particle caches are primed only when particle systems are mined.
                PrimeParticleSystemReferenceCache();
            }
        }

        unsafe void FindSoundEventsFromParticleSystem(UParticleSystem* particleSystem, ILevelResult result, String extraInfo)
        {
            // Only particle systems with this package flag bit clear are examined. Each of the two
            // sound fields is passed to AddEventToResults, with the particle system as the source
            // object.
            if ((particleSystem->ParticleSystemPackageFlags & 0x4000) == 0) {
                // Find the sound event that might get fired from this particle system

                String eventName = new String(Module1.GetFStringChars(&particleSystem->OwnerDeathSound));
                AddEventToResults(result, eventName, extraInfo, (UObject*) particleSystem);

                // The spawn sound is read the same way as the death sound, and each name is passed
                // on as read with no check for empty here.
                eventName = new String(Module1.GetFStringChars(&particleSystem->OwnerSpawnSound));
                AddEventToResults(result, eventName, extraInfo, (UObject*) particleSystem);
            }
        }

        unsafe SBM.ParticleReferencerCache* m_particleReferencerCache;
        CharacterFinder m_characterFinder;

        MineOptions m_mineOptions;
        String m_currentMineType;
    }


    class Miner : IMiner
    {
        public Miner()
        {
        }

        public virtual event System.Action<String> ProgressChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_ProgressChanged(String progress)
        {
            // Copied to a local so that a handler removed after the null check cannot cause a null
            // invocation.
            System.Action<String> handler = this.ProgressChanged;
            if (handler != null) {
                handler(progress);
            }
        }

        /// <summary>
        /// Mines each level of the world, the persistent level first, with a LevelMiner of its own.
        /// </summary>
        public unsafe List<ILevelResult> MineCurrentWorld(MineOptions mineOptions)
        {
            List<ILevelResult> results = new List<ILevelResult>();
            // Holds the address of the world's level array; the element count is read again on
            // each pass of the loop.
            ULevelArray* levels = &Module1.GWorld->Levels;

            for (Int32 i = 0; i < Module1.GetArrayNum(levels); ++i) {
                ULevel* level = Module1.GetArrayElement(levels, i);
                // Kept in a field so LevelMiner_ProgressChanged can prefix messages with this
                // level's name while the level is being mined.
                m_currentLevelName = Module1.GetObjectName((UObject*) level);
                // The result is flagged persistent only for GWorld's persistent level; SaveResults
                // uses this flag to choose which bank list to write.
                LevelResult result = new LevelResult(m_currentLevelName, level == Module1.GWorld->PersistentLevel);

                // The using block disposes the LevelMiner and its native caches before the next
                // level gets a fresh miner.
                using (LevelMiner levelMiner = new LevelMiner(mineOptions)) {
                    // Assigned before priming, because priming reports progress through this
                    // delegate.
                    levelMiner.ProgressChanged = LevelMiner_ProgressChanged;
                    levelMiner.PrimeObjectReferenceCaches();
                    levelMiner.MineLevel(level, result);
                }
                results.Add(result);
            }

            // Cleared once all levels are mined; the summary goes through UpdateProgress directly,
            // for example "Mined 3 level(s)." after three levels.
            m_currentLevelName = null;
            UpdateProgress(String.Format("Mined {0} level(s).", results.Count));
            return (results);
        }

        /// <summary>
        /// Adds each bank that a level's result requires, and that the level does not load always
        /// yet, to the level's always-loaded banks.
        /// </summary>
        public unsafe void SaveResults(IEnumerable<ILevelResult> results)
        {
            // One proxy is shared by all results when each is asked for the banks it requires.
            UnrealEdProxy unrealEd = new UnrealEdProxy();
            ULevelArray* levels = &Module1.GWorld->Levels;

            foreach (ILevelResult result in results) {
                for (Int32 i = 0; i < Module1.GetArrayNum(levels); ++i) {
                    ULevel* level = Module1.GetArrayElement(levels, i);
                    // Matching is by level name, so if two levels share a name, each of them
                    // receives the result's banks.
                    if (Module1.GetObjectName((UObject*) level) == result.Name) {
                        // A persistent result writes into the world info's list; any other result
                        // writes into the list of the streaming level that manages this level.
                        FStringArray* banks = result.IsPersistentLevel ? &Module1.GetWorldInfo(level)->AlwaysLoadedSoundBanks : &Module1.FindStreamingLevel(level)->AlwaysLoadedSoundBanks;
                        // The existing names are read once per matched level, before any appends.
                        List<System.String> alwaysLoadedBanks = GetLevelSpecificAlwaysLoadedBanks(level);

                        foreach (ISoundBankResult bank in result.GetRequiredSoundBanks(unrealEd)) {
                            // Only names absent from the level's existing list are appended,
                            // compared by case-sensitive string equality.
                            if (!alwaysLoadedBanks.Contains(bank.Name)) {
                                Module1.AddArrayElement(banks, bank.Name);
                            }
                        }
                    }
                }
            }
        }

        void LevelMiner_ProgressChanged(System.String progress)
        {
            // With a level name set, a message is prefixed with it; for a level named Main it
            // reads "Main: Finding objects that reference character templates...".
            if (String.IsNullOrEmpty(m_currentLevelName) == false) {
                String prependedProgress = String.Format("{0}: {1}", m_currentLevelName, progress);
                raise_ProgressChanged(prependedProgress);
            }
            else {
                raise_ProgressChanged(progress);
            }
        }

        void UpdateProgress(String message)
        {
            raise_ProgressChanged(message);
        }

        unsafe List<System.String> GetLevelSpecificAlwaysLoadedBanks(ULevel* level)
        {
            List<System.String> bankList = new List<System.String>();
            String bankName;

            // Chooses the same list that SaveResults writes: the world info for the persistent
            // level, and the managing streaming level for any other level.
            if (level == Module1.GWorld->PersistentLevel) {
                // The persistent level has a special place for always loaded banks

                AWorldInfo* worldInfo = Module1.GetWorldInfo(Module1.GWorld->PersistentLevel);
                FStringArray* banks = &worldInfo->AlwaysLoadedSoundBanks;

                for (Int32 i = 0; i < Module1.GetArrayNum(banks); ++i) {
                    // Each native string is copied into a new managed string.
                    bankName = new String(Module1.GetFStringChars(Module1.GetArrayElement(banks, i)));
                    bankList.Add(bankName);
                }
            }
            else {
                // Find the ULevelStreaming that is managing this level

                ULevelStreaming* levelStreaming = Module1.FindStreamingLevel(level);
                FStringArray* banks = &levelStreaming->AlwaysLoadedSoundBanks;

                for (Int32 i = 0; i < Module1.GetArrayNum(banks); ++i) {
                    bankName = new String(Module1.GetFStringChars(Module1.GetArrayElement(banks, i)));
                    bankList.Add(bankName);
                }
            }

            return (bankList);
        }

        String m_currentLevelName;
    }

    /// <summary>
    /// Defines the implementation of IUnrealEdProxy
    /// </summary>
    class UnrealEdProxy : IUnrealEdProxy
    {
        public UnrealEdProxy()
        {
        }

        public String WwiseGeneratedSoundBanksPath
        {
            get {
                // Read from the editor settings on each access, from section Wwise under key
                // GeneratedSoundBanksPath.
                return Module1.GetEditorSetting("Wwise", "GeneratedSoundBanksPath");
            }
        }

        /// <summary>
        /// Shows the properties of the object of that name, or of that path through its outers; a
        /// name no object has shows nothing.
        /// </summary>
        public unsafe void ViewObject(String objectName)
        {
            // A null result means no object matched, and nothing is shown.
            UObject* found = Module1.FindObject(objectName);
            if (found != null) {
                Module1.ShowObjectProperties(found);
            }
        }
    }
}
