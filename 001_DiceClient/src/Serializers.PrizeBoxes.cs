/*
 * Serializes the prize box types with protobuf-net, as part of the Serializers type model. Each
 * Write overload emits an object's fields in field-number order, and the matching Read overload
 * rebuilds the object from whatever field headers arrive. Nested messages (content rows, loot
 * rows, prize boxes inside responses, and errors) are written between StartSubItem and EndSubItem
 * so that each carries a length prefix. They are read back by opening a sub-item and calling the
 * nested type's Read. Every Read overload takes an existing instance to merge into, or null, and
 * ends by creating one if needed, so none of them returns null. The two Response overloads share
 * fields 1 to 3 (error, success flag, trace) and put their payload at field 101.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes; 

namespace Dice.Client
{
    public sealed partial class Serializers
        : TypeModel
    {
        /// <summary>
        /// Writes a content row as key (field 1), quantity (field 2) and tag (field 3). Null
        /// strings are left out entirely, but Quantity is written even when it is zero, so a reader
        /// always receives field 2. For example, key "gold", quantity 5 and tag null produce only
        /// fields 1 and 2, and the reader leaves Tag at whatever the target instance already held.
        /// </summary>
        private static void Write(PrizeBoxContentDto instance, ProtoWriter writer)
        {
            // Only the exact type is accepted: a subclass instance makes ThrowUnexpectedSubtype
            // raise rather than be written with this fixed layout. instance must not be null,
            // because GetType is called on it before anything else.
            if ((object)((object)instance).GetType() != (object)typeof(PrizeBoxContentDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxContentDto), ((object)instance).GetType());
            }
            string commodityKey = instance.CommodityKey;
            if (commodityKey != null)
            {
                // WireType.String is protobuf's length-delimited wire type, which carries text as
                // a byte length followed by the string's bytes.
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(commodityKey, writer);
            }
            int quantity = instance.Quantity;
            // Int32 uses the varint wire type, so small non-negative quantities take one or two
            // bytes, while a negative value is sign-extended and takes ten bytes.
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            ProtoWriter.WriteInt32(quantity, writer);
            string tag = instance.Tag;
            // Tag is the last field, so returning here on null simply ends the message with
            // nothing more to write.
            if (tag == null)
            {
                return;
            }
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
            ProtoWriter.WriteString(tag, writer);
        }

        /// <summary>
        /// Reads headers until ReadFieldHeader returns 0, which marks the end of the current
        /// message or sub-item. Fields may arrive in any order, and a repeated scalar field
        /// overwrites the earlier value. Unknown field numbers are skipped, so input carrying extra
        /// fields still reads. When instance is null, the object is created the first time any
        /// field is seen.
        /// </summary>
        private static PrizeBoxContentDto Read(PrizeBoxContentDto instance, ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                global::System.String text;
                // The nested ifs dispatch by field number: 1 is CommodityKey, 2 is Quantity, 3 is
                // Tag, and anything else falls through to SkipField.
                if (fieldNumber != 1)
                {
                    if (fieldNumber != 2)
                    {
                        if (fieldNumber != 3)
                        {
                            // The object is created even for a field that will be skipped, so the
                            // instance exists and is registered whatever field happens to come
                            // first.
                            if ((object)instance == null)
                            {
                                PrizeBoxContentDto created = new PrizeBoxContentDto();
                                // NoteObject registers the new object with the reader right after
                                // construction, which lets protobuf-net's reference tracking
                                // associate it with this point in the stream.
                                ProtoReader.NoteObject(created, reader);
                                instance = created;
                            }
                            // SkipField consumes the value according to its wire type, leaving the
                            // reader positioned at the next header.
                            reader.SkipField();
                        }
                        else
                        {
                            if ((object)instance == null)
                            {
                                PrizeBoxContentDto created = new PrizeBoxContentDto();
                                ProtoReader.NoteObject(created, reader);
                                instance = created;
                            }
                            text = reader.ReadString();
                            // A null result leaves the existing CommodityKey or Tag untouched
                            // instead of clearing it.
                            if (text != null)
                            {
                                instance.Tag = text;
                            }
                        }
                    }
                    else
                    {
                        if ((object)instance == null)
                        {
                            PrizeBoxContentDto created = new PrizeBoxContentDto();
                            ProtoReader.NoteObject(created, reader);
                            instance = created;
                        }
                        // If field 2 never appears, Quantity keeps whatever value the instance
                        // already had.
                        int quantity = reader.ReadInt32();
                        instance.Quantity = quantity;
                    }
                }
                else
                {
                    if ((object)instance == null)
                    {
                        PrizeBoxContentDto created = new PrizeBoxContentDto();
                        ProtoReader.NoteObject(created, reader);
                        instance = created;
                    }
                    text = reader.ReadString();
                    if (text != null)
                    {
                        instance.CommodityKey = text;
                    }
                }
            }
            // A message with no fields at all, such as a zero-length sub-item, still yields a
            // fresh registered object here, so callers never receive null.
            if ((object)instance == null)
            {
                PrizeBoxContentDto created = new PrizeBoxContentDto();
                ProtoReader.NoteObject(created, reader);
                instance = created;
            }
            return instance;
        }

        /// <summary>
        /// Writes a prize box as Id (field 1), PrizeBoxTypeId (field 2), Date (field 3), Claimed
        /// (field 4) and its Contents as repeated field 5. Date and Claimed are written even when
        /// they hold default values. Contents are written unpacked, with one header per element. A
        /// null list and an empty list both produce no field 5, so a reader cannot tell the two
        /// apart.
        /// </summary>
        private static void Write(PrizeBoxDto instance, ProtoWriter writer)
        {
            if ((object)((object)instance).GetType() != (object)typeof(PrizeBoxDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxDto), ((object)instance).GetType());
            }
            string id = instance.Id;
            if (id != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(id, writer);
            }
            string PrizeBoxTypeId = instance.PrizeBoxTypeId;
            if (PrizeBoxTypeId != null)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(PrizeBoxTypeId, writer);
            }
            DateTime date = instance.Date;
            // BclHelpers writes the DateTime as a small nested message, which is why the header
            // declares the length-delimited wire type rather than a fixed-width one.
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
            BclHelpers.WriteDateTime(date, writer);
            bool claimed = instance.Claimed;
            ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
            ProtoWriter.WriteBoolean(claimed, writer);
            List<PrizeBoxContentDto> contents = instance.Contents;
            // Contents is the last field, so a null list ends the message here.
            if (contents == null)
            {
                return;
            }
            List<PrizeBoxContentDto> list = contents;
            foreach (PrizeBoxContentDto current in list)
            {
                // Each element gets its own field-5 header, so three contents produce three
                // separate length-prefixed sub-messages.
                ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
                // StartSubItem opens a length-prefixed region, and EndSubItem closes it with the
                // matching token once the nested Write has finished. The three calls must stay in
                // this order and be paired one to one.
                SubItemToken token = ProtoWriter.StartSubItem(current, writer);
                // Overload resolution picks the PrizeBoxContentDto overload above, which checks
                // the element's exact type in its turn.
                Write(current, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
        }

        /// <summary>
        /// Rebuilds a prize box with the same lazy-creation and skip rules as the content reader.
        /// Repeated field 5 appends content rows to any list already present on the instance.
        /// </summary>
        private static PrizeBoxDto Read(PrizeBoxDto instance, ProtoReader reader)
        {
            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                if (num != 1)
                {
                    if (num != 2)
                    {
                        if (num != 3)
                        {
                            if (num != 4)
                            {
                                if (num != 5)
                                {
                                    if ((object)instance == null)
                                    {
                                        PrizeBoxDto created = new PrizeBoxDto();
                                        ProtoReader.NoteObject(created, reader);
                                        instance = created;
                                    }
                                    reader.SkipField();
                                }
                                else
                                {
                                    if ((object)instance == null)
                                    {
                                        PrizeBoxDto created = new PrizeBoxDto();
                                        ProtoReader.NoteObject(created, reader);
                                        instance = created;
                                    }
                                    // An existing Contents list is reused, so decoded rows are
                                    // appended to it rather than replacing it; a new list is made
                                    // only when the property is null.
                                    List<PrizeBoxContentDto> list = instance.Contents;
                                    List<PrizeBoxContentDto> original = list;
                                    if (list == null)
                                    {
                                        list = new List<PrizeBoxContentDto>();
                                    }
                                    // The current field number is remembered so the loop below
                                    // keeps consuming only consecutive field-5 entries.
                                    int fieldNumber = reader.FieldNumber;
                                    do
                                    {
                                        List<PrizeBoxContentDto> target = list;
                                        SubItemToken token = ProtoReader.StartSubItem(reader);
                                        // Null is passed so that each element is decoded into a
                                        // fresh object. That overload never returns null, so no
                                        // null is added to the list.
                                        PrizeBoxContentDto prizeBoxContentDto = Read((PrizeBoxContentDto)null, reader);
                                        ProtoReader.EndSubItem(token, reader);
                                        target.Add(prizeBoxContentDto);
                                    }
                                    while (reader.TryReadFieldHeader(fieldNumber));
                                    // The list is assigned back only when it was newly created
                                    // here. For example, if Contents was null and three rows
                                    // arrive, the new list is stored. If Contents already held one
                                    // row, it now holds four and needs no reassignment.
                                    original = (object)original == (object)list ? null : list;
                                    if (original != null)
                                    {
                                        instance.Contents = original;
                                    }
                                }
                            }
                            else
                            {
                                if ((object)instance == null)
                                {
                                    PrizeBoxDto created = new PrizeBoxDto();
                                    ProtoReader.NoteObject(created, reader);
                                    instance = created;
                                }
                                // ReadBoolean decodes the varint written for Claimed; a later
                                // duplicate field 4 overwrites the earlier value.
                                bool claimed = reader.ReadBoolean();
                                instance.Claimed = claimed;
                            }
                        }
                        else
                        {
                            if ((object)instance == null)
                            {
                                PrizeBoxDto created = new PrizeBoxDto();
                                ProtoReader.NoteObject(created, reader);
                                instance = created;
                            }
                            // ReadDateTime decodes the nested message that WriteDateTime produced
                            // under field 3.
                            DateTime date = BclHelpers.ReadDateTime(reader);
                            instance.Date = date;
                        }
                    }
                    else
                    {
                        if ((object)instance == null)
                        {
                            PrizeBoxDto created = new PrizeBoxDto();
                            ProtoReader.NoteObject(created, reader);
                            instance = created;
                        }
                        string text = reader.ReadString();
                        if (text != null)
                        {
                            instance.PrizeBoxTypeId = text;
                        }
                    }
                }
                else
                {
                    if ((object)instance == null)
                    {
                        PrizeBoxDto created = new PrizeBoxDto();
                        ProtoReader.NoteObject(created, reader);
                        instance = created;
                    }
                    string text = reader.ReadString();
                    if (text != null)
                    {
                        instance.Id = text;
                    }
                }
            }
            if ((object)instance == null)
            {
                PrizeBoxDto created = new PrizeBoxDto();
                ProtoReader.NoteObject(created, reader);
                instance = created;
            }
            return instance;
        }

        /// <summary>
        /// Writes a response carrying a list of prize boxes. The base Response properties are read
        /// through the non-generic Response type: Error as a nested message at field 1, IsSuccess
        /// at field 2 and Trace at field 3. Each PrizeBoxDto is then written as its own field 101.
        /// </summary>
        private static void Write(TorneVik.Common.Response<List<PrizeBoxDto>> instance, ProtoWriter writer)
        {
            if ((object)((object)instance).GetType() != (object)typeof(TorneVik.Common.Response<List<PrizeBoxDto>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<List<PrizeBoxDto>>), ((object)instance).GetType());
            }
            TorneVik.Common.Error error = ((TorneVik.Common.Response)instance).Error;
            SubItemToken token;
            // A null Error writes no field 1 at all, while IsSuccess below is written whether it
            // is true or false.
            if ((object)error != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                token = ProtoWriter.StartSubItem(error, writer);
                // This calls the Error overload of Write, nested inside its own length-prefixed
                // sub-item.
                Write(error, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
            bool isSuccess = ((TorneVik.Common.Response)instance).IsSuccess;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isSuccess, writer);
            string trace = ((TorneVik.Common.Response)instance).Trace;
            if (trace != null)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(trace, writer);
            }
            List<PrizeBoxDto> data = instance.Data;
            // A null Data list ends the message after the base fields, so an empty list and a null
            // list look the same on the wire.
            if (data == null)
            {
                return;
            }
            List<PrizeBoxDto> list = data;
            foreach (PrizeBoxDto current in list)
            {
                // Each prize box gets its own field-101 header, keeping the payload's numbers
                // clear of the base fields 1 to 3.
                ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, writer);
                token = ProtoWriter.StartSubItem(current, writer);
                Write(current, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
        }

        /// <summary>
        /// Reads the list response. Fields 1 to 3 fill the base Response properties and repeated
        /// field 101 fills Data. Other numbers are skipped, and the instance is created lazily as
        /// in the other readers.
        /// </summary>
        private static TorneVik.Common.Response<List<PrizeBoxDto>> Read(TorneVik.Common.Response<List<PrizeBoxDto>> instance, ProtoReader reader)
        {
            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                if (num != 1)
                {
                    if (num != 2)
                    {
                        if (num != 3)
                        {
                            if (num != 101)
                            {
                                if ((object)instance == null)
                                {
                                    TorneVik.Common.Response<List<PrizeBoxDto>> created = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                                    ProtoReader.NoteObject(created, reader);
                                    instance = created;
                                }
                                reader.SkipField();
                            }
                            else
                            {
                                if ((object)instance == null)
                                {
                                    TorneVik.Common.Response<List<PrizeBoxDto>> created = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                                    ProtoReader.NoteObject(created, reader);
                                    instance = created;
                                }
                                // The same merge rule as Contents applies: boxes are appended to
                                // an existing Data list, and a new list is created only when Data
                                // is null.
                                List<PrizeBoxDto> data = instance.Data;
                                List<PrizeBoxDto> original = data;
                                if (data == null)
                                {
                                    data = new List<PrizeBoxDto>();
                                }
                                int fieldNumber = reader.FieldNumber;
                                do
                                {
                                    List<PrizeBoxDto> target = data;
                                    SubItemToken token = ProtoReader.StartSubItem(reader);
                                    // Each box starts from null, so every field-101 entry becomes
                                    // a separate PrizeBoxDto in the list.
                                    PrizeBoxDto prizeBoxDto = Read((PrizeBoxDto)null, reader);
                                    ProtoReader.EndSubItem(token, reader);
                                    target.Add(prizeBoxDto);
                                }
                                while (reader.TryReadFieldHeader(fieldNumber));
                                // A newly created list is stored on the response; a reused list is
                                // already attached and is left as it is.
                                original = (object)original == (object)data ? null : data;
                                if (original != null)
                                {
                                    instance.Data = original;
                                }
                            }
                        }
                        else
                        {
                            if ((object)instance == null)
                            {
                                TorneVik.Common.Response<List<PrizeBoxDto>> created = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                                ProtoReader.NoteObject(created, reader);
                                instance = created;
                            }
                            // Trace is stored only when ReadString gives a non-null value.
                            string text = reader.ReadString();
                            if (text != null)
                            {
                                ((TorneVik.Common.Response)instance).Trace = text;
                            }
                        }
                    }
                    else
                    {
                        if ((object)instance == null)
                        {
                            TorneVik.Common.Response<List<PrizeBoxDto>> created = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                            ProtoReader.NoteObject(created, reader);
                            instance = created;
                        }
                        bool isSuccess = reader.ReadBoolean();
                        ((TorneVik.Common.Response)instance).IsSuccess = isSuccess;
                    }
                }
                else
                {
                    if ((object)instance == null)
                    {
                        TorneVik.Common.Response<List<PrizeBoxDto>> created = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                        ProtoReader.NoteObject(created, reader);
                        instance = created;
                    }
                    // The current Error is handed to the Error overload of Read, and the result is
                    // stored only when it is non-null, so a null result leaves Error as it was.
                    TorneVik.Common.Error error = ((TorneVik.Common.Response)instance).Error;
                    // The sub-item must be opened before the nested Read and closed after it, so
                    // that the nested reader stops at the error message's length boundary.
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    TorneVik.Common.Error error2 = Read(error, reader);
                    ProtoReader.EndSubItem(token, reader);
                    TorneVik.Common.Error error3 = error2;
                    if ((object)error3 != null)
                    {
                        ((TorneVik.Common.Response)instance).Error = error3;
                    }
                }
            }
            if ((object)instance == null)
            {
                TorneVik.Common.Response<List<PrizeBoxDto>> created = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                ProtoReader.NoteObject(created, reader);
                instance = created;
            }
            return instance;
        }

        /// <summary>
        /// Same layout as the list response, except that Data is a single prize box written once at
        /// field 101; a null Data writes no field 101.
        /// </summary>
        private static void Write(TorneVik.Common.Response<PrizeBoxDto> instance, ProtoWriter writer)
        {
            if ((object)((object)instance).GetType() != (object)typeof(TorneVik.Common.Response<PrizeBoxDto>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<PrizeBoxDto>), ((object)instance).GetType());
            }
            TorneVik.Common.Error error = ((TorneVik.Common.Response)instance).Error;
            SubItemToken token;
            if ((object)error != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                token = ProtoWriter.StartSubItem(error, writer);
                Write(error, writer);
                ProtoWriter.EndSubItem(token, writer);
            }
            bool isSuccess = ((TorneVik.Common.Response)instance).IsSuccess;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isSuccess, writer);
            string trace = ((TorneVik.Common.Response)instance).Trace;
            if (trace != null)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(trace, writer);
            }
            PrizeBoxDto data = instance.Data;
            if ((object)data == null)
            {
                return;
            }
            // The payload is one length-prefixed sub-message, in contrast to the one-per-element
            // headers of the list variant.
            ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, writer);
            token = ProtoWriter.StartSubItem(data, writer);
            Write(data, writer);
            ProtoWriter.EndSubItem(token, writer);
        }

        /// <summary>
        /// Reads the single-payload response with the same base fields 1 to 3; field 101 fills the
        /// one Data object.
        /// </summary>
        private static TorneVik.Common.Response<PrizeBoxDto> Read(TorneVik.Common.Response<PrizeBoxDto> instance, ProtoReader reader)
        {
            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                if (num != 1)
                {
                    if (num != 2)
                    {
                        if (num != 3)
                        {
                            if (num != 101)
                            {
                                if ((object)instance == null)
                                {
                                    TorneVik.Common.Response<PrizeBoxDto> created = new TorneVik.Common.Response<PrizeBoxDto>();
                                    ProtoReader.NoteObject(created, reader);
                                    instance = created;
                                }
                                reader.SkipField();
                            }
                            else
                            {
                                if ((object)instance == null)
                                {
                                    TorneVik.Common.Response<PrizeBoxDto> created = new TorneVik.Common.Response<PrizeBoxDto>();
                                    ProtoReader.NoteObject(created, reader);
                                    instance = created;
                                }
                                // The current Data is passed into Read, so repeated field-101
                                // entries merge into one object. For example, two entries with Id
                                // "A" then "B" give a single PrizeBoxDto with Id "B", and the
                                // contents of both entries are appended to its Contents list.
                                PrizeBoxDto data = instance.Data;
                                SubItemToken token = ProtoReader.StartSubItem(reader);
                                PrizeBoxDto prizeBoxDto = Read(data, reader);
                                ProtoReader.EndSubItem(token, reader);
                                PrizeBoxDto prizeBoxDto2 = prizeBoxDto;
                                // The result is assigned only when it is non-null, which also
                                // covers the first entry when Data started as null.
                                if ((object)prizeBoxDto2 != null)
                                {
                                    instance.Data = prizeBoxDto2;
                                }
                            }
                        }
                        else
                        {
                            if ((object)instance == null)
                            {
                                TorneVik.Common.Response<PrizeBoxDto> created = new TorneVik.Common.Response<PrizeBoxDto>();
                                ProtoReader.NoteObject(created, reader);
                                instance = created;
                            }
                            string text = reader.ReadString();
                            if (text != null)
                            {
                                ((TorneVik.Common.Response)instance).Trace = text;
                            }
                        }
                    }
                    else
                    {
                        if ((object)instance == null)
                        {
                            TorneVik.Common.Response<PrizeBoxDto> created = new TorneVik.Common.Response<PrizeBoxDto>();
                            ProtoReader.NoteObject(created, reader);
                            instance = created;
                        }
                        bool isSuccess = reader.ReadBoolean();
                        ((TorneVik.Common.Response)instance).IsSuccess = isSuccess;
                    }
                }
                else
                {
                    if ((object)instance == null)
                    {
                        TorneVik.Common.Response<PrizeBoxDto> created = new TorneVik.Common.Response<PrizeBoxDto>();
                        ProtoReader.NoteObject(created, reader);
                        instance = created;
                    }
                    TorneVik.Common.Error error = ((TorneVik.Common.Response)instance).Error;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    // Same as the list response: the existing Error is passed in, and only a
                    // non-null result replaces the property.
                    TorneVik.Common.Error error2 = Read(error, reader);
                    ProtoReader.EndSubItem(token, reader);
                    TorneVik.Common.Error error3 = error2;
                    if ((object)error3 != null)
                    {
                        ((TorneVik.Common.Response)instance).Error = error3;
                    }
                }
            }
            if ((object)instance == null)
            {
                TorneVik.Common.Response<PrizeBoxDto> created = new TorneVik.Common.Response<PrizeBoxDto>();
                ProtoReader.NoteObject(created, reader);
                instance = created;
            }
            return instance;
        }

        /// <summary>
        /// Writes a loot entry as CommodityKey (field 1), Min (field 2), Max (field 3), OverlayPath
        /// (field 4) and Chance (field 5). Min, Max and Chance are written even at zero. For
        /// example, Min 1 and Max 3 produce two one-byte varints.
        /// </summary>
        private static void Write(PrizeBoxLootDto instance, ProtoWriter writer)
        {
            if ((object)((object)instance).GetType() != (object)typeof(PrizeBoxLootDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxLootDto), ((object)instance).GetType());
            }
            string commodityKey = instance.CommodityKey;
            if (commodityKey != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(commodityKey, writer);
            }
            int min = instance.Min;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            ProtoWriter.WriteInt32(min, writer);
            int max = instance.Max;
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
            ProtoWriter.WriteInt32(max, writer);
            string overlayPath = instance.OverlayPath;
            if (overlayPath != null)
            {
                ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(overlayPath, writer);
            }
            decimal chance = instance.Chance;
            // BclHelpers encodes the decimal as a nested message, hence the length-delimited wire
            // type; the reader must use ReadDecimal to match.
            ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
            BclHelpers.WriteDecimal(chance, writer);
        }

        /// <summary>
        /// Reads a loot entry field by field; the values are stored as read, with no relation
        /// enforced between Min and Max. Unknown fields are skipped, and the object is created
        /// lazily when instance is null.
        /// </summary>
        private static PrizeBoxLootDto Read(PrizeBoxLootDto instance, ProtoReader reader)
        {
            int num;
            while ((num = reader.ReadFieldHeader()) > 0)
            {
                if (num != 1)
                {
                    if (num != 2)
                    {
                        if (num != 3)
                        {
                            if (num != 4)
                            {
                                if (num != 5)
                                {
                                    if ((object)instance == null)
                                    {
                                        PrizeBoxLootDto created = new PrizeBoxLootDto();
                                        ProtoReader.NoteObject(created, reader);
                                        instance = created;
                                    }
                                    reader.SkipField();
                                }
                                else
                                {
                                    if ((object)instance == null)
                                    {
                                        PrizeBoxLootDto created = new PrizeBoxLootDto();
                                        ProtoReader.NoteObject(created, reader);
                                        instance = created;
                                    }
                                    // ReadDecimal decodes the nested decimal message written under
                                    // field 5; a duplicate field overwrites the earlier value.
                                    decimal chance = BclHelpers.ReadDecimal(reader);
                                    instance.Chance = chance;
                                }
                            }
                            else
                            {
                                if ((object)instance == null)
                                {
                                    PrizeBoxLootDto created = new PrizeBoxLootDto();
                                    ProtoReader.NoteObject(created, reader);
                                    instance = created;
                                }
                                string text = reader.ReadString();
                                if (text != null)
                                {
                                    // OverlayPath is stored only when a non-null string was read,
                                    // keeping any prior value otherwise.
                                    instance.OverlayPath = text;
                                }
                            }
                        }
                        else
                        {
                            if ((object)instance == null)
                            {
                                PrizeBoxLootDto created = new PrizeBoxLootDto();
                                ProtoReader.NoteObject(created, reader);
                                instance = created;
                            }
                            // Max and Min are independent varint fields; if either is missing, the
                            // instance keeps its previous value.
                            int max = reader.ReadInt32();
                            instance.Max = max;
                        }
                    }
                    else
                    {
                        if ((object)instance == null)
                        {
                            PrizeBoxLootDto created = new PrizeBoxLootDto();
                            ProtoReader.NoteObject(created, reader);
                            instance = created;
                        }
                        int min = reader.ReadInt32();
                        instance.Min = min;
                    }
                }
                else
                {
                    if ((object)instance == null)
                    {
                        PrizeBoxLootDto created = new PrizeBoxLootDto();
                        ProtoReader.NoteObject(created, reader);
                        instance = created;
                    }
                    string text = reader.ReadString();
                    if (text != null)
                    {
                        instance.CommodityKey = text;
                    }
                }
            }
            if ((object)instance == null)
            {
                PrizeBoxLootDto created = new PrizeBoxLootDto();
                ProtoReader.NoteObject(created, reader);
                instance = created;
            }
            return instance;
        }
        /// <summary>
        /// Writes a prize box type: Id (1), Name (2), repeated Loot (3), ClosedImage (4),
        /// OpenedImage (5), PluralName (6) and Description (7). Every string is optional and is
        /// omitted when null. Each loot entry is its own length-prefixed field 3.
        /// </summary>
        private static void Write(PrizeBoxTypeDto instance, ProtoWriter writer)
        {
            if ((object)((object)instance).GetType() != (object)typeof(PrizeBoxTypeDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxTypeDto), ((object)instance).GetType());
            }
            string id = instance.Id;
            if (id != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(id, writer);
            }
            string text = instance.Name;
            if (text != null)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(text, writer);
            }
            List<PrizeBoxLootDto> loot = instance.Loot;
            // Loot is not the last field, so a null list skips only this block instead of
            // returning, and fields 4 to 7 are still written.
            if (loot != null)
            {
                List<PrizeBoxLootDto> list = loot;
                foreach (PrizeBoxLootDto current in list)
                {
                    // One header per loot entry, so two entries produce two field-3 sub-messages,
                    // each wrapped by a matching StartSubItem and EndSubItem pair.
                    ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(current, writer);
                    Write(current, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
            string closedImage = instance.ClosedImage;
            if (closedImage != null)
            {
                ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(closedImage, writer);
            }
            string openedImage = instance.OpenedImage;
            if (openedImage != null)
            {
                ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(openedImage, writer);
            }
            string pluralName = instance.PluralName;
            if (pluralName != null)
            {
                ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
                ProtoWriter.WriteString(pluralName, writer);
            }
            string description = instance.Description;
            // Description is the final field, so returning on null simply ends the message.
            if (description == null)
            {
                return;
            }
            ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, writer);
            ProtoWriter.WriteString(description, writer);
        }
    }
}
