/*
 * Event-like wait primitive with set, reset and cancellable wait operations.
 */
namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

internal interface IManualResetEvent : IDisposable
{
	void Reset();

	void Set();

	void Wait(CancellationToken cancellationToken);
}
