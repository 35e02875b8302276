using System.ComponentModel;
using System.Text;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;

namespace NorroNix.Connections.IKEv2.Ras.Factories;

/// <summary>
/// A Win32Exception carrying the RAS error code and the text Windows gives for it.
/// </summary>
internal class ExceptionFactory : IExceptionFactory
{
	private readonly IRasApi32 _rasApi32;

	public ExceptionFactory(IRasApi32 rasApi32)
	{
		_rasApi32 = rasApi32;
	}

	public Exception Create(RasStatusCode errorCode)
	{
		var text = new StringBuilder(512);
		return _rasApi32.RasGetErrorString((int)errorCode, text, text.Capacity) == 0
			? new Win32Exception((int)errorCode, text.ToString())
			: new Win32Exception((int)errorCode);
	}
}
