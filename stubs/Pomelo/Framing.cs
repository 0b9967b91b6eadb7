// Stand-in for the Pomelo wire protocol: the framing that the client replacement (PomeloClient.cs) and
// the stand-in game server (stubs/GameServer) share. It is ours, not Pomelo's wire format, and it
// needs only Json.cs beside it (no UnityEngine), so the server compiles both files in.
//
// Each message is a frame: a 4-byte big-endian length, then that many bytes of UTF-8 JSON, always one
// object. The object's "type" says what it is:
//   client -> server  {"type":"handshake","user":{...}}              first message; "user" is absent
//                                                                    for the gate ({"tag":t} for a connector)
//   server -> client  {"type":"handshake","body":{...}}              the handshake reply
//   client -> server  {"type":"request","id":n,"route":r,"body":{...}}
//   server -> client  {"type":"response","id":n,"body":{...}}       n is the request's id
//   client -> server  {"type":"notify","route":r,"body":{...}}       no reply
//   server -> client  {"type":"push","route":r,"body":{...}}         body should carry "__route":r (the
//                                                                    client adds it when missing)
// Ids are unsigned 32-bit numbers counted by the client from 1. A connection ends when either side
// closes the socket; there is no heartbeat.
using System;
using System.IO;
using System.Text;

public static class Framing
{
    public const string Handshake = "handshake";
    public const string Request = "request";
    public const string Response = "response";
    public const string Notify = "notify";
    public const string Push = "push";

    /// <summary>
    /// Frames longer than this are refused as garbage.
    /// </summary>
    public const int MaxLength = 16 * 1024 * 1024;

    public static JsonObject HandshakeMessage(JsonObject user)
    {
        var message = new JsonObject();
        message.Add("type", Handshake);
        if (user != null)
        {
            message.Add("user", user);
        }
        return message;
    }

    public static JsonObject HandshakeReply(JsonObject body)
    {
        return Message(Handshake, null, null, body);
    }

    public static JsonObject RequestMessage(uint id, string route, JsonObject body)
    {
        return Message(Request, id, route, body);
    }

    public static JsonObject ResponseMessage(uint id, JsonObject body)
    {
        return Message(Response, id, null, body);
    }

    public static JsonObject NotifyMessage(string route, JsonObject body)
    {
        return Message(Notify, null, route, body);
    }

    public static JsonObject PushMessage(string route, JsonObject body)
    {
        return Message(Push, null, route, body);
    }

    /// <summary>
    /// A message of that type; the id and the route are left out where null.
    /// </summary>
    static JsonObject Message(string type, uint? id, string route, JsonObject body)
    {
        var message = new JsonObject();
        message.Add("type", type);
        if (id != null)
        {
            message.Add("id", id.Value);
        }
        if (route != null)
        {
            message.Add("route", route);
        }
        message.Add("body", body ?? new JsonObject());
        return message;
    }

    public static string TypeOf(JsonObject message)
    {
        object value;
        return message.TryGetValue("type", out value) ? value as string : null;
    }

    public static string RouteOf(JsonObject message)
    {
        object value;
        return message.TryGetValue("route", out value) ? value as string : null;
    }

    public static uint IdOf(JsonObject message)
    {
        object value;
        return message.TryGetValue("id", out value) && value != null ? Convert.ToUInt32(value) : 0;
    }

    /// <summary>
    /// The "body" object; null when absent.
    /// </summary>
    public static JsonObject BodyOf(JsonObject message)
    {
        object value;
        return message.TryGetValue("body", out value) ? value as JsonObject : null;
    }

    /// <summary>
    /// The "user" object of a client's handshake; null for the gate.
    /// </summary>
    public static JsonObject UserOf(JsonObject message)
    {
        object value;
        return message.TryGetValue("user", out value) ? value as JsonObject : null;
    }

    public static byte[] Encode(JsonObject message)
    {
        var payload = Encoding.UTF8.GetBytes(message.ToString());
        var frame = new byte[4 + payload.Length];
        frame[0] = (byte)(payload.Length >> 24);
        frame[1] = (byte)(payload.Length >> 16);
        frame[2] = (byte)(payload.Length >> 8);
        frame[3] = (byte)payload.Length;
        Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
        return frame;
    }

    /// <summary>
    /// Writes one frame. Callers that write from several threads lock around it.
    /// </summary>
    public static void Write(Stream stream, JsonObject message)
    {
        var frame = Encode(message);
        stream.Write(frame, 0, frame.Length);
        stream.Flush();
    }

    /// <summary>
    /// Reads one frame; null when the other side closed the connection between frames. A connection
    /// closed inside a frame throws EndOfStreamException; a bad length or bad JSON throws
    /// InvalidDataException.
    /// </summary>
    public static JsonObject Read(Stream stream)
    {
        var header = new byte[4];
        if (!ReadFully(stream, header, true))
        {
            return null;
        }
        var length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
        if (length < 0 || length > MaxLength)
        {
            throw new InvalidDataException("Bad frame length " + length);
        }
        var payload = new byte[length];
        ReadFully(stream, payload, false);
        try
        {
            return JsonObject.Parse(Encoding.UTF8.GetString(payload));
        }
        catch (Exception e)
        {
            throw new InvalidDataException("Bad frame: " + e.Message, e);
        }
    }

    static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
    {
        var done = 0;
        while (done < buffer.Length)
        {
            var n = stream.Read(buffer, done, buffer.Length - done);
            if (n <= 0)
            {
                if (done == 0 && endAllowed)
                {
                    return false;
                }
                throw new EndOfStreamException("Connection closed inside a frame");
            }
            done += n;
        }
        return true;
    }
}
