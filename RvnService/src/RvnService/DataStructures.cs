/*
 * Declares the data contracts the WCF service exchanges with clients: sessions, video sources with
 * a nested telemetry device and its preset and trace lists, blocks of frames, command results,
 * computers, user commands, journal records and event types, plus a fault detail and a journal
 * sort enum. The data contract serializer writes only members marked DataMember or EnumMember. It
 * names contracts and members after their C# identifiers unless a Name is given, so renaming a
 * class, property or enum member changes what clients see on the wire.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using ESortTypeEx = RVNTLOLECompatibleLib.ESortType;
using System.Collections.Concurrent;

namespace RvnService {
	/// <summary>
	/// Element type of the list GetSessionList returns.
	/// </summary>
	[DataContract]
	public class SessionInfo {
		[DataMember]
		public int Id { get; set; }
		[DataMember]
		public string SessionId { get; set; }
		[DataMember]
		public string UserName { get; set; }
		[DataMember]
		public int TimeoutCounter { get; set; }
		[DataMember]
		public int ChannelCount { get; set; }
		[DataMember]
		public int StreamCount { get; set; }
	}

	/// <summary>
	/// Element type of GetFramesBlockList's result; reference members such as FrameList and Url
	/// travel as null when left unset, so consumers cannot assume an empty list.
	/// </summary>
	[DataContract]
	public class FrameBlock {
		[DataMember]
		public Guid SourceId { get; set; }
		[DataMember]
		public string StreamId { get; set; }
		[DataMember]
		public Guid TranslationId { get; set; }
		[DataMember]
		public string Url { get; set; }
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
		public List<Frame> FrameList { get; set; }
		[DataMember]
		public UInt32 Fps { get; set; }
		[DataMember]
		public UInt32 FramesPerBlock { get; set; }
	}

	[DataContract]
	public class Frame {
		[DataMember]
		public bool IsSkipped { get; set; }
		[DataMember]
		public DateTime FrameTime { get; set; }
	}

	/// <summary>
	/// Element type of both GetVideoSourceList and GetVideoSourceWithRecordsList; TelemetryDevice
	/// is serialized as a nested contract and may be null.
	/// </summary>
	[DataContract]
	public class VideoSource {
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
		public Guid StorageComputerGuid { get; set; }
		[DataMember]
		public string StorageComputerName { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public TelemetryDevice TelemetryDevice { get; set; }
	}


	/// <summary>
	/// Presets and Traces are independent lists, and either may arrive as null.
	/// </summary>
	[DataContract]
	public class TelemetryDevice {
		[DataMember]
		public Guid Id { get; set; }
		[DataMember]
		public long PTLProtPresetNumber { get; set; }
		[DataMember]
		public long MaxActiveDuration { get; set; }
		[DataMember]
		public long HardActiveDuration { get; set; }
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
		[DataMember]
		public List<Preset> Presets { get; set; }
		[DataMember]
		public List<Trace> Traces { get; set; }
	}

	[DataContract]
	public class Preset {
		[DataMember]
		public UInt32 Id { get; set; }
		[DataMember]
		public string Name { get; set; }
	}

	[DataContract]
	public class Trace {
		[DataMember]
		public UInt32 Id { get; set; }
		[DataMember]
		public string Name { get; set; }
	}

	/// <summary>
	/// Returned by ExecuteReplayCommand, ExecuteUserCommand, ControlPTZCommand and SendPTZCommand;
	/// HResult is a signed Int32, so a COM failure code with the high bit set arrives as a negative
	/// number.
	/// </summary>
	[DataContract]
	public class CommandResult {
		[DataMember]
		public Guid CustomerId { get; set; }
		[DataMember]
		public int BlockNumber { get; set; }
		[DataMember]
		public int FrameNumber { get; set; }
		[DataMember]
		public int HResult { get; set; }
		[DataMember]
		public string InfoDescription { get; set; }
	}

	[DataContract]
	public class ComputerInfo {
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public Guid Guid { get; set; }
	}

	[DataContract]
	public class UserCommandInfo {
		[DataMember]
		public Int32 ID { get; set; }
		[DataMember]
		public Int64 Order { get; set; }
		[DataMember]
		public String Name { get; set; }
		[DataMember]
		public Guid Guid { get; set; }
	}

	[DataContract]
	public class RvnJournalRecord {
		[DataMember]
		public String Description { get; set; }
		[DataMember]
		public Int32 ID { get; set; }
		[DataMember]
		public string EventType { get; set; }
		[DataMember]
		public DateTime Date { get; set; }
	}

	/// <summary>
	/// Fault detail named by every FaultContract in IRvnWcfService; it is a plain data contract
	/// rather than an Exception and reaches clients inside a FaultException of this type, and its
	/// public DataMember fields serialize like properties.
	/// </summary>
	[DataContract]
	public class RvnServiceOperationException {
		[DataMember]
		public string Message = default(String);
		[DataMember]
		public Int32 HResult = default(Int32);
	}

	/// <summary>
	/// Passed to GetJournal; the explicit Name fixes the contract name, and the serializer sends
	/// member names rather than numbers, so renaming a member breaks clients while the values 0
	/// through 4 matter only in code.
	/// </summary>
	[DataContract(Name = "ESortType")]
	public enum ESortType {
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
	/// Element type of GetEventTypesList; Value is UInt32, the same type as GetJournal's eventType
	/// parameter.
	/// </summary>
	[DataContract]
	public class EventTypesInfo {
		[DataMember]
		public string Name = default(String);
		[DataMember(Name = "Value")]
		public UInt32 Value = default(UInt32);
	}
}
