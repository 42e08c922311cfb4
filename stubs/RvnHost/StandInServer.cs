// Stand-in for the native video server's request machine and media translation manager, the two
// objects the server hands to RvnServiceHost.Start. It answers every named container that
// RvnWcfService sends, from the users, computers, cameras, user commands and event types of a
// data file, and from what was done on it: sessions, streams and the journal of what happened.
// Frames are copies of one blank JPEG. No camera is reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using RVNTLOLECompatibleLib;
using RVNTLLib;
using RvnESServerFrwkLib;

namespace RvnHost
{
    public class StandInServer : RvnESRequestMachine, RvnESMediaTranslationManager
    {
        const int S_OK = 0;
        const int E_INVALIDARG = unchecked((int)0x80070057);
        const int HR_E_LOGON_FAILED = unchecked((int)0x80040001);
        const int E_ACSCTRL_LNK_NOT_FOUND = unchecked((int)0x80040006);
        const int HR_E_USERNAME_PASSWORD_DOESNT_MATCH = unchecked((int)0x80041011);
        const int HR_E_WRONG_CAMERA = unchecked((int)0x80041018);
        const int HR_E_NO_RECORDS = unchecked((int)0x80041019);
        const uint PTL_CMD_DEV_PRESET_CLR = 130;
        const uint PTL_CMD_DEV_GET_TRACE_LIST = 133;

        class Translation
        {
            public Guid Id, Camera;
            public string Session, Channel, Stream;
            public int Fps, FramesInBlock, Width, Height;
            public bool IsReplay, Paused;
            // Frame BaseFrame shows media time BaseTime and was made at wall time BaseClock.
            public long BaseFrame;
            public DateTime BaseTime, BaseClock;

            public long FramesMade(DateTime now)
            {
                return Paused ? BaseFrame + 1 : BaseFrame + (long)((now - BaseClock).TotalSeconds * Fps) + 1;
            }

            public DateTime FrameTime(long frame)
            {
                return BaseTime.AddSeconds((double)(frame - BaseFrame) / Fps);
            }

            public void MoveTo(DateTime now, DateTime mediaTime, bool paused)
            {
                BaseFrame = Math.Max(0, FramesMade(now) - 1);
                BaseTime = mediaTime;
                BaseClock = now;
                Paused = paused;
            }
        }

        class JournalRecord
        {
            public uint Id, Type;
            public Guid Computer;
            public DateTime Time;
            public string Description;
        }

        readonly XElement _data;
        readonly string _framesFolder, _blankFrame;
        readonly object _lock = new object();
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        readonly List<Translation> _translations = new List<Translation>();
        readonly List<JournalRecord> _journal = new List<JournalRecord>();
        readonly Dictionary<Guid, List<JournalRecord>> _journalRequests = new Dictionary<Guid, List<JournalRecord>>();

        public StandInServer(string dataFile, string framesFolder, string blankFrame)
        {
            _data = XElement.Load(dataFile);
            _framesFolder = framesFolder;
            _blankFrame = blankFrame;
        }

        #region Named containers
        static IRvnNamedContainer Nc(string name, params object[] fields)
        {
            var nc = new RvnNamedContainerClass();
            nc.Initialize(name, "", 0);
            for (int i = 0; i < fields.Length; i += 2)
            {
                var value = fields[i + 1];
                nc.Add((string)fields[i], value is Guid ? ((Guid)value).ToString("B").ToUpper() : value);
            }
            return nc;
        }

        static IRvnArray Array(IEnumerable<object> items)
        {
            var array = new RvnArrayClass();
            foreach (var item in items) array.Add(item);
            return array;
        }

        static object Field(object nc, string name)
        {
            return ((IRvnNamedContainer)nc).Get(name);
        }

        static Guid GuidField(object nc, string name)
        {
            var value = Field(nc, name);
            return value == null ? Guid.Empty : new Guid((string)value);
        }

