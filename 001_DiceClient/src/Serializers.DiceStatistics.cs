/*
 * Converts several dice statistics and request types to and from the protocol buffers wire format
 * through protobuf-net's ProtoReader and ProtoWriter, as one part of the partial Serializers type
 * model. Most Read overloads loop over field headers until the reader reports the end of the
 * current message, dispatching on the tag number, and each Write emits its fields in ascending tag
 * order with their wire types. Nested messages and dictionary entries are bracketed by
 * StartSubItem and EndSubItem tokens, and readers pass the existing nested value down so incoming
 * data merges into objects already present. The overloads call one another by type, so reading a
 * Response that wraps a DicePvPStatisticsDocument descends into its roll-category documents and
 * their entries.
 */
#pragma warning disable 1591
namespace Dice.Client {
  public sealed partial class Serializers : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Builds or fills a DicePvPStatisticsDocument from the current message. A null instance means
    /// a new object is made on the first field seen, while a non-null instance is updated in place.
    /// Tags 1 to 20 map to properties, and scalar fields overwrite whatever value the instance
    /// held, so a repeated tag keeps its last value.
    /// </summary>
    static TorneVik.Dice.Common.DicePvPStatisticsDocument Read(TorneVik.Dice.Common.DicePvPStatisticsDocument instance, ProtoBuf.ProtoReader source) {
      int fieldNumber;
      // ReadFieldHeader returns zero at the end of the message or sub-item, which ends the loop.
      // Each positive result is the tag of the next field, so fields may arrive in any order.
      while ((fieldNumber = source.ReadFieldHeader()) > 0)
        switch (fieldNumber) {
          case 1:
            // The object is created inside each case rather than once up front, so a
            // caller-supplied instance is reused. NoteObject registers the new object with the
            // reader before any of its fields are set.
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // RivalsSince is decoded by BclHelpers, matching the DateTime encoding that the
            // writers in this model use.
            instance.RivalsSince = ProtoBuf.BclHelpers.ReadDateTime(source);
            break;
          case 2:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // Counters in tags 2 to 15 are plain Int32 varints, each assigned directly with no
            // range check or summing. For example, a stream carrying Wins twice, first 3 and then
            // 5, leaves Wins at 5.
            instance.Wins = (int)source.ReadInt32();
            break;
          case 3:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.Losses = (int)source.ReadInt32();
            break;
          case 4:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.Forfeits = (int)source.ReadInt32();
            break;
          case 5:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.Ties = (int)source.ReadInt32();
            break;
          case 6:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.TotalPlayed = (int)source.ReadInt32();
            break;
          case 7:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.HighScore = (int)source.ReadInt32();
            break;
          case 8:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.LowScore = (int)source.ReadInt32();
            break;
          case 9:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.TotalScore = (int)source.ReadInt32();
            break;
          case 10:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.WinLossStreak = (int)source.ReadInt32();
            break;
          case 11:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.OpponentHighScore = (int)source.ReadInt32();
            break;
          case 12:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.OpponentLowScore = (int)source.ReadInt32();
            break;
          case 13:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.OpponentTotalScore = (int)source.ReadInt32();
            break;
          case 14:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.OpponentForfeits = (int)source.ReadInt32();
            break;
          case 15:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.HighCombinedScore = (int)source.ReadInt32();
            break;
          case 16:
            {
              if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              // The current CloseGames value is handed to the nested Read so that Read can merge
              // the incoming fields into it.
              global::TorneVik.Common.CloseGamesStatDto value = instance.CloseGames;
              // StartSubItem confines the reader to the length-prefixed nested message, and
              // EndSubItem returns it to the outer message. The two must pair exactly, or the
              // outer loop resumes at the wrong position.
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              // Only a non-null result replaces the property, so a null result leaves the existing
              // CloseGames in place.
              if(tmp != null) instance.CloseGames = tmp;
              break;
            }
          case 17:
            {
              if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              global::TorneVik.Common.ClosestGameStatDto value = instance.ClosestGame;
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              if(tmp != null) instance.ClosestGame = tmp;
              break;
            }
          case 18:
            {
              if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              global::TorneVik.Common.BiggestBlowoutStatDto value = instance.BiggestBlowout;
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              if(tmp != null) instance.BiggestBlowout = tmp;
              break;
            }
          case 19:
            {
              if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              // Tags 19 and 20 use the same RollCategoriesDocument reader, filling RollCategories
              // and OpponentRollCategories respectively. Each is merged into the object already on
              // its property.
              global::TorneVik.Dice.Common.RollCategoriesDocument value = instance.RollCategories;
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              if(tmp != null) instance.RollCategories = tmp;
              break;
            }
          case 20:
            {
              if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              global::TorneVik.Dice.Common.RollCategoriesDocument value = instance.OpponentRollCategories;
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              if(tmp != null) instance.OpponentRollCategories = tmp;
              break;
            }
          // SkipField uses the wire type from the header to find the end of an unknown field, so
          // data carrying extra tags still loads. Even an unknown field causes the instance to be
          // created.
          default:
            if(instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            source.SkipField();
            break;
        }
      // An empty message arrives here with no fields read, so a null instance is replaced by a
      // fresh object. As a result, this Read never returns null.
      if (instance == null) { instance = new TorneVik.Dice.Common.DicePvPStatisticsDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
      return instance;
    }
    /// <summary>
    /// Writes a Response wrapper with the error, success flag, trace and data as tags 1, 2, 3 and
    /// 101, omitting null references.
    /// </summary>
    static void Write(TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument> instance, ProtoBuf.ProtoWriter dest) {
      // Only the exact closed generic type is accepted. An instance of a derived class throws
      // through ThrowUnexpectedSubtype before anything is written.
      if(instance.GetType() != typeof(TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>), instance.GetType());
      // Error, IsSuccess and Trace are reached through the non-generic Response type, while Data
      // is read from the generic instance.
      var tmp = ((TorneVik.Common.Response)instance).Error;
      if(tmp != null) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
        // The Error object is passed to StartSubItem and written between the token pair, as a
        // length-prefixed nested message, by the Error overload of Write.
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(tmp, dest);
        Write(tmp, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      // IsSuccess is always written, even when false, unlike the reference-typed fields around it.
      var tmp2 = ((TorneVik.Common.Response)instance).IsSuccess;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteBoolean(tmp2, dest);
      var tmp3 = ((TorneVik.Common.Response)instance).Trace;
      if(tmp3 != null) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
        ProtoBuf.ProtoWriter.WriteString(tmp3, dest);
      }
      var tmp4 = instance.Data;
      if(tmp4 != null) {
        // Data goes under tag 101, the number the Read overload below matches. Changing that
        // number on only one side would send the document into the reader's skipped default
        // branch.
        ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, dest);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(tmp4, dest);
        Write(tmp4, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
    }
    /// <summary>
    /// Reads a Response wrapper, merging into the given instance when one is supplied. As with the
    /// other class readers, an empty message still yields a new, non-null object.
    /// </summary>
    static TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument> Read(TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument> instance, ProtoBuf.ProtoReader source) {
      int fieldNumber;
      while ((fieldNumber = source.ReadFieldHeader()) > 0)
        switch (fieldNumber) {
          case 1:
            {
              if(instance == null) { instance = new TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              // The existing Error, reached through the non-generic type, is passed down so that a
              // nested Error merges into it.
              global::TorneVik.Common.Error value = ((TorneVik.Common.Response)instance).Error;
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              if(tmp != null) ((TorneVik.Common.Response)instance).Error = tmp;
              break;
            }
          case 2:
            // IsSuccess is a varint boolean, and a repeated tag 2 simply overwrites the earlier
            // value.
            if(instance == null) { instance = new TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            ((TorneVik.Common.Response)instance).IsSuccess = source.ReadBoolean();
            break;
          case 3:
            if(instance == null) { instance = new TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // A null string from ReadString is ignored, so an existing Trace is kept.
            var tmp2 = source.ReadString();
            if(tmp2 != null) ((TorneVik.Common.Response)instance).Trace = tmp2;
            break;
          case 101:
            {
              if(instance == null) { instance = new TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              // Data merges into any existing statistics document through the
              // DicePvPStatisticsDocument Read above. Because that Read never returns null, the
              // assignment below always runs for this tag.
              global::TorneVik.Dice.Common.DicePvPStatisticsDocument value = instance.Data;
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
              var tmpValue = Read(value, source);
              ProtoBuf.ProtoReader.EndSubItem(token, source);
              var tmp = tmpValue;
              if(tmp != null) instance.Data = tmp;
              break;
            }
          default:
            if(instance == null) { instance = new TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            source.SkipField();
            break;
        }
      if (instance == null) { instance = new TorneVik.Common.Response<TorneVik.Dice.Common.DicePvPStatisticsDocument>(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
      return instance;
    }
    /// <summary>
    /// Writes a RollCategoriesDocument: the total as an Int64 varint in tag 1, the creation date
    /// through BclHelpers as a length-delimited tag 2, then one tag-3 entry per Statistics pair.
    /// </summary>
    static void Write(TorneVik.Dice.Common.RollCategoriesDocument instance, ProtoBuf.ProtoWriter dest) {
      if(instance.GetType() != typeof(TorneVik.Dice.Common.RollCategoriesDocument)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Dice.Common.RollCategoriesDocument), instance.GetType());
      // TotalPlayed and CreationDate are written unconditionally, so zero counts and default dates
      // still appear on the wire.
      var tmp = instance.TotalPlayed;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt64(tmp, dest);
      var tmp2 = instance.CreationDate;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
      ProtoBuf.BclHelpers.WriteDateTime(tmp2, dest);
      var tmp3 = instance.Statistics;
      // A null Statistics writes no tag 3 at all, and so does an empty dictionary, so a reader
      // cannot tell the two apart. With no tag 3, Read leaves the instance's own Statistics as it
      // was.
      if(tmp3 != null)
      foreach(var tmp4 in ((System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat>)tmp3)) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
        // Each pair becomes its own length-prefixed message, written by the KeyValuePair overload.
        // No object is given to StartSubItem for the pair.
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, dest);
        Write(tmp4, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
    }
    /// <summary>
    /// Reads a RollCategoriesDocument with the same lazy-creation and skip rules as the statistics
    /// reader, adding dictionary merging for tag 3.
    /// </summary>
    static TorneVik.Dice.Common.RollCategoriesDocument Read(TorneVik.Dice.Common.RollCategoriesDocument instance, ProtoBuf.ProtoReader source) {
      int fieldNumber;
      while ((fieldNumber = source.ReadFieldHeader()) > 0)
        switch (fieldNumber) {
          case 1:
            if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoriesDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.TotalPlayed = source.ReadInt64();
            break;
          case 2:
            if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoriesDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.CreationDate = ProtoBuf.BclHelpers.ReadDateTime(source);
            break;
          case 3:
            {
              if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoriesDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
              // Entries are added to the existing Statistics dictionary when there is one. A new
              // dictionary is made only when the property is null.
              System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat> oldval = instance.Statistics;
              System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat> newval = (System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat>)oldval;
              if (newval == null) {
                newval = new System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat>();
              }
              // The first entry's tag is kept so the loop can keep reading entries while the next
              // header repeats that same tag.
              int field = source.FieldNumber;
              // The outer loop has already consumed the first entry's header, which is why this is
              // a do-while. TryReadFieldHeader then consumes another header only if it matches,
              // leaving any other header for the outer loop.
              do {
                System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat> newItem6;
                // Each entry starts from a default pair, with a null key and null stat, which is
                // handed to the KeyValuePair Read as its starting value.
                global::System.Collections.Generic.KeyValuePair<string, TorneVik.Dice.Common.RollCategoryStat> tmpValue6 = default(global::System.Collections.Generic.KeyValuePair<string, TorneVik.Dice.Common.RollCategoryStat>);
                global::System.Collections.Generic.KeyValuePair<string, TorneVik.Dice.Common.RollCategoryStat> emptyKVP = tmpValue6;
                ProtoBuf.SubItemToken serInfo6 = ProtoBuf.ProtoReader.StartSubItem(source);
                var value = Read(emptyKVP, source);
                ProtoBuf.ProtoReader.EndSubItem(serInfo6, source);
                // Adding through ICollection calls Dictionary's Add, so a key that is already
                // present throws ArgumentException instead of replacing the stored stat.
                newItem6 = newval;
                ((System.Collections.Generic.ICollection<global::System.Collections.Generic.KeyValuePair<string, TorneVik.Dice.Common.RollCategoryStat>>)newItem6).Add(value);
              } while (source.TryReadFieldHeader(field));
              // If entries went into the existing dictionary, newval equals oldval and is set to
              // null so the setter is skipped; only a newly created dictionary is assigned.
              // Example: Statistics is null and three entries arrive, so a new three-entry
              // dictionary is set. If Statistics already holds two keys and one new entry arrives,
              // the same dictionary ends with three keys and no assignment happens.
              newval = (object)newval == (object)oldval ? null : newval;
              if(newval != null) instance.Statistics = (System.Collections.Generic.Dictionary<string, TorneVik.Dice.Common.RollCategoryStat>)newval;
              break;
            }
          default:
            if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoriesDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            source.SkipField();
            break;
        }
      if (instance == null) { instance = new TorneVik.Dice.Common.RollCategoriesDocument(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
      return instance;
    }
    /// <summary>
    /// Writes both RollCategoryStat counters as Int64 varints in tags 1 and 2, always, even when
    /// they are zero.
    /// </summary>
    static void Write(TorneVik.Dice.Common.RollCategoryStat instance, ProtoBuf.ProtoWriter dest) {
      if(instance.GetType() != typeof(TorneVik.Dice.Common.RollCategoryStat)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Dice.Common.RollCategoryStat), instance.GetType());
      var tmp = instance.TimesPlayed;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt64(tmp, dest);
      var tmp2 = instance.TotalPoints;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt64(tmp2, dest);
    }
    /// <summary>
    /// Reads the two counters back, each overwriting its previous value, and returns a fresh stat
    /// when the message is empty.
    /// </summary>
    static TorneVik.Dice.Common.RollCategoryStat Read(TorneVik.Dice.Common.RollCategoryStat instance, ProtoBuf.ProtoReader source) {
      int fieldNumber;
      while ((fieldNumber = source.ReadFieldHeader()) > 0)
        switch (fieldNumber) {
          case 1:
            if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoryStat(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.TimesPlayed = source.ReadInt64();
            break;
          case 2:
            if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoryStat(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.TotalPoints = source.ReadInt64();
            break;
          default:
            if(instance == null) { instance = new TorneVik.Dice.Common.RollCategoryStat(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            source.SkipField();
            break;
        }
      if (instance == null) { instance = new TorneVik.Dice.Common.RollCategoryStat(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
      return instance;
    }
    /// <summary>
    /// Writes the request's CommodityKey under tag 101 as a length-prefixed string, leaving it out
    /// entirely when it is null.
    /// </summary>
    static void Write(TorneVik.Dice.Common.DiceEquipVanityItemRequest instance, ProtoBuf.ProtoWriter dest) {
      if(instance.GetType() != typeof(TorneVik.Dice.Common.DiceEquipVanityItemRequest)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TorneVik.Dice.Common.DiceEquipVanityItemRequest), instance.GetType());
      var tmp = instance.CommodityKey;
      if(tmp != null) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(101, ProtoBuf.WireType.String, dest);
        ProtoBuf.ProtoWriter.WriteString(tmp, dest);
      }
    }
    /// <summary>
    /// Reads only tag 101 and skips every other field. A message without tag 101 yields a request
    /// whose CommodityKey stays at its initial value.
    /// </summary>
    static TorneVik.Dice.Common.DiceEquipVanityItemRequest Read(TorneVik.Dice.Common.DiceEquipVanityItemRequest instance, ProtoBuf.ProtoReader source) {
      int fieldNumber;
      while ((fieldNumber = source.ReadFieldHeader()) > 0)
        switch (fieldNumber) {
          case 101:
            if(instance == null) { instance = new TorneVik.Dice.Common.DiceEquipVanityItemRequest(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // A null string is ignored, so an existing CommodityKey is kept.
            var tmp = source.ReadString();
            if(tmp != null) instance.CommodityKey = tmp;
            break;
          default:
            if(instance == null) { instance = new TorneVik.Dice.Common.DiceEquipVanityItemRequest(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
            source.SkipField();
            break;
        }
      if (instance == null) { instance = new TorneVik.Dice.Common.DiceEquipVanityItemRequest(); ProtoBuf.ProtoReader.NoteObject(instance, source); }
      return instance;
    }
    /// <summary>
    /// Writes the status code as tag 1 with its underlying int value, so any numeric code, named or
    /// not, is sent as a number.
    /// </summary>
    static void Write(global::System.Net.HttpStatusCode instance, ProtoBuf.ProtoWriter dest) {
      var tmp = instance;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt32((int)tmp, dest);
    }
    static global::System.Net.HttpStatusCode Read(global::System.Net.HttpStatusCode instance, ProtoBuf.ProtoReader source) {
      // Reads a bare Int32 at the reader's current position with no header loop, and ignores the
      // incoming instance. Any int, including one with no named HttpStatusCode member, is cast
      // through unchanged.
      return (System.Net.HttpStatusCode)source.ReadInt32();
    }
    /// <summary>
    /// Writes one achievement-scope entry: the scope enum as an Int32 in tag 1, then each inner
    /// type-to-list pair as a tag-2 sub-message. A null inner dictionary writes only the key.
    /// </summary>
    static void Write(System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>> instance, ProtoBuf.ProtoWriter dest) {
      var tmp = instance.Key;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt32((int)tmp, dest);
      var tmp2 = instance.Value;
      if(tmp2 != null)
      foreach(var tmp3 in ((System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>)tmp2)) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, dest);
        Write(tmp3, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
    }
    /// <summary>
    /// Because KeyValuePair is immutable, the key and value are copied into locals, updated while
    /// fields are read, and combined into a new pair at the end.
    /// </summary>
    static System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>> Read(System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>> instance, ProtoBuf.ProtoReader source) {
      TorneVik.Common.AchievementScope key = instance.Key;
      System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>> val = instance.Value;
      int fieldNumber;
      while ((fieldNumber = source.ReadFieldHeader()) > 0)
        switch (fieldNumber) {
          case 1:
            // The scope is cast from the raw int without a check, so an unknown number yields an
            // unnamed AchievementScope value.
            key = (TorneVik.Common.AchievementScope)source.ReadInt32();
            break;
          case 2:
            // As with Statistics, inner pairs merge into the dictionary in val when there is one.
            // For a default pair passed in, val starts null, so a new dictionary is made and
            // stored in val.
            System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>> oldval = val;
            System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>> newval = (System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>)oldval;
            if (newval == null) {
              newval = new System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>();
            }
            int field = source.FieldNumber;
            do {
              System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>> newItem6;
              global::System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>> tmpValue6 = default(global::System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>);
              global::System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>> emptyKVP = tmpValue6;
              ProtoBuf.SubItemToken serInfo6 = ProtoBuf.ProtoReader.StartSubItem(source);
              // Each inner pair is decoded by the Read for the AchievementType-to-list pair and
              // added with Dictionary's Add, so a repeated AchievementType within one scope
              // throws.
              var value = Read(emptyKVP, source);
              ProtoBuf.ProtoReader.EndSubItem(serInfo6, source);
              newItem6 = newval;
              ((System.Collections.Generic.ICollection<global::System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>>)newItem6).Add(value);
            } while (source.TryReadFieldHeader(field));
            // Reference equality with oldval means the entries were added in place, so val already
            // points at them and is left alone.
            newval = (object)newval == (object)oldval ? null : newval;
            if(newval != null) val = (System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>)newval;
            break;
          // Unlike the class readers, nothing is created here: unknown fields are skipped and the
          // locals stay as they were.
          default:
            source.SkipField();
            break;
        }
      // Example: a message with tag 1 set to 2 and two tag-2 entries, read from a default pair,
      // returns a pair whose key is scope value 2 and whose value is a new two-entry dictionary.
      // An empty message returns the incoming key and value unchanged.
      return new System.Collections.Generic.KeyValuePair<TorneVik.Common.AchievementScope, System.Collections.Generic.Dictionary<TorneVik.Common.AchievementType, System.Collections.Generic.List<TorneVik.Common.AchievementWithProgress>>>(key, val);
    }
  }
}
#pragma warning restore 1591
