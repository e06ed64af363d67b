using System;
using System.Runtime.CompilerServices;
using AppUtilities;

namespace App.Sync
{
    internal partial class DeviceEnvironment
    {
        private static SyncSession syncSession;

        // The shared-play session, made on first use (StartAsyncSync starts it at launch).
        public static SyncSession GetSyncSession()
        {
            if (syncSession == null)
            {
                syncSession = new SyncSession();
            }
            return syncSession;
        }

        // The state machine of the async StartAsyncSync (its body, as the compiler lays it out):
        // it starts the shared-play session once the app has finished launching.
        private struct SyncStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncVoidMethodBuilder builder;

            public void MoveNext()
            {
                try
                {
                    if (state == -1)
                    {
                        bool started = syncSession != null;
                        GetSyncSession();
                        AppHelper.InitLogging(started ? "Sync session already running" : "Sync session started");
                    }
                }
                catch (Exception exception)
                {
                    state = -2;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            public void SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }
    }
}
