/*
 * Wraps a native notify property as a float value, refusing at construction any property whose
 * native kind differs; reading and writing the value come from the base class.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.CompilerServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
	internal class NTObjectProperty_Float : NTObjectProperty_Base
	{
		public override Type TypeRepresented
		{
			get
			{
				return typeof(float);
			}
		}

		public unsafe NTObjectProperty_Float(UProperty* prop, UObject* owner, IAnimNotify parentAnimNotify)
			: base(prop, owner, parentAnimNotify)
		{
			// Rejects any property that is not a float property.
			if (Module1.IsA((UObject*)m_property, Module1.UFloatProperty_StaticClass()) == 0)
			{
				// The base constructor has already stored m_property, so the check tests that
				// stored property and the throw comes after the base part is built.
				throw new ArgumentException("NTObjectProperty_Float only supports FLOAT properties");
			}
		}
	}
}
