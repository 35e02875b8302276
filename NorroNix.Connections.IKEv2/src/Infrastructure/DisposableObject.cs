/*
 * Base for once-only disposal: Dispose runs the virtual Dispose(true) under SyncRoot and
 * suppresses finalization, while the finalizer calls Dispose(false).
 */
using System;

namespace NorroNix.Connections.IKEv2.Ras.Infrastructure
{
    public abstract class DisposableObject : IDisposable
    {
        protected object SyncRoot { get; } = new object();

        private bool _disposed;

        ~DisposableObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The second check inside the lock stops two threads that both passed the first check
            // from disposing twice.
            lock (SyncRoot)
            {
                if (_disposed)
                {
                    return;
                }

                Dispose(true);

                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This is the only place the flag is set, so overrides must call
                // base.Dispose(disposing) or later Dispose calls run cleanup again.
                _disposed = true;
            }
        }

        protected void GuardMustNotBeDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
    }
}
