/*
 * Groups, as public fields filled by callers, an owner, a connection with its handle, an untyped
 * callback pointer and a configuration.
 */
using System.Runtime.ExceptionServices;

namespace NSwarm
{
internal class MessageThreadData
{
    public FSwarmInterfaceManagedImpl Owner;

    public IAgentInterfaceWrapper Connection;

    public int ConnectionHandle;

    public unsafe void* ConnectionCallbackData;

    public AgentConfiguration ConnectionConfiguration;

    public MessageThreadData()
    {
    }
}
}
