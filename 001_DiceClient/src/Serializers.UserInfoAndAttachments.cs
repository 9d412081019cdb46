/*
 * Converts a set of client data types to and from the protocol buffer wire format, as partial
 * members of a custom TypeModel. Each type has a Write that emits field headers and values onto a
 * ProtoWriter, and a Read that consumes headers from a ProtoReader until none are left. Nested
 * messages and collection entries go through the Write or Read overload for their own type,
 * wrapped in StartSubItem and EndSubItem so each is length-prefixed. AggregationMethod and
 * TutorialType map members to fixed numbers and throw on anything unknown, while StartContext
 * passes its integer straight through. Class readers create their target lazily, so an empty
 * message still yields an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    public sealed partial class Serializers
        : ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Emits the enum as a varint under field 1 with fixed codes Add=0, Min=1, Max=2, Set=3.
        /// The codes are tied to member identity, not to the enum's numeric values, so renumbering
        /// the enum leaves the wire unchanged. A new member needs a branch here and a case in the
        /// matching Read, or writing it throws.
        /// </summary>
        private static void Write(global::TorneVik.Common.AggregationMethod value, ProtoWriter writer)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            if (value == global::TorneVik.Common.AggregationMethod.Add)
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, writer);
            }
            else if (value == global::TorneVik.Common.AggregationMethod.Min)
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            }
            else if (value == global::TorneVik.Common.AggregationMethod.Max)
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            }
            else if (value == global::TorneVik.Common.AggregationMethod.Set)
            {
                ProtoBuf.ProtoWriter.WriteInt32(3, writer);
            }
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
        }
		/// <summary>
		/// Reads only the varint, not a field header, so the caller must already have consumed the
		/// header. The incoming value argument is ignored. Worked example: a wire value of 2
		/// returns Max, and 5 throws.
		/// </summary>
		private static global::TorneVik.Common.AggregationMethod Read(global::TorneVik.Common.AggregationMethod value, ProtoReader reader) 
        {
            global::TorneVik.Common.AggregationMethod val = default(global::TorneVik.Common.AggregationMethod);
            int number = reader.ReadInt32();
            switch (number)
            {
                case 0: val = global::TorneVik.Common.AggregationMethod.Add; break;
                case 1: val = global::TorneVik.Common.AggregationMethod.Min; break;
                case 2: val = global::TorneVik.Common.AggregationMethod.Max; break;
                case 3: val = global::TorneVik.Common.AggregationMethod.Set; break;
                // An unknown number, such as one from a sender with more members, fails the read
                // instead of falling back to Add.
                default: reader.ThrowEnumException(typeof(global::TorneVik.Common.AggregationMethod), number); break;
            }
            return val;
        }
        /// <summary>
        /// Writes Min as field 1 and Max as field 2, both varints, with no other fields.
        /// </summary>
        private static void Write(global::TorneVik.Common.ScoreRange value, ProtoWriter writer)
        {
            // The exact type check rejects subclasses, because only the two ScoreRange fields
            // below would reach the wire and anything a derived type adds would be dropped
            // silently.
            if (value.GetType() != typeof(global::TorneVik.Common.ScoreRange))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.ScoreRange), value.GetType());
            }
            // The null test can skip the field only if Min is itself nullable and unset. If the
            // property is a plain int, the cast never yields null and Min is always written,
            // including 0.
            int? Min = (int?)value.Min;
            if (Min != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32((int)Min, writer);
            }
            int? Max = (int?)value.Max;
            if (Max != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32((int)Max, writer);
            }

        }
		/// <summary>
		/// Merges into the given instance when one is passed, otherwise creates one on the first
		/// header. A repeated field number overwrites, so the last Min on the wire wins. A field
		/// absent from the wire leaves that property as it already was.
		/// </summary>
		private static global::TorneVik.Common.ScoreRange Read(global::TorneVik.Common.ScoreRange value, ProtoReader reader) 
        {
            int field;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
            // the loop without reading past the enclosing length limit.
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        // The new instance is registered with the reader through NoteObject before
                        // any field is assigned, so it is in place before its contents are filled.
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.ScoreRange(), reader);
                        value.Min = (int)reader.ReadInt32();
                        break;
                    case 2:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.ScoreRange(), reader);
                        value.Max = (int)reader.ReadInt32();
                        break;
                    // Unknown field numbers are skipped, not rejected, so a message with extra
                    // fields still reads. The instance is still created, so an unrecognised-only
                    // message also returns a non-null value.
                    default:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.ScoreRange(), reader);
                        reader.SkipField();
                        break;
                }
            }
            // When the message has no fields at all, the loop never runs and the instance is
            // created here. The method therefore never returns null.
            if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.ScoreRange(), reader);
            return value;
        }
        /// <summary>
        /// Writes the raw integer under field 1 with no list of allowed members. Any value,
        /// including one with no named member, goes out unchanged.
        /// </summary>
        private static void Write(global::TorneVik.Common.StartContext value, ProtoWriter writer)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32((int)value, writer);
        }
		/// <summary>
		/// Casts whatever integer arrives, so a wire value of 42 becomes (StartContext)42 without
		/// error. The value argument is ignored, and the field header must already be consumed by
		/// the caller.
		/// </summary>
		private static global::TorneVik.Common.StartContext Read(global::TorneVik.Common.StartContext value, ProtoReader reader) 
        {
            return (global::TorneVik.Common.StartContext)reader.ReadInt32();
        }
        /// <summary>
        /// Fixed codes on the wire are None=0, Ignore=1, LeftTiltControls=2, RightTiltControls=3
        /// and Finished=4. They are independent of the enum's own numbering, so both this chain and
        /// the Read switch must change together.
        /// </summary>
        private static void Write(global::TorneVik.Common.TutorialType value, ProtoWriter writer)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            if (value == global::TorneVik.Common.TutorialType.None)
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, writer);
            }
            else if (value == global::TorneVik.Common.TutorialType.Ignore)
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            }
            else if (value == global::TorneVik.Common.TutorialType.LeftTiltControls)
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            }
            else if (value == global::TorneVik.Common.TutorialType.RightTiltControls)
            {
                ProtoBuf.ProtoWriter.WriteInt32(3, writer);
            }
            else if (value == global::TorneVik.Common.TutorialType.Finished)
            {
                ProtoBuf.ProtoWriter.WriteInt32(4, writer);
            }
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
        }
		/// <summary>
		/// The reverse of the Write mapping. For example, 3 returns RightTiltControls and 7 throws.
		/// Only the varint is consumed, and the value argument is ignored.
		/// </summary>
		private static global::TorneVik.Common.TutorialType Read(global::TorneVik.Common.TutorialType value, ProtoReader reader) 
        {
            global::TorneVik.Common.TutorialType val = default(global::TorneVik.Common.TutorialType);
            int number = reader.ReadInt32();
            switch (number)
            {
                case 0: val = global::TorneVik.Common.TutorialType.None; break;
                case 1: val = global::TorneVik.Common.TutorialType.Ignore; break;
                case 2: val = global::TorneVik.Common.TutorialType.LeftTiltControls; break;
                case 3: val = global::TorneVik.Common.TutorialType.RightTiltControls; break;
                case 4: val = global::TorneVik.Common.TutorialType.Finished; break;
                default: reader.ThrowEnumException(typeof(global::TorneVik.Common.TutorialType), number); break;
            }
            return val;
        }
        /// <summary>
        /// Writes fields 1 to 11 in numeric order. Scalars and strings are skipped when null,
        /// nested objects go out as length-delimited sub-items, and Behaviors becomes one field-10
        /// entry per element. PlayerType is the one field written unconditionally.
        /// </summary>
        private static void Write(global::TorneVik.Common.UserInfo value, ProtoWriter writer)
        {
            // Rejects subclasses, since only the fields listed here would be serialized and
            // anything a derived type adds would be lost.
            if (value.GetType() != typeof(global::TorneVik.Common.UserInfo))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.UserInfo), value.GetType());
            }
            // As in ScoreRange, the null test skips UserId only if the property is nullable. A
            // non-nullable value is always written, including 0.
            int? UserId = (int?)value.UserId;
            if (UserId != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32((int)UserId, writer);
            }
            // A null Name is omitted, but an empty string is written as a zero-length value. On
            // reading, that becomes an empty string rather than leaving the property untouched.
            global::System.String Name = (global::System.String)value.Name;
            if (Name != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(Name, writer);
            }
            global::System.String DisplayName = (global::System.String)value.DisplayName;
            if (DisplayName != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(DisplayName, writer);
            }
            // Field 4 uses WireType.String because a nested message is length-delimited.
            // StartSubItem reserves the length, the picture overload writes the contents, and
            // EndSubItem must receive the same token to close that span.
            global::TorneVik.Common.UserPicture UserPicture = (global::TorneVik.Common.UserPicture)value.UserPicture;
            if (UserPicture != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(UserPicture, writer);
                Write(UserPicture, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            int? TotalStarsEarned = (int?)value.TotalStarsEarned;
            if (TotalStarsEarned != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32((int)TotalStarsEarned, writer);
            }
            int? Level = (int?)value.Level;
            if (Level != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32((int)Level, writer);
            }
            // PlayerType is always written, even for the default Player, which goes out as 0. Every
            // serialized UserInfo therefore carries field 7. A value outside Player, Bot and Whiztleberry
            // aborts the whole UserInfo write.
            global::TorneVik.Common.PlayerType PlayerType = (global::TorneVik.Common.PlayerType)value.PlayerType;
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
            if (PlayerType == global::TorneVik.Common.PlayerType.Player)
            {
                ProtoBuf.ProtoWriter.WriteInt32(0, writer);
            }
            else if (PlayerType == global::TorneVik.Common.PlayerType.Bot)
            {
                ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            }
            else if (PlayerType == global::TorneVik.Common.PlayerType.Whiztleberry)
            {
                ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            }
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, PlayerType);
            // StarLevel is field 8 and follows the always-present PlayerType. Like the other
            // nullable integers, it is left out when unset.
            int? StarLevel = (int?)value.StarLevel;
            if (StarLevel != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32((int)StarLevel, writer);
            }
            // Field 9 carries the equipped items as one nested message, written only when the
            // property is non-null.
            global::TorneVik.Common.EquippedVanityItems EquippedVanityItems = (global::TorneVik.Common.EquippedVanityItems)value.EquippedVanityItems;
            if (EquippedVanityItems != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, writer);
                SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(EquippedVanityItems, writer);
                Write(EquippedVanityItems, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            // A null list writes nothing, and so does an empty list, so the reader cannot tell
            // them apart. Each element becomes its own field-10 header and sub-item, in list
            // order.
            global::System.Collections.Generic.List<global::TorneVik.Common.UserBehaviorDto> Behaviors;
            if ((Behaviors = (global::System.Collections.Generic.List<global::TorneVik.Common.UserBehaviorDto>)value.Behaviors) != null)
            {
                foreach(global::TorneVik.Common.UserBehaviorDto i in Behaviors)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, writer);
                    SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(i, writer);
                    Write(i, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
            // Presence is the last field, 11, nested in the same length-delimited way as fields 4
            // and 9.
            global::TorneVik.Common.Presence.PresenceDto Presence = (global::TorneVik.Common.Presence.PresenceDto)value.Presence;
            if (Presence != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, writer);
                SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(Presence, writer);
                Write(Presence, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }

        }
		/// <summary>
		/// Merges into the passed-in instance if there is one, otherwise creates one lazily on the
		/// first header. Fields may arrive in any order. Properties with no field on the wire keep
		/// their prior or default values.
		/// </summary>
		private static global::TorneVik.Common.UserInfo Read(global::TorneVik.Common.UserInfo value, ProtoReader reader) 
        {
            // Declared outside the loop and defaulting to Player. Each field 7 overwrites it and
            // copies the result to value.PlayerType at once, so when field 7 is absent the
            // property stays untouched.
            global::TorneVik.Common.PlayerType PlayerType = default(global::TorneVik.Common.PlayerType);
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        value.UserId = (int)reader.ReadInt32();
                        break;
                    case 2:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        // Only a non-null string is assigned, so a null from the reader leaves any
                        // existing Name in place.
                        global::System.String Name = reader.ReadString();
                        if (Name != null)
                        value.Name = Name;
                        break;
                    case 3:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        global::System.String DisplayName = reader.ReadString();
                        if (DisplayName != null)
                        value.DisplayName = DisplayName;
                        break;
                    case 4:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        {
                            // The existing UserPicture is passed in as KEY so the nested Read
                            // fills that object instead of replacing it. The result is assigned
                            // back only when non-null.
                            global::TorneVik.Common.UserPicture KEY = (global::TorneVik.Common.UserPicture)value.UserPicture;
                            // StartSubItem reads the length prefix and limits the reader to it, so
                            // the nested Read's header loop ends at the sub-item boundary.
                            // EndSubItem then restores the outer limit.
                            SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            global::TorneVik.Common.UserPicture val = Read(KEY, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            global::TorneVik.Common.UserPicture IDENTITY = val;
                            if (IDENTITY != null)
                            value.UserPicture = IDENTITY;
                        }
                        break;
                    case 5:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        value.TotalStarsEarned = (int)reader.ReadInt32();
                        break;
                    case 6:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        value.Level = (int)reader.ReadInt32();
                        break;
                    case 7:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        // Maps the wire number back to a member. For example, 1 gives Bot and 2
                        // gives Whiztleberry, while 3 throws and aborts the whole UserInfo read.
                        int number = reader.ReadInt32();
                        switch (number)
                        {
                            case 0: PlayerType = global::TorneVik.Common.PlayerType.Player; break;
                            case 1: PlayerType = global::TorneVik.Common.PlayerType.Bot; break;
                            case 2: PlayerType = global::TorneVik.Common.PlayerType.Whiztleberry; break;
                            default: reader.ThrowEnumException(typeof(global::TorneVik.Common.PlayerType), number); break;
                        }
                        value.PlayerType = PlayerType;
                        break;
                    case 8:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        value.StarLevel = (int)reader.ReadInt32();
                        break;
                    case 9:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        {
                            // Same merge pattern as field 4: the current EquippedVanityItems, if
                            // any, is handed to the nested Read and filled in place.
                            global::TorneVik.Common.EquippedVanityItems KEY = (global::TorneVik.Common.EquippedVanityItems)value.EquippedVanityItems;
                            SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            global::TorneVik.Common.EquippedVanityItems val = Read(KEY, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            global::TorneVik.Common.EquippedVanityItems IDENTITY = val;
                            if (IDENTITY != null)
                            value.EquippedVanityItems = IDENTITY;
                        }
                        break;
                    case 10:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        // IDENTITY_L keeps the original reference. A fresh list is made only when
                        // the property was null, so existing items are kept and new ones appended.
                        global::System.Collections.Generic.List<global::TorneVik.Common.UserBehaviorDto> Behaviors = value.Behaviors;
                        var IDENTITY_L = Behaviors;
                        if (Behaviors == null) Behaviors = new global::System.Collections.Generic.List<global::TorneVik.Common.UserBehaviorDto>();
                        // The field number is remembered so the do-while can consume every
                        // adjacent entry of field 10 in one pass.
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            {
                                global::System.Collections.Generic.List<global::TorneVik.Common.UserBehaviorDto> KEY = Behaviors;
                                SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                // Each element is read into a new object, since default is passed.
                                // This differs from single nested fields, which merge into the
                                // existing instance.
                                global::TorneVik.Common.UserBehaviorDto val = Read(default(global::TorneVik.Common.UserBehaviorDto), reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                // The element is added whatever Read returns; the list itself is
                                // not checked for null entries.
                                KEY.Add(val);
                            }
                        } while (reader.TryReadFieldHeader(fieldNumber));
                        // Worked example: with Behaviors null and three field-10 entries, a new
                        // list of three is built and assigned. With an existing list of two, items
                        // are appended to that same list, giving five, and the property is not
                        // reassigned. A later non-adjacent field 10 re-enters this case and
                        // appends again.
                        IDENTITY_L = (object)IDENTITY_L == (object)Behaviors ? null : Behaviors;
                        if (IDENTITY_L != null)
                        value.Behaviors = IDENTITY_L;
                        break;
                    case 11:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        {
                            // Presence is merged in place like fields 4 and 9 and assigned only
                            // when the nested Read returns non-null.
                            global::TorneVik.Common.Presence.PresenceDto KEY = (global::TorneVik.Common.Presence.PresenceDto)value.Presence;
                            SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            global::TorneVik.Common.Presence.PresenceDto val = Read(KEY, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            global::TorneVik.Common.Presence.PresenceDto IDENTITY = val;
                            if (IDENTITY != null)
                            value.Presence = IDENTITY;
                        }
                        break;
                    default:
                        // Skipped unknown fields still cause the instance to be created, so the
                        // caller gets a UserInfo even if every field was unrecognised.
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
                        reader.SkipField();
                        break;
                }
            }
            // An empty message creates a default UserInfo here, so callers never receive null.
            if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.UserInfo(), reader);
            return value;
        }        
        /// <summary>
        /// Writes the single AuthCode string as field 1, omitted when null and written as
        /// zero-length when empty.
        /// </summary>
        private static void Write(global::TorneVik.Common.GooglePlayGamesRequest value, ProtoWriter writer)
        {
            if (value.GetType() != typeof(global::TorneVik.Common.GooglePlayGamesRequest))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.GooglePlayGamesRequest), value.GetType());
            }
            global::System.String AuthCode = (global::System.String)value.AuthCode;
            if (AuthCode != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(AuthCode, writer);
            }

        }
		/// <summary>
		/// Reads field 1 into AuthCode and skips all other fields. An empty message still returns a
		/// new instance.
		/// </summary>
		private static global::TorneVik.Common.GooglePlayGamesRequest Read(global::TorneVik.Common.GooglePlayGamesRequest value, ProtoReader reader) 
        {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.GooglePlayGamesRequest(), reader);
                        global::System.String AuthCode = reader.ReadString();
                        if (AuthCode != null)
                        value.AuthCode = AuthCode;
                        break;
                    default:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.GooglePlayGamesRequest(), reader);
                        reader.SkipField();
                        break;
                }
            }
            if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.GooglePlayGamesRequest(), reader);
            return value;
        }
        /// <summary>
        /// Sends two string-to-string maps as repeated fields: Variables as field 1 and
        /// UserAttributes as field 2. Each pair is its own length-delimited entry, written in the
        /// dictionary's enumeration order.
        /// </summary>
        private static void Write(global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest value, ProtoWriter writer)
        {
            if (value.GetType() != typeof(global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest), value.GetType());
            }
            global::System.Collections.Generic.IDictionary<global::System.String, global::System.String> Variables;
            if ((Variables = (global::System.Collections.Generic.IDictionary<global::System.String, global::System.String>)value.Variables) != null)
            {
                // A null dictionary writes nothing, and neither does an empty one, so the reader
                // sees both the same way. Every pair repeats the field header before its sub-item.
                foreach(global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> i in Variables)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(i, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
            global::System.Collections.Generic.IDictionary<global::System.String, global::System.String> UserAttributes;
            if ((UserAttributes = (global::System.Collections.Generic.IDictionary<global::System.String, global::System.String>)value.UserAttributes) != null)
            {
                foreach(global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> i in UserAttributes)
                {
                    // Same per-pair layout as Variables, but under field 2, so the reader can
                    // route each entry to the right map.
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                    SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(i, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }

        }
		/// <summary>
		/// Rebuilds both maps. Entries are added into any dictionary the instance already holds, or
		/// into a new Dictionary when the property was null.
		/// </summary>
		private static global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest Read(global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest value, ProtoReader reader) 
        {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest(), reader);
                        // The original reference is saved in IDENTITY_L, so the property is
                        // reassigned only when a new dictionary had to be created.
                        global::System.Collections.Generic.IDictionary<global::System.String, global::System.String> Variables = value.Variables;
                        var IDENTITY_L = Variables;
                        if (Variables == null) Variables = new global::System.Collections.Generic.Dictionary<global::System.String, global::System.String>();
                        // Remembering the field number lets the do-while take every adjacent
                        // field-1 entry before returning to the outer loop.
                        int variablesFieldNumber = reader.FieldNumber;
                        do
                        {
                            {
                                global::System.Collections.Generic.IDictionary<global::System.String, global::System.String> KEY = Variables;
                                // A default pair is passed in. The pair overload returns the
                                // filled pair, which is what gets added.
                                global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> sval = default(global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String>);
                                global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> val = (global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String>)sval;
                                SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> pval = Read(val, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                // The pair is added through ICollection<KeyValuePair>.Add. For the
                                // Dictionary made here, a repeated key, whether already present or
                                // sent twice, throws ArgumentException, and a null key throws
                                // ArgumentNullException.
                                KEY.Add(pval);
                            }
                        } while (reader.TryReadFieldHeader(variablesFieldNumber));
                        // Worked example: Variables null and two entries "a" and "b" give a new
                        // dictionary of two, which is assigned. An existing dictionary gets the
                        // entries added in place, with no reassignment.
                        IDENTITY_L = (object)IDENTITY_L == (object)Variables ? null : Variables;
                        if (IDENTITY_L != null)
                        value.Variables = IDENTITY_L;
                        break;
                    case 2:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest(), reader);
                        // Separate locals and a separate identity variable keep UserAttributes
                        // independent of Variables, even when their entries are interleaved on the
                        // wire.
                        global::System.Collections.Generic.IDictionary<global::System.String, global::System.String> UserAttributes = value.UserAttributes;
                        var IDENTITY_L2 = UserAttributes;
                        if (UserAttributes == null) UserAttributes = new global::System.Collections.Generic.Dictionary<global::System.String, global::System.String>();
                        int userAttributesFieldNumber = reader.FieldNumber;
                        do
                        {
                            {
                                global::System.Collections.Generic.IDictionary<global::System.String, global::System.String> KEY = UserAttributes;
                                global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> sval = default(global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String>);
                                global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> val = (global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String>)sval;
                                SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                global::System.Collections.Generic.KeyValuePair<global::System.String, global::System.String> pval = Read(val, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                // The same duplicate-key and null-key rules as Variables apply
                                // here.
                                KEY.Add(pval);
                            }
                        } while (reader.TryReadFieldHeader(userAttributesFieldNumber));
                        // Only a newly created dictionary is assigned back. An existing one was
                        // already filled in place.
                        IDENTITY_L2 = (object)IDENTITY_L2 == (object)UserAttributes ? null : UserAttributes;
                        if (IDENTITY_L2 != null)
                        value.UserAttributes = IDENTITY_L2;
                        break;
                    default:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest(), reader);
                        reader.SkipField();
                        break;
                }
            }
            if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Modules.LeanPlum.ClientAttributesRequest(), reader);
            return value;
        }
        /// <summary>
        /// Writes Url as field 1 and MimeType as field 2, each omitted when null.
        /// </summary>
        private static void Write(global::TorneVik.Common.Attachment value, ProtoWriter writer)
        {
            if (value.GetType() != typeof(global::TorneVik.Common.Attachment))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Attachment), value.GetType());
            }
            global::System.String Url = (global::System.String)value.Url;
            if (Url != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(Url, writer);
            }
            global::System.String MimeType = (global::System.String)value.MimeType;
            if (MimeType != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(MimeType, writer);
            }

        }
		/// <summary>
		/// Reads Url and MimeType, assigning only non-null strings, and skips unknown fields. An
		/// empty message yields a new Attachment.
		/// </summary>
		private static global::TorneVik.Common.Attachment Read(global::TorneVik.Common.Attachment value, ProtoReader reader) 
        {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Attachment(), reader);
                        global::System.String Url = reader.ReadString();
                        if (Url != null)
                        value.Url = Url;
                        break;
                    case 2:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Attachment(), reader);
                        global::System.String MimeType = reader.ReadString();
                        if (MimeType != null)
                        value.MimeType = MimeType;
                        break;
                    default:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Attachment(), reader);
                        reader.SkipField();
                        break;
                }
            }
            if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.Attachment(), reader);
            return value;
        }        
        /// <summary>
        /// Writes Base64Payload as field 1 and MimeType as field 2. The payload goes out as
        /// ordinary string text, not as decoded bytes.
        /// </summary>
        private static void Write(global::TorneVik.Common.AttachmentCreateRequest value, ProtoWriter writer)
        {
            if (value.GetType() != typeof(global::TorneVik.Common.AttachmentCreateRequest))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.AttachmentCreateRequest), value.GetType());
            }
            // The text is sent as-is, with no check that it is valid Base64, so its length on the
            // wire matches the encoded string.
            global::System.String Base64Payload = (global::System.String)value.Base64Payload;
            if (Base64Payload != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(Base64Payload, writer);
            }
            global::System.String MimeType = (global::System.String)value.MimeType;
            if (MimeType != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.ProtoWriter.WriteString(MimeType, writer);
            }

        }
		/// <summary>
		/// The reverse of the Write: it reads the payload text and MimeType without decoding and
		/// skips unrecognised fields.
		/// </summary>
		private static global::TorneVik.Common.AttachmentCreateRequest Read(global::TorneVik.Common.AttachmentCreateRequest value, ProtoReader reader) 
        {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.AttachmentCreateRequest(), reader);
                        global::System.String Base64Payload = reader.ReadString();
                        if (Base64Payload != null)
                        value.Base64Payload = Base64Payload;
                        break;
                    case 2:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.AttachmentCreateRequest(), reader);
                        global::System.String MimeType = reader.ReadString();
                        if (MimeType != null)
                        value.MimeType = MimeType;
                        break;
                    default:
                        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.AttachmentCreateRequest(), reader);
                        reader.SkipField();
                        break;
                }
            }
            // With no fields present, a default AttachmentCreateRequest is created here so the
            // result is never null.
            if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::TorneVik.Common.AttachmentCreateRequest(), reader);
            return value;
        }        
    }
}
