/*
 * Lets only one login run at a time. GetSemaphore waits for the single slot of a shared
 * SemaphoreSlim and returns an owner object whose Dispose releases the slot, so callers hold it in
 * a using block. Pending waits are tracked by their CancellationTokenSource, and CancelAll cancels
 * them, so each pending GetSemaphore returns null instead of an owner. Each owner gets a random
 * 64-bit id, used only in debug log lines.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PandA.Utils;

namespace PandA.Net
{
    internal sealed class LoginSemaphore : IDisposable
    {
        /// <summary>
        /// Initial and maximum count are both 1, allowing a single holder. A Release while the
        /// count is already 1 throws SemaphoreFullException.
        /// </summary>
        private static readonly SemaphoreSlim loginSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Shared by all callers. It holds only sources for waits that are still pending, because
        /// each wait removes its own source in finally.
        /// </summary>
        private static readonly List<CancellationTokenSource> cancellationTokenSources = new List<CancellationTokenSource>();
        private static readonly XorShift128 rng = new XorShift128();
        private bool _disposed;

        internal ulong Id { get; private set; }

        private LoginSemaphore(ulong id)
        {
            Id = id;
        }

        /// <summary>
        /// Callers must check for null, because a cancelled wait returns null instead of throwing.
        /// </summary>
        internal static async Task<LoginSemaphore> GetSemaphore()
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSources.Add(cancellationTokenSource);
            ulong id = rng.NextUInt64();
            DebugAssist.DebugPrint($"Waiting to enter the semaphore ({id:X}).", LogLevel.Debug);
            try
            {
                await loginSemaphore.WaitAsync(cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                DebugAssist.DebugPrint($"Entering the semaphore is canceled ({id:X}).", LogLevel.Debug);
                return null;
            }
            finally
            {
                // Runs whether the wait was entered or cancelled. If CancelAll has already cleared
                // the list, Remove just returns false.
                cancellationTokenSources.Remove(cancellationTokenSource);
            }
            DebugAssist.DebugPrint($"Entered ({id:X}).", LogLevel.Debug);
            return new LoginSemaphore(id);
        }

        internal static void CancelAll()
        {
            DebugAssist.DebugPrint("Cancel all semaphore.", LogLevel.Debug);
            // The list is cleared afterwards, so later calls do not cancel the same sources again.
            // Holders that have already entered are not in the list and keep the slot.
            foreach (var cts in cancellationTokenSources) cts.Cancel();
            cancellationTokenSources.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the explicit Dispose call reaches this method, so an owner that is never disposed
        /// keeps the slot for good.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // This flag makes repeated Dispose calls release only once, keeping the count within
            // its maximum of 1.
            if (_disposed) return;
            if (!disposing) return;
            DebugAssist.DebugPrint($"Releasing semaphore ({Id:X}).", LogLevel.Debug);
            loginSemaphore.Release();
            DebugAssist.DebugPrint($"Semaphore released ({Id:X}).", LogLevel.Debug);
            _disposed = true;
        }
    }
}
