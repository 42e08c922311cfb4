/*
 * Exposes a WCF service that turns each client call into a request to a video server and turns the
 * reply into plain result objects such as computers, video sources, frame blocks, sessions,
 * journal records and PTZ command results. Every operation builds NamedContainerWrapper containers
 * from its arguments. Query-style calls go through ExecuteRequest, which opens a connection on the
 * shared request machine held by RvnServiceHost and polls the request until it completes.
 * Streaming, frame and session calls go straight to the shared translation manager on
 * RvnServiceHost. Failure HRESULTs, from COM exceptions or from an error container in a reply, are
 * turned by TreatException into a FaultException carrying the code and a localized message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.ServiceModel;

using RvnESServerFrwkLib;

using RvnService.Properties;

namespace RvnService
{
    /// <summary>
    /// A single service instance serves every call and calls may run at once, so per-call data has
    /// to stay in locals; the class keeps no mutable fields, only constants.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RvnWcfService : IRvnWcfService
    {
        #region Result Codes
        /// <summary>
        /// Standard COM and Win32-derived HRESULTs, matched against codes from COM exceptions and
        /// from hrResult fields in replies.
        /// </summary>
        private const int S_OK = 0;
        /// <summary>
        /// A hex literal above int.MaxValue is a uint, so the unchecked cast is needed to keep the
        /// same bit pattern as a negative int; for example 0x80004005 becomes -2147467259.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        private const int E_INVALIDARG = unchecked((int)0x80070057);
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);
        private const int RPC_S_CALL_FAILED = unchecked((int)0x800706BE);

        /// <summary>
        /// Codes in the 0x8004xxxx range are interface-specific HRESULTs returned by the server;
        /// TreatException and GetPtzErrorDescription map them to messages.
        /// </summary>
        private const int HR_E_LOGON_FAILED = unchecked((int)0x80040001);
        private const int E_ACSCTRL_LNK_NO_ACCESS = unchecked((int)0x80040002);
        private const int HR_E_SERVER_UNAVAILABLE = unchecked((int)0x80040004);
        private const int HR_E_CAPTURE_FAILED = unchecked((int)0x80040005);
        private const int E_ACSCTRL_LNK_NOT_FOUND = unchecked((int)0x80040006);

        /// <summary>
        /// A second block of server-specific codes, also matched by TreatException and
        /// GetPtzErrorDescription.
        /// </summary>
        private const int HR_E_USERNAME_PASSWORD_DOESNT_MATCH = unchecked((int)0x80041011);
        private const int HR_E_USER_NOT_HAVE_NEEDED_RIGHTS = unchecked((int)0x80041012);
        private const int HR_E_CONNECTION_LIMIT_REACHED = unchecked((int)0x80041013);
        private const int HR_E_VIDEONET_DOESNT_WORK = unchecked((int)0x80041014);
        private const int HR_E_ANOTHER_USER_LOGONED = unchecked((int)0x80041015);
        private const int E_ACSCTRL_PTLC_NOT_INITED = unchecked((int)0x80041016);
        private const int E_ACSCTRL_PTLC_OCCUPIED = unchecked((int)0x80041017);
        private const int HR_E_WRONG_CAMERA = unchecked((int)0x80041018);
        private const int HR_E_NO_RECORDS = unchecked((int)0x80041019);
        private const int HR_E_NO_CONNECTION_TO_REMOTE_VN = unchecked((int)0x80041021);
        private const int HR_E_STREAM_ACCESS_DENIED = unchecked((int)0x80041022);
        #endregion

        #region Private Functions
        /// <summary>
        /// Checks a reply object for an error description: only an NCResultDescription container is
        /// inspected, and any other reply type passes through untouched, so errors reported inside
        /// typed result containers are not caught here.
        /// </summary>
        private void ThrowOnError(Object spResultUnk)
        {
            // The reply is tested for the container type first, because wrapping it under the
            // wrong type name is not what the wrapper is built for.
            if (NamedContainerWrapper.IsObject(spResultUnk, "NCResultDescription"))
            {
                NamedContainerWrapper spDescr = new NamedContainerWrapper(spResultUnk, "NCResultDescription");
                // The unbox needs the boxed value to be an int exactly; a boxed uint would throw
                // InvalidCastException here.
                int hr = (int)spDescr["hrResult"];
                if (hr != S_OK)
                {
                    // TreatException always throws, so a nonzero hrResult never returns to the
                    // caller of ThrowOnError.
                    TreatException(hr);
                }
            }
        }
        /// <summary>
        ///   Runs the request.
        /// </summary>
        private Object ExecuteRequest(string sessionId, NamedContainerWrapper ncRequestSources, string userName, string userPassword)
        {
            // Credentials and the client's session ID travel with every connection, so each
            // request is authenticated and tied to its session on the server.
            NamedContainerWrapper ncConnectionParams = new NamedContainerWrapper("NCECreateConnectionParams", new KeyValuePair<string, object>("bstrName", userName),
                                                                                                                     new KeyValuePair<string, object>("bstrPassword", userPassword),
                                                                                                                     new KeyValuePair<string, object>("bstrUserSessionId", sessionId));
            object ncResult = null;

            // Everything from creating the connection to reading the result is inside this try, so
            // COM failures and the timeout below all reach the same catch and become faults.
            try
            {
                // _requestMachine is a static shared by every concurrent call of this singleton
                // service; each call opens its own connection on it.
                IRvnESRConnection pConnection = RvnServiceHost._requestMachine.CreateConnection(ncConnectionParams.NContainer);
                RvnRequestResult pResult = pConnection.CreateRequest(ncRequestSources.NContainer);

                // ExecuteRequest here only starts the work; the result object becomes usable once
                // its state reports completion, which the loop below waits for.
                pConnection.ExecuteRequest(pResult);

                bool bLoop = true;

                // icycles++ < 300 allows checks for icycles 0 through 299, so at most 300 checks
                // with a 100 ms sleep after each unfinished one, about 30 seconds in all.
                int icycles = 0;
                // The loop ends either when the request reports completion (bLoop turns false) or
                // when the 300 checks are used up while bLoop is still true.
                while (bLoop && icycles++ < 300)
                {
                    if ((ERvnRequestResultState)pResult.GetState() != ERvnRequestResultState.erv_rsRequestCompleted)
                    {
                        Thread.Sleep(100);
                    }
                    else
                    {
                        bLoop = false;
                    }
                }

                // A bLoop still true means the request never completed in the allowed time.
                if (bLoop)
                {
                    // This TimeoutException is caught by the catch below in the same method, not
                    // by the caller; it matches none of the cases in TreatException, so the fault
                    // gets no message from the switch.
                    throw new TimeoutException();
                }

                // GetResult is read only after the completed state has been seen.
                ncResult = pResult.GetResult();
            }
            catch (System.Exception ex)
            {
                // GetHRForException gives the HRESULT for any exception: the COM error code for
                // COM failures, the exception's own HResult otherwise.
                int hr = Marshal.GetHRForException(ex);
                // TreatException throws, so control leaves the method here and ncResult stays
                // unread.
                TreatException(hr);
            }

            // A completed request can still carry a server error as an NCResultDescription reply;
            // this turns it into a fault before any caller tries to read it as a typed result.
            ThrowOnError(ncResult);

            // The raw reply is returned unwrapped; each caller wraps it with the container type
            // name it expects for its own request.
            return ncResult;
        }
#endregion

        #region Service Functions
        /// <summary>
        /// Lists the computers known to the server by sending an NCRequestComputers request and
        /// mapping each InfoComputer entry to a ComputerInfo.
        /// </summary>
        public List<ComputerInfo> GetComputerList(string sessionId, string userName, string userPassword)
        {
            List<ComputerInfo> defaultList = new List<ComputerInfo>();
            // The request container has no fields; its type name alone selects the query.
            NamedContainerWrapper ncRequestComputers = new NamedContainerWrapper("NCRequestComputers");

            // Faults from login, timeout or server errors propagate from here, so the method
            // returns a list only on success.
            var ncResult = ExecuteRequest(sessionId, ncRequestComputers, userName, userPassword);

            // Get source list from the result
            NamedContainerWrapper ncResultSources = new NamedContainerWrapper(ncResult, "NCResultComputers");
            // Computers is a server array; RvnArrayWrapper makes it enumerable, and an empty array
            // gives an empty list.
            RvnArrayWrapper arrComputers = new RvnArrayWrapper(ncResultSources["Computers"]);


            // Entries keep the server's order; no sorting or filtering is applied.
            foreach (Object objComp in arrComputers)
            {
                NamedContainerWrapper ncInfoComputer = new NamedContainerWrapper(objComp, "InfoComputer");

                // The ID comes back as a string; new Guid(string) throws FormatException if it is
                // not in a GUID format, which would abort the whole list.
                ComputerInfo computerInfo = new ComputerInfo
                {
                    Guid = new Guid((string)ncInfoComputer["ID"]),
                    Name = (string)ncInfoComputer["Name"]
                };
                defaultList.Add(computerInfo);
            }

            // Returns a new list on every call; nothing is cached between calls.
            return defaultList;
        }

        /// <summary>
        /// Lists the video sources that have records, each with the three computers that own, write
        /// and store it, using an NCRequestSourcesWithRecords query.
        /// </summary>
        public List<VideoSource> GetVideoSourceWithRecordsList(string sessionId, string userName, string userPassword)
        {
            List<VideoSource> defaultList = new List<VideoSource>();
            // guidComputer is sent as Guid.Empty; the method has no parameter for it.
            NamedContainerWrapper ncRequestSources = new NamedContainerWrapper("NCRequestSourcesWithRecords", new KeyValuePair<string, object>("guidComputer", Guid.Empty));

            var ncResult = ExecuteRequest(sessionId, ncRequestSources, userName, userPassword);

            // Get source list from the result
            NamedContainerWrapper ncResultSources = new NamedContainerWrapper(ncResult, "NCResultSourcesWithRecords");
            // The reply type is NCResultSourcesWithRecords, matching the request type; a different
            // reply type would not match this wrapper.
            RvnArrayWrapper arrSources = new RvnArrayWrapper(ncResultSources["Sources"]);


            foreach (Object objSource in arrSources)
            {
                NamedContainerWrapper ncInfoSourcesWithRecords = new NamedContainerWrapper(objSource, "NCInfoSourcesWithRecords");
                // Each computer field is itself a nested InfoComputer container with ID and Name,
                // unpacked the same way as in GetComputerList.
                NamedContainerWrapper ncCompOwner = new NamedContainerWrapper(ncInfoSourcesWithRecords["ncCompOwner"], "InfoComputer");
                NamedContainerWrapper ncCompWriter = new NamedContainerWrapper(ncInfoSourcesWithRecords["ncCompWriter"], "InfoComputer");
                NamedContainerWrapper ncCompStorage = new NamedContainerWrapper(ncInfoSourcesWithRecords["ncCompStorage"], "InfoComputer");

                // fIsIpDevice arrives boxed as an IntPtr, so any nonzero value maps to true and
                // zero to false.
                VideoSource videoSource = new VideoSource
                {
                    Name = (string)ncInfoSourcesWithRecords["bstrName"],
                    Id = new Guid((string)ncInfoSourcesWithRecords["guidSource"]),
                    IsIpDevice = ((IntPtr)ncInfoSourcesWithRecords["fIsIpDevice"]) != IntPtr.Zero,
                    OwnerId = new Guid((string)ncCompOwner["ID"]),
                    OwnerName = (string)ncCompOwner["Name"],
                    SourceWriterGuid = new Guid((string)ncCompWriter["ID"]),
                    SourceWriterName = (string)ncCompWriter["Name"],
                    StorageComputerGuid = new Guid((string)ncCompStorage["ID"]),
                    StorageComputerName = (string)ncCompStorage["Name"]
                };

                defaultList.Add(videoSource);
            }

            return defaultList;
        }

        /// <summary>
        /// Lists every video source with its owner computer and, for sources with a PTZ device, the
        /// device's capabilities, presets and traces.
        /// </summary>
        public List<VideoSource> GetVideoSourceList(string sessionId, string userName, string userPassword)
        {
            List<VideoSource> defaultList = new List<VideoSource>();
            // Same request shape as GetVideoSourceWithRecordsList, but with the NCRequestSources
            // type, so the reply carries no writer or storage computers.
            NamedContainerWrapper ncRequestSources = new NamedContainerWrapper("NCRequestSources", new KeyValuePair<string, object>("guidComputer", Guid.Empty));

            var ncResult = ExecuteRequest(sessionId, ncRequestSources, userName, userPassword);

            // Get source list from the result
            NamedContainerWrapper ncResultSources = new NamedContainerWrapper(ncResult, "NCResultSources");
            RvnArrayWrapper arrSources = new RvnArrayWrapper(ncResultSources["Sources"]);


            // For each source a VideoSource is built first; TelemetryDevice is attached only when
            // a PTZ GUID is present, otherwise it stays unset.
            foreach (Object objSource in arrSources)
            {
                // Each array element is unwrapped as NCInfoSource; the owner is a nested
                // InfoComputer container.
                NamedContainerWrapper ncInfoSource = new NamedContainerWrapper(objSource, "NCInfoSource");
                NamedContainerWrapper ncCompOwner = new NamedContainerWrapper(ncInfoSource["ncCompOwner"], "InfoComputer");
                VideoSource videoSource = new VideoSource
                {
                    Id = new Guid((string)ncInfoSource["guidSource"]),
                    OwnerId = new Guid((string)ncCompOwner["ID"]),
                    OwnerName = (string)ncCompOwner["Name"],
                    Name = (string)ncInfoSource["bstrName"],
                    IsIpDevice = ((IntPtr)ncInfoSource["fIsIpDevice"]) != IntPtr.Zero
                };

                //Если устройство поддерживает PTZ
                if (ncInfoSource["guidPTL"] != null)
                {
                    /* codes:
                    dwPTLProtCaps ::=
                    PTL_CAN_MOVE |                 0x00000000
                    PTL_CAN_DIAGONAL_MOVE |        0x00000001
                    PTL_CAN_FOCUS |                0x00000002
                    PTL_CAN_ZOOM |                 0x00000004

                    PTL_CAN_PRESET |               0x00000010
                    PTL_CAN_TRACE |                0x00000100
                    */

                    NamedContainerWrapper ptlProtCapsWrapper = new NamedContainerWrapper(ncInfoSource["PTLPtotocolCaps"], "NCPTLPtotocolCaps");
                    // dwPTLProtCaps is a bit mask; the unbox requires a boxed uint, and each
                    // capability flag below is one bit tested with a mask.
                    var ptlProtCaps = (uint)ptlProtCapsWrapper["dwPTLProtCaps"];
                    // Worked example: caps 0x00000015 sets bits 0x1, 0x4 and 0x10, giving
                    // CanDiagonalMove, CanZoom and CanPreset true and CanFocus and CanTrace false,
                    // while CanMove is true for any PTZ device.
                    var telemetryDevice = new TelemetryDevice
                    {
                        Id = new Guid((string)ncInfoSource["guidPTL"]),
                        PTLProtPresetNumber = (uint)ptlProtCapsWrapper["dwPTLProtPresetNumber"],
                        MaxActiveDuration = (uint)ptlProtCapsWrapper["dwMaxActiveDuration"],
                        HardActiveDuration = (uint)ptlProtCapsWrapper["dwHardActiveDuration"],
                        CanMove = true, // PTL_CAN_MOVE is 0x00000000: every PTZ device can move
                        CanDiagonalMove = (ptlProtCaps & 0x00000001) != 0,
                        CanFocus = (ptlProtCaps & 0x00000002) != 0,
                        CanZoom = (ptlProtCaps & 0x00000004) != 0,
                        CanPreset = (ptlProtCaps & 0x00000010) != 0,
                        CanTrace = (ptlProtCaps & 0x00000100) != 0,
                        Traces = new List<Trace>(),
                        Presets = new List<Preset>()
                    };

                    //Циклическое чтение пресетов из камеры
                    RvnArrayWrapper presetsWrapper = new RvnArrayWrapper(ncInfoSource["Presets"]);
                    // Each preset is an NCPtlPresetInfo container holding a numeric Id and a name;
                    // the list is sorted afterwards, so the server's order does not matter.
                    foreach (Object objPreset in presetsWrapper)
                    {
                        NamedContainerWrapper ncPreset = new NamedContainerWrapper(objPreset, "NCPtlPresetInfo");

                        Preset preset = new Preset
                        {
                            Id = (uint)ncPreset["Id"],
                            Name = (string)ncPreset["bstrName"],
                        };
                        telemetryDevice.Presets.Add(preset);
                    }

                    //Сортировка пресетов по Id
                    telemetryDevice.Presets.Sort((a, b) => a.Id.CompareTo(b.Id));

                    //Циклическое чтение патрулей из камеры
                    RvnArrayWrapper tracesWrapper = new RvnArrayWrapper(ncInfoSource["Traces"]);
                    // Traces are added in the server's order and, unlike presets, are not sorted.
                    foreach (Object objTrace in tracesWrapper)
                    {
                        NamedContainerWrapper ncTrace = new NamedContainerWrapper(objTrace, "NCPtlTraceInfo");
                        Trace trace = new Trace
                        {
                            Id = (uint)ncTrace["Id"],
                            Name = (string)ncTrace["bstrName"]
                        };
                        telemetryDevice.Traces.Add(trace);
                    }

                    // The device is attached only after both lists are filled, so a source never
                    // carries a half-built device.
                    videoSource.TelemetryDevice = telemetryDevice;
                }
                defaultList.Add(videoSource);
            }

            return defaultList;
        }

        /// <summary>
        /// Fetches the frame blocks ready for one channel of a session, and decodes each block's
        /// frame map into a list of frames with times and skip flags.
        /// </summary>
        public List<FrameBlock> GetFramesBlockList(string sessionId, string channelId, int lastBlocksCount, string userName, string userPassword)
        {
            // List to return
            List<FrameBlock> frameBlocks = new List<FrameBlock>();

            // Create connection
            NamedContainerWrapper ncConnectionParams = new NamedContainerWrapper("NCECreateConnectionParams", new KeyValuePair<string, object>("bstrName", userName),
                                                                                                                     new KeyValuePair<string, object>("bstrPassword", userPassword),
                                                                                                                     new KeyValuePair<string, object>("bstrUserSessionId", sessionId));

            // Prepare request
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestFrameBlocks", new KeyValuePair<string, object>("ncConectionParams", ncConnectionParams.NContainer),
                                                                                                     new KeyValuePair<string, object>("bstrChannelId", channelId),
                                                                                                     new KeyValuePair<string, object>("dwLastBlockCount", lastBlocksCount));

            // The call goes straight to the translation manager, not through ExecuteRequest, so
            // there is no polling, no timeout and no NCResultDescription check on the reply.
            object ncResult;
            try
            {
                // Credentials and session travel inside the request as a nested ncConectionParams
                // container rather than through a connection object.
                ncResult = RvnServiceHost._translationManager.GetNewFrameBlocks(ncRequest.NContainer);
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
                return frameBlocks;
            }

            // The reply is read as NCResultFrameBlocks; only COM exceptions were caught above, and
            // any other exception propagates unchanged.
            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultFrameBlocks");
            RvnArrayWrapper ncArrayFrameBlocks = new RvnArrayWrapper(ncResultWrapper["FrameBlocks"]);

            foreach (Object objFrameBlock in ncArrayFrameBlocks)
            {
                NamedContainerWrapper ncInfoFrameBlock = new NamedContainerWrapper(objFrameBlock, "NCInfoFrameBlock");

                List<Frame> frames = new List<Frame>();

                // bstrFramesMap is a list of frame entries separated by ';', each a one-character
                // marker followed by a time in decimal.
                String str_frame_map = (string)ncInfoFrameBlock["bstrFramesMap"];

                // Empty entries from doubled or trailing separators yield empty strings, which the
                // Length check below skips.
                string[] str_fl = str_frame_map.Split(';');
                foreach (var str_f in str_fl)
                {
                    if (str_f.Length >= 1)
                    {
                        // A leading '.' marks a skipped frame; any other first character marks a
                        // normal frame, and in both cases that character is dropped.
                        bool bskipped = str_f[0] == '.';
                        // For an entry ".12345" this gives "12345"; a one-character entry gives an
                        // empty string, which long.Parse rejects with FormatException.
                        var clear_str_f = str_f.Substring(1);

                        // The number is a Windows FILETIME, a count of 100-nanosecond ticks since
                        // the FILETIME epoch.
                        long f_time = long.Parse(clear_str_f);
                        // FromFileTimeUtc gives a UTC DateTime; entry ".12345" becomes a skipped
                        // frame 12345 ticks (about 1.2 ms) after the epoch.
                        DateTime datetime = DateTime.FromFileTimeUtc(f_time);

                        frames.Add(new Frame() { IsSkipped = bskipped, FrameTime = datetime });
                    }
                }

                // The decoded frame list is attached to the block together with the block's
                // numbering, file URL, frame size and rate from the same container.
                FrameBlock frameBlock = new FrameBlock
                                            {
                                                SourceId = new Guid((string)ncInfoFrameBlock["guidSource"]),
                                                StreamId = (string)ncInfoFrameBlock["bstrStreamId"],
                                                TranslationId = new Guid((string)ncInfoFrameBlock["guidTranslationId"]),
                                                BlockNumber = (uint)ncInfoFrameBlock["dwBlockNumber"],
                                                Url = (string)ncInfoFrameBlock["bstrFileUrl"],
                                                StartFrameNumber = (uint)ncInfoFrameBlock["dwStartFrame"],
                                                LastFrameNumber = (uint)ncInfoFrameBlock["dwEndFrame"],
                                                FrameWidth = (uint)ncInfoFrameBlock["dwFrameWidth"],
                                                FrameHeight = (uint)ncInfoFrameBlock["dwFrameHeight"],
                                                Fps = (uint)ncInfoFrameBlock["dwFps"],
                                                FramesPerBlock = (uint)ncInfoFrameBlock["dwFramesPerBlock"],
                                                FrameList = frames
                                            };
                frameBlocks.Add(frameBlock);

            }

            return frameBlocks;
        }

        /// <summary>
        /// Lists all sessions known to the translation manager, after checking the caller's
        /// credentials in a throwaway session.
        /// </summary>
        public List<SessionInfo> GetSessionList(string userName, string userPassword)
        {
            List<SessionInfo> sessionInfoList = new List<SessionInfo>();

            // The server checks the credentials with a request in a session of its own, closed
            // again before the list is read.
            string checkSessionId = Guid.NewGuid().ToString("B");
            ExecuteRequest(checkSessionId, new NamedContainerWrapper("NCRequestComputers"), userName, userPassword);
            // The check session is closed straight after the check, so it is gone before the list
            // below is read.
            RvnServiceHost._translationManager.CloseSession(checkSessionId);

            object objSessionItems;
            try
            {
                // GetSessionList needs no credentials of its own; the check above is what gates
                // it.
                objSessionItems = RvnServiceHost._translationManager.GetSessionList();
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
                return sessionInfoList;
            }

            // The result is a bare array of NCSessionItem containers rather than a named result
            // container.
            RvnArrayWrapper arrSessions = new RvnArrayWrapper(objSessionItems);
            // i counts from 0, so Ids run 0, 1, 2 in the order the server returns the sessions.
            int i = 0;
            foreach (Object objSessionItem in arrSessions)
            {
                NamedContainerWrapper ncSessionItem = new NamedContainerWrapper(objSessionItem, "NCSessionItem");

                SessionInfo sessionInfo = new SessionInfo();
                sessionInfo.SessionId = (string)ncSessionItem["bstrUserSessionId"];
                sessionInfo.UserName = (string)ncSessionItem["bstrUserName"];
                sessionInfo.Id = i;  // Должен быть последовательный без "дырок"

                // Both counts must be boxed ints; a boxed uint would make this unbox throw
                // InvalidCastException.
                sessionInfo.ChannelCount = (int)ncSessionItem["dwChannelCount"];
                sessionInfo.StreamCount = (int)ncSessionItem["dwStreamCount"];
                 

                sessionInfoList.Add(sessionInfo);
                i++;
            }
            return sessionInfoList;
        }

        /// <summary>
        /// Lists the user commands the server offers, using an NCRequestUserCommand query; the
        /// items come back in the UserEvents array.
        /// </summary>
        public List<UserCommandInfo> GetUserCommandList(string sessionId, string userName, string userPassword)
        {
            List<UserCommandInfo> defaultList = new List<UserCommandInfo>();
            NamedContainerWrapper ncRequestUserCommands = new NamedContainerWrapper("NCRequestUserCommand");

            var ncResult = ExecuteRequest(sessionId, ncRequestUserCommands, userName, userPassword);

            NamedContainerWrapper ncResultSources = new NamedContainerWrapper(ncResult, "NCResultUserCommand");
            // The array key is UserEvents even though the entries are mapped to UserCommandInfo.
            RvnArrayWrapper arrCommand = new RvnArrayWrapper(ncResultSources["UserEvents"]);

            int i = 0;
            foreach (Object objComm in arrCommand)
            {
                NamedContainerWrapper ncInfoUserCommand = new NamedContainerWrapper(objComm, "NCInfoUserCommand");

                // ID is the position in the reply, starting at 0; the server's own identifier goes
                // into Guid, which is what ExecuteUserCommand takes, and dwEventOrder is unboxed
                // as uint before converting to int.
                UserCommandInfo userCommandInfo = new UserCommandInfo
                {
                    ID = i,
                    Name = (string)ncInfoUserCommand["bstrName"],
                    Guid = new Guid((string)ncInfoUserCommand["guidEventID"]),
                    Order = (int)(uint)ncInfoUserCommand["dwEventOrder"]
                };
                defaultList.Add(userCommandInfo);
                i++;
            }

            return defaultList;
        }

        /// <summary>
        /// Starts a live or replay video translation for one source on a given channel and stream,
        /// and returns the translation ID the server assigns.
        /// </summary>
        public Guid StartVideoStream(string sessionId, Guid sourceId, Guid sourceOwnerId, Guid sourceWriterId, Size videoWindowResulution, Size requestResulution, int quality, int fps, int framesInBlock, bool isReplay, DateTime playDateTime, string channelId, string streamId, string userName, string userPassword)
        {
            // Container with owner guid
            NamedContainerWrapper ncSourceOwner = new NamedContainerWrapper("InfoComputer",
                                                                 new KeyValuePair<string, object>("ID", sourceOwnerId));

            // The source is described by its GUID plus a nested InfoComputer container holding
            // only the owner's ID; the writer goes in a separate InfoComputer container.
            NamedContainerWrapper ncSource = new NamedContainerWrapper("NCInfoSource", new KeyValuePair<string, object>("guidSource", sourceId),
                                                                                             new KeyValuePair<string, object>("ncCompOwner", ncSourceOwner.NContainer));
            // Container with writer guid
            NamedContainerWrapper ncSourceWriter = new NamedContainerWrapper("InfoComputer",
                                                                 new KeyValuePair<string, object>("ID", sourceWriterId));

            // Create connection
            NamedContainerWrapper ncConnectionParams = new NamedContainerWrapper("NCECreateConnectionParams", new KeyValuePair<string, object>("bstrName", userName),
                                                                                                                     new KeyValuePair<string, object>("bstrPassword", userPassword),
                                                                                                                     new KeyValuePair<string, object>("bstrUserSessionId", sessionId));

            // Prepare request
            // Содержимое запроса
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestStartTranslation", new KeyValuePair<string, object>("ncConectionParams", ncConnectionParams.NContainer),
                                                                                            new KeyValuePair<string, object>("ncSource", ncSource.NContainer),
                                                                                            new KeyValuePair<string, object>("ncCompWriter", ncSourceWriter.NContainer),

                                                                                            new KeyValuePair<string, object>("lQuality", quality),
                                                                                            new KeyValuePair<string, object>("lFPS", fps),
                                                                                            new KeyValuePair<string, object>("lWidth", requestResulution.Width),
                                                                                            new KeyValuePair<string, object>("lHeight", requestResulution.Height),
                                                                                            new KeyValuePair<string, object>("lVideoWindowWidth", videoWindowResulution.Width),
                                                                                            new KeyValuePair<string, object>("lVideoWindowHeight", videoWindowResulution.Height),
                                                                                            new KeyValuePair<string, object>("fReplay", isReplay),
                                                                                            new KeyValuePair<string, object>("dateReplayTime", playDateTime.ToOADate()),
                                                                                            new KeyValuePair<string, object>("lFramesInBlock", framesInBlock),
                                                                                            new KeyValuePair<string, object>("bstrChannelId", channelId),
                                                                                            new KeyValuePair<string, object>("bstrStreamId", streamId)
                                                                                            );

            // playDateTime is sent as an OLE Automation date (a double), while the channel and
            // stream IDs are passed through as strings.
            object ncResult;
            try
            {
                // The request goes straight to the translation manager; COM failures become faults
                // through TreatException.
                ncResult = RvnServiceHost._translationManager.StartTranslation(ncRequest.NContainer);
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
                return Guid.Empty;
            }

            // при возникновении ошибки сервера, она содержится в результе
            ThrowOnError(ncResult);

            // Reached only when the reply is not an error description, so it can be read as
            // NCResultStartTranslation.
            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultStartTranslation");
            // This translation ID is what StopVideoStream, ExtractFrame, ExecuteReplayCommand and
            // the PTZ commands take to refer to the running translation.
            return new Guid((string)ncResultWrapper["guidTranslationId"]);


        }

        /// <summary>
        /// Stops one translation on a channel, identified by the ID returned from StartVideoStream.
        /// </summary>
        public void StopVideoStream(string sessionId, string channelId, Guid translationId, string userName, string userPassword)
        {
            // Create connection
            NamedContainerWrapper ncConnectionParams = new NamedContainerWrapper("NCECreateConnectionParams", new KeyValuePair<string, object>("bstrName", userName),
                                                                                                                     new KeyValuePair<string, object>("bstrPassword", userPassword),
                                                                                                                     new KeyValuePair<string, object>("bstrUserSessionId", sessionId));

            // Prepare request
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestStopTranslation", new KeyValuePair<string, object>("ncConectionParams", ncConnectionParams.NContainer),
                                                                                                          new KeyValuePair<string, object>("bstrChannelId", channelId),
                                                                                                          new KeyValuePair<string, object>("guidTranslationId", translationId)
                                                                                                          );

            try
            {
                // The translation manager's reply is not read; only COM exceptions signal failure.
                RvnServiceHost._translationManager.StopTranslation(ncRequest.NContainer);
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
                return;
            }
        }

        /// <summary>
        /// Stops an entire channel by its ID, with the same connection parameters as the other
        /// translation calls but no translation ID.
        /// </summary>
        public void StopVideoChannel(string sessionId, string channelId, string userName, string userPassword)
        {
            // Create connection
            NamedContainerWrapper ncConnectionParams = new NamedContainerWrapper("NCECreateConnectionParams", new KeyValuePair<string, object>("bstrName", userName),
                                                                                                                     new KeyValuePair<string, object>("bstrPassword", userPassword),
                                                                                                                     new KeyValuePair<string, object>("bstrUserSessionId", sessionId));

            // Prepare request
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestStopChannel",
                                                                                                          new KeyValuePair<string, object>("ncConectionParams", ncConnectionParams.NContainer),
                                                                                                          new KeyValuePair<string, object>("bstrChannelId", channelId)
                                                                                                          );

            try
            {
                // As with StopVideoStream, failure is reported only by a COM exception, which
                // becomes a fault.
                RvnServiceHost._translationManager.StopChannel(ncRequest.NContainer);
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
            }
        }

        /// <summary>
        /// Makes the server open the session by running a computer-list request under the given
        /// session ID; the returned list is discarded.
        /// </summary>
        public void OpenSession(string sessionId, string userName, string userPassword)
        {
            // In fact it is open already, just sending request to create session if it is not
            GetComputerList(sessionId, userName, userPassword);
        }

        public void CloseSession(string sessionId, string userName, string userPassword)
        {
            // The server checks the credentials with a request in the session before it is closed.
            ExecuteRequest(sessionId, new NamedContainerWrapper("NCRequestComputers"), userName, userPassword);
            // Runs only if the credential check above succeeded, since ExecuteRequest throws on
            // failure.
            RvnServiceHost._translationManager.CloseSession(sessionId);
        }

        /// <summary>
        /// Asks the translation manager for the file path of one frame of a running translation and
        /// returns that path.
        /// </summary>
        public string ExtractFrame(string sessionId, Guid translationId, int frameNumber, string userName, string userPassword)
        {
            // Создаем запрос на путь к файлу с кадром
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestFramePath",
                                                      new KeyValuePair<string, object>("guidTranslationId", translationId),
                                                      new KeyValuePair<string, object>("dwFrameNumber", frameNumber));

            object ncResult;
            try
            {
                // The request carries only the translation ID and frame number; no credentials or
                // session ID are sent with it.
                ncResult = RvnServiceHost._translationManager.ExtractFrame(ncRequest.NContainer);
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
                return string.Empty;
            }
            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultFramePath");

            // The path string is returned as given by the server.
            return (string)ncResultWrapper["bstrFilePath"];
        }

        /// <summary>
        /// Sends a replay control command (as a string) to a running translation at a given play
        /// time, and returns the block and frame the server reports.
        /// </summary>
        public CommandResult ExecuteReplayCommand(string sessionId, Guid translationId, string command, DateTime datePlayTime, string userName, string userPassword)
        {
            // ToFileTimeUtc throws ArgumentOutOfRangeException for times before the FILETIME
            // epoch, so earlier values, including DateTime.MinValue, are raised to that epoch
            // first.
            if (datePlayTime <= new DateTime(1601, 1, 1))
            {
                datePlayTime = new DateTime(1601, 1, 1);
            }

            // Создаем запрос на выполнение запроса к управляющей команде
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCExecuteReplayCommand",
                                                                       new KeyValuePair<string, object>("guidTranslationId", translationId),
                                                                       new KeyValuePair<string, object>("bstrCommand", command),
                                                                       new KeyValuePair<string, object>("bstrPlayTime", datePlayTime.ToFileTimeUtc().ToString()));

            // The play time is sent as the decimal string of FILETIME ticks, the same form used
            // for frame times in the frames map read by GetFramesBlockList.
            object ncResult;
            try
            {
                ncResult = RvnServiceHost._translationManager.ExecuteReplayCommand(ncRequest.NContainer);
            }
            catch (COMException ex)
            {
                TreatException(ex.ErrorCode);
                return null;
            }
            // Both numbers come back as uint and are unboxed as uint before converting to int.
            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCExecuteReplayCommandResult");

            return new CommandResult
            {
                BlockNumber = (int)(uint)ncResultWrapper["dwBlockNumber"],
                FrameNumber = (int)(uint)ncResultWrapper["dwFrameNumber"]
            };
        }

        /// <summary>
        /// Runs a user command chosen by its GUID (as listed by GetUserCommandList) and returns the
        /// server's result code.
        /// </summary>
        public CommandResult ExecuteUserCommand(string sessionId, Guid commandId, string userName, string userPassword)
        {
            // Создаем запрос на выполнение запроса к управляющей команде
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCInfoUserCommand", new KeyValuePair<string, object>("guidEventID", commandId));

            // The command info is nested under UserEvent inside an NCExecUserCommand container,
            // which is what ExecuteRequest sends.
            NamedContainerWrapper ncParam = new NamedContainerWrapper("NCExecUserCommand", new KeyValuePair<string, object>("UserEvent", ncRequest.NContainer));

            // An error description reply throws here; any other failure is reported only in
            // hrResult below.
            object ncResult = ExecuteRequest(sessionId, ncParam, userName, userPassword);

            NamedContainerWrapper ncExecUserCommandResultWrapper = new NamedContainerWrapper(ncResult, "NCExecUserCommandResult");

            // InfoDescription is always the fixed command-sent text, whatever hrResult holds, so
            // callers must check HResult to know whether the command ran.
            return new CommandResult
            {
                HResult = (int)ncExecUserCommandResultWrapper["hrResult"],
                InfoDescription = Resources.WebService_CommandWasSent
            };
        }

        /// <summary>
        /// Lists the journal event types as name and numeric value pairs from an
        /// NCRequestEventTypes query.
        /// </summary>
        public List<EventTypesInfo> GetEventTypesList(string sessionId, string userName, string userPassword)
        {
            List<EventTypesInfo> defaultList = new List<EventTypesInfo>();

            // Создаем запрос на выполнение запроса к управляющей команде
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestEventTypes");

            // Faults propagate from ExecuteRequest, so an empty list means the server returned no
            // items.
            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultEventTypes");
            // Items is unwrapped as an array of NCEventTypeInfo containers; the unboxed Value is a
            // uint, the same type as GetJournal's eventType parameter.
            RvnArrayWrapper ncEventTypeArrayWrapper = new RvnArrayWrapper(ncResultWrapper["Items"]);

            foreach (Object objEventType in ncEventTypeArrayWrapper)
            {
                NamedContainerWrapper ncEventTypeWrapper = new NamedContainerWrapper(objEventType, "NCEventTypeInfo");

                EventTypesInfo eventTypesInfo = new EventTypesInfo
                {
                    Name = (string)ncEventTypeWrapper["Name"],
                    Value = (uint)ncEventTypeWrapper["Value"]
                };
                defaultList.Add(eventTypesInfo);
            }

            return defaultList;
        }

        /// <summary>
        /// Opens a journal query on the server for a time range, computer and event type, and
        /// returns the ID of that query.
        /// </summary>
        public Guid GetJournal(string sessionId, DateTime beginTime, DateTime endTime, Guid guidComputer, uint eventType, bool isAscending, ESortType sortType, uint timeOutMillisec, string userName, string userPassword)
        {
            // Создаем запрос на выполнение запроса к серверу журнала
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestGetJournal", new KeyValuePair<string, object>("guidComputer", guidComputer),
                                                                                                     new KeyValuePair<string, object>("dtFrom", beginTime.ToOADate()),
                                                                                                     new KeyValuePair<string, object>("dtTo", endTime.ToOADate()),
                                                                                                     new KeyValuePair<string, object>("dwTimeout", timeOutMillisec),
                                                                                                     new KeyValuePair<string, object>("dwEventType", eventType),
                                                                                                     new KeyValuePair<string, object>("fAscending", isAscending),
                                                                                                     new KeyValuePair<string, object>("dwSortType", (uint)sortType));

            // Both times are sent as OLE Automation dates, the timeout in milliseconds as given,
            // and the sort type enum as its uint value.
            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultGetJournal");

            // GetJournalCount, GetJournalRange and CloseJournalRequest all take this ID, so they
            // can run only after a successful GetJournal.
            return new Guid((string)ncResultWrapper["RequestID"]);
        }

        /// <summary>
        /// Closes a journal query opened by GetJournal; only faults from ExecuteRequest report
        /// failure.
        /// </summary>
        public void CloseJournalRequest(string sessionId, Guid requestId, string userName, string userPassword)
        {
            // Создаем запрос на закрытие журнала
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCCloseJournalRequest",
                                                                        new KeyValuePair<string, object>("RequestID", requestId));

            // An error reply throws here; otherwise the reply is wrapped as NCCloseJournalResult
            // and no field of it is read.
            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCCloseJournalResult");

        }

        /// <summary>
        /// Returns how many records a journal query holds, read from the Count field of an
        /// NCResultGetJournalCount reply.
        /// </summary>
        public Int32 GetJournalCount(string sessionId, Guid requestId, string userName, string userPassword)
        {
            // Создаем запрос на выполнение запроса к возвращению записей журнала
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestGetJournalCount", new KeyValuePair<string, object>("guidRequest", requestId));

            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultGetJournalCount");

            // Count is unboxed as uint and then converted to int for the return type.
            return (int)(uint)ncResultWrapper["Count"];
        }

        /// <summary>
        /// Возвращает записи журнала в указанном диапазоне
        /// </summary>
        public List<RvnJournalRecord> GetJournalRange(string sessionId, Guid requestId, uint startIndex, uint count, string userName, string userPassword)
        {
            List<RvnJournalRecord> defaultList = new List<RvnJournalRecord>();

            // Создаем запрос на выполнение запроса к возвращению записей журнала
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCRequestELog", new KeyValuePair<string, object>("guidRequest", requestId),
                                                                                                     new KeyValuePair<string, object>("Start", startIndex),
                                                                                                     new KeyValuePair<string, object>("Count", count));

            // startIndex and count select a window of the query's records; the request key is
            // guidRequest, as in GetJournalCount.
            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCResultELog");
            // Each event is an NCInfoELog container; the array holds the records the server
            // returned for the window, possibly fewer than count.
            RvnArrayWrapper ncEventArrayWrapper = new RvnArrayWrapper(ncResultWrapper["Events"]);

            foreach (Object objEvent in ncEventArrayWrapper)
            {
                NamedContainerWrapper ncEventWrapper = new NamedContainerWrapper(objEvent, "NCInfoELog");
                var eventType = (UInt32)ncEventWrapper["dwType"];
                // The record's date comes from an OLE Automation double and its type from the
                // bstrType string, and the event ID is unboxed as uint before converting to int.
                RvnJournalRecord record = new RvnJournalRecord
                {
                    ID = (int)(uint)ncEventWrapper["dwEventID"],
                    Description = (string)ncEventWrapper["bstrDescription"],
                    Date = DateTime.FromOADate((double)ncEventWrapper["dtTime"]),
                    EventType = (string)ncEventWrapper["bstrType"]
                };
                // Records keep the order the server returned them, which follows the sort chosen
                // in GetJournal.
                defaultList.Add(record);
            }

            return defaultList;
        }

        /// <summary>
        /// Управляет PTZ
        /// </summary>
        /// <param name="sessionId">Id сессии</param>
        /// <param name="translationId">GUID трансляции, под которым идет видео</param>
        /// <param name="ptlGuid">Id устройства PTZ</param>
        /// <param name="ptlOwner">Id сервера PTZ</param>
        /// <param name="ptlCommand">Команда PTZ</param>
        /// <param name="ptlCommandParams">Параметры команды PTZ</param>
        /// <param name="userName">Пользователь</param>
        /// <param name="userPassword">Пароль</param>
        public CommandResult ControlPTZCommand(string sessionId, Guid translationId, Guid ptlGuid, Guid ptlOwner, uint ptlCommand, uint ptlCommandParams,
                                               string userName, string userPassword)
        {
            // Takes PTZ control of a device for a translation by sending an NCPTLCommandControl
            // request with the owner computer, device and control command.
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCPTLCommandControl",
                     new KeyValuePair<string, object>("guidComputer", ptlOwner),
                     new KeyValuePair<string, object>("guidPTL", ptlGuid),
                     new KeyValuePair<string, object>("dwPTLCmdControl", ptlCommand),
                     new KeyValuePair<string, object>("guidTranslationId", translationId)
                );

            // Only an error description reply throws; the command's own outcome comes back in
            // hrResult of the typed reply below.
            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCPTLCommandControlResult");

            // guidCustomerId is the value that SendPTZCommand takes as customerId for later
            // commands.
            CommandResult commandResult = new CommandResult
            {
                CustomerId = new Guid((string)ncResultWrapper["guidCustomerId"]),
                BlockNumber = (int)(uint)ncResultWrapper["dwBlockNumber"],
                FrameNumber = (int)(uint)ncResultWrapper["dwFrameNumber"],
                HResult = (int)ncResultWrapper["hrResult"],
                InfoDescription = (string)ncResultWrapper["bstrInfo"]
            };

            // A nonzero code is returned, not thrown; the branch below only picks the text and, in
            // one case, the code.
            if (commandResult.HResult != S_OK)
            {
                if (string.IsNullOrEmpty(commandResult.InfoDescription))
                {
                    // new specification: message must be created in web service
                    commandResult.InfoDescription = GetPtzErrorDescription(commandResult.HResult, ptlCommand);
                }
                else
                {
                    // When the server gave its own text with a failure, both the code and the text
                    // are replaced: any failure code becomes E_ACSCTRL_PTLC_OCCUPIED with the
                    // camera-occupied text, and the server text is dropped.
                    commandResult.HResult = E_ACSCTRL_PTLC_OCCUPIED;
                    commandResult.InfoDescription = Resources.WebService_PtzError_CameraOccupied;
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Управляет PTZ
        /// </summary>
        /// <param name="sessionId">Id сессии</param>
        /// <param name="ptlGuid">Id устройства PTZ</param>
        /// <param name="ptlOwnerGuid">Id сервера камеры PTZ</param>
        /// <param name="ptlCommand">Команда PTZ</param>
        /// <param name="ptlCommandParams">Параметры команды PTZ</param>
        /// <param name="userName">Пользователь</param>
        /// <param name="userPassword">Пароль</param>
        public CommandResult SendPTZCommand(string sessionId, Guid translationId, Guid customerId, Guid ptlGuid, Guid ptlOwnerGuid, uint ptlCommand, uint ptlCommandParams,
                                            string userName, string userPassword)
        {
            // Sends one PTZ command; the parameter is sent both as a uint and as a float, and a
            // float is exact only up to 16777216, so a parameter of 16777217 arrives as 16777216
            // in the float field.
            NamedContainerWrapper ncRequest = new NamedContainerWrapper("NCPTLCommand",
                     new KeyValuePair<string, object>("guidCustomerId", customerId),
                     new KeyValuePair<string, object>("guidComputer", ptlOwnerGuid),
                     new KeyValuePair<string, object>("guidPTL", ptlGuid),
                     new KeyValuePair<string, object>("dwPTLCmd", ptlCommand),
                     new KeyValuePair<string, object>("dwPTLCmdParam", ptlCommandParams),
                     new KeyValuePair<string, object>("doublePTLCmdParam", (float)ptlCommandParams),
                     new KeyValuePair<string, object>("guidTranslationId", translationId)
                );

            object ncResult = ExecuteRequest(sessionId, ncRequest, userName, userPassword);

            NamedContainerWrapper ncResultWrapper = new NamedContainerWrapper(ncResult, "NCPTLCommandResult");

            // CustomerId is always Guid.Empty in this result, whatever the reply holds.
            CommandResult commandResult = new CommandResult
            {
                CustomerId = Guid.Empty,
                BlockNumber = (int)(uint)ncResultWrapper["dwBlockNumber"],
                FrameNumber = (int)(uint)ncResultWrapper["dwFrameNumber"],
                HResult = (int)ncResultWrapper["hrResult"],
                InfoDescription = (string)ncResultWrapper["bstrInfo"]
            };

            // Same failure handling as in ControlPTZCommand: empty server text gets a derived
            // description, and non-empty text turns the result into camera occupied.
            if (commandResult.HResult != S_OK)
            {
                if (string.IsNullOrEmpty(commandResult.InfoDescription))
                {
                    // new specification: message must be created in web service
                    commandResult.InfoDescription = GetPtzErrorDescription(commandResult.HResult, ptlCommand);
                }
                else
                {
                    // For example hrResult E_ACCESSDENIED with non-empty bstrInfo is returned as
                    // E_ACSCTRL_PTLC_OCCUPIED with the occupied text, not as access denied.
                    commandResult.HResult = E_ACSCTRL_PTLC_OCCUPIED;
                    commandResult.InfoDescription = Resources.WebService_PtzError_CameraOccupied;
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Command codes compared with ptlCommand in GetPtzErrorDescription; the int constants are
        /// converted to uint for the comparison.
        /// </summary>
        const int PTL_CMD_DEV_PRESET_CLR = 130;    // 0x00000082
        const int PTL_CMD_DEV_GET_TRACE_LIST = 133;    // 0x00000085

        /// <summary>
        /// Расшифровка кодов ошибок
        /// </summary>
        /// <param name="hResult">Код ошибки</param>
        /// <returns></returns>
        private string GetPtzErrorDescription(int hResult, uint ptlCommand)
        {
            // Stays empty when hResult is E_INVALIDARG but the command is neither of the two
            // checked below.
            string errorDescription = string.Empty;

            // E_INVALIDARG has a specific text only for those two commands: a missing patrol for
            // the trace-list command, and a missing preset for the preset-clear command.
            if (E_INVALIDARG == hResult)
            {
                if (PTL_CMD_DEV_GET_TRACE_LIST == ptlCommand)
                {
                    errorDescription = Resources.WebService_PtzError_PatrolDoesNotExist;
                }
                else if (PTL_CMD_DEV_PRESET_CLR == ptlCommand)
                {
                    errorDescription = Resources.WebService_PtzError_PresetDoesNotExist;
                }
            }
            else if (E_FAIL == hResult || HR_E_VIDEONET_DOESNT_WORK == hResult)
            {
                // E_FAIL and HR_E_VIDEONET_DOESNT_WORK share one message here, unlike
                // TreatException, which gives E_FAIL the synchronization text.
                errorDescription = Resources.WebService_VideoNetIsOffOrInSynchronizationError;
            }
            else if (E_ACSCTRL_LNK_NOT_FOUND == hResult)
            {
                errorDescription = Resources.WebService_PtzError_DeviceDoesNotExist;
            }
            else if (E_ACSCTRL_LNK_NO_ACCESS == hResult || HR_E_USER_NOT_HAVE_NEEDED_RIGHTS == hResult)
            {
                // Both the link no-access code and the missing-rights code give the same
                // access-denied text.
                errorDescription = Resources.WebService_PtzError_AccessDenied;
            }
            else if (E_ACSCTRL_PTLC_OCCUPIED == hResult)
            {
                errorDescription = Resources.WebService_PtzError_CannotControlCamera;
            }
            else if (E_ACSCTRL_PTLC_NOT_INITED == hResult)
            {
                errorDescription = Resources.WebService_PtzError_DeviceIsNotConnected;
            }
            else
            {
                // Every code not listed above, including S_OK, falls to the generic PTZ error
                // text.
                errorDescription = Resources.WebService_PtzError;
            }

            return errorDescription;
        }

        /// <summary>
        ///   Throws a fault carrying the HRESULT and its description.
        /// </summary>
        /// <param name="hResult"> hr result to be analysed</param>
        private void TreatException(int hResult)
        {
            // HResult is always set, so the client can read the raw code even when the switch
            // below leaves Message unset.
            RvnServiceOperationException exception = new RvnServiceOperationException { HResult = hResult };
            // Codes with no case here, for example the HRESULT of a TimeoutException, produce a
            // fault with only the code.
            switch (hResult)
            {
                case HR_E_VIDEONET_DOESNT_WORK:
                    exception.Message = Resources.WebService_VideoNetIsOffError;
                    break;

                case E_UNEXPECTED:
                    exception.Message = Resources.WebService_VideoStreamError_VideoNetIsOff;
                    break;

                case RPC_S_CALL_FAILED: // 0x800706BE
                    exception.Message = Resources.WebService_VideoStreamError_VideoNetIsOff;
                    break;

                case HR_E_USERNAME_PASSWORD_DOESNT_MATCH:
                    exception.Message = Resources.WebService_WrongPasswordError;
                    break;

                case HR_E_USER_NOT_HAVE_NEEDED_RIGHTS:
                    exception.Message = Resources.WebService_AccessDeniedError;
                    break;

                case HR_E_ANOTHER_USER_LOGONED:
                    exception.Message = Resources.WebService_SynchronizationInProcessError;
                    break;

                case HR_E_LOGON_FAILED: //0x80040001
                    exception.Message = Resources.WebService_WrongPasswordError;
                    break;
                case HR_E_SERVER_UNAVAILABLE: //0x80040004
                    exception.Message = Resources.WebService_VideoNetIsOffError;
                    break;

                // E_FAIL maps to the synchronization text here, not to a generic failure message.
                case E_FAIL:
                    exception.Message = Resources.WebService_SynchronizationInProcessError;
                    break;

                case HR_E_CAPTURE_FAILED:
                    exception.Message = Resources.WebService_CaptureError;
                    break;
                // E_ACSCTRL_PTLC_NOT_INITED and HR_E_WRONG_CAMERA share the wrong-camera message
                // through the stacked case labels.
                case E_ACSCTRL_PTLC_NOT_INITED:
                case HR_E_WRONG_CAMERA:
                    exception.Message = Resources.WebService_VideoStreamError_WrongCamera;
                    break;
                case HR_E_NO_RECORDS:
                    exception.Message = Resources.WebService_NoRecords;
                    break;
                case HR_E_CONNECTION_LIMIT_REACHED:
                    exception.Message = Resources.WebService_ConnectionLimitReachedError;
                    break;

                case HR_E_NO_CONNECTION_TO_REMOTE_VN:
                    exception.Message = Resources.WebService_NoConnectionToRemoteVn;
                    break;

                case E_INVALIDARG:
                    exception.Message = Resources.WebService_VideoStreamError_NetCameraConnectionFailed;
                    break;
                case E_ACCESSDENIED:
                    exception.Message = Resources.WebService_AccessDenied;
                    break;
                case HR_E_STREAM_ACCESS_DENIED:
                    exception.Message = Resources.WebService_VideoStreamError_AccessDenied;
                    break;
            }

            // Always throws, so TreatException never returns; the detail object reaches the client
            // as a typed WCF fault.
            throw new FaultException<RvnServiceOperationException>(exception);
        }

#endregion
    }
}
