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
        /// Writes one box content entry as fields 1 to 3. Strings are written only when non-null;
        /// Quantity is always written, so a zero still appears on the wire.
        /// </summary>
        private static void Write(PrizeBoxContentDto a, ProtoWriter b)
        {
            // Only the exact type is accepted; a derived instance throws because this layout has
            // no subtype fields and would silently lose data.
            if ((object)((object)a).GetType() != (object)typeof(PrizeBoxContentDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxContentDto), ((object)a).GetType());
            }
            string c = a.CommodityKey;
            if (c != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(c, b);
            }
            int d = a.Quantity;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, b);
            ProtoWriter.WriteInt32(d, b);
            string e = a.Tag;
            // A null Tag ends the message early; field 3 is last, so nothing after it is skipped.
            if (e == null)
            {
                return;
            }
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, b);
            ProtoWriter.WriteString(e, b);
        }

        /// <summary>
        /// Reads box content fields in any order. The target is created lazily on the first field,
        /// so an empty message still yields a non-null object with default values.
        /// </summary>
        private static PrizeBoxContentDto Read(PrizeBoxContentDto a, ProtoReader b)
        {
            int c;
            while ((c = b.ReadFieldHeader()) > 0)
            {
                global::System.String d;
                if (c != 1)
                {
                    if (c != 2)
                    {
                        if (c != 3)
                        {
                            // Unknown field numbers are skipped, which lets older clients read
                            // messages that carry fields they do not know.
                            if ((object)a == null)
                            {
                                PrizeBoxContentDto k = new PrizeBoxContentDto();
                                // The new object is registered with the reader before any field is
                                // set, keeping reference tracking consistent if the same object is
                                // referenced later in the stream.
                                ProtoReader.NoteObject(k, b);
                                a = k;
                            }
                            b.SkipField();
                        }
                        else
                        {
                            if ((object)a == null)
                            {
                                PrizeBoxContentDto k = new PrizeBoxContentDto();
                                ProtoReader.NoteObject(k, b);
                                a = k;
                            }
                            d = b.ReadString();
                            // A null string leaves the existing Tag unchanged instead of clearing
                            // it.
                            if (d != null)
                            {
                                a.Tag = d;
                            }
                        }
                    }
                    else
                    {
                        if ((object)a == null)
                        {
                            PrizeBoxContentDto k = new PrizeBoxContentDto();
                            ProtoReader.NoteObject(k, b);
                            a = k;
                        }
                        int e = b.ReadInt32();
                        a.Quantity = e;
                    }
                }
                else
                {
                    if ((object)a == null)
                    {
                        PrizeBoxContentDto k = new PrizeBoxContentDto();
                        ProtoReader.NoteObject(k, b);
                        a = k;
                    }
                    d = b.ReadString();
                    if (d != null)
                    {
                        a.CommodityKey = d;
                    }
                }
            }
            // Reached when the message had no fields at all; callers always get an instance back,
            // never null.
            if ((object)a == null)
            {
                PrizeBoxContentDto k = new PrizeBoxContentDto();
                ProtoReader.NoteObject(k, b);
                a = k;
            }
            return a;
        }

        /// <summary>
        /// Writes a box as fields 1 to 5. Date and Claimed are always written; Contents becomes one
        /// field-5 sub-message per entry, in list order.
        /// </summary>
        private static void Write(PrizeBoxDto a, ProtoWriter b)
        {
            if ((object)((object)a).GetType() != (object)typeof(PrizeBoxDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxDto), ((object)a).GetType());
            }
            string id = a.Id;
            if (id != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(id, b);
            }
            string PrizeBoxTypeId = a.PrizeBoxTypeId;
            if (PrizeBoxTypeId != null)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(PrizeBoxTypeId, b);
            }
            DateTime date = a.Date;
            // The DateTime goes out as a length-delimited sub-message through BclHelpers, which is
            // why it uses the String wire type rather than a fixed-width number.
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, b);
            BclHelpers.WriteDateTime(date, b);
            bool claimed = a.Claimed;
            ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, b);
            ProtoWriter.WriteBoolean(claimed, b);
            List<PrizeBoxContentDto> contents = a.Contents;
            // A null Contents list writes nothing, and so does an empty one; both read back as an
            // absent list, leaving Contents at its default.
            if (contents == null)
            {
                return;
            }
            List<PrizeBoxContentDto> list = contents;
            foreach (PrizeBoxContentDto current in list)
            {
                ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, b);
                // Each content entry is length-prefixed through the sub-item token; StartSubItem
                // and EndSubItem must stay paired or the outer length is wrong.
                SubItemToken token = ProtoWriter.StartSubItem(current, b);
                Write(current, b);
                ProtoWriter.EndSubItem(token, b);
            }
        }

        /// <summary>
        /// Reads a box in any field order; repeated fields 1 to 4 overwrite earlier values, so the
        /// last one on the wire wins.
        /// </summary>
        private static PrizeBoxDto Read(PrizeBoxDto a, ProtoReader b)
        {
            int num;
            while ((num = b.ReadFieldHeader()) > 0)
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
                                    if ((object)a == null)
                                    {
                                        PrizeBoxDto a2 = new PrizeBoxDto();
                                        ProtoReader.NoteObject(a2, b);
                                        a = a2;
                                    }
                                    b.SkipField();
                                }
                                else
                                {
                                    if ((object)a == null)
                                    {
                                        PrizeBoxDto a3 = new PrizeBoxDto();
                                        ProtoReader.NoteObject(a3, b);
                                        a = a3;
                                    }
                                    // Repeated field 5 appends to any existing Contents list
                                    // rather than replacing it, so reading into a pre-filled
                                    // object adds entries after the ones already present.
                                    List<PrizeBoxContentDto> list = a.Contents;
                                    List<PrizeBoxContentDto> original = list;
                                    if (list == null)
                                    {
                                        list = new List<PrizeBoxContentDto>();
                                    }
                                    // Consecutive entries with the same field number are consumed
                                    // in one pass; TryReadFieldHeader only advances when the next
                                    // header matches, so a differing field falls back to the outer
                                    // loop.
                                    int fieldNumber = b.FieldNumber;
                                    do
                                    {
                                        List<PrizeBoxContentDto> target = list;
                                        SubItemToken token = ProtoReader.StartSubItem(b);
                                        // Each content entry is read into a fresh object (null
                                        // passed in), so entries never merge into one another even
                                        // when several arrive back to back.
                                        PrizeBoxContentDto prizeBoxContentDto = Read((PrizeBoxContentDto)null, b);
                                        ProtoReader.EndSubItem(token, b);
                                        target.Add(prizeBoxContentDto);
                                    }
                                    while (b.TryReadFieldHeader(fieldNumber));
                                    // Keeps a list only when the reader had to create it: if
                                    // Contents already held a list, items were appended to it in
                                    // place and reassigning the same reference is skipped.
                                    original = (object)original == (object)list ? null : list;
                                    if (original != null)
                                    {
                                        a.Contents = original;
                                    }
                                }
                            }
                            else
                            {
                                if ((object)a == null)
                                {
                                    PrizeBoxDto a4 = new PrizeBoxDto();
                                    ProtoReader.NoteObject(a4, b);
                                    a = a4;
                                }
                                bool claimed = b.ReadBoolean();
                                a.Claimed = claimed;
                            }
                        }
                        else
                        {
                            if ((object)a == null)
                            {
                                PrizeBoxDto a5 = new PrizeBoxDto();
                                ProtoReader.NoteObject(a5, b);
                                a = a5;
                            }
                            // Must read through the same BclHelpers encoding used by the writer,
                            // otherwise the sub-message bytes are misread.
                            DateTime date = BclHelpers.ReadDateTime(b);
                            a.Date = date;
                        }
                    }
                    else
                    {
                        if ((object)a == null)
                        {
                            PrizeBoxDto a6 = new PrizeBoxDto();
                            ProtoReader.NoteObject(a6, b);
                            a = a6;
                        }
                        string text = b.ReadString();
                        if (text != null)
                        {
                            a.PrizeBoxTypeId = text;
                        }
                    }
                }
                else
                {
                    if ((object)a == null)
                    {
                        PrizeBoxDto a7 = new PrizeBoxDto();
                        ProtoReader.NoteObject(a7, b);
                        a = a7;
                    }
                    string text = b.ReadString();
                    if (text != null)
                    {
                        a.Id = text;
                    }
                }
            }
            if ((object)a == null)
            {
                PrizeBoxDto a8 = new PrizeBoxDto();
                ProtoReader.NoteObject(a8, b);
                a = a8;
            }
            return a;
        }

        /// <summary>
        /// Writes a response carrying a list of boxes. Fields 1 to 3 are the shared Response
        /// header; the payload uses field 101 so it cannot collide with header fields.
        /// </summary>
        private static void Write(TorneVik.Common.Response<List<PrizeBoxDto>> a, ProtoWriter b)
        {
            if ((object)((object)a).GetType() != (object)typeof(TorneVik.Common.Response<List<PrizeBoxDto>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<List<PrizeBoxDto>>), ((object)a).GetType());
            }
            TorneVik.Common.Error error = ((TorneVik.Common.Response)a).Error;
            SubItemToken token;
            // Error is optional and only written when present; IsSuccess is always written, so
            // false is sent explicitly.
            if ((object)error != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
                token = ProtoWriter.StartSubItem(error, b);
                Write(error, b);
                ProtoWriter.EndSubItem(token, b);
            }
            bool isSuccess = ((TorneVik.Common.Response)a).IsSuccess;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, b);
            ProtoWriter.WriteBoolean(isSuccess, b);
            string trace = ((TorneVik.Common.Response)a).Trace;
            if (trace != null)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(trace, b);
            }
            List<PrizeBoxDto> data = a.Data;
            if (data == null)
            {
                return;
            }
            List<PrizeBoxDto> list = data;
            // Every box is written under field 101 in order; the reader relies on these being
            // consecutive to gather them in one loop, though separated entries still end up in the
            // same list.
            foreach (PrizeBoxDto current in list)
            {
                ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, b);
                token = ProtoWriter.StartSubItem(current, b);
                Write(current, b);
                ProtoWriter.EndSubItem(token, b);
            }
        }

        /// <summary>
        /// Reads a list response; header fields go through the base Response members, while field
        /// 101 fills Data.
        /// </summary>
        private static TorneVik.Common.Response<List<PrizeBoxDto>> Read(TorneVik.Common.Response<List<PrizeBoxDto>> a, ProtoReader b)
        {
            int num;
            while ((num = b.ReadFieldHeader()) > 0)
            {
                if (num != 1)
                {
                    if (num != 2)
                    {
                        if (num != 3)
                        {
                            if (num != 101)
                            {
                                if ((object)a == null)
                                {
                                    TorneVik.Common.Response<List<PrizeBoxDto>> a2 = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                                    ProtoReader.NoteObject(a2, b);
                                    a = a2;
                                }
                                b.SkipField();
                            }
                            else
                            {
                                if ((object)a == null)
                                {
                                    TorneVik.Common.Response<List<PrizeBoxDto>> a3 = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                                    ProtoReader.NoteObject(a3, b);
                                    a = a3;
                                }
                                List<PrizeBoxDto> data = a.Data;
                                List<PrizeBoxDto> original = data;
                                if (data == null)
                                {
                                    data = new List<PrizeBoxDto>();
                                }
                                int fieldNumber = b.FieldNumber;
                                do
                                {
                                    List<PrizeBoxDto> target = data;
                                    SubItemToken token = ProtoReader.StartSubItem(b);
                                    // Each box in the list starts from null, so two boxes on the
                                    // wire always become two separate PrizeBoxDto instances.
                                    PrizeBoxDto prizeBoxDto = Read((PrizeBoxDto)null, b);
                                    ProtoReader.EndSubItem(token, b);
                                    target.Add(prizeBoxDto);
                                }
                                while (b.TryReadFieldHeader(fieldNumber));
                                // Same rule as for box contents: an existing Data list is extended
                                // in place, and only a newly created list is assigned back to the
                                // response.
                                original = (object)original == (object)data ? null : data;
                                if (original != null)
                                {
                                    a.Data = original;
                                }
                            }
                        }
                        else
                        {
                            if ((object)a == null)
                            {
                                TorneVik.Common.Response<List<PrizeBoxDto>> a4 = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                                ProtoReader.NoteObject(a4, b);
                                a = a4;
                            }
                            string text = b.ReadString();
                            if (text != null)
                            {
                                ((TorneVik.Common.Response)a).Trace = text;
                            }
                        }
                    }
                    else
                    {
                        if ((object)a == null)
                        {
                            TorneVik.Common.Response<List<PrizeBoxDto>> a5 = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                            ProtoReader.NoteObject(a5, b);
                            a = a5;
                        }
                        bool isSuccess = b.ReadBoolean();
                        ((TorneVik.Common.Response)a).IsSuccess = isSuccess;
                    }
                }
                else
                {
                    if ((object)a == null)
                    {
                        TorneVik.Common.Response<List<PrizeBoxDto>> a6 = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                        ProtoReader.NoteObject(a6, b);
                        a = a6;
                    }
                    TorneVik.Common.Error error = ((TorneVik.Common.Response)a).Error;
                    SubItemToken token = ProtoReader.StartSubItem(b);
                    // The existing Error is passed in, so repeated field 1 entries merge into one
                    // Error object; a null result leaves the current Error untouched.
                    TorneVik.Common.Error error2 = Read(error, b);
                    ProtoReader.EndSubItem(token, b);
                    TorneVik.Common.Error error3 = error2;
                    if ((object)error3 != null)
                    {
                        ((TorneVik.Common.Response)a).Error = error3;
                    }
                }
            }
            if ((object)a == null)
            {
                TorneVik.Common.Response<List<PrizeBoxDto>> a7 = new TorneVik.Common.Response<List<PrizeBoxDto>>();
                ProtoReader.NoteObject(a7, b);
                a = a7;
            }
            return a;
        }

        /// <summary>
        /// Single-box variant of the response: the same header fields 1 to 3, with Data written
        /// once under field 101 and only when not null.
        /// </summary>
        private static void Write(TorneVik.Common.Response<PrizeBoxDto> a, ProtoWriter b)
        {
            if ((object)((object)a).GetType() != (object)typeof(TorneVik.Common.Response<PrizeBoxDto>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<PrizeBoxDto>), ((object)a).GetType());
            }
            TorneVik.Common.Error error = ((TorneVik.Common.Response)a).Error;
            SubItemToken token;
            if ((object)error != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
                token = ProtoWriter.StartSubItem(error, b);
                Write(error, b);
                ProtoWriter.EndSubItem(token, b);
            }
            bool isSuccess = ((TorneVik.Common.Response)a).IsSuccess;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, b);
            ProtoWriter.WriteBoolean(isSuccess, b);
            string trace = ((TorneVik.Common.Response)a).Trace;
            if (trace != null)
            {
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(trace, b);
            }
            PrizeBoxDto data = a.Data;
            if ((object)data == null)
            {
                return;
            }
            ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, b);
            token = ProtoWriter.StartSubItem(data, b);
            Write(data, b);
            ProtoWriter.EndSubItem(token, b);
        }

        /// <summary>
        /// Reads a single-box response; an absent field 101 leaves Data at whatever the new or
        /// passed-in response already holds.
        /// </summary>
        private static TorneVik.Common.Response<PrizeBoxDto> Read(TorneVik.Common.Response<PrizeBoxDto> a, ProtoReader b)
        {
            int num;
            while ((num = b.ReadFieldHeader()) > 0)
            {
                if (num != 1)
                {
                    if (num != 2)
                    {
                        if (num != 3)
                        {
                            if (num != 101)
                            {
                                if ((object)a == null)
                                {
                                    TorneVik.Common.Response<PrizeBoxDto> a2 = new TorneVik.Common.Response<PrizeBoxDto>();
                                    ProtoReader.NoteObject(a2, b);
                                    a = a2;
                                }
                                b.SkipField();
                            }
                            else
                            {
                                if ((object)a == null)
                                {
                                    TorneVik.Common.Response<PrizeBoxDto> a3 = new TorneVik.Common.Response<PrizeBoxDto>();
                                    ProtoReader.NoteObject(a3, b);
                                    a = a3;
                                }
                                PrizeBoxDto data = a.Data;
                                SubItemToken token = ProtoReader.StartSubItem(b);
                                // Unlike the list response, the single-box read passes the current
                                // Data in, so a second field 101 in one message merges into the
                                // same box instead of replacing it.
                                PrizeBoxDto prizeBoxDto = Read(data, b);
                                ProtoReader.EndSubItem(token, b);
                                PrizeBoxDto prizeBoxDto2 = prizeBoxDto;
                                if ((object)prizeBoxDto2 != null)
                                {
                                    a.Data = prizeBoxDto2;
                                }
                            }
                        }
                        else
                        {
                            if ((object)a == null)
                            {
                                TorneVik.Common.Response<PrizeBoxDto> a4 = new TorneVik.Common.Response<PrizeBoxDto>();
                                ProtoReader.NoteObject(a4, b);
                                a = a4;
                            }
                            string text = b.ReadString();
                            if (text != null)
                            {
                                ((TorneVik.Common.Response)a).Trace = text;
                            }
                        }
                    }
                    else
                    {
                        if ((object)a == null)
                        {
                            TorneVik.Common.Response<PrizeBoxDto> a5 = new TorneVik.Common.Response<PrizeBoxDto>();
                            ProtoReader.NoteObject(a5, b);
                            a = a5;
                        }
                        bool isSuccess = b.ReadBoolean();
                        ((TorneVik.Common.Response)a).IsSuccess = isSuccess;
                    }
                }
                else
                {
                    if ((object)a == null)
                    {
                        TorneVik.Common.Response<PrizeBoxDto> a6 = new TorneVik.Common.Response<PrizeBoxDto>();
                        ProtoReader.NoteObject(a6, b);
                        a = a6;
                    }
                    TorneVik.Common.Error error = ((TorneVik.Common.Response)a).Error;
                    SubItemToken token = ProtoReader.StartSubItem(b);
                    TorneVik.Common.Error error2 = Read(error, b);
                    ProtoReader.EndSubItem(token, b);
                    TorneVik.Common.Error error3 = error2;
                    if ((object)error3 != null)
                    {
                        ((TorneVik.Common.Response)a).Error = error3;
                    }
                }
            }
            if ((object)a == null)
            {
                TorneVik.Common.Response<PrizeBoxDto> a7 = new TorneVik.Common.Response<PrizeBoxDto>();
                ProtoReader.NoteObject(a7, b);
                a = a7;
            }
            return a;
        }

        /// <summary>
        /// Writes one loot table entry. Min, Max and Chance are always written, so zero values are
        /// sent explicitly.
        /// </summary>
        private static void Write(PrizeBoxLootDto a, ProtoWriter b)
        {
            if ((object)((object)a).GetType() != (object)typeof(PrizeBoxLootDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxLootDto), ((object)a).GetType());
            }
            string c = a.CommodityKey;
            if (c != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(c, b);
            }
            int min = a.Min;
            ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, b);
            ProtoWriter.WriteInt32(min, b);
            int max = a.Max;
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, b);
            ProtoWriter.WriteInt32(max, b);
            string overlayPath = a.OverlayPath;
            if (overlayPath != null)
            {
                ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(overlayPath, b);
            }
            decimal chance = a.Chance;
            // Chance is a decimal, written as a BclHelpers sub-message under the String wire type;
            // the reader must use ReadDecimal to match.
            ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, b);
            BclHelpers.WriteDecimal(chance, b);
        }

        /// <summary>
        /// Reads a loot entry in any field order; no relation between Min and Max is checked here,
        /// so whatever values arrive are stored as given.
        /// </summary>
        private static PrizeBoxLootDto Read(PrizeBoxLootDto a, ProtoReader b)
        {
            int num;
            while ((num = b.ReadFieldHeader()) > 0)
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
                                    if ((object)a == null)
                                    {
                                        PrizeBoxLootDto a2 = new PrizeBoxLootDto();
                                        ProtoReader.NoteObject(a2, b);
                                        a = a2;
                                    }
                                    b.SkipField();
                                }
                                else
                                {
                                    if ((object)a == null)
                                    {
                                        PrizeBoxLootDto a3 = new PrizeBoxLootDto();
                                        ProtoReader.NoteObject(a3, b);
                                        a = a3;
                                    }
                                    decimal chance = BclHelpers.ReadDecimal(b);
                                    a.Chance = chance;
                                }
                            }
                            else
                            {
                                if ((object)a == null)
                                {
                                    PrizeBoxLootDto a4 = new PrizeBoxLootDto();
                                    ProtoReader.NoteObject(a4, b);
                                    a = a4;
                                }
                                string text = b.ReadString();
                                if (text != null)
                                {
                                    a.OverlayPath = text;
                                }
                            }
                        }
                        else
                        {
                            if ((object)a == null)
                            {
                                PrizeBoxLootDto a5 = new PrizeBoxLootDto();
                                ProtoReader.NoteObject(a5, b);
                                a = a5;
                            }
                            int max = b.ReadInt32();
                            a.Max = max;
                        }
                    }
                    else
                    {
                        if ((object)a == null)
                        {
                            PrizeBoxLootDto a6 = new PrizeBoxLootDto();
                            ProtoReader.NoteObject(a6, b);
                            a = a6;
                        }
                        int min = b.ReadInt32();
                        a.Min = min;
                    }
                }
                else
                {
                    if ((object)a == null)
                    {
                        PrizeBoxLootDto a7 = new PrizeBoxLootDto();
                        ProtoReader.NoteObject(a7, b);
                        a = a7;
                    }
                    string text = b.ReadString();
                    if (text != null)
                    {
                        a.CommodityKey = text;
                    }
                }
            }
            if ((object)a == null)
            {
                PrizeBoxLootDto a8 = new PrizeBoxLootDto();
                ProtoReader.NoteObject(a8, b);
                a = a8;
            }
            return a;
        }
        /// <summary>
        /// Writes a box type: the Id and Name strings, then the loot entries repeated under field
        /// 3, then the image paths, plural name and description, each skipped when null.
        /// </summary>
        private static void Write(PrizeBoxTypeDto a, ProtoWriter b)
        {
            if ((object)((object)a).GetType() != (object)typeof(PrizeBoxTypeDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(PrizeBoxTypeDto), ((object)a).GetType());
            }
            string id = a.Id;
            if (id != null)
            {
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(id, b);
            }
            string text = a.Name;
            if (text != null)
            {
                ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(text, b);
            }
            List<PrizeBoxLootDto> loot = a.Loot;
            if (loot != null)
            {
                List<PrizeBoxLootDto> list = loot;
                // Loot entries are emitted in list order, one sub-message per entry; a null or
                // empty Loot list writes no field 3 at all.
                foreach (PrizeBoxLootDto current in list)
                {
                    ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, b);
                    SubItemToken token = ProtoWriter.StartSubItem(current, b);
                    Write(current, b);
                    ProtoWriter.EndSubItem(token, b);
                }
            }
            string closedImage = a.ClosedImage;
            if (closedImage != null)
            {
                ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(closedImage, b);
            }
            string openedImage = a.OpenedImage;
            if (openedImage != null)
            {
                ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(openedImage, b);
            }
            string pluralName = a.PluralName;
            if (pluralName != null)
            {
                ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, b);
                ProtoWriter.WriteString(pluralName, b);
            }
            string description = a.Description;
            // Description is the final field, so returning early on null drops nothing else.
            if (description == null)
            {
                return;
            }
            ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, b);
            ProtoWriter.WriteString(description, b);
        }
    }
}
