/*
 * Holds a per-context cache of MsgPackSerializer instances keyed by Type, together with the
 * serialization method, which starts as Array. Switching the method to the other valid value
 * clears the cache, so serializers built for the old layout are not reused.
 */
using System;
using System.Collections.Generic;

namespace Cymetec.Platform.MessagePack
{
    public class SerializationContext
    {
        private SerializationMethod _serializationMethod;
        
        public SerializationContext()
        {
            Serializers = new Dictionary<Type, MsgPackSerializer>();
            _serializationMethod = SerializationMethod.Array;
        }

        internal Dictionary<Type, MsgPackSerializer> Serializers { get; private set; }

        public SerializationMethod SerializationMethod
        {
            get { return _serializationMethod; }
            set
            {
                // Assigning the current value keeps the cache.
                if (_serializationMethod != value)
                {
                    switch (value)
                    {
                    case SerializationMethod.Array:
                    case SerializationMethod.Map:
                        _serializationMethod = value;
                        break;
                    default:
                        // Any value other than Array or Map throws before the field or the cache
                        // changes.
                        throw new ArgumentOutOfRangeException("value");
                    }

                    Serializers = new Dictionary<Type, MsgPackSerializer>();
                }
            }
        }
    }
}
