namespace NorroNix.Connections.IKEv2.Ras.Factories.Contracts;

internal interface IStructFactory
{
	/// <summary>
	/// A new structure with its [SizeOf] field set; size is its marshalled size in bytes.
	/// </summary>
	T Create<T>(out int size) where T : struct;

	/// <summary>
	/// count such structures; size is the byte size of the whole array.
	/// </summary>
	T[] CreateArray<T>(int count, out int size) where T : struct;
}
