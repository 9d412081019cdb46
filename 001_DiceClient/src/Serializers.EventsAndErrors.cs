/*
 * Hand-written protobuf-net serialization for server notification messages, a feature-manifest
 * reply wrapped in a generic response, errors with a FacebookError subtype, and achievements, all
 * as static methods of the partial Serializers model. Each Write method emits the fields of one
 * type in tag order through ProtoWriter. Nested messages are bracketed by StartSubItem and
 * EndSubItem around a call to the matching Write overload, so those three calls must stay in that
 * order. Each Read method loops over field headers, creates its instance on the first field it
 * sees, skips unknown tags, and returns an instance even for an empty message. Response and Error
 * read nested objects by passing the current value into the matching Read overload, which merges
 * into it, and then store whatever that overload returns.
 */
#pragma warning disable CS1591, CS0612, CS3021
#region Designer generated code

using ProtoBuf;
using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace Dice.Client
{
  public sealed partial class Serializers : global::ProtoBuf.Meta.TypeModel
  {
    /// <summary>
    /// Field 1 (UserId) is written on every call, even when it is zero. Field 2 (Type) is written
    /// only when it is non-null, so a null Type leaves no bytes on the wire and reads back as
    /// whatever the new instance starts with.
    /// </summary>
    private static void Write(global::TorneVik.Common.ServerDataChanged instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      // The check requires the exact type. A subclass could carry members this method never
      // writes, so it throws through ThrowUnexpectedSubtype instead of quietly dropping them.
      if(instance.GetType() != typeof(global::TorneVik.Common.ServerDataChanged))
        ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.ServerDataChanged), instance.GetType());

      var _UserId = values.UserId;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_UserId, writer);


      var _Type = values.Type;
      if(_Type != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Type, writer);
      }
    }
    /// <summary>
    /// The caller may pass an existing instance, and the fields read are merged into it. With null,
    /// an object is created on the first field. The loop ends when ReadFieldHeader returns 0, which
    /// marks the end of the message or of the enclosing sub-item.
    /// </summary>
    private static global::TorneVik.Common.ServerDataChanged Read(global::TorneVik.Common.ServerDataChanged instance, global::ProtoBuf.ProtoReader reader)
    {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0)
        switch (num)
        {
          case 1:
            // Every case starts with the same lazy creation, so the order of tags on the wire does
            // not matter. NoteObject registers the new object with the reader right after it is
            // built.
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerDataChanged>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_UserId = reader.ReadInt32();
            instance.UserId = __ru_UserId;

            break;
          case 2:
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerDataChanged>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_Type = reader.ReadString();
            // The assignment is skipped when the string read is null, which keeps any value
            // already on a merged instance.
            if(__ru_Type != null) instance.Type = __ru_Type;

            break;
          // Unknown field numbers are skipped, so a message carrying extra tags still parses. An
          // instance is still created here, so the result is non-null even if every field was
          // unknown.
          default:
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerDataChanged>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.SkipField();
            break;
        }
      // For an empty message the loop body never runs, so the object is created here. Zero bytes
      // of input give a default-constructed ServerDataChanged, never null.
      if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerDataChanged>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    /// <summary>
    /// Same layout as ServerDataChanged, plus field 3 (Base64Data). That field is written as an
    /// ordinary string and is not decoded or encoded here.
    /// </summary>
    private static void Write(global::TorneVik.Common.ServerEvent instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      if(instance.GetType() != typeof(global::TorneVik.Common.ServerEvent))
        ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.ServerEvent), instance.GetType());

      var _UserId = values.UserId;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_UserId, writer);


      var _Type = values.Type;
      if(_Type != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Type, writer);
      }

      var _Base64Data = values.Base64Data;
      if(_Base64Data != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Base64Data, writer);
      }
    }
    /// <summary>
    /// This follows the same merge-or-create pattern as Read(ServerDataChanged), with one more case
    /// for tag 3.
    /// </summary>
    private static global::TorneVik.Common.ServerEvent Read(global::TorneVik.Common.ServerEvent instance, global::ProtoBuf.ProtoReader reader)
    {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0)
        switch (num)
        {
          case 1:
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerEvent>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_UserId = reader.ReadInt32();
            instance.UserId = __ru_UserId;

            break;
          case 2:
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerEvent>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_Type = reader.ReadString();
            if(__ru_Type != null) instance.Type = __ru_Type;

            break;
          case 3:
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerEvent>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_Base64Data = reader.ReadString();
            if(__ru_Base64Data != null) instance.Base64Data = __ru_Base64Data;

            break;
          default:
            if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerEvent>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.SkipField();
            break;
        }
      if(instance == null) { instance = global::System.Activator.CreateInstance<global::TorneVik.Common.ServerEvent>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    /// <summary>
    /// Manifest is written as an unpacked repeated field 1, with one header and string per element.
    /// A null set and an empty set both write nothing, so both read back the same way.
    /// </summary>
    private static void Write(global::TorneVik.Common.FeatureManifestResponse instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      if(instance.GetType() != typeof(global::TorneVik.Common.FeatureManifestResponse))
        ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.FeatureManifestResponse), instance.GetType());

      var _Manifest = values.Manifest;
      if (_Manifest != null)
      {
        foreach(var _item in _Manifest)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
          global::ProtoBuf.ProtoWriter.WriteString(_item, writer);
        }
      }
    }
    /// <summary>
    /// Unlike the two event readers above, this one builds its object with new rather than
    /// Activator.CreateInstance.
    /// </summary>
    private static global::TorneVik.Common.FeatureManifestResponse Read(global::TorneVik.Common.FeatureManifestResponse instance, global::ProtoBuf.ProtoReader reader)
    {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0)
        switch (num)
        {
          case 1:
            if(instance == null) { instance = new global::TorneVik.Common.FeatureManifestResponse(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            // When merging, new strings are added to the existing set; otherwise a HashSet is
            // created. HashSet.Add ignores duplicates, so the wire values "a", "b", "a" end up as
            // a set of two entries.
            var _Manifest_ = instance.Manifest ?? new global::System.Collections.Generic.HashSet<global::System.String>();
            // The current field number is captured so that the do/while can read a run of adjacent
            // field-1 entries in one pass.
            var __fieldNumber = reader.FieldNumber;
            // TryReadFieldHeader consumes the next header only if it matches field 1. Any other
            // tag is left for the outer while loop. If field-1 entries reappear later, case 1 runs
            // again and appends to the same set, because Manifest is assigned by then.
            do _Manifest_.Add(reader.ReadString());
            while (reader.TryReadFieldHeader(__fieldNumber));
            // The set is assigned only when a new one was created. A set reused from the instance
            // already holds the added strings.
            if(!object.ReferenceEquals(_Manifest_, instance.Manifest)) instance.Manifest = _Manifest_;

            break;
          default:
            if(instance == null) { instance = new global::TorneVik.Common.FeatureManifestResponse(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.SkipField();
            break;
        }
      if(instance == null) { instance = new global::TorneVik.Common.FeatureManifestResponse(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    /// <summary>
    /// Response layout: tag 1 is the nested Error, tag 2 is IsSuccess (always written, even when
    /// false), tag 3 is Trace, and tag 101 is the nested FeatureManifestResponse.
    /// </summary>
    private static void Write(global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse> instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      if(instance.GetType() != typeof(global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>))
        ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>), instance.GetType());

      var _Error = values.Error;
      if (_Error != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
        // A nested message is length-delimited (WireType.String). The token returned by
        // StartSubItem must be handed to EndSubItem after the inner Write, so that the nested
        // bytes are closed off as one field.
        var token = global::ProtoBuf.ProtoWriter.StartSubItem(_Error, writer);
        // This resolves to Write(Error), which may emit a FacebookError block for that subtype.
        Write(_Error, writer);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }

      var _IsSuccess = values.IsSuccess;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteBoolean(_IsSuccess, writer);


      var _Trace = values.Trace;
      if(_Trace != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Trace, writer);
      }

      var _Data = values.Data;
      if (_Data != null)
      {
        // Data uses tag 101, which leaves a gap after tag 3. The reader below must use the same
        // number.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, writer);
        var token = global::ProtoBuf.ProtoWriter.StartSubItem(_Data, writer);
        Write(_Data, writer);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
    }
    private static global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse> Read(global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse> instance, global::ProtoBuf.ProtoReader reader)
    {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0)
        switch (num)
        {
          case 1:
            if(instance == null) { instance = new global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            // The existing Error is passed in so that a second tag-1 field merges into it rather
            // than replacing it.
            var _Error_ = instance.Error;
            var __sub = global::ProtoBuf.ProtoReader.StartSubItem(reader);
            // Read(Error) can return a different object than it was given, because it may switch
            // to FacebookError. So its result, not _Error_, is what gets stored.
            var __read = Read(_Error_, reader);
            global::ProtoBuf.ProtoReader.EndSubItem(__sub, reader);
            var __ru_Error = __read;
            // Read(Error) always returns an instance, so in practice this assigns every time.
            if(__ru_Error != null) instance.Error = __ru_Error;

            break;
          case 2:
            if(instance == null) { instance = new global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_IsSuccess = reader.ReadBoolean();
            instance.IsSuccess = __ru_IsSuccess;

            break;
          case 3:
            if(instance == null) { instance = new global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_Trace = reader.ReadString();
            if(__ru_Trace != null) instance.Trace = __ru_Trace;

            break;
          case 101:
            if(instance == null) { instance = new global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            // Data follows the same merge-then-store pattern as Error, through
            // Read(FeatureManifestResponse).
            var _Data_ = instance.Data;
            var __sub_ = global::ProtoBuf.ProtoReader.StartSubItem(reader);
            var __read_ = Read(_Data_, reader);
            global::ProtoBuf.ProtoReader.EndSubItem(__sub_, reader);
            var __ru_Data = __read_;
            if(__ru_Data != null) instance.Data = __ru_Data;

            break;
          default:
            if(instance == null) { instance = new global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.SkipField();
            break;
        }
      if(instance == null) { instance = new global::TorneVik.Common.Response<global::TorneVik.Common.FeatureManifestResponse>(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    /// <summary>
    /// For a FacebookError, the whole subtype is first written as a nested message under tag 100,
    /// including inherited tags 1 to 4 and its own tag 101. The base fields 1 to 4 are then written
    /// again at the outer level. For a plain Error, only tags 1 to 4 appear.
    /// </summary>
    private static void Write(global::TorneVik.Common.Error instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      var facebookError = instance as global::TorneVik.Common.FacebookError;
      if(facebookError != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(100, global::ProtoBuf.WireType.String, writer);
        var token = global::ProtoBuf.ProtoWriter.StartSubItem(null, writer);
        Write(facebookError, writer);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
      }
      else
      {
        // FacebookError is the only subtype this method handles. Any other subclass of Error
        // throws.
        if(instance.GetType() != typeof(global::TorneVik.Common.Error))
          ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Error), instance.GetType());
      }

      var _ErrorCode = values.ErrorCode;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_ErrorCode, writer);


      var _StatusCode = values.StatusCode;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
      // StatusCode is written as its int value. The reader casts it straight back, so numbers that
      // are not named HttpStatusCode members still round-trip unchanged.
      global::ProtoBuf.ProtoWriter.WriteInt32((int)_StatusCode, writer);


      var _Message = values.Message;
      if(_Message != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Message, writer);
      }

      var _StackTrace = values.StackTrace;
      if(_StackTrace != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_StackTrace, writer);
      }
    }
    /// <summary>
    /// Reading starts as a plain Error. A tag-100 field turns the result into a FacebookError, and
    /// tags 1 to 4 that appear after it are set on that same object.
    /// </summary>
    private static global::TorneVik.Common.Error Read(global::TorneVik.Common.Error instance, global::ProtoBuf.ProtoReader reader)
    {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0)
        switch (num)
        {
          case 1:
            if(instance == null) { instance = new global::TorneVik.Common.Error(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_ErrorCode = reader.ReadInt32();
            instance.ErrorCode = __ru_ErrorCode;

            break;
          case 2:
            if(instance == null) { instance = new global::TorneVik.Common.Error(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_StatusCode = (global::System.Net.HttpStatusCode)reader.ReadInt32();
            instance.StatusCode = __ru_StatusCode;

            break;
          case 3:
            if(instance == null) { instance = new global::TorneVik.Common.Error(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_Message = reader.ReadString();
            if(__ru_Message != null) instance.Message = __ru_Message;

            break;
          case 4:
            if(instance == null) { instance = new global::TorneVik.Common.Error(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_StackTrace = reader.ReadString();
            if(__ru_StackTrace != null) instance.StackTrace = __ru_StackTrace;

            break;
          case 100:
            // This runs when a plain Error was already built, either from earlier tags such as 1
            // to 4 or from the caller. A new FacebookError is created and Merge carries the values
            // read so far over to it, so tags that came before tag 100 are not lost.
            if(instance != null && !(instance is global::TorneVik.Common.FacebookError))
            {
              var __newFacebookError = new global::TorneVik.Common.FacebookError();
              global::ProtoBuf.ProtoReader.NoteObject(__newFacebookError, reader);
              instance = (global::TorneVik.Common.Error)global::ProtoBuf.ProtoReader.Merge(reader, instance, __newFacebookError);
            }
            // If instance is still null, this cast yields null, and Read(FacebookError) creates
            // the object itself. An existing FacebookError is reused as it is.
            var facebookError = (global::TorneVik.Common.FacebookError)instance;
            var token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
            // The returned FacebookError replaces instance, so later outer-level tags and the
            // final return work on the subtype.
            instance = Read(facebookError, reader);
            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
            break;
          default:
            if(instance == null) { instance = new global::TorneVik.Common.Error(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.SkipField();
            break;
        }
      // For an empty message, a plain Error is returned, not a FacebookError.
      if(instance == null) { instance = new global::TorneVik.Common.Error(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    /// <summary>
    /// Writes every Error field (tags 1 to 4) plus tag 101, FacebookErrorCode. The error code and
    /// status are always written, even when zero.
    /// </summary>
    private static void Write(global::TorneVik.Common.FacebookError instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      if(instance.GetType() != typeof(global::TorneVik.Common.FacebookError))
        ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.FacebookError), instance.GetType());

      var _ErrorCode = values.ErrorCode;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_ErrorCode, writer);


      var _StatusCode = values.StatusCode;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32((int)_StatusCode, writer);


      var _Message = values.Message;
      if(_Message != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Message, writer);
      }

      var _StackTrace = values.StackTrace;
      if(_StackTrace != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_StackTrace, writer);
      }

      // Tag 101 sits above tag 100, which the enclosing Error uses for this nested block, so the
      // two numbers live in different message scopes.
      var _FacebookErrorCode = values.FacebookErrorCode;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_FacebookErrorCode, writer);
    }
    /// <summary>
    /// Same merge-or-create loop as the other readers. It is entered through tag 100 of Read(Error)
    /// with a sub-item already opened, so its loop stops at the end of that nested block.
    /// </summary>
    private static global::TorneVik.Common.FacebookError Read(global::TorneVik.Common.FacebookError instance, global::ProtoBuf.ProtoReader reader)
    {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0)
        switch (num)
        {
          case 1:
            if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_ErrorCode = reader.ReadInt32();
            instance.ErrorCode = __ru_ErrorCode;

            break;
          case 2:
            if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            // The int read is cast to HttpStatusCode without any range check, mirroring the
            // writer.
            var __ru_StatusCode = (global::System.Net.HttpStatusCode)reader.ReadInt32();
            instance.StatusCode = __ru_StatusCode;

            break;
          case 3:
            if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_Message = reader.ReadString();
            if(__ru_Message != null) instance.Message = __ru_Message;

            break;
          case 4:
            if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_StackTrace = reader.ReadString();
            if(__ru_StackTrace != null) instance.StackTrace = __ru_StackTrace;

            break;
          case 101:
            if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            var __ru_FacebookErrorCode = reader.ReadInt32();
            instance.FacebookErrorCode = __ru_FacebookErrorCode;

            break;
          default:
            if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.SkipField();
            break;
        }
      if(instance == null) { instance = new global::TorneVik.Common.FacebookError(); global::ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    /// <summary>
    /// Scalars and enums (tags 1, 4 to 7, 9 to 11 and 18) are written on every call, even as zero.
    /// Strings and collections are written only when non-null, and nullable values only when they
    /// hold a value.
    /// </summary>
    private static void Write(global::TorneVik.Common.Achievement instance, global::ProtoBuf.ProtoWriter writer)
    {
      var values = instance;
      if(instance.GetType() != typeof(global::TorneVik.Common.Achievement))
        ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Achievement), instance.GetType());

      var _Id = values.Id;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_Id, writer);


      var _Title = values.Title;
      if(_Title != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Title, writer);
      }

      var _Description = values.Description;
      if(_Description != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Description, writer);
      }

      var _Type = values.Type;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
      // Type, Scope and TrackingMethod are written as their underlying int values. Unlike
      // IncrementMode below, renumbering those enums would change the bytes.
      global::ProtoBuf.ProtoWriter.WriteInt32((int)_Type, writer);


      var _Scope = values.Scope;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32((int)_Scope, writer);


      var _TrackingMethod = values.TrackingMethod;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32((int)_TrackingMethod, writer);


      var _IncrementMode = values.IncrementMode;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, writer);
      // IncrementMode is mapped to fixed wire values, Increment to 0 and Set to 1, so renumbering
      // the enum does not change the format; any other value throws.
      switch (_IncrementMode)
      {
        case AchievementIncrementMode.Increment: global::ProtoBuf.ProtoWriter.WriteInt32((int)0, writer); break;
        case AchievementIncrementMode.Set: global::ProtoBuf.ProtoWriter.WriteInt32((int)1, writer); break;
        default: global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, _IncrementMode); break;
      }


      var _Metric = values.Metric;
      if(_Metric != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Metric, writer);
      }

      var _MetricQuantity = values.MetricQuantity;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_MetricQuantity, writer);


      var _ShowProgress = values.ShowProgress;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteBoolean(_ShowProgress, writer);


      var _Order = values.Order;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_Order, writer);

      // On a Nullable<DateTime>, comparing with null tests HasValue. So GetValueOrDefault below
      // always returns the real value, never the default.
      if(values.DailyAchievementDate != null)
      {
        global::System.DateTime? obj = values.DailyAchievementDate;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, global::ProtoBuf.WireType.String, writer);
        // WriteDateTime writes the date under this length-delimited header. Tags 16 and 17 use the
        // same method.
        global::ProtoBuf.BclHelpers.WriteDateTime(obj.GetValueOrDefault(), writer);
      }

      // DailyAchievementSequence is written only when it has a value. A sequence of 0 is still
      // written, while null writes nothing.
      if(values.DailyAchievementSequence != null)
      {
        int? obj = values.DailyAchievementSequence;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, global::ProtoBuf.WireType.Variant, writer);
        global::ProtoBuf.ProtoWriter.WriteInt32(obj.GetValueOrDefault(), writer);
      }

      // Each reward becomes its own tag-14 nested message, bracketed by StartSubItem and
      // EndSubItem. The Write overload is chosen by the element type. A null collection writes
      // nothing.
      var _AchievementRewards = values.AchievementRewards;
      if (_AchievementRewards != null)
      {
        foreach(var _item in _AchievementRewards)
        {
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, global::ProtoBuf.WireType.String, writer);
          var token = global::ProtoBuf.ProtoWriter.StartSubItem(_item, writer);
          Write(_item, writer);
          global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
      }

      // Metadata is written as a plain string under tag 15. Its content is not parsed here.
      var _Metadata = values.Metadata;
      if(_Metadata != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(15, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.ProtoWriter.WriteString(_Metadata, writer);
      }

      // StartDate and EndDate follow the same has-value pattern as DailyAchievementDate, under
      // tags 16 and 17.
      if(values.StartDate != null)
      {
        global::System.DateTime? obj = values.StartDate;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(16, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.BclHelpers.WriteDateTime(obj.GetValueOrDefault(), writer);
      }

      if(values.EndDate != null)
      {
        global::System.DateTime? obj = values.EndDate;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(17, global::ProtoBuf.WireType.String, writer);
        global::ProtoBuf.BclHelpers.WriteDateTime(obj.GetValueOrDefault(), writer);
      }

      // TimeStamp is an int written as a varint under tag 18, on every call.
      var _TimeStamp = values.TimeStamp;
      global::ProtoBuf.ProtoWriter.WriteFieldHeader(18, global::ProtoBuf.WireType.Variant, writer);
      global::ProtoBuf.ProtoWriter.WriteInt32(_TimeStamp, writer);
    }
  }
  
}

#pragma warning restore CS1591, CS0612, CS3021
#endregion
