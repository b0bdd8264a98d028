/*
 * Wraps a native anim sequence for the editor and keeps two observable lists, of notifies and of
 * layer names, in step with the sequence's native arrays. Each list is built lazily from native
 * data on first access, and it subscribes to its own CollectionChanged only after that fill, so
 * loading writes nothing back. After that, adds, removes and renames in the lists are written into
 * the notify event array and into the parallel layer name, id and colour arrays. Each of these
 * writes ends with NotifyGameDataChanged and a PropertyChanged event. Notifies that register
 * themselves as transient are kept in a separate list, so that Dispose can release them too.
 */
using JalraRia.NinjaGUI;
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
internal partial class NTAnimSequence : IAnimSequence, IDisposable
{
	/// <summary>
	/// Backing delegate for PropertyChanged; the accessors combine and remove handlers while
	/// holding a lock on this object, because of MethodImplOptions.Synchronized.
	/// </summary>
	private PropertyChangedEventHandler m_propertyChanged;

	private unsafe UAnimSequence* m_actualAnimSequence;

	/// <summary>
	/// Null until OnSelected; handed to each notify's SetPreviewMesh, so notifies prepared before
	/// any selection get null.
	/// </summary>
	private unsafe USkeletalMesh* m_currentActualPreviewMesh;

	/// <summary>
	/// Null until AnimNotifies is first read.
	/// </summary>
	private CustomObservableCollection<IAnimNotify> m_animNotifies;

	private CustomObservableCollection<string> m_layerNames;

	/// <summary>
	/// Filled through AddTransientNotify and read by ReleaseNotifies, which disposes these notifies
	/// alongside those in AnimNotifies.
	/// </summary>
	private List<IAnimNotify> m_transientAnimNotifies;

	/// <summary>
	/// The id each removed layer name had, which the name gets back when it is added again.
	/// </summary>
	private Dictionary<string, int> m_removedLayerIds = new Dictionary<string, int>();

	public virtual unsafe string Name
	{
		get
		{
			return Module1.GetObjectName((UObject*)this.m_actualAnimSequence);
		}
	}

	public virtual unsafe CustomObservableCollection<IAnimNotify> AnimNotifies
	{
		get
		{
			// Built once and cached; the list does not see later changes made to the native event
			// array by other code.
			if (this.m_animNotifies == null)
			{
				this.m_animNotifies = new CustomObservableCollection<IAnimNotify>();
				int index = 0;
				while (index < Module1.GetArrayNum((NotifyEventArray*)((byte*)this.m_actualAnimSequence + 64)))
				{
					FAnimNotifyEvent* notifyEvent = Module1.GetArrayElement((NotifyEventArray*)((byte*)this.m_actualAnimSequence + 64), index);
					// Offset 4 of each event holds the notify pointer; events with a null pointer
					// are skipped, so list positions need not match event indices.
					UAnimNotify* notify = *(UAnimNotify**)((byte*)notifyEvent + 4);
					if (notify != null)
					{
						if (Module1.IsA((UObject*)notify, Module1.UNTAnimNotify_Conditional_StaticClass()) != 0)
						{
							UNTAnimNotify_Conditional* conditional = (UNTAnimNotify_Conditional*)notify;
							// Conditional notifies also pass the condition (m_Condition) and the
							// child notify at offset 80.
							this.m_animNotifies.Add(new NTAnimNotifyConditional(notify, conditional->m_Condition, *(UAnimNotify**)((byte*)conditional + 80), this.m_actualAnimSequence, this));
						}
						else
						{
							this.m_animNotifies.Add(new NTAnimNotify(notify, this.m_actualAnimSequence, this));
						}
					}
					index++;
				}
				// Subscribed only after the initial fill, so loading existing notifies does not
				// append a second event for each of them.
				this.m_animNotifies.CollectionChanged += AnimNotifies_CollectionChanged;
			}
			return this.m_animNotifies;
		}
	}

	public virtual unsafe CustomObservableCollection<string> LayerNames
	{
		get
		{
			if (this.m_layerNames == null)
			{
				this.m_layerNames = new CustomObservableCollection<string>();
				int index = 0;
				// Names come from the array at offset 308; GetLayerName and GetLayerId read the id
				// at the same index of the array at offset 320.
				while (index < Module1.GetArrayNum((FStringArray*)((byte*)this.m_actualAnimSequence + 308)))
				{
					FString* layerName = Module1.GetArrayElement((FStringArray*)((byte*)this.m_actualAnimSequence + 308), index);
					this.m_layerNames.Add(new string(Module1.GetFStringChars(layerName)));
					index++;
				}
				this.m_layerNames.CollectionChanged += LayerNames_CollectionChanged;
			}
			return this.m_layerNames;
		}
	}

