using System;
using System.Collections.Generic;
using JalraRia.SybeRel.SoundBankMiner.Model;

namespace JalraRia.QuariTo.SoundBankMiner
{
    partial class LevelMiner
    {
        // The game's objects other than character templates and particle systems name their sound
        // event in this property.
        const String SoundEventProperty = "SoundEvent";

        /// <summary>
        /// Adds to the result the sound events of each kind of object that the options ask for and
        /// that the level uses. The reference caches must be primed first.
        /// </summary>
        public unsafe void MineLevel(ULevel* level, ILevelResult result)
        {
            if (m_mineOptions.MineCharacters) {
                MineCharacters(level, result);
            }
            if (m_mineOptions.MineCritters) {
                MineSoundEventObjects(level, result, "Critter");
            }
            if (m_mineOptions.MineCrumpleActors) {
                MineSoundEventObjects(level, result, "CrumpleActor");
            }
            if (m_mineOptions.MineMatinees) {
                MineSoundEventObjects(level, result, "Matinee");
            }
            if (m_mineOptions.MineVoKismets) {
                MineSoundEventObjects(level, result, "VoKismet");
            }
            if (m_mineOptions.MinePlaySoundKismets) {
                MineSoundEventObjects(level, result, "PlaySoundKismet");
            }
            if (m_mineOptions.MineParticleSystems) {
                MineParticleSystems(level, result);
            }
            if (m_mineOptions.MineEnvironment) {
                MineSoundEventObjects(level, result, "AmbientSound");
            }
            if (m_mineOptions.MineLostSouls) {
                MineSoundEventObjects(level, result, "LostSoul");
            }
        }

        unsafe void PrimeParticleSystemReferenceCache()
        {
            SBM.ReferencerIndex.Prime(m_particleReferencerCache, Module1.FindClass("ParticleSystem"));
        }

        void StartMineType(String mineType)
        {
            m_currentMineType = mineType;
            ProgressChanged(String.Format("Finding {0} sound events...", mineType));
        }

        /// <summary>
        /// Each character template that objects of the level reference is the referencer of its
        /// sound event, once for each of those objects, whose name is the extra info.
        /// </summary>
        unsafe void MineCharacters(ULevel* level, ILevelResult result)
        {
            StartMineType("Character");
            foreach (KeyValuePair<IntPtr, List<IntPtr>> template in m_characterFinder.FindCharacterTemplates(level)) {
                String eventName = Module1.GetPropertyValue((UObject*) template.Key, SoundEventProperty);
                foreach (IntPtr referencer in template.Value) {
                    AddEventToResults(result, eventName, Module1.GetObjectName((UObject*) referencer), (UObject*) template.Key);
                }
            }
        }

        /// <summary>
        /// As for characters, with the particle systems that objects of the level reference.
        /// </summary>
        unsafe void MineParticleSystems(ULevel* level, ILevelResult result)
        {
            StartMineType("ParticleSystem");
            foreach (KeyValuePair<IntPtr, List<IntPtr>> particleSystem in SBM.ReferencerIndex.FindReferencers(m_particleReferencerCache, level)) {
                foreach (IntPtr referencer in particleSystem.Value) {
                    FindSoundEventsFromParticleSystem((UParticleSystem*) particleSystem.Key, result, Module1.GetObjectName((UObject*) referencer));
                }
            }
        }

        /// <summary>
        /// Each object of the level of the game's class of that name, or of a class derived from
        /// it, is the referencer of its sound event.
        /// </summary>
        unsafe void MineSoundEventObjects(ULevel* level, ILevelResult result, String className)
        {
            StartMineType(className);
            UClass* objectClass = Module1.FindClass(className);
            for (Int32 i = 0; i < Module1.GetArrayNum(&level->Actors); ++i) {
                UObject* levelObject = Module1.GetArrayElement(&level->Actors, i);
                if (Module1.IsA(levelObject, objectClass) != 0) {
                    AddEventToResults(result, Module1.GetPropertyValue(levelObject, SoundEventProperty), String.Empty, levelObject);
                }
            }
        }

        /// <summary>
        /// Adds the event under the current mine type; an empty event name (no sound set) adds
        /// nothing. The referencer is named through its outers, so that viewing it finds that very
        /// object.
        /// </summary>
        unsafe void AddEventToResults(ILevelResult result, String eventName, String extraInfo, UObject* referencer)
        {
            if (!String.IsNullOrEmpty(eventName)) {
                result.AddEvent(eventName, GetPathName(referencer), extraInfo, m_currentMineType);
            }
        }

        /// <summary>
        /// The names of the object's outers, outermost first, and its own, joined by dots.
        /// </summary>
        static unsafe String GetPathName(UObject* obj)
        {
            String name = Module1.GetObjectName(obj);
            for (UObject* outer = Module1.GetOuter(obj); outer != null; outer = Module1.GetOuter(outer)) {
                name = Module1.GetObjectName(outer) + "." + name;
            }
            return name;
        }
    }
}
