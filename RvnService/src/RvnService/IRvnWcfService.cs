/*
 * Declares the WCF service contract that clients call. Every operation takes userName and
 * userPassword, every one except GetSessionList also takes a sessionId, and every one declares
 * RvnServiceOperationException as its fault detail. StartVideoStream returns a Guid, and
 * StopVideoStream, ExtractFrame, ExecuteReplayCommand, ControlPTZCommand and SendPTZCommand each
 * take a Guid translationId. GetJournal also returns a Guid, and GetJournalCount, GetJournalRange
 * and CloseJournalRequest take a Guid requestId. Operation and parameter names become message
 * element names, so renaming either breaks existing clients.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Drawing;

using RVNTLOLECompatibleLib;

namespace RvnService {
    [ServiceContract]
    public interface IRvnWcfService {
        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<ComputerInfo> GetComputerList(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<VideoSource> GetVideoSourceWithRecordsList(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<VideoSource> GetVideoSourceList(string sessionId, string userName, string userPassword);

        /// <summary>
        /// lastBlocksCount is a signed int, so the contract itself lets zero or negative values
        /// reach the service.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<FrameBlock> GetFramesBlockList(string sessionId, string channelId, int lastBlocksCount, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<SessionInfo> GetSessionList(string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<UserCommandInfo> GetUserCommandList(string sessionId, string userName, string userPassword);

        /// <summary>
        /// Fifteen parameters, each bound by name in the message, including videoWindowResulution
        /// and requestResulution as spelled; System.Drawing.Size travels as a serializable struct.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        Guid StartVideoStream(string sessionId, Guid sourceId, Guid sourceOwnerId, Guid sourceWriterId, Size videoWindowResulution, Size requestResulution, Int32 quality, Int32 fps, Int32 framesInBlock, bool isReplay, DateTime playDateTime, string channelId, string streamId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        void StopVideoStream(string sessionId, string channelId, Guid translationId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        void StopVideoChannel(string sessionId, string channelId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        void OpenSession(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        void CloseSession(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        string ExtractFrame(string sessionId, Guid translationId, Int32 frameNumber, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        CommandResult ExecuteReplayCommand(string sessionId, Guid translationId, string command, DateTime datePlayTime, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        CommandResult ExecuteUserCommand(string sessionId, Guid commandId, string userName, string userPassword);

        /// <summary>
        /// sortType resolves to RvnService.ESortType rather than the library type of the same name,
        /// because members of the enclosing namespace are looked up before the file-level using
        /// directive.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        Guid GetJournal(string sessionId, DateTime beginTime, DateTime endTime, Guid guidComputer, UInt32 eventType, bool isAscending, ESortType sortType, UInt32 timeOutMillisec, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        void CloseJournalRequest(string sessionId, Guid requestId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        Int32 GetJournalCount(string sessionId, Guid requestId, string userName, string userPassword);

        /// <summary>
        /// startIndex and count are UInt32, so clients cannot send negative values, while
        /// GetJournalCount returns a signed Int32.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<RvnJournalRecord> GetJournalRange(string sessionId, Guid requestId, UInt32 startIndex, UInt32 count, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        CommandResult ControlPTZCommand(string sessionId, Guid translationId, Guid ptlGuid, Guid ptlOwner, UInt32 ptlCommand, UInt32 ptlCommandParams, string userName, string userPassword);

        /// <summary>
        /// Differs from ControlPTZCommand only by the extra customerId, a Guid like the CustomerId
        /// field of the CommandResult both operations return.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        CommandResult SendPTZCommand(string sessionId, Guid translationId, Guid customerId, Guid ptlGuid, Guid ptlOwnerGuid, UInt32 ptlCommand, UInt32 ptlCommandParams, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(RvnServiceOperationException))]
        List<EventTypesInfo> GetEventTypesList(string sessionId, string userName, string userPassword);
    }
}
