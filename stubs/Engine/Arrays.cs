// Stand-in of the native host's dynamic arrays, strings and names (not the host's code).
// TArray and FString keep the 12-byte layout of the 32-bit host: a 4-byte handle to the data,
// the count and the capacity, so raw offsets around them land as on 32-bit. The handle indexes
// the host's table of data blocks (unmanaged memory; the element size is set when the array
// first grows), so element pointers are real. An FString is a TArray of UTF-16 chars whose count
// includes the closing zero (an empty string has no data). An FName (8 bytes) indexes the host's
// name table, where 0 is "None". The typed arrays (FStringArray, IntArray, NotifyEventArray,
// AnimNotifyArray) are TArrays; the Module1 part holds the natives the code calls on them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 12)]
internal unsafe struct TArray
{
    private struct DataBlock
    {
        public IntPtr Data;
        public int ElementSize;
    }

    // Handle 0 means no data.
    private static readonly List<DataBlock> s_blocks = new List<DataBlock> { default(DataBlock) };

    [FieldOffset(0)]
    private int m_dataHandle;

    [FieldOffset(4)]
    public int Num;

    [FieldOffset(8)]
    public int Max;

    public static void* GetData(TArray* array, int index)
    {
        if (index < 0 || index >= array->Num)
        {
            throw new IndexOutOfRangeException("Array index " + index + " out of bounds (" + array->Num + ").");
        }
        lock (s_blocks)
        {
            DataBlock block = s_blocks[array->m_dataHandle];
            return (byte*)block.Data + index * block.ElementSize;
        }
    }

    /// <summary>
    /// Appends count zeroed elements and returns the index of the first; the data may move.
    /// </summary>
    public static int Add(TArray* array, int count, int elementSize)
    {
        int index = array->Num;
        lock (s_blocks)
        {
            DataBlock block = s_blocks[array->m_dataHandle];
            if (array->m_dataHandle != 0 && block.ElementSize != elementSize)
            {
                throw new ArgumentException("Element size " + elementSize + " differs from the array's " + block.ElementSize + ".");
            }
            if (index + count > array->Max)
            {
                IntPtr size = (IntPtr)((index + count) * elementSize);
                block.Data = block.Data == IntPtr.Zero ? Marshal.AllocHGlobal(size) : Marshal.ReAllocHGlobal(block.Data, size);
                block.ElementSize = elementSize;
                if (array->m_dataHandle == 0)
                {
                    s_blocks.Add(block);
                    array->m_dataHandle = s_blocks.Count - 1;
                }
                s_blocks[array->m_dataHandle] = block;
                array->Max = index + count;
            }
            byte* added = (byte*)block.Data + index * elementSize;
            for (int i = 0; i < count * elementSize; i++)
            {
                added[i] = 0;
            }
        }
        array->Num = index + count;
        return index;
    }

    /// <summary>
    /// Makes target hold a copy of source's elements, byte for byte.
    /// </summary>
    public static void Copy(TArray* target, TArray* source)
    {
        Remove(target, 0, target->Num);
        if (source->Num > 0)
        {
            int elementSize;
            lock (s_blocks)
            {
                elementSize = s_blocks[source->m_dataHandle].ElementSize;
            }
            long size = (long)source->Num * elementSize;
            Add(target, source->Num, elementSize);
            Buffer.MemoryCopy(GetData(source, 0), GetData(target, 0), size, size);
        }
    }

    /// <summary>
    /// Removes count elements from index on; the later ones move down.
    /// </summary>
    public static void Remove(TArray* array, int index, int count)
    {
        if (count < 0 || index < 0 || index + count > array->Num)
        {
            throw new IndexOutOfRangeException("Cannot remove " + count + " from " + index + " of " + array->Num + ".");
        }
        if (count > 0)
        {
            byte* first = (byte*)GetData(array, index);
            int elementSize;
            lock (s_blocks)
            {
                elementSize = s_blocks[array->m_dataHandle].ElementSize;
            }
            byte* end = first + (array->Num - index) * elementSize;
            for (byte* b = first; b + count * elementSize < end; b++)
            {
                *b = b[count * elementSize];
            }
            array->Num -= count;
        }
    }
}

