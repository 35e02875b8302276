/*
 * Turns a failing native RAS status code into an exception to throw.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.Factories.Contracts;

internal interface IExceptionFactory
{
	Exception Create(RasStatusCode errorCode);
}
