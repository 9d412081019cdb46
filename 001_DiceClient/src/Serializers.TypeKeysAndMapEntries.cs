/*
 * Reads and writes protobuf map entries and leaderboard entries, one field at a time, for this
 * TypeModel, and resolves the integer key for a type. Each pair Write puts the key in field 1 and
 * the value in field 2. LeaderboardEntry uses fields 1 to 5. Nested objects go out as
 * length-prefixed sub-items between StartSubItem and EndSubItem, and the Write overload for the
 * nested type fills them in. Each Read loops over field headers until its message ends, lets the
 * last scalar seen win, appends repeated items and skips unknown field numbers. Because
 * KeyValuePair is immutable, each Read rebuilds the pair and returns it. GetKeyImpl checks the
 * knownTypes table before falling back to RuntimeKey.
 */
namespace Dice.Client {
  public sealed partial class Serializers : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Filled by the static constructor with every type that has a Write and Read pair here.
    /// </summary>
    static readonly global::System.Collections.Generic.Dictionary<global::System.Type, int> knownTypes = new global::System.Collections.Generic.Dictionary<global::System.Type, int> {
    };
    /// <summary>
    /// The key is always written, even FirstTurnPlayed (wire 0), because a map entry must carry both key and
    /// value; the count is always written too, including zero.
    /// </summary>
    static void Write(global::System.Collections.Generic.KeyValuePair<global::Dice.Client.PushPromptTrigger, int> input, ProtoBuf.ProtoWriter dest) {
      // The enum is mapped by explicit cases to wire numbers 0, 1 and 2, not cast, so any value
      // outside the three named members reaches the default branch and ThrowEnumException instead
      // of being written.
      global::Dice.Client.PushPromptTrigger value0=input.Key;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      switch(value0) {
        case global::Dice.Client.PushPromptTrigger.FirstTurnPlayed: ProtoBuf.ProtoWriter.WriteInt32(0, dest); break;
        case global::Dice.Client.PushPromptTrigger.FirstGameCompleted: ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
        case global::Dice.Client.PushPromptTrigger.AfterPurchase: ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
        default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, value0); break;
      }
      int value=input.Value;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt32(value, dest);
    }
    static global::System.Collections.Generic.KeyValuePair<global::Dice.Client.PushPromptTrigger, int> Read(global::System.Collections.Generic.KeyValuePair<global::Dice.Client.PushPromptTrigger, int> input, ProtoBuf.ProtoReader source) {
      // Starting from the incoming key and value means a field missing from the stream leaves that
      // half as passed in; for a default pair that is (PushPromptTrigger)0 and 0.
      global::Dice.Client.PushPromptTrigger value0=input.Key;
      int value=input.Value;
      // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
      // loop; if field 1 or 2 occurs twice, the later occurrence overwrites the earlier one.
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { int wireValue=source.ReadInt32(); switch(wireValue) {
        case 0: value0=global::Dice.Client.PushPromptTrigger.FirstTurnPlayed; break;
        case 1: value0=global::Dice.Client.PushPromptTrigger.FirstGameCompleted; break;
        case 2: value0=global::Dice.Client.PushPromptTrigger.AfterPurchase; break;
        // A wire number other than 0, 1 or 2, for example 7, throws here instead of yielding an
        // undefined enum value, unlike the AchievementType reader further down.
        default: source.ThrowEnumException(typeof(global::Dice.Client.PushPromptTrigger), wireValue); break;
      } break; }
        case 2: { value=source.ReadInt32(); break; }
        // Unrecognised field numbers are skipped, so an entry that carries extra fields still
        // reads.
        default: source.SkipField(); break; }
      // The pair is rebuilt from the two locals; callers must use the returned pair, because the
      // argument itself is not changed.
      input=new global::System.Collections.Generic.KeyValuePair<global::Dice.Client.PushPromptTrigger, int>(value0, value);
      return input;
    }
    static void Write(global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.DiceCommodityDto> input, ProtoBuf.ProtoWriter dest) {
      string value0=input.Key;
      // A null key writes no field 1 at all; on reading, the key then stays whatever the incoming
      // pair held.
      if(value0!=null){ ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest); ProtoBuf.ProtoWriter.WriteString(value0, dest); }
      global::TorneVik.Dice.Common.DiceCommodityDto value1=input.Value;
      // A null value writes no field 2, so a reader keeps the incoming pair's value, which is null
      // for a default pair.
      if(value1!=null){
        ProtoBuf.ProtoWriter.WriteFieldHeader( 2, ProtoBuf.WireType.String, dest);{
          // StartSubItem and EndSubItem must bracket exactly one nested Write; the token links the
          // end call to its start so the nested message gets its length prefix.
          ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value1, dest); Write(value1, dest);
          ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
    }
    static global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.DiceCommodityDto> Read(global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.DiceCommodityDto> input, ProtoBuf.ProtoReader source) {
      string value0=input.Key;
      global::TorneVik.Dice.Common.DiceCommodityDto value1=input.Value;
      // A null from ReadString does not clear a key already present in the incoming pair.
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { string tmp=source.ReadString(); if(tmp!=null)value0=tmp; break; }
        // The current value is handed to the DiceCommodityDto Read overload, and a null result
        // keeps the previous value rather than overwriting it with null.
        case 2: { global::TorneVik.Dice.Common.DiceCommodityDto tmp=value1; ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Dice.Common.DiceCommodityDto newItem=Read(tmp, source); ProtoBuf.ProtoReader.EndSubItem(token, source);
          if(newItem!=null)value1=newItem;break; }
        default: source.SkipField(); break; }
      input=new global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.DiceCommodityDto>(value0, value1);
      return input;
    }
    /// <summary>
    /// Uses the same layout as the DiceCommodityDto pair: an optional string key in field 1 and an
    /// optional nested AcceptAidResult in field 2, each omitted when null.
    /// </summary>
    static void Write(global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.AcceptAidResult> input, ProtoBuf.ProtoWriter dest) {
      string value0=input.Key;
      if(value0!=null){ ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest); ProtoBuf.ProtoWriter.WriteString(value0, dest); }
      global::TorneVik.Dice.Common.AcceptAidResult value1=input.Value;
      if(value1!=null){
        ProtoBuf.ProtoWriter.WriteFieldHeader( 2, ProtoBuf.WireType.String, dest);{
          ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value1, dest); Write(value1, dest);
          ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
    }
    static global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.AcceptAidResult> Read(global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.AcceptAidResult> input, ProtoBuf.ProtoReader source) {
      string value0=input.Key;
      global::TorneVik.Dice.Common.AcceptAidResult value1=input.Value;
      // As in the other string-keyed readers, a null string leaves the key unchanged and field 2
      // is read as one nested sub-message.
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { string tmp=source.ReadString(); if(tmp!=null)value0=tmp; break; }
        // The existing AcceptAidResult goes to its Read overload, and a null result leaves value1
        // as it was.
        case 2: { global::TorneVik.Dice.Common.AcceptAidResult tmp=value1; ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Dice.Common.AcceptAidResult newItem=Read(tmp, source); ProtoBuf.ProtoReader.EndSubItem(token, source);
          if(newItem!=null)value1=newItem;break; }
        default: source.SkipField(); break; }
      input=new global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.AcceptAidResult>(value0, value1);
      return input;
    }
    static void Write(global::System.Collections.Generic.KeyValuePair<int, global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll>> input, ProtoBuf.ProtoWriter dest) {
      int value0=input.Key;
      // The int key is written even when it is 0, unlike the zero-skipped scalars of
      // LeaderboardEntry, so a key of 0 is still present on the wire.
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      ProtoBuf.ProtoWriter.WriteInt32(value0, dest);
      global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll> list1=input.Value;
      // Each Roll goes out as its own field-2 occurrence, not a packed block; three rolls give
      // three field-2 headers, each followed by a length-prefixed sub-message. A null list and an
      // empty list both write nothing, so a reader cannot tell them apart.
      if(list1!=null)
      for(int i=0;i<list1.Count;i++) { global::TorneVik.Dice.Common.Roll value=list1[i]; ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest); ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value, dest); Write(value, dest); ProtoBuf.ProtoWriter.EndSubItem(token, dest); }
    }
    static global::System.Collections.Generic.KeyValuePair<int, global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll>> Read(global::System.Collections.Generic.KeyValuePair<int, global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll>> input, ProtoBuf.ProtoReader source) {
      int value0=input.Key;
      global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll> list1=input.Value;
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { value0=source.ReadInt32(); break; }
        // The incoming pair's list is reused and appended to, not replaced: a pair already holding
        // 2 rolls that reads 3 more ends with 5. The do/while loop takes consecutive field-2 items
        // through TryReadFieldHeader, which only consumes a header that matches. Each Roll is read
        // from default, so nothing carries over between items.
        case 2: { if(list1==null) list1=new global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll>(); int field=source.FieldNumber; do { ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Dice.Common.Roll obj=Read(default(global::TorneVik.Dice.Common.Roll), source); ProtoBuf.ProtoReader.EndSubItem(token, source); list1.Add(obj); } while (source.TryReadFieldHeader(field));break; }
        default: source.SkipField(); break; }
      // If no field 2 arrived and the incoming list was null, the pair's value stays null, not an
      // empty list.
      input=new global::System.Collections.Generic.KeyValuePair<int, global::System.Collections.Generic.List<global::TorneVik.Dice.Common.Roll>>(value0, list1);
      return input;
    }
    static void Write(global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo> input, ProtoBuf.ProtoWriter dest) {
      // The exact type check rejects an instance of any type derived from
      // LeaderboardEntry<DiceUserInfo> through ThrowUnexpectedSubtype, rather than writing only
      // its base fields.
      if(input.GetType()!=typeof(global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>))ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>),input.GetType());
      int value0=input.UserId;
      // UserId, Rank and Score are omitted when zero; a reader then keeps whatever the instance
      // already held, which for a new entry is what its constructor leaves.
      if(value0!=0) { ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest); ProtoBuf.ProtoWriter.WriteInt32(value0, dest); }
      long value1=input.Rank;
      if(value1!=(long)0) { ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest); ProtoBuf.ProtoWriter.WriteInt64(value1, dest); }
      long? value2=input.DisplayRank;
      // DisplayRank is written whenever it has a value, even 0, so 0 and null stay distinct on the
      // wire; null writes nothing.
      if(value2!=null) { long value=value2.GetValueOrDefault(); ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest); ProtoBuf.ProtoWriter.WriteInt64(value, dest); }
      long value3=input.Score;
      if(value3!=(long)0) { ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest); ProtoBuf.ProtoWriter.WriteInt64(value3, dest); }
      global::TorneVik.Dice.Common.DiceUserInfo value4=input.Player;
      if(value4!=null){
        ProtoBuf.ProtoWriter.WriteFieldHeader( 5, ProtoBuf.WireType.String, dest);{
          ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value4, dest); Write(value4, dest);
          ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
    }
    static global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo> Read(global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo> input, ProtoBuf.ProtoReader source) {
      // The entry is created lazily on the first field, whatever its number, and is registered
      // with the reader through NoteObject right after construction, before any member is set.
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); }
          int value=source.ReadInt32(); input.UserId=value;break; }
        case 2: { if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); }
          long value=source.ReadInt64(); input.Rank=value;break; }
        case 3: { if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); }
          // Reading field 3 always assigns a value, so DisplayRank becomes non-null only when that
          // field is present in the stream.
          long? value=source.ReadInt64(); input.DisplayRank=value;break; }
        case 4: { if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); }
          long value=source.ReadInt64(); input.Score=value;break; }
        case 5: { if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); }
          // The existing Player is passed to the DiceUserInfo Read overload, and a null result
          // leaves Player unchanged.
          global::TorneVik.Dice.Common.DiceUserInfo tmp=input.Player; ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Dice.Common.DiceUserInfo newItem=Read(tmp, source); ProtoBuf.ProtoReader.EndSubItem(token, source);
          if(newItem!=null)input.Player=newItem;break; }
        // Even an unknown field forces creation, so a stream holding only unrecognised fields
        // still yields an instance.
        default: { if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); } source.SkipField(); break; } }
      // An empty sub-message never enters the loop; this line creates the entry anyway, so Read
      // never returns null, whether input was null or not.
      if(input==null) { input=new global::TorneVik.Common.LeaderboardEntry<global::TorneVik.Dice.Common.DiceUserInfo>(); ProtoBuf.ProtoReader.NoteObject(input, source); }
      return input;
    }
    static void Write(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>> input, ProtoBuf.ProtoWriter dest) {
      string value0=input.Key;
      // A null reward key is omitted, and a reader then keeps the incoming pair's key.
      if(value0!=null){ ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest); ProtoBuf.ProtoWriter.WriteString(value0, dest); }
      global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> list1=input.Value;
      // RewardModel items follow the Roll list layout: one field-2 sub-message per element, and
      // nothing for a null or empty list.
      if(list1!=null)
      for(int i=0;i<list1.Count;i++) { global::TorneVik.Common.RewardModel value=list1[i]; ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest); ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value, dest); Write(value, dest); ProtoBuf.ProtoWriter.EndSubItem(token, dest); }
    }
    static global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>> Read(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>> input, ProtoBuf.ProtoReader source) {
      string value0=input.Key;
      global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel> list1=input.Value;
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { string tmp=source.ReadString(); if(tmp!=null)value0=tmp; break; }
        // The incoming list is extended rather than replaced, and consecutive field-2 items are
        // gathered in one pass; each RewardModel starts from default.
        case 2: { if(list1==null) list1=new global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>(); int field=source.FieldNumber; do { ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Common.RewardModel obj=Read(default(global::TorneVik.Common.RewardModel), source); ProtoBuf.ProtoReader.EndSubItem(token, source); list1.Add(obj); } while (source.TryReadFieldHeader(field));break; }
        default: source.SkipField(); break; }
      // When no reward items arrived and the incoming list was null, the returned value is null.
      input=new global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<global::TorneVik.Common.RewardModel>>(value0, list1);
      return input;
    }
    static void Write(global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.RollCategoryStat> input, ProtoBuf.ProtoWriter dest) {
      string value0=input.Key;
      // The RollCategoryStat pair uses the same optional-key, optional-nested-value layout as the
      // other string-keyed entries.
      if(value0!=null){ ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest); ProtoBuf.ProtoWriter.WriteString(value0, dest); }
      global::TorneVik.Dice.Common.RollCategoryStat value1=input.Value;
      if(value1!=null){
        ProtoBuf.ProtoWriter.WriteFieldHeader( 2, ProtoBuf.WireType.String, dest);{
          ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value1, dest); Write(value1, dest);
          ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
    }
    static global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.RollCategoryStat> Read(global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.RollCategoryStat> input, ProtoBuf.ProtoReader source) {
      string value0=input.Key;
      global::TorneVik.Dice.Common.RollCategoryStat value1=input.Value;
      // A null string keeps the existing key; field 2 is one nested sub-message, not a repeated
      // field.
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { string tmp=source.ReadString(); if(tmp!=null)value0=tmp; break; }
        // The existing RollCategoryStat is passed to its Read overload, and a null result leaves
        // value1 unchanged.
        case 2: { global::TorneVik.Dice.Common.RollCategoryStat tmp=value1; ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Dice.Common.RollCategoryStat newItem=Read(tmp, source); ProtoBuf.ProtoReader.EndSubItem(token, source);
          if(newItem!=null)value1=newItem;break; }
        default: source.SkipField(); break; }
      input=new global::System.Collections.Generic.KeyValuePair<string, global::TorneVik.Dice.Common.RollCategoryStat>(value0, value1);
      return input;
    }
    static void Write(global::System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress>> input, ProtoBuf.ProtoWriter dest) {
      global::TorneVik.Common.AchievementType value0=input.Key;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
      // The key is cast to int and always written, even when 0, with no per-member mapping, so any
      // numeric AchievementType value, named or not, goes out as is.
      ProtoBuf.ProtoWriter.WriteInt32((int)value0, dest);
      global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress> list1=input.Value;
      // Each AchievementWithProgress becomes its own field-2 sub-message; a null or empty list
      // writes no field 2.
      if(list1!=null)
      for(int i=0;i<list1.Count;i++) { global::TorneVik.Common.AchievementWithProgress value=list1[i]; ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest); ProtoBuf.SubItemToken token=ProtoBuf.ProtoWriter.StartSubItem(value, dest); Write(value, dest); ProtoBuf.ProtoWriter.EndSubItem(token, dest); }
    }
    static global::System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress>> Read(global::System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress>> input, ProtoBuf.ProtoReader source) {
      global::TorneVik.Common.AchievementType value0=input.Key;
      global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress> list1=input.Value;
      // The wire int is cast straight back without checking that it names a member, so an unknown
      // number such as 99 becomes an undefined AchievementType instead of throwing.
      int fieldNumber;while((fieldNumber=source.ReadFieldHeader())>0) switch(fieldNumber) { case 1: { value0=(global::TorneVik.Common.AchievementType)source.ReadInt32(); break; }
        // Items are appended to the incoming list, which is created only if null, and each is read
        // from default.
        case 2: { if(list1==null) list1=new global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress>(); int field=source.FieldNumber; do { ProtoBuf.SubItemToken token=ProtoBuf.ProtoReader.StartSubItem(source); global::TorneVik.Common.AchievementWithProgress obj=Read(default(global::TorneVik.Common.AchievementWithProgress), source); ProtoBuf.ProtoReader.EndSubItem(token, source); list1.Add(obj); } while (source.TryReadFieldHeader(field));break; }
        default: source.SkipField(); break; }
      input=new global::System.Collections.Generic.KeyValuePair<global::TorneVik.Common.AchievementType, global::System.Collections.Generic.List<global::TorneVik.Common.AchievementWithProgress>>(value0, list1);
      return input;
    }
    /// <summary>
    /// A type found in knownTypes gets its stored key; any other type is passed to RuntimeKey, and
    /// whatever that returns is the result.
    /// </summary>
    protected override int GetKeyImpl(global::System.Type type) {
      // Other contract types are keyed on the runtime route; -1 signals a type with no key here.
      int key; if(knownTypes.TryGetValue(type, out key)) return key;
      return RuntimeKey(type);
    }
    /// <summary>
    /// Returning false tells the TypeModel not to include DateTime.Kind when it writes DateTime
    /// values.
    /// </summary>
    protected override bool SerializeDateTimeKind() => false;
  }
}
