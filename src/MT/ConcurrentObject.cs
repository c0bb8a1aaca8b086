/*
 * Serializes access to one wrapped value: every LockedApply call runs its action under the same
 * private lock, and a null action is skipped.
 */
using System;

namespace MT
{
    public class ConcurrentObject<T>
    {
        T obj;
        object locker = new object();

        public ConcurrentObject(T obj)
        {
            this.obj = obj;
        }

        public void LockedApply(Action<T> action)
        {
            if (action == null)
                return;

            lock (locker)
                action(this.obj);
        }
    }
}
