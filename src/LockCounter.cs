using System;

namespace Match3Engine
{
    /// <summary>
    /// Counts the holders of a lock: it is locked while any holder has not unlocked. OnLocked is
    /// raised when the first holder locks, OnUnlocked when the last one lets go.
    /// </summary>
    [Serializable]
    public class LockCounter
    {
        private int count;

        public event Action<LockCounter> OnLocked;
        public event Action<LockCounter> OnUnlocked;

        public bool IsLocked
        {
            get { return count > 0; }
        }

        public void Lock()
        {
            count++;
            if (count == 1)
            {
                OnLocked.SafeInvoke(this);
            }
        }

        /// <summary>A forced unlock lets go for every holder at once.</summary>
        public void Unlock(bool force)
        {
            if (count == 0)
            {
                return;
            }
            count = force ? 0 : count - 1;
            if (count == 0)
            {
                OnUnlocked.SafeInvoke(this);
            }
        }
    }
}
