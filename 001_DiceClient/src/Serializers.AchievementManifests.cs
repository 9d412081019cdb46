/*
 * Converts achievement-related responses and their Response<T> envelopes to and from the protobuf
 * wire format through paired static Write and Read overloads on the serializer type model. Write
 * emits fields in ascending number order, skips null members, and wraps each nested object as a
 * length-delimited sub-item whose StartSubItem/EndSubItem tokens must be closed in the same order
 * they were opened. Read loops over field headers until the enclosing sub-item ends, creates the
 * target object lazily, merges nested messages and lists into whatever the target already holds,
 * and skips unrecognised fields. The envelope layout is the same for every payload: error as field
 * 1, success flag as 2, trace as 3, payload as 101.
 */
namespace Dice.Client {
  using System;
  

  
  public sealed partial class Serializers : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Writes the three optional members of an achievement response: the scope-keyed achievement
    /// map as field 1, user achievements as field 2 and the daily reward as field 3; any member
    /// that is null produces no bytes at all.
    /// </summary>
    private static void Write(TorneVik.Common.AchievementGetResponse value, ProtoBuf.ProtoWriter writer) {
      // Only the exact type is accepted; a derived instance throws instead of being silently
      // written as its base, which would drop the subclass's own members.
      if ((object)((object)value).GetType() != (object)typeof(TorneVik.Common.AchievementGetResponse)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.AchievementGetResponse), ((object)value).GetType());
      System.Collections.Generic.Dictionary<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>> achievements = value.Achievements;
      System.Collections.Generic.Dictionary<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>> map = achievements;
      // A null map writes nothing, so a reader cannot tell a null map from an empty one; both
      // arrive as zero field-1 records.
      if (map == null) { }
      else {
        // Every dictionary entry becomes its own repeated field-1 record holding a nested
        // key/value message, so a map with three scopes produces three field-1 sub-items and its
        // inner type dictionaries are written by the key-value overload.
        foreach (var entry in map) {
          ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
          Write(entry, writer);
          ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
      }
      // User achievements go out as a nested message under field 2, only when present.
      TorneVik.Common.UserAchievementsV4Dto userAchievements = value.UserAchievements;
      if ((object)userAchievements == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(userAchievements, writer);
        Write(userAchievements, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
      // The daily reward is nested under field 3 using the same null-skip pattern.
      TorneVik.Common.DailyAchievementReward dailyReward = value.DailyAchievementReward;
      if ((object)dailyReward == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(dailyReward, writer);
        Write(dailyReward, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
    }
    
    /// <summary>
    /// Reads into the supplied instance when one is given, so fields absent from the stream keep
    /// their current values; a null value is replaced by a new instance the first time any field or
    /// the end of input is reached.
    /// </summary>
    private static TorneVik.Common.AchievementGetResponse Read(TorneVik.Common.AchievementGetResponse value, ProtoBuf.ProtoReader reader) {
      int field;
      // ReadFieldHeader returns zero when the current sub-item or stream is exhausted, which is
      // the only normal exit from this loop.
      while ((field = reader.ReadFieldHeader()) > 0) {
        if (field == 1) {
          // The new instance is registered with the reader before any of its members are filled.
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementGetResponse()), reader);
          // The original reference is kept so that the property is only reassigned when a new
          // dictionary had to be created below.
          System.Collections.Generic.Dictionary<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>> achievements = value.Achievements, original = achievements;
          // Consecutive field-1 records are consumed in one pass; TryReadFieldHeader only advances
          // when the next header is field 1 again, otherwise it leaves that header for the outer
          // loop.
          do {
            // Entries go through ICollection.Add, which on a Dictionary throws when a scope key
            // already exists, so a stream repeating a scope, or one merged into an instance
            // already holding that scope, fails instead of overwriting.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
            ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>>>)(achievements ?? (achievements = new System.Collections.Generic.Dictionary<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>>()))).Add(Read(default(System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>>), reader));
            ProtoBuf.ProtoReader.EndSubItem(token, reader);
          } while (field == 1 && reader.TryReadFieldHeader(1));
          // When the existing dictionary was used it has already been filled in place, so no
          // assignment is needed.
          if ((object)original != (object)achievements) value.Achievements = achievements;
        } else if (field == 2) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementGetResponse()), reader);
          // The current user achievements are passed in so a second field-2 record merges into the
          // first rather than replacing it.
          TorneVik.Common.UserAchievementsV4Dto existing = value.UserAchievements;
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
          TorneVik.Common.UserAchievementsV4Dto read = Read(existing, reader);
          ProtoBuf.ProtoReader.EndSubItem(token, reader);
          TorneVik.Common.UserAchievementsV4Dto userAchievements = read;
          // A null result leaves the property unchanged.
          if ((object)userAchievements != null) value.UserAchievements = userAchievements;
        } else if (field == 3) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementGetResponse()), reader);
          // The daily reward merges the same way: the existing object is read into, not discarded.
          TorneVik.Common.DailyAchievementReward existing = value.DailyAchievementReward;
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
          TorneVik.Common.DailyAchievementReward read = Read(existing, reader);
          ProtoBuf.ProtoReader.EndSubItem(token, reader);
          TorneVik.Common.DailyAchievementReward dailyReward = read;
          if ((object)dailyReward != null) value.DailyAchievementReward = (TorneVik.Common.DailyAchievementReward)dailyReward;
        } else {
          // Unknown field numbers are skipped, but the instance is still created, so a message
          // containing only unknown fields still yields an object.
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementGetResponse()), reader);
          reader.SkipField();
        }
      }
      // An empty message with no fields at all also returns a new instance; this method never
      // returns null.
      if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementGetResponse()), reader);
      return value;
    }
    
    /// <summary>
    /// Writes the envelope around an achievement response, reading the shared members through the
    /// non-generic Response base and the payload through the generic Data property.
    /// </summary>
    private static void Write(TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse> value, ProtoBuf.ProtoWriter writer) {
      if ((object)((object)value).GetType() != (object)typeof(TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>), ((object)value).GetType());
      TorneVik.Common.Error error = ((TorneVik.Common.Response)value).Error;
      if ((object)error == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(error, writer);
        Write(error, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
      // The success flag is written unconditionally, even when false, unlike every other member
      // here which is omitted when null.
      bool isSuccess = ((TorneVik.Common.Response)value).IsSuccess;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteBoolean(isSuccess, writer);
      // A null trace is skipped, while an empty string is written as a zero-length field and reads
      // back as empty rather than null.
      string trace = ((TorneVik.Common.Response)value).Trace;
      if (trace == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
        ProtoBuf.ProtoWriter.WriteString(trace, writer);
      }
      // The payload uses field 101, leaving the low numbers to the shared envelope members.
      TorneVik.Common.AchievementGetResponse data = value.Data;
      if ((object)data == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(data, writer);
        Write(data, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
    }
    
    /// <summary>
    /// Reads an envelope field by field; repeated records of the same number overwrite the flag and
    /// trace but merge into the nested error and payload.
    /// </summary>
    private static TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse> Read(TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse> value, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0) {
        if (field == 1) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>()), reader);
          // The existing error object is handed to its reader so repeated field-1 records
          // accumulate into one error.
          TorneVik.Common.Error existing = ((TorneVik.Common.Response)value).Error;
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
          TorneVik.Common.Error read = Read(existing, reader);
          ProtoBuf.ProtoReader.EndSubItem(token, reader);
          TorneVik.Common.Error error = read;
          if ((object)error != null) ((TorneVik.Common.Response)value).Error = (TorneVik.Common.Error)error;
        } else if (field == 2) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>()), reader);
          // The last field-2 record wins; if none is present IsSuccess keeps whatever the instance
          // already held.
          bool isSuccess = reader.ReadBoolean();
          ((TorneVik.Common.Response)value).IsSuccess = isSuccess;
        } else if (field == 3) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>()), reader);
          string trace = reader.ReadString();
          // Null is never assigned, so a present trace always replaces the previous one and an
          // absent one leaves it untouched.
          if ((object)trace != null) ((TorneVik.Common.Response)value).Trace = trace;
        } else if (field == 101) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>()), reader);
          // The payload is merged into any Data already present, which is how a caller-supplied
          // envelope is updated rather than rebuilt.
          TorneVik.Common.AchievementGetResponse existing = value.Data;
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
          TorneVik.Common.AchievementGetResponse read = Read(existing, reader);
          ProtoBuf.ProtoReader.EndSubItem(token, reader);
          TorneVik.Common.AchievementGetResponse data = read;
          if ((object)data != null) value.Data = (TorneVik.Common.AchievementGetResponse)data;
        } else {
          // Skipping keeps the reader aligned past fields this layout does not know.
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>()), reader);
          reader.SkipField();
        }
      }
      // Guarantees a non-null envelope even for zero-length input.
      if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementGetResponse>()), reader);
      return value;
    }
    /// <summary>
    /// Writes the enum under field 1 with explicit wire values: Increment=0, Set=1. Any other
    /// value, such as a cast integer, throws instead of being sent.
    /// </summary>
    private static void Write(TorneVik.Common.AchievementIncrementMode value, ProtoBuf.ProtoWriter writer) {
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      switch (value) {
        case TorneVik.Common.AchievementIncrementMode.Increment: ProtoBuf.ProtoWriter.WriteInt32((int)0, writer); break;
        case TorneVik.Common.AchievementIncrementMode.Set: ProtoBuf.ProtoWriter.WriteInt32((int)1, writer); break;
        default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, (object)value); break;
      }
    }
    
    /// <summary>
    /// The value argument is not used; a single varint is read directly with no field-header loop,
    /// so the caller must already be positioned on the value. Wire value 0 maps to Increment and 1
    /// to Set; any other number, such as 2, throws.
    /// </summary>
    private static TorneVik.Common.AchievementIncrementMode Read(TorneVik.Common.AchievementIncrementMode value, ProtoBuf.ProtoReader reader) {
      TorneVik.Common.AchievementIncrementMode result = default(TorneVik.Common.AchievementIncrementMode);
      int wireValue = reader.ReadInt32();
      switch (wireValue) {
        case (int)0: result = TorneVik.Common.AchievementIncrementMode.Increment; break;
        case (int)1: result = TorneVik.Common.AchievementIncrementMode.Set; break;
        default: reader.ThrowEnumException(typeof(TorneVik.Common.AchievementIncrementMode), wireValue); break;
      }
      // Reached only for the two known wire values, since the default branch throws.
      return result;
    }
    
    /// <summary>
    /// Writes a manifest whose only member is the achievement list, each element as its own
    /// repeated field-1 sub-item.
    /// </summary>
    private static void Write(TorneVik.Common.AchievementManifestResponse value, ProtoBuf.ProtoWriter writer) {
      if ((object)((object)value).GetType() != (object)typeof(TorneVik.Common.AchievementManifestResponse)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.AchievementManifestResponse), ((object)value).GetType());
      System.Collections.Generic.List<TorneVik.Common.Achievement> achievements = value.Achievements;
      System.Collections.Generic.List<TorneVik.Common.Achievement> list = achievements;
      // A null list is written the same as an empty one: no field-1 records.
      if (list == null) { }
      else {
        // The count is taken once before the loop, so the list must not be changed while it is
        // being written.
        for (int index = 0, count = list.Count; index < count; index++) {
          TorneVik.Common.Achievement item = list[index];
          ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
          Write(item, writer);
          ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
      }
    }
    
    /// <summary>
    /// Reads a manifest, appending achievements to any list the instance already has; reading three
    /// achievements into an instance holding two leaves five.
    /// </summary>
    private static TorneVik.Common.AchievementManifestResponse Read(TorneVik.Common.AchievementManifestResponse value, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0) {
        if (field == 1) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponse()), reader);
          // The list is created only if the instance had none, and assigned back only in that
          // case.
          System.Collections.Generic.List<TorneVik.Common.Achievement> achievements = value.Achievements, original = achievements;
          do {
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
            (achievements ?? (achievements = new System.Collections.Generic.List<TorneVik.Common.Achievement>())).Add(Read((TorneVik.Common.Achievement)null, reader));
            ProtoBuf.ProtoReader.EndSubItem(token, reader);
          } while (field == 1 && reader.TryReadFieldHeader(field));
          if ((object)original != (object)achievements) value.Achievements = achievements;
        } else {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponse()), reader);
          reader.SkipField();
        }
      }
      // A manifest with no fields still yields an instance whose list stays as it was.
      if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponse()), reader);
      return value;
    }
    
    /// <summary>
    /// Envelope writer for the manifest payload, same field layout as the achievement response
    /// envelope.
    /// </summary>
    private static void Write(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse> value, ProtoBuf.ProtoWriter writer) {
      if ((object)((object)value).GetType() != (object)typeof(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>), ((object)value).GetType());
      TorneVik.Common.Error error = ((TorneVik.Common.Response)value).Error;
      if ((object)error == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(error, writer);
        Write(error, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
      // The flag is always emitted so a false result is explicit on the wire.
      bool isSuccess = ((TorneVik.Common.Response)value).IsSuccess;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteBoolean(isSuccess, writer);
      string trace = ((TorneVik.Common.Response)value).Trace;
      if (trace == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
        ProtoBuf.ProtoWriter.WriteString(trace, writer);
      }
      // A null manifest omits field 101 entirely; the reader then leaves Data as it was.
      TorneVik.Common.AchievementManifestResponse data = value.Data;
      if ((object)data == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(data, writer);
        Write(data, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
    }
    
    /// <summary>
    /// Envelope reader for the manifest; each nested member is merged into the value already held.
    /// </summary>
    private static TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse> Read(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse> value, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0) {
        if (field == 1) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>()), reader);
          TorneVik.Common.Error existing = ((TorneVik.Common.Response)value).Error;
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
          TorneVik.Common.Error read = Read(existing, reader);
          ProtoBuf.ProtoReader.EndSubItem(token, reader);
          TorneVik.Common.Error error = read;
          if ((object)error != null) ((TorneVik.Common.Response)value).Error = (TorneVik.Common.Error)error;
        } else if (field == 2) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>()), reader);
          // Any later field-2 record overwrites an earlier one.
          bool isSuccess = reader.ReadBoolean();
          ((TorneVik.Common.Response)value).IsSuccess = isSuccess;
        } else if (field == 3) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>()), reader);
          string trace = reader.ReadString();
          if ((object)trace != null) ((TorneVik.Common.Response)value).Trace = trace;
        } else if (field == 101) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>()), reader);
          // Passing the existing manifest means its achievement list is appended to, per the
          // manifest reader's merge rule.
          TorneVik.Common.AchievementManifestResponse existing = value.Data;
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
          TorneVik.Common.AchievementManifestResponse read = Read(existing, reader);
          ProtoBuf.ProtoReader.EndSubItem(token, reader);
          TorneVik.Common.AchievementManifestResponse data = read;
          if ((object)data != null) value.Data = (TorneVik.Common.AchievementManifestResponse)data;
        } else {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>()), reader);
          reader.SkipField();
        }
      }
      // Like the other readers, never returns null.
      if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponse>()), reader);
      return value;
    }
    
    /// <summary>
    /// Writes the second manifest layout: achievement DTOs as repeated field 1, followed by an
    /// optional version string as field 2.
    /// </summary>
    private static void Write(TorneVik.Common.AchievementManifestResponseV2 value, ProtoBuf.ProtoWriter writer) {
      if ((object)((object)value).GetType() != (object)typeof(TorneVik.Common.AchievementManifestResponseV2)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.AchievementManifestResponseV2), ((object)value).GetType());
      System.Collections.Generic.List<TorneVik.Common.AchievementDto> achievements = value.Achievements;
      System.Collections.Generic.List<TorneVik.Common.AchievementDto> list = achievements;
      if (list == null) { }
      else {
        // Count is fixed at loop entry; DTOs are written in list order, which the reader preserves
        // by appending.
        for (int index = 0, count = list.Count; index < count; index++) {
          TorneVik.Common.AchievementDto item = list[index];
          ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
          ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
          Write(item, writer);
          ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
      }
      // A null version is omitted; an empty string is still written as field 2.
      string version = value.Version;
      if (version == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
        ProtoBuf.ProtoWriter.WriteString(version, writer);
      }
    }
    
    /// <summary>
    /// Reads the second manifest layout, appending DTOs and keeping the last version string seen.
    /// </summary>
    private static TorneVik.Common.AchievementManifestResponseV2 Read(TorneVik.Common.AchievementManifestResponseV2 value, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0) {
        if (field == 1) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponseV2()), reader);
          // The original reference decides whether the property must be reassigned after the loop.
          System.Collections.Generic.List<TorneVik.Common.AchievementDto> achievements = value.Achievements, original = achievements;
          do {
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
            (achievements ?? (achievements = new System.Collections.Generic.List<TorneVik.Common.AchievementDto>())).Add(Read((TorneVik.Common.AchievementDto)null, reader));
            ProtoBuf.ProtoReader.EndSubItem(token, reader);
          } while (field == 1 && reader.TryReadFieldHeader(1));
          if ((object)original != (object)achievements) value.Achievements = achievements;
        } else if (field == 2) {
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponseV2()), reader);
          // A later field-2 record replaces an earlier version value.
          string version = reader.ReadString();
          if ((object)version != null) value.Version = version;
        } else {
          // Unrecognised fields are skipped after ensuring the instance exists.
          if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponseV2()), reader);
          reader.SkipField();
        }
      }
      // Zero-length input still returns a new, empty manifest.
      if ((object)value == null) ProtoBuf.ProtoReader.NoteObject((object)(value = new TorneVik.Common.AchievementManifestResponseV2()), reader);
      return value;
    }
    
    /// <summary>
    /// Envelope writer for the second manifest layout, with the same error, flag, trace and
    /// field-101 payload order as the other envelopes.
    /// </summary>
    private static void Write(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponseV2> value, ProtoBuf.ProtoWriter writer) {
      if ((object)((object)value).GetType() != (object)typeof(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponseV2>)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<TorneVik.Common.AchievementManifestResponseV2>), ((object)value).GetType());
      TorneVik.Common.Error error = ((TorneVik.Common.Response)value).Error;
      if ((object)error == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(error, writer);
        Write(error, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
      // Written even when false, so the field is always present in this envelope.
      bool isSuccess = ((TorneVik.Common.Response)value).IsSuccess;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteBoolean(isSuccess, writer);
      // Trace is optional; only a non-null string produces field 3.
      string trace = ((TorneVik.Common.Response)value).Trace;
      if (trace == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
        ProtoBuf.ProtoWriter.WriteString(trace, writer);
      }
      // The payload is nested under field 101 and serialized by the second manifest writer above.
      TorneVik.Common.AchievementManifestResponseV2 data = value.Data;
      if ((object)data == null) { }
      else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, writer);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(data, writer);
        Write(data, writer);
        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
    }
  }
}
