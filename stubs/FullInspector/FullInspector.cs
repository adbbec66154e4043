// Stand-in for Full Inspector and Full Serializer: the types that src/FullInspector names, so its
// glue (SharedInstance<T>, fiLoadedSerializers) builds. The inspector itself is an editor tool and
// is not rebuilt; src calls none of their members.
using System;

namespace FullInspector
{
	/// <summary>
	/// One shared value of T, serialized by TSerializer.
	/// </summary>
	public abstract class SharedInstance<T, TSerializer>
	{
	}

	public class FullSerializerSerializer
	{
	}
}

namespace FullInspector.Internal
{
	/// <summary>
	/// Names the serializer providers the inspector may use.
	/// </summary>
	public interface fiILoadedSerializers
	{
		Type DefaultSerializerProvider { get; }
		Type[] AllLoadedSerializerProviders { get; }
	}
}

namespace FullInspector.Serializers.FullSerializer
{
	public class FullSerializerMetadata
	{
	}
}
