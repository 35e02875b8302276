using System.Runtime.InteropServices;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;

namespace NorroNix.Connections.IKEv2.Ras.Factories;

internal class StructFactory : IStructFactory
{
	/// <summary>
	/// Only the structure's own [SizeOf] fields are set: those of embedded structures hold the
	/// length of the data they point to, which stays 0.
	/// </summary>
	public T Create<T>(out int size) where T : struct
	{
		size = Marshal.SizeOf<T>();
		object value = new T();
		foreach (var field in typeof(T).GetFields().Where(f => f.IsDefined(typeof(SizeOfAttribute), false)))
		{
			field.SetValue(value, size);
		}

		return (T)value;
	}

	public T[] CreateArray<T>(int count, out int size) where T : struct
	{
		var array = new T[count];
		for (var i = 0; i < count; i++)
		{
			array[i] = Create<T>(out _);
		}

		size = Marshal.SizeOf<T>() * count;
		return array;
	}
}
