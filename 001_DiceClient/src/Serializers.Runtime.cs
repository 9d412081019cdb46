using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Dice.Client
{
    /// <summary>
    /// The keys of the type table, and the route for [ProtoContract] classes that have no Write and Read pair here:
    /// those go through a RuntimeTypeModel built from their attributes, with the members of contract base classes
    /// flattened in. A member whose tag a base already uses moves up by 100 per level (Response&lt;T&gt;.Data is 101).
    /// Where a base names its subtypes with [ProtoInclude], protobuf-net's own inheritance applies.
    /// </summary>
    public sealed partial class Serializers
    {
        private const int RuntimeKeys = 100000;
        private static readonly List<MethodInfo> _writers = new List<MethodInfo>();
        private static readonly List<MethodInfo> _readers = new List<MethodInfo>();
        private static readonly List<Type> _runtimeTypes = new List<Type>();
        private static readonly HashSet<Type> _contracts = new HashSet<Type>();
        private static readonly RuntimeTypeModel _runtime = TypeModel.Create();

        static Serializers()
        {
            // Every type with both a Write and a Read here gets a key, save enums and map entries.
            const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
            foreach (MethodInfo write in typeof(Serializers).GetMethods(statics))
            {
                ParameterInfo[] parameters = write.GetParameters();
                if (write.Name != "Write" || write.IsGenericMethod || parameters[0].ParameterType.IsEnum)
                {
                    continue;
                }
                Type type = parameters[0].ParameterType;
                MethodInfo read = typeof(Serializers).GetMethod("Read", statics, null, new[] { type, typeof(ProtoReader) }, null);
                if (read == null || read.ReturnType != type || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                {
                    continue;
                }
                knownTypes.Add(type, _writers.Count);
                _writers.Add(write);
                _readers.Add(read);
            }
        }

        private static int RuntimeKey(Type type)
        {
            if (!type.IsClass || !type.IsDefined(typeof(ProtoContractAttribute), false))
            {
                return -1;
            }
            lock (_runtimeTypes)
            {
                int index = _runtimeTypes.IndexOf(type);
                if (index < 0)
                {
                    index = _runtimeTypes.Count;
                    _runtimeTypes.Add(type);
                }
                return RuntimeKeys + index;
            }
        }

        /// <summary>
        /// Adds a contract class to the runtime model, then the contract types its members use.
        /// </summary>
        private static void AddContract(Type type)
        {
            if (type.IsArray)
            {
                AddContract(type.GetElementType());
                return;
            }
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    AddContract(argument);
                }
            }
            if (!type.IsClass || !type.IsDefined(typeof(ProtoContractAttribute), false) || !_contracts.Add(type))
            {
                return;
            }
            var chain = new List<Type>();
            bool included = false;
            for (Type t = type; t != null && t.IsDefined(typeof(ProtoContractAttribute), false); t = t.BaseType)
            {
                chain.Insert(0, t);
                included |= t.IsDefined(typeof(ProtoIncludeAttribute), false);
            }
            MetaType meta = _runtime.Add(type, included);
            object fresh = type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(type);
            var tags = new HashSet<int>();
            for (int level = 0; level < chain.Count; level++)
            {
                foreach (MemberInfo member in chain[level].GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ProtoMemberAttribute attribute = member.GetCustomAttribute<ProtoMemberAttribute>();
                    if (attribute == null)
                    {
                        continue;
                    }
                    var property = member as PropertyInfo;
                    Type memberType = property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
                    if (!included)
                    {
                        int tag = tags.Contains(attribute.Tag) ? attribute.Tag + 100 * level : attribute.Tag;
                        tags.Add(tag);
                        ValueMember field = meta.AddField(tag, member.Name);
                        // Zero is left off the wire as in the pairs here, but a value that the constructor sets
                        // (IsSuccess = true) is always written, so that false arrives too.
                        object zero = memberType.IsValueType ? Activator.CreateInstance(memberType) : null;
                        object made = fresh == null || zero == null ? zero : property != null ? property.GetValue(fresh) : ((FieldInfo)member).GetValue(fresh);
                        if (zero != null && zero.Equals(made))
                        {
                            field.DefaultValue = zero;
                        }
                        else if (zero != null)
                        {
                            field.IsRequired = true;
                        }
                    }
                    AddContract(memberType);
                }
            }
        }

        protected override void Serialize(int key, object value, ProtoWriter dest)
        {
            if (key < RuntimeKeys)
            {
                _writers[key].Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { value, dest }, null);
                return;
            }
            WriteRuntime(value, dest);
        }

        protected override object Deserialize(int key, object value, ProtoReader source)
        {
            if (key < RuntimeKeys)
            {
                return _readers[key].Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { value, source }, null);
            }
            Type type;
            lock (_runtimeTypes)
            {
                type = _runtimeTypes[key - RuntimeKeys];
            }
            return ReadRuntime(type, value, source);
        }

        /// <summary>
        /// The pair for a type that has none of its own here: an enum is its number, a class takes the runtime route.
        /// </summary>
        private static void Write<T>(T value, ProtoWriter dest)
        {
            if (typeof(T).IsEnum)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
                ProtoWriter.WriteInt32(Convert.ToInt32(value), dest);
                return;
            }
            WriteRuntime(value, dest);
        }

        private static T Read<T>(T value, ProtoReader source)
        {
            return typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), source.ReadInt32()) : (T)ReadRuntime(typeof(T), value, source);
        }

        private static void WriteRuntime(object value, ProtoWriter dest)
        {
            lock (_runtimeTypes)
            {
                AddContract(value.GetType());
            }
            var fields = new RawFields();
            Stream stream = fields.Buffer.BeginAppend();
            _runtime.Serialize(stream, value, dest.Context);
            fields.Buffer.EndAppend(stream, true);
            ProtoWriter.AppendExtensionData(fields, dest);
        }

        private static object ReadRuntime(Type type, object value, ProtoReader source)
        {
            lock (_runtimeTypes)
            {
                AddContract(type);
            }
            var fields = new RawFields();
            while (source.ReadFieldHeader() > 0)
            {
                source.AppendExtensionData(fields);
            }
            Stream stream = fields.Buffer.BeginQuery();
            try
            {
                return _runtime.Deserialize(stream, value, type, source.Context);
            }
            finally
            {
                fields.Buffer.EndQuery(stream);
            }
        }

        /// <summary>
        /// The raw fields of one message, carried between this model's writer or reader and the runtime model.
        /// </summary>
        private sealed class RawFields : IExtensible
        {
            public readonly IExtension Buffer = new BufferExtension();

            public IExtension GetExtensionObject(bool createIfMissing)
            {
                return Buffer;
            }
        }
    }
}
