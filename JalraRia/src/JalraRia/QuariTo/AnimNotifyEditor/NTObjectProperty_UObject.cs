/*
 * Wraps an object-reference property of a native notify and shows it as read-only: text writes are
 * ignored and IsEditable is false. The reference can be set only through ObjectValue, which writes
 * the pointer straight into the owner at the property's offset.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
	internal class NTObjectProperty_UObject : NTObjectProperty_Base
	{
		public override string StringValue
		{
			set
			{
			}
		}

		public override bool IsEditable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Points the property at the object.
		/// </summary>
		public unsafe UObject* ObjectValue
		{
			set
			{
				*(UObject**)((byte*)m_owner + Module1.UProperty_GetOffset(m_property)) = value;
			}
		}

		public unsafe NTObjectProperty_UObject(UProperty* prop, UObject* owner, IAnimNotify parentAnimNotify)
			: base(prop, owner, parentAnimNotify)
		{
			if (Module1.IsA((UObject*)m_property, Module1.UObjectProperty_StaticClass()) == 0)
			{
				throw new ArgumentException("NTObjectProperty_UObject only supports UObject properties");
			}
		}
	}
}
