/*
 * Declares the client side of a WCF video service: a contract interface that carries the service's
 * wire names, a ClientBase proxy that forwards each call to its channel, and the data contracts
 * those calls carry. A caller creates AlrovelWcfServiceClient, whose endpoint is read from
 * configuration under the contract's ConfigurationName. It passes the session id and the user's
 * name and password on every call, and disposing the client aborts or closes the channel. Faults
 * declared on the operations reach the caller as FaultException<AlrovelServiceOperationException>.
 * All data contracts share the one XML namespace held in DataNamespace, and two of them use wire
 * names that differ from their class names.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Alrovel.Service
{
    /// <summary>
    /// Client side of RvnService's IRvnWcfService: the wire names are the service's, the
    /// operations are those the web site calls. Members the service sends beyond these are ignored.
    /// </summary>
    [ServiceContract(Name = "IRvnWcfService", Namespace = "http://tempuri.org/", ConfigurationName = "Alrovel.Service.IAlrovelWcfService")]
    public interface IAlrovelWcfService
    {
        /// <summary>
        /// Each operation's SOAP action joins the contract namespace, the contract name
        /// IRvnWcfService and the method name with slashes, and each parameter name becomes an
        /// element of the request body, so renaming a method or a parameter breaks the match with
        /// the service. The FaultContract on every operation lets a fault whose detail is
        /// AlrovelServiceOperationException reach the caller as
        /// FaultException&lt;AlrovelServiceOperationException&gt;. Without it, a plain
        /// FaultException would be raised and the detail would be lost.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        ComputerInfo[] GetComputerList(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        VideoSource[] GetVideoSourceWithRecordsList(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        VideoSource[] GetVideoSourceList(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        FrameBlock[] GetFramesBlockList(string sessionId, string channelId, int lastBlocksCount, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        UserCommandInfo[] GetUserCommandList(string sessionId, string userName, string userPassword);

        /// <summary>
        /// The parameter names, videoWindowResulution and requestResulution among them, are sent as
        /// element names of the request, so they have to keep their spelling as it stands.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        Guid StartVideoStream(string sessionId, Guid sourceId, Guid sourceOwnerId, Guid sourceWriterId, Size videoWindowResulution, Size requestResulution, int quality, int fps, int framesInBlock, bool isReplay, DateTime playDateTime, string channelId, string streamId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        void StopVideoStream(string sessionId, string channelId, Guid translationId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        void StopVideoChannel(string sessionId, string channelId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        void OpenSession(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        void CloseSession(string sessionId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        string ExtractFrame(string sessionId, Guid translationId, int frameNumber, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        CommandResult ExecuteReplayCommand(string sessionId, Guid translationId, string command, DateTime datePlayTime, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        CommandResult ExecuteUserCommand(string sessionId, Guid commandId, string userName, string userPassword);

        /// <summary>
        /// eventType and timeOutMillisec are unsigned, and sortType goes on the wire as the name of
        /// an ESortType member, so only values that are members of that enum can be sent.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        Guid GetJournal(string sessionId, DateTime beginTime, DateTime endTime, Guid guidComputer, uint eventType, bool isAscending, ESortType sortType, uint timeOutMillisec, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        void CloseJournalRequest(string sessionId, Guid requestId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        int GetJournalCount(string sessionId, Guid requestId, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        AlrovelJournalRecord[] GetJournalRange(string sessionId, Guid requestId, uint startIndex, uint count, string userName, string userPassword);

        [OperationContract]
        [FaultContract(typeof(AlrovelServiceOperationException), Name = "RvnServiceOperationException")]
        EventTypesInfo[] GetEventTypesList(string sessionId, string userName, string userPassword);
    }

    /// <summary>
    /// The class declares no constructor, so it is built only through the implicit parameterless
    /// one, which makes ClientBase take the configured client endpoint whose contract is
    /// Alrovel.Service.IAlrovelWcfService. Listing IDisposable again among the bases makes the
    /// explicit Dispose below replace ClientBase's own, which only closes, for using blocks and any
    /// other call through IDisposable.
    /// </summary>
    public class AlrovelWcfServiceClient : ClientBase<IAlrovelWcfService>, IAlrovelWcfService, IDisposable
    {
        /// <summary>
        /// A faulted channel is aborted: closing it would throw and hide the error that faulted it.
        /// </summary>
        void IDisposable.Dispose()
        {
            // In any other state Close shuts the channel down gracefully; a client that is already
            // closed or aborted is left as it is, so disposing it twice does nothing more.
            if (State == CommunicationState.Faulted) Abort();
            else Close();
        }

        public ComputerInfo[] GetComputerList(string sessionId, string userName, string userPassword)
        {
            // Channel creates the proxy channel on first access, and that channel opens on the
            // first call made through it. Every method of this class forwards its arguments
            // unchanged in the same way, so a declared service fault arrives as
            // FaultException<AlrovelServiceOperationException> and a transport failure as a
            // CommunicationException or TimeoutException.
            return Channel.GetComputerList(sessionId, userName, userPassword);
        }

        public VideoSource[] GetVideoSourceWithRecordsList(string sessionId, string userName, string userPassword)
        {
            return Channel.GetVideoSourceWithRecordsList(sessionId, userName, userPassword);
        }

        public VideoSource[] GetVideoSourceList(string sessionId, string userName, string userPassword)
        {
            return Channel.GetVideoSourceList(sessionId, userName, userPassword);
        }

        public FrameBlock[] GetFramesBlockList(string sessionId, string channelId, int lastBlocksCount, string userName, string userPassword)
        {
            return Channel.GetFramesBlockList(sessionId, channelId, lastBlocksCount, userName, userPassword);
        }

        public UserCommandInfo[] GetUserCommandList(string sessionId, string userName, string userPassword)
        {
            return Channel.GetUserCommandList(sessionId, userName, userPassword);
        }

        public Guid StartVideoStream(string sessionId, Guid sourceId, Guid sourceOwnerId, Guid sourceWriterId, Size videoWindowResulution, Size requestResulution, int quality, int fps, int framesInBlock, bool isReplay, DateTime playDateTime, string channelId, string streamId, string userName, string userPassword)
        {
            return Channel.StartVideoStream(sessionId, sourceId, sourceOwnerId, sourceWriterId, videoWindowResulution, requestResulution, quality, fps, framesInBlock, isReplay, playDateTime, channelId, streamId, userName, userPassword);
        }

        public void StopVideoStream(string sessionId, string channelId, Guid translationId, string userName, string userPassword)
        {
            Channel.StopVideoStream(sessionId, channelId, translationId, userName, userPassword);
        }

        public void StopVideoChannel(string sessionId, string channelId, string userName, string userPassword)
        {
            Channel.StopVideoChannel(sessionId, channelId, userName, userPassword);
        }

        public void OpenSession(string sessionId, string userName, string userPassword)
        {
            Channel.OpenSession(sessionId, userName, userPassword);
        }

        public void CloseSession(string sessionId, string userName, string userPassword)
        {
            Channel.CloseSession(sessionId, userName, userPassword);
        }

        public string ExtractFrame(string sessionId, Guid translationId, int frameNumber, string userName, string userPassword)
        {
            return Channel.ExtractFrame(sessionId, translationId, frameNumber, userName, userPassword);
        }

        public CommandResult ExecuteReplayCommand(string sessionId, Guid translationId, string command, DateTime datePlayTime, string userName, string userPassword)
        {
            return Channel.ExecuteReplayCommand(sessionId, translationId, command, datePlayTime, userName, userPassword);
        }

        public CommandResult ExecuteUserCommand(string sessionId, Guid commandId, string userName, string userPassword)
        {
            return Channel.ExecuteUserCommand(sessionId, commandId, userName, userPassword);
        }

        public Guid GetJournal(string sessionId, DateTime beginTime, DateTime endTime, Guid guidComputer, uint eventType, bool isAscending, ESortType sortType, uint timeOutMillisec, string userName, string userPassword)
        {
            return Channel.GetJournal(sessionId, beginTime, endTime, guidComputer, eventType, isAscending, sortType, timeOutMillisec, userName, userPassword);
        }

        public void CloseJournalRequest(string sessionId, Guid requestId, string userName, string userPassword)
        {
            Channel.CloseJournalRequest(sessionId, requestId, userName, userPassword);
        }

        public int GetJournalCount(string sessionId, Guid requestId, string userName, string userPassword)
        {
            return Channel.GetJournalCount(sessionId, requestId, userName, userPassword);
        }

        public AlrovelJournalRecord[] GetJournalRange(string sessionId, Guid requestId, uint startIndex, uint count, string userName, string userPassword)
        {
            return Channel.GetJournalRange(sessionId, requestId, startIndex, count, userName, userPassword);
        }

        public EventTypesInfo[] GetEventTypesList(string sessionId, string userName, string userPassword)
        {
            return Channel.GetEventTypesList(sessionId, userName, userPassword);
        }
    }

    /// <summary>
    /// Each DataMember is named on the wire after its property, and DataContractSerializer writes
    /// and expects members in alphabetical order, not in the order written here. Properties can
    /// therefore be reordered freely but not renamed. A member that an incoming message lacks keeps
    /// its type's default, such as null or Guid.Empty.
    /// </summary>
    [DataContract(Namespace = DataNamespace.Value)]
    public class ComputerInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// A contract without a Name of its own, like this one, is named on the wire after its class,
    /// so renaming the class changes the name its messages must carry.
    /// </summary>
    [DataContract(Namespace = DataNamespace.Value)]
    public class VideoSource
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public bool IsIpDevice { get; set; }
        [DataMember]
        public Guid OwnerId { get; set; }
        [DataMember]
        public string OwnerName { get; set; }
        [DataMember]
        public Guid SourceWriterGuid { get; set; }
        [DataMember]
        public string SourceWriterName { get; set; }
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// This is null when the message has no such member or a nil one.
        /// </summary>
        [DataMember]
        public TelemetryDevice TelemetryDevice { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class TelemetryDevice
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public bool CanMove { get; set; }
        [DataMember]
        public bool CanDiagonalMove { get; set; }
        [DataMember]
        public bool CanFocus { get; set; }
        [DataMember]
        public bool CanZoom { get; set; }
        [DataMember]
        public bool CanPreset { get; set; }
        [DataMember]
        public bool CanTrace { get; set; }
        /// <summary>
        /// Presets and Traces are null when the member is missing and empty arrays when an empty
        /// list is sent.
        /// </summary>
        [DataMember]
        public Preset[] Presets { get; set; }
        [DataMember]
        public Trace[] Traces { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class Preset
    {
        [DataMember]
        public uint Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class Trace
    {
        [DataMember]
        public uint Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class CommandResult
    {
        [DataMember]
        public Guid CustomerId { get; set; }
        [DataMember]
        public int BlockNumber { get; set; }
        [DataMember]
        public int FrameNumber { get; set; }
        /// <summary>
        /// HResult is a signed int, so failure codes with the top bit set arrive negative:
        /// 0x80040001 reads as -2147221503, which is why the HResults enum writes its members with
        /// unchecked casts.
        /// </summary>
        [DataMember]
        public int HResult { get; set; }
        [DataMember]
        public string InfoDescription { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class FrameBlock
    {
        [DataMember]
        public Guid SourceId { get; set; }
        [DataMember]
        public string StreamId { get; set; }
        [DataMember]
        public Guid TranslationId { get; set; }
        [DataMember]
        public string Url { get; set; }
        /// <summary>
        /// The numbers here are long or uint, wider than the int BlockNumber and FrameNumber of
        /// CommandResult, so copying them from one type to the other needs an explicit cast.
        /// </summary>
        [DataMember]
        public long BlockNumber { get; set; }
        [DataMember]
        public long StartFrameNumber { get; set; }
        [DataMember]
        public long LastFrameNumber { get; set; }
        [DataMember]
        public long FrameWidth { get; set; }
        [DataMember]
        public long FrameHeight { get; set; }
        [DataMember]
        public Frame[] FrameList { get; set; }
        [DataMember]
        public uint Fps { get; set; }
        [DataMember]
        public uint FramesPerBlock { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class Frame
    {
        [DataMember]
        public bool IsSkipped { get; set; }
        [DataMember]
        public DateTime FrameTime { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class UserCommandInfo
    {
        [DataMember]
        public long Order { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid Guid { get; set; }
    }

    [DataContract(Namespace = DataNamespace.Value)]
    public class EventTypesInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public uint Value { get; set; }
    }

    /// <summary>
    /// Name gives this class the wire name RvnJournalRecord, so the C# class can be renamed without
    /// touching the messages. This type and the fault detail below are the only contracts whose
    /// Name differs from their class name.
    /// </summary>
    [DataContract(Name = "RvnJournalRecord", Namespace = DataNamespace.Value)]
    public class AlrovelJournalRecord
    {
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string EventType { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// This is the detail type named by the FaultContract on each operation. Its name and namespace
    /// must equal those of the fault that is sent, or the client raises a plain FaultException
    /// instead. It is not an Exception subclass, only a data contract read from
    /// FaultException&lt;T&gt;.Detail.
    /// </summary>
    [DataContract(Name = "RvnServiceOperationException", Namespace = DataNamespace.Value)]
    public class AlrovelServiceOperationException
    {
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public int HResult { get; set; }
    }

    /// <summary>
    /// With EnumMember attributes the members go on the wire by name, not by number, so the numbers
    /// may change but the names may not. Serializing a value that is not a member, such as
    /// (ESortType)7, throws.
    /// </summary>
    [DataContract(Namespace = DataNamespace.Value)]
    public enum ESortType
    {
        [EnumMember]
        NoSorting = 0,
        [EnumMember]
        SortByNumber = 1,
        [EnumMember]
        SortByType = 2,
        [EnumMember]
        SortByDate = 3,
        [EnumMember]
        SortByDescription = 4
    }

    /// <summary>
    /// Attribute arguments must be compile-time constants, hence a const. The value has the form
    /// DataContractSerializer gives by default to types declared in a CLR namespace named
    /// RvnService, so these contracts carry that XML namespace although they are declared in
    /// Alrovel.Service.
    /// </summary>
    static class DataNamespace
    {
        public const string Value = "http://schemas.datacontract.org/2004/07/RvnService";
    }
}
