using System.Windows.Forms;

namespace NSwarm
{
    /// <summary>
    /// Data for one agent connection, kept together so the owner, wrapper, handle, callback data
    /// and configuration reach the message thread as one object.
    /// </summary>
    class MessageThreadData
    {
        public FSwarmInterfaceManagedImpl Owner;
        public IAgentInterfaceWrapper Connection;
        public int ConnectionHandle;
        public unsafe void* ConnectionCallbackData;
        public AgentConfiguration ConnectionConfiguration;
    }
}
