/*
 * Converts chat messages, message-list and single-message responses, message create requests,
 * message and presence enums, and presence records to and from the protocol buffers wire format
 * through protobuf-net's ProtoWriter and ProtoReader. Each type has a Write overload that emits
 * its fields in a fixed order by field number. Each type also has a Read overload that loops over
 * field headers in whatever order they arrive, filling the passed-in instance or creating one on
 * the first field. Nested values such as attachments, errors and list items are framed with
 * StartSubItem and EndSubItem, and the matching Write or Read overload runs between that pair, so
 * each pair must bracket exactly one nested body. Enum values are mapped to fixed wire integers by
 * explicit switches that throw on unmapped values, except PhantomUserType, which is cast straight
 * through.
 */
namespace Dice.Client
{
    using ProtoBuf.Meta;
    
    
    public sealed partial class Serializers : TypeModel
    {
        
        /// <summary>
        /// Emits a Message as up to seven fields: 1 Id, 2 ConversationId, 3 SenderUserId, 4 Text, 5
        /// MessageType, 6 SentDate, 7 Attachment. Id, SenderUserId, MessageType and SentDate are
        /// written on every call, even when zero or default. The two strings and the attachment are
        /// omitted when null, so on reading they stay at whatever the receiving instance already
        /// holds.
        /// </summary>
        private static void Write(global::TorneVik.Common.Message message, global::ProtoBuf.ProtoWriter writer)
        {
            // Only the exact Message type is accepted. An instance of a subclass throws through
            // ThrowUnexpectedSubtype instead of being written with only its base fields.
            if ((message.GetType() != typeof(global::TorneVik.Common.Message)))
            {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Message), message.GetType());
            }
            long id = default(long);
            id = message.Id;
            // The header is written unconditionally, so an Id of 0 still costs two bytes: one for
            // the field-1 varint header and one for the value 0.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt64(id, writer);
            string conversationId = default(string);
            conversationId = message.ConversationId;
            // A null ConversationId writes nothing at all. An empty string still writes a header
            // and a zero length, and Read then assigns "" rather than leaving the property alone,
            // so null and empty do not round-trip the same way.
            if ((conversationId != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(conversationId, writer);
            }
            int senderUserId = default(int);
            senderUserId = message.SenderUserId;
            // SenderUserId is always present on the wire, so a reader cannot tell a sender id of 0
            // apart from one that was set to 0 deliberately.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(senderUserId, writer);
            string text = default(string);
            text = message.Text;
            if ((text != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
            global::TorneVik.Common.MessageType messageType = default(global::TorneVik.Common.MessageType);
            messageType = message.MessageType;
            // The header goes out before the switch, so an unmapped enum value throws after the
            // field-5 header is already in the writer.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, writer);
            // Fixed wire numbers are Chat→1 and Winks→2, with no wire value 0. Any value outside
            // these two members goes to ThrowEnumException.
            switch (messageType)
            {
                case global::TorneVik.Common.MessageType.Chat:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case global::TorneVik.Common.MessageType.Winks:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, messageType);
                    break;
            }
            System.DateTime sentDate = default(System.DateTime);
            sentDate = message.SentDate;
            // SentDate uses a length-delimited header because BclHelpers.WriteDateTime writes it
            // as a nested structure rather than a single scalar. BclHelpers.ReadDateTime in the
            // field-6 case expects the same framing.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
            global::ProtoBuf.BclHelpers.WriteDateTime(sentDate, writer);
            global::TorneVik.Common.Attachment attachment = default(global::TorneVik.Common.Attachment);
            attachment = message.Attachment;
            // The attachment is written as a length-prefixed sub-message. StartSubItem opens the
            // frame, the Attachment overload of Write fills the body, and EndSubItem closes it
            // with the returned token. The token must reach the matching EndSubItem or the frame
            // is never completed.
            if ((attachment != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(attachment, writer);
                Write(attachment, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        
        /// <summary>
        /// Reads a Message field by field until ReadFieldHeader returns 0 at the end of the current
        /// message or sub-item. The incoming message may be null, and the first field seen, known
        /// or unknown, creates a Message. An empty body still yields a fresh instance, so the
        /// result is never null. Fields can arrive in any order, and a field that appears twice
        /// overwrites the earlier value.
        /// </summary>
        private static global::TorneVik.Common.Message Read(global::TorneVik.Common.Message message, global::ProtoBuf.ProtoReader reader)
        {
            long id = default(long);
            // text is shared by the ConversationId case and the Text case. Each case reads into it
            // fresh before use, so no value leaks between them.
            string text = default(string);
            int number = default(int);
            // This initial Chat is never what gets stored. The field-5 case either maps the wire
            // value to a member or throws before the assignment.
            global::TorneVik.Common.MessageType messageType = global::TorneVik.Common.MessageType.Chat;
            int enumValue = default(int);
            global::TorneVik.Common.Attachment attachment = default(global::TorneVik.Common.Attachment);
            global::ProtoBuf.SubItemToken token = default(global::ProtoBuf.SubItemToken);
            global::TorneVik.Common.Attachment readAttachment = default(global::TorneVik.Common.Attachment);
            int fieldNumber;
            while (((fieldNumber = reader.ReadFieldHeader()) > 0))
            {
                switch (fieldNumber)
                {
                    case 1:
                        // Each case opens with this create-on-first-field block, so whichever
                        // field comes first builds the instance. NoteObject registers the new
                        // object with the reader before any property is filled.
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg, reader);
                            message = newMsg;
                        }
                        id = reader.ReadInt64();
                        message.Id = id;
                        continue;
                    case 2:
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg0 = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg0, reader);
                            message = newMsg0;
                        }
                        text = reader.ReadString();
                        // Only a non-null string is assigned, so a ConversationId already present
                        // on a passed-in instance is kept when no usable value is read.
                        if ((text != null))
                        {
                            message.ConversationId = text;
                        }
                        continue;
                    case 3:
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg1 = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg1, reader);
                            message = newMsg1;
                        }
                        number = reader.ReadInt32();
                        message.SenderUserId = number;
                        continue;
                    case 4:
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg2 = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg2, reader);
                            message = newMsg2;
                        }
                        text = reader.ReadString();
                        if ((text != null))
                        {
                            message.Text = text;
                        }
                        continue;
                    case 5:
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg3 = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg3, reader);
                            message = newMsg3;
                        }
                        enumValue = reader.ReadInt32();
                        // Reverses the write-side mapping: 1→Chat and 2→Winks. Any other number on
                        // the wire, for example 0 or 3, goes to ThrowEnumException instead of
                        // being kept as a raw value.
                        switch (enumValue)
                        {
                            case 1:
                                messageType = global::TorneVik.Common.MessageType.Chat;
                                break;
                            case 2:
                                messageType = global::TorneVik.Common.MessageType.Winks;
                                break;
                            default:
                                // ThrowEnumException throws, so the MessageType assignment after
                                // the switch is reached only from one of the two mapped cases.
                                reader.ThrowEnumException(typeof(global::TorneVik.Common.MessageType), enumValue);
                                break;
                        }
                        message.MessageType = messageType;
                        continue;
                    case 6:
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg4 = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg4, reader);
                            message = newMsg4;
                        }
                        // Reads the nested DateTime structure that BclHelpers.WriteDateTime
                        // produced under field 6, and overwrites SentDate with it.
                        System.DateTime sentDate = global::ProtoBuf.BclHelpers.ReadDateTime(reader);
                        message.SentDate = sentDate;
                        continue;
                    case 7:
                        if ((message == null))
                        {
                            global::TorneVik.Common.Message newMsg5 = new global::TorneVik.Common.Message();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg5, reader);
                            message = newMsg5;
                        }
                        // Any existing Attachment is handed to the nested Read as its target. The
                        // returned object is stored only when non-null, so an attachment already
                        // on the message is not cleared.
                        attachment = message.Attachment;
                        // StartSubItem limits the reader to the length-prefixed attachment body,
                        // so the nested Read's field loop ends at that body's end. EndSubItem then
                        // returns the reader to the outer Message's fields.
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        readAttachment = Read(attachment, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        if ((readAttachment != null))
                        {
                            message.Attachment = readAttachment;
                        }
                        continue;
                }
                // Field numbers not handled above still create the instance, then SkipField
                // discards the field. Data under an unhandled number is dropped rather than
                // raising an error.
                if ((message == null))
                {
                    global::TorneVik.Common.Message newMsg6 = new global::TorneVik.Common.Message();
                    global::ProtoBuf.ProtoReader.NoteObject(newMsg6, reader);
                    message = newMsg6;
                }
                reader.SkipField();
            }
            // Reached when the body held no fields at all, e.g. a zero-length attachment or list
            // item. A default Message is created so callers never receive null.
            if ((message == null))
            {
                global::TorneVik.Common.Message newMsg7 = new global::TorneVik.Common.Message();
                global::ProtoBuf.ProtoReader.NoteObject(newMsg7, reader);
                message = newMsg7;
            }
            return message;
        }
        
        /// <summary>
        /// Writes a response carrying a list of messages: 1 Error sub-message, 2 IsSuccess, 3
        /// Trace, then one field-101 sub-message per list item. IsSuccess is always written, while
        /// Error, Trace and Data are omitted when null.
        /// </summary>
        private static void Write(global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> response, global::ProtoBuf.ProtoWriter writer)
        {
            if ((response.GetType() != typeof(global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>)))
            {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>), response.GetType());
            }
            global::TorneVik.Common.Error error = default(global::TorneVik.Common.Error);
            error = response.Error;
            // Error is framed like the attachment in the Message writer. The Error overload of
            // Write fills the body between StartSubItem and EndSubItem.
            if ((error != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.SubItemToken errorToken = global::ProtoBuf.ProtoWriter.StartSubItem(error, writer);
                Write(error, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(errorToken, writer);
            }
            bool isSuccess = default(bool);
            isSuccess = response.IsSuccess;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            // IsSuccess is always written, so a false value is explicit on the wire rather than
            // inferred from absence.
            global::ProtoBuf.ProtoWriter.WriteBoolean(isSuccess, writer);
            string trace = default(string);
            trace = response.Trace;
            if ((trace != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(trace, writer);
            }
            global::System.Collections.Generic.List<global::TorneVik.Common.Message> data = default(global::System.Collections.Generic.List<global::TorneVik.Common.Message>);
            data = response.Data;
            // A null Data and an empty list both produce no field 101. Data = [] therefore writes
            // exactly the same bytes as Data = null, and the reader cannot tell them apart.
            if ((data != null))
            {
                foreach (global::TorneVik.Common.Message item in data)
                {
                    // Each item gets its own field-101 header and length frame rather than one
                    // packed block. The header varint is (101 << 3) | 2 = 810, which needs two
                    // bytes, so every item costs two header bytes plus its length prefix.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken itemToken = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(itemToken, writer);
                }
            }
        }
        
        /// <summary>
        /// Reads a list response. Fields 1 to 3 are handled like the single-message response, and
        /// field 101 collects list items. The response is created on the first field or at the end
        /// if none came, so the result is never null.
        /// </summary>
        private static global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> Read(global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> response, global::ProtoBuf.ProtoReader reader)
        {
            global::TorneVik.Common.Error error = default(global::TorneVik.Common.Error);
            global::ProtoBuf.SubItemToken token = default(global::ProtoBuf.SubItemToken);
            global::TorneVik.Common.Error readError = default(global::TorneVik.Common.Error);
            bool isSuccess = default(bool);
            string trace = default(string);
            int fieldNumber;
            while (((fieldNumber = reader.ReadFieldHeader()) > 0))
            {
                switch (fieldNumber)
                {
                    case 1:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> newMsg = new global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg, reader);
                            response = newMsg;
                        }
                        // The existing Error, if any, becomes the target of the nested Read. It is
                        // replaced only by a non-null result.
                        error = response.Error;
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        readError = Read(error, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        if ((readError != null))
                        {
                            response.Error = readError;
                        }
                        continue;
                    case 2:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> newMsg0 = new global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg0, reader);
                            response = newMsg0;
                        }
                        // The boolean is read and assigned directly, so a repeated field 2 leaves
                        // the last value seen.
                        isSuccess = reader.ReadBoolean();
                        response.IsSuccess = isSuccess;
                        continue;
                    case 3:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> newMsg1 = new global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg1, reader);
                            response = newMsg1;
                        }
                        // Only a non-null Trace is assigned; otherwise the response keeps its
                        // previous Trace.
                        trace = reader.ReadString();
                        if ((trace != null))
                        {
                            response.Trace = trace;
                        }
                        continue;
                    case 101:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> newMsg2 = new global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg2, reader);
                            response = newMsg2;
                        }
                        // Items are appended to the existing Data list when there is one,
                        // otherwise to a new list. assigned keeps the original reference so the
                        // property is set later only if a new list was created.
                        global::System.Collections.Generic.List<global::TorneVik.Common.Message> data = response.Data;
                        global::System.Collections.Generic.List<global::TorneVik.Common.Message> assigned = data;
                        if ((data == null))
                        {
                            data = new global::System.Collections.Generic.List<global::TorneVik.Common.Message>();
                        }
                        // Stores the current field number (101) so TryReadFieldHeader consumes the
                        // next header only when it is also 101. Any other header is left for the
                        // outer loop.
                        int listFieldNumber = reader.FieldNumber;
                        // Every item is read into a null target, so each becomes a new Message
                        // rather than merging into a previous one. For example, three consecutive
                        // field-101 entries run this body three times and add three messages in
                        // stream order.
                        do
                        {
                            global::System.Collections.Generic.List<global::TorneVik.Common.Message> target = data;
                            global::TorneVik.Common.Message msg = null;
                            token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            global::TorneVik.Common.Message item = Read(msg, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            target.Add(item);
                        }
                        while (reader.TryReadFieldHeader(listFieldNumber));
                        // If data is still the original list, the items were appended in place and
                        // assigned becomes null, so the property is not reassigned. If a new list
                        // was made, assigned points to it and it is stored. Example: Data holding
                        // 2 messages plus 3 on the wire gives the same list object with 5 items,
                        // while a null Data gets a new list of 3.
                        if (((object)(assigned) != (object)(data)))
                        {
                            assigned = data;
                        }
                        else
                        {
                            assigned = null;
                        }
                        if ((assigned != null))
                        {
                            response.Data = assigned;
                        }
                        // If field-101 entries are interrupted by another field, this case runs
                        // again. response.Data then already holds the first run's list, so the
                        // later items are appended to it.
                        continue;
                }
                // Field numbers not handled above create the response if needed and are skipped,
                // so they never abort the read.
                if ((response == null))
                {
                    global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> newMsg3 = new global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>();
                    global::ProtoBuf.ProtoReader.NoteObject(newMsg3, reader);
                    response = newMsg3;
                }
                reader.SkipField();
            }
            // A body with no fields, e.g. an empty sub-item, still returns a new response with
            // default values.
            if ((response == null))
            {
                global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>> newMsg4 = new global::TorneVik.Common.Response<global::System.Collections.Generic.List<global::TorneVik.Common.Message>>();
                global::ProtoBuf.ProtoReader.NoteObject(newMsg4, reader);
                response = newMsg4;
            }
            return response;
        }
        
        /// <summary>
        /// Writes a single-message response using the same layout as the list variant, except that
        /// field 101 carries at most one Message. With Data set, the output is byte-for-byte
        /// identical to a list response holding that one message.
        /// </summary>
        private static void Write(global::TorneVik.Common.Response<global::TorneVik.Common.Message> response, global::ProtoBuf.ProtoWriter writer)
        {
            if ((response.GetType() != typeof(global::TorneVik.Common.Response<global::TorneVik.Common.Message>)))
            {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Response<global::TorneVik.Common.Message>), response.GetType());
            }
            global::TorneVik.Common.Error error = default(global::TorneVik.Common.Error);
            error = response.Error;
            // Error is omitted when null, so a successful response typically carries only fields 2
            // and 101.
            if ((error != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.SubItemToken errorToken = global::ProtoBuf.ProtoWriter.StartSubItem(error, writer);
                Write(error, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(errorToken, writer);
            }
            bool isSuccess = default(bool);
            isSuccess = response.IsSuccess;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteBoolean(isSuccess, writer);
            string trace = default(string);
            trace = response.Trace;
            if ((trace != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(trace, writer);
            }
            global::TorneVik.Common.Message data = default(global::TorneVik.Common.Message);
            data = response.Data;
            if ((data != null))
            {
                // Uses field number 101, the same number each list element uses, framed as one
                // length-prefixed Message.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(101, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.SubItemToken dataToken = global::ProtoBuf.ProtoWriter.StartSubItem(data, writer);
                Write(data, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(dataToken, writer);
            }
        }
        
        /// <summary>
        /// Reads a single-message response. Field 101 is read into the existing Data Message when
        /// there is one, so a second field-101 entry merges into the message from the first. Later
        /// fields overwrite earlier ones instead of replacing the whole object.
        /// </summary>
        private static global::TorneVik.Common.Response<global::TorneVik.Common.Message> Read(global::TorneVik.Common.Response<global::TorneVik.Common.Message> response, global::ProtoBuf.ProtoReader reader)
        {
            global::TorneVik.Common.Error error = default(global::TorneVik.Common.Error);
            global::ProtoBuf.SubItemToken errorToken = default(global::ProtoBuf.SubItemToken);
            global::TorneVik.Common.Error readError = default(global::TorneVik.Common.Error);
            bool isSuccess = default(bool);
            string trace = default(string);
            global::TorneVik.Common.Message data = default(global::TorneVik.Common.Message);
            global::ProtoBuf.SubItemToken dataToken = default(global::ProtoBuf.SubItemToken);
            global::TorneVik.Common.Message readData = default(global::TorneVik.Common.Message);
            int fieldNumber;
            while (((fieldNumber = reader.ReadFieldHeader()) > 0))
            {
                switch (fieldNumber)
                {
                    case 1:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::TorneVik.Common.Message> newMsg = new global::TorneVik.Common.Response<global::TorneVik.Common.Message>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg, reader);
                            response = newMsg;
                        }
                        // Handles Error the same way as the list response: the existing Error is
                        // the nested Read's target, and only a non-null result replaces it.
                        error = response.Error;
                        errorToken = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        readError = Read(error, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(errorToken, reader);
                        if ((readError != null))
                        {
                            response.Error = readError;
                        }
                        continue;
                    case 2:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::TorneVik.Common.Message> newMsg0 = new global::TorneVik.Common.Response<global::TorneVik.Common.Message>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg0, reader);
                            response = newMsg0;
                        }
                        isSuccess = reader.ReadBoolean();
                        response.IsSuccess = isSuccess;
                        continue;
                    case 3:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::TorneVik.Common.Message> newMsg1 = new global::TorneVik.Common.Response<global::TorneVik.Common.Message>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg1, reader);
                            response = newMsg1;
                        }
                        trace = reader.ReadString();
                        if ((trace != null))
                        {
                            response.Trace = trace;
                        }
                        continue;
                    case 101:
                        if ((response == null))
                        {
                            global::TorneVik.Common.Response<global::TorneVik.Common.Message> newMsg2 = new global::TorneVik.Common.Response<global::TorneVik.Common.Message>();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg2, reader);
                            response = newMsg2;
                        }
                        // The current Data is passed to the Message Read, which fills it in place
                        // when non-null or creates a new Message when null.
                        data = response.Data;
                        dataToken = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        readData = Read(data, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(dataToken, reader);
                        // A non-null result is stored. The Message Read never returns null, so
                        // this assignment runs every time field 101 is present.
                        if ((readData != null))
                        {
                            response.Data = readData;
                        }
                        continue;
                }
                if ((response == null))
                {
                    global::TorneVik.Common.Response<global::TorneVik.Common.Message> newMsg3 = new global::TorneVik.Common.Response<global::TorneVik.Common.Message>();
                    global::ProtoBuf.ProtoReader.NoteObject(newMsg3, reader);
                    response = newMsg3;
                }
                reader.SkipField();
            }
            if ((response == null))
            {
                global::TorneVik.Common.Response<global::TorneVik.Common.Message> newMsg4 = new global::TorneVik.Common.Response<global::TorneVik.Common.Message>();
                global::ProtoBuf.ProtoReader.NoteObject(newMsg4, reader);
                response = newMsg4;
            }
            return response;
        }
        
        /// <summary>
        /// Writes a create request as 1 ConverationId, 2 RecipientUserId, 3 Message text and 4
        /// Attachment create request. These numbers differ from Message, where the conversation id
        /// is field 2 and the text is field 4, so the two types cannot be read as each other.
        /// </summary>
        private static void Write(global::TorneVik.Common.MessageCreateRequest request, global::ProtoBuf.ProtoWriter writer)
        {
            if ((request.GetType() != typeof(global::TorneVik.Common.MessageCreateRequest)))
            {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.MessageCreateRequest), request.GetType());
            }
            string conversationId = default(string);
            conversationId = request.ConverationId;
            if ((conversationId != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(conversationId, writer);
            }
            int recipientUserId = default(int);
            recipientUserId = request.RecipientUserId;
            // RecipientUserId is always written, including 0, while the string and attachment
            // fields are skipped when null.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(recipientUserId, writer);
            string text = default(string);
            text = request.Message;
            if ((text != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
            global::TorneVik.Common.AttachmentCreateRequest attachment = default(global::TorneVik.Common.AttachmentCreateRequest);
            attachment = request.Attachment;
            // The attachment create request is written as a nested length-prefixed body through
            // its own Write overload.
            if ((attachment != null))
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(attachment, writer);
                Write(attachment, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        
        /// <summary>
        /// Reads a create request with the same rules as the other readers. The instance is created
        /// on the first field or at the end, unknown fields are skipped, and null strings leave
        /// properties untouched.
        /// </summary>
        private static global::TorneVik.Common.MessageCreateRequest Read(global::TorneVik.Common.MessageCreateRequest request, global::ProtoBuf.ProtoReader reader)
        {
            // text is reused for field 1 (ConverationId) and field 3 (Message); each case reads
            // into it fresh before assigning.
            string text = default(string);
            int recipientUserId = default(int);
            global::TorneVik.Common.AttachmentCreateRequest attachment = default(global::TorneVik.Common.AttachmentCreateRequest);
            global::ProtoBuf.SubItemToken token = default(global::ProtoBuf.SubItemToken);
            global::TorneVik.Common.AttachmentCreateRequest readAttachment = default(global::TorneVik.Common.AttachmentCreateRequest);
            int fieldNumber;
            while (((fieldNumber = reader.ReadFieldHeader()) > 0))
            {
                switch (fieldNumber)
                {
                    case 1:
                        if ((request == null))
                        {
                            global::TorneVik.Common.MessageCreateRequest newMsg = new global::TorneVik.Common.MessageCreateRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg, reader);
                            request = newMsg;
                        }
                        text = reader.ReadString();
                        if ((text != null))
                        {
                            request.ConverationId = text;
                        }
                        continue;
                    case 2:
                        if ((request == null))
                        {
                            global::TorneVik.Common.MessageCreateRequest newMsg0 = new global::TorneVik.Common.MessageCreateRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg0, reader);
                            request = newMsg0;
                        }
                        // The id is assigned as read, so a repeated field 2 keeps the last value
                        // and an absent one leaves the instance's existing value.
                        recipientUserId = reader.ReadInt32();
                        request.RecipientUserId = recipientUserId;
                        continue;
                    case 3:
                        if ((request == null))
                        {
                            global::TorneVik.Common.MessageCreateRequest newMsg1 = new global::TorneVik.Common.MessageCreateRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg1, reader);
                            request = newMsg1;
                        }
                        text = reader.ReadString();
                        if ((text != null))
                        {
                            request.Message = text;
                        }
                        continue;
                    case 4:
                        if ((request == null))
                        {
                            global::TorneVik.Common.MessageCreateRequest newMsg2 = new global::TorneVik.Common.MessageCreateRequest();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg2, reader);
                            request = newMsg2;
                        }
                        // The existing attachment request, if any, becomes the nested Read's
                        // target, and it is replaced only by a non-null result.
                        attachment = request.Attachment;
                        token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        readAttachment = Read(attachment, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        if ((readAttachment != null))
                        {
                            request.Attachment = readAttachment;
                        }
                        continue;
                }
                if ((request == null))
                {
                    global::TorneVik.Common.MessageCreateRequest newMsg3 = new global::TorneVik.Common.MessageCreateRequest();
                    global::ProtoBuf.ProtoReader.NoteObject(newMsg3, reader);
                    request = newMsg3;
                }
                reader.SkipField();
            }
            if ((request == null))
            {
                global::TorneVik.Common.MessageCreateRequest newMsg4 = new global::TorneVik.Common.MessageCreateRequest();
                global::ProtoBuf.ProtoReader.NoteObject(newMsg4, reader);
                request = newMsg4;
            }
            return request;
        }
        
        /// <summary>
        /// Writes a standalone MessageStatus as a field-1 varint. The mapping is Unknown→0,
        /// Unread→1, Sent→2 and Read→3, and any other value throws after the header is written.
        /// </summary>
        private static void Write(global::TorneVik.Common.MessageStatus status, global::ProtoBuf.ProtoWriter writer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            switch (status)
            {
                case global::TorneVik.Common.MessageStatus.Unknown:
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                    break;
                case global::TorneVik.Common.MessageStatus.Unread:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case global::TorneVik.Common.MessageStatus.Sent:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                case global::TorneVik.Common.MessageStatus.Read:
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, status);
                    break;
            }
        }
        
        /// <summary>
        /// Reads one Int32 with no field-header loop, so the reader must already be positioned on
        /// the value. The passed-in status is never returned unchanged: every mapped case
        /// overwrites it and every other number throws. For example, 2 gives Sent and 4 throws.
        /// </summary>
        private static global::TorneVik.Common.MessageStatus Read(global::TorneVik.Common.MessageStatus status, global::ProtoBuf.ProtoReader reader)
        {
            int read = default(int);
            read = reader.ReadInt32();
            switch (read)
            {
                case 0:
                    status = global::TorneVik.Common.MessageStatus.Unknown;
                    break;
                case 1:
                    status = global::TorneVik.Common.MessageStatus.Unread;
                    break;
                case 2:
                    status = global::TorneVik.Common.MessageStatus.Sent;
                    break;
                case 3:
                    status = global::TorneVik.Common.MessageStatus.Read;
                    break;
                default:
                    reader.ThrowEnumException(typeof(global::TorneVik.Common.MessageStatus), read);
                    break;
            }
            return status;
        }
        
        /// <summary>
        /// Writes a standalone MessageType with the same wire mapping the Message writer uses for
        /// field 5, so both forms agree on 1 for Chat and 2 for Winks.
        /// </summary>
        private static void Write(global::TorneVik.Common.MessageType messageType, global::ProtoBuf.ProtoWriter writer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            switch (messageType)
            {
                case global::TorneVik.Common.MessageType.Chat:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case global::TorneVik.Common.MessageType.Winks:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, messageType);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a bare Int32 and maps 1→Chat and 2→Winks. A 0 on the wire throws here, just as it
        /// does inside the Message reader.
        /// </summary>
        private static global::TorneVik.Common.MessageType Read(global::TorneVik.Common.MessageType messageType, global::ProtoBuf.ProtoReader reader)
        {
            int read = default(int);
            read = reader.ReadInt32();
            switch (read)
            {
                case 1:
                    messageType = global::TorneVik.Common.MessageType.Chat;
                    break;
                case 2:
                    messageType = global::TorneVik.Common.MessageType.Winks;
                    break;
                default:
                    reader.ThrowEnumException(typeof(global::TorneVik.Common.MessageType), read);
                    break;
            }
            return messageType;
        }
        
        /// <summary>
        /// Writes the enum's underlying integer with no mapping switch. Whatever numbers the
        /// members have go on the wire unchanged, and a value that matches no member is written
        /// without error.
        /// </summary>
        private static void Write(global::TorneVik.Common.PhantomUserType userType, global::ProtoBuf.ProtoWriter writer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            global::ProtoBuf.ProtoWriter.WriteInt32(((int)(userType)), writer);
        }
        
        /// <summary>
        /// Casts any Int32 to PhantomUserType, e.g. 42 becomes a PhantomUserType even if no member
        /// has that value. The incoming parameter is ignored, and no field header is read first.
        /// </summary>
        private static global::TorneVik.Common.PhantomUserType Read(global::TorneVik.Common.PhantomUserType userType, global::ProtoBuf.ProtoReader reader)
        {
            return ((global::TorneVik.Common.PhantomUserType)(reader.ReadInt32()));
        }
        
        /// <summary>
        /// Writes a PresenceDto as 1 LastActivity, only when it has a value, and 2 Status, always.
        /// Status is written even when it is Available, which maps to wire 0.
        /// </summary>
        private static void Write(global::TorneVik.Common.Presence.PresenceDto presence, global::ProtoBuf.ProtoWriter writer)
        {
            if ((presence.GetType() != typeof(global::TorneVik.Common.Presence.PresenceDto)))
            {
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::TorneVik.Common.Presence.PresenceDto), presence.GetType());
            }
            System.Nullable<System.DateTime> lastActivity = default(System.Nullable<System.DateTime>);
            lastActivity = presence.LastActivity;
            // A null LastActivity writes nothing, so the reader leaves that property as the target
            // instance holds it. A value uses the same nested DateTime framing as a message's
            // SentDate.
            if (lastActivity.HasValue)
            {
                System.DateTime lastActivityValue = default(System.DateTime);
                lastActivityValue = lastActivity.GetValueOrDefault();
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.BclHelpers.WriteDateTime(lastActivityValue, writer);
            }
            global::TorneVik.Common.Presence.PresenceStatus status = default(global::TorneVik.Common.Presence.PresenceStatus);
            status = presence.Status;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
            // The mapping is Available→0, Away→1, Busy→2 and Unknown→3. Unknown is 3 here but 0
            // for MessageStatus, so equal wire numbers do not mean equal meanings across the two
            // enums.
            switch (status)
            {
                case global::TorneVik.Common.Presence.PresenceStatus.Available:
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                    break;
                case global::TorneVik.Common.Presence.PresenceStatus.Away:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case global::TorneVik.Common.Presence.PresenceStatus.Busy:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                case global::TorneVik.Common.Presence.PresenceStatus.Unknown:
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, status);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a PresenceDto with lazy creation, skipping of unhandled fields, and a guaranteed
        /// non-null result, matching the other readers.
        /// </summary>
        private static global::TorneVik.Common.Presence.PresenceDto Read(global::TorneVik.Common.Presence.PresenceDto presence, global::ProtoBuf.ProtoReader reader)
        {
            // This initial Available is never what gets stored. The field-2 case overwrites it for
            // every mapped value and throws for any other.
            global::TorneVik.Common.Presence.PresenceStatus status = global::TorneVik.Common.Presence.PresenceStatus.Available;
            int fieldNumber;
            while (((fieldNumber = reader.ReadFieldHeader()) > 0))
            {
                switch (fieldNumber)
                {
                    case 1:
                        if ((presence == null))
                        {
                            global::TorneVik.Common.Presence.PresenceDto newMsg = new global::TorneVik.Common.Presence.PresenceDto();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg, reader);
                            presence = newMsg;
                        }
                        // Any field 1 sets LastActivity to a non-null value. Only the absence of
                        // the field can leave it empty.
                        System.Nullable<System.DateTime> lastActivity = new System.Nullable<System.DateTime>(global::ProtoBuf.BclHelpers.ReadDateTime(reader));
                        presence.LastActivity = lastActivity;
                        continue;
                    case 2:
                        if ((presence == null))
                        {
                            global::TorneVik.Common.Presence.PresenceDto newMsg0 = new global::TorneVik.Common.Presence.PresenceDto();
                            global::ProtoBuf.ProtoReader.NoteObject(newMsg0, reader);
                            presence = newMsg0;
                        }
                        int read = reader.ReadInt32();
                        // Reverses the write mapping, 0→Available, 1→Away, 2→Busy and 3→Unknown. A
                        // number such as 4 throws instead of falling back to Unknown.
                        switch (read)
                        {
                            case 0:
                                status = global::TorneVik.Common.Presence.PresenceStatus.Available;
                                break;
                            case 1:
                                status = global::TorneVik.Common.Presence.PresenceStatus.Away;
                                break;
                            case 2:
                                status = global::TorneVik.Common.Presence.PresenceStatus.Busy;
                                break;
                            case 3:
                                status = global::TorneVik.Common.Presence.PresenceStatus.Unknown;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(global::TorneVik.Common.Presence.PresenceStatus), read);
                                break;
                        }
                        presence.Status = status;
                        continue;
                }
                // Unhandled fields still create the instance and are skipped, so a presence record
                // with extra fields reads without error.
                if ((presence == null))
                {
                    global::TorneVik.Common.Presence.PresenceDto newMsg1 = new global::TorneVik.Common.Presence.PresenceDto();
                    global::ProtoBuf.ProtoReader.NoteObject(newMsg1, reader);
                    presence = newMsg1;
                }
                reader.SkipField();
            }
            // A presence body with no fields returns a new default PresenceDto instead of null.
            if ((presence == null))
            {
                global::TorneVik.Common.Presence.PresenceDto newMsg2 = new global::TorneVik.Common.Presence.PresenceDto();
                global::ProtoBuf.ProtoReader.NoteObject(newMsg2, reader);
                presence = newMsg2;
            }
            return presence;
        }
        
        /// <summary>
        /// Writes a standalone PresenceStatus with the same mapping as field 2 of PresenceDto,
        /// always under field number 1.
        /// </summary>
        private static void Write(global::TorneVik.Common.Presence.PresenceStatus status, global::ProtoBuf.ProtoWriter writer)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
            switch (status)
            {
                case global::TorneVik.Common.Presence.PresenceStatus.Available:
                    global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                    break;
                case global::TorneVik.Common.Presence.PresenceStatus.Away:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case global::TorneVik.Common.Presence.PresenceStatus.Busy:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                case global::TorneVik.Common.Presence.PresenceStatus.Unknown:
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, status);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a bare Int32 with no header loop and maps it as in the PresenceDto reader. The
        /// incoming status is either overwritten by a mapped case or the method throws, e.g. 1
        /// gives Away and 7 throws.
        /// </summary>
        private static global::TorneVik.Common.Presence.PresenceStatus Read(global::TorneVik.Common.Presence.PresenceStatus status, global::ProtoBuf.ProtoReader reader)
        {
            int read = default(int);
            read = reader.ReadInt32();
            switch (read)
            {
                case 0:
                    status = global::TorneVik.Common.Presence.PresenceStatus.Available;
                    break;
                case 1:
                    status = global::TorneVik.Common.Presence.PresenceStatus.Away;
                    break;
                case 2:
                    status = global::TorneVik.Common.Presence.PresenceStatus.Busy;
                    break;
                case 3:
                    status = global::TorneVik.Common.Presence.PresenceStatus.Unknown;
                    break;
                default:
                    reader.ThrowEnumException(typeof(global::TorneVik.Common.Presence.PresenceStatus), read);
                    break;
            }
            return status;
        }
    }
}
