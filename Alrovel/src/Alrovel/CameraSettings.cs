/*
 * Holds the serializable model of cameras and window layouts. Source describes one camera with its
 * owner and writer. It is built from a service VideoSource or read back from request parameters by
 * SourceUtils.GetCamera, and NavigateUrl and NavigateRecordUrl write the query strings that
 * GetCamera parses. Telemetry copies a device's capability flags and its presets and traces.
 * SourceList and CameraSettingsList keep collections: the first matches cameras on Id and OwnerId
 * through Source.Equals, while the second assigns each camera to a window with default quality and
 * frame rate and looks cameras up by Id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Alrovel
{
    /// <summary>
    /// Created empty (IsEmpty is then true), from a service VideoSource, or by
    /// SourceUtils.GetCamera from request parameters.
    /// </summary>
    [Serializable]
    public class Source
    {
        public Guid Id { get; set; }

        public Guid OwnerId { get; set; }

        public string Name { get; set; }

        public string OwnerName { get; set; }

        public Guid SourceWriterId { get; set; }

        public string SourceWriterName { get; set; }

        public bool IsRecord { get; set; }

        public DateTime PlayTime { get; set; }

        public Telemetry Telemetry { get; set; }

        public Source()
        {
        }

        /// <summary>
        /// Copies identity and names only, so IsRecord and PlayTime keep their defaults; Telemetry
        /// stays null when the source has no telemetry device.
        /// </summary>
        public Source(Service.VideoSource source)
        {
            Id = source.Id;
            OwnerId = source.OwnerId;
            Name = source.Name;
            OwnerName = source.OwnerName;
            SourceWriterId = source.SourceWriterGuid;
            SourceWriterName = source.SourceWriterName;
            if (source.TelemetryDevice != null)
            {
                Telemetry = new Telemetry(source.TelemetryDevice);
            }
        }

        /// <summary>
        /// True only when both Id and OwnerId are Guid.Empty, as for a Source made with the
        /// parameterless constructor; SourceWriterId and the names are not checked.
        /// </summary>
        public bool IsEmpty
        {
            get { return Id == Guid.Empty && OwnerId == Guid.Empty; }
        }

        /// <summary>
        /// Two Sources are equal when Id and OwnerId match, whatever their names, writer or replay
        /// fields, and List.IndexOf in SourceList.IsIncluded relies on this. A null or non-Source
        /// argument goes to object.Equals, which gives false here.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Source;
            if (other == null)
            {
                return base.Equals(obj);
            }

            if (Id == other.Id && OwnerId == other.OwnerId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the live-view link read back by SourceUtils.GetCamera: Guids use the "B" format
        /// with braces, names are URL-encoded and replay is fixed to false.
        /// </summary>
        public string NavigateUrl
        {
            get
            {
                return  string.Format("Observation.aspx?cameraGuid={0}&cameraOwnerGuid={1}&cameraWriterGuid={2}&replay=false&cameraName={3}&cameraOwnerName={4}&cameraWriterName={5}", Id.ToString("B"), OwnerId.ToString("B"), SourceWriterId.ToString("B"), HttpUtility.UrlEncode(Name), HttpUtility.UrlEncode(OwnerName), HttpUtility.UrlEncode(SourceWriterName));
            }
        }

        /// <summary>
        /// Like NavigateUrl but for Replay.aspx with replay=true. PlayTime is written in the
        /// current thread culture's default format, the same culture DateTime.TryParse uses in
        /// GetCamera, so a round trip depends on both requests running under the same culture.
        /// </summary>
        public string NavigateRecordUrl
        {
            get
            {
                return string.Format("Replay.aspx?cameraGuid={0}&cameraOwnerGuid={1}&cameraWriterGuid={2}&replay=true&replayTime={3}&cameraName={4}&cameraOwnerName={5}&cameraWriterName={6}", Id.ToString("B"), OwnerId.ToString("B"), SourceWriterId.ToString("B"), HttpUtility.UrlEncode(PlayTime.ToString()), HttpUtility.UrlEncode(Name), HttpUtility.UrlEncode(OwnerName), HttpUtility.UrlEncode(SourceWriterName));
            }
        }

        /// <summary>
        /// Quotes name and owner name, e.g. a camera Door on Host1 gives "Door", "Host1".
        /// </summary>
        public override string ToString()
        {
            return "\"" + Name + "\", \"" + OwnerName + "\"";
        }
    }

    /// <summary>
    /// Snapshot of a telemetry device's capabilities, with its presets and traces reduced to Id and
    /// Name.
    /// </summary>
    [Serializable]
    public class Telemetry
    {
        public Guid Id { get; set; }

        public bool CanMove { get; set; }

        public bool CanDiagonalMove { get; set; }

        public bool CanFocus { get; set; }

        public bool CanZoom { get; set; }

        public bool CanPreset { get; set; }

        public bool CanTrace { get; set; }

        public List<Preset> Presets { get; set; }

        public List<Trace> Traces { get; set; }

        /// <summary>
        /// Starts both lists empty, so they are not null after construction.
        /// </summary>
        public Telemetry()
        {
            Traces = new List<Trace>();
            Presets = new List<Preset>();
        }

        /// <summary>
        /// Copies each flag and rebuilds Traces and Presets from the device's collections; an empty
        /// device collection gives an empty list.
        /// </summary>
        public Telemetry(Service.TelemetryDevice telemetryDevice)
        {
            Id = telemetryDevice.Id;
            CanMove = telemetryDevice.CanMove;
            CanDiagonalMove = telemetryDevice.CanDiagonalMove;
            CanFocus = telemetryDevice.CanFocus;
            CanZoom = telemetryDevice.CanZoom;
            CanPreset = telemetryDevice.CanPreset;
            CanTrace = telemetryDevice.CanTrace;

            Traces = new List<Trace>();
            Presets = new List<Preset>();

            foreach (var trace in telemetryDevice.Traces)
            {
                Traces.Add(new Trace() { Id = trace.Id, Name = trace.Name });
            }

            foreach (var preset in telemetryDevice.Presets)
            {
                Presets.Add(new Preset() { Id = preset.Id, Name = preset.Name });
            }
        }
    }

    /// <summary>
    /// GetCamera is the reverse of Source.NavigateUrl and NavigateRecordUrl.
    /// </summary>
    public static class SourceUtils
    {   
        /// <summary>
        /// Reads values through Request.Params, which also covers form, cookie and server
        /// variables. Missing Guids become Guid.Empty and missing names stay null. A malformed Guid
        /// or replay flag makes new Guid or bool.Parse throw FormatException, and null is returned:
        /// e.g. replay=yes gives null, while replay=True is accepted.
        /// </summary>
        public static Source GetCamera(this HttpRequest request)
        {
            try
            {
                var camGuid = request.Params.Get("cameraGuid");
                var camOwnerGuid = request.Params.Get("cameraOwnerGuid");
                var camWriterGuid = request.Params.Get("cameraWriterGuid");
                var camName = request.Params.Get("cameraName");
                var camOwnerName = request.Params.Get("cameraOwnerName");
                var camWriterName = request.Params.Get("cameraWriterName");
                var record = request.Params["replay"];
                var replayTime = request.Params["replayTime"];

                var camera = new Source { 
                    Id = !string.IsNullOrEmpty(camGuid) ? new Guid(camGuid) : Guid.Empty,
                    OwnerId = !string.IsNullOrEmpty(camOwnerGuid) ? new Guid(camOwnerGuid) : Guid.Empty,
                    SourceWriterId = !string.IsNullOrEmpty(camWriterGuid) ? new Guid(camWriterGuid) : Guid.Empty,
                    Name = camName,
                    OwnerName = camOwnerName,
                    SourceWriterName=camWriterName                   
                };

                // PlayTime is set only for a replay with a non-empty replayTime; otherwise it
                // keeps DateTime's default value.
                DateTime replayDateTime;
                if (!string.IsNullOrEmpty(record))
                {
                    camera.IsRecord = bool.Parse(record);

                    if (camera.IsRecord && !string.IsNullOrEmpty(replayTime))
                    {
                        if (DateTime.TryParse(replayTime, out replayDateTime))
                        {
                            camera.PlayTime = replayDateTime;
                        }
                        else
                        {
                            // An unparseable replayTime still yields a replay Source, with
                            // PlayTime set to this fixed fallback value.
                            camera.PlayTime = new DateTime(1601, 1, 1);
                        }
                    }
                }

                return camera;
            }
            catch (FormatException)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// Orders Sources by Name, then by OwnerName when names tie, both compared without regard to
    /// case under the current culture; e.g. "cam" and "Cam" tie on name and are ordered by owner.
    /// </summary>
    public class TwoProfileCameraComparer : IComparer<Source>
    {
        int IComparer<Source>.Compare(Source camera1, Source camera2)
        {
            var res = new System.Collections.CaseInsensitiveComparer().Compare(camera1.Name, camera2.Name);
            if (res == 0)
            {
                res = new System.Collections.CaseInsensitiveComparer().Compare(camera1.OwnerName, camera2.OwnerName);
            }            
            return res;
        }
    }

    /// <summary>
    /// Camera collection for XML serialization; membership tests use Source.Equals, so a match
    /// needs the same Id and OwnerId.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof (Source))]
    public class SourceList
    {
        private List<Source> _cameras = new List<Source>();

        public List<Source> Cameras
        {
            get { return _cameras; }
            set { _cameras = value; }
        }

        /// <summary>
        /// Wraps the service source in a Source first so that Source.Equals applies.
        /// </summary>
        public bool IsIncluded(Service.VideoSource source)
        {
            var camera = new Source(source);
            return  _cameras.IndexOf(camera) >= 0;
        }

        public bool IsIncluded(Source camera)
        {                        
            return _cameras.IndexOf(camera) >= 0;
        }

        /// <summary>
        /// Returns a newly sorted copy on each read and leaves Cameras in its stored order;
        /// XmlIgnore keeps this derived list out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<Source> SortedCameras
        {
            get
            {
                var sorted = new List<Source>(Cameras);
                sorted.Sort(new TwoProfileCameraComparer());
                return sorted;
            }
        }
    }

    /// <summary>
    /// One camera placed in a layout window, with its quality and frame rate.
    /// </summary>
    [Serializable]
    public class CameraSettings
    {
        public Source Camera { get; set; }

        public String Name { get; set; }

        public QualityType Quality { get; set; }

        public double Fps { get; set; }

        public int WindowNumber { get; set; }

        /// <summary>
        /// Builds a new instance on every read, so changing the result does not affect later calls;
        /// Camera is an empty Source and WindowNumber is -1.
        /// </summary>
        public static CameraSettings Default
        {
            get
            {
                return new CameraSettings
                           {
                               Camera = new Source(),
                               Quality = QualityType.Medium,
                               Fps = 6.0,
                               WindowNumber = -1
                           };
            }
        }
    }

    [Serializable]
    public class ModeSettings
    {
        /// <summary>
        /// Uses the same Medium quality and 6 fps as CameraSettings.Default.
        /// </summary>
        public ModeSettings()
        {
            Quality = QualityType.Medium;
            Fps = 6.0;
        }
        public string Name { get; set; }

        public QualityType Quality { get; set; }

        public double Fps { get; set; }

        /// <summary>
        /// Parses Name as two numbers split at 'x', e.g. "2x3" gives 2*3 = 6. A null Name throws
        /// NullReferenceException, a name without 'x' throws IndexOutOfRangeException, and a
        /// non-numeric part such as the empty one in "2x" throws FormatException.
        /// </summary>
        public int GetMaxWindowCount()
        {
            var nameSplit = Name.Split('x');
            var xSize = int.Parse(nameSplit[0]);
            var ySize = int.Parse(nameSplit[1]);
            
            return (xSize*ySize);
        }
    }

    /// <summary>
    /// Saved layout: a mode plus cameras assigned to numbered windows, exportable as XML by
    /// ToXElement.
    /// </summary>
    [Serializable]
    public class CameraSettingsList
    {
        List<CameraSettings> _cameraList = new List<CameraSettings>();

        /// <summary>
        /// Starts in "1x1" mode so that Mode and ModeName can be used at once.
        /// </summary>
        public CameraSettingsList()
        {
            Mode = new ModeSettings() {Name = "1x1"};
        }

        public String Name { get; set; }

        public ModeSettings Mode { get; set; }

        /// <summary>
        /// The getter needs a non-null Mode; the setter creates a ModeSettings with default quality
        /// and fps if Mode is null.
        /// </summary>
        public String ModeName
        {
            get
            {
                return Mode.Name;
            }
            set
            {
                if (Mode == null)
                {
                    Mode = new ModeSettings() {Name = value};
                }
                else
                {
                    Mode.Name = value;
                }
            }
        }

        public bool IsModified { get; set; }

        public List<CameraSettings> CameraList
        {
            get { return _cameraList; }
            set { _cameraList = value; }
        }

        public void Clear()
        {
            _cameraList.Clear();
        }

        /// <summary>
        /// Places the camera in the given window with default settings. An entry with the same
        /// window number or camera is not replaced, so the list can hold both.
        /// </summary>
        public void Add(Source camera, int windowNumber)
        {
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }

            var cameraSetting = CameraSettings.Default;
            cameraSetting.Camera = camera;
            cameraSetting.WindowNumber = windowNumber;

            _cameraList.Add(cameraSetting);
        }

        /// <summary>
        /// Same as the other overload, but the window comes from GetFreeWindowNumber.
        /// </summary>
        public void Add(Source camera)
        {
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }

            var cameraSetting = CameraSettings.Default;
            cameraSetting.Camera = camera;
            cameraSetting.WindowNumber = GetFreeWindowNumber();

            _cameraList.Add(cameraSetting);
        }

        /// <summary>
        /// Returns the lowest number from 0 up to, but not including, the current maximum that no
        /// entry uses, else maximum + 1. Windows {0, 2, 3} give max 3 and the loop finds 1; {0, 1}
        /// give 2; {1} gives 0; an empty list takes max 0, skips the loop and gives 1.
        /// </summary>
        private int GetFreeWindowNumber()
        {
            var maxWindowNumber = _cameraList.Count != 0 ? _cameraList.Max(item  => item.WindowNumber) : 0;

            for (var i = 0; i< maxWindowNumber; ++i)
            {
                if (! _cameraList.Any(item => item.WindowNumber == i))
                {
                    return i;
                }
            }

            return maxWindowNumber + 1;
        }

        /// <summary>
        /// Matches on Camera.Id alone and returns the first hit, or null when none matches.
        /// </summary>
        public CameraSettings GetCamera(Guid sourceId)
        {
            return _cameraList.FirstOrDefault(item => item.Camera.Id == sourceId);
        }

        public CameraSettings GetCamera(int windowNumber)
        {
            return _cameraList.FirstOrDefault(item => item.WindowNumber == windowNumber);
        }

        /// <summary>
        /// Removes every entry in that window, not just the first.
        /// </summary>
        public void RemoveByWindowNumber(int windowNumber)
        {
            _cameraList.RemoveAll(item => item.WindowNumber == windowNumber);
        }

        /// <summary>
        /// Compares Id only, unlike SourceList.IsIncluded, which also requires a matching OwnerId.
        /// </summary>
        public bool IsIncluded(Service.VideoSource source)
        {
            var camera = new Source(source);
            return _cameraList.Exists(item => item.Camera.Id == camera.Id);
        }

        /// <summary>
        /// Serializes this list with its runtime type into memory, then loads the result as an
        /// XElement.
        /// </summary>
        public System.Xml.Linq.XElement ToXElement()
        {
            using (var memStm = new System.IO.MemoryStream())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(GetType());
                serializer.Serialize(memStm, this);

                // Rewinds after writing; without this the reader would start at the end of the
                // stream and find no root element.
                memStm.Position = 0;

                using (var xtr = System.Xml.XmlReader.Create(memStm))
                {
                    return System.Xml.Linq.XElement.Load(xtr);
                }
            }
        }
    }
}
