/*
 * Exposes one member of a notify's event in the sequence as an editable text property: its time,
 * its duration or its comment. Each read or write searches the sequence's event array for the
 * first event pointing at the notify, so the wrapper follows the event if it moves and finds
 * nothing while there is no event. A write raises SignalStringValueChanged only when the formatted
 * text actually changes.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
	/// <summary>The members of a notify's event that a wrapper reads and writes.</summary>
	internal enum MemberVar
	{
		Time,
		Duration,
		Comment,
	}

	internal class NTObjectProperty_EventWrapper : NTObjectProperty_Base
	{
		private unsafe UAnimNotify* m_notify;

		private unsafe UAnimSequence* m_parentSequence;

		private MemberVar m_memberVarToWrap;

		private string m_name;

		public override string Name
		{
			get
			{
				if (m_name == null)
				{
					// Cached on first read; for example, MemberVar.Duration gives "Duration", the
					// same text NTAnimNotify looks the wrapper up by.
					m_name = Enum.GetName(typeof(MemberVar), m_memberVarToWrap);
				}
				return m_name;
			}
		}

		public override string MetaData
		{
			get
			{
				return string.Empty;
			}
		}

		public override Type TypeRepresented
		{
			get
			{
				switch (m_memberVarToWrap)
				{
				case MemberVar.Time:
					return typeof(float);
				case MemberVar.Duration:
					return typeof(float);
				case MemberVar.Comment:
					return typeof(string);
				default:
					throw new Exception("Unexpected value of m_memberVarToWrap");
				}
			}
		}

		/// <summary>
		/// The member in the notify's event, as text; empty while the notify has no event in the
		/// sequence, and writes are then dropped. A time or duration that is not a number is dropped.
		/// </summary>
		public override unsafe string StringValue
		{
			get
			{
				FAnimNotifyEvent* notifyEvent = GetNotifyEvent();
				if (notifyEvent == null)
				{
					return string.Empty;
				}
				switch (m_memberVarToWrap)
				{
				case MemberVar.Time:
					// Formatted with the current culture, which is what NTAnimNotify's float.Parse
					// expects.
					return notifyEvent->Time.ToString();
				case MemberVar.Duration:
					return notifyEvent->Duration.ToString();
				default:
					return Module1.FStringToString(&notifyEvent->Comment);
				}
			}
			set
			{
				FAnimNotifyEvent* notifyEvent = GetNotifyEvent();
				// The old text is read before the write so that a real change can be detected.
				string oldValue = StringValue;
				float number = 0.0f;
				// Comments are written as given; a time or duration must parse as a float in the
				// current culture, or the write is dropped.
				if (notifyEvent == null || (m_memberVarToWrap != MemberVar.Comment && !float.TryParse(value, out number)))
				{
					return;
				}
				switch (m_memberVarToWrap)
				{
				case MemberVar.Time:
					notifyEvent->Time = number;
					break;
				case MemberVar.Duration:
					notifyEvent->Duration = number;
					break;
				default:
					FString.Assign(&notifyEvent->Comment, value);
					break;
				}
				if (StringValue != oldValue)
				{
					SignalStringValueChanged(oldValue, StringValue);
				}
			}
		}

		public unsafe NTObjectProperty_EventWrapper(UAnimNotify* notify, UAnimSequence* parentSequence, MemberVar m_memberVarToWrap, IAnimNotify parentNotify)
			: base(null, null, parentNotify)
		{
			m_notify = notify;
			m_parentSequence = parentSequence;
			m_name = null;
			this.m_memberVarToWrap = m_memberVarToWrap;
		}

		private unsafe FAnimNotifyEvent* GetNotifyEvent()
		{
			// Offset 64 is the event array that NTAnimSequence appends to, and offset 4 of each
			// event is the notify pointer.
			NotifyEventArray* events = (NotifyEventArray*)((byte*)m_parentSequence + 64);
			int count = Module1.GetArrayNum(events);
			checked
			{
				for (int i = 0; i < count; i++)
				{
					FAnimNotifyEvent* notifyEvent = Module1.GetArrayElement(events, i);
					if (*(UAnimNotify**)((byte*)notifyEvent + 4) == m_notify)
					{
						return notifyEvent;
					}
				}
				return null;
			}
		}
	}
}