        static IRvnNamedContainer Failure(int hr)
        {
            return Nc("NCResultDescription", "hrResult", hr);
        }
        #endregion

        #region Data file
        static Guid Id(XElement e, string attribute = "id")
        {
            return new Guid((string)e.Attribute(attribute));
        }

        XElement Computer(Guid id)
        {
            return _data.Element("computers").Elements().FirstOrDefault(c => Id(c) == id);
        }

        XElement Camera(Guid id)
        {
            return _data.Element("cameras").Elements().FirstOrDefault(c => Id(c) == id);
        }

        /// <summary>
        /// The cameras or commands a user may use: those its attribute of that name lists, or all
        /// when it has none.
        /// </summary>
        static IEnumerable<XElement> Allowed(XElement user, IEnumerable<XElement> items, string attribute)
        {
            var allowed = (string)user.Attribute(attribute);
            return items.Where(item => allowed == null || allowed.Contains((string)item.Attribute("id")));
        }

        IRvnNamedContainer InfoComputer(Guid id)
        {
            return Nc("InfoComputer", "ID", id, "Name", (string)Computer(id).Attribute("name"));
        }

        uint EventType(string kind)
        {
            return (uint)_data.Element("eventTypes").Elements().First(t => (string)t.Attribute("kind") == kind).Attribute("value");
        }

        Guid LocalComputer
        {
            get { return Id(_data.Element("computers").Elements().First()); }
        }

        /// <summary>
        /// Checks the user and password of a connection; a session seen for the first time is
        /// opened and its sign-in written to the journal.
        /// </summary>
        int LogOn(object connectionParams, out XElement user)
        {
            var name = (string)Field(connectionParams, "bstrName");
            user = _data.Element("users").Elements().FirstOrDefault(u => (string)u.Attribute("name") == name);
            if (user == null) return HR_E_LOGON_FAILED;
            if ((string)user.Attribute("password") != (string)Field(connectionParams, "bstrPassword")) return HR_E_USERNAME_PASSWORD_DOESNT_MATCH;

            var session = (string)Field(connectionParams, "bstrUserSessionId");
            if (!_sessions.ContainsKey(session))
            {
                _sessions[session] = name;
                Log(EventType("signin"), LocalComputer, "Вход пользователя " + name);
            }
            return S_OK;
        }

        void Log(uint type, Guid computer, string description)
        {
            _journal.Add(new JournalRecord { Id = (uint)_journal.Count + 1, Type = type, Computer = computer, Time = DateTime.Now, Description = description });
        }
        #endregion

        #region Request machine
        class Connection : IRvnESRConnection
        {
            public StandInServer Server;
            public object Params;

            public RvnRequestResult CreateRequest(object request)
            {
                return new RequestResult { Request = request };
            }

            public void ExecuteRequest(RvnRequestResult result)
            {
                var requestResult = (RequestResult)result;
                lock (Server._lock)
                {
                    XElement user;
                    int hr = Server.LogOn(Params, out user);
                    requestResult.Result = hr != S_OK ? Failure(hr) : Server.Answer((IRvnNamedContainer)requestResult.Request, user);
                }
            }
        }

        class RequestResult : RvnRequestResult
        {
            public object Request, Result;

            public int GetState()
            {
                return Result == null ? (int)ERvnRequestResultState.erv_rsRequestExecuting : (int)ERvnRequestResultState.erv_rsRequestCompleted;
            }

            public object GetResult()
            {
                return Result;
            }
        }

        public IRvnESRConnection CreateConnection(object connectionParams)
        {
            return new Connection { Server = this, Params = connectionParams };
        }

