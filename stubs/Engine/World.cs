// Stand-in of the native host's world and levels (not the host's code). GWorld is the world the
// editor has open: its persistent level and the streaming levels that are loaded, each a level
// object named after its map, holding the level's actors and other objects (kismet actions,
// matinees) in placement order; an object placed in a level has the level as its outer. The
// persistent level's world info keeps the always-loaded sound banks of that level and the
// streaming entries, each of which keeps its loaded level and that level's always-loaded banks.
// The game's classes that hold sound events are made here with their properties: character
// templates (placed characters reference them), particle systems (with their package flags and
// death and spawn sound events; emitters reference them), critters, crumple actors, ambient
// sounds, lost souls, matinees, VO and play-sound kismet actions (each with a sound event). The
// host also keeps the editor's settings and the objects whose properties it was asked to show.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>TArray of ULevel*.</summary>
internal struct ULevelArray
{
    public TArray Array;
}

/// <summary>TArray of UObject*.</summary>
internal struct UObjectArray
{
    public TArray Array;
}

internal unsafe struct UWorld
{
    public ULevel* PersistentLevel;

    /// <summary>The persistent level first, then the loaded streaming levels.</summary>
    public ULevelArray Levels;
}

internal struct ULevel
{
    public UObjectArray Actors;
}

internal struct AWorldInfo
{
    public FStringArray AlwaysLoadedSoundBanks;

    /// <summary>ULevelStreaming* each.</summary>
    public UObjectArray StreamingLevels;
}

internal unsafe struct ULevelStreaming
{
    public ULevel* LoadedLevel;
    public FStringArray AlwaysLoadedSoundBanks;
}

[StructLayout(LayoutKind.Explicit)]
internal struct UParticleSystem
{
    [FieldOffset(0)]
    public int ParticleSystemPackageFlags;

    [FieldOffset(4)]
    public FString OwnerDeathSound;

    [FieldOffset(16)]
    public FString OwnerSpawnSound;
}

[StructLayout(LayoutKind.Explicit, Size = 28)]
internal struct FBox
{
    [FieldOffset(24)]
    public byte IsValid;
}

internal static unsafe partial class Engine
{
    private static Dictionary<string, IntPtr> s_worldClasses;

    internal static readonly Dictionary<string, string> s_editorSettings = new Dictionary<string, string>();

    /// <summary>The objects whose properties the plug-in asked the editor to show, in order.</summary>
    public static readonly List<IntPtr> ShownObjects = new List<IntPtr>();

    /// <summary>The class of that name among the world's and the game's classes; null if none.</summary>
    public static UClass* WorldClass(string name)
    {
        if (s_worldClasses == null)
        {
            s_worldClasses = new Dictionary<string, IntPtr>();
            UClass* actor = AddWorldClass("Actor", ObjectClass, 0);
            AddWorldClass("World", ObjectClass, sizeof(UWorld));
            AddWorldClass("Level", ObjectClass, sizeof(ULevel));
            AddWorldClass("WorldInfo", actor, sizeof(AWorldInfo));
            AddWorldClass("LevelStreaming", ObjectClass, sizeof(ULevelStreaming));
            UClass* particleSystem = AddWorldClass("ParticleSystem", ObjectClass, sizeof(UParticleSystem));
            AddProperty(particleSystem, "ParticleSystemPackageFlags", PropertyKind.Int, 0);
            AddProperty(particleSystem, "OwnerDeathSound", PropertyKind.String, 4);
            AddProperty(particleSystem, "OwnerSpawnSound", PropertyKind.String, 16);
            AddProperty(AddWorldClass("Emitter", actor, 0), "Template", PropertyKind.Object, 0);
            AddProperty(AddWorldClass("Character", actor, 0), "CharacterTemplate", PropertyKind.Object, 0);
            AddProperty(AddWorldClass("CharacterTemplate", ObjectClass, 0), "SoundEvent", PropertyKind.String, 0);
            foreach (string soundActor in new[] { "Critter", "CrumpleActor", "AmbientSound", "LostSoul" })
            {
                AddProperty(AddWorldClass(soundActor, actor, 0), "SoundEvent", PropertyKind.String, 0);
            }
            foreach (string soundObject in new[] { "Matinee", "VoKismet", "PlaySoundKismet" })
            {
                AddProperty(AddWorldClass(soundObject, ObjectClass, 0), "SoundEvent", PropertyKind.String, 0);
            }
        }
        IntPtr found;
        return s_worldClasses.TryGetValue(name, out found) ? (UClass*)found : null;
    }

    private static UClass* AddWorldClass(string name, UClass* super, int size)
    {
        UClass* created = CreateClass(name, super, size);
        s_worldClasses.Add(name, (IntPtr)created);
        return created;
    }

    /// <summary>
    /// Opens a new world, with a persistent level of that name holding its world info, as GWorld.
    /// </summary>
    public static UWorld* CreateWorld(string persistentLevelName)
    {
        var world = (UWorld*)CreateObject(WorldClass("World"), "TheWorld");
        Module1.GWorld = world;
        world->PersistentLevel = AddLevel(persistentLevelName);
        AddToLevel(world->PersistentLevel, "WorldInfo", "WorldInfo");
        return world;
    }

