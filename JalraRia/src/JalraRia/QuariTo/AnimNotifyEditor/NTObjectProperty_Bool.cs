/*
 * Wraps a native notify property as a bool value, refusing at construction any property whose
 * native kind differs; reading and writing the value come from the base class.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.CompilerServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
	internal class NTObjectProperty_Bool : NTObjectProperty_Base
	{
		public override Type TypeRepresented
		{
			get
			{
				return typeof(bool);
			}
		}

		public unsafe NTObjectProperty_Bool(UProperty* prop, UObject* owner, IAnimNotify parentNotify)
			: base(prop, owner, parentNotify)
		{
			// Rejects any property that is not a bool property.
			if (Module1.IsA((UObject*)m_property, Module1.UBoolProperty_StaticClass()) == 0)
			{
				// The base constructor has already stored m_property, so the check tests the
				// stored property and the throw comes after the base part is built.
				throw new ArgumentException("NTObjectProperty_Bool only supports UBOOL properties");
			}
		}
	}
}