        IRvnNamedContainer Answer(IRvnNamedContainer request, XElement user)
        {
            var computer = GuidField(request, "guidComputer");
            var cameras = Allowed(user, _data.Element("cameras").Elements(), "cameras").Where(c => computer == Guid.Empty || Id(c, "owner") == computer);
            var commands = Allowed(user, _data.Element("commands").Elements(), "commands");
            switch (request.GetContainerName())
            {
                case "NCRequestComputers":
                    return Nc("NCResultComputers", "Computers", Array(_data.Element("computers").Elements().Select(c => InfoComputer(Id(c)))));

                case "NCRequestSources":
                    return Nc("NCResultSources", "Sources", Array(cameras.Select(SourceInfo)));

                case "NCRequestSourcesWithRecords":
                    return Nc("NCResultSourcesWithRecords", "Sources", Array(cameras.Where(c => (bool?)c.Attribute("records") == true).Select(c => Nc("NCInfoSourcesWithRecords",
                        "guidSource", Id(c), "bstrName", (string)c.Attribute("name"), "fIsIpDevice", new IntPtr((bool?)c.Attribute("ipDevice") == true ? 1 : 0),
                        "ncCompOwner", InfoComputer(Id(c, "owner")), "ncCompWriter", InfoComputer(Id(c, "writer")), "ncCompStorage", InfoComputer(Id(c, "storage"))))));

                case "NCRequestUserCommand":
                    return Nc("NCResultUserCommand", "UserEvents", Array(commands.Select(c => Nc("NCInfoUserCommand",
                        "bstrName", (string)c.Attribute("name"), "guidEventID", Id(c), "dwEventOrder", (uint)c.Attribute("order")))));

                case "NCExecUserCommand":
                    var commandId = GuidField(Field(request, "UserEvent"), "guidEventID");
                    var command = commands.FirstOrDefault(c => Id(c) == commandId);
                    if (command == null) return Nc("NCExecUserCommandResult", "hrResult", E_INVALIDARG);
                    Log(EventType("command"), LocalComputer, "Выполнена команда " + (string)command.Attribute("name"));
                    return Nc("NCExecUserCommandResult", "hrResult", S_OK);

                case "NCRequestEventTypes":
                    return Nc("NCResultEventTypes", "Items", Array(_data.Element("eventTypes").Elements().Select(t => Nc("NCEventTypeInfo",
                        "Name", (string)t.Attribute("name"), "Value", (uint)t.Attribute("value")))));

                case "NCRequestGetJournal":
                    return Nc("NCResultGetJournal", "RequestID", OpenJournal(request, computer));

                case "NCRequestGetJournalCount":
                    List<JournalRecord> counted;
                    if (!_journalRequests.TryGetValue(GuidField(request, "guidRequest"), out counted)) return Failure(E_INVALIDARG);
                    return Nc("NCResultGetJournalCount", "Count", (uint)counted.Count);

                case "NCRequestELog":
                    List<JournalRecord> records;
                    if (!_journalRequests.TryGetValue(GuidField(request, "guidRequest"), out records)) return Failure(E_INVALIDARG);
                    return Nc("NCResultELog", "Events", Array(records.Skip((int)(uint)Field(request, "Start")).Take((int)(uint)Field(request, "Count")).Select(r => Nc("NCInfoELog",
                        "dwEventID", r.Id, "dwType", r.Type, "bstrType", TypeName(r.Type), "dtTime", r.Time.ToOADate(), "bstrDescription", r.Description))));

                case "NCCloseJournalRequest":
                    _journalRequests.Remove(GuidField(request, "RequestID"));
                    return Nc("NCCloseJournalResult");

                case "NCPTLCommandControl":
                    return PtzAnswer(request, "NCPTLCommandControlResult", Guid.NewGuid(), null);

                case "NCPTLCommand":
                    return PtzAnswer(request, "NCPTLCommandResult", GuidField(request, "guidCustomerId"), (uint)Field(request, "dwPTLCmd"));
            }
            return Failure(E_INVALIDARG);
        }

