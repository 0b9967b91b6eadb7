// Stand-in for the data types of the Gotye voice chat SDK: chat targets (users, rooms, groups),
// messages with their media, and the status codes and modes that its calls take and give.
namespace gotye
{
    public enum GotyeStatusCode
    {
        CodeOK,
        CodeWaitingCallback,
        CodeVoiceTooShort,
        CodeRecorderBusy,
        CodeRequestMicFailed,
        CodeNotLoginYet,
        CodeNotInRoom,
        CodeNotRecording,
        CodeInvalidArgument,
    }

    /// <summary>
    /// The voice effect of a recording. The game casts it from the int its server sends, so the
    /// values are fixed: 0 records the voice as it is.
    /// </summary>
    public enum GotyeWhineMode
    {
        None = 0,
        Whine = 1,
    }

    public enum GotyeMessageType
    {
        Text,
        Image,
        Audio,
        Custom,
    }

    public enum GotyeChatTargetType
    {
        User,
        Room,
        Group,
    }

    /// <summary>
    /// What a message can be sent to or come from.
    /// </summary>
    public class GotyeChatTarget
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return GetType().Name + " " + ID + (string.IsNullOrEmpty(Name) ? string.Empty : " '" + Name + "'");
        }
    }

    /// <summary>
    /// A user; the game signs in with its UID as the name.
    /// </summary>
    public class GotyeUser : GotyeChatTarget
    {
        public GotyeUser(string name)
        {
            Name = name;
        }
    }

    public class GotyeRoom : GotyeChatTarget
    {
        public GotyeRoom(long roomId)
        {
            ID = roomId;
        }
    }

    public class GotyeGroup : GotyeChatTarget
    {
    }

    /// <summary>
    /// The message settings of a group; named only by the listener callbacks.
    /// </summary>
    public class GotyeGroupMsgConfig
    {
    }

    /// <summary>
    /// The recorded part of a message; Duration is in milliseconds.
    /// </summary>
    public class GotyeMedia
    {
        public int Duration { get; set; }
    }

    public class GotyeMessage
    {
        public GotyeMessageType Type { get; set; }

        public GotyeMedia Media { get; set; }

        public GotyeUser Sender { get; set; }

        public GotyeChatTarget Receiver { get; set; }

        public override string ToString()
        {
            var media = Media == null ? string.Empty : " " + Media.Duration + " ms";
            return Type + media + " from " + Sender + " to " + Receiver;
        }
    }
}
