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
	private PropertyChangedEventHandler m_propertyChanged;

	private unsafe UAnimSequence* m_actualAnimSequence;

	private unsafe USkeletalMesh* m_currentActualPreviewMesh;

	/// <summary>
	/// Built lazily from the native notify array on first access; null until then.
	/// </summary>
	private CustomObservableCollection<IAnimNotify> m_animNotifies;

	private CustomObservableCollection<string> m_layerNames;

	private List<IAnimNotify> m_transientAnimNotifies;

	public virtual unsafe CustomObservableCollection<IAnimNotify> AnimNotifies
	{
		get
		{
			if (this.m_animNotifies == null)
			{
				this.m_animNotifies = new CustomObservableCollection<IAnimNotify>();
				int num = 0;
				// The native notify event array sits 64 bytes into the sequence.
				while (num < Module1.eke((ds*)((byte*)this.m_actualAnimSequence + 64)))
				{
					FAnimNotifyEvent* ptr = Module1.ekf((ds*)((byte*)this.m_actualAnimSequence + 64), num);
					// The notify object sits 4 bytes into each event; events with no notify are
					// skipped, so indexes here need not match native indexes.
					UAnimNotify* notify = *(UAnimNotify**)((byte*)ptr + 4);
					if (notify != null)
					{
						if (Module1.dnn((UObject*)notify, Module1.ejj()) != 0)
						{
							UNTAnimNotify_Conditional* ptr2 = (UNTAnimNotify_Conditional*)notify;
							// Conditional notifies also pass the condition at offset 84 and the
							// child notify at offset 80.
							this.m_animNotifies.Add(new NTAnimNotifyConditional((UAnimNotify*)ptr2, *(UNTAnimNotify_Condition**)((byte*)ptr2 + 84), *(UAnimNotify**)((byte*)ptr2 + 80), this.m_actualAnimSequence, this));
						}
						else
						{
							this.m_animNotifies.Add(new NTAnimNotify(notify, this.m_actualAnimSequence, this));
						}
					}
					num++;
				}
				// Subscribed only after the initial fill, so loading existing notifies does not
				// write them back into the sequence.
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
				int num = 0;
				// Layer names are read from the array 308 bytes into the sequence.
				while (num < Module1.dqg((bp*)((byte*)this.m_actualAnimSequence + 308)))
				{
					FString* ptr = Module1.fcb((bp*)((byte*)this.m_actualAnimSequence + 308), num);
					this.m_layerNames.Add(new string(Module1.drj(ptr)));
					num++;
				}
				// Subscribed after filling, so reading the names triggers no change handling.
				this.m_layerNames.CollectionChanged += LayerNames_CollectionChanged;
			}
			return this.m_layerNames;
		}
	}

	public virtual unsafe float Length
	{
		get
		{
			// Sequence length is the float 100 bytes into the sequence.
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
		CustomObservableCollection<IAnimNotify> customObservableCollection = this.m_animNotifies;
		if (customObservableCollection != null)
		{
			// Casts each entry to NTAnimNotify, so only that type may be in these lists.
			foreach (NTAnimNotify nTAnimNotify in customObservableCollection)
			{
				if (nTAnimNotify != null)
				{
					((IDisposable)nTAnimNotify).Dispose();
				}
			}
		}
		foreach (NTAnimNotify nTAnimNotify2 in this.m_transientAnimNotifies)
		{
			if (nTAnimNotify2 != null)
			{
				((IDisposable)nTAnimNotify2).Dispose();
			}
		}
	}

	/// <summary>
	/// Pairs types, times and layer ids position by position and stops at the shortest; for
	/// example, 3 types, 2 times and 5 ids make 2 notifies.
	/// </summary>
	public virtual IEnumerable<IAnimNotify> AddNotifies(IEnumerable<string> types, IEnumerable<float> times, IEnumerable<int> layerIds)
	{
		using (IEnumerator<string> enumerator = types.GetEnumerator())
		{
			using (IEnumerator<float> enumerator2 = times.GetEnumerator())
			{
				using (IEnumerator<int> enumerator3 = layerIds.GetEnumerator())
				{
					List<IAnimNotify> list = new List<IAnimNotify>();
					if (enumerator.MoveNext())
					{
						while (enumerator2.MoveNext() && enumerator3.MoveNext())
						{
							string current = enumerator.Current;
							float current2 = enumerator2.Current;
							int current3 = enumerator3.Current;
							list.Add(CreateNotify(current, current2, current3));
							if (!enumerator.MoveNext())
							{
								break;
							}
						}
					}
					// Adding the whole range at once raises the add handler, which writes the new
					// notifies into the sequence.
					this.AnimNotifies.AddRange(list);
					return list;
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
		int num = 0;
		// Layer ids are held in the array at offset 320, parallel to the names at 308.
		while (num < Module1.ehu((bv*)((byte*)this.m_actualAnimSequence + 320)))
		{
			if (*Module1.eju((bv*)((byte*)this.m_actualAnimSequence + 320), num) == layerId)
			{
				return new string(Module1.drj(Module1.fcb((bp*)((byte*)this.m_actualAnimSequence + 308), num)));
			}
			num++;
		}
		// An unknown id gives an empty name.
		return string.Empty;
	}

	public virtual unsafe int GetLayerId(string layerName)
	{
		int num = 0;
		while (num < Module1.dqg((bp*)((byte*)this.m_actualAnimSequence + 308)))
		{
			// Names match ignoring case under the current culture; an unknown name gives 0.
			if (string.Equals(new string(Module1.drj(Module1.fcb((bp*)((byte*)this.m_actualAnimSequence + 308), num))), layerName, StringComparison.CurrentCultureIgnoreCase))
			{
				return *Module1.eju((bv*)((byte*)this.m_actualAnimSequence + 320), num);
			}
			num++;
		}
		return 0;
	}

	public virtual unsafe void OnSelected(ISkeletalMesh previewMesh)
	{
		// Throws InvalidCastException unless the mesh is an NTSkeletalMesh.
		this.m_currentActualPreviewMesh = ((NTSkeletalMesh)previewMesh).GetActualMesh();
		PrepareNotifiesForEditing(AnimNotifies);
	}

	[SpecialName]
	protected virtual void raise_PropertyChanged(object value0, PropertyChangedEventArgs value1)
	{
		PropertyChangedEventHandler propertyChangedEventHandler = this.m_propertyChanged;
		if (propertyChangedEventHandler != null)
		{
			propertyChangedEventHandler(value0, value1);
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
		if (args.Action == NotifyCollectionChangedAction.Add)
		{
			HandleNotifiesAdded(args.NewItems);
		}
		else if (args.Action == NotifyCollectionChangedAction.Remove)
		{
			HandleNotifiesRemoved(args.OldItems);
		}
		// PropertyChanged is raised for every action, including those not handled above.
		raise_PropertyChanged(this, new PropertyChangedEventArgs("AnimNotifies"));
	}

	private unsafe void HandleNotifiesAdded(IList addedNotifies)
	{
		// Game data is flagged changed only when something was actually added.
		if (addedNotifies.Count != 0)
		{
			IEnumerator enumerator = addedNotifies.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					// Every added item must be an NTAnimNotify, or the cast throws.
					NTAnimNotify nTAnimNotify = (NTAnimNotify)enumerator.Current;
					AddNotifyToAnimSequence(nTAnimNotify);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
		}
	}

	private unsafe void RemoveActualNotifies(nh* toRemove)
	{
		if (Module1.ekq(toRemove) != 0)
		{
			int num = 0;
			while (num < Module1.ekq(toRemove))
			{
				UAnimNotify** ptr = Module1.ekr(toRemove, num);
				RemoveActualNotify(*ptr);
				num++;
			}
		}
	}

	private unsafe void RemoveActualNotify(UAnimNotify* toRemove)
	{
		int num = 0;
		while (num < Module1.eke((ds*)((byte*)this.m_actualAnimSequence + 64)))
		{
			if (*(UAnimNotify**)((byte*)Module1.ekf((ds*)((byte*)this.m_actualAnimSequence + 64), num) + 4) == toRemove)
			{
				// Removes only the first matching event and flags the change; if nothing matches,
				// nothing is flagged.
				Module1.ekg((ds*)((byte*)this.m_actualAnimSequence + 64), num, 1);
				NTUtils.NotifyGameDataChanged((UObject*)this.m_actualAnimSequence);
				return;
			}
			num++;
		}
	}

	private void LayerNames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	{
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
	/// One above the highest layer id in use, or at least 1; for example, ids {2, 7} give 8, and no
	/// ids gives 1.
	/// </summary>
	private unsafe int GetUnusedLayerId()
	{
		int num = 0;
		int num2 = 0;
		while (num2 < Module1.ehu((bv*)((byte*)this.m_actualAnimSequence + 320)))
		{
			int num4 = *Module1.eju((bv*)((byte*)this.m_actualAnimSequence + 320), num2);
			if (num4 > num)
			{
				num = num4;
			}
			num2++;
		}
		return num + 1;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		ReleaseNotifies();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
