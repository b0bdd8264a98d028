// Stand-in of the native host's object model (not the host's code): UObject, UClass and
// UProperty. Each object is a zeroed block from Module1.@new, sized by its class, and a UObject*
// is that block's address, so the code's raw offsets and named struct fields read the object's
// own data. The rest lives in managed records keyed by the address: each object's name, class
// and outer; a class's super class, size and properties; a property's kind, offset and
// metadata. Classes and properties are objects too (of the class "Class" and of the property
// classes), so casts and IsA work on them as on any object. Engine is the host's side: tests and
// the example host create classes, properties and objects with it and set their values; the
// Module1 part holds the natives the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

internal struct UObject
{
}

internal struct UClass
{
}

internal struct UProperty
{
}

/// <summary>
/// Property kinds and the value each keeps at its offset: a 4-byte UBOOL (nonzero is true), int,
/// float, FString (12 bytes), FName (8 bytes), UObject* (8 bytes).
/// </summary>
internal enum PropertyKind
{
    Bool,
    Int,
    Float,
    String,
    Name,
    Object,
}

internal static unsafe partial class Engine
{
    private class ObjectRecord
    {
        public string Name;
        public UClass* Class;
        public UObject* Outer;
    }

    private class ClassRecord : ObjectRecord
    {
        public UClass* Super;
        public int Size;
        public readonly List<IntPtr> Properties = new List<IntPtr>();
    }

    private class PropertyRecord : ObjectRecord
    {
        public PropertyKind Kind;
        public int Offset;
        public string MetaData;
    }

    private static readonly int[] s_propertySizes = { 4, 4, 4, sizeof(FString), sizeof(FName), sizeof(UObject*) };

    private static readonly Dictionary<IntPtr, ObjectRecord> s_records = new Dictionary<IntPtr, ObjectRecord>();

    /// <summary>The root class: every class derives from it.</summary>
    public static readonly UClass* ObjectClass = CreateClass("Object", null, 0);

    private static readonly UClass* s_classClass = CreateClass("Class", ObjectClass, 0);

    private static readonly UClass* s_propertyClass = CreateClass("Property", ObjectClass, 0);

    private static readonly UClass*[] s_propertyClasses =
    {
        CreateClass("BoolProperty", s_propertyClass, 0),
        CreateClass("IntProperty", s_propertyClass, 0),
        CreateClass("FloatProperty", s_propertyClass, 0),
        CreateClass("StrProperty", s_propertyClass, 0),
        CreateClass("NameProperty", s_propertyClass, 0),
        CreateClass("ObjectProperty", s_propertyClass, 0),
    };

    static Engine()
    {
        // "Object" and "Class" are made before the class of classes exists.
        GetRecord((UObject*)ObjectClass).Class = s_classClass;
        GetRecord((UObject*)s_classClass).Class = s_classClass;
    }

    /// <summary>The class of the properties of one kind.</summary>
    public static UClass* PropertyClass(PropertyKind kind)
    {
        return s_propertyClasses[(int)kind];
    }

    /// <summary>
    /// A class whose objects' blocks hold size bytes, and at least as many as its super class's.
    /// </summary>
    public static UClass* CreateClass(string name, UClass* super, int size)
    {
        ClassRecord record = new ClassRecord { Name = name, Class = s_classClass, Outer = null, Super = super, Size = size };
        if (super != null)
        {
            record.Size = Math.Max(size, GetClassRecord(super).Size);
        }
        return (UClass*)AddRecord(record, 1);
    }

    /// <summary>
    /// A property of the class at the given offset of its objects' blocks; the class grows to hold
    /// it. Objects created before keep their size.
    /// </summary>
    public static UProperty* AddProperty(UClass* owner, string name, PropertyKind kind, int offset, string metaData = "")
    {
        ClassRecord ownerRecord = GetClassRecord(owner);
        PropertyRecord record = new PropertyRecord { Name = name, Class = PropertyClass(kind), Outer = (UObject*)owner, Kind = kind, Offset = offset, MetaData = metaData };
        UProperty* property = (UProperty*)AddRecord(record, 1);
        ownerRecord.Properties.Add((IntPtr)property);
        ownerRecord.Size = Math.Max(ownerRecord.Size, offset + s_propertySizes[(int)kind]);
        return property;
    }

