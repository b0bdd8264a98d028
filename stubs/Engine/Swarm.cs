// Stand-in of the Swarm agent interface that the host hands the plug-in (not the agent library's
// code): the native message structs, the native interface that holds the managed one through a
// GCHandle slot, and a managed interface whose connection to the agent is open until closed. It
// keeps what it was sent and logged (Received) instead of reaching an agent on other machines.
using System.Collections.Generic;
using System.Drawing;

/// <summary>gcroot of NSwarm.FSwarmInterfaceManagedImpl.</summary>
internal unsafe struct SwarmInterfaceManagedImplRoot
{
    public void* _handle;
}

namespace AgentInterface
{
    internal static class Constants
    {
        public const int SUCCESS = 0;
        public const int ERROR_NULL_POINTER = -1;
        public const int ERROR_CONNECTION_CLOSED = -2;
    }
}

namespace NSwarm
{
    internal enum TSwarmVersionValue
    {
        VERSION_1_0 = 0x10,
    }

    internal enum TMessageType
    {
        MESSAGE_INFO = 1,
        MESSAGE_TASK_REQUEST_RESPONSE = 2,
    }

    internal enum TTaskRequestResponseType
    {
    }

    internal enum TVerbosityLevel
    {
    }

    internal struct FGuid
    {
        public uint A;
        public uint B;
        public uint C;
        public uint D;
    }

    internal struct FMessage
    {
        public TSwarmVersionValue Version;
        public TMessageType Type;
    }

    /// <summary>An FMessage with text: its first fields are the message's.</summary>
    internal unsafe struct FInfoMessage
    {
        public TSwarmVersionValue Version;
        public TMessageType Type;
        public char* TextMessage;
    }

    internal struct FTaskRequestResponse
    {
        public TSwarmVersionValue Version;
        public TMessageType Type;
        public TTaskRequestResponseType ResponseType;
    }

    internal struct FSwarmInterfaceImpl
    {
        public SwarmInterfaceManagedImplRoot ManagedSwarmInterface;
    }

    /// <summary>The agent end of a connection.</summary>
    internal interface IAgentInterfaceWrapper
    {
    }

    internal class AgentConfiguration
    {
    }

    internal class FSwarmInterfaceManagedImpl
    {
        private bool m_connected = true;

        public readonly List<string> Received = new List<string>();

        public int CloseConnection()
        {
            if (!m_connected)
            {
                return AgentInterface.Constants.ERROR_CONNECTION_CLOSED;
            }
            m_connected = false;
            Received.Add("CloseConnection");
            return AgentInterface.Constants.SUCCESS;
        }

        public unsafe int SendMessage(FMessage* message)
        {
            if (!m_connected)
            {
                return AgentInterface.Constants.ERROR_CONNECTION_CLOSED;
            }
            string text = message->Type + " " + message->Version;
            if (message->Type == TMessageType.MESSAGE_INFO)
            {
                text += " " + new string(((FInfoMessage*)message)->TextMessage);
            }
            else if (message->Type == TMessageType.MESSAGE_TASK_REQUEST_RESPONSE)
            {
                text += " " + ((FTaskRequestResponse*)message)->ResponseType;
            }
            Received.Add("SendMessage " + text);
            return AgentInterface.Constants.SUCCESS;
        }

        public int Log(TVerbosityLevel verbosity, Color textColour, string message)
        {
            if (!m_connected)
            {
                return AgentInterface.Constants.ERROR_CONNECTION_CLOSED;
            }
            Received.Add("Log " + verbosity + " #" + textColour.ToArgb().ToString("X8") + " " + message);
            return AgentInterface.Constants.SUCCESS;
        }
    }
}