internal unsafe struct FString
{
    public TArray Chars;

    public static void Assign(FString* target, string value)
    {
        target->Chars.Num = 0;
        if (value.Length > 0)
        {
            TArray.Add(&target->Chars, value.Length + 1, sizeof(char));
            char* chars = (char*)TArray.GetData(&target->Chars, 0);
            for (int i = 0; i < value.Length; i++)
            {
                chars[i] = value[i];
            }
        }
    }
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct FName
{
    private static readonly List<string> s_names = new List<string> { "None" };

    private static readonly Dictionary<string, int> s_indices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "None", 0 } };

    private readonly int m_index;

    /// <summary>
    /// Names match without regard to case, as the host's do.
    /// </summary>
    public FName(string name)
    {
        lock (s_names)
        {
            if (!s_indices.TryGetValue(name, out m_index))
            {
                m_index = s_names.Count;
                s_names.Add(name);
                s_indices.Add(name, m_index);
            }
        }
    }

    public override string ToString()
    {
        lock (s_names)
        {
            return s_names[m_index];
        }
    }
}

/// <summary>TArray of FString.</summary>
internal struct FStringArray
{
    public TArray Array;
}

/// <summary>TArray of int.</summary>
internal struct IntArray
{
    public TArray Array;
}

/// <summary>TArray of FAnimNotifyEvent.</summary>
internal struct NotifyEventArray
{
    public TArray Array;
}

/// <summary>TArray of UAnimNotify*.</summary>
internal struct AnimNotifyArray
{
    public TArray Array;
}

// The anim notify editor's stand-in gives these their fields.
internal partial struct FAnimNotifyEvent
{
}

internal partial struct UAnimNotify
{
}

unsafe internal partial class Module1
{
    private static char* s_emptyChars;

    /// <summary>
    /// The characters of the string, zero-terminated; an empty string gives "".
    /// </summary>
    internal static unsafe char* GetFStringChars(FString* text)
    {
        if (text->Chars.Num != 0)
        {
            return (char*)TArray.GetData(&text->Chars, 0);
        }
        if (s_emptyChars == null)
        {
            s_emptyChars = (char*)@new(sizeof(char));
        }
        return s_emptyChars;
    }

    internal static unsafe string FStringToString(FString* text)
    {
        return new string(GetFStringChars(text));
    }

    internal static unsafe void AssignString(FString* target, FString* source)
    {
        FString.Assign(target, FStringToString(source));
    }

    internal static unsafe int GetArrayNum(FStringArray* strings)
    {
        return strings->Array.Num;
    }

    internal static unsafe FString* GetArrayElement(FStringArray* strings, int index)
    {
        return (FString*)TArray.GetData(&strings->Array, index);
    }

    internal static unsafe int GetArrayNum(IntArray* ints)
    {
        return ints->Array.Num;
    }

    internal static unsafe int* GetArrayElement(IntArray* ints, int index)
    {
        return (int*)TArray.GetData(&ints->Array, index);
    }

    internal static unsafe int GetArrayNum(NotifyEventArray* events)
    {
        return events->Array.Num;
    }

    internal static unsafe FAnimNotifyEvent* GetArrayElement(NotifyEventArray* events, int index)
    {
        return (FAnimNotifyEvent*)TArray.GetData(&events->Array, index);
    }

    internal static unsafe void RemoveArrayElements(NotifyEventArray* events, int index, int count)
    {
        TArray.Remove(&events->Array, index, count);
    }

    internal static unsafe int GetArrayNum(AnimNotifyArray* notifies)
    {
        return notifies->Array.Num;
    }

    internal static unsafe UAnimNotify** GetArrayElement(AnimNotifyArray* notifies, int index)
    {
        return (UAnimNotify**)TArray.GetData(&notifies->Array, index);
    }
}
