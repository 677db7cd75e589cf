// Stub: stands in for the WUP/JCE packing runtime (Wup.Jce.JceStruct, Wup.WupHelper), which NuGet
// does not serve. It packs the public read-write properties of a message class, in declaration
// order, into a small binary form and reads them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Wup.Jce;

namespace Wup.Jce
{
    /// <summary>
    /// The base of every message packed by WupHelper.
    /// </summary>
    public abstract class JceStruct
    {
    }
}

namespace Wup
{
    public static class WupHelper
    {
        private static IEnumerable<PropertyInfo> Fields(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite)
                .OrderBy(p => p.MetadataToken);
        }

        /// <summary>
        /// Unlike JCE's tagged encoding, fields go out untagged in declaration order, so both ends
        /// need the same property list.
        /// </summary>
        public static byte[] RespToBytes(JceStruct jce)
        {
            using MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                foreach (PropertyInfo field in Fields(jce.GetType()))
                {
                    object value = field.GetValue(jce);
                    switch (value)
                    {
                        case int i: writer.Write(i); break;
                        case long l: writer.Write(l); break;
                        case bool b: writer.Write(b); break;
                        case List<byte> bytes: writer.Write(bytes.Count); writer.Write(bytes.ToArray()); break;
                        default:
                            if (field.PropertyType != typeof(string))
                            {
                                throw new NotSupportedException(field.PropertyType.ToString());
                            }
                            writer.Write((string)value ?? "");
                            break;
                    }
                }
            }
            return stream.ToArray();
        }

        public static T ByteToResp<T>(byte[] data) where T : JceStruct, new()
        {
            T jce = new T();
            using BinaryReader reader = new BinaryReader(new MemoryStream(data));
            foreach (PropertyInfo field in Fields(typeof(T)))
            {
                Type type = field.PropertyType;
                object value = type == typeof(int) ? reader.ReadInt32()
                    : type == typeof(long) ? reader.ReadInt64()
                    : type == typeof(bool) ? reader.ReadBoolean()
                    : type == typeof(List<byte>) ? reader.ReadBytes(reader.ReadInt32()).ToList()
                    : reader.ReadString();
                field.SetValue(jce, value);
            }
            return jce;
        }
    }
}
