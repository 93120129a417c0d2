/*
 * Start/Stop and Suspend/Resume controls, plus a Synchronized notification.
 */
using System;

namespace QuataTix.Models.BusinessLogic.Core
{
    public interface IStateSynchronizer
    {
        void Start();

        void Stop();

        void Suspend();

        void Resume();

        event Action Synchronized;
    }
}
