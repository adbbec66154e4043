/*
 * Tells FullInspector which serializer providers exist: FullSerializerMetadata is both the default
 * and the only one listed.
 */
using System;

namespace FullInspector.Internal {
    public class fiLoadedSerializers : fiILoadedSerializers {
        public Type DefaultSerializerProvider {
            get {
                return typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata);
            }
        }

        public Type[] AllLoadedSerializerProviders {
            get {
                // A new array is built on every read.
                return new Type[] { typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata) };
            }
        }
    }
}
