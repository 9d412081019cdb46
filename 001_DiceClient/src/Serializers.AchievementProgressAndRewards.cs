/*
 * Converts achievement progress, reward and event objects, and the Response envelopes that carry
 * them, to and from the protobuf wire format through protobuf-net's ProtoWriter and ProtoReader.
 * Each Write emits its fields in ascending field-number order. Each message Read loops over
 * incoming field headers and fills the instance it was given, or creates one on the first field.
 * Nested messages are written and read between StartSubItem and EndSubItem calls, which hand off
 * to the overload for the child type. Enums go through explicit tables where wire numbers differ
 * from or limit the enum values, and through plain integer casts otherwise. Response envelopes
 * share one layout: Error at 1, IsSuccess at 2, Trace at 3 and the payload at 101.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Dice.Common;
namespace Dice.Client
{
    public sealed partial class Serializers : TypeModel
    {
        /// <summary>
        /// Fills a Response envelope that carries an achievement manifest, using the same field
        /// numbers as the Response&lt;AchievementProgressResponse&gt; Write below. When a non-null
        /// obj is passed in, incoming fields overwrite or merge into it instead of building a new
        /// object.
        /// </summary>
        private static Response<AchievementManifestResponseV2> Read(
          Response<AchievementManifestResponseV2> obj,
          ProtoReader reader)
        {
            int fieldHeader;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
            // the loop. Each positive value is a field number to dispatch on.
            while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            {
                SubItemToken token;
                switch (fieldHeader)
                {
                    case 1:
                        // The instance is created lazily on the first field, so a caller-supplied
                        // obj is reused. NoteObject registers the new instance with the reader
                        // before any of its fields are read.
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementManifestResponseV2>()), reader);
                        Error error1 = obj.Error;
                        // The current Error is passed in so its nested Read can merge into it.
                        // StartSubItem limits the reader to the nested message's length, and the
                        // matching EndSubItem must follow to return to the outer message.
                        token = ProtoReader.StartSubItem(reader);
                        Error error = Serializers.Read(error1, reader);
                        ProtoReader.EndSubItem(token, reader);
                        Error error2 = error;
                        // Only a non-null result replaces the stored Error, so obj.Error is left
                        // as it was otherwise.
                        if (error2 != null)
                        {
                            obj.Error = error2;
                            continue;
                        }
                        continue;
                    case 2:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementManifestResponseV2>()), reader);
                        // IsSuccess is a plain varint bool. If field 2 is absent, the property
                        // keeps whatever value obj already had.
                        bool flag = reader.ReadBoolean();
                        obj.IsSuccess = flag;
                        continue;
                    case 3:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementManifestResponseV2>()), reader);
                        string str = reader.ReadString();
                        if (str != null)
                        {
                            obj.Trace = str;
                            continue;
                        }
                        continue;
                    case 101:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementManifestResponseV2>()), reader);
                        AchievementManifestResponseV2 data = obj.Data;
                        token = ProtoReader.StartSubItem(reader);
                        // The payload is read by the AchievementManifestResponseV2 overload,
                        // merging into any Data the envelope already holds.
                        AchievementManifestResponseV2 response = Serializers.Read(data, reader);
                        ProtoReader.EndSubItem(token, reader);
                        AchievementManifestResponseV2 response2 = response;
                        if (response2 != null)
                        {
                            obj.Data = response2;
                            continue;
                        }
                        continue;
                    default:
                        // Field numbers this layout does not know are skipped according to their
                        // wire type, so messages carrying extra fields still read.
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementManifestResponseV2>()), reader);
                        reader.SkipField();
                        continue;
                }
            }
            // A message with no fields at all still yields a fresh instance, so this Read returns
            // a non-null object even for an empty message.
            if (obj == null)
                ProtoReader.NoteObject((object)(obj = new Response<AchievementManifestResponseV2>()), reader);
            return obj;
        }

        private static void Write(AchievementProgressDto obj, ProtoWriter writer)
        {
            // The check is on the exact runtime type, so a subclass instance throws through
            // ThrowUnexpectedSubtype. This method writes only this type's own fields.
            if (obj.GetType() != typeof(AchievementProgressDto))
                TypeModel.ThrowUnexpectedSubtype(typeof(AchievementProgressDto), obj.GetType());
            // Id and MetricProgress are written every time, even when zero, so a reader always
            // receives fields 1 and 2.
            int id1 = obj.Id;
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(id1, writer);
            long metricProgress = obj.MetricProgress;
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt64(metricProgress, writer);
            AchievementStatus status1 = obj.Status;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            // Status goes through a table rather than a cast. For example, Complete writes the
            // header byte 24 (field 3 shifted left by 3, wire type 0) followed by the value 2.
            switch (status1)
            {
                case AchievementStatus.Incomplete:
                    ProtoWriter.WriteInt32(0, writer);
                    break;
                case AchievementStatus.ReadyForCompletion:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case AchievementStatus.Complete:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case AchievementStatus.ClientMarkedReadyForCompletion:
                    // ClientMarkedReadyForCompletion is sent as 15, not 3, so the wire numbers are not the enum's
                    // declaration order. Read maps 15 back to it, and both sides must keep
                    // the same table or stored data will not round-trip.
                    ProtoWriter.WriteInt32(15, writer);
                    break;
                // An enum value outside the four mapped cases throws through ThrowEnumException
                // instead of writing an unmapped number.
                default:
                    ProtoWriter.ThrowEnumException(writer, (object)status1);
                    break;
            }
            DateTime? validTo = obj.ValidTo;
            // A null ValidTo omits field 4 entirely. The early return works only because ValidTo
            // is the last field written; any field added after it would be skipped too.
            if (!validTo.HasValue)
                return;
            DateTime date = validTo.GetValueOrDefault();
            // BclHelpers encodes the DateTime as a nested length-delimited message, which is why
            // the header uses WireType.String rather than Variant.
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
            BclHelpers.WriteDateTime(date, writer);
        }

        private static AchievementProgressDto Read(
          AchievementProgressDto obj,
          ProtoReader reader)
        {
            int fieldHeader;
            while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldHeader)
                {
                    // Cases 1 and 2 read varints straight into the properties. A missing field
                    // leaves the corresponding property of a supplied obj unchanged.
                    case 1:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressDto()), reader);
                        int id = reader.ReadInt32();
                        obj.Id = id;
                        break;
                    case 2:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressDto()), reader);
                        long metricProgress = reader.ReadInt64();
                        obj.MetricProgress = metricProgress;
                        break;
                    case 3:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressDto()), reader);
                        // The wire integer goes back through the same table Write uses. For
                        // example, 15 becomes ClientMarkedReadyForCompletion, while 3 through 14
                        // throw like any other unmapped number.
                        int statusValue = reader.ReadInt32();
                        AchievementStatus status = default(AchievementStatus);
                        switch (statusValue)
                        {
                            case 0:
                                status = AchievementStatus.Incomplete;
                                break;
                            case 1:
                                status = AchievementStatus.ReadyForCompletion;
                                break;
                            case 2:
                                status = AchievementStatus.Complete;
                                break;
                            case 15:
                                status = AchievementStatus.ClientMarkedReadyForCompletion;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(AchievementStatus), statusValue);
                                break;
                        }
                        obj.Status = status;
                        break;
                    case 4:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressDto()), reader);
                        // The presence of field 4 is what makes ValidTo non-null. When the field
                        // is absent, ValidTo keeps its prior value.
                        DateTime? nullable = new DateTime?(BclHelpers.ReadDateTime(reader));
                        obj.ValidTo = nullable;
                        break;
                    default:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressDto()), reader);
                        reader.SkipField();
                        break;
                }
            }
            if (obj == null)
                ProtoReader.NoteObject((object)(obj = new AchievementProgressDto()), reader);
            return obj;
        }

        private static void Write(AchievementProgressResponse obj, ProtoWriter writer)
        {
            if (obj.GetType() != typeof(AchievementProgressResponse))
                TypeModel.ThrowUnexpectedSubtype(typeof(AchievementProgressResponse), obj.GetType());
            Dictionary<int, AchievementProgressDto> progress = obj.Progress;
            // A null Progress and an empty dictionary both write nothing for field 1, so the
            // reader cannot tell them apart.
            if (progress != null)
            {
                // Each entry becomes its own length-delimited field 1 record, written by the
                // KeyValuePair overload. Three entries therefore produce field 1 three times, in
                // the dictionary's enumeration order.
                foreach (KeyValuePair<int, AchievementProgressDto> keyValuePair in progress)
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                    // The entry is a struct, so no object is passed for the sub-item, unlike the
                    // reference-typed UserAchievements written below.
                    SubItemToken token = ProtoWriter.StartSubItem((object)null, writer);
                    Serializers.Write(keyValuePair, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            UserAchievementsV4Dto userAchievements = obj.UserAchievements;
            // The early return is only valid because UserAchievements is the last field written.
            if (userAchievements == null)
                return;
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            SubItemToken token1 = ProtoWriter.StartSubItem((object)userAchievements, writer);
            Serializers.Write(userAchievements, writer);
            ProtoWriter.EndSubItem(token1, writer);
        }

        private static AchievementProgressResponse Read(
          AchievementProgressResponse obj,
          ProtoReader reader)
        {
            int fieldHeader;
            while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            {
                SubItemToken token;
                switch (fieldHeader)
                {
                    case 1:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressResponse()), reader);
                        // The current dictionary is kept in dictionary1 so the code can tell
                        // afterwards whether it filled an existing dictionary or created a new
                        // one.
                        Dictionary<int, AchievementProgressDto> progress1 = obj.Progress;
                        Dictionary<int, AchievementProgressDto> dictionary1 = progress1;
                        if (progress1 == null)
                            progress1 = new Dictionary<int, AchievementProgressDto>();
                        // Consecutive field 1 records are consumed in one pass. TryReadFieldHeader
                        // succeeds only when the next header has this same field number; otherwise
                        // it leaves that header for the outer loop.
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            ICollection<KeyValuePair<int, AchievementProgressDto>> collection = (ICollection<KeyValuePair<int, AchievementProgressDto>>)progress1;
                            // Each entry starts from an empty KeyValuePair, so the KeyValuePair
                            // overload builds both key and value from the wire alone.
                            KeyValuePair<int, AchievementProgressDto> defaultValue1 = new KeyValuePair<int, AchievementProgressDto>();
                            token = ProtoReader.StartSubItem(reader);
                            KeyValuePair<int, AchievementProgressDto> obj2 = Serializers.Read(defaultValue1, reader);
                            ProtoReader.EndSubItem(token, reader);
                            // Adding through ICollection calls Dictionary's Add. A key repeated
                            // within the message therefore throws rather than replacing the
                            // earlier entry.
                            collection.Add(obj2);
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        Dictionary<int, AchievementProgressDto> dictionary2;
                        // Only a newly created dictionary is assigned back; an existing one was
                        // filled in place. If field 1 runs are split by a field 2, the later run
                        // finds the dictionary already stored and appends to it.
                        if (dictionary1 != progress1)
                            dictionary2 = progress1;
                        else
                            dictionary2 = (Dictionary<int, AchievementProgressDto>)null;
                        Dictionary<int, AchievementProgressDto> dictionary3 = dictionary2;
                        if (dictionary3 != null)
                        {
                            obj.Progress = dictionary3;
                            continue;
                        }
                        continue;
                    case 2:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressResponse()), reader);
                        // UserAchievements merges into any existing value through its own Read. A
                        // null result leaves the property untouched.
                        UserAchievementsV4Dto userAchievements = obj.UserAchievements;
                        token = ProtoReader.StartSubItem(reader);
                        UserAchievementsV4Dto response = Serializers.Read(userAchievements, reader);
                        ProtoReader.EndSubItem(token, reader);
                        UserAchievementsV4Dto achievementsV4Dto = response;
                        if (achievementsV4Dto != null)
                        {
                            obj.UserAchievements = achievementsV4Dto;
                            continue;
                        }
                        continue;
                    default:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementProgressResponse()), reader);
                        reader.SkipField();
                        continue;
                }
            }
            if (obj == null)
                ProtoReader.NoteObject((object)(obj = new AchievementProgressResponse()), reader);
            return obj;
        }

        private static void Write(
          Response<AchievementProgressResponse> obj,
          ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Response<AchievementProgressResponse>))
                TypeModel.ThrowUnexpectedSubtype(typeof(Response<AchievementProgressResponse>), obj.GetType());
            Error error = obj.Error;
            // Error and Trace are written only when non-null. A null value therefore reads back as
            // an untouched property, not as an empty object or an empty string.
            if (error != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem((object)error, writer);
                Serializers.Write(error, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
            bool isSuccess = obj.IsSuccess;
            // IsSuccess is written unconditionally. A false value still costs two bytes: tag 16,
            // then 0.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isSuccess, writer);
            string trace = obj.Trace;
            if (trace != null)
            {
                ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
                ProtoWriter.WriteString(trace, writer);
            }
            AchievementProgressResponse data = obj.Data;
            if (data == null)
                return;
            // Field 101 with wire type String gives a tag of 101 * 8 + 2 = 810, which takes two
            // varint bytes, 0xAA then 0x06.
            ProtoWriter.WriteFieldHeader(101, WireType.String, writer);
            SubItemToken token1 = ProtoWriter.StartSubItem((object)data, writer);
            Serializers.Write(data, writer);
            ProtoWriter.EndSubItem(token1, writer);
        }

        /// <summary>
        /// Reads the same envelope layout that the Write above produces. A Data sub-message merges
        /// into any existing obj.Data through the AchievementProgressResponse Read, including
        /// appending to its Progress dictionary.
        /// </summary>
        private static Response<AchievementProgressResponse> Read(
          Response<AchievementProgressResponse> obj,
          ProtoReader reader)
        {
            int fieldHeader;
            while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            {
                SubItemToken token;
                switch (fieldHeader)
                {
                    case 1:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementProgressResponse>()), reader);
                        Error error1 = obj.Error;
                        token = ProtoReader.StartSubItem(reader);
                        Error error = Serializers.Read(error1, reader);
                        ProtoReader.EndSubItem(token, reader);
                        Error error2 = error;
                        if (error2 != null)
                        {
                            obj.Error = error2;
                            continue;
                        }
                        continue;
                    case 2:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementProgressResponse>()), reader);
                        bool flag = reader.ReadBoolean();
                        obj.IsSuccess = flag;
                        continue;
                    case 3:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementProgressResponse>()), reader);
                        string str = reader.ReadString();
                        if (str != null)
                        {
                            obj.Trace = str;
                            continue;
                        }
                        continue;
                    case 101:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementProgressResponse>()), reader);
                        AchievementProgressResponse data = obj.Data;
                        token = ProtoReader.StartSubItem(reader);
                        AchievementProgressResponse response = Serializers.Read(data, reader);
                        ProtoReader.EndSubItem(token, reader);
                        AchievementProgressResponse response2 = response;
                        if (response2 != null)
                        {
                            obj.Data = response2;
                            continue;
                        }
                        continue;
                    default:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new Response<AchievementProgressResponse>()), reader);
                        reader.SkipField();
                        continue;
                }
            }
            if (obj == null)
                ProtoReader.NoteObject((object)(obj = new Response<AchievementProgressResponse>()), reader);
            return obj;
        }

        private static void Write(AchievementReadyEvent obj, ProtoWriter writer)
        {
            if (obj.GetType() != typeof(AchievementReadyEvent))
                TypeModel.ThrowUnexpectedSubtype(typeof(AchievementReadyEvent), obj.GetType());
            AchievementDto achievement = obj.Achievement;
            // A null Achievement writes an empty event message. Reading that back gives an event
            // whose Achievement was never set.
            if (achievement == null)
                return;
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem((object)achievement, writer);
            Serializers.Write(achievement, writer);
            ProtoWriter.EndSubItem(token, writer);
        }

        private static AchievementReadyEvent Read(AchievementReadyEvent obj, ProtoReader reader)
        {
            int fieldHeader;
            while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldHeader)
                {
                    case 1:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementReadyEvent()), reader);
                        AchievementDto achievement1 = obj.Achievement;
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // The existing Achievement is handed to its Read so that repeated field 1
                        // records merge into one object rather than replacing it.
                        AchievementDto achievement2 = Serializers.Read(achievement1, reader);
                        ProtoReader.EndSubItem(token, reader);
                        AchievementDto achievementDto = achievement2;
                        if (achievementDto != null)
                        {
                            obj.Achievement = achievementDto;
                            continue;
                        }
                        continue;
                    default:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementReadyEvent()), reader);
                        reader.SkipField();
                        continue;
                }
            }
            if (obj == null)
                ProtoReader.NoteObject((object)(obj = new AchievementReadyEvent()), reader);
            return obj;
        }

        private static void Write(AchievementReward obj, ProtoWriter writer)
        {
            if (obj.GetType() != typeof(AchievementReward))
                TypeModel.ThrowUnexpectedSubtype(typeof(AchievementReward), obj.GetType());
            string commodityKey = obj.CommodityKey;
            // CommodityKey (1) and Quantity (2) are optional, while ItemType (4) is always
            // written. No field 3 is written here, and an incoming field 3 reaches the default
            // branch on read and is skipped.
            if (commodityKey != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(commodityKey, writer);
            }
            int? quantity = obj.Quantity;
            // A null Quantity omits field 2, but a Quantity of 0 is still written, so null and
            // zero stay distinct across a round trip.
            if (quantity.HasValue)
            {
                int num = quantity.GetValueOrDefault();
                ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
                ProtoWriter.WriteInt32(num, writer);
            }
            CommodityItemType itemType = obj.ItemType;
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            // Only Inventory (0) and Giftable (2) are accepted; wire value 1 is not mapped and
            // throws on read, as does any other CommodityItemType on write.
            switch (itemType)
            {
                case CommodityItemType.Inventory:
                    ProtoWriter.WriteInt32(0, writer);
                    break;
                case CommodityItemType.Giftable:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, (object)itemType);
                    break;
            }
        }

        private static AchievementReward Read(AchievementReward obj, ProtoReader reader)
        {
            int fieldHeader;
            while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldHeader)
                {
                    case 1:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementReward()), reader);
                        string str = reader.ReadString();
                        if (str != null)
                        {
                            obj.CommodityKey = str;
                            break;
                        }
                        break;
                    case 2:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementReward()), reader);
                        // Any field 2 that is present sets Quantity, including a value of 0. An
                        // absent field leaves Quantity as it was.
                        int? nullable = new int?(reader.ReadInt32());
                        obj.Quantity = nullable;
                        break;
                    case 4:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementReward()), reader);
                        int itemTypeValue = reader.ReadInt32();
                        CommodityItemType itemType = default(CommodityItemType);
                        // The same two-entry table as Write applies. For example, wire 2 gives
                        // Giftable, and wire 1 throws.
                        switch (itemTypeValue)
                        {
                            case 0:
                                itemType = CommodityItemType.Inventory;
                                break;
                            case 2:
                                itemType = CommodityItemType.Giftable;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(CommodityItemType), itemTypeValue);
                                break;
                        }
                        obj.ItemType = itemType;
                        break;
                    default:
                        if (obj == null)
                            ProtoReader.NoteObject((object)(obj = new AchievementReward()), reader);
                        reader.SkipField();
                        break;
                }
            }
            if (obj == null)
                ProtoReader.NoteObject((object)(obj = new AchievementReward()), reader);
            return obj;
        }

        /// <summary>
        /// Reward types start at 1, so the enum default value has no wire mapping and throws here
        /// if it is not Star or Commodity.
        /// </summary>
        private static void Write(AchievementRewardType obj, ProtoWriter writer)
        {
            // The value is framed as a field 1 varint. For example, Commodity writes the bytes
            // 0x08 0x02.
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            switch (obj)
            {
                case AchievementRewardType.Star:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case AchievementRewardType.Commodity:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, (object)obj);
                    break;
            }
        }

        /// <summary>
        /// Reads a bare varint at the current position, with no field header. The result depends
        /// only on that number, and unmapped numbers, including 0, throw, so the default assigned
        /// first is not returned for them.
        /// </summary>
        private static AchievementRewardType Read(AchievementRewardType value, ProtoReader source)
        {
            AchievementRewardType result = default(AchievementRewardType);
            int number = source.ReadInt32();
            switch (number)
            {
                case 1:
                    result = AchievementRewardType.Star;
                    break;
                case 2:
                    result = AchievementRewardType.Commodity;
                    break;
                default:
                    source.ThrowEnumException(typeof(AchievementRewardType), number);
                    break;
            }
            return result;
        }

        /// <summary>
        /// AchievementScope is written as its numeric enum value with no table. The wire numbers
        /// therefore follow the enum's declared values, and renumbering the enum changes the
        /// encoding.
        /// </summary>
        private static void Write(AchievementScope obj, ProtoWriter writer)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32((int)obj, writer);
        }

        /// <summary>
        /// Any integer read is cast straight back to AchievementScope, whether or not it matches a
        /// declared member.
        /// </summary>
        private static AchievementScope Read(AchievementScope value, ProtoReader source) => (AchievementScope)source.ReadInt32();

        /// <summary>
        /// Uses the same status table as the Status field of AchievementProgressDto. Both tables
        /// and the two status Reads must change together, or standalone values and embedded ones
        /// will encode differently.
        /// </summary>
        private static void Write(AchievementStatus obj, ProtoWriter writer)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            switch (obj)
            {
                case AchievementStatus.Incomplete:
                    ProtoWriter.WriteInt32(0, writer);
                    break;
                case AchievementStatus.ReadyForCompletion:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case AchievementStatus.Complete:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case AchievementStatus.ClientMarkedReadyForCompletion:
                    ProtoWriter.WriteInt32(15, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, (object)obj);
                    break;
            }
        }

        /// <summary>
        /// Reads the bare varint and maps it through the status table. 0, 1, 2 and 15 are accepted,
        /// and everything else throws through ThrowEnumException.
        /// </summary>
        private static AchievementStatus Read(AchievementStatus value, ProtoReader source)
        {
            AchievementStatus result = default(AchievementStatus);
            int number = source.ReadInt32();
            switch (number)
            {
                case 0:
                    result = AchievementStatus.Incomplete;
                    break;
                case 1:
                    result = AchievementStatus.ReadyForCompletion;
                    break;
                case 2:
                    result = AchievementStatus.Complete;
                    break;
                case 15:
                    result = AchievementStatus.ClientMarkedReadyForCompletion;
                    break;
                default:
                    source.ThrowEnumException(typeof(AchievementStatus), number);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Like AchievementScope, the tracking method is written by its numeric value as a field 1
        /// varint, with no table.
        /// </summary>
        private static void Write(AchievementTrackingMethod obj, ProtoWriter writer)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32((int)obj, writer);
        }

        private static AchievementTrackingMethod Read(
          AchievementTrackingMethod value,
          ProtoReader source)
        {
            // The integer is cast directly, so the enum's declared values must match what the
            // sender writes.
            return (AchievementTrackingMethod)source.ReadInt32();
        }

        /// <summary>
        /// AchievementType also travels as its raw numeric value, so the enum declaration itself
        /// fixes the wire numbers.
        /// </summary>
        private static void Write(AchievementType obj, ProtoWriter writer)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32((int)obj, writer);
        }

        /// <summary>
        /// The cast performs no membership check on the number read.
        /// </summary>
        private static AchievementType Read(AchievementType value, ProtoReader source) => (AchievementType)source.ReadInt32();

        /// <summary>
        /// Progress is the only field of this request. A null or empty dictionary produces an empty
        /// message.
        /// </summary>
        private static void Write(AchievementUpdateRequest obj, ProtoWriter writer)
        {
            if (obj.GetType() != typeof(AchievementUpdateRequest))
                TypeModel.ThrowUnexpectedSubtype(typeof(AchievementUpdateRequest), obj.GetType());
            Dictionary<int, int> progress = obj.Progress;
            if (progress == null)
                return;
            // Each entry becomes its own field 1 sub-item through the KeyValuePair<int, int>
            // overload. For example, {7: 3, 9: 1} produces two field 1 records, in the
            // dictionary's enumeration order.
            foreach (KeyValuePair<int, int> keyValuePair in progress)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                SubItemToken token = ProtoWriter.StartSubItem((object)null, writer);
                Serializers.Write(keyValuePair, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
        }
    }
}