        IRvnNamedContainer SourceInfo(XElement camera)
        {
            var source = Nc("NCInfoSource", "guidSource", Id(camera), "bstrName", (string)camera.Attribute("name"),
                "fIsIpDevice", new IntPtr((bool?)camera.Attribute("ipDevice") == true ? 1 : 0), "ncCompOwner", InfoComputer(Id(camera, "owner")));
            var ptz = camera.Element("ptz");
            if (ptz != null)
            {
                source.Add("guidPTL", Id(ptz).ToString("B").ToUpper());
                source.Add("PTLPtotocolCaps", Nc("NCPTLPtotocolCaps", "dwPTLProtCaps", Convert.ToUInt32((string)ptz.Attribute("caps"), 16),
                    "dwPTLProtPresetNumber", (uint)ptz.Elements("preset").Count(), "dwMaxActiveDuration", (uint)ptz.Attribute("maxActive"), "dwHardActiveDuration", (uint)ptz.Attribute("hardActive")));
                source.Add("Presets", Array(ptz.Elements("preset").Select(p => Nc("NCPtlPresetInfo", "Id", (uint)p.Attribute("id"), "bstrName", (string)p.Attribute("name")))));
                source.Add("Traces", Array(ptz.Elements("trace").Select(p => Nc("NCPtlTraceInfo", "Id", (uint)p.Attribute("id"), "bstrName", (string)p.Attribute("name")))));
            }
            return source;
        }

        string TypeName(uint type)
        {
            return (string)_data.Element("eventTypes").Elements().First(t => (uint)t.Attribute("value") == type).Attribute("name");
        }

        /// <summary>
        /// Takes the records of the time range, computer and type asked for, in the order asked
        /// for, and keeps them under a new request id until the request is closed.
        /// </summary>
        Guid OpenJournal(IRvnNamedContainer request, Guid computer)
        {
            var from = DateTime.FromOADate((double)Field(request, "dtFrom"));
            var to = DateTime.FromOADate((double)Field(request, "dtTo"));
            var type = (uint)Field(request, "dwEventType");
            var records = _journal.Where(r => r.Time >= from && r.Time <= to && (computer == Guid.Empty || r.Computer == computer) && (type == 0 || r.Type == type));

            Func<JournalRecord, IComparable> key;
            switch ((ESortType)(uint)Field(request, "dwSortType"))
            {
                case ESortType.SortByType: key = r => TypeName(r.Type); break;
                case ESortType.SortByDate: key = r => r.Time; break;
                case ESortType.SortByDescription: key = r => r.Description; break;
                default: key = r => r.Id; break;
            }
            var sorted = (bool)Field(request, "fAscending") ? records.OrderBy(key).ThenBy(r => r.Id) : records.OrderByDescending(key).ThenByDescending(r => r.Id);

            var id = Guid.NewGuid();
            _journalRequests[id] = sorted.ToList();
            return id;
        }

        IRvnNamedContainer PtzAnswer(IRvnNamedContainer request, string resultName, Guid customerId, uint? command)
        {
            var ptlId = GuidField(request, "guidPTL");
            var ptz = _data.Element("cameras").Elements().Select(c => c.Element("ptz")).FirstOrDefault(p => p != null && Id(p) == ptlId);
            int hr = S_OK;
            if (ptz == null)
            {
                hr = E_ACSCTRL_LNK_NOT_FOUND;
            }
            else if (command == PTL_CMD_DEV_PRESET_CLR || command == PTL_CMD_DEV_GET_TRACE_LIST)
            {
                var param = (uint)Field(request, "dwPTLCmdParam");
                if (!ptz.Elements(command == PTL_CMD_DEV_PRESET_CLR ? "preset" : "trace").Any(p => (uint)p.Attribute("id") == param))
                    hr = E_INVALIDARG;
            }

            var translation = _translations.FirstOrDefault(t => t.Id == GuidField(request, "guidTranslationId"));
            long frame = translation != null ? translation.FramesMade(DateTime.Now) - 1 : 0;
            return Nc(resultName, "guidCustomerId", customerId, "hrResult", hr, "bstrInfo", "",
                "dwBlockNumber", translation != null ? (uint)(frame / translation.FramesInBlock) : 0u, "dwFrameNumber", (uint)frame);
        }
        #endregion

