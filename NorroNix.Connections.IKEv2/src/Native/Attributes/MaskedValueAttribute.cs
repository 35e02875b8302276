namespace NorroNix.Connections.IKEv2.Ras.Native.Attributes;

/// <summary>
/// Marks a field holding a secret, whose value must never be written to a log.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class MaskedValueAttribute : Attribute
{
}
