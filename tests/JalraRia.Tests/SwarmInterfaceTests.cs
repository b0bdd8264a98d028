/*
 * Builds a native Swarm interface on the stack and gives it a managed implementation. It then
 * sends an info message, a log line and a task response, tries a null log, closes the connection,
 * and sends after the close. Finally it compares the list of calls the managed side recorded.
 */
using AgentInterface;
using NSwarm;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>The Swarm interface's exports, called as the host's native Swarm interface calls them.</summary>
    public unsafe class SwarmInterfaceTests
    {
        [Fact]
        public void MessagesAndLogLinesReachTheManagedInterfaceUntilItCloses()
        {
            // The zeroed struct is made usable by Construct, gets its managed target from Assign,
            // and is undone by Destruct at the end of the test.
            FSwarmInterfaceImpl swarm = default(FSwarmInterfaceImpl);
            Module1.SwarmInterfaceManagedImplRoot_Construct(&swarm.ManagedSwarmInterface);
            var managed = new FSwarmInterfaceManagedImpl();
            Module1.SwarmInterfaceManagedImplRoot_Assign(&swarm.ManagedSwarmInterface, managed);

            FInfoMessage info = default(FInfoMessage);
            FTaskRequestResponse response = default(FTaskRequestResponse);
            fixed (char* text = "build started")
            {
                Module1.FInfoMessage_Construct(&info, text);
                Assert.Equal(Constants.SUCCESS, Module1.SwarmInterfaceImpl_SendMessage(&swarm, (FMessage*)&info));
                // The colour is recorded in hex as "#FFFF0000".
                Assert.Equal(Constants.SUCCESS, Module1.SwarmInterfaceImpl_Log(&swarm, (TVerbosityLevel)2, 0xFFFF0000u, text));
            }
            // The response type 3 appears as the trailing "3" of its record.
            Module1.FTaskRequestResponse_Construct(&response, (TTaskRequestResponseType)3);
            Module1.SwarmInterfaceImpl_SendMessage(&swarm, (FMessage*)&response);
            // A null text returns ERROR_NULL_POINTER and adds no record.
            Assert.Equal(Constants.ERROR_NULL_POINTER, Module1.SwarmInterfaceImpl_Log(&swarm, (TVerbosityLevel)2, 0u, null));
            Assert.Equal(Constants.SUCCESS, Module1.SwarmInterfaceImpl_CloseConnection(&swarm));
            // After the close, a send returns ERROR_CONNECTION_CLOSED and is not recorded.
            Assert.Equal(Constants.ERROR_CONNECTION_CLOSED, Module1.SwarmInterfaceImpl_SendMessage(&swarm, (FMessage*)&info));

            Assert.Equal(new[]
            {
                "SendMessage MESSAGE_INFO VERSION_1_0 build started", "Log 2 #FFFF0000 build started",
                "SendMessage MESSAGE_TASK_REQUEST_RESPONSE VERSION_1_0 3", "CloseConnection",
            }, managed.Received);
            Module1.SwarmInterfaceManagedImplRoot_Destruct(&swarm.ManagedSwarmInterface);
        }
    }
}
