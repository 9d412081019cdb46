/*
 * Converts tournament data between objects and the protobuf wire format using protobuf-net's
 * reader and writer primitives, through static Read and Write overloads chosen by the static type
 * of their first argument. Message Read methods loop over field headers until the reader reports
 * 0, dispatch on field number, and skip numbers they do not know. Write methods emit each member
 * under a fixed field number, mostly omitting null or absent values. Nested messages and list
 * elements are bracketed by StartSubItem and EndSubItem, and their contents are handled by
 * recursive calls to the matching overload. Enums are mapped to explicit wire integers through
 * switches in both directions, and values outside the known set throw.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    public sealed partial class Serializers : ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Builds or fills a TournamentResponseModel from the current message. A null instance is
        /// created on the first field seen, or at the end if the message has no fields, so the
        /// result is never null.
        /// </summary>
        private static TorneVik.Common.TournamentResponseModel Read(TorneVik.Common.TournamentResponseModel instance, ProtoBuf.ProtoReader source)
        {
            int fieldNumber;
            // ReadFieldHeader returns 0 at the end of the message, or at the sub-item limit set by
            // the caller's StartSubItem, which ends the loop.
            while ((fieldNumber = source.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1: // ActiveTournaments
                        {
                            if (instance == null)
                            {
                                instance = new TorneVik.Common.TournamentResponseModel();
                                // NoteObject registers the new object with the reader as soon as
                                // it exists, before any of its fields are read.
                                ProtoBuf.ProtoReader.NoteObject(instance, source);
                            }
                            // An existing list is appended to in place. __tmp1 remembers it so the
                            // code can tell afterward whether a fresh list was made.
                            List<TorneVik.Common.TournamentModel> list = instance.ActiveTournaments;
                            List<TorneVik.Common.TournamentModel> __tmp1 = list;
                            if (list == null)
                            {
                                list = new List<TorneVik.Common.TournamentModel>();
                            }
                        // Repeated entries are written as one field-1 entry per element, and this
                        // loop consumes each consecutive entry with the same field number.
                        // Example: three back-to-back field-1 entries add three models in one
                        // pass. A field-1 entry that comes after some other field enters this case
                        // again and appends to the same list, which by then is stored on the
                        // instance.
                        do
                        {
                            List<TorneVik.Common.TournamentModel> l = list;
                            // StartSubItem reads the element's length prefix and limits the nested
                            // Read to those bytes. EndSubItem must follow with the same token to
                            // restore the outer limit.
                            ProtoBuf.SubItemToken __token_l = ProtoBuf.ProtoReader.StartSubItem(source);
                            // Passing null makes each element a freshly created object rather than
                            // a merge into an existing one.
                            TorneVik.Common.TournamentModel v = Read((TorneVik.Common.TournamentModel)null, source);
                            ProtoBuf.ProtoReader.EndSubItem(__token_l, source);
                            l.Add(v);
                        }
                        while (source.TryReadFieldHeader(fieldNumber));
                            // If the list came from the instance, it already holds the new items
                            // and is not reassigned. Only a newly created list is stored on the
                            // property.
                            list = ((object)__tmp1 == (object)list) ? null : list;
                            if (list != null) instance.ActiveTournaments = list; 
                            break;
                        }
                    default:
                        {
                            // Unknown field numbers are skipped, but the instance is still created
                            // so that a non-null model is returned.
                            if (instance == null) { TorneVik.Common.TournamentResponseModel v = new TorneVik.Common.TournamentResponseModel(); ProtoBuf.ProtoReader.NoteObject(v, source); instance = v; }
                            source.SkipField();
                            break;
                        }
                }
            }
            // Reached when the message had no fields at all, for example a zero-length sub-item;
            // an empty model is still returned.
            if (instance == null) { TorneVik.Common.TournamentResponseModel v = new TorneVik.Common.TournamentResponseModel(); ProtoBuf.ProtoReader.NoteObject(v, source); instance = v; }
            return instance;
        }

        /// <summary>
        /// Writes a Response wrapping tournament data. Error, Trace and Data are written only when
        /// non-null. IsSuccess is always written, so a false value still appears on the wire. The
        /// instance must be non-null, because GetType is called on it first.
        /// </summary>
        private static void Write(TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel> instance, ProtoBuf.ProtoWriter dest)
        {
            // Only the exact closed generic type is accepted. Any subclass is rejected, because
            // members it adds would not be written.
            if (instance.GetType() != typeof(TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>)) { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>), instance.GetType()); }
            if (instance.Error != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken __token_Error = ProtoBuf.ProtoWriter.StartSubItem(instance.Error, dest);
                Write(instance.Error, dest); ProtoBuf.ProtoWriter.EndSubItem(__token_Error, dest); }
            bool val3 = instance.IsSuccess;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean(val3, dest);
            if (instance.Trace != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(instance.Trace, dest); }
            // Data uses field 101 and is written as a nested message. The token from StartSubItem
            // must be handed to EndSubItem after the nested Write, so that the length prefix
            // covers exactly the nested bytes.
            if (instance.Data != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken __token_Data = ProtoBuf.ProtoWriter.StartSubItem(instance.Data, dest);
                Write(instance.Data, dest); ProtoBuf.ProtoWriter.EndSubItem(__token_Data, dest); }
        }

        /// <summary>
        /// Reads a Response, creating it on the first field if none was passed. Fields absent from
        /// the message leave the instance's current values unchanged.
        /// </summary>
        private static TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel> Read(TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel> instance, ProtoBuf.ProtoReader source)
        {
            int fieldNumber;
            while ((fieldNumber = source.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1: // Error
                        {
                            if (instance == null)
                            {
                                instance = new TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>();
                                ProtoBuf.ProtoReader.NoteObject(instance, source);
                            }
                            // The current Error is passed down so an existing object is filled in
                            // place. The result replaces the property only when it is non-null.
                            TorneVik.Common.Error val4 = instance.Error;
                            TorneVik.Common.Error val5 = default(TorneVik.Common.Error);
                            ProtoBuf.SubItemToken __token_val4 = ProtoBuf.ProtoReader.StartSubItem(source);
                            val5 = Read(val4, source);
                            ProtoBuf.ProtoReader.EndSubItem(__token_val4, source);
                            if (val5 != null)
                            {
                                instance.Error = val5;
                            }
                            break;
                        }
                    case 2: // IsSuccess
                        {
                            if (instance == null)
                            {
                                instance = new TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>();
                                ProtoBuf.ProtoReader.NoteObject(instance, source);
                            }
                            // IsSuccess is overwritten whenever field 2 appears, whereas the
                            // reference-typed fields are assigned only when their read yields
                            // non-null.
                            instance.IsSuccess = source.ReadBoolean();
                            break;
                        }
                    case 3: // Trace
                        {
                            if (instance == null)
                            {
                                instance = new TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>();
                                ProtoBuf.ProtoReader.NoteObject(instance, source);
                            }
                            string val6 = default(string);
                            val6 = source.ReadString();
                            if (val6 != null)
                            {
                                instance.Trace = val6;
                            }
                            break;
                        }
                    case 101: // Data
                        {
                            if (instance == null)
                            {
                                instance = new TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>();
                                ProtoBuf.ProtoReader.NoteObject(instance, source);
                            }
                            // The existing Data is merged into. The TournamentResponseModel Read
                            // above creates an instance when given null, so val8 comes back
                            // non-null from that overload.
                            TorneVik.Common.TournamentResponseModel val7 = instance.Data;
                            TorneVik.Common.TournamentResponseModel val8 = default(TorneVik.Common.TournamentResponseModel);
                            ProtoBuf.SubItemToken __token_val7 = ProtoBuf.ProtoReader.StartSubItem(source);
                            val8 = Read(val7, source);
                            ProtoBuf.ProtoReader.EndSubItem(__token_val7, source);
                            if (val8 != null)
                            {
                                instance.Data = val8;
                            }
                            break;
                        }
                    default:
                        {
                            if (instance == null) { TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel> v = new TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>(); ProtoBuf.ProtoReader.NoteObject(v, source); instance = v; }
                            source.SkipField();
                            break;
                        }
                }
            }
            if (instance == null) { TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel> v = new TorneVik.Common.Response<TorneVik.Common.TournamentResponseModel>(); ProtoBuf.ProtoReader.NoteObject(v, source); instance = v; }
            return instance;
        }

        /// <summary>
        /// Writes a TournamentResultsDto in field order 1 to 11. Id and Name are written only when
        /// non-null, and Start always. End and LastEntry are written only when they have a value.
        /// The three enums are always written, and the prize list and both standings only when
        /// non-null.
        /// </summary>
        private static void Write(TorneVik.Common.TournamentResultsDto instance, ProtoBuf.ProtoWriter dest)
        {
            if (instance.GetType() != typeof(TorneVik.Common.TournamentResultsDto)) { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.TournamentResultsDto), instance.GetType()); }
            if (instance.Id != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(instance.Id, dest); }
            if (instance.Name != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(instance.Name, dest); }
            // DateTime values are written with protobuf-net's BclHelpers under a length-delimited
            // header, which is why WireType.String is used rather than a fixed-width type.
            DateTime val15 = instance.Start;
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.BclHelpers.WriteDateTime(val15, dest);
            DateTime? val16 = instance.End;
            // A null End writes nothing, so a reader filling an existing instance leaves its End
            // as it was.
            if (val16 != null) { DateTime val17 = val16.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
                ProtoBuf.BclHelpers.WriteDateTime(val17, dest); }
            val16 = instance.LastEntry;
            if (val16 != null) { DateTime val18 = val16.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
                ProtoBuf.BclHelpers.WriteDateTime(val18, dest); }
            // The enum's wire integer comes from this switch, not from its underlying numeric
            // value. Example: Seasonal is written as 4 and read back as Seasonal by the case 4
            // branch in Read. A value not listed, such as an integer cast outside the set, throws
            // instead of being written.
            TorneVik.Common.TournamentType val19 = instance.Type;
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, dest);
            switch (val19)
            {
                case TournamentType.Free:
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                break;
            }
            case TournamentType.Metered:
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            }
            case TournamentType.Consolation:
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            }
            case TournamentType.Challenge:
            {
                ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                break;
            }
            case TournamentType.Seasonal:
            {
                ProtoBuf.ProtoWriter.WriteInt32(4, dest);
                break;
            }
            case TournamentType.Rematch:
            {
                ProtoBuf.ProtoWriter.WriteInt32(5, dest);
                break;
            }
            default:
            {
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, val19);
                break;
            }
            }

            // SubType maps None, Friend and Country to 0, 1 and 2. The same mapping appears in the
            // standalone SubType Write and Read below and in the ticket's field 5, so all of them
            // must stay in step.
            TorneVik.Common.TournamentSubType val20 = instance.SubType;
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, dest);
            switch (val20)
            {
                case TournamentSubType.None:
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                break;
            }
            case TournamentSubType.Friend:
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            }
            case TournamentSubType.Country:
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            }
            default:
            {
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, val20);
                break;
            }
            }

            // Prize categories use wire values 0 to 4. A category needs a case both here and in
            // Read, or writing or reading it throws.
            TorneVik.Common.TournamentPrizeCategory val21 = instance.WonPrizeCategory;
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            switch (val21)
            {
                case TournamentPrizeCategory.Coins:
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                break;
            }
            case TournamentPrizeCategory.Cash:
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            }
            case TournamentPrizeCategory.CashLower:
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            }
            case TournamentPrizeCategory.Ticket:
            {
                ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                break;
            }
            case TournamentPrizeCategory.ITunes:
            {
                ProtoBuf.ProtoWriter.WriteInt32(4, dest);
                break;
            }
            default:
            {
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, val21);
                break;
            }
            }

            // Each prize is written as its own field-9 entry rather than as a packed block. A null
            // list and an empty list both write nothing, so the reader cannot tell them apart.
            List<TorneVik.Common.TournamentCommodity> val22 = instance.WonPrizes;
            if (val22 != null) {
                foreach (TorneVik.Common.TournamentCommodity elem in val22)
                {
                        ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, dest);
                        ProtoBuf.SubItemToken __token_elem = ProtoBuf.ProtoWriter.StartSubItem(elem, dest);
                        Write(elem, dest); ProtoBuf.ProtoWriter.EndSubItem(__token_elem, dest);
                }
            }

            // Standings and BuddiesStandings are nested messages, each serialized by its own Write
            // overload inside a sub-item.
            TorneVik.Common.StandingsResponse val24 = instance.Standings;
            if (val24 != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken __token_val24 = ProtoBuf.ProtoWriter.StartSubItem(val24, dest);
                Write(val24, dest); ProtoBuf.ProtoWriter.EndSubItem(__token_val24, dest); }
            TorneVik.Common.BuddiesStandingsResponse val25 = instance.BuddiesStandings;
            if (val25 != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken __token_val25 = ProtoBuf.ProtoWriter.StartSubItem(val25, dest);
                Write(val25, dest); ProtoBuf.ProtoWriter.EndSubItem(__token_val25, dest); }
        }

        /// <summary>
        /// Fills an existing TournamentResultsDto. It never creates the type: a null instance
        /// throws on the first field, or at the end if the message is empty, so callers must pass a
        /// constructed object.
        /// </summary>
        private static TorneVik.Common.TournamentResultsDto Read(TorneVik.Common.TournamentResultsDto instance, ProtoBuf.ProtoReader source)
        {
            // Each enum local starts at its enum's default and is overwritten only by a recognized
            // wire value. An unknown value throws before the property is assigned.
            TorneVik.Common.TournamentType val26 = default(TorneVik.Common.TournamentType);
            TorneVik.Common.TournamentSubType val27 = default(TorneVik.Common.TournamentSubType);
            TorneVik.Common.TournamentPrizeCategory val28 = default(TorneVik.Common.TournamentPrizeCategory);
            int fieldNumber;
            while ((fieldNumber = source.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1: // Id
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            string val29 = default(string);
                            val29 = source.ReadString();
                            if (val29 != null)
                            {
                                instance.Id = val29;
                            }
                            break;
                        }
                    case 2: // Name
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            string val30 = default(string);
                            val30 = source.ReadString();
                            if (val30 != null)
                            {
                                instance.Name = val30;
                            }
                            break;
                        }
                    case 3: // Start
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            DateTime val31 = default(DateTime);
                            // Start is always assigned the decoded value, even when that equals
                            // the default DateTime.
                            val31 = ProtoBuf.BclHelpers.ReadDateTime(source);
                            instance.Start = val31;
                            break;
                        }
                    case 4: // End
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            DateTime? val32 = default(DateTime?);
                            // End and LastEntry receive a value whenever their field is present.
                            // An absent field leaves them untouched rather than clearing them.
                            val32 = ProtoBuf.BclHelpers.ReadDateTime(source);
                            instance.End = val32;
                            break;
                        }
                    case 5: // LastEntry
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            DateTime? val33 = default(DateTime?);
                            val33 = ProtoBuf.BclHelpers.ReadDateTime(source);
                            instance.LastEntry = val33;
                            break;
                        }
                    case 6: // Type
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            // Example: wire value 2 becomes Consolation, while 7 reaches the
                            // default branch and throws, leaving Type unchanged.
                            int num34 = source.ReadInt32();
                            switch (num34)
                            {
                                case 0: { val26 = TournamentType.Free; break; } 
                                case 1: { val26 = TournamentType.Metered; break; } 
                                case 2: { val26 = TournamentType.Consolation; break; } 
                                case 3: { val26 = TournamentType.Challenge; break; } 
                                case 4: { val26 = TournamentType.Seasonal; break; } 
                                case 5: { val26 = TournamentType.Rematch; break; } 
                                default:{  source.ThrowEnumException(typeof(TorneVik.Common.TournamentType), num34); break; } 
                            }
                            instance.Type = val26;
                            break;
                        }
                    case 7: // SubType
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            int num35 = source.ReadInt32();
                            switch (num35)
                            {
                                case 0: { val27 = TournamentSubType.None; break; } 
                                case 1: { val27 = TournamentSubType.Friend; break; } 
                                case 2: { val27 = TournamentSubType.Country; break; } 
                                default:{  source.ThrowEnumException(typeof(TorneVik.Common.TournamentSubType), num35); break; } 
                            }
                            instance.SubType = val27;
                            break;
                        }
                    case 8: // WonPrizeCategory
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            int num36 = source.ReadInt32();
                            switch (num36)
                            {
                                case 0: { val28 = TournamentPrizeCategory.Coins; break; } 
                                case 1: { val28 = TournamentPrizeCategory.Cash; break; } 
                                case 2: { val28 = TournamentPrizeCategory.CashLower; break; } 
                                case 3: { val28 = TournamentPrizeCategory.Ticket; break; } 
                                case 4: { val28 = TournamentPrizeCategory.ITunes; break; } 
                                default:{  source.ThrowEnumException(typeof(TorneVik.Common.TournamentPrizeCategory), num36); break; } 
                            }
                            instance.WonPrizeCategory = val28;
                            break;
                        }
                    case 9: // WonPrizes
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            // This follows the same append-in-place pattern as ActiveTournaments
                            // above. An existing WonPrizes list receives the new elements and is
                            // not reassigned, while a null one is replaced by a newly created
                            // list. TryReadFieldHeader drains consecutive field-9 entries in one
                            // pass.
                            List<TorneVik.Common.TournamentCommodity> list = instance.WonPrizes;
                            List<TorneVik.Common.TournamentCommodity> __tmp37 = list;
                            if (list == null)
                            {
                                list = new List<TorneVik.Common.TournamentCommodity>();
                            }
                        do
                        {
                            List<TorneVik.Common.TournamentCommodity> l = list;
                            ProtoBuf.SubItemToken __token_l = ProtoBuf.ProtoReader.StartSubItem(source);
                            TorneVik.Common.TournamentCommodity v = Read((TorneVik.Common.TournamentCommodity)null, source);
                            ProtoBuf.ProtoReader.EndSubItem(__token_l, source);
                            l.Add(v);
                        }
                        while (source.TryReadFieldHeader(fieldNumber));
                            list = ((object)__tmp37 == (object)list) ? null : list;
                            if (list != null) instance.WonPrizes = list; 
                            break;
                        }
                    case 10: // Standings
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            // The existing Standings object is passed in to be filled in place.
                            // The property is replaced only if the nested Read returns non-null.
                            TorneVik.Common.StandingsResponse val38 = instance.Standings;
                            TorneVik.Common.StandingsResponse val39 = default(TorneVik.Common.StandingsResponse);
                            ProtoBuf.SubItemToken __token_val38 = ProtoBuf.ProtoReader.StartSubItem(source);
                            val39 = Read(val38, source);
                            ProtoBuf.ProtoReader.EndSubItem(__token_val38, source);
                            if (val39 != null)
                            {
                                instance.Standings = val39;
                            }
                            break;
                        }
                    case 11: // BuddiesStandings
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            TorneVik.Common.BuddiesStandingsResponse val40 = instance.BuddiesStandings;
                            TorneVik.Common.BuddiesStandingsResponse val41 = default(TorneVik.Common.BuddiesStandingsResponse);
                            ProtoBuf.SubItemToken __token_val40 = ProtoBuf.ProtoReader.StartSubItem(source);
                            val41 = Read(val40, source);
                            ProtoBuf.ProtoReader.EndSubItem(__token_val40, source);
                            if (val41 != null)
                            {
                                instance.BuddiesStandings = val41;
                            }
                            break;
                        }
                    default:
                        {
                            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
                            // Unknown fields are skipped, so a message carrying field numbers not
                            // listed here still reads successfully.
                            source.SkipField();
                            break;
                        }
                }
            }
            if (instance == null) { ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(TorneVik.Common.TournamentResultsDto)); instance = null; }
            return instance;
        }

        /// <summary>
        /// Writes a bare TournamentStatus as a one-field message: field 1 holds the status's wire
        /// integer. NotStarted, InProgress, Ended, Final, Closed and Started map to 0 through 5 in
        /// case order. These numbers must stay as listed for the writer and Read to agree.
        /// </summary>
        private static void Write(TorneVik.Common.TournamentStatus value, ProtoBuf.ProtoWriter dest)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            switch (value)
            {
                case TournamentStatus.NotStarted:
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                break;
            }
            case TournamentStatus.InProgress:
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            }
            case TournamentStatus.Ended:
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            }
            case TournamentStatus.Final:
            {
                ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                break;
            }
            case TournamentStatus.Closed:
            {
                ProtoBuf.ProtoWriter.WriteInt32(4, dest);
                break;
            }
            case TournamentStatus.Started:
            {
                ProtoBuf.ProtoWriter.WriteInt32(5, dest);
                break;
            }
            default:
            {
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
                break;
            }
            }

        }

        /// <summary>
        /// Reads one Int32 at the reader's current position and maps it back to a status; the value
        /// parameter is not used. No field header is consumed here. Example: 3 yields Final, while
        /// 6 throws.
        /// </summary>
        private static TorneVik.Common.TournamentStatus Read(TorneVik.Common.TournamentStatus value, ProtoBuf.ProtoReader source)
        {
            TorneVik.Common.TournamentStatus val42 = default(TorneVik.Common.TournamentStatus);
            int num43 = source.ReadInt32();
            switch (num43)
            {
                case 0: { val42 = TournamentStatus.NotStarted; break; } 
                case 1: { val42 = TournamentStatus.InProgress; break; } 
                case 2: { val42 = TournamentStatus.Ended; break; } 
                case 3: { val42 = TournamentStatus.Final; break; } 
                case 4: { val42 = TournamentStatus.Closed; break; } 
                case 5: { val42 = TournamentStatus.Started; break; } 
                default:{  source.ThrowEnumException(typeof(TorneVik.Common.TournamentStatus), num43); break; } 
            }
            return val42;
        }

        /// <summary>
        /// Works like the status Write: a one-field message with the SubType under field 1, using
        /// the 0 to 2 mapping shared with the DTOs.
        /// </summary>
        private static void Write(TorneVik.Common.TournamentSubType value, ProtoBuf.ProtoWriter dest)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            switch (value)
            {
                case TournamentSubType.None:
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                break;
            }
            case TournamentSubType.Friend:
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            }
            case TournamentSubType.Country:
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            }
            default:
            {
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
                break;
            }
            }

        }

        /// <summary>
        /// Inverse of the SubType Write's value mapping. The incoming value is ignored, and the
        /// result depends only on the Int32 read.
        /// </summary>
        private static TorneVik.Common.TournamentSubType Read(TorneVik.Common.TournamentSubType value, ProtoBuf.ProtoReader source)
        {
            TorneVik.Common.TournamentSubType val44 = default(TorneVik.Common.TournamentSubType);
            int num45 = source.ReadInt32();
            switch (num45)
            {
                case 0: { val44 = TournamentSubType.None; break; } 
                case 1: { val44 = TournamentSubType.Friend; break; } 
                case 2: { val44 = TournamentSubType.Country; break; } 
                default:{  source.ThrowEnumException(typeof(TorneVik.Common.TournamentSubType), num45); break; } 
            }
            return val44;
        }

        /// <summary>
        /// Writes a TournamentTicketDto. Every member is optional on the wire: it is written only
        /// when the reference is non-null or the nullable has a value. The instance itself must be
        /// non-null and of exactly this type.
        /// </summary>
        private static void Write(TorneVik.Common.TournamentTicketDto instance, ProtoBuf.ProtoWriter dest)
        {
            if (instance.GetType() != typeof(TorneVik.Common.TournamentTicketDto)) { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.TournamentTicketDto), instance.GetType()); }
            if (instance.Id != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(instance.Id, dest); }
            if (instance.TournamentId != null) { ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(instance.TournamentId, dest); }
            // Game is written only when it has a value. After the null check, GetValueOrDefault
            // returns the held value.
            int? val46 = instance.Game;
            if (val46 != null) { int val47 = val46.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
                ProtoBuf.ProtoWriter.WriteInt32(val47, dest); }
            // TournamentType is nullable here, so, unlike in the results DTO, a missing type
            // writes no field 4 at all. When present, it uses the same 0 to 5 mapping.
            TorneVik.Common.TournamentType? val48 = instance.TournamentType;
            if (val48 != null) { TorneVik.Common.TournamentType val49 = val48.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
                switch (val49)
                {
                    case TournamentType.Free:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                }
                case TournamentType.Metered:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                }
                case TournamentType.Consolation:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                }
                case TournamentType.Challenge:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                    break;
                }
                case TournamentType.Seasonal:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(4, dest);
                    break;
                }
                case TournamentType.Rematch:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(5, dest);
                    break;
                }
                default:
                {
                    ProtoBuf.ProtoWriter.ThrowEnumException(dest, val49);
                    break;
                }
                }
 }
            // A null subtype writes no field 5. None is written explicitly as 0 only when it is
            // actually set.
            TorneVik.Common.TournamentSubType? val50 = instance.TournamentSubType;
            if (val50 != null) { TorneVik.Common.TournamentSubType val51 = val50.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, dest);
                switch (val51)
                {
                    case TournamentSubType.None:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                }
                case TournamentSubType.Friend:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                }
                case TournamentSubType.Country:
                {
                    ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                }
                default:
                {
                    ProtoBuf.ProtoWriter.ThrowEnumException(dest, val51);
                    break;
                }
                }
 }
            // val52 is reused for Available and then for Expiration. Each date goes out as a
            // length-delimited DateTime under field 6 or 7, and only when set.
            DateTime? val52 = instance.Available;
            if (val52 != null) { DateTime val53 = val52.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
                ProtoBuf.BclHelpers.WriteDateTime(val53, dest); }
            val52 = instance.Expiration;
            if (val52 != null) { DateTime val54 = val52.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
                ProtoBuf.BclHelpers.WriteDateTime(val54, dest); }
        }
    }
}