    public static UObject* CreateObject(UClass* objectClass, string name, UObject* outer = null)
    {
        return AddRecord(new ObjectRecord { Name = name, Class = objectClass, Outer = outer }, GetClassRecord(objectClass).Size);
    }

    public static string GetName(UObject* obj)
    {
        return GetRecord(obj).Name;
    }

    public static UClass* GetClass(UObject* obj)
    {
        return GetRecord(obj).Class;
    }

    public static UObject* GetOuter(UObject* obj)
    {
        return GetRecord(obj).Outer;
    }

    private static string GetPathName(UObject* obj)
    {
        UObject* outer = GetOuter(obj);
        return outer == null ? GetName(obj) : GetPathName(outer) + "." + GetName(obj);
    }

    /// <summary>
    /// True when the object's class is the given class or derives from it; false for null.
    /// </summary>
    public static bool IsA(UObject* obj, UClass* someClass)
    {
        return obj != null && IsChildOf(GetClass(obj), someClass);
    }

    /// <summary>
    /// True when the class is the given base class or derives from it.
    /// </summary>
    public static bool IsChildOf(UClass* objectClass, UClass* someBase)
    {
        for (UClass* c = objectClass; c != null; c = GetClassRecord(c).Super)
        {
            if (c == someBase)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The class's properties by index, those of its super classes first; null past the last.
    /// </summary>
    public static UProperty* GetProperty(UClass* objectClass, int index)
    {
        List<IntPtr> properties = new List<IntPtr>();
        for (UClass* c = objectClass; c != null; c = GetClassRecord(c).Super)
        {
            properties.InsertRange(0, GetClassRecord(c).Properties);
        }
        return index < properties.Count ? (UProperty*)properties[index] : null;
    }

    /// <summary>
    /// The class's property of that name, its own or inherited (case ignored); null if none.
    /// </summary>
    public static UProperty* FindProperty(UClass* objectClass, string name)
    {
        UProperty* property;
        for (int i = 0; (property = GetProperty(objectClass, i)) != null; i++)
        {
            if (string.Equals(GetName((UObject*)property), name, StringComparison.OrdinalIgnoreCase))
            {
                return property;
            }
        }
        return null;
    }

    public static int GetPropertyOffset(UProperty* property)
    {
        return GetPropertyRecord(property).Offset;
    }

    public static string GetMetaData(UProperty* property)
    {
        return GetPropertyRecord(property).MetaData;
    }

    /// <summary>
    /// The newest object of that name, or of that path: its outers' names, outermost first, and its
    /// own, joined by dots (case ignored); null if none. Newest first, since a world opened later
    /// replaces the objects of the one before.
    /// </summary>
    public static UObject* FindObject(string name)
    {
        foreach (KeyValuePair<IntPtr, ObjectRecord> entry in s_records.Reverse())
        {
            if (string.Equals(name.Contains(".") ? GetPathName((UObject*)entry.Key) : entry.Value.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return (UObject*)entry.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// The property's value in the object as text: True/False, a number in the current culture,
    /// the string, the name, or the referenced object's name ("None" for null).
    /// </summary>
    public static string GetValue(UObject* obj, UProperty* property)
    {
        PropertyRecord record = GetPropertyRecord(property);
        byte* value = (byte*)obj + record.Offset;
        switch (record.Kind)
        {
        case PropertyKind.Bool:
            return *(int*)value != 0 ? "True" : "False";
        case PropertyKind.Int:
            return (*(int*)value).ToString();
        case PropertyKind.Float:
            return (*(float*)value).ToString();
        case PropertyKind.String:
            return Module1.FStringToString((FString*)value);
        case PropertyKind.Name:
            return (*(FName*)value).ToString();
        default:
            UObject* target = *(UObject**)value;
            return target == null ? "None" : GetName(target);
        }
    }

    /// <summary>
    /// Sets the property's value in the object from text in the form GetValue gives; false, and
    /// nothing set, when the text does not parse or names no object.
    /// </summary>
    public static bool SetValue(UObject* obj, UProperty* property, string text)
    {
        PropertyRecord record = GetPropertyRecord(property);
        byte* value = (byte*)obj + record.Offset;
        switch (record.Kind)
        {
        case PropertyKind.Bool:
            bool flag;
            if (!bool.TryParse(text, out flag))
            {
                return false;
            }
            *(int*)value = flag ? 1 : 0;
            return true;
        case PropertyKind.Int:
            int number;
            if (!int.TryParse(text, out number))
            {
                return false;
            }
            *(int*)value = number;
            return true;
        case PropertyKind.Float:
            float real;
            if (!float.TryParse(text, out real))
            {
                return false;
            }
            *(float*)value = real;
            return true;
        case PropertyKind.String:
            FString.Assign((FString*)value, text);
            return true;
        case PropertyKind.Name:
            *(FName*)value = new FName(text);
            return true;
        default:
            UObject* target = null;
            if (!string.Equals(text, "None", StringComparison.OrdinalIgnoreCase) && (target = FindObject(text)) == null)
            {
                return false;
            }
            *(UObject**)value = target;
            return true;
        }
    }

    private static UObject* AddRecord(ObjectRecord record, int size)
    {
        UObject* obj = (UObject*)Module1.@new((uint)size);
        s_records.Add((IntPtr)obj, record);
        return obj;
    }

    private static ObjectRecord GetRecord(UObject* obj)
    {
        ObjectRecord record;
        if (!s_records.TryGetValue((IntPtr)obj, out record))
        {
            throw new ArgumentException("Not an object of the host.");
        }
        return record;
    }

    private static ClassRecord GetClassRecord(UClass* objectClass)
    {
        return (ClassRecord)GetRecord((UObject*)objectClass);
    }

    private static PropertyRecord GetPropertyRecord(UProperty* property)
    {
        return (PropertyRecord)GetRecord((UObject*)property);
    }
}

unsafe internal partial class Module1
{
    /// <summary>
    /// IsA: 1 when the object is of the class or a class derived from it.
    /// </summary>
    internal static unsafe int IsA(UObject* obj, UClass* someClass)
    {
        return Engine.IsA(obj, someClass) ? 1 : 0;
    }

    /// <summary>
    /// The object's outer.
    /// </summary>
    internal static unsafe UObject* GetOuter(UObject* obj)
    {
        return Engine.GetOuter(obj);
    }

    // Casts to the property kinds: the property itself when it is of that kind, else null.
    internal static unsafe UProperty* CastToBoolProperty(UObject* obj)
    {
        return CastProperty(obj, PropertyKind.Bool);
    }

    internal static unsafe UProperty* CastToIntProperty(UObject* obj)
    {
        return CastProperty(obj, PropertyKind.Int);
    }

    internal static unsafe UProperty* CastToFloatProperty(UObject* obj)
    {
        return CastProperty(obj, PropertyKind.Float);
    }

    internal static unsafe UProperty* CastToStrProperty(UObject* obj)
    {
        return CastProperty(obj, PropertyKind.String);
    }

    internal static unsafe UProperty* CastToNameProperty(UObject* obj)
    {
        return CastProperty(obj, PropertyKind.Name);
    }

    internal static unsafe UProperty* CastToObjectProperty(UObject* obj)
    {
        return CastProperty(obj, PropertyKind.Object);
    }

    // The property classes of the same kinds.
    internal static unsafe UClass* UBoolProperty_StaticClass()
    {
        return Engine.PropertyClass(PropertyKind.Bool);
    }

    internal static unsafe UClass* UIntProperty_StaticClass()
    {
        return Engine.PropertyClass(PropertyKind.Int);
    }

    internal static unsafe UClass* UFloatProperty_StaticClass()
    {
        return Engine.PropertyClass(PropertyKind.Float);
    }

    internal static unsafe UClass* UStrProperty_StaticClass()
    {
        return Engine.PropertyClass(PropertyKind.String);
    }

    internal static unsafe UClass* UNameProperty_StaticClass()
    {
        return Engine.PropertyClass(PropertyKind.Name);
    }

    internal static unsafe UClass* UObjectProperty_StaticClass()
    {
        return Engine.PropertyClass(PropertyKind.Object);
    }

    private static unsafe UProperty* CastProperty(UObject* obj, PropertyKind kind)
    {
        return Engine.IsA(obj, Engine.PropertyClass(kind)) ? (UProperty*)obj : null;
    }
}
