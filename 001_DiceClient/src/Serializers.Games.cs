/*
 * Converts several game-related types to and from the protocol-buffers wire format using
 * protobuf-net's ProtoReader and ProtoWriter, as part of the partial Serializers type model. Each
 * message type has a Write that emits its fields in ascending field-number order. Each also has a
 * Read that loops over field headers until the reader reports 0, creates the target object on the
 * first field and skips unknown fields. Nested messages and repeated message fields are framed
 * with StartSubItem/EndSubItem and sent to the Read or Write overload that matches their static
 * type, so GameListRequest reaches GameVersionDto and PlayerStateBase reaches CustomStatistic and
 * CommodityCredit. Enum values are either cast straight to and from int, or passed through fixed
 * switch tables that throw on any number outside the table.
 */
namespace Dice.Client {
    public sealed partial class Serializers : global::ProtoBuf.Meta.TypeModel {
        /// <summary>
        /// Reads an EndGameRewardContext and fills the given instance when one is passed in. Fields
        /// 1–3, 5 and 6 are int32, 4 is a string, 7 is a nested message and 8 is a bool. Fields may
        /// arrive in any order, and a repeated scalar field overwrites the earlier one, so the last
        /// value wins. The result is never null, because an empty message still yields a new
        /// default object.
        /// </summary>
        private static global::TorneVik.Common.EndGameRewardContext Read(global::TorneVik.Common.EndGameRewardContext instance, global::ProtoBuf.ProtoReader reader) {
            int num;
            // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
            // the loop; each pass handles exactly one field.
            while ((num = reader.ReadFieldHeader()) > 0) {
                int value;
                if (num == 1) {
                    // The object is created only when the first field arrives, so an instance
                    // supplied by the caller is kept and filled rather than replaced. NoteObject
                    // registers a new object with the reader straight after construction.
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Fields 1, 2, 3, 5 and 6 all read a varint int32 into the shared local value
                    // before storing it.
                    value = reader.ReadInt32();
                    instance.Threshold = value;
                } else if (num == 2) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.WinningBonus = value;
                } else if (num == 3) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.Multiplier = value;
                } else if (num == 4) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // A null string leaves the existing CommodityKey untouched rather than
                    // clearing it.
                    string value2 = reader.ReadString();
                    if (value2 != null) {
                        instance.CommodityKey = value2;
                    }
                } else if (num == 5) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.RewardAmount = value;
                } else if (num == 6) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.EndGameReward = value;
                } else if (num == 7) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // The current Scratchers value is passed to the nested Read, so an existing
                    // object can be filled in place. The overload is chosen by the
                    // InventoryAdjustmentDto static type.
                    global::TorneVik.Common.InventoryAdjustmentDto value3 = instance.Scratchers;
                    // StartSubItem limits the reader to the length-prefixed nested message, so the
                    // nested Read's header loop stops at its end. EndSubItem then resumes the
                    // outer message.
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    value3 = Read(value3, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    // Only a non-null result is stored, so an existing Scratchers value is never
                    // cleared by this branch.
                    if (value3 != null) {
                        instance.Scratchers = value3;
                    }
                } else if (num == 8) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    bool flag = reader.ReadBoolean();
                    instance.EndGameRewardEnabled = flag;
                } else {
                    // A field number outside 1–8 still creates the object. SkipField then discards
                    // its value whatever its wire type, so such messages still parse.
                    if (instance == null) {
                        instance = new global::TorneVik.Common.EndGameRewardContext();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    reader.SkipField();
                }
            }
            // Reached only when the message had no fields at all, for example a zero-length
            // sub-item; the caller then gets a default object rather than null.
            if (instance == null) {
                instance = new global::TorneVik.Common.EndGameRewardContext();
                global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }
        /// <summary>
        /// Writes a GameListRequest as field 1 UserId, repeated field 2 ExistingGames and field 3
        /// IncludeMessageCounts. value must be non-null, because GetType on a null reference throws
        /// NullReferenceException before anything is written.
        /// </summary>
        private static void Write(global::TorneVik.Common.GameListRequest value, global::ProtoBuf.ProtoWriter dest) {
            // Only the exact GameListRequest type is accepted; a derived type throws through
            // ThrowUnexpectedSubtype instead of being written as the base type.
            if (((object)value).GetType() != typeof(global::TorneVik.Common.GameListRequest)) {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.GameListRequest), ((object)value).GetType());
            }
            int value2 = value.UserId;
            // UserId is written even when it is 0, so field 1 is always present. As a protobuf
            // int32 varint, a negative value takes ten bytes.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(value2, dest);
            global::System.Collections.Generic.List<global::TorneVik.Common.GameVersionDto> value3 = value.ExistingGames;
            // A null list writes nothing, which a reader cannot tell apart from an empty list.
            if (value3 != null) {
                global::System.Collections.Generic.List<global::TorneVik.Common.GameVersionDto> list = value3;
                foreach (global::TorneVik.Common.GameVersionDto current in list) {
                    // Each element gets its own field-2 header and length prefix, which is the
                    // unpacked repeated form. Two games therefore produce two separate field-2
                    // entries.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
                    // StartSubItem reserves the length prefix and EndSubItem fills it in once the
                    // nested Write has finished, so these three calls must stay paired in this
                    // order.
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(current, dest);
                    Write(current, dest);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
            bool value4 = value.IncludeMessageCounts;
            // Like UserId, this bool is always written, false included.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(value4, dest);
        }
        /// <summary>
        /// Reads a GameListRequest, accepting fields 1 to 3 in any order and skipping any others.
        /// Like the other message readers, it returns a new default object for an empty message.
        /// </summary>
        private static global::TorneVik.Common.GameListRequest Read(global::TorneVik.Common.GameListRequest instance, global::ProtoBuf.ProtoReader reader) {
            int num;
            while ((num = reader.ReadFieldHeader()) > 0) {
                int value;
                if (num == 1) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameListRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.UserId = value;
                } else if (num == 2) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameListRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // value2 keeps the list the instance already had, so the code can later tell
                    // whether a new list had to be created.
                    global::System.Collections.Generic.List<global::TorneVik.Common.GameVersionDto> list = instance.ExistingGames;
                    global::System.Collections.Generic.List<global::TorneVik.Common.GameVersionDto> value2 = list;
                    if (list == null) {
                        list = new global::System.Collections.Generic.List<global::TorneVik.Common.GameVersionDto>();
                    }
                    // The field number is remembered so the do-while can keep consuming headers
                    // for as long as the next field is also field 2.
                    int fieldNumber = reader.FieldNumber;
                    do {
                        global::System.Collections.Generic.List<global::TorneVik.Common.GameVersionDto> list2 = list;
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Each element is read into a fresh GameVersionDto through default(...),
                        // never into an existing one.
                        global::TorneVik.Common.GameVersionDto item = Read(default(global::TorneVik.Common.GameVersionDto), reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        list2.Add(item);
                    }
                    while (reader.TryReadFieldHeader(fieldNumber));
                    // If the instance already had a list, it was appended to in place, value2
                    // becomes null and the setter is skipped; only a newly created list is
                    // assigned. Example: with ExistingGames null, reading two entries assigns a
                    // new two-item list, while an existing one-item list ends with three items.
                    value2 = ((!object.ReferenceEquals(value2, list)) ? list : null);
                    if (value2 != null) {
                        instance.ExistingGames = value2;
                    }
                } else if (num == 3) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameListRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    bool flag = reader.ReadBoolean();
                    instance.IncludeMessageCounts = flag;
                } else {
                    // Unknown fields are skipped after the object is created, so a message made
                    // only of unknown fields still returns a new GameListRequest.
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameListRequest();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    reader.SkipField();
                }
            }
            if (instance == null) {
                instance = new global::TorneVik.Common.GameListRequest();
                global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }
        /// <summary>
        /// Writes the enum as a raw int32 in field 1 with no check, so any underlying value,
        /// defined or not, goes on the wire.
        /// </summary>
        private static void Write(global::TorneVik.Common.GameMode value, global::ProtoBuf.ProtoWriter dest) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32((int)value, dest);
        }
        /// <summary>
        /// The value argument is ignored and the int32 read is cast straight to GameMode. An
        /// undefined number such as 42 comes back as (GameMode)42 instead of throwing.
        /// </summary>
        private static global::TorneVik.Common.GameMode Read(global::TorneVik.Common.GameMode value, global::ProtoBuf.ProtoReader source) {
            return (global::TorneVik.Common.GameMode)source.ReadInt32();
        }
        /// <summary>
        /// Uses the same raw int32 encoding as GameMode, unlike the mapped tables used for
        /// PlayerType, AggregationMethod and Condition.
        /// </summary>
        private static void Write(global::TorneVik.Common.GameOutcome value, global::ProtoBuf.ProtoWriter dest) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32((int)value, dest);
        }
        /// <summary>
        /// Casts without validation, so a number with no matching member yields an undefined
        /// GameOutcome value rather than an error.
        /// </summary>
        private static global::TorneVik.Common.GameOutcome Read(global::TorneVik.Common.GameOutcome value, global::ProtoBuf.ProtoReader source) {
            return (global::TorneVik.Common.GameOutcome)source.ReadInt32();
        }
        /// <summary>
        /// Another raw int32 cast: the GameStatus member values are themselves the wire numbers, so
        /// renumbering members changes what stored data decodes to.
        /// </summary>
        private static void Write(global::TorneVik.Common.GameStatus value, global::ProtoBuf.ProtoWriter dest) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32((int)value, dest);
        }
        /// <summary>
        /// No range check is made: the value parameter is unused and any int32 becomes a
        /// GameStatus.
        /// </summary>
        private static global::TorneVik.Common.GameStatus Read(global::TorneVik.Common.GameStatus value, global::ProtoBuf.ProtoReader source) {
            return (global::TorneVik.Common.GameStatus)source.ReadInt32();
        }
        /// <summary>
        /// Writes a GameVersionDto as the optional string field 1 GameId and the always-present
        /// uint64 field 2 Version. The value must be non-null and of exactly this type.
        /// </summary>
        private static void Write(global::TorneVik.Common.GameVersionDto value, global::ProtoBuf.ProtoWriter dest) {
            if (((object)value).GetType() != typeof(global::TorneVik.Common.GameVersionDto)) {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.GameVersionDto), ((object)value).GetType());
            }
            string value2 = value.GameId;
            // A null GameId is simply omitted, and the reader then leaves that property untouched.
            if (value2 != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(value2, dest);
            }
            ulong value3 = value.Version;
            // Version goes out as an unsigned varint, so even 0 is written as field 2 with a
            // one-byte value.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteUInt64(value3, dest);
        }
        /// <summary>
        /// Reads field 1 as GameId and field 2 as Version and skips everything else. The
        /// GameListRequest reader calls it once per list element, always with a null instance.
        /// </summary>
        private static global::TorneVik.Common.GameVersionDto Read(global::TorneVik.Common.GameVersionDto instance, global::ProtoBuf.ProtoReader reader) {
            int num;
            while ((num = reader.ReadFieldHeader()) > 0) {
                if (num == 1) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameVersionDto();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    string value = reader.ReadString();
                    if (value != null) {
                        instance.GameId = value;
                    }
                } else if (num == 2) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameVersionDto();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // ReadUInt64 mirrors the WriteUInt64 call in the writer; the two must stay the
                    // same width and signedness for versions to round-trip.
                    ulong value2 = reader.ReadUInt64();
                    instance.Version = value2;
                } else {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.GameVersionDto();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    reader.SkipField();
                }
            }
            if (instance == null) {
                instance = new global::TorneVik.Common.GameVersionDto();
                global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }
        /// <summary>
        /// Writes PlayerStateBase fields 1 to 9: int32 UserId and Score, optional ScoreForAward and
        /// LastNudgeDate, bool HasHiddenGame, repeated Scores, CustomStatistics and Awards, and the
        /// mapped PlayerType. A subtype of PlayerStateBase throws at the type check instead of
        /// being written as the base.
        /// </summary>
        private static void Write(global::TorneVik.Common.PlayerStateBase value, global::ProtoBuf.ProtoWriter dest) {
            if (((object)value).GetType() != typeof(global::TorneVik.Common.PlayerStateBase)) {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.PlayerStateBase), ((object)value).GetType());
            }
            int value2 = value.UserId;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(value2, dest);
            int value3 = value.Score;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(value3, dest);
            // Nullable fields are written only when they have a value, so a null ScoreForAward
            // leaves field 3 absent, while a ScoreForAward of 0 still writes field 3 with value 0.
            int? scoreForAward = value.ScoreForAward;
            if (scoreForAward.HasValue) {
                int num = scoreForAward.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteInt32(num, dest);
            }
            bool value4 = value.HasHiddenGame;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(value4, dest);
            global::System.DateTime? lastNudgeDate = value.LastNudgeDate;
            if (lastNudgeDate.HasValue) {
                global::System.DateTime dateTime = lastNudgeDate.GetValueOrDefault();
                // The DateTime is written by BclHelpers as a length-delimited nested value, hence
                // WireType.String rather than a varint.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.BclHelpers.WriteDateTime(dateTime, dest);
            }
            global::System.Collections.Generic.List<int> scores = value.Scores;
            if (scores != null) {
                global::System.Collections.Generic.List<int> list = scores;
                // Scores are written unpacked, one field-6 header per int, so three scores produce
                // three field-6 entries; the reader also accepts the packed form.
                foreach (int current in list) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt32(current, dest);
                }
            }
            global::System.Collections.Generic.List<global::TorneVik.Common.CustomStatistic> customStatistics = value.CustomStatistics;
            if (customStatistics != null) {
                global::System.Collections.Generic.List<global::TorneVik.Common.CustomStatistic> list2 = customStatistics;
                // Each CustomStatistic, and below each CommodityCredit, is written as its own
                // length-delimited field-7 or field-8 entry through the overload for its type.
                foreach (global::TorneVik.Common.CustomStatistic current2 in list2) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, dest);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(current2, dest);
                    Write(current2, dest);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
            global::System.Collections.Generic.List<global::TorneVik.Common.CommodityCredit> awards = value.Awards;
            if (awards != null) {
                global::System.Collections.Generic.List<global::TorneVik.Common.CommodityCredit> list3 = awards;
                foreach (global::TorneVik.Common.CommodityCredit current3 in list3) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.String, dest);
                    global::ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoWriter.StartSubItem(current3, dest);
                    Write(current3, dest);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token2, dest);
                }
            }
            global::TorneVik.Common.PlayerType playerType = value.PlayerType;
            // Field 9 is always written, and its header is emitted before the switch. PlayerType
            // goes through a fixed table (Player 0, Bot 1, Whiztleberry 2) that the reader's
            // switch must match, and any other value goes to ThrowEnumException.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, dest);
            switch (playerType) {
                case global::TorneVik.Common.PlayerType.Player: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                }
                case global::TorneVik.Common.PlayerType.Bot: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                }
                case global::TorneVik.Common.PlayerType.Whiztleberry: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                }
                default: {
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, playerType);
                    break;
                }
            }
        }
        /// <summary>
        /// Reads a PlayerStateBase and fills the given instance when one is passed in. Scalar
        /// fields overwrite earlier values, and repeated fields append to any lists the instance
        /// already holds.
        /// </summary>
        private static global::TorneVik.Common.PlayerStateBase Read(global::TorneVik.Common.PlayerStateBase instance, global::ProtoBuf.ProtoReader reader) {
            // playerType is declared outside the loop, but the switch in the field-9 branch
            // reassigns it before each store into the instance.
            global::TorneVik.Common.PlayerType playerType = default(global::TorneVik.Common.PlayerType);
            int num;
            // As in the other readers, the loop ends when ReadFieldHeader returns 0, and every
            // branch first makes sure instance exists.
            while ((num = reader.ReadFieldHeader()) > 0) {
                int value;
                if (num == 1) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.UserId = value;
                } else if (num == 2) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.Score = value;
                } else if (num == 3) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Field 3 being present is what makes ScoreForAward non-null; a written 0
                    // reads back as 0.
                    int? scoreForAward = new int?(reader.ReadInt32());
                    instance.ScoreForAward = scoreForAward;
                } else if (num == 4) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    bool hasHiddenGame = reader.ReadBoolean();
                    instance.HasHiddenGame = hasHiddenGame;
                } else if (num == 5) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // BclHelpers.ReadDateTime mirrors WriteDateTime on the writer, and wrapping
                    // the result in DateTime? marks the field as present.
                    global::System.DateTime? lastNudgeDate = new global::System.DateTime?(global::ProtoBuf.BclHelpers.ReadDateTime(reader));
                    instance.LastNudgeDate = lastNudgeDate;
                } else if (num == 6) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    global::System.Collections.Generic.List<int> list = instance.Scores;
                    global::System.Collections.Generic.List<int> value2 = list;
                    if (list == null) {
                        list = new global::System.Collections.Generic.List<int>();
                    }
                    // Two encodings are accepted. A non-String wire type means unpacked entries,
                    // each with its own header, read in the do-while. A String wire type means
                    // packed: one length-delimited block of varints, read until HasSubValue
                    // reports the block is used up.
                    if (reader.WireType != global::ProtoBuf.WireType.String) {
                        int fieldNumber = reader.FieldNumber;
                        do {
                            // Consecutive field-6 headers are consumed here; later field-6 entries
                            // that are not adjacent come back through the outer loop and append to
                            // the same list.
                            list.Add(reader.ReadInt32());
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                    } else {
                        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Example: a packed block holding the varints 5, 7 and 9 adds three ints
                        // in one pass before EndSubItem returns to the outer message.
                        while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, reader)) {
                            list.Add(reader.ReadInt32());
                        }
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    // Same rule as the other lists: an existing Scores list is appended in place
                    // without calling the setter, and only a newly built list is assigned.
                    value2 = ((!object.ReferenceEquals(value2, list)) ? list : null);
                    if (value2 != null) {
                        instance.Scores = value2;
                    }
                } else if (num == 7) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    global::System.Collections.Generic.List<global::TorneVik.Common.CustomStatistic> list2 = instance.CustomStatistics;
                    global::System.Collections.Generic.List<global::TorneVik.Common.CustomStatistic> value3 = list2;
                    if (list2 == null) {
                        list2 = new global::System.Collections.Generic.List<global::TorneVik.Common.CustomStatistic>();
                    }
                    int fieldNumber2 = reader.FieldNumber;
                    do {
                        global::System.Collections.Generic.List<global::TorneVik.Common.CustomStatistic> arg = list2;
                        global::ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Each CustomStatistic is read into a new object through its own Read
                        // overload, framed by a sub-item token.
                        global::TorneVik.Common.CustomStatistic item = Read(default(global::TorneVik.Common.CustomStatistic), reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        arg.Add(item);
                    }
                    while (reader.TryReadFieldHeader(fieldNumber2));
                    value3 = ((!object.ReferenceEquals(value3, list2)) ? list2 : null);
                    if (value3 != null) {
                        instance.CustomStatistics = value3;
                    }
                } else if (num == 8) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    global::System.Collections.Generic.List<global::TorneVik.Common.CommodityCredit> list3 = instance.Awards;
                    global::System.Collections.Generic.List<global::TorneVik.Common.CommodityCredit> value4 = list3;
                    if (list3 == null) {
                        list3 = new global::System.Collections.Generic.List<global::TorneVik.Common.CommodityCredit>();
                    }
                    int fieldNumber3 = reader.FieldNumber;
                    do {
                        global::System.Collections.Generic.List<global::TorneVik.Common.CommodityCredit> arg = list3;
                        global::ProtoBuf.SubItemToken token3 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // CommodityCredit elements go through the overload for that type and are
                        // framed the same way as the statistics above.
                        global::TorneVik.Common.CommodityCredit item2 = Read(default(global::TorneVik.Common.CommodityCredit), reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token3, reader);
                        arg.Add(item2);
                    }
                    while (reader.TryReadFieldHeader(fieldNumber3));
                    value4 = ((!object.ReferenceEquals(value4, list3)) ? list3 : null);
                    if (value4 != null) {
                        instance.Awards = value4;
                    }
                } else if (num == 9) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    // Maps wire numbers back through the same table the writer uses. A number
                    // outside 0 to 2, such as 3, is passed to ThrowEnumException instead of a
                    // member being chosen.
                    switch (value) {
                        case 0: {
                            playerType = global::TorneVik.Common.PlayerType.Player;
                            break;
                        }
                        case 1: {
                            playerType = global::TorneVik.Common.PlayerType.Bot;
                            break;
                        }
                        case 2: {
                            playerType = global::TorneVik.Common.PlayerType.Whiztleberry;
                            break;
                        }
                        default: {
                            reader.ThrowEnumException(typeof(global::TorneVik.Common.PlayerType), value);
                            break;
                        }
                    }
                    instance.PlayerType = playerType;
                } else {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.PlayerStateBase();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    reader.SkipField();
                }
            }
            // An empty PlayerStateBase message still produces an object, with none of its fields
            // set by this method.
            if (instance == null) {
                instance = new global::TorneVik.Common.PlayerStateBase();
                global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }
        /// <summary>
        /// Writes a CustomStatistic as the optional string field 1 Name, the always-present int32
        /// field 2 Value, and fields 3 and 4 through the two enum tables below. The instance must
        /// be non-null and exactly a CustomStatistic.
        /// </summary>
        private static void Write(global::TorneVik.Common.CustomStatistic value, global::ProtoBuf.ProtoWriter dest) {
            if (((object)value).GetType() != typeof(global::TorneVik.Common.CustomStatistic)) {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.CustomStatistic), ((object)value).GetType());
            }
            string value2 = value.Name;
            // A null Name is left out rather than written as an empty string.
            if (value2 != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(value2, dest);
            }
            int value3 = value.Value;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(value3, dest);
            global::TorneVik.Common.AggregationMethod aggregationMethod = value.AggregationMethod;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            // AggregationMethod is mapped to fixed wire numbers: Add 0, Min 1, Max 2,
            // Set 3. The read switch must use the same numbers.
            switch (aggregationMethod) {
                case global::TorneVik.Common.AggregationMethod.Add: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                }
                case global::TorneVik.Common.AggregationMethod.Min: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                }
                case global::TorneVik.Common.AggregationMethod.Max: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                }
                case global::TorneVik.Common.AggregationMethod.Set: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                    break;
                }
                default: {
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, aggregationMethod);
                    break;
                }
            }
            global::TorneVik.Common.Condition condition = value.Condition;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
            // Condition is mapped to fixed wire numbers: GameOver 0, GameComplete 1, Win 2,
            // TurnOver 3. This same table appears in the standalone Condition Write and Read, so
            // all four places have to change together.
            switch (condition) {
                case global::TorneVik.Common.Condition.GameOver: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                }
                case global::TorneVik.Common.Condition.GameComplete: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                }
                case global::TorneVik.Common.Condition.Win: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                }
                case global::TorneVik.Common.Condition.TurnOver: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                    break;
                }
                default: {
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, condition);
                    break;
                }
            }
        }
        /// <summary>
        /// Reads a CustomStatistic, mapping fields 3 and 4 back through the tables used by Write
        /// and throwing on numbers outside 0 to 3. Unknown fields are skipped, and an empty message
        /// gives a default object.
        /// </summary>
        private static global::TorneVik.Common.CustomStatistic Read(global::TorneVik.Common.CustomStatistic instance, global::ProtoBuf.ProtoReader reader) {
            // These locals are working slots only: each store below follows a switch case that
            // assigns them, so a missing field 3 or 4 leaves the property as it was rather than
            // setting these defaults.
            global::TorneVik.Common.AggregationMethod aggregationMethod = default(global::TorneVik.Common.AggregationMethod);
            global::TorneVik.Common.Condition condition = default(global::TorneVik.Common.Condition);
            int num;
            while ((num = reader.ReadFieldHeader()) > 0) {
                string value;
                int value2;
                if (num == 1) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.CustomStatistic();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadString();
                    if (value != null) {
                        instance.Name = value;
                    }
                } else if (num == 2) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.CustomStatistic();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value2 = reader.ReadInt32();
                    instance.Value = value2;
                } else if (num == 3) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.CustomStatistic();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value2 = reader.ReadInt32();
                    // Example: wire value 2 becomes Max, while 4 goes to ThrowEnumException
                    // instead of producing an undefined AggregationMethod.
                    switch (value2) {
                        case 0: {
                            aggregationMethod = global::TorneVik.Common.AggregationMethod.Add;
                            break;
                        }
                        case 1: {
                            aggregationMethod = global::TorneVik.Common.AggregationMethod.Min;
                            break;
                        }
                        case 2: {
                            aggregationMethod = global::TorneVik.Common.AggregationMethod.Max;
                            break;
                        }
                        case 3: {
                            aggregationMethod = global::TorneVik.Common.AggregationMethod.Set;
                            break;
                        }
                        default: {
                            reader.ThrowEnumException(typeof(global::TorneVik.Common.AggregationMethod), value2);
                            break;
                        }
                    }
                    instance.AggregationMethod = aggregationMethod;
                } else if (num == 4) {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.CustomStatistic();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value2 = reader.ReadInt32();
                    // Wire value 3 becomes TurnOver; these numbers must match both the Write table
                    // above and the standalone Condition serializer.
                    switch (value2) {
                        case 0: {
                            condition = global::TorneVik.Common.Condition.GameOver;
                            break;
                        }
                        case 1: {
                            condition = global::TorneVik.Common.Condition.GameComplete;
                            break;
                        }
                        case 2: {
                            condition = global::TorneVik.Common.Condition.Win;
                            break;
                        }
                        case 3: {
                            condition = global::TorneVik.Common.Condition.TurnOver;
                            break;
                        }
                        default: {
                            reader.ThrowEnumException(typeof(global::TorneVik.Common.Condition), value2);
                            break;
                        }
                    }
                    instance.Condition = condition;
                } else {
                    if (instance == null) {
                        instance = new global::TorneVik.Common.CustomStatistic();
                        global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    reader.SkipField();
                }
            }
            // Reached only for a message with no fields; the statistic then keeps whatever values
            // its constructor gives it.
            if (instance == null) {
                instance = new global::TorneVik.Common.CustomStatistic();
                global::ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }
        /// <summary>
        /// Writes a Condition on its own as field 1, using the same 0-to-3 table as the Condition
        /// field inside CustomStatistic, unlike the raw casts used for GameMode, GameOutcome and
        /// GameStatus.
        /// </summary>
        private static void Write(global::TorneVik.Common.Condition value, global::ProtoBuf.ProtoWriter dest) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            switch (value) {
                case global::TorneVik.Common.Condition.GameOver: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                }
                case global::TorneVik.Common.Condition.GameComplete: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                }
                case global::TorneVik.Common.Condition.Win: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                }
                case global::TorneVik.Common.Condition.TurnOver: {
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                    break;
                }
                default: {
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
                    break;
                }
            }
        }
        /// <summary>
        /// Reads a bare Condition value with the same table. The value argument is ignored, and any
        /// number outside 0 to 3 goes to ThrowEnumException, so result is returned only after a
        /// case has matched.
        /// </summary>
        private static global::TorneVik.Common.Condition Read(global::TorneVik.Common.Condition value, global::ProtoBuf.ProtoReader source) {
            global::TorneVik.Common.Condition result = default(global::TorneVik.Common.Condition);
            int num = source.ReadInt32();
            switch (num) {
                case 0: {
                    result = global::TorneVik.Common.Condition.GameOver;
                    break;
                }
                case 1: {
                    result = global::TorneVik.Common.Condition.GameComplete;
                    break;
                }
                case 2: {
                    result = global::TorneVik.Common.Condition.Win;
                    break;
                }
                case 3: {
                    result = global::TorneVik.Common.Condition.TurnOver;
                    break;
                }
                default: {
                    source.ThrowEnumException(typeof(global::TorneVik.Common.Condition), num);
                    break;
                }
            }
            return result;
        }
    }
}
