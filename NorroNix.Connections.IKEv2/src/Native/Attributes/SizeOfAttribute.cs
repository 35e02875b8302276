namespace NorroNix.Connections.IKEv2.Ras.Native.Attributes;

/// <summary>
/// Marks the field that holds the structure's own marshalled size; IStructFactory fills it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class SizeOfAttribute : Attribute
{
}
