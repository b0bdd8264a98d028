/*
 * Wraps a native string or name property of a notify as text, refusing any other kind at
 * construction.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.CompilerServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
	/// <summary>
	/// Unlike the bool, float and int wrappers, this class does not override TypeRepresented, so
	/// the base supplies it for both accepted kinds.
	/// </summary>
	internal class NTObjectProperty_String : NTObjectProperty_Base
	{
		public unsafe NTObjectProperty_String(UProperty* prop, UObject* owner, IAnimNotify parentAnimNotify)
			: base(prop, owner, parentAnimNotify)
		{
			// Accepts either of two property kinds and rejects all others.
			if (Module1.IsA((UObject*)m_property, Module1.UStrProperty_StaticClass()) == 0 && Module1.IsA((UObject*)m_property, Module1.UNameProperty_StaticClass()) == 0)
			{
				throw new ArgumentException("NTObjectProperty_String only supports FString and FName properties");
			}
		}
	}
}
