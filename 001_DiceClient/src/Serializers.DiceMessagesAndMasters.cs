/*
 * Converts the dice game's message, conversation, game-state and defeated-master types to and from
 * the protobuf wire format. Each type has a static Read, and most also have a static Write, in
 * this partial TypeModel. A Read loops over field headers until the reader reports the end of the
 * current message, picks a property by field number through a nested if chain and builds the
 * target object the first time it needs one. A Write first rejects subclasses, then emits fields
 * in ascending number order and leaves out null references and empty nullables. Nested models go
 * through other overloads in this class, so DefeatedMastersResponse calls DefeatedMasterModel,
 * which calls MasterModel and RewardModel. For any type, the Write and Read must agree on every
 * field number and wire type.
 */
namespace Dice.Client {
    using System;
    using System.Collections.Generic;
    using ProtoBuf;
    using ProtoBuf.Meta;

    public sealed partial class Serializers : TypeModel {
        /// <summary>
        /// Reads a DiceMessageDto. If obj is non-null, the fields are merged into it; otherwise a
        /// new instance is created. Field map: 1 Id, 2 Created, 3 GameId, 4 Msg, 5 PlayerId, 6
        /// RecipientId, 7 IsSystem. A property whose field is absent keeps its current value, which
        /// is the constructor's value for a new object.
        /// </summary>
        private static global::TorneVik.Dice.Common.DiceMessageDto Read(global::TorneVik.Dice.Common.DiceMessageDto obj, global::ProtoBuf.ProtoReader source) {
            int field;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, so the loop
            // reads only this message's fields. Fields may arrive in any order. If a scalar field
            // appears twice, the later value overwrites the earlier one.
            while ((field = source.ReadFieldHeader()) > 0) {
                // The chain checks field numbers from 1 upward, and each number's handler sits in
                // the else of its own check. Trace for field 4: it passes the checks for 1, 2 and
                // 3, fails the check for 4 and reads Msg. Field 1 is the outermost else, and only
                // numbers 8 and above, or other unmatched numbers, reach the skip branch.
                if (field != 1) {
                    if (field != 2) {
                        if (field != 3) {
                            if (field != 4) {
                                if (field != 5) {
                                    if (field != 6) {
                                        if (field != 7) {
                                            // An unknown field still causes the object to be
                                            // created first, so even a message with only
                                            // unrecognised fields returns a real instance.
                                            if (obj == null) {
                                                global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                                                // The new instance is handed to the reader
                                                // immediately after construction, before any field
                                                // is assigned. Every creation site in this file
                                                // repeats this step.
                                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                                obj = created;
                                            }
                                            // SkipField consumes the unknown field's payload
                                            // according to its wire type, so the next
                                            // ReadFieldHeader starts on a proper boundary.
                                            source.SkipField();
                                        } else {
                                            if (obj == null) {
                                                global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                                obj = created;
                                            }
                                            // Field 7 is a varint that is read as a boolean.
                                            bool value = source.ReadBoolean();
                                            obj.IsSystem = value;
                                        }
                                    } else {
                                        if (obj == null) {
                                            global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                            obj = created;
                                        }
                                        // Field 6 fills RecipientId. This Read does not check
                                        // whether RecipientId and PlayerId are consistent with
                                        // each other.
                                        int value = source.ReadInt32();
                                        obj.RecipientId = value;
                                    }
                                } else {
                                    if (obj == null) {
                                        global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                        obj = created;
                                    }
                                    int value = source.ReadInt32();
                                    obj.PlayerId = value;
                                }
                            } else {
                                if (obj == null) {
                                    global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                                    global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                    obj = created;
                                }
                                // Msg is assigned only when the reader returns a non-null string.
                                // When merging into an existing obj, a null result leaves the old
                                // Msg in place.
                                string value = source.ReadString();
                                if (value != null) {
                                    obj.Msg = value;
                                }
                            }
                        } else {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            int value = source.ReadInt32();
                            obj.GameId = value;
                        }
                    } else {
                        if (obj == null) {
                            global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                            obj = created;
                        }
                        // BclHelpers reads the DateTime from its nested-message encoding, so field
                        // 2 must be written with BclHelpers.WriteDateTime under a String wire
                        // type.
                        DateTime value = BclHelpers.ReadDateTime(source);
                        obj.Created = value;
                    }
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    int value = source.ReadInt32();
                    obj.Id = value;
                }
            }
            // This covers an empty message, where the loop ran zero times. It means the caller
            // receives an instance even when obj was null and no fields arrived.
            if (obj == null) {
                global::TorneVik.Dice.Common.DiceMessageDto created = new global::TorneVik.Dice.Common.DiceMessageDto();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
        /// <summary>
        /// Writes a MessageConversationRequest. Every property here is nullable or a reference, so
        /// each field is written only when it has a value. An all-null request therefore produces
        /// zero bytes, and Read turns that back into a default instance.
        /// </summary>
        private static void Write(global::TorneVik.Dice.Common.MessageConversationRequest obj, global::ProtoBuf.ProtoWriter dest) {
            // The exact-type check makes a subclass instance throw instead of being written with
            // this base layout. Without it, the subclass's extra state would be lost without
            // notice.
            if (obj.GetType() != typeof(global::TorneVik.Dice.Common.MessageConversationRequest)) {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Dice.Common.MessageConversationRequest), obj.GetType());
            }
            // A null GameId produces no field 1 at all, so on reading, GameId keeps whatever value
            // the target object already has.
            string gameId = obj.GameId;
            if (gameId != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(gameId, dest);
            }
            int? senderUserId = obj.SenderUserId;
            if (senderUserId != null) {
                // GetValueOrDefault is called only after the null check, so it always returns the
                // stored value here and never the default.
                int senderUserIdValue = senderUserId.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteInt32(senderUserIdValue, dest);
            }
            int? recipientUserId = obj.RecipientUserId;
            if (recipientUserId != null) {
                int recipientUserIdValue = recipientUserId.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteInt32(recipientUserIdValue, dest);
            }
            DateTime? beforeDate = obj.BeforeDate;
            if (beforeDate != null) {
                DateTime beforeDateValue = beforeDate.GetValueOrDefault();
                // BclHelpers writes the DateTime as a length-delimited nested message, so the
                // header must use WireType.String, not Variant. The reader's field-4 branch uses
                // BclHelpers.ReadDateTime to match.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
                BclHelpers.WriteDateTime(beforeDateValue, dest);
            }
            long? afterId = obj.AfterId;
            if (afterId != null) {
                long afterIdValue = afterId.GetValueOrDefault();
                // AfterId is a long, so it is written with WriteInt64, and the reader uses
                // ReadInt64 for field 5. Changing either side to 32 bits would truncate ids above
                // the int range.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteInt64(afterIdValue, dest);
            }
            bool? clearUnreadCount = obj.ClearUnreadCount;
            // ClearUnreadCount is the last field, so this early return skips only field 6. Any
            // field added after it must be written before this return, or the return must become
            // an if block.
            if (clearUnreadCount == null) {
                return;
            }
            bool clearUnreadCountValue = clearUnreadCount.GetValueOrDefault();
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(clearUnreadCountValue, dest);
        }
        /// <summary>
        /// Reads a MessageConversationRequest. Field map: 1 GameId, 2 SenderUserId, 3
        /// RecipientUserId, 4 BeforeDate, 5 AfterId, 6 ClearUnreadCount. A nullable property
        /// becomes non-null only when its field is present in the input.
        /// </summary>
        private static global::TorneVik.Dice.Common.MessageConversationRequest Read(global::TorneVik.Dice.Common.MessageConversationRequest obj, global::ProtoBuf.ProtoReader source) {
            int field;
            while ((field = source.ReadFieldHeader()) > 0) {
                if (field != 1) {
                    if (field != 2) {
                        if (field != 3) {
                            if (field != 4) {
                                if (field != 5) {
                                    if (field != 6) {
                                        if (obj == null) {
                                            global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                            obj = created;
                                        }
                                        source.SkipField();
                                    } else {
                                        if (obj == null) {
                                            global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                            obj = created;
                                        }
                                        // The read value is wrapped in a nullable. A
                                        // ClearUnreadCount that was written as false therefore
                                        // comes back as false, not null, which keeps it distinct
                                        // from an omitted field.
                                        bool? value = new bool?(source.ReadBoolean());
                                        obj.ClearUnreadCount = value;
                                    }
                                } else {
                                    if (obj == null) {
                                        global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                        obj = created;
                                    }
                                    // Field 5 is read as 64 bits to match WriteInt64 in the
                                    // writer. For example, 5000000000 round-trips intact.
                                    long? value = new long?(source.ReadInt64());
                                    obj.AfterId = value;
                                }
                            } else {
                                if (obj == null) {
                                    global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                                    global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                    obj = created;
                                }
                                // BeforeDate uses the same nested DateTime encoding that the
                                // writer produced with a String wire type.
                                DateTime? value = new DateTime?(BclHelpers.ReadDateTime(source));
                                obj.BeforeDate = value;
                            }
                        } else {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            // Field 3 fills RecipientUserId. A value of 0 that was written
                            // explicitly arrives as 0, not null.
                            int? value = new int?(source.ReadInt32());
                            obj.RecipientUserId = value;
                        }
                    } else {
                        if (obj == null) {
                            global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                            obj = created;
                        }
                        int? value = new int?(source.ReadInt32());
                        obj.SenderUserId = value;
                    }
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    // GameId is field 1. As with the other strings, a null result leaves any
                    // existing value untouched.
                    string value = source.ReadString();
                    if (value != null) {
                        obj.GameId = value;
                    }
                }
            }
            if (obj == null) {
                global::TorneVik.Dice.Common.MessageConversationRequest created = new global::TorneVik.Dice.Common.MessageConversationRequest();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
        /// <summary>
        /// Writes a MessageCreateRequest. SenderPlayerId and IsSystem are plain value types and are
        /// always written. RecipientPlayerId, GameId and Message are written only when they are
        /// non-null.
        /// </summary>
        private static void Write(global::TorneVik.Dice.Common.MessageCreateRequest obj, global::ProtoBuf.ProtoWriter dest) {
            if (obj.GetType() != typeof(global::TorneVik.Dice.Common.MessageCreateRequest)) {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Dice.Common.MessageCreateRequest), obj.GetType());
            }
            // Field 1 is written without any check. For example, SenderPlayerId 0 still produces a
            // field-1 header followed by a zero varint.
            int senderPlayerId = obj.SenderPlayerId;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(senderPlayerId, dest);
            int? recipientPlayerId = obj.RecipientPlayerId;
            if (recipientPlayerId != null) {
                int recipientPlayerIdValue = recipientPlayerId.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteInt32(recipientPlayerIdValue, dest);
            }
            // Field 3 carries the game id as a string. It is the same value that
            // MessageConversationRequest sends as its field 1, so the field numbers differ between
            // the two types.
            string gameId = obj.GameId;
            if (gameId != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(gameId, dest);
            }
            string message = obj.Message;
            if (message != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(message, dest);
            }
            // IsSystem is always written, so a false value also goes on the wire as field 5.
            bool isSystem = obj.IsSystem;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(isSystem, dest);
        }
        /// <summary>
        /// Reads a MessageCreateRequest. Field map: 1 SenderPlayerId, 2 RecipientPlayerId, 3
        /// GameId, 4 Message, 5 IsSystem. A field outside this map is skipped.
        /// </summary>
        private static global::TorneVik.Dice.Common.MessageCreateRequest Read(global::TorneVik.Dice.Common.MessageCreateRequest obj, global::ProtoBuf.ProtoReader source) {
            int field;
            while ((field = source.ReadFieldHeader()) > 0) {
                if (field != 1) {
                    if (field != 2) {
                        if (field != 3) {
                            if (field != 4) {
                                if (field != 5) {
                                    if (obj == null) {
                                        global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                        obj = created;
                                    }
                                    source.SkipField();
                                } else {
                                    if (obj == null) {
                                        global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                        obj = created;
                                    }
                                    bool value = source.ReadBoolean();
                                    obj.IsSystem = value;
                                }
                            } else {
                                if (obj == null) {
                                    global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                                    global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                    obj = created;
                                }
                                // Message is field 4. A null string read from the input never
                                // clears a Message that is already set.
                                string value = source.ReadString();
                                if (value != null) {
                                    obj.Message = value;
                                }
                            }
                        } else {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            string value = source.ReadString();
                            if (value != null) {
                                obj.GameId = value;
                            }
                        }
                    } else {
                        if (obj == null) {
                            global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                            obj = created;
                        }
                        // A RecipientPlayerId that was omitted stays at its prior value. One that
                        // was present becomes a non-null int, even when that int is 0.
                        int? value = new int?(source.ReadInt32());
                        obj.RecipientPlayerId = value;
                    }
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    // Field 1 sets SenderPlayerId directly, because the property is a non-nullable
                    // int.
                    int value = source.ReadInt32();
                    obj.SenderPlayerId = value;
                }
            }
            if (obj == null) {
                global::TorneVik.Dice.Common.MessageCreateRequest created = new global::TorneVik.Dice.Common.MessageCreateRequest();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
        /// <summary>
        /// Writes a MessagesUpdateRequest. All four properties are optional and are written only
        /// when set, in field order 1 GameId, 2 UnreadCount, 3 Cutoff, 4 RecipientId.
        /// </summary>
        private static void Write(global::TorneVik.Dice.Common.MessagesUpdateRequest obj, global::ProtoBuf.ProtoWriter dest) {
            if (obj.GetType() != typeof(global::TorneVik.Dice.Common.MessagesUpdateRequest)) {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Dice.Common.MessagesUpdateRequest), obj.GetType());
            }
            string gameId = obj.GameId;
            if (gameId != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(gameId, dest);
            }
            // UnreadCount is written only when it has a value. For example, UnreadCount 0 still
            // emits field 2 with a zero varint, which is different from leaving it null.
            int? unreadCount = obj.UnreadCount;
            if (unreadCount != null) {
                int unreadCountValue = unreadCount.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteInt32(unreadCountValue, dest);
            }
            // Cutoff uses the nested DateTime encoding, so its header is WireType.String.
            DateTime? cutoff = obj.Cutoff;
            if (cutoff != null) {
                DateTime cutoffValue = cutoff.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
                BclHelpers.WriteDateTime(cutoffValue, dest);
            }
            int? recipientId = obj.RecipientId;
            // RecipientId is the final field. Returning when it is null skips only field 4.
            if (recipientId == null) {
                return;
            }
            int recipientIdValue = recipientId.GetValueOrDefault();
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(recipientIdValue, dest);
        }
        /// <summary>
        /// Reads a MessagesUpdateRequest, using the same field numbers as its writer. A property
        /// whose field is absent keeps its current value.
        /// </summary>
        private static global::TorneVik.Dice.Common.MessagesUpdateRequest Read(global::TorneVik.Dice.Common.MessagesUpdateRequest obj, global::ProtoBuf.ProtoReader source) {
            int field;
            while ((field = source.ReadFieldHeader()) > 0) {
                if (field != 1) {
                    if (field != 2) {
                        if (field != 3) {
                            if (field != 4) {
                                if (obj == null) {
                                    global::TorneVik.Dice.Common.MessagesUpdateRequest created = new global::TorneVik.Dice.Common.MessagesUpdateRequest();
                                    global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                    obj = created;
                                }
                                source.SkipField();
                            } else {
                                if (obj == null) {
                                    global::TorneVik.Dice.Common.MessagesUpdateRequest created = new global::TorneVik.Dice.Common.MessagesUpdateRequest();
                                    global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                    obj = created;
                                }
                                // RecipientId is wrapped as a nullable int, so a field-4 value of
                                // 0 arrives as 0, not null.
                                int? value = new int?(source.ReadInt32());
                                obj.RecipientId = value;
                            }
                        } else {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.MessagesUpdateRequest created = new global::TorneVik.Dice.Common.MessagesUpdateRequest();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            // The Cutoff DateTime is read from its nested message. An empty Cutoff
                            // field therefore still yields a non-null value.
                            DateTime? value = new DateTime?(BclHelpers.ReadDateTime(source));
                            obj.Cutoff = value;
                        }
                    } else {
                        if (obj == null) {
                            global::TorneVik.Dice.Common.MessagesUpdateRequest created = new global::TorneVik.Dice.Common.MessagesUpdateRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                            obj = created;
                        }
                        int? value = new int?(source.ReadInt32());
                        // UnreadCount is field 2, and a present value is always stored, including
                        // 0.
                        obj.UnreadCount = value;
                    }
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.MessagesUpdateRequest created = new global::TorneVik.Dice.Common.MessagesUpdateRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    string value = source.ReadString();
                    if (value != null) {
                        obj.GameId = value;
                    }
                }
            }
            if (obj == null) {
                global::TorneVik.Dice.Common.MessagesUpdateRequest created = new global::TorneVik.Dice.Common.MessagesUpdateRequest();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
        /// <summary>
        /// Writes a ClientGameStateModel. The board is written element by element as field 1, and
        /// GameOver and TurnCount are always written as fields 2 and 3.
        /// </summary>
        private static void Write(global::TorneVik.Dice.Common.ClientGameStateModel obj, global::ProtoBuf.ProtoWriter dest) {
            if (obj.GetType() != typeof(global::TorneVik.Dice.Common.ClientGameStateModel)) {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Dice.Common.ClientGameStateModel), obj.GetType());
            }
            int[] gameBoard = obj.GameBoard;
            if (gameBoard != null) {
                int[] cells = gameBoard;
                // Each cell gets its own field-1 header, so the list is not packed. For example,
                // board [4,0,7] produces three separate field-1 entries. A null array and an empty
                // array both write nothing, so the reader cannot tell them apart.
                for (int i = 0; i < cells.Length; i++) {
                    int cell = cells[i];
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(cell, dest);
                }
            }
            // GameOver and TurnCount are always emitted, even at false and 0.
            bool gameOver = obj.GameOver;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(gameOver, dest);
            int turnCount = obj.TurnCount;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(turnCount, dest);
        }
        /// <summary>
        /// Reads a ClientGameStateModel. Field map: 1 GameBoard, 2 GameOver, 3 TurnCount. Board
        /// values are appended to any array the target already holds.
        /// </summary>
        private static global::TorneVik.Dice.Common.ClientGameStateModel Read(global::TorneVik.Dice.Common.ClientGameStateModel obj, global::ProtoBuf.ProtoReader source) {
            int field;
            while ((field = source.ReadFieldHeader()) > 0) {
                if (field != 1) {
                    if (field != 2) {
                        if (field != 3) {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.ClientGameStateModel created = new global::TorneVik.Dice.Common.ClientGameStateModel();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            source.SkipField();
                        } else {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.ClientGameStateModel created = new global::TorneVik.Dice.Common.ClientGameStateModel();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            int value = source.ReadInt32();
                            obj.TurnCount = value;
                        }
                    } else {
                        if (obj == null) {
                            global::TorneVik.Dice.Common.ClientGameStateModel created = new global::TorneVik.Dice.Common.ClientGameStateModel();
                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                            obj = created;
                        }
                        bool value = source.ReadBoolean();
                        obj.GameOver = value;
                    }
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.ClientGameStateModel created = new global::TorneVik.Dice.Common.ClientGameStateModel();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    // The existing board is captured before reading, because this branch
                    // concatenates onto it rather than replacing it.
                    int[] gameBoard = obj.GameBoard;
                    List<int> list = new List<int>();
                    // A String wire type means the ints are packed into one length-delimited
                    // block. Any other wire type means single varints, each with its own header.
                    // This branch accepts both forms, although the writer here uses only the
                    // unpacked form.
                    if (source.WireType == global::ProtoBuf.WireType.String) {
                        SubItemToken subItemToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
                        // HasSubValue keeps returning true until the packed block's length is used
                        // up. An empty block therefore adds no items.
                        while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source)) {
                            int item = source.ReadInt32();
                            list.Add(item);
                        }
                        global::ProtoBuf.ProtoReader.EndSubItem(subItemToken, source);
                    } else {
                        // In the unpacked form, the first value's header has already been read.
                        // TryReadFieldHeader(1) consumes the next header only when it is another
                        // field 1. For example, entries 1,1,1,2 read three cells here and leave
                        // field 2 for the outer loop.
                        do {
                            int item = source.ReadInt32();
                            list.Add(item);
                        } while (source.TryReadFieldHeader(1));
                    }
                    int[] existing = gameBoard;
                    int length;
                    // A null existing board counts as length 0, so the merge still works on a
                    // fresh object.
                    if (gameBoard == null) {
                        length = 0;
                    } else {
                        length = existing.Length;
                    }
                    int offset = length;
                    // Trace: existing board [1,2] plus list [3,4] gives offset 2, so a new array
                    // of length 4 is filled to [1,2,3,4]. Field-1 runs separated by other fields
                    // each append again in the same way.
                    int[] combined = new int[offset + list.Count];
                    if (offset != 0) {
                        // Old cells are copied only when there are some. CopyTo on a null board
                        // would throw, and the offset check prevents that.
                        gameBoard.CopyTo(combined, 0);
                    }
                    list.CopyTo(combined, offset);
                    int[] value = combined;
                    // The concatenated array always replaces GameBoard, so the model ends up
                    // holding a new array instead of the one it had before.
                    if (value != null) {
                        obj.GameBoard = value;
                    }
                }
            }
            // A message with no fields still returns a new model, which keeps the rule that Read
            // never returns null.
            if (obj == null) {
                global::TorneVik.Dice.Common.ClientGameStateModel created = new global::TorneVik.Dice.Common.ClientGameStateModel();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
        /// <summary>
        /// Writes a DefeatedMasterModel. The Master is written as a nested message in field 1,
        /// followed by Date, PlayerScore and MasterScore, and then each reward as a separate
        /// field-5 entry.
        /// </summary>
        private static void Write(global::TorneVik.Dice.Common.DefeatedMasterModel obj, global::ProtoBuf.ProtoWriter dest) {
            if (obj.GetType() != typeof(global::TorneVik.Dice.Common.DefeatedMasterModel)) {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Dice.Common.DefeatedMasterModel), obj.GetType());
            }
            global::TorneVik.Dice.Common.MasterModel master = obj.Master;
            // StartSubItem and EndSubItem frame the master's bytes as a length-prefixed block. The
            // Write overload for MasterModel is chosen by static type, and that overload runs its
            // own exact-type check.
            if (master != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                SubItemToken subItemToken = global::ProtoBuf.ProtoWriter.StartSubItem(master, dest);
                global::TorneVik.Dice.Common.MasterModel masterModel = master;
                Write(masterModel, dest);
                global::ProtoBuf.ProtoWriter.EndSubItem(subItemToken, dest);
            }
            // Date is written unconditionally in the nested DateTime form, so even a default
            // DateTime appears on the wire.
            DateTime date = obj.Date;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
            BclHelpers.WriteDateTime(date, dest);
            // Both scores are always written as varints in fields 3 and 4, including 0.
            int playerScore = obj.PlayerScore;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(playerScore, dest);
            int masterScore = obj.MasterScore;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(masterScore, dest);
            // A null Rewards list writes nothing. Otherwise each element gets its own field-5
            // header and length-framed body, in list order.
            global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> rewards = obj.Rewards;
            if (rewards != null) {
                global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> list = rewards;
                using (global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>.Enumerator enumerator = list.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        global::TorneVik.Common.RewardModel rewardModel = enumerator.Current;
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
                        SubItemToken subItemToken = global::ProtoBuf.ProtoWriter.StartSubItem(rewardModel, dest);
                        global::TorneVik.Common.RewardModel item = rewardModel;
                        Write(item, dest);
                        global::ProtoBuf.ProtoWriter.EndSubItem(subItemToken, dest);
                    }
                }
            }
        }
        /// <summary>
        /// Reads a DefeatedMasterModel. Field map: 1 Master, 2 Date, 3 PlayerScore, 4 MasterScore,
        /// 5 Rewards. Master and Rewards are merged into what the target already holds.
        /// </summary>
        private static global::TorneVik.Dice.Common.DefeatedMasterModel Read(global::TorneVik.Dice.Common.DefeatedMasterModel obj, global::ProtoBuf.ProtoReader source) {
            int field;
            while ((field = source.ReadFieldHeader()) > 0) {
                if (field != 1) {
                    if (field != 2) {
                        if (field != 3) {
                            if (field != 4) {
                                if (field != 5) {
                                    if (obj == null) {
                                        global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                        obj = created;
                                    }
                                    source.SkipField();
                                } else {
                                    if (obj == null) {
                                        global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                        obj = created;
                                    }
                                    // The list is read twice: list keeps the original reference,
                                    // while rewards may be replaced by a new list. Comparing the
                                    // two afterwards decides whether the property needs to be
                                    // assigned.
                                    global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> rewards = obj.Rewards;
                                    global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> list = rewards;
                                    if (rewards == null) {
                                        rewards = new global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>();
                                    }
                                    // The current field number, 5, is captured so that
                                    // TryReadFieldHeader collects a run of consecutive reward
                                    // entries in one pass. Entries separated by other fields come
                                    // back through this branch later and append to the same list.
                                    int fieldNumber = source.FieldNumber;
                                    do {
                                        global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> target = rewards;
                                        SubItemToken subItemToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
                                        // Each reward is read into a fresh instance by passing
                                        // null, inside its own sub-item frame, so the reward's
                                        // fields cannot run past its length prefix.
                                        global::TorneVik.Common.RewardModel rewardModel = Read((global::TorneVik.Common.RewardModel)null, source);
                                        global::ProtoBuf.ProtoReader.EndSubItem(subItemToken, source);
                                        target.Add(rewardModel);
                                    } while (source.TryReadFieldHeader(fieldNumber));
                                    // If Rewards already existed, the items were appended to it in
                                    // place, list becomes null and the property is left alone. If
                                    // a new list was created, it differs from the original null
                                    // reference and is assigned.
                                    list = (global::System.Object.ReferenceEquals(list, rewards) ? null : rewards);
                                    if (list != null) {
                                        obj.Rewards = list;
                                    }
                                }
                            } else {
                                if (obj == null) {
                                    global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                                    global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                    obj = created;
                                }
                                int value = source.ReadInt32();
                                obj.MasterScore = value;
                            }
                        } else {
                            if (obj == null) {
                                global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                                obj = created;
                            }
                            int value = source.ReadInt32();
                            obj.PlayerScore = value;
                        }
                    } else {
                        if (obj == null) {
                            global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                            global::ProtoBuf.ProtoReader.NoteObject(created, source);
                            obj = created;
                        }
                        // Date is decoded from the nested DateTime message in field 2.
                        DateTime value = BclHelpers.ReadDateTime(source);
                        obj.Date = value;
                    }
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    // The current Master is passed into Read, so a second field-1 block merges
                    // into the same MasterModel instead of replacing it.
                    global::TorneVik.Dice.Common.MasterModel master = obj.Master;
                    SubItemToken subItemToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    global::TorneVik.Dice.Common.MasterModel readMaster = Read(master, source);
                    global::ProtoBuf.ProtoReader.EndSubItem(subItemToken, source);
                    global::TorneVik.Dice.Common.MasterModel masterModel = readMaster;
                    // Master is assigned only when the nested Read returns an instance. In that
                    // case, it is either the merged existing master or a newly built one.
                    if (masterModel != null) {
                        obj.Master = masterModel;
                    }
                }
            }
            if (obj == null) {
                global::TorneVik.Dice.Common.DefeatedMasterModel created = new global::TorneVik.Dice.Common.DefeatedMasterModel();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
        /// <summary>
        /// Writes a DefeatedMastersResponse as one field-1 entry per defeated master. Each entry's
        /// length-framed body is produced by the DefeatedMasterModel writer, which in turn writes
        /// its master and rewards.
        /// </summary>
        private static void Write(global::TorneVik.Dice.Common.DefeatedMastersResponse obj, global::ProtoBuf.ProtoWriter dest) {
            if (obj.GetType() != typeof(global::TorneVik.Dice.Common.DefeatedMastersResponse)) {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Dice.Common.DefeatedMastersResponse), obj.GetType());
            }
            // A null DefeatedMasters list produces an empty message, which the reader turns into a
            // response whose list is left at its default.
            global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel> defeatedMasters = obj.DefeatedMasters;
            if (defeatedMasters != null) {
                global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel> list = defeatedMasters;
                using (global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel>.Enumerator enumerator = list.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        global::TorneVik.Dice.Common.DefeatedMasterModel defeatedMasterModel = enumerator.Current;
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                        SubItemToken subItemToken = global::ProtoBuf.ProtoWriter.StartSubItem(defeatedMasterModel, dest);
                        global::TorneVik.Dice.Common.DefeatedMasterModel item = defeatedMasterModel;
                        Write(item, dest);
                        global::ProtoBuf.ProtoWriter.EndSubItem(subItemToken, dest);
                    }
                }
            }
        }
        /// <summary>
        /// Reads a DefeatedMastersResponse. Its only known field is 1, the repeated
        /// DefeatedMasterModel entries. All other fields are skipped.
        /// </summary>
        private static global::TorneVik.Dice.Common.DefeatedMastersResponse Read(global::TorneVik.Dice.Common.DefeatedMastersResponse obj, global::ProtoBuf.ProtoReader source) {
            int field;
            while ((field = source.ReadFieldHeader()) > 0) {
                if (field != 1) {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.DefeatedMastersResponse created = new global::TorneVik.Dice.Common.DefeatedMastersResponse();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    source.SkipField();
                } else {
                    if (obj == null) {
                        global::TorneVik.Dice.Common.DefeatedMastersResponse created = new global::TorneVik.Dice.Common.DefeatedMastersResponse();
                        global::ProtoBuf.ProtoReader.NoteObject(created, source);
                        obj = created;
                    }
                    // This uses the same merge pattern as Rewards. It keeps the original
                    // reference, creates a list only when none exists and appends each decoded
                    // master.
                    global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel> defeatedMasters = obj.DefeatedMasters;
                    global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel> list = defeatedMasters;
                    if (defeatedMasters == null) {
                        defeatedMasters = new global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel>();
                    }
                    int fieldNumber = source.FieldNumber;
                    do {
                        global::System.Collections.Generic.List<global::TorneVik.Dice.Common.DefeatedMasterModel> target = defeatedMasters;
                        SubItemToken subItemToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
                        // Each master is decoded into a new DefeatedMasterModel inside its
                        // sub-item frame. Consecutive field-1 headers are consumed by
                        // TryReadFieldHeader.
                        global::TorneVik.Dice.Common.DefeatedMasterModel defeatedMasterModel = Read((global::TorneVik.Dice.Common.DefeatedMasterModel)null, source);
                        global::ProtoBuf.ProtoReader.EndSubItem(subItemToken, source);
                        target.Add(defeatedMasterModel);
                    } while (source.TryReadFieldHeader(fieldNumber));
                    // Assignment happens only when a new list was created. An existing list has
                    // already received the new items in place.
                    list = (global::System.Object.ReferenceEquals(list, defeatedMasters) ? null : defeatedMasters);
                    if (list != null) {
                        obj.DefeatedMasters = list;
                    }
                }
            }
            // An empty input still returns a DefeatedMastersResponse, so callers never receive
            // null from this Read.
            if (obj == null) {
                global::TorneVik.Dice.Common.DefeatedMastersResponse created = new global::TorneVik.Dice.Common.DefeatedMastersResponse();
                global::ProtoBuf.ProtoReader.NoteObject(created, source);
                obj = created;
            }
            return obj;
        }
    }
}