	public virtual unsafe float Length
	{
		get
		{
			return *(float*)((byte*)this.m_actualAnimSequence + 100);
		}
	}

	public virtual event PropertyChangedEventHandler PropertyChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.m_propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this.m_propertyChanged, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.m_propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this.m_propertyChanged, value);
		}
	}

	public unsafe NTAnimSequence(UAnimSequence* actualAnimSequence)
	{
		this.m_actualAnimSequence = actualAnimSequence;
		this.m_currentActualPreviewMesh = null;
		this.m_transientAnimNotifies = new List<IAnimNotify>();
	}

	private void DestroyNotifies()
	{
		this.ReleaseNotifies();
	}

	private void ReleaseNotifies()
	{
		if (this.m_animNotifies != null)
		{
			// The foreach casts each item to NTAnimNotify, so any other IAnimNotify implementation
			// throws InvalidCastException here.
			foreach (NTAnimNotify notify in this.m_animNotifies)
			{
				if (notify != null)
				{
					notify.Dispose();
				}
			}
		}
		foreach (NTAnimNotify notify in this.m_transientAnimNotifies)
		{
			if (notify != null)
			{
				notify.Dispose();
			}
		}
	}

	public virtual IEnumerable<IAnimNotify> AddNotifies(IEnumerable<string> types, IEnumerable<float> times, IEnumerable<int> layerIds)
	{
		// The three sequences are walked in lockstep, and creation stops as soon as any one runs
		// out; an empty types sequence creates nothing.
		using (IEnumerator<string> typeEnumerator = types.GetEnumerator())
		{
			using (IEnumerator<float> timeEnumerator = times.GetEnumerator())
			{
				using (IEnumerator<int> layerIdEnumerator = layerIds.GetEnumerator())
				{
					List<IAnimNotify> notifies = new List<IAnimNotify>();
					if (typeEnumerator.MoveNext())
					{
						// For example, three types, two times and two ids give two notifies: the
						// second pass ends when the time enumerator reports no third item.
						while (timeEnumerator.MoveNext() && layerIdEnumerator.MoveNext())
						{
							notifies.Add(CreateNotify(typeEnumerator.Current, timeEnumerator.Current, layerIdEnumerator.Current));
							if (!typeEnumerator.MoveNext())
							{
								break;
							}
						}
					}
					// CreateNotify has already appended each event; the add handler skips
					// non-transient notifies, so no event is appended twice.
					this.AnimNotifies.AddRange(notifies);
					return notifies;
				}
			}
		}
	}

	public unsafe UAnimSequence* GetActualAnimSequence()
	{
		return this.m_actualAnimSequence;
	}

	public virtual unsafe string GetLayerName(int layerId)
	{
		int index = 0;
		// Linear scan of the id array at offset 320; the first matching id returns the name at the
		// same index, and no match returns an empty string.
		while (index < Module1.GetArrayNum((IntArray*)((byte*)this.m_actualAnimSequence + 320)))
		{
			if (*Module1.GetArrayElement((IntArray*)((byte*)this.m_actualAnimSequence + 320), index) == layerId)
			{
				return new string(Module1.GetFStringChars(Module1.GetArrayElement((FStringArray*)((byte*)this.m_actualAnimSequence + 308), index)));
			}
			index++;
		}
		return string.Empty;
	}

	public virtual unsafe int GetLayerId(string layerName)
	{
		int index = 0;
		while (index < Module1.GetArrayNum((FStringArray*)((byte*)this.m_actualAnimSequence + 308)))
		{
			// Names match ignoring case under the current culture; the first match wins, and an
			// unknown name returns 0.
			if (string.Equals(new string(Module1.GetFStringChars(Module1.GetArrayElement((FStringArray*)((byte*)this.m_actualAnimSequence + 308), index))), layerName, StringComparison.CurrentCultureIgnoreCase))
			{
				return *Module1.GetArrayElement((IntArray*)((byte*)this.m_actualAnimSequence + 320), index);
			}
			index++;
		}
		return 0;
	}

	public virtual unsafe void OnSelected(ISkeletalMesh previewMesh)
	{
		// Throws InvalidCastException unless the mesh is an NTSkeletalMesh; with none selected, the
		// notifies preview on no mesh.
		this.m_currentActualPreviewMesh = previewMesh != null ? ((NTSkeletalMesh)previewMesh).GetActualMesh() : null;
		// Reading AnimNotifies builds the list if needed, so every loaded notify gets the mesh.
		PrepareNotifiesForEditing(AnimNotifies);
	}

	/// <summary>
	/// Layers keep their colour in the sequence, as ARGB beside their ids; a layer without one, and
	/// an unknown id, give transparent.
	/// </summary>
	public virtual unsafe LayerColor GetLayerColor(int layerId)
	{
		// Goes from id to name to index, so the colour array is read at the same index as the name
		// array.
		int index = GetLayerIndex(GetLayerName(layerId));
		return new LayerColor { Argb = index < 0 ? 0u : (uint)*Module1.GetArrayElement(&this.m_actualAnimSequence->LayerColors, index) };
	}

	public virtual unsafe void SetLayerColor(int layerId, LayerColor color)
	{
		// An unknown id leaves the colours unchanged and raises no data-changed notice.
		int index = GetLayerIndex(GetLayerName(layerId));
		if (index >= 0)
		{
			*Module1.GetArrayElement(&this.m_actualAnimSequence->LayerColors, index) = (int)color.Argb;
			NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
		}
	}

	/// <summary>
	/// Makes a notify of the type in the sequence, its event at the time and on the layer. It joins
	/// AnimNotifies when the caller adds it.
	/// </summary>
	public virtual unsafe IAnimNotify CreateNotify(string type, float time, int layerId)
	{
		// StaticFindClass resolves the type by name, and the sequence becomes the new object's
		// outer.
		UAnimNotify* actualNotify = (UAnimNotify*)Module1.StaticConstructObject(Module1.StaticFindClass(type), (UObject*)this.m_actualAnimSequence);
		// The event must exist before the wrapper is built and written to, because the Time setter
		// goes through the event wrapper, which drops writes when there is no event.
		AddActualNotify(actualNotify);
		NTAnimNotify notify = new NTAnimNotify(actualNotify, this.m_actualAnimSequence, this);
		notify.Time = time;
		// Written through the class's LayerId property, so the notify type needs one.
		notify.LayerId = layerId;
		PrepareNotifyForEditing(notify);
		return notify;
	}

	/// <summary>
	/// Makes a conditional notify, with its condition and a child of the type, the same way.
	/// </summary>
	public virtual unsafe IAnimNotifyConditional CreateConditionalNotify(string childType, float time, int layerId)
	{
		UAnimNotify* actualNotify = (UAnimNotify*)Module1.StaticConstructObject(Module1.UNTAnimNotify_Conditional_StaticClass(), (UObject*)this.m_actualAnimSequence);
		AddActualNotify(actualNotify);
		// The condition and the child are constructed with the conditional notify as their outer;
		// only the conditional notify gets an event in the sequence.
		NTAnimNotifyConditional notify = new NTAnimNotifyConditional(actualNotify,
			(UNTAnimNotify_Condition*)Module1.StaticConstructObject(Module1.UNTAnimNotify_Condition_StaticClass(), (UObject*)actualNotify),
			(UAnimNotify*)Module1.StaticConstructObject(Module1.StaticFindClass(childType), (UObject*)actualNotify),
			this.m_actualAnimSequence, this);
		notify.Time = time;
		notify.LayerId = layerId;
		notify.Child.LayerId = layerId;
		PrepareNotifyForEditing(notify);
		return notify;
	}

	/// <summary>
	/// Gives each notify the mesh the sequence is previewed on, for the bone and socket names that
	/// the property window offers.
	/// </summary>
	private unsafe void PrepareNotifiesForEditing(IEnumerable<IAnimNotify> notifies)
	{
		// Each item is cast to NTAnimNotify to reach its native notify.
		foreach (NTAnimNotify notify in notifies)
		{
			Module1.UAnimNotify_SetPreviewMesh(notify.GetActualNotify(), this.m_currentActualPreviewMesh);
		}
	}

	[SpecialName]
	protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs args)
	{
		// Copied to a local so that the null check and the call use the same delegate.
		PropertyChangedEventHandler handler = this.m_propertyChanged;
		if (handler != null)
		{
			handler(sender, args);
		}
	}

	public void AddTransientNotify(IAnimNotify notify)
	{
		this.m_transientAnimNotifies.Add(notify);
	}

	public void RemoveTransientNotify(IAnimNotify notify)
	{
		this.m_transientAnimNotifies.Remove(notify);
	}

	private void PrepareNotifyForEditing(IAnimNotify notify)
	{
		List<IAnimNotify> list = new List<IAnimNotify>();
		list.Add(notify);
		PrepareNotifiesForEditing(list);
	}

	private void AnimNotifies_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	{
		// Only Add and Remove touch the native events; any other action, such as Replace or Reset,
		// only raises PropertyChanged.
		if (args.Action == NotifyCollectionChangedAction.Add)
		{
			HandleNotifiesAdded(args.NewItems);
		}
		else if (args.Action == NotifyCollectionChangedAction.Remove)
		{
			HandleNotifiesRemoved(args.OldItems);
		}
		raise_PropertyChanged(this, new PropertyChangedEventArgs("AnimNotifies"));
	}

	private unsafe void HandleNotifiesAdded(IList addedNotifies)
	{
		if (addedNotifies.Count != 0)
		{
			IEnumerator enumerator = addedNotifies.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					AddNotifyToAnimSequence((NTAnimNotify)enumerator.Current);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			// Raised once for the whole batch, even when every added notify already had its event.
			NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
		}
	}

	/// <summary>
	/// A notify added back after its removal (still transient) gets an event again, from what it
	/// kept while out; a new notify has had its event since it was created.
	/// </summary>
	private unsafe void AddNotifyToAnimSequence(NTAnimNotify notify)
	{
		// A non-transient notify already has its event, so appending another one would duplicate
		// it.
		if (!notify.IsTransient)
		{
			return;
		}
		// Time, Duration and Comment read the transient block here, because the notify is still
		// transient at this point.
		FAnimNotifyEvent* notifyEvent = AddActualNotify(notify.GetActualNotify());
		notifyEvent->Time = notify.Time;
		notifyEvent->Duration = notify.Duration;
		FString.Assign(&notifyEvent->Comment, notify.Comment);
	}

	/// <summary>
	/// Appends an event for the notify to the sequence's events.
	/// </summary>
	private unsafe FAnimNotifyEvent* AddActualNotify(UAnimNotify* actualNotify)
	{
		NotifyEventArray* events = (NotifyEventArray*)((byte*)this.m_actualAnimSequence + 64);
		// TArray.Add grows the array by one element and returns its index; only the notify pointer
		// at offset 4 is set here, and callers fill in the time, duration and comment.
		FAnimNotifyEvent* notifyEvent = Module1.GetArrayElement(events, TArray.Add(&events->Array, 1, sizeof(FAnimNotifyEvent)));
		*(UAnimNotify**)((byte*)notifyEvent + 4) = actualNotify;
		return notifyEvent;
	}

	private unsafe void HandleNotifiesRemoved(IList removedNotifies)
	{
		foreach (NTAnimNotify notify in removedNotifies)
		{
			// For each removed notify, the first event that points at it is taken out of the
			// native array.
			RemoveActualNotify(notify.GetActualNotify());
		}
	}

	private unsafe void RemoveActualNotifies(AnimNotifyArray* toRemove)
	{
		if (Module1.GetArrayNum(toRemove) != 0)
		{
			int index = 0;
			while (index < Module1.GetArrayNum(toRemove))
			{
				RemoveActualNotify(*Module1.GetArrayElement(toRemove, index));
				index++;
			}
		}
	}

	private unsafe void RemoveActualNotify(UAnimNotify* toRemove)
	{
		int index = 0;
		// Only the first event pointing at the notify is removed; if none is found, nothing
		// changes and no data-changed notice is raised.
		while (index < Module1.GetArrayNum((NotifyEventArray*)((byte*)this.m_actualAnimSequence + 64)))
		{
			if (*(UAnimNotify**)((byte*)Module1.GetArrayElement((NotifyEventArray*)((byte*)this.m_actualAnimSequence + 64), index) + 4) == toRemove)
			{
				Module1.RemoveArrayElements((NotifyEventArray*)((byte*)this.m_actualAnimSequence + 64), index, 1);
				NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
				return;
			}
			index++;
		}
	}

	private void LayerNames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	{
		// Layer changes other than Add, Remove and Replace are not written to the sequence.
		if (args.Action == NotifyCollectionChangedAction.Add)
		{
			HandleLayerNamesAdded(args.NewItems);
		}
		else if (args.Action == NotifyCollectionChangedAction.Remove)
		{
			HandleLayerNamesRemoved(args.OldItems);
		}
		else if (args.Action == NotifyCollectionChangedAction.Replace)
		{
			HandleLayerNamesReplaced(args.OldItems, args.NewItems);
		}
		raise_PropertyChanged(this, new PropertyChangedEventArgs("LayerNames"));
	}

	/// <summary>
	/// Writes each added name into the sequence with a layer id: the one the name had when it was
	/// removed, while no layer holds it (so undoing a removal finds the layer's notifies again),
	/// else one that notifies use and no name holds, else an unused one.
	/// </summary>
	private unsafe void HandleLayerNamesAdded(IList addedNames)
	{
		foreach (string name in addedNames)
		{
			int layerId;
			// For example, removing layer "Feet" with id 3 remembers 3, and adding "Feet" again
			// gets 3 back unless some current name already holds id 3.
			if (!this.m_removedLayerIds.TryGetValue(name, out layerId) || !string.IsNullOrEmpty(GetLayerName(layerId)))
			{
				layerId = GetUnnamedNotifyLayerId();
			}
			// Names, ids and colours each grow by one, so the three arrays keep the same length
			// and the same index for a layer; the new colour slot is not written here.
			FString.Assign(Module1.GetArrayElement(&this.m_actualAnimSequence->LayerNames, TArray.Add(&this.m_actualAnimSequence->LayerNames.Array, 1, sizeof(FString))), name);
			*Module1.GetArrayElement(&this.m_actualAnimSequence->LayerIds, TArray.Add(&this.m_actualAnimSequence->LayerIds.Array, 1, sizeof(int))) = layerId;
			TArray.Add(&this.m_actualAnimSequence->LayerColors.Array, 1, sizeof(int));
		}
		NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
	}

	private unsafe void HandleLayerNamesRemoved(IList removedNames)
	{
		foreach (string name in removedNames)
		{
			int index = GetLayerIndex(name);
			// Remembered under the exact name string: the dictionary uses the default comparer, so
			// adding the name back with different case does not find the old id.
			this.m_removedLayerIds[name] = *Module1.GetArrayElement(&this.m_actualAnimSequence->LayerIds, index);
			// The same index is removed from all three arrays to keep them parallel.
			TArray.Remove(&this.m_actualAnimSequence->LayerNames.Array, index, 1);
			TArray.Remove(&this.m_actualAnimSequence->LayerIds.Array, index, 1);
			TArray.Remove(&this.m_actualAnimSequence->LayerColors.Array, index, 1);
		}
		NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
	}

	/// <summary>
	/// A renamed layer keeps its id and colour.
	/// </summary>
	private unsafe void HandleLayerNamesReplaced(IList oldNames, IList newNames)
	{
		for (int i = 0; i < oldNames.Count; i++)
		{
			// Old and new names are paired by position; each index is found by the old name before
			// the write, and ids and colours are left in place.
			FString.Assign(Module1.GetArrayElement(&this.m_actualAnimSequence->LayerNames, GetLayerIndex((string)oldNames[i])), (string)newNames[i]);
		}
		NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
	}

	/// <summary>
	/// The layer's index in the sequence's names, ids and colours, matched as GetLayerId matches;
	/// -1 for an unknown name.
	/// </summary>
	private unsafe int GetLayerIndex(string layerName)
	{
		for (int i = 0; i < Module1.GetArrayNum(&this.m_actualAnimSequence->LayerNames); i++)
		{
			if (string.Equals(new string(Module1.GetFStringChars(Module1.GetArrayElement(&this.m_actualAnimSequence->LayerNames, i))), layerName, StringComparison.CurrentCultureIgnoreCase))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The first positive layer id that notifies use and no name holds, as the timeline shows
	/// unnamed; else an unused one.
	/// </summary>
	private int GetUnnamedNotifyLayerId()
	{
		foreach (IAnimNotify notify in AnimNotifies)
		{
			// Ids of 0 or below are skipped, and the first such notify in list order wins.
			if (notify.LayerId > 0 && string.IsNullOrEmpty(GetLayerName(notify.LayerId)))
			{
				return notify.LayerId;
			}
		}
		return GetUnusedLayerId();
	}

	private unsafe int GetUnusedLayerId()
	{
		int highestId = 0;
		int index = 0;
		// Returns the highest id in the id array plus one; for example, ids {2, 5} give 6, and no
		// layers at all gives 1.
		while (index < Module1.GetArrayNum((IntArray*)((byte*)this.m_actualAnimSequence + 320)))
		{
			int layerId = *Module1.GetArrayElement((IntArray*)((byte*)this.m_actualAnimSequence + 320), index);
			if (layerId > highestId)
			{
				highestId = layerId;
			}
			index++;
		}
		return highestId + 1;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Disposes the notify wrappers, freeing their transient blocks; the native sequence itself
		// is not changed.
		ReleaseNotifies();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