        #region Translation manager
        static COMException Error(int hr)
        {
            return new COMException(null, hr);
        }

        Translation FindTranslation(object request)
        {
            var translation = _translations.FirstOrDefault(t => t.Id == GuidField(request, "guidTranslationId"));
            if (translation == null) throw Error(E_INVALIDARG);
            return translation;
        }

        void Stop(Translation translation)
        {
            _translations.Remove(translation);
            var camera = Camera(translation.Camera);
            Log(EventType("streamStop"), Id(camera, "owner"), "Остановлена трансляция камеры " + (string)camera.Attribute("name"));
        }

        public object StartTranslation(object request)
        {
            lock (_lock)
            {
                var connection = Field(request, "ncConectionParams");
                XElement user;
                int hr = LogOn(connection, out user);
                if (hr != S_OK) return Failure(hr);

                var source = Field(request, "ncSource");
                var camera = Allowed(user, _data.Element("cameras").Elements(), "cameras").FirstOrDefault(c => Id(c) == GuidField(source, "guidSource"));
                if (camera == null || Id(camera, "owner") != GuidField(Field(source, "ncCompOwner"), "ID")) return Failure(HR_E_WRONG_CAMERA);

                bool isReplay = (bool)Field(request, "fReplay");
                if (isReplay && (bool?)camera.Attribute("records") != true) return Failure(HR_E_NO_RECORDS);

                var now = DateTime.Now;
                var translation = new Translation
                {
                    Id = Guid.NewGuid(),
                    Camera = Id(camera),
                    Session = (string)Field(connection, "bstrUserSessionId"),
                    Channel = (string)Field(request, "bstrChannelId"),
                    Stream = (string)Field(request, "bstrStreamId"),
                    Fps = Math.Max(1, (int)Field(request, "lFPS")),
                    FramesInBlock = Math.Max(1, (int)Field(request, "lFramesInBlock")),
                    Width = (int)Field(request, "lWidth"),
                    Height = (int)Field(request, "lHeight"),
                    IsReplay = isReplay,
                    BaseTime = isReplay ? DateTime.SpecifyKind(DateTime.FromOADate((double)Field(request, "dateReplayTime")), DateTimeKind.Local) : now,
                    BaseClock = now
                };
                _translations.Add(translation);
                Log(EventType("streamStart"), Id(camera, "owner"), (isReplay ? "Начато воспроизведение записи камеры " : "Начата трансляция камеры ") + (string)camera.Attribute("name"));

                return Nc("NCResultStartTranslation", "guidTranslationId", translation.Id);
            }
        }

        /// <summary>
        /// The translations of the request's channel in its connection's session; a connection
        /// that does not log on fails with its code.
        /// </summary>
        List<Translation> ChannelOf(object request)
        {
            var connection = Field(request, "ncConectionParams");
            XElement user;
            int hr = LogOn(connection, out user);
            if (hr != S_OK) throw Error(hr);
            var session = (string)Field(connection, "bstrUserSessionId");
            var channel = (string)Field(request, "bstrChannelId");
            return _translations.Where(t => t.Session == session && t.Channel == channel).ToList();
        }

        public void StopTranslation(object request)
        {
            lock (_lock)
            {
                ChannelOf(request);
                Stop(FindTranslation(request));
            }
        }

        public void StopChannel(object request)
        {
            lock (_lock)
            {
                foreach (var translation in ChannelOf(request))
                    Stop(translation);
            }
        }

