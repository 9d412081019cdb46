/*
 * Converts single dictionary entries to and from the protocol-buffers wire format, with one
 * Write/Read overload pair for each key and value type combination. Each entry is laid out the way
 * protobuf lays out a map entry: field 1 holds the key and field 2 holds the value. Neither
 * overload opens a sub-message for the entry itself, so whoever calls them must frame each entry.
 * Write overloads emit field headers and payloads straight through ProtoWriter and hand DTO values
 * and list elements to the overload for that type. Read overloads start from the key and value
 * already in the passed pair, loop over field headers until the entry ends, and skip any field
 * number they do not recognise.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Dice Partial Proto-Serializer
    /// </summary>
    public sealed partial class Serializers : TypeModel
    {
        #region XX_IDictionary<int, AchievementProgressDto>

        /// <summary>
        /// Writes the int key on every call, even when it is 0, as field 1 with the Variant wire
        /// type. For example, key 5 produces the bytes 0x08 0x05, where 0x08 is (1 &lt;&lt; 3) | 0.
        /// The value follows as a nested message in field 2.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.AchievementProgressDto> pair, ProtoWriter writer)
        {
            var key = pair.Key;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(key, writer);

            var value = pair.Value;

            // A null value leaves field 2 out entirely, so the reader returns whatever value its
            // starting pair already held.
            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                // StartSubItem reserves the length prefix that the String wire type needs, and
                // EndSubItem fills it in after the AchievementProgressDto overload has written its
                // fields. The token must go back to the matching EndSubItem, and the nested Write
                // has to run between the two calls.
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Starts from the pair's own key and value, so a field missing on the wire keeps the
        /// caller's value. For example, an entry holding only field 1 with key 9 returns (9,
        /// pair.Value).
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.AchievementProgressDto> Read(System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.AchievementProgressDto> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            // ReadFieldHeader returns 0 when the enclosing entry or the stream runs out of fields,
            // which ends the loop. Any positive field number is dispatched by the switch.
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // If field 1 occurs more than once, each read overwrites the last, so the
                        // final key on the wire wins, as protobuf expects for scalar fields.
                        key = reader.ReadInt32();
                        break;
                    case 2:
                        // The current value is passed into the AchievementProgressDto Read
                        // overload. A second field-2 occurrence is therefore handed the instance
                        // produced by the first one instead of starting from null.
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        // A null result keeps the previous value rather than wiping out one that
                        // was already read or supplied by the caller.
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        // Unknown field numbers are consumed and ignored. For example, a field 3
                        // written by a newer producer is skipped, and the loop carries on with the
                        // next header.
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.AchievementProgressDto>(key, value);
        }
        #endregion
        #region XX_IDictionary<int, int>


        /// <summary>
        /// Writes both the key and the value as Variant int32 fields, and writes the value even
        /// when it is 0. Protobuf encodes a negative int32 varint in ten bytes. So (3, 7) becomes
        /// 0x08 0x03 0x10 0x07, while (3, -1) ends with 0x10 followed by ten bytes.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.Int32, System.Int32> pair, ProtoWriter writer)
        {
            var key = pair.Key;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(key, writer);

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(value, writer);
        }
        /// <summary>
        /// Both fields are plain int32 reads that overwrite the starting values. An entry carrying
        /// only field 2 with value 7 returns (pair.Key, 7). Because the writer always emits both
        /// fields, pairs it produced read back exactly.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.Int32, System.Int32> Read(System.Collections.Generic.KeyValuePair<System.Int32, System.Int32> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        key = reader.ReadInt32();
                        break;
                    case 2:
                        value = reader.ReadInt32();
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.Int32, System.Int32>(key, value);
        }
        #endregion
        #region XX_IDictionary<AchievementType, int>

        /// <summary>
        /// The enum key is cast to its int value and written as a Variant. An AchievementType
        /// member whose value is 4 goes out as 0x08 0x04.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, System.Int32> pair, ProtoWriter writer)
        {
            var key = pair.Key;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32((int)key, writer);

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(value, writer);
        }
        static System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, System.Int32> Read(System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, System.Int32> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // The int is cast straight back to AchievementType. A C# enum cast does
                        // not check that the value is defined, so an integer with no matching
                        // member passes through unchanged as the key.
                        key = (global::TorneVik.Common.AchievementType)reader.ReadInt32();
                        break;
                    case 2:
                        value = reader.ReadInt32();
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, System.Int32>(key, value);
        }
        #endregion
        #region XX_IDictionary<int, DateTime>

        /// <summary>
        /// The header declares the String wire type because BclHelpers encodes a DateTime as a
        /// length-delimited nested message rather than a single varint. The value is written even
        /// when it is default(DateTime).
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<int, System.DateTime> pair, ProtoWriter writer)
        {
            var key = pair.Key;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(key, writer);

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            BclHelpers.WriteDateTime(value, writer);
        }
        static System.Collections.Generic.KeyValuePair<int, System.DateTime> Read(System.Collections.Generic.KeyValuePair<int, System.DateTime> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        key = reader.ReadInt32();
                        break;
                    case 2:
                        // ReadDateTime consumes the nested timestamp that WriteDateTime produced.
                        // If field 2 never appears, the DateTime from the starting pair is
                        // returned.
                        value = BclHelpers.ReadDateTime(reader);
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<int, System.DateTime>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, string>
        /// <summary>
        /// Each string is written only when it is non-null, as a header, a varint byte length, then
        /// the UTF-8 bytes. For example, key "ab" becomes 0x0A 0x02 0x61 0x62. A null key or value
        /// is simply absent, so the reader falls back to its starting pair for that half.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, System.String> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                ProtoWriter.WriteString(value, writer);
            }

        }
        /// <summary>
        /// Both halves are strings, so either one can come back as the starting pair's value when
        /// its field is absent. An entry written with a null value therefore reads back with
        /// pair.Value, not necessarily null.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, System.String> Read(System.Collections.Generic.KeyValuePair<System.String, System.String> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // A null from ReadString leaves the earlier key in place; only a non-null
                        // string replaces it.
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        var tmp2 = reader.ReadString();
                        if (tmp2 != null)
                        {
                            value = tmp2;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, System.String>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, global::TorneVik.Common.Modules.Buffs.BuffDto>
        /// <summary>
        /// Combines the string-key handling with a nested BuffDto value. Each half is omitted
        /// independently when null, so an entry can carry a key without a value, or the other way
        /// round.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.Modules.Buffs.BuffDto> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// The key is read as a string, and the BuffDto value is read as a nested message starting
        /// from the current value. The starting pair supplies whichever half is missing on the
        /// wire.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.Modules.Buffs.BuffDto> Read(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.Modules.Buffs.BuffDto> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        // The existing BuffDto is handed to the BuffDto Read overload between
                        // StartSubItem and EndSubItem. EndSubItem must run after the nested read
                        // so that the reader is positioned past the value's length-delimited
                        // block.
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.Modules.Buffs.BuffDto>(key, value);
        }
        #endregion
        #region XX_IDictionary<int, List<CommodityInfoDto>>
        /// <summary>
        /// Writes the key, then each list element as its own field-2 sub-message, which is the
        /// unpacked repeated form. A null list and an empty list both produce no field-2 bytes, so
        /// after a round trip they are indistinguishable.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.Int32, System.Collections.Generic.List<global::TorneVik.Common.CommodityInfoDto>> pair, ProtoWriter writer)
        {
            var key = pair.Key;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(key, writer);

            if (pair.Value != null)
            {
                foreach (var item in pair.Value)
                {
                    // Every element gets its own header. A list of three items emits three
                    // 0x12-prefixed, length-delimited blocks after the key, since 0x12 is (2 << 3)
                    // | 2.
                    ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                    var tok = ProtoWriter.StartSubItem(item, writer);
                    Write(item, writer);
                    ProtoWriter.EndSubItem(tok, writer);
                }
            }

        }
        /// <summary>
        /// Reads the key and collects every field-2 sub-message into a list. Elements keep their
        /// wire order, so the list order survives the round trip.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.Int32, System.Collections.Generic.List<global::TorneVik.Common.CommodityInfoDto>> Read(System.Collections.Generic.KeyValuePair<System.Int32, System.Collections.Generic.List<global::TorneVik.Common.CommodityInfoDto>> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        key = reader.ReadInt32();
                        break;
                    case 2:
                        var tmp2 = value;
                        // A list is created only once field 2 actually appears. When the starting
                        // pair already holds a list, elements are appended to that same instance
                        // instead of replacing it.
                        if (value == null)
                        {
                            value = new System.Collections.Generic.List<global::TorneVik.Common.CommodityInfoDto>();
                        }
                        // Saves the current field number so that TryReadFieldHeader consumes the
                        // next header only when it is field 2 again. Any other header is left for
                        // the outer ReadFieldHeader loop to handle.
                        var tmp22 = (int)reader.FieldNumber;
                        do
                        {
                            var tmp23 = value;
                            var tok = ProtoReader.StartSubItem(reader);
                            // Each element is read from a null start, so every item is a fresh
                            // CommodityInfoDto. This differs from the single-DTO entries, which
                            // pass the existing value in.
                            var tmp24 = Read((global::TorneVik.Common.CommodityInfoDto)null, reader);
                            ProtoReader.EndSubItem(tok, reader);

                            tmp23.Add(tmp24);
                        } while (reader.TryReadFieldHeader(tmp22));


                        var tmp3 = ReferenceEquals(tmp2, value) ? null : value;
                        if (tmp3 != null)
                        {
                            value = tmp3;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.Int32, System.Collections.Generic.List<global::TorneVik.Common.CommodityInfoDto>>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, CommodityDto>
        /// <summary>
        /// Writes a string key and a nested CommodityDto value, each only when non-null. Only the
        /// value is wrapped in StartSubItem and EndSubItem, because strings carry their own length
        /// prefix.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.CommodityDto> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Field 1 replaces the key only when ReadString returns a non-null string. Field 2 feeds
        /// the current CommodityDto to the CommodityDto Read overload inside its own
        /// length-delimited block.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.CommodityDto> Read(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.CommodityDto> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        // Passing in the existing value means the starting pair's CommodityDto, if
                        // any, is what the nested read receives first.
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.CommodityDto>(key, value);
        }
        #endregion
        #region XX_IDictionary<string, UserInventoryLineItemDto>
        /// <summary>
        /// Writes a string key and a nested UserInventoryLineItemDto value. When either one is
        /// null, that half produces no bytes at all, not even a header.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.UserInventoryLineItemDto> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Rebuilds the entry from a string key and a nested UserInventoryLineItemDto. A later
        /// field-2 occurrence is handed the value produced by the earlier one, and an unknown field
        /// is skipped without disturbing either half.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.UserInventoryLineItemDto> Read(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.UserInventoryLineItemDto> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.UserInventoryLineItemDto>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, int>
        /// <summary>
        /// The string key is written only when non-null, but the int value is always written. For
        /// example, ("a", 2) becomes 0x0A 0x01 0x61 0x10 0x02.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, System.Int32> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(value, writer);
        }
        /// <summary>
        /// The key is replaced only by a non-null string. The int value overwrites the starting
        /// value on every field-2 occurrence, so the last one on the wire wins.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, System.Int32> Read(System.Collections.Generic.KeyValuePair<System.String, System.Int32> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        value = reader.ReadInt32();
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, System.Int32>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, StoreFrontMappingDto>
        /// <summary>
        /// Writes a string key and a nested StoreFrontMappingDto value, dropping either half when
        /// it is null. The nested value needs the sub-item token pair so that its byte length is
        /// known.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.StoreFrontMappingDto> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Reads a string key and a nested StoreFrontMappingDto value. Fields absent on the wire
        /// keep the starting pair's values, and a null nested result is ignored.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.StoreFrontMappingDto> Read(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.StoreFrontMappingDto> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.StoreFrontMappingDto>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, InventoryAdjustmentDto>
        /// <summary>
        /// Writes a string key and a nested InventoryAdjustmentDto value under the same null rules
        /// as the other DTO entries. The key is always written before the value when both are
        /// present.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.InventoryAdjustmentDto> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Reads the entry in whatever field order the bytes arrive, because the switch handles
        /// field 1 and field 2 independently. A value that appears before its key is still paired
        /// correctly.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.InventoryAdjustmentDto> Read(System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.InventoryAdjustmentDto> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, global::TorneVik.Common.InventoryAdjustmentDto>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, List<int>>

        /// <summary>
        /// The writer always uses the unpacked form, with one Variant header per int. For example,
        /// ("k", [1, 2]) becomes 0x0A 0x01 0x6B 0x10 0x01 0x10 0x02. A null or empty list adds
        /// nothing after the key.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, System.Collections.Generic.List<System.Int32>> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            if (pair.Value != null)
            {
                foreach (var item in pair.Value)
                {
                    ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
                    ProtoWriter.WriteInt32(item, writer);
                }
            }

        }
        /// <summary>
        /// Accepts both the unpacked and the packed encoding of the int list. Both kinds of chunk
        /// append to one list, so an entry containing both is read as their concatenation in wire
        /// order.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, System.Collections.Generic.List<System.Int32>> Read(System.Collections.Generic.KeyValuePair<System.String, System.Collections.Generic.List<System.Int32>> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        var tmp2 = value;
                        // As with the DTO list, a list already in the starting pair is extended in
                        // place, and a new list is created only when field 2 first appears.
                        if (value == null)
                        {
                            value = new System.Collections.Generic.List<System.Int32>();
                        }

                        // A String wire type on field 2 marks the packed form. Any other wire type
                        // is taken as a run of unpacked varints.
                        if (reader.WireType != WireType.String)//=>non-packed
                        {
                            // Repeats ReadInt32 while the next header is field 2 again. The run of
                            // 0x10 0x01 0x10 0x02 yields 1 and then 2, and the first non-field-2
                            // header stops the run.
                            var tmp22 = (int)reader.FieldNumber;
                            do
                            {
                                value.Add(reader.ReadInt32());
                            } while (reader.TryReadFieldHeader(tmp22));
                        }
                        else
                        {
                            // In the packed form, HasSubValue keeps returning true while bytes
                            // remain inside the length-delimited block. The block 0x12 0x02 0x01
                            // 0x02 therefore yields 1 and 2, and EndSubItem then checks that the
                            // block was fully consumed.
                            var tok = ProtoReader.StartSubItem(reader);
                            while (ProtoReader.HasSubValue(WireType.Variant, reader))
                            {
                                value.Add(reader.ReadInt32());
                            }
                            ProtoReader.EndSubItem(tok, reader);
                        }
                        var tmp3 = ReferenceEquals(tmp2, value) ? null : value;
                        if (tmp3 != null)
                        {
                            value = tmp3;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, System.Collections.Generic.List<System.Int32>>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, long>

        /// <summary>
        /// The long value is always written as a Variant through WriteInt64. For example, 300
        /// becomes 0x10 0xAC 0x02. The key is again skipped when it is null.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, System.Int64> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt64(value, writer);
        }
        /// <summary>
        /// ReadInt64 fills the value from the Variant field, and the last field-2 occurrence wins.
        /// A missing field 2 leaves the starting pair's long in place.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, System.Int64> Read(System.Collections.Generic.KeyValuePair<System.String, System.Int64> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        value = reader.ReadInt64();
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, System.Int64>(key, value);
        }
        #endregion
        #region XX_IDictionary<int, StatsResponse>

        /// <summary>
        /// Writes the int key unconditionally and wraps a non-null StatsResponse in its own
        /// length-delimited sub-message. A null response writes only the key.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.StatsResponse> pair, ProtoWriter writer)
        {
            var key = pair.Key;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(key, writer);

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Reads the int key directly and reads the StatsResponse through its own Read overload,
        /// starting from the current value. If field 2 is never seen, the starting pair's response
        /// is kept.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.StatsResponse> Read(System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.StatsResponse> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        key = reader.ReadInt32();
                        break;
                    case 2:
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.Int32, global::TorneVik.Common.StatsResponse>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, bool>

        /// <summary>
        /// The bool is written as a Variant 0 or 1, even when it is false. For example, ("x", true)
        /// becomes 0x0A 0x01 0x78 0x10 0x01.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, System.Boolean> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(value, writer);
        }
        /// <summary>
        /// ReadBoolean overwrites the starting value whenever field 2 appears. Since the writer
        /// always emits it, entries that this writer produced come back exactly.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, System.Boolean> Read(System.Collections.Generic.KeyValuePair<System.String, System.Boolean> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        value = reader.ReadBoolean();
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, System.Boolean>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, DiskLRUCache.CacheEntry>
        /// <summary>
        /// The value type here is LocalDtos.DiskLRUCacheEntry. It is written as a nested message
        /// only when non-null, and the key is written only when non-null.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, global::Dice.Client.LocalDtos.DiskLRUCacheEntry> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;

            if (value != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                var tok = ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                ProtoWriter.EndSubItem(tok, writer);
            }

        }
        /// <summary>
        /// Reads a string key and a nested DiskLRUCacheEntry. The nested read starts from the
        /// current entry, so the starting pair's entry, if any, is what it receives first.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, global::Dice.Client.LocalDtos.DiskLRUCacheEntry> Read(System.Collections.Generic.KeyValuePair<System.String, global::Dice.Client.LocalDtos.DiskLRUCacheEntry> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        var tmp2 = value;
                        var tok = ProtoReader.StartSubItem(reader);
                        var tmp22 = Read(tmp2, reader);
                        ProtoReader.EndSubItem(tok, reader);
                        if (tmp22 != null)
                        {
                            value = tmp22;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, global::Dice.Client.LocalDtos.DiskLRUCacheEntry>(key, value);
        }
        #endregion

        #region XX_IDictionary<string, float>

        /// <summary>
        /// The float goes out as Fixed32: four little-endian IEEE 754 bytes after the header, with
        /// no varint. For example, 1.0f becomes 0x15 0x00 0x00 0x80 0x3F, where 0x15 is (2 &lt;&lt;
        /// 3) | 5.
        /// </summary>
        static void Write(System.Collections.Generic.KeyValuePair<System.String, System.Single> pair, ProtoWriter writer)
        {
            var key = pair.Key;

            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }

            var value = pair.Value;
            // no need to check for null on value types
            ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, writer);
            ProtoWriter.WriteSingle(value, writer);
        }
        /// <summary>
        /// ReadSingle reads the four Fixed32 bytes back into a float. As with the other value
        /// types, a missing field 2 leaves the starting pair's float in place.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<System.String, System.Single> Read(System.Collections.Generic.KeyValuePair<System.String, System.Single> pair, ProtoReader reader)
        {
            var key = pair.Key;
            var value = pair.Value;

            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        var tmp1 = reader.ReadString();
                        if (tmp1 != null)
                        {
                            key = tmp1;
                        }
                        break;
                    case 2:
                        value = reader.ReadSingle();
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }

            return new System.Collections.Generic.KeyValuePair<System.String, System.Single>(key, value);
        }
        #endregion
    }
}
