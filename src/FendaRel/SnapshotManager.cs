/*
 * Converts objects into a flat byte array and back by reflecting over their fields once and
 * keeping a pair of delegates per field. RegisterType walks a type and the types it reaches
 * through fields, caching a constructor delegate, a TypeHandlerInfo and a buffer queue for each
 * one. A type's handlers call SerializeDynamic and DeserializeDynamic, which write and read
 * primitives, strings, enums, Type values, arrays, List, Dictionary and Queue instances and
 * snapshot objects. Snapshot objects are deduplicated through the shared lstCache list, so a
 * second reference to the same object is written as an index into that list. SetIgnoreTypeList
 * must run before registering or serializing, because every path asks CheckIgnore first; Init must
 * run first for GetRealType to search the two game assemblies before the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = System.Object;

namespace FendaRel
{
    /// <summary>
    /// Static registry and codec for snapshots; every member is static, so registrations, the
    /// ignore list and lstCache are shared by all callers in the process.
    /// </summary>
    public class SnapshotManager
    {
        // 类型处理程序集
        public class TypeHandlerInfo
        {
            /// <summary>
            /// Serializers and DeSerializers are index-parallel: entry i of each handles the same
            /// field, and a type's byte layout is the concatenation of what its Serializers write
            /// in list order.
            /// </summary>
            public List<FieldSerializer>   Serializers   = new List<FieldSerializer>();
            public List<FieldDeserializer> DeSerializers = new List<FieldDeserializer>();
        }

        /// <summary>
        /// Holds one entry per registered non-container type. List, Queue, Dictionary and array
        /// types never get an entry of their own; only their element, key and value types do. An
        /// entry is stored only after that type's nested types are registered, so during recursion
        /// ContainsKey is still false for it.
        /// </summary>
        public static Dictionary<Type, TypeHandlerInfo> _typeInfo = new Dictionary<Type, TypeHandlerInfo>();

        // 类型构造函数委托（预缓存）
        private static Dictionary<Type, Func<ISnapshotable>> _constructorCache =
            new Dictionary<Type, Func<ISnapshotable>>();

        // 内存池（重用byte[]）
        private static Dictionary<Type, Queue<byte[]>> _bufferPool = new Dictionary<Type, Queue<byte[]>>();


        // 循环依赖
        private static HashSet<Type> _registeringTypes = new HashSet<Type>();

        /// <summary>
        /// Types to skip entirely, read by CheckIgnore. CheckIgnore calls Contains on it with no
        /// null check, so it must be set through SetIgnoreTypeList before any registration or
        /// serialization. It also grows at runtime, because CheckIgnore appends subclasses of
        /// listed types.
        /// </summary>
        public static List<Type>        lstWhiteTypes;
        private       static int        classNum = 0;
        private       static int        fieldNum = 0;
        /// <summary>
        /// Snapshot objects in the order they were first written or first read. A marker of 2
        /// followed by an index points into this list, so an index is only meaningful if the list
        /// holds the same objects in the same order at capture and at restore. Nothing in this
        /// class clears it.
        /// </summary>
        public static List<ISnapshotable> lstCache = new List<ISnapshotable>();
        /// <summary>
        /// Gates the per-field trace logs in the handlers and in SerializeDynamic and
        /// DeserializeDynamic.
        /// </summary>
        private       static bool       bLog     = false;

        /// <summary>
        /// Writes one field of obj into buffer starting at baseOffset and moves baseOffset past the
        /// bytes written. The next handler continues from there, which is how consecutive fields
        /// end up packed with no gaps.
        /// </summary>
        public delegate void FieldSerializer
        (
            Object obj, byte[] buffer,
            ref int
                baseOffset); //作为一个名称是FieldSerializer的委托变量它的类型是void( Object obj, byte[] buffer, ref int baseOffset);

        /// <summary>
        /// Mirror of FieldSerializer: it reads at baseOffset, stores the value into obj's field and
        /// advances baseOffset by exactly the count its serializer wrote, or every later field is
        /// read from the wrong position.
        /// </summary>
        public delegate void FieldDeserializer
        (
            Object obj, byte[] buffer,
            ref int
                baseOffset); //作为一个名称是FieldDeserializer的委托变量它的类型是void( Object obj, byte[] buffer, ref int baseOffset);

        /// <summary>
        /// Set by Init and searched first by GetRealType; they stay null if no loaded assembly name
        /// matches.
        /// </summary>
        private static Assembly BattleLogic_Assmebly;
        private static Assembly GameData_Assmebly;

        /// <summary>
        /// Scans the assemblies loaded at the moment of the call, so an assembly loaded later is
        /// not picked up here. GetRealType still finds it through its fallback search over all
        /// assemblies.
        /// </summary>
        public static void Init()
        {
            foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
            {
                // This is a substring test on the full name, and when several assemblies match,
                // the last one enumerated wins.
                if (item.FullName.Contains("BattleLogic"))
                {
                    BattleLogic_Assmebly = item;
                }

                if (item.FullName.Contains("GameData"))
                {
                    GameData_Assmebly = item;
                }
            }
        }

        /// <summary>
        /// Convenience overload. The constraints apply only to this generic form; the Type overload
        /// accepts anything.
        /// </summary>
        public static void RegisterType<T>() where T : ISnapshotable, new()
        {
            RegisterType(typeof(T));
        }

        /// <summary>
        /// Registers the types reachable from type. Containers recurse into their element, key or
        /// value types without registering the container itself. orignal carries a "type's field"
        /// description that only appears in the cycle error log.
        /// </summary>
        public static void RegisterType(Type type, string orignal = null)
        {
            // For List<T> and Queue<T>, the element type is passed on unconditionally, because the
            // non-container branch below already returns early for types that are registered.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.GetGenericArguments()[0];
                RegisterType(elementType);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Queue<>))
            {
                var elementType = type.GetGenericArguments()[0];
                RegisterType(elementType);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // Key and value types are registered independently. For example, Dictionary<int,
                // Unit> skips int as a primitive and registers only Unit.
                var keyType = type.GetGenericArguments()[0];
                if (!_typeInfo.ContainsKey(keyType))
                {
                    RegisterType(keyType);
                }

                var valueType = type.GetGenericArguments()[1];
                if (!_typeInfo.ContainsKey(valueType))
                {
                    RegisterType(valueType);
                }
            }
            else if (type.IsArray)
            {
                // For arrays, registration goes to the element type; int[][] recurses once more
                // into int[] and then stops at int.
                var elementType = type.GetElementType();
                if (!_typeInfo.ContainsKey(elementType))
                {
                    RegisterType(elementType);
                }
            }
            else
            {
                // Registration is idempotent: an already-registered, primitive or Type-typed
                // argument returns without changes. Enums, strings and structs do go through the
                // full registration.
                if (_typeInfo.ContainsKey(type)) return;
                if (type.IsPrimitive || type == typeof(Type)) return;
                // Ignored types and subclasses of ignored types get no handlers, no constructor
                // and no pool entry.
                if (CheckIgnore(type)) return;

                // 检测循环依赖
                if (_registeringTypes.Contains(type))
                {
                    LSLog.LogErrorFormat("检测到循环依赖:{0}===orignal:{1}", type.FullName,orignal);
                    return;
                }

                // The type is marked before any recursion, which is what lets the check above
                // detect a return to it.
                _registeringTypes.Add(type);
                // The order matters. Nested types are registered before GenerateTypeHandlers runs,
                // so their _typeInfo entries exist when this type's handlers are built. The
                // constructor delegate calls Activator.CreateInstance lazily, so a type without a
                // parameterless constructor fails only when the delegate is invoked.
                try
                {
                    // 预生成构造函数委托
                    _constructorCache[type] = () => (ISnapshotable) Activator.CreateInstance(type);

                    // 递归处理嵌套类型
                    RegisterNestedTypes(type);

                    // 生成字段处理器
                    _typeInfo[type] = GenerateTypeHandlers(type);

                    // 初始化缓冲区池
                    _bufferPool[type] = new Queue<byte[]>();
                }
                finally
                {
                    // Removal happens in finally, so an exception during handler generation does
                    // not leave the type marked and make every later attempt look like a cycle.
                    _registeringTypes.Remove(type);
                }
            }
        }

        /// <summary>
        /// Depth-first pass over the fields of rootType that registers field types implementing
        /// ISnapshotable. It applies the same skip rules as GenerateTypeHandlers, so both see the
        /// same set of fields.
        /// </summary>
        private static void RegisterNestedTypes(Type rootType)
        {
            // 深度优先注册所有嵌套类型
            var fields = GetSnapshotFields(rootType);

            foreach (var field in fields)
            {
                // 跳过只可读的,ignormask特性的private的
                if (Attribute.IsDefined(field, typeof(IgnoreSnapshotAttribute)) ||
                    field.IsInitOnly ||
                    field.IsLiteral
                    || field.Name.Contains("k__BackingField"))
                {
                    continue;
                }

                // Only fields whose declared type implements ISnapshotable are followed here.
                // Container, array and struct fields are registered later, from inside
                // GenerateTypeHandlers.
                var fieldType = field.FieldType;

                // 非ISnapshotable类型不处理
                if (!typeof(ISnapshotable).IsAssignableFrom(fieldType) || _typeInfo.ContainsKey(fieldType))
                {
                    continue;
                }

                // The "root's field" string is used only for the cycle error message in
                // RegisterType.
                RegisterType(fieldType,string.Format("{0}的{1}",rootType.FullName,field.Name));
            }
        }

        /// <summary>
        /// The type's fields, followed by the private instance fields of each base class, which
        /// FlattenHierarchy does not return.
        /// </summary>
        public static FieldInfo[] GetSnapshotFields(Type type)
        {
            // Static is in the flags, so static fields of the type and, through FlattenHierarchy,
            // public and protected statics of its bases are returned too. Any such static that is
            // neither const nor readonly is written and restored with each instance.
            var fs = type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                    BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            // Walks every base class up to object. DeclaredOnly with NonPublic returns each base's
            // own private fields once, and the f.IsPrivate filter drops the protected and internal
            // ones already included above.
            for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                fs = fs.Concat(baseType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsPrivate)).ToArray();
            }

            return fs;
        }

        /// <summary>
        /// Returns the delegate stored by RegisterType; it does not register on demand.
        /// </summary>
        public static Func<ISnapshotable> GetConstructor(Type type)
        {
            if (_constructorCache.TryGetValue(type, out var constructor))
            {
                return constructor;
            }

            // Reached for any type that was never registered or that RegisterType skipped as
            // primitive, ignored or a container.
            throw new NotSupportedException("No constructor cached for " + type.Name);
        }

        /// <summary>
        /// Builds one serializer and one deserializer per kept field by testing the field type
        /// against a fixed chain of cases. The first matching case wins. A struct that implements
        /// ISnapshotable, for example, falls through the struct case and is handled as
        /// ISnapshotable.
        /// </summary>
        private static TypeHandlerInfo GenerateTypeHandlers(Type type)
        {
            var info = new TypeHandlerInfo();
            // An ignored type yields empty handler lists, so it writes and reads zero bytes.
            if (CheckIgnore(type))
            {
                return info;
            }

            // Serializers and DeSerializers are filled in the same field order from one
            // GetSnapshotFields call, and the byte layout is just that order. Adding, removing or
            // reordering fields makes older buffers unreadable.
            var fs = GetSnapshotFields(type);
            // field is declared inside the loop body, so each lambda below captures its own
            // FieldInfo and not the last one of the loop.
            for (var i = 0; i < fs.Length; i++)
            {
                var field = fs[i];
                // 跳过只可读的,ignormask特性的private的
                if (Attribute.IsDefined(field, typeof(IgnoreSnapshotAttribute)) ||
                    field.IsInitOnly ||
                    field.IsLiteral
                    || field.Name.Contains("k__BackingField"))
                {
                    continue;
                }

                var fieldType = field.FieldType;
                // A field whose type is ignored gets no handlers and takes no space in the layout.
                if (CheckIgnore(fieldType))
                {
                    continue;
                }

                // 基元类型处理
                if (fieldType == typeof(byte))
                {
                    // Each case pairs a serializer that reads the field by reflection with a
                    // deserializer that writes it back. The serializer and deserializer of a case
                    // must consume the same number of bytes.
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[byte] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        // These casts unbox, so they require the field's exact runtime type. A
                        // byte field boxes as byte, which keeps the cast valid.
                        var value = (byte)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[byte] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (byte)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(char))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[char] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        var value = (char)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[char] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (char)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(short))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[short] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        var value = (short)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[short] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (short)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(ushort))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[ushort] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        var value = (ushort)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[ushort]Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (ushort)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(int))
                {
                    // Example: an int field holding 5 at offset 10 writes four bytes through
                    // BitConverter and leaves offset at 14; the matching deserializer reads the
                    // same four bytes back.
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        var value = (int) field.GetValue(obj);
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[int] Serializers:{0}({2}的{3})--{4} offset:{1}", fieldType.Name, offset, type.FullName, field.Name, value);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[int] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (int) DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(uint))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[uint] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        var value = (uint)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[uint] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (uint)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(long))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[long] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (long)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[long] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        // The long read comes back boxed as object and is unboxed to long only at
                        // the SetValue call.
                        var value = DeserializeDynamic(null, buffer, ref offset, fieldType);

                        field.SetValue(obj, (long)value);
                    });
                }
                else if (fieldType == typeof(ulong))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[ulong] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (ulong)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[ulong] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (ulong)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(float))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[float] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (float)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[float] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (float)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(double))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[double] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (double)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[double] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        var value = (double)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                else if (fieldType == typeof(bool))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[bool] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (bool)field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[bool] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (bool)DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                // 字符串特殊处理
                else if (fieldType == typeof(string))
                {
                    // Strings go through the reference-type marker path in SerializeDynamic, so a
                    // null string costs four bytes and a non-null one costs 4 + 4 + its UTF-8
                    // length.
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[string] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (string) field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[string] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (string) DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                //  引用特殊处理
                else if (fieldType == typeof(Object))
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[object] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // The declared type object, not the runtime type, is passed down as
                        // targetType.
                        var value = field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[object] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        // The current field value is handed to DeserializeDynamic as the instance
                        // to reuse.
                        var oldValue = field.GetValue(obj);
                        var value = DeserializeDynamic(oldValue, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }
                // 枚举类型（自动处理为基元类型）
                else if (fieldType.IsEnum)
                {
                    // Enums are written as a four-byte Int32 by SerializeDynamic and rebuilt with
                    // Enum.ToObject on read.
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Enum] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (Enum) field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Enum] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);
                        var value = (Enum) DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                // 类型处理（具体类型名称存储）
                else if (fieldType == typeof(Type) || fieldType.FullName == "System.RuntimeType")
                {
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Type] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (Type) field.GetValue(obj);
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Type] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = (Type) DeserializeDynamic(null, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                // 数组类型处理
                else if (fieldType.IsArray)
                {
                    // The element type is registered at build time so nested handlers exist before
                    // any array is written.
                    var elementType = fieldType.GetElementType();
                    if (!_typeInfo.ContainsKey(elementType))
                    {
                        RegisterType(elementType);
                    }

                    // 特殊处理数组类型
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Array] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var target = (Array) field.GetValue(obj);
                        SerializeDynamic(target, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Array] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // The existing array is passed along so DeserializeDynamic can refill it
                        // in place when the stored length matches.
                        var target = (Array) field.GetValue(obj);
                        var value  = DeserializeDynamic(target, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                // 容器类型支持（List<T>）
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    // Passing the List type registers its element type through the container
                    // branch of RegisterType.
                    RegisterType(fieldType);
                    var elementType = fieldType.GetGenericArguments()[0];

                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[List] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var list = (System.Collections.IList) field.GetValue(obj);
                        SerializeDynamic(list, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[List] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // The current list is reused: its surviving elements are updated in place
                        // and extra ones are removed by DeserializeDynamic.
                        var list  = (System.Collections.IList) field.GetValue(obj);
                        var value = DeserializeDynamic(list, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                // 容器类型支持（Dictionary<T1,T2>）
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    // Registers both the key type and the value type before the handlers are
                    // created.
                    RegisterType(fieldType);
                    var keyType   = fieldType.GetGenericArguments()[0];
                    var valueType = fieldType.GetGenericArguments()[1];

                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Dictionary] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var dictionary = (System.Collections.IDictionary) field.GetValue(obj);
                        SerializeDynamic(dictionary, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Dictionary] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // The live dictionary is passed in, so entries whose key survives keep
                        // their object and are restored in place.
                        var dictionary = (System.Collections.IDictionary) field.GetValue(obj);
                        var value      = DeserializeDynamic(dictionary, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                //队列IQueue对应Queue类，FIFO，Enqueue()入队；Dequeue()出队，Peek()查看队头
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(Queue<>))
                {
                    // Registers the element type, just as for List.
                    RegisterType(fieldType);
                    var elementType = fieldType.GetGenericArguments()[0];

                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Queue] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var queue = (System.Collections.ICollection) field.GetValue(obj);
                        SerializeDynamic(queue, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Queue] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // The live queue is drained and refilled by DeserializeDynamic, reusing
                        // old elements by position.
                        var queue = (System.Collections.ICollection) field.GetValue(obj);
                        var value = DeserializeDynamic(queue, buffer, ref offset, fieldType);
                        field.SetValue(obj, value);
                    });
                }

                //如果该系统参数是值类型，但不是基础类型，且不是枚举类型，且不能赋值给ISnapshotable类型变量，上边已经Contain因此是个struct类型，例如：VInt3
                else if (fieldType.IsValueType && !fieldType.IsPrimitive && !fieldType.IsEnum &&
                         !typeof(ISnapshotable).IsAssignableFrom(fieldType))
                {
                    // Plain structs get their own _typeInfo entry. Their fields are written inline
                    // through that entry's handlers, with no marker, length or type name around
                    // them.
                    LSLog.LogErrorFormat("RegisterNestedTypes Struct类型:{0}",  fieldType.FullName);
                    if (!_typeInfo.ContainsKey(fieldType))
                    {
                        RegisterType(fieldType);
                    }


                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Struct] Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // GetValue returns a boxed copy of the struct, and the struct's own
                        // serializers read their fields from that box.
                        var value       = field.GetValue(obj);
                        var handlerInfo = _typeInfo[fieldType];

                        foreach (var fieldFS in handlerInfo.Serializers)
                        {
                            fieldFS.Invoke(value, buffer, ref offset);
                        }

                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[Struct]  Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // A fresh boxed default is created so the nested FieldInfo.SetValue calls
                        // write into the box. SetValue then copies the filled box into the owner's
                        // field. Writing into an unboxed local would not reach the owner.
                        var value       = Activator.CreateInstance(fieldType);
                        var handlerInfo = _typeInfo[fieldType];

                        foreach (var fieldFS in handlerInfo.DeSerializers)
                        {
                            fieldFS.Invoke(value, buffer, ref offset);
                        }

                        field.SetValue(obj, value);
                    });

                }

                // ISnapshottable类型（所有子类）
                else if (typeof(ISnapshotable).IsAssignableFrom(fieldType))
                {
                    // Snapshot-object fields delegate to SerializeDynamic, which handles null,
                    // back-references through lstCache and the object's own CaptureSnapshot.
                    info.Serializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[ISnapshotable]  Serializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        var value = field.GetValue(obj) as ISnapshotable;
                        SerializeDynamic(value, buffer, ref offset, fieldType);
                    });

                    info.DeSerializers.Add((obj, buffer, ref offset) =>
                    {
                        if (bLog) LSLog.LogFormat(LSLogTag.Default, "[ISnapshotable] Derializers:{0}({2}的{3}) offset:{1}", fieldType.Name, offset, type.FullName, field.Name);

                        // The current object is passed down, so RestoreSnapshot updates it in
                        // place instead of replacing it, unless the buffer holds a null or a
                        // back-reference.
                        var value = field.GetValue(obj) as ISnapshotable;
                        field.SetValue(obj, DeserializeDynamic(value, buffer, ref offset, fieldType));
                    });
                }
                else
                {
                    // An unmatched field type only produces an error log. No handler is added, so
                    // the field is absent from the layout on both sides.
                    LSLog.LogErrorFormat("RegisterNestedTypes 不支持的类型:{0}({1} 的 {2})", fieldType.FullName, type.FullName, field.Name);
                }
            }

            // The returned lists may be empty, for example for an ignored type or a type whose
            // fields are all skipped.
            return info;
        }


        /// <summary>
        /// Writes value at offset and advances offset. Every reference type is preceded by a
        /// four-byte marker; value types are written bare. Multi-byte values use BitConverter, so
        /// byte order follows the platform's endianness. The caller must supply a buffer large
        /// enough for all of it, because nothing here grows or checks the buffer.
        /// </summary>
        static void SerializeDynamic(Object value, byte[] buffer, ref int offset, Type targetType)
        {
            // An ignored type writes nothing, and DeserializeDynamic reads nothing for it, which
            // keeps both sides aligned.
            if (CheckIgnore(targetType))
            {
                return;
            }

            //值类型由一边保证，不会出现null,但是引用类型可能出现
            //但是引用类型，且是相同对象，则应该要双方引用到一个对象，不能重新生成对象
            if (!targetType.IsValueType)
            {
                // A null reference is written as the single marker -1, and nothing else follows
                // it.
                if (value == null)
                {
                    BitConverter.GetBytes(-1).CopyTo(buffer, offset);
                    offset += 4;
                    return;
                }
                else
                {
                    // Snapshot objects are excluded here because their branch below writes its own
                    // marker of 1 or 2.
                    if (!typeof(ISnapshotable).IsAssignableFrom(targetType))
                    {
                        BitConverter.GetBytes(1).CopyTo(buffer, offset);
                        offset += 4;
                    }
                }
            }


            // The single-byte and fixed-size branches below write exactly 1, 2, 4 or 8 bytes,
            // matching the reads in DeserializeDynamic.
            if (targetType == typeof(byte))
            {
                buffer[offset++] = (byte)value;
            }
            else if (targetType == typeof(char))
            {
                BitConverter.GetBytes((char)value).CopyTo(buffer, offset);
                offset += 2;
            }
            else if (targetType == typeof(short))
            {
                BitConverter.GetBytes((short)value).CopyTo(buffer, offset);
                offset += 2;
            }
            else if (targetType == typeof(ushort))
            {
                BitConverter.GetBytes((ushort)value).CopyTo(buffer, offset);
                offset += 2;
            }
            else if (targetType == typeof(int))
            {
                // Convert.ToInt32 is used here instead of an unboxing cast, so any convertible
                // boxed value is accepted.
                BitConverter.GetBytes(Convert.ToInt32(value)).CopyTo(buffer, offset);
                offset += 4;
            }
            else if (targetType == typeof(uint))
            {
                BitConverter.GetBytes((uint)value).CopyTo(buffer, offset);
                offset += 4;
            }
            else if (targetType == typeof(long))
            {
                BitConverter.GetBytes((long)value).CopyTo(buffer, offset);
                offset += 8;
            }
            else if (targetType == typeof(ulong))
            {
                BitConverter.GetBytes((ulong)value).CopyTo(buffer, offset);
                offset += 8;
            }
            else if (targetType == typeof(float))
            {
                BitConverter.GetBytes((float)value).CopyTo(buffer, offset);
                offset += 4;
            }
            else if (targetType == typeof(double))
            {
                BitConverter.GetBytes((double)value).CopyTo(buffer, offset);
                offset += 8;
            }
            else if (targetType == typeof(bool))
            {
                // A bool is stored as one byte, 1 or 0. On read, only 1 counts as true.
                buffer[offset++] = (byte) ((bool) value ? 1 : 0);
            }
            else if (targetType == typeof(string))
            {
                // Example: "abc" becomes marker 1, length 3 and three bytes, 11 bytes in all. The
                // length is counted in UTF-8 bytes, not chars, so non-ASCII text still matches the
                // read.
                var str = (string) value;
                var len = Encoding.UTF8.GetByteCount(str);
                BitConverter.GetBytes(len).CopyTo(buffer, offset);
                offset += 4;
                Encoding.UTF8.GetBytes(str, 0, str.Length, buffer, offset);
                offset += len;
                if(bLog) LSLog.LogFormat(LSLogTag.Default, "[SerializeDynamic] type:{0}({1}) offset:{2}", targetType, str, offset);
            }

            else if (targetType.IsEnum)
            {
                // The enum is converted to Int32 and stored in four bytes, the same width for
                // every enum.
                var enumValue = Convert.ToInt32(value);
                BitConverter.GetBytes(enumValue).CopyTo(buffer, offset);
                offset += 4;
            }

            else if (targetType == typeof(Type) || targetType.FullName == "System.RuntimeType")
            {
                // The Type is stored as its FullName in the same length-prefixed UTF-8 form as a
                // string, and is looked up again by GetRealType on read.
                var tValue     = (Type) value;
                var   tValueName = tValue.FullName;
                var len    = Encoding.UTF8.GetByteCount(tValueName);
                BitConverter.GetBytes(len).CopyTo(buffer, offset);
                offset += 4;
                Encoding.UTF8.GetBytes(tValueName, 0, tValueName.Length, buffer, offset);
                offset += len;
                if(bLog) LSLog.LogFormat(LSLogTag.Default, "[SerializeDynamic] type:{0}({1}) offset:{2}", targetType, tValueName, offset);
            }
            else if (targetType.IsArray)
            {
                // 特殊处理数组类型
                var tValue     = (Array) value;
                // The layout is a four-byte count, then a type name and the data for each element.
                // Per-element names let a base-typed array hold subclasses.
                var arrayLengh = tValue.Length;
                BitConverter.GetBytes(arrayLengh).CopyTo(buffer, offset);
                offset += 4;
                var elementType = targetType.GetElementType();
                for (var i = 0; i < arrayLengh; i++)
                {
                    // A null element keeps the type used for the previous element, or the declared
                    // element type for the first one, and is then written as a null marker.
                    var itemValue = tValue.GetValue(i);
                    if (itemValue != null)
                        elementType = itemValue.GetType();
                    var elementTypeName = elementType.FullName;

                    //写入类型
                    SerializeDynamic(elementTypeName, buffer, ref offset, typeof(string));
                    //写入数据
                    SerializeDynamic(itemValue, buffer, ref offset, elementType);
                }
            }
            // 容器类型支持（List<T>）
            else if (targetType.IsGenericType &&
                     targetType.GetGenericTypeDefinition() == typeof(List<>)) //List<ISnapshotable>
            {
                var tValue     = (System.Collections.IList) value;
                // The Count fallback covers a null list, but a null list has already returned
                // after its -1 marker above.
                var listLength = tValue != null ? tValue.Count : 0;
                BitConverter.GetBytes(listLength).CopyTo(buffer, offset);
                offset += 4;
                var elementType = targetType.GetGenericArguments()[0];
                // Elements go out in index order, each as its runtime type name followed by its
                // data, the same layout as arrays.
                foreach (var item in tValue)
                {

                    if (item != null)
                        elementType = item.GetType();
                    var elementTypeName = elementType.FullName;

                    //写入类型
                    SerializeDynamic(elementTypeName, buffer, ref offset, typeof(string));
                    //写入数据
                    SerializeDynamic(item, buffer, ref offset, elementType);
                }

            }
            // 容器类型支持（Dictionary<T1,T2>）
            else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // The layout is a four-byte count, then for each entry the key, the value's type
                // name and the value.
                var tValue  = (System.Collections.IDictionary) value;
                var dicLeng = tValue.Count;
                BitConverter.GetBytes(dicLeng).CopyTo(buffer, offset);
                offset += 4;

                var keyType   = targetType.GetGenericArguments()[0];
                var valueType = targetType.GetGenericArguments()[1];
                foreach (System.Collections.DictionaryEntry item in tValue)
                {
                    // Keys are written with the declared key type and no type name, so a key whose
                    // runtime type differs is still encoded as the declared type.
                    SerializeDynamic(item.Key, buffer, ref offset, keyType);
                    if(bLog) LSLog.LogFormat(LSLogTag.Default, "[SerializeDynamic] Dictionary key:{0}({1}) offset:{2}", keyType, item.Key, offset);

                    // As with arrays, a null value reuses the previous value's type for its name
                    // and is then written as -1.
                    if (item.Value != null)
                        valueType = item.Value.GetType();
                    var ValueTypeName = valueType.FullName;

                    //写入类型
                    SerializeDynamic(ValueTypeName, buffer, ref offset, typeof(string));
                    if(bLog) LSLog.LogFormat(LSLogTag.Default, "[SerializeDynamic] Dictionary valueTypeName:{0}({1}) offset:{2}", typeof(string), ValueTypeName, offset);
                    //写入数据
                    SerializeDynamic(item.Value, buffer, ref offset, valueType);
                    if(bLog) LSLog.LogFormat(LSLogTag.Default, "[SerializeDynamic] Dictionary value:{0}({1}) offset:{2}", valueType, item.Value, offset);
                }
            }
            //队列IQueue对应Queue类，FIFO，Enqueue()入队；Dequeue()出队，Peek()查看队头
            else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Queue<>))
            {
                // Queues use the same count-then-named-elements layout, enumerated from head to
                // tail.
                var tValue         = (System.Collections.ICollection) value;
                var elementTypeCou = tValue.Count;
                BitConverter.GetBytes(elementTypeCou).CopyTo(buffer, offset);
                offset += 4;

                var elementType = targetType.GetGenericArguments()[0];
                // Enumeration does not dequeue, so the live queue is unchanged by serialization.
                foreach (var item in tValue)
                {
                    if (item != null)
                        elementType = item.GetType();
                    var elementTypeName = elementType.FullName;

                    //写入类型
                    SerializeDynamic(elementTypeName, buffer, ref offset, typeof(string));
                    //写入数据
                    SerializeDynamic(item, buffer, ref offset, elementType);
                }
            }
            else if (typeof(ISnapshotable).IsAssignableFrom(targetType))
            {
                // 如果已经缓存了，不再存储
                if (lstCache.Contains(value))
                {
                    // A repeated object is written as marker 2 plus its lstCache index, eight
                    // bytes in all, and its content is not written again.
                    BitConverter.GetBytes(2).CopyTo(buffer, offset);
                    offset += 4;
                    // 写入缓存序号，恢复时引用同一个对象
                    BitConverter.GetBytes(lstCache.IndexOf((ISnapshotable)value)).CopyTo(buffer, offset);
                    offset += 4;
                }
                else
                {
                    // The object is added to lstCache before CaptureSnapshot runs. A reference
                    // back to it from inside its own fields therefore already finds it and becomes
                    // a 2 + index pair, which is what keeps cycles finite. Example: A holds B and
                    // B holds A. A gets index 0 and B index 1, and B's field is written as 2, 0.
                    BitConverter.GetBytes(1).CopyTo(buffer, offset);
                    offset += 4;
                    lstCache.Add((ISnapshotable)value);
                    ((ISnapshotable) value).CaptureSnapshot(buffer, ref offset);
                }
            }

            else
            {
                // Nothing is written for an unsupported type, and DeserializeDynamic also reads
                // nothing for it, so offsets stay aligned.
                LSLog.LogErrorFormat("SerializeDynamic 不支持的类型:{0}", targetType.FullName);
            }
        }

        /// <summary>
        /// Reads a value of targetType at offset and advances offset by the exact amount
        /// SerializeDynamic wrote. obj is an existing instance to reuse for arrays, collections and
        /// snapshot objects; it is ignored for scalars. The return value is what the caller must
        /// store, because a new instance may replace obj.
        /// </summary>
        private static object DeserializeDynamic(object obj, byte[] buffer, ref int offset, Type targetType)
        {
            // An ignored type consumes no bytes and hands back whatever instance the caller passed
            // in.
            if (CheckIgnore(targetType))
            {
                return obj;
            }


            //读取指针变标识
            int str = -1;
            //值类型不由对方控制
            //但是引用类型，且是相同对象，则应该要双方引用到一个对象，不能重新生成对象
            if (!targetType.IsValueType)
            {
                // Every reference type carries a four-byte marker read here: -1 means null and
                // returns immediately, 1 means a value follows, and 2 (written only for snapshot
                // objects already in lstCache) means the object was captured earlier, so only its
                // lstCache index follows.
                str    = BitConverter.ToInt32(buffer, offset);
                // The marker is kept in str so the snapshot-object branch can tell a fresh object
                // (1) from a back-reference (2) without reading again.
                offset += 4;
                if (str == -1)
                {
                    return null;
                }
            }

            if (targetType == typeof(byte))
            {
                // The scalar branches below return boxed values that the handlers unbox to the
                // field type.
                return buffer[offset++];
            }
            else if (targetType == typeof(char))
            {
                var temp = BitConverter.ToChar(buffer, offset);
                offset += 2;
                return temp;
            }
            else if (targetType == typeof(short))
            {
                var temp = BitConverter.ToInt16(buffer, offset);
                offset += 2;
                return temp;
            }
            else if (targetType == typeof(ushort))
            {
                var temp = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                return temp;
            }
            else if (targetType == typeof(int))
            {
                var temp = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                return temp;
            }
            else if (targetType == typeof(uint))
            {
                var temp = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                return temp;
            }
            else if (targetType == typeof(long))
            {
                var temp = BitConverter.ToInt64(buffer, offset);
                offset += 8;
                return temp;
            }
            else if (targetType == typeof(ulong))
            {
                var temp = BitConverter.ToUInt64(buffer, offset);
                offset += 8;
                return temp;
            }
            else if (targetType == typeof(float))
            {
                var temp = BitConverter.ToSingle(buffer, offset);
                offset += 4;
                return temp;
            }
            else if (targetType == typeof(double))
            {
                var temp = BitConverter.ToDouble(buffer, offset);
                offset += 8;
                return temp;
            }
            else if (targetType == typeof(bool))
            {
                // Any stored byte other than 1 reads as false.
                var temp = buffer[offset++] == 1;
                return temp;
            }
            else if (targetType == typeof(string))
            {
                // The length is in bytes, so GetString consumes exactly the span the writer
                // produced. Example: length 3 reads three bytes and moves offset by 3.
                int len  = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                var str2 = Encoding.UTF8.GetString(buffer, offset, len);
                offset += len;
                if(bLog) LSLog.LogFormat(LSLogTag.Default, "[DeserializeDynamic] type:{0}({1}) offset:{2}", targetType, str2, offset);
                return str2;
            }
            else if (targetType.IsEnum)
            {
                // The Int32 is turned back into a value of the concrete enum type so that SetValue
                // accepts it.
                var tEm = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                return Enum.ToObject(targetType, tEm);
            }
            else if (targetType == typeof(Type) || targetType.FullName == "System.RuntimeType")
            {
                // 读取并解析类型（需与序列化保持完全一致顺序）
                var len           = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                var          str1 = Encoding.UTF8.GetString(buffer, offset, len);
                offset += len;
                // GetRealType returns null for a name no loaded assembly knows, and that null is
                // returned as the field value.
                var t = GetRealType(str1);
                if(bLog) LSLog.LogFormat(LSLogTag.Default, "[DeserializeDynamic] type:{0}({1}) offset:{2}", targetType, t, offset);
                return t;
            }
            // 数组类型处理
            else if (targetType.IsArray)
            {
                // 特殊处理数组类型
                int arrayLength = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                Type elementType = targetType.GetElementType();

                // The existing array is reused only when its length equals the stored count.
                // Otherwise a new array replaces it and old elements are not carried over.
                Array target = obj as Array;
                // 尝试复用数组
                if (target == null || target.Length != arrayLength)
                {
                    target = Array.CreateInstance(elementType, arrayLength);
                }

                for (int i = 0; i < arrayLength; i++)
                {
                    // Each element is preceded by its type name. ResolveElementType throws if that
                    // type is unknown or is not assignable to the declared element type.
                    var str2 = (string)DeserializeDynamic(null, buffer, ref offset, typeof(string));
                    elementType = ResolveElementType(str2, targetType.GetElementType());
                    // The slot's current value is passed along, so snapshot-object elements at the
                    // same index are restored in place.
                    var item = DeserializeDynamic(target.GetValue(i), buffer, ref offset, elementType);
                    target.SetValue(item, i);
                }
                return target;
            }
            // 容器类型支持（List<T>）处理
            else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(List<>))
            {

                int listLength = BitConverter.ToInt32(buffer, offset);
                offset += 4;

                Type elementType = targetType.GetGenericArguments()[0];
                // A null list is replaced by a new List of the declared element type. An existing
                // list keeps its identity.
                var target       = (System.Collections.IList) obj;
                if (target == null)
                {
                    target = (System.Collections.IList) Activator.CreateInstance(
                        typeof(List<>).MakeGenericType(elementType));
                }

                // 数据恢复
                for (int i = 0; i < listLength; i++)
                {
                    var str2 = (string)DeserializeDynamic(null, buffer, ref offset, typeof(string));
                    elementType = ResolveElementType(str2, targetType.GetGenericArguments()[0]);

                    // Positions already present are overwritten with their restored element,
                    // reusing the old element object. Positions beyond the current Count are
                    // appended.
                    if (i < target.Count)
                    {
                        // 保留引用并更新内容
                        target[i] = DeserializeDynamic(target[i], buffer, ref offset, elementType);
                    }
                    else
                    {
                        var item = DeserializeDynamic(null, buffer, ref offset, elementType);
                        target.Add(item);
                    }
                }

                // 截断多余元素
                while (target.Count > listLength)
                {
                    // Elements beyond the stored count are removed from the end. Example: a live
                    // list of 5 restored from a count of 3 ends with 3 items.
                    target.RemoveAt(target.Count - 1);
                }

                return target;
            }
            // 容器类型支持（Dictionary<T1,T2>）
            else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                int dicLength = BitConverter.ToInt32(buffer, offset);
                offset += 4;

                var keyType   = targetType.GetGenericArguments()[0];
                var valueType = targetType.GetGenericArguments()[1];
                //获取集合实例
                System.Collections.IDictionary target = (System.Collections.IDictionary) obj;
                if (target == null)
                {
                    target = (System.Collections.IDictionary) Activator.CreateInstance(
                        typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
                }

                // Collects every key read from the buffer so stale keys can be found once all
                // entries are restored.
                List<Object> list_Key = new List<object>();
                for (int i = 0; i < dicLength; ++i)
                {
                    //恢复key
                    var key = DeserializeDynamic(null, buffer, ref offset, keyType);
                    // Keys are read with the declared key type, matching the writer, which stored
                    // no type name for keys.
                    if(bLog) LSLog.LogFormat(LSLogTag.Default, "[DeserializeDynamic] Dictionary key:{0}({1}) offset:{2}", keyType, key, offset);
                    //获取value类型
                    var str2 = (string)DeserializeDynamic(null, buffer, ref offset, typeof(string));
                    if(bLog) LSLog.LogFormat(LSLogTag.Default, "[DeserializeDynamic] Dictionary valueTypeName:{0}({1}) offset:{2}", typeof(string), str2, offset);
                    valueType = ResolveElementType(str2, targetType.GetGenericArguments()[1]);
                    //存储
                    if (target.Contains(key))
                    {
                        // An existing key keeps its entry, and its old value is passed down for
                        // in-place restoration.
                        target[key] = DeserializeDynamic(target[key], buffer, ref offset, valueType);
                        if(bLog) LSLog.LogFormat(LSLogTag.Default, "[DeserializeDynamic] Dictionary valuee:{0}({1}) offset:{2}", valueType, target[key], offset);
                    }
                    else
                    {
                        var value = DeserializeDynamic(null, buffer, ref offset, valueType);
                        if(bLog) LSLog.LogFormat(LSLogTag.Default, "[DeserializeDynamic] Dictionary valuee:{0}({1}) offset:{2}", valueType, value, offset);
                        target.Add(key, value);
                    }

                    list_Key.Add(key);
                }

                //移除多余key重复的key
                List<Object> list_Empty = new List<object>();
                // Stale keys are only collected in this loop. Removing them while enumerating the
                // dictionary would throw, so removal happens in the separate loop below.
                foreach (System.Collections.DictionaryEntry child in target)
                {
                    if (!list_Key.Contains((child.Key)))
                    {
                        list_Empty.Add(child.Key);
                    }
                }

                // After this loop the dictionary holds exactly the keys stored in the buffer.
                foreach (var child in list_Empty)
                {
                    target.Remove(child);
                }

                return target;
            }
            //队列IQueue对应Queue类，FIFO，Enqueue()入队；Dequeue()出队，Peek()查看队头
            else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Queue<>))
            {
                var tempLength = BitConverter.ToInt32(buffer, offset);
                offset += 4;

                // This repeats the null test on the count. A null queue has already returned after
                // its -1 marker above.
                if (tempLength == -1)
                    return null;

                var elementType = targetType.GetGenericArguments()[0];
                var target      = (System.Collections.ICollection) obj;
                if (target == null)
                {
                    target = (System.Collections.ICollection) Activator.CreateInstance(
                        typeof(Queue<>).MakeGenericType(elementType));
                }

                // Dequeue and Enqueue are called through reflection because the element type is
                // known only at runtime.
                var tempMethodInfo = targetType.GetMethod("Dequeue");
                var tEnqueue       = targetType.GetMethod("Enqueue");
                var oldLiveObject  = new List<object>();
                // Drains the live queue head first, so oldLiveObject[i] is the old element at
                // position i and can be reused for the restored element at that position.
                while (target.Count > 0)
                {
                    oldLiveObject.Add(tempMethodInfo.Invoke(target, null));
                }

                // Restored elements are enqueued in stored order, which rebuilds the original
                // head-to-tail order.
                for (var i = 0; i < tempLength; ++i)
                {
                    var str2 = (string)DeserializeDynamic(null, buffer, ref offset, typeof(string));
                    elementType = ResolveElementType(str2, targetType.GetGenericArguments()[0]);
                    object reObj = null;
                    if (i < oldLiveObject.Count)
                    {
                        reObj = DeserializeDynamic(oldLiveObject[i], buffer, ref offset, elementType);
                    }
                    else
                    {
                        reObj = DeserializeDynamic(null, buffer, ref offset, elementType);
                    }

                    // Old elements beyond the stored count are not re-enqueued, so the queue ends
                    // with exactly tempLength items.
                    tEnqueue.Invoke(target, new[] {reObj});
                }

                oldLiveObject.Clear();

                return target;
            }
            else if (typeof(ISnapshotable).IsAssignableFrom(targetType))
            {
                //读取指针变标识--带入方法时已经读取
                if (str != 2)
                {
                    // For marker 1, the live instance is reused, or a new one is created through
                    // its parameterless constructor. Marker 2 instead takes the object at the
                    // stored lstCache index and consumes four more bytes.
                    if (obj == null)
                    {
                        obj = Activator.CreateInstance(targetType);
                    }

                    // The object is added to lstCache before RestoreSnapshot, mirroring the
                    // writer, so a back-reference inside its own fields resolves to this same
                    // instance and indices match those written at capture.
                    lstCache.Add((ISnapshotable) obj);
                    ((ISnapshotable) obj).RestoreSnapshot(buffer, ref offset);
                }
                else
                {
                    // 已恢复过的对象，按序号取回
                    obj = lstCache[BitConverter.ToInt32(buffer, offset)];
                    offset += 4;
                }

                return obj;
            }
            else
            {
                // An unsupported type consumes no bytes and returns the caller's instance
                // unchanged.
                LSLog.LogErrorFormat("DeserializeDynamic 不支持的类型:{0}", targetType.FullName);
                return obj;
            }
        }

        /// <summary>
        /// Hands out a pooled array for type when the pool has one at least minSize long. A pooled
        /// array that is too short has already been dequeued and is dropped, and a new array of
        /// exactly minSize is allocated.
        /// </summary>
        public static byte[] RentBuffer(Type type, int minSize)
        {
            if (_bufferPool.TryGetValue(type, out var pool) && pool.Count > 0)
            {
                var tempData = pool.Dequeue();
                // Only the head of the pool is examined. A longer buffer further back is not
                // searched for.
                if (tempData.Length >= minSize)
                    return tempData;
            }

            return new byte[minSize];
        }

        /// <summary>
        /// Puts a buffer back into type's pool, creating the pool if the type was never registered.
        /// The same array must not be returned twice, or two renters could later share it.
        /// </summary>
        public static void ReturnBuffer(Type type, byte[] buffer)
        {
            if (!_bufferPool.ContainsKey(type))
                _bufferPool[type] = new Queue<byte[]>();

            // 清空缓冲区内容（可选）
            Array.Clear(buffer, 0, buffer.Length);

            // The buffer is zeroed before it is queued, so a later renter never sees bytes from an
            // earlier snapshot.
            _bufferPool[type].Enqueue(buffer);
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy. CheckIgnore later appends subclasses to
        /// that same list.
        /// </summary>
        public static void SetIgnoreTypeList(List<Type> list)
        {
            lstWhiteTypes = list;
        }

        /// <summary>
        /// Returns true when type, or any of its base classes, is in lstWhiteTypes.
        /// </summary>
        public static bool CheckIgnore(Type type)
        {
            if (lstWhiteTypes.Contains(type))
            {
                return true;
            }

            // Each step tests the current type's base, so the chain is checked up to object.
            // Example: C derives from B, and B is listed. The loop finds B on the first step.
            for (; type.BaseType != null; type=type.BaseType)
            {
                if (lstWhiteTypes.Contains(type.BaseType))
                {
                    // The matched subclass is added to the list, so the next check for the same
                    // type succeeds on the first Contains call.
                    lstWhiteTypes.Add(type);
                    return true;
                }
            }


            return false;
        }




        // 解析快照中记录的元素类型，必须是声明类型本身或其子类型
        private static Type ResolveElementType(string name, Type declaredType)
        {
            // Throws instead of returning null when the stored name cannot be resolved or names a
            // type that cannot be stored in the declared slot. For example, a List<Unit> entry
            // naming an unrelated type fails here instead of being cast later.
            var t = name != null ? GetRealType(name) : null;
            if (t == null || !declaredType.IsAssignableFrom(t))
            {
                throw new InvalidOperationException(string.Format("快照元素类型不匹配:{0} -> {1}", name, declaredType.FullName));
            }

            return t;
        }

        /// <summary>
        /// Resolves a FullName written by SerializeDynamic back to a Type, or returns null when no
        /// loaded assembly defines it.
        /// </summary>
        public static Type GetRealType(string name)
        {
            // The two game assemblies, when Init found them, are searched before every other
            // loaded assembly.
            var t = BattleLogic_Assmebly?.GetType(name);
            if (t == null)
            {
                t = GameData_Assmebly?.GetType(name);
            }

            if (t == null)
            {
                // The fallback walks every currently loaded assembly and stops at the first that
                // defines the name. The two game assemblies are skipped because they were already
                // searched.
                foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (item != BattleLogic_Assmebly && item != GameData_Assmebly)
                    {
                        t = item.GetType(name);
                        if (t != null)
                        {
                            break;
                        }
                    }
                }
            }

            return t;
        }
    }
}