    /// <summary>
    /// Loads a streaming level of that name into GWorld, with its entry in the world info.
    /// </summary>
    public static ULevel* AddStreamingLevel(string name)
    {
        var streamingLevel = (ULevelStreaming*)CreateObject(WorldClass("LevelStreaming"), "LevelStreaming_" + name);
        streamingLevel->LoadedLevel = AddLevel(name);
        AddElement(&Module1.GetWorldInfo(Module1.GWorld->PersistentLevel)->StreamingLevels, (UObject*)streamingLevel);
        return streamingLevel->LoadedLevel;
    }

    private static ULevel* AddLevel(string name)
    {
        var level = (ULevel*)CreateObject(WorldClass("Level"), name);
        int index = TArray.Add(&Module1.GWorld->Levels.Array, 1, sizeof(ULevel*));
        *(ULevel**)TArray.GetData(&Module1.GWorld->Levels.Array, index) = level;
        return level;
    }

    /// <summary>Places a new object of the world's class of that name in the level.</summary>
    public static UObject* AddToLevel(ULevel* level, string className, string name)
    {
        UObject* placed = CreateObject(WorldClass(className), name, (UObject*)level);
        AddElement(&level->Actors, placed);
        return placed;
    }

    private static void AddElement(UObjectArray* objects, UObject* element)
    {
        int index = TArray.Add(&objects->Array, 1, sizeof(UObject*));
        *(UObject**)TArray.GetData(&objects->Array, index) = element;
    }

    public static void SetEditorSetting(string section, string key, string value)
    {
        s_editorSettings[section + "." + key] = value;
    }
}

unsafe internal partial class Module1
{
    internal static UWorld* GWorld;

    /// <summary>The world info of the level; null when it has none.</summary>
    internal static unsafe AWorldInfo* GetWorldInfo(ULevel* level)
    {
        for (int i = 0; i < GetArrayNum(&level->Actors); i++)
        {
            UObject* actor = GetArrayElement(&level->Actors, i);
            if (Engine.IsA(actor, Engine.WorldClass("WorldInfo")))
            {
                return (AWorldInfo*)actor;
            }
        }
        return null;
    }

    /// <summary>The streaming entry of GWorld that has the level loaded; null if none.</summary>
    internal static unsafe ULevelStreaming* FindStreamingLevel(ULevel* level)
    {
        UObjectArray* streamingLevels = &GetWorldInfo(GWorld->PersistentLevel)->StreamingLevels;
        for (int i = 0; i < GetArrayNum(streamingLevels); i++)
        {
            var streamingLevel = (ULevelStreaming*)GetArrayElement(streamingLevels, i);
            if (streamingLevel->LoadedLevel == level)
            {
                return streamingLevel;
            }
        }
        return null;
    }

    internal static unsafe int GetArrayNum(ULevelArray* levels)
    {
        return levels->Array.Num;
    }

    internal static unsafe ULevel* GetArrayElement(ULevelArray* levels, int index)
    {
        return *(ULevel**)TArray.GetData(&levels->Array, index);
    }

    internal static unsafe int GetArrayNum(UObjectArray* objects)
    {
        return objects->Array.Num;
    }

    internal static unsafe UObject* GetArrayElement(UObjectArray* objects, int index)
    {
        return *(UObject**)TArray.GetData(&objects->Array, index);
    }

    /// <summary>Appends a copy of the string.</summary>
    internal static unsafe void AddArrayElement(FStringArray* strings, string value)
    {
        int index = TArray.Add(&strings->Array, 1, sizeof(FString));
        FString.Assign((FString*)TArray.GetData(&strings->Array, index), value);
    }

    /// <summary>The class of that name that the host or the game defines; null if none.</summary>
    internal static unsafe UClass* FindClass(string name)
    {
        return Engine.WorldClass(name);
    }

    internal static unsafe string GetObjectName(UObject* obj)
    {
        return Engine.GetName(obj);
    }

    /// <summary>The object of that name or path (see Engine.FindObject); null if none.</summary>
    internal static unsafe UObject* FindObject(string name)
    {
        return Engine.FindObject(name);
    }

    /// <summary>
    /// The value of the object's property of that name as text (see Engine.GetValue).
    /// </summary>
    internal static unsafe string GetPropertyValue(UObject* obj, string propertyName)
    {
        return Engine.GetValue(obj, Engine.FindProperty(Engine.GetClass(obj), propertyName));
    }

    /// <summary>The objects that the object's object properties reference, in property order.</summary>
    internal static unsafe List<IntPtr> GetReferencedObjects(UObject* obj)
    {
        var referenced = new List<IntPtr>();
        UProperty* property;
        for (int i = 0; (property = Engine.GetProperty(Engine.GetClass(obj), i)) != null; i++)
        {
            if (Engine.IsA((UObject*)property, UObjectProperty_StaticClass()))
            {
                UObject* target = *(UObject**)((byte*)obj + Engine.GetPropertyOffset(property));
                if (target != null)
                {
                    referenced.Add((IntPtr)target);
                }
            }
        }
        return referenced;
    }

    /// <summary>Opens the editor's property window on the object.</summary>
    internal static unsafe void ShowObjectProperties(UObject* obj)
    {
        Engine.ShownObjects.Add((IntPtr)obj);
    }

    /// <summary>The editor's setting of that key in that section; empty when unset.</summary>
    internal static string GetEditorSetting(string section, string key)
    {
        string value;
        return Engine.s_editorSettings.TryGetValue(section + "." + key, out value) ? value : string.Empty;
    }
}
