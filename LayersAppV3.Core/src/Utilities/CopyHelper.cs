/*
 * Deep-copies an object graph by serializing it to memory with BinaryFormatter and reading it
 * back, so every type in the graph must be serializable.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace LayersAppV3.Core.Utilities
{
    public static class CopyHelper
    {
        public static T DeepCopy< T>(T other)
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Context = new StreamingContext(StreamingContextStates.Clone);
                formatter.Serialize(ms, other);
                // Rewind before reading back what was just written.
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
