/*
 * Serializes an ISnapshotable object graph into a byte buffer and restores it, using the per-type
 * serializer and deserializer delegates that SnapshotManager keeps. CaptureToBuffer(obj) first
 * walks the graph by reflection to size the buffer. That walk registers reference types not yet in
 * _typeInfo and adds each ISnapshotable it meets to lstCache. It then rents a buffer of that size
 * and runs the root type's serializers over it. Any capture or restore that starts at offset 0
 * resets the static lstCache, so one capture or restore must finish before another starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FendaRel;

namespace FendaRel
{
    public static class SnapshotUtils
    {
        public static byte[] CaptureToBuffer(ISnapshotable obj)
        {
            // Clearing first lets sizing count each ISnapshotable in full exactly once. Entries
            // left from an earlier capture would otherwise be counted as already seen, at 4 bytes,
            // and the buffer would come out too small.
            SnapshotManager.lstCache.Clear();
            string path = "";
            int depth = 0;
            int bufferSize = CalculateBufferSize(obj, ref path, ref depth);
            LSLog.LogFormat(LSLogTag.Default, "CaptureToBuffer bufferSize:{0}", bufferSize);
            byte[] buffer = SnapshotManager.RentBuffer(obj.GetType(), bufferSize);
            int offset = 0;
            // Starting at offset 0, the overload clears lstCache again and puts the root back at
            // index 0 before the serializers run.
            CaptureToBuffer(obj, buffer, ref offset);
            return buffer;
        }

        /// <summary>
        /// Writes obj by calling, in order, each serializer registered for obj's runtime type,
        /// sharing offset by ref across them. _typeInfo must already hold an entry for that type;
        /// sizing registers one for reference types.
        /// </summary>
        public static void CaptureToBuffer(ISnapshotable obj, byte[] buffer, ref int offset)
        {
            // A capture at offset 0 is a root: lstCache, which sizing filled, starts again with it
            // as index 0, as in RestoreFromBuffer.
            if (offset == 0)
            {
                SnapshotManager.lstCache.Clear();
                SnapshotManager.lstCache.Add(obj);
            }

            Type objType = obj.GetType();
            // The lookup uses GetType(), not the declared type, so a subclass needs its own entry.
            SnapshotManager.TypeHandlerInfo typeHandlerInfo = SnapshotManager._typeInfo[objType];
            foreach (var serializer in typeHandlerInfo.Serializers)
            {
                serializer(obj, buffer, ref offset);
            }
        }

        /// <summary>
        /// Mirrors capture by running the DeSerializers for obj's runtime type over the same
        /// buffer. The DeSerializers must read in the order the Serializers wrote, and obj must be
        /// of the type that was captured.
        /// </summary>
        public static void RestoreFromBuffer(ISnapshotable obj, byte[] buffer, ref int offset)
        {
            // A buffer from CaptureToBuffer starts with its root, at offset 0.
            if (offset == 0)
            {
                SnapshotManager.lstCache.Clear();
                SnapshotManager.lstCache.Add(obj);
            }

            Type objType = obj.GetType();
            SnapshotManager.TypeHandlerInfo typeHandlerInfo = SnapshotManager._typeInfo[objType];
            foreach (var deserializer in typeHandlerInfo.DeSerializers)
            {
                deserializer(obj, buffer, ref offset);
            }
        }

        /// <summary>
        /// Returns the bytes a capture of obj will take by adding per-type sizes recursively. For
        /// example, assuming CheckIgnore rejects none of these types, a List&lt;int&gt; holding two
        /// ints costs 4 header and 4 count. Each element then adds the string "System.Int32" (4
        /// header, 4 length and 12 bytes) plus 4 for the int, so the total is 8 + 2×24 = 56.
        /// </summary>
        private static int CalculateBufferSize(object obj, ref string path, ref int depth)
        {
            if (obj == null)
            {
                // A null value still takes 4 bytes.
                return 4;
            }

            int bufferSize = 0;
            Type type = obj.GetType();
            // A type accepted by CheckIgnore adds nothing, not even a header.
            if (SnapshotManager.CheckIgnore(type))
            {
                return bufferSize;
            }

            // Every reference type, strings and collections included, gets a 4-byte header. It is
            // registered on first sight so that _typeInfo[type] below and in capture or restore
            // finds an entry.
            if (!type.IsValueType)
            {
                bufferSize += 4; //header
                if (!SnapshotManager._typeInfo.ContainsKey(type))
                {
                    SnapshotManager.RegisterType(type, null);
                }
            }

            // Primitives add their fixed .NET sizes; being value types, they get no header.
            if (type == typeof(byte))
            {
                bufferSize += 1;
            }
            else if (type == typeof(char))
            {
                bufferSize += 2;
            }
            else if (type == typeof(short))
            {
                bufferSize += 2;
            }
            else if (type == typeof(ushort))
            {
                bufferSize += 2;
            }
            else if (type == typeof(int))
            {
                bufferSize += 4;
            }
            else if (type == typeof(uint))
            {
                bufferSize += 4;
            }
            else if (type == typeof(long))
            {
                bufferSize += 8;
            }
            else if (type == typeof(ulong))
            {
                bufferSize += 8;
            }
            else if (type == typeof(float))
            {
                bufferSize += 4;
            }
            else if (type == typeof(double))
            {
                bufferSize += 8;
            }
            else if (type == typeof(bool))
            {
                bufferSize += 1;
            }
            else if (type == typeof(string))
            {
                // A string adds a 4-byte length plus its UTF-8 bytes, so "abc" totals 4 header + 4
                // + 3 = 11.
                bufferSize += 4 + System.Text.Encoding.UTF8.GetByteCount((String)obj);
            }
            else if (type == typeof(object)) //object类型
            {
                // A plain object writes only its marker, already counted as the header.
            }
            else if (type.IsEnum)
            {
                // Enums count as 4 bytes whatever their underlying type.
                bufferSize += 4;
            }
            else if (type == typeof(Type) || type.FullName == "System.RuntimeType")
            {
                Type v = obj as Type;
                string typestring = v.FullName;
                int v_size = 4 + System.Text.Encoding.UTF8.GetByteCount(typestring);
                bufferSize += v_size;
            }
            //数组类型
            else if (type.IsArray)
            {
                // Each element costs its type-name string plus its own size. The name comes from
                // the element's runtime type when it is non-null, otherwise from the declared
                // element type. A null element therefore still pays for a name plus 4 bytes.
                Array v = obj as Array;
                bufferSize += 4; //数组长度
                Type elementType = type.GetElementType(); //获取数组元素类型
                for (int i = 0; i < v.Length; i++)
                {
                    var item = v.GetValue(i);
                    if (item != null) elementType = item.GetType(); //array是可能出现元素与元素类型不一致的情况
                    string typestring = (String)elementType.FullName;
                    bufferSize += CalculateBufferSize(typestring, ref path, ref depth); //元素类型
                    bufferSize += CalculateBufferSize(item, ref path, ref depth); //元素
                }
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Queue<>)) //队列类型
            {
                // Queues and lists follow the same per-element layout as arrays: a count, then
                // name and value for each item.
                ICollection v = obj as ICollection; //Queue类型都实现ICollect接口
                bufferSize += 4; //队列长度 4bytes
                Type elementType = type.GetGenericArguments()[0];
                foreach (var item in v)
                {
                    if (item != null) elementType = item.GetType(); //array是可能出现元素与元素类型不一致的情况
                    string typestring = (String)elementType.FullName;
                    bufferSize += CalculateBufferSize(typestring, ref path, ref depth); //元素类型
                    bufferSize += CalculateBufferSize(item, ref path, ref depth); //元素
                }
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) //数组类型
            {
                IList v = obj as IList; //List类型都实现IList接口
                bufferSize += 4; //队列长度 4bytes
                Type elementType = type.GetGenericArguments()[0];
                foreach (var item in v)
                {
                    if (item != null) elementType = item.GetType(); //array是可能出现元素与元素类型不一致的情况
                    string typestring = (String)elementType.FullName;
                    bufferSize += CalculateBufferSize(typestring, ref path, ref depth); //元素类型
                    bufferSize += CalculateBufferSize(item, ref path, ref depth); //元素
                }
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) //存储序列化对类型
            {
                // Keys are sized directly, with no type name in front; only values carry a
                // type-name string, as array elements do.
                IDictionary v = obj as IDictionary; //Disctionary类型都实现IDictionary接口
                bufferSize += 4; //队列长度 32bits
                Type keyType = v.GetType().GetGenericArguments()[0];
                Type valueType = v.GetType().GetGenericArguments()[1];
                foreach (var key in v.Keys)
                {
                    bufferSize += CalculateBufferSize(key, ref path, ref depth);
                    var item = v[key];
                    if (item != null) valueType = item.GetType(); //array是可能出现元素与元素类型不一致的情况
                    string typestring = (String)valueType.FullName;
                    bufferSize += CalculateBufferSize(typestring, ref path, ref depth); //元素类型
                    bufferSize += CalculateBufferSize(item, ref path, ref depth); //元素
                }
            }
            else if (type.IsValueType && !type.IsPrimitive && !type.IsEnum &&
                     !typeof(ISnapshotable).IsAssignableFrom(type))
            {
                // Structs that are not ISnapshotable are sized field by field by reflection.
                // Static fields are included by the binding flags. Ignored, readonly, const and
                // auto-property backing fields are skipped, as for ISnapshotable fields below.
                LSLog.LogErrorFormat("CalculateBufferSize Struct类型:{0}", type.FullName);
                var fields = type.GetFields(
                    BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                foreach (var field in fields)
                {
                    if (field.IsDefined(typeof(IgnoreSnapshotAttribute), false) || field.IsInitOnly || field.IsLiteral ||
                        field.Name.Contains("k__BackingField"))
                    {
                        continue;
                    }

                    object v = field.GetValue(obj);
                    bufferSize += CalculateBufferSize(v, ref path, ref depth);
                }
            }
            else
            {
                if (obj is ISnapshotable)
                {
                    // An object met before is written as its marker and lstCache index only.
                    if (SnapshotManager.lstCache.Contains((ISnapshotable)obj))
                    {
                        return bufferSize + 4;
                    }

                    // Adding the object before walking its fields ends cycles: a field pointing
                    // back here hits the Contains check and costs 4 bytes instead of recursing
                    // without end.
                    SnapshotManager.lstCache.Add((ISnapshotable)obj);
                    SnapshotManager.TypeHandlerInfo typeHandlerInfo = SnapshotManager._typeInfo[type];
                    var fields = SnapshotManager.GetSnapshotFields(type);
                    foreach (var field in fields)
                    {
                        if (field.IsDefined(typeof(IgnoreSnapshotAttribute), false) || field.IsInitOnly || field.IsLiteral ||
                            field.Name.Contains("k__BackingField"))
                        {
                            continue;
                        }

                        object v = field.GetValue(obj);
                        string newPath = path + string.Format("--{0}({1})", field.Name, type.FullName);
                        bufferSize += CalculateBufferSize(v, ref path, ref depth);
                    }
                }
                else
                {
                    // Any other type adds only what is already counted, which is 4 for a
                    // reference-type header.
                    LSLog.LogErrorFormat("CalculateBufferSize 不支持的类型:{0}", type.FullName);
                }
            }

            return bufferSize;
        }
    }
}
