// Stand-in for the listener interfaces of the Gotye voice chat SDK: the callbacks that GotyeAPI
// delivers from MainLoop, grouped by what they report (sign-in, messages and talk, playback, rooms).
using System.Collections.Generic;

namespace gotye
{
    /// <summary>
    /// What AddListener takes; a listener gets the callbacks of each interface below it implements.
    /// </summary>
    public interface GotyeListener
    {
    }

    public interface LoginListener : GotyeListener
    {
        void onLogin(GotyeStatusCode code, GotyeUser user);

        void onLogout(GotyeStatusCode code);

        void onReconnecting(GotyeStatusCode code, GotyeUser currentUser);
    }

    public interface ChatListener : GotyeListener
    {
        void onSendMessage(GotyeStatusCode code, GotyeMessage message);

        void onReceiveMessage(GotyeMessage message);

        void onDownloadMediaInMessage(GotyeStatusCode code, GotyeMessage message);

        void onReport(GotyeStatusCode code, GotyeMessage message);

        void onStartTalk(GotyeStatusCode code, GotyeChatTarget target, bool isRealTime);

        void onStopTalk(GotyeStatusCode code, bool realtime, GotyeMessage message);

        void onDecodeMessage(GotyeStatusCode code, GotyeMessage message);

        void onGetMessageList(GotyeStatusCode code, List<GotyeMessage> list);

        void onSetGroupMsgConfig(GotyeStatusCode code, GotyeGroup group, GotyeGroupMsgConfig msgConfig);

        void onGetGroupMsgConfig(GotyeStatusCode code, GotyeGroup group, GotyeGroupMsgConfig msgConfig);

        void onGetOfflineMessageList(GotyeStatusCode code, List<GotyeMessage> msgList);

        void onGetHistoryMessageList(GotyeStatusCode code, List<GotyeMessage> msgList);

        void onStartAPNS(GotyeStatusCode code);

        void onStopAPNS(GotyeStatusCode code);

        void onUpdateUnreadMessageCount(GotyeStatusCode code);

        void onGetLastMessage(GotyeChatTarget target, GotyeMessage message);

        void onGetSessionList(List<GotyeChatTarget> list);

        void onGetUnreadMessageCount(GotyeChatTarget target, int count);

        void onGetTotalUnreadMessageCount(int count);

        void onGetTotalUnreadMessageCountOfTypes(List<GotyeChatTargetType> types, int count);
    }

    public interface PlayListener : GotyeListener
    {
        void onPlayStart(GotyeStatusCode code, GotyeMessage message);

        void onPlaying(GotyeStatusCode code, int position);

        void onPlayStop();

        void onPlayStartReal(GotyeStatusCode code, GotyeRoom room, GotyeUser who);
    }

    public interface RoomListener : GotyeListener
    {
        void onEnterRoom(GotyeStatusCode code, GotyeRoom room);

        void onLeaveRoom(GotyeStatusCode code, GotyeRoom room);

        void onGetRoomList(GotyeStatusCode code, int pageIndex, List<GotyeRoom> curPageRoomList, List<GotyeRoom> allRoomList);

        void onGetRoomMemberList(GotyeStatusCode code, GotyeRoom room, int pageIndex, List<GotyeUser> currentPageMembers, List<GotyeUser> totalMembers);

        void onGetLocalRoomList(List<GotyeRoom> curPageRoomList);

        void onGetRoomDetail(GotyeStatusCode code, GotyeRoom room);

        void onGetRoomStatus(GotyeRoom room, bool In);

        void onGetRoomRealtimeStatus(GotyeRoom room, bool support);
    }
}
