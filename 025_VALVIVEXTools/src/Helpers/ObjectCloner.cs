using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Makes deep copies of serializable objects.
    /// </summary>
    public static class ObjectCloner
    {
        /// <summary>
        /// Returns a deep copy of a [Serializable] object graph (null stays null).
        /// </summary>
        public static T Clone<T>(this T source)
        {
            if (source == null) return default(T);
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