        /// <summary>
        /// The newest blocks of each stream of the channel; the last one holds the frames made so
        /// far, at the stream's fps since it started or was last moved.
        /// </summary>
        public object GetNewFrameBlocks(object request)
        {
            lock (_lock)
            {
                var now = DateTime.Now;
                var blocks = new List<object>();
                foreach (var t in ChannelOf(request))
                {
                    long made = t.FramesMade(now);
                    long lastBlock = (made - 1) / t.FramesInBlock;
                    for (long block = Math.Max(0, lastBlock - (int)Field(request, "dwLastBlockCount") + 1); block <= lastBlock; block++)
                    {
                        long first = block * t.FramesInBlock, last = Math.Min(first + t.FramesInBlock, made) - 1;
                        var map = string.Concat(Enumerable.Range(0, (int)(last - first + 1)).Select(i => "x" + t.FrameTime(first + i).ToFileTimeUtc() + ";"));
                        blocks.Add(Nc("NCInfoFrameBlock", "guidSource", t.Camera, "bstrStreamId", t.Stream, "guidTranslationId", t.Id,
                            "dwBlockNumber", (uint)block, "bstrFileUrl", "", "dwStartFrame", (uint)first, "dwEndFrame", (uint)last,
                            "dwFrameWidth", (uint)t.Width, "dwFrameHeight", (uint)t.Height, "dwFps", (uint)t.Fps, "dwFramesPerBlock", (uint)t.FramesInBlock, "bstrFramesMap", map));
                    }
                }
                return Nc("NCResultFrameBlocks", "FrameBlocks", Array(blocks));
            }
        }

        /// <summary>
        /// Writes the frame into the frames folder as a copy of the blank JPEG and gives its path.
        /// </summary>
        public object ExtractFrame(object request)
        {
            lock (_lock)
            {
                var translation = FindTranslation(request);
                int frame = (int)Field(request, "dwFrameNumber");
                if (frame < 0 || frame >= translation.FramesMade(DateTime.Now)) throw Error(E_INVALIDARG);

                var path = Path.Combine(_framesFolder, string.Format("{0:N}_{1}.jpg", translation.Id, frame));
                File.Copy(_blankFrame, path, true);
                return Nc("NCResultFramePath", "bstrFilePath", path);
            }
        }

        /// <summary>
        /// "stop" and "pause" hold the play position, "start" and "play" go on from it, and
        /// "setReplayTime" moves it to the time given.
        /// </summary>
        public object ExecuteReplayCommand(object request)
        {
            lock (_lock)
            {
                var translation = FindTranslation(request);
                var now = DateTime.Now;
                var position = translation.FrameTime(Math.Max(0, translation.FramesMade(now) - 1));
                switch ((string)Field(request, "bstrCommand"))
                {
                    case "stop":
                    case "pause":
                        translation.MoveTo(now, position, true);
                        break;
                    case "start":
                    case "play":
                        translation.MoveTo(now, position, false);
                        break;
                    case "setReplayTime":
                        translation.MoveTo(now, DateTime.FromFileTimeUtc(long.Parse((string)Field(request, "bstrPlayTime"))).ToLocalTime(), false);
                        break;
                    default:
                        throw Error(E_INVALIDARG);
                }
                long frame = Math.Max(0, translation.FramesMade(now) - 1);
                return Nc("NCExecuteReplayCommandResult", "dwBlockNumber", (uint)(frame / translation.FramesInBlock), "dwFrameNumber", (uint)frame);
            }
        }

        public object GetSessionList()
        {
            lock (_lock)
            {
                return Array(_sessions.Select(s => Nc("NCSessionItem", "bstrUserSessionId", s.Key, "bstrUserName", s.Value,
                    "dwChannelCount", _translations.Where(t => t.Session == s.Key).Select(t => t.Channel).Distinct().Count(),
                    "dwStreamCount", _translations.Count(t => t.Session == s.Key))));
            }
        }

        public void CloseSession(string sessionId)
        {
            lock (_lock)
            {
                foreach (var translation in _translations.Where(t => t.Session == sessionId).ToList())
                    Stop(translation);
                _sessions.Remove(sessionId);
            }
        }
        #endregion
    }
}
