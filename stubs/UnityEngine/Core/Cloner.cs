// Stand-in for the game engine's Instantiate (not an engine API): clones a GameObject hierarchy with its
// components and their serialized field values (public or [SerializeField], not [NonSerialized]; every field of
// the engine's own component types, whose state the engine serializes natively); references to
// objects inside the cloned hierarchy point at the clones, as in the engine. Other objects are copied shallowly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)sourceGo == null)
            {
                Object copy = original.ShallowCopy();
                copy._destroyed = false;
                copy._destroyPending = false;
                copy.name = original.name + "(Clone)";
                EngineState.Register(copy);
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject rootClone = CloneObjects(sourceGo, map);
            rootClone.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            Transform t = rootClone.transform;
            if ((object)parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if ((object)parent != null && worldPositionStays)
            {
                Transform source = sourceGo.transform;
                t.position = source.position;
                t.rotation = source.rotation;
            }
            if (rootClone.activeInHierarchy)
            {
                // Awake and OnEnable for the whole new hierarchy before Instantiate returns, as the engine does.
                EngineState.ActivationChanged(rootClone, false);
            }
            return original is GameObject ? rootClone : map[original];
        }

        /// <summary>New GameObjects (inactive while built, then as the originals) and components, mapped.</summary>
        private static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone._activeSelf = source._activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            foreach (Component c in source._components)
            {
                Component cc;
                if (c is Transform)
                {
                    cc = c is RectTransform ? new RectTransform() : Transform.CreateFor(clone);
                }
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                cc._gameObject = clone;
                clone._components.Add(cc);
                if (cc is MonoBehaviour mb)
                {
                    EngineState.AddBehaviour(mb);
                }
                map[c] = cc;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childClone = CloneObjects(child.gameObject, map);
                childClone.transform._parent = clone.transform;
                clone.transform._children.Add(childClone.transform);
            }
            return clone;
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (_fields)
            {
                FieldInfo[] fields;
                if (!_fields.TryGetValue(type, out fields))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                            {
                                continue;
                            }
                            if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Object).Assembly)
                            {
                                list.Add(f);
                            }
                        }
                    }
                    fields = list.ToArray();
                    _fields[type] = fields;
                }
                return fields;
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = CloneValue(f.GetValue(source), map, depth);
                if (value != NotSerialized)
                {
                    f.SetValue(target, value);
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null list, array or [Serializable] class value stays null in the clone here,
            // whereas the engine's serializer never keeps such serialized fields null and gives
            // the clone an empty list or array or a new instance. Past a nesting depth of 10, the
            // value itself is returned, so the original and the clone share it; the engine stops
            // serializing at that depth instead.
            if (value == null || depth > 10)
            {
                return value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Element(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(Element(item, map, depth));
                }
                return copy;
            }
            if (type.IsValueType)
            {
                return value;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                // The copy is built with the value's runtime type, so a subclass instance stays a
                // subclass. Without SerializeReference, the engine's serializer rebuilds the value
                // as the field's declared type.
                object copy = JsonUtility.New(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // The engine does not serialize other types (dictionaries, interfaces, ...): the clone keeps what its
            // constructor set.
            return NotSerialized;
        }

        private static object Element(object item, Dictionary<Object, Object> map, int depth)
        {
            object copy = CloneValue(item, map, depth + 1);
            return copy == NotSerialized ? item : copy;
        }

        private static readonly object NotSerialized = new object();
    }
}
