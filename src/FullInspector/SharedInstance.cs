/*
 * Fixes FullSerializerSerializer as SharedInstance's serializer, leaving only T to choose.
 */
namespace FullInspector {
    public abstract class SharedInstance<T> : FullInspector.SharedInstance<T, FullSerializerSerializer> {
    }
}
