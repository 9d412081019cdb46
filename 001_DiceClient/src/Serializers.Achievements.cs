/*
 * Reads and writes achievement messages in protocol buffer format through protobuf-net's
 * ProtoReader and ProtoWriter, as part of the partial Serializers type model. Each Read overload
 * loops over field headers and dispatches on the field number. It creates its target lazily and
 * registers it with NoteObject, and it skips any field it does not know. The Write overloads emit
 * fields in number order. Lists of nested messages are written as repeated length-delimited
 * entries, and Read decodes each one recursively between StartSubItem and EndSubItem calls.
 * Achievement is only read here, and it shares field numbers 1 to 18 with AchievementDto, so
 * Achievement.Read skips the Dto's extra field 19 when fed Dto bytes.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;

namespace Dice.Client
{
    public sealed partial class Serializers : ProtoBuf.Meta.TypeModel
    {
        #region TorneVik.Common.Achievement
        /// <summary>
        /// Builds or fills an Achievement from the current message. When obj is passed in, fields
        /// present on the wire overwrite its properties and absent ones keep their values. When obj
        /// is null, a new instance is created at the first field or at the end, so an empty message
        /// still returns an Achievement rather than null.
        /// </summary>
        private static global::TorneVik.Common.Achievement Read(global::TorneVik.Common.Achievement obj, ProtoReader source)
        {
            // Holds the decoded increment mode and is declared outside the loop so the assignment
            // after the inner switch compiles, even though the switch's default branch raises an
            // enum exception instead of setting it.
            global::TorneVik.Common.AchievementIncrementMode tmp30 = default(global::TorneVik.Common.AchievementIncrementMode);
            int num;
            // ReadFieldHeader returns the next field number, and returns zero or less once the
            // message or the current sub-item is exhausted, which ends the loop.
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // Each case creates the object before its first write and records it with
                        // NoteObject so the reader knows the instance being built. Every branch
                        // repeats this because any field may arrive first.
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.Id = source.ReadInt32();
                        continue;
                    case 2:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        string tmp14 = source.ReadString();
                        // A null string from the reader leaves the existing Title untouched
                        // instead of clearing it. The same guard applies to Description, Metric
                        // and Metadata.
                        if (tmp14 != null) obj.Title = tmp14;
                        continue;
                    case 3:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        string tmp18 = source.ReadString();
                        if (tmp18 != null) obj.Description = tmp18;
                        continue;
                    case 4:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        global::TorneVik.Common.AchievementType tmp22;
                        // Type, Scope and TrackingMethod are cast straight from the integer with
                        // no range check, so an unknown number such as 42 is kept as an undefined
                        // enum value.
                        tmp22 = (global::TorneVik.Common.AchievementType)source.ReadInt32();
                        obj.Type = tmp22;
                        continue;
                    case 5:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        global::TorneVik.Common.AchievementScope tmp24;
                        tmp24 = (global::TorneVik.Common.AchievementScope)source.ReadInt32();
                        obj.Scope = tmp24;
                        continue;
                    case 6:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        global::TorneVik.Common.AchievementTrackingMethod tmp26;
                        tmp26 = (global::TorneVik.Common.AchievementTrackingMethod)source.ReadInt32();
                        obj.TrackingMethod = tmp26;
                        continue;
                    case 7:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        int tmp29 = source.ReadInt32();
                        // Unlike the other enums, IncrementMode is validated. Only 0 (Increment)
                        // and 1 (Set) are accepted, matching the mapping in the AchievementDto
                        // writer, and any other value such as 2 is passed to ThrowEnumException.
                        switch (tmp29)
                        {
                            case (int)0:
                                tmp30 = global::TorneVik.Common.AchievementIncrementMode.Increment;
                                break;
                            case (int)1:
                                tmp30 = global::TorneVik.Common.AchievementIncrementMode.Set;
                                break;
                            default:
                                source.ThrowEnumException(typeof(global::TorneVik.Common.AchievementIncrementMode), tmp29);
                                break;
                        }
                        obj.IncrementMode = tmp30;
                        continue;
                    case 8:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        string tmp36 = source.ReadString();
                        if (tmp36 != null) obj.Metric = tmp36;
                        continue;
                    case 9:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.MetricQuantity = source.ReadInt32();
                        continue;
                    case 10:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        bool isFalse=default(bool);
                        isFalse = source.ReadBoolean();
                        obj.ShowProgress = isFalse;
                        continue;
                    case 11:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.Order = source.ReadInt32();
                        continue;
                    case 12:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        // Dates are read with BclHelpers, the same format that
                        // BclHelpers.WriteDateTime produces for fields 12, 16 and 17 in the
                        // AchievementDto writer.
                        obj.DailyAchievementDate = ProtoBuf.BclHelpers.ReadDateTime(source);
                        continue;
                    case 13:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.DailyAchievementSequence = source.ReadInt32();
                        continue;
                    case 14:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        // Rewards arrive as repeated length-delimited entries of field 14. New
                        // items are appended to any list the object already holds, and a list is
                        // created only when the property is null.
                        List<global::TorneVik.Common.AchievementReward> tmp68 = obj.AchievementRewards;
                        List<global::TorneVik.Common.AchievementReward> origObj68 = tmp68;
                        if (tmp68 == null)
                        {
                            tmp68 = new List<global::TorneVik.Common.AchievementReward>();
                        }
                        // Remembers field 14 so the do/while can keep consuming consecutive
                        // entries with the same number. TryReadFieldHeader advances only when the
                        // next header matches, and otherwise leaves it for the outer loop.
                        int field68 = source.FieldNumber;
                        do
                        {
                            // StartSubItem limits the reader to this entry's length so the nested
                            // Read stops at the entry's end. EndSubItem restores the outer bounds
                            // and must be paired with it.
                            SubItemToken token69 = ProtoReader.StartSubItem(source);
                            tmp68.Add(Read((global::TorneVik.Common.AchievementReward)null, source));
                            ProtoReader.EndSubItem(token69, source);
                        } while (source.TryReadFieldHeader(field68));
                        // The property is assigned only when a new list was built here. For
                        // example, if AchievementRewards is null and three entries are on the
                        // wire, a fresh list of three is set on obj. An existing list of two
                        // instead grows to five in place without reassignment.
                        origObj68 = origObj68==tmp68 ? null : tmp68;
                        if (origObj68 != null) obj.AchievementRewards = origObj68;
                        continue;
                    case 15:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        string tmp76 = source.ReadString();
                        if (tmp76 != null) obj.Metadata = tmp76;
                        continue;
                    case 16:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.StartDate = ProtoBuf.BclHelpers.ReadDateTime(source);
                        continue;
                    case 17:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.EndDate = ProtoBuf.BclHelpers.ReadDateTime(source);
                        continue;
                    case 18:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        obj.TimeStamp = source.ReadInt32();
                        continue;
                    // Unknown field numbers are skipped so that messages carrying extra fields
                    // still decode. This includes field 19, which the AchievementDto writer emits.
                    default:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
                        source.SkipField();
                        continue;
                }
            }
            // Reached with obj still null only when the message contained no fields at all.
            if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.Achievement(), source);
            return obj;
        }

        #endregion

        #region TorneVik.Common.AchievementCompleteRequest
        /// <summary>
        /// Writes each Id as its own field-1 varint rather than as one packed block. For example,
        /// Ids [4, 9] becomes two field-1 entries. A null Ids list writes nothing, giving an empty
        /// message.
        /// </summary>
        private static void Write(global::TorneVik.Common.AchievementCompleteRequest obj, ProtoWriter ser)
        {
            // Only the exact type is accepted. A derived instance is handed to
            // ThrowUnexpectedSubtype instead of being written as its base type.
            if (obj.GetType() != typeof(global::TorneVik.Common.AchievementCompleteRequest)) ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.AchievementCompleteRequest), obj.GetType());
            if (obj.Ids != null)
            {
                foreach (int tmp in obj.Ids)
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.Variant, ser);
                    ProtoWriter.WriteInt32((int)tmp, ser);
                }
            }
        }

        /// <summary>
        /// Reads field 1 into Ids, appending to an existing list or creating one when the property
        /// is null, and skips every other field.
        /// </summary>
        private static global::TorneVik.Common.AchievementCompleteRequest Read(global::TorneVik.Common.AchievementCompleteRequest obj, ProtoReader source)
        {
            int num;
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementCompleteRequest(), source);
                        List<int> tmp0 = obj.Ids;
                        List<int> origObj0 = tmp0;
                        if (tmp0 == null)
                        {
                            tmp0 = new List<int>();
                        }
                        // Accepts both encodings. A length-delimited wire type means a packed
                        // block of varints read until the block ends. Otherwise each value is its
                        // own field-1 entry, which is what the writer above produces.
                        if (source.WireType == WireType.String)
                        {
                            SubItemToken token1 = ProtoReader.StartSubItem(source);
                            // HasSubValue stays true while bytes remain inside the packed block,
                            // so an empty block adds nothing to the list.
                            while (ProtoReader.HasSubValue(WireType.Variant, source))
                                tmp0.Add(source.ReadInt32());
                            ProtoReader.EndSubItem(token1, source);
                        }
                        else
                        {
                            int field0 = source.FieldNumber;
                            do
                            {
                                tmp0.Add(source.ReadInt32());
                            } while (source.TryReadFieldHeader(field0));
                        }
                        // Same rule as for rewards: only a list created in this call is assigned
                        // back to Ids, and an existing list is extended in place.
                        origObj0 = origObj0==tmp0 ? null : tmp0;
                        if (origObj0 != null) obj.Ids = origObj0;
                        continue;
                    default:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementCompleteRequest(), source);
                        source.SkipField();
                        continue;
                }
            }
            if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementCompleteRequest(), source);
            return obj;
        }

        #endregion

        #region TorneVik.Common.AchievementDto
        /// <summary>
        /// Encodes an AchievementDto using field numbers 1 to 19. Numeric, enum and boolean fields
        /// (1, 4 to 7, 9 to 11, 18 and 19) are written every time, even when zero or false.
        /// Strings, dates, DailyAchievementSequence and the rewards are written only when not null.
        /// </summary>
        private static void Write(global::TorneVik.Common.AchievementDto obj, ProtoWriter ser)
        {
            if (obj.GetType() != typeof(global::TorneVik.Common.AchievementDto)) ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.AchievementDto), obj.GetType());
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, ser);
            ProtoWriter.WriteInt32(obj.Id, ser);
            if (obj.Title != null)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, ser);
                ProtoWriter.WriteString(obj.Title, ser);
            }
            if (obj.Description != null)
            {
                ProtoWriter.WriteFieldHeader(3, WireType.String, ser);
                ProtoWriter.WriteString(obj.Description, ser);
            }
            // Type, Scope and TrackingMethod are written as their raw integer values with no
            // check, mirroring the unchecked casts on the read side.
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, ser);
            ProtoWriter.WriteInt32((int)obj.Type, ser);
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, ser);
            ProtoWriter.WriteInt32((int)obj.Scope, ser);
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, ser);
            ProtoWriter.WriteInt32((int)obj.TrackingMethod, ser);
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, ser);
            // IncrementMode is mapped explicitly, Increment to 0 and Set to 1. Any other value,
            // such as one produced by casting an arbitrary integer, goes to
            // ProtoWriter.ThrowEnumException instead of being encoded.
            switch (obj.IncrementMode)
            {
                case global::TorneVik.Common.AchievementIncrementMode.Increment:
                    ProtoWriter.WriteInt32((int)0, ser);
                    break;
                case global::TorneVik.Common.AchievementIncrementMode.Set:
                    ProtoWriter.WriteInt32((int)1, ser);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(ser, obj.IncrementMode);
                    break;
            }
            if (obj.Metric != null)
            {
                ProtoWriter.WriteFieldHeader(8, WireType.String, ser);
                ProtoWriter.WriteString(obj.Metric, ser);
            }
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, ser);
            ProtoWriter.WriteInt32(obj.MetricQuantity, ser);
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, ser);
            ProtoWriter.WriteBoolean(obj.ShowProgress, ser);
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, ser);
            ProtoWriter.WriteInt32(obj.Order, ser);
            // DailyAchievementDate is nullable, and the cast unwraps it only after the null check,
            // so a missing date omits field 12 rather than writing a default date.
            if (obj.DailyAchievementDate != null)
            {
                ProtoWriter.WriteFieldHeader(12, WireType.String, ser);
                ProtoBuf.BclHelpers.WriteDateTime((System.DateTime)obj.DailyAchievementDate, ser);
            }
            // Field 13 likewise appears only when the nullable sequence has a value. When it is
            // absent on read, the property keeps whatever the target already held.
            if (obj.DailyAchievementSequence != null)
            {
                ProtoWriter.WriteFieldHeader(13, WireType.Variant, ser);
                ProtoWriter.WriteInt32((int)obj.DailyAchievementSequence, ser);
            }
            if (obj.AchievementRewards != null)
            {
                // Each reward becomes a separate field-14 entry. StartSubItem and EndSubItem wrap
                // the nested Write so its bytes are framed with the length prefix the reader uses
                // to bound the entry.
                foreach (global::TorneVik.Common.AchievementReward tmp in obj.AchievementRewards)
                {
                    ProtoWriter.WriteFieldHeader(14, WireType.String, ser);
                    SubItemToken token34 = ProtoWriter.StartSubItem(tmp, ser);
                    Write(tmp, ser);
                    ProtoWriter.EndSubItem(token34, ser);
                }
            }
            if (obj.Metadata != null)
            {
                ProtoWriter.WriteFieldHeader(15, WireType.String, ser);
                ProtoWriter.WriteString(obj.Metadata, ser);
            }
            if (obj.StartDate != null)
            {
                ProtoWriter.WriteFieldHeader(16, WireType.String, ser);
                ProtoBuf.BclHelpers.WriteDateTime((System.DateTime)obj.StartDate, ser);
            }
            if (obj.EndDate != null)
            {
                ProtoWriter.WriteFieldHeader(17, WireType.String, ser);
                ProtoBuf.BclHelpers.WriteDateTime((System.DateTime)obj.EndDate, ser);
            }
            ProtoWriter.WriteFieldHeader(18, WireType.Variant, ser);
            ProtoWriter.WriteInt32(obj.TimeStamp, ser);
            // Field 19 exists only in AchievementDto, and the Achievement reader above skips it as
            // an unknown field.
            ProtoWriter.WriteFieldHeader(19, WireType.Variant, ser);
            ProtoWriter.WriteBoolean(obj.IsShowable, ser);
        }

        /// <summary>
        /// Mirrors the writer above and follows the Achievement reader field for field, with field
        /// 19 added. The object is created lazily on the first field, strings keep their previous
        /// value when the reader returns null, and only IncrementMode is range-checked.
        /// </summary>
        private static global::TorneVik.Common.AchievementDto Read(global::TorneVik.Common.AchievementDto obj, ProtoReader source)
        {
            global::TorneVik.Common.AchievementIncrementMode tmp30 = default(global::TorneVik.Common.AchievementIncrementMode);
            int num;
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.Id = source.ReadInt32();
                        continue;
                    case 2:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        string tmp14 = source.ReadString();
                        if (tmp14 != null) obj.Title = tmp14;
                        continue;
                    case 3:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        string tmp18 = source.ReadString();
                        if (tmp18 != null) obj.Description = tmp18;
                        continue;
                    case 4:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        global::TorneVik.Common.AchievementType tmp22;
                        tmp22 = (global::TorneVik.Common.AchievementType)source.ReadInt32();
                        obj.Type = tmp22;
                        continue;
                    case 5:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        global::TorneVik.Common.AchievementScope tmp24;
                        tmp24 = (global::TorneVik.Common.AchievementScope)source.ReadInt32();
                        obj.Scope = tmp24;
                        continue;
                    case 6:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        global::TorneVik.Common.AchievementTrackingMethod tmp26;
                        tmp26 = (global::TorneVik.Common.AchievementTrackingMethod)source.ReadInt32();
                        obj.TrackingMethod = tmp26;
                        continue;
                    case 7:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        // Only 0 and 1 map to a mode. Any other integer reaches
                        // ThrowEnumException, so a Dto with an unexpected mode cannot be decoded.
                        int tmp29 = source.ReadInt32();
                        switch (tmp29)
                        {
                            case (int)0:
                                tmp30 = global::TorneVik.Common.AchievementIncrementMode.Increment;
                                break;
                            case (int)1:
                                tmp30 = global::TorneVik.Common.AchievementIncrementMode.Set;
                                break;
                            default:
                                source.ThrowEnumException(typeof(global::TorneVik.Common.AchievementIncrementMode), tmp29);
                                break;
                        }
                        obj.IncrementMode = tmp30;
                        continue;
                    case 8:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        string tmp36 = source.ReadString();
                        if (tmp36 != null) obj.Metric = tmp36;
                        continue;
                    case 9:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.MetricQuantity = source.ReadInt32();
                        continue;
                    case 10:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        bool isFalse1=default(bool);
                        isFalse1 = source.ReadBoolean();
                        obj.ShowProgress = isFalse1;
                        continue;
                    case 11:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.Order = source.ReadInt32();
                        continue;
                    case 12:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.DailyAchievementDate = ProtoBuf.BclHelpers.ReadDateTime(source);
                        continue;
                    case 13:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.DailyAchievementSequence = source.ReadInt32();
                        continue;
                    case 14:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        // Rewards are appended to any existing list, and only a newly created list
                        // is assigned back, as in the Achievement reader.
                        List<global::TorneVik.Common.AchievementReward> tmp68 = obj.AchievementRewards;
                        List<global::TorneVik.Common.AchievementReward> origObj68 = tmp68;
                        if (tmp68 == null)
                        {
                            tmp68 = new List<global::TorneVik.Common.AchievementReward>();
                        }
                        int field68 = source.FieldNumber;
                        do
                        {
                            SubItemToken token69 = ProtoReader.StartSubItem(source);
                            tmp68.Add(Read((global::TorneVik.Common.AchievementReward)null, source));
                            ProtoReader.EndSubItem(token69, source);
                        } while (source.TryReadFieldHeader(field68));
                        origObj68 = origObj68==tmp68 ? null : tmp68;
                        if (origObj68 != null) obj.AchievementRewards = origObj68;
                        continue;
                    case 15:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        string tmp76 = source.ReadString();
                        if (tmp76 != null) obj.Metadata = tmp76;
                        continue;
                    case 16:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.StartDate = ProtoBuf.BclHelpers.ReadDateTime(source);
                        continue;
                    case 17:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.EndDate = ProtoBuf.BclHelpers.ReadDateTime(source);
                        continue;
                    case 18:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        obj.TimeStamp = source.ReadInt32();
                        continue;
                    // A missing field 19 leaves IsShowable at whatever value the target object
                    // already held.
                    case 19:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        bool isFalse2=default(bool);
                        isFalse2 = source.ReadBoolean();
                        obj.IsShowable = isFalse2;
                        continue;
                    // Unknown fields are skipped so that extra content does not stop decoding.
                    default:
                        if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
                        source.SkipField();
                        continue;
                }
            }
            if (obj == null) ProtoReader.NoteObject(obj = new global::TorneVik.Common.AchievementDto(), source);
            return obj;
        }

        #endregion

        #region TorneVik.Common.AchievementDto[]
        /// <summary>
        /// Writes a list of AchievementDto as a message in which each element is a length-delimited
        /// field-1 entry, in list order. An empty list yields an empty message. Only
        /// List&lt;AchievementDto&gt; itself is accepted, not a subclass.
        /// </summary>
        private static void Write(List<global::TorneVik.Common.AchievementDto> obj, ProtoWriter ser)
        {
            if (obj.GetType() != typeof(List<global::TorneVik.Common.AchievementDto>)) ThrowUnexpectedSubtype(typeof(List<global::TorneVik.Common.AchievementDto>), obj.GetType());
                foreach (global::TorneVik.Common.AchievementDto tmp in obj)
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, ser);
                    SubItemToken token33 = ProtoWriter.StartSubItem(tmp, ser);
                    Write(tmp, ser);
                    ProtoWriter.EndSubItem(token33, ser);
                }
        }

        /// <summary>
        /// Appends decoded entries to the given list, or creates one when it is null. An empty
        /// message returns an empty new list rather than null.
        /// </summary>
        private static List<global::TorneVik.Common.AchievementDto> Read(List<global::TorneVik.Common.AchievementDto> obj, ProtoReader source)
        {
            int num;
            while ((num = source.ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (obj == null) ProtoReader.NoteObject(obj = new List<global::TorneVik.Common.AchievementDto>(), source);
                        if (obj == null) obj = new List<global::TorneVik.Common.AchievementDto>();
                        // Consecutive field-1 entries are read in one pass. Each element is framed
                        // by StartSubItem and EndSubItem and decoded with obj null, so every entry
                        // becomes a separate AchievementDto.
                        int field33 = source.FieldNumber;
                        do
                        {
                            SubItemToken token34 = ProtoReader.StartSubItem(source);
                            obj.Add(Read((global::TorneVik.Common.AchievementDto)null, source));
                            ProtoReader.EndSubItem(token34, source);
                        } while (source.TryReadFieldHeader(field33));
                        continue;
                    // Other field numbers are skipped, so unknown content between entries does not
                    // end or corrupt the list.
                    default:
                        if (obj == null) ProtoReader.NoteObject(obj = new List<global::TorneVik.Common.AchievementDto>(), source);
                        source.SkipField();
                        continue;
                }
            }
            if (obj == null) ProtoReader.NoteObject(obj = new List<global::TorneVik.Common.AchievementDto>(), source);
            return obj;
        }

        #endregion
    
    }
}
