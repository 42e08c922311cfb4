// Stand-in for the video server's COM interop libraries (RVNTLOLECompatibleLib, RVNTLLib,
// RvnESServerFrwkLib) that RvnService is built against. The named container and the array work
// for real; the request machine and translation manager are only declared here and are
// implemented by the stand-in server in stubs/RvnHost.
using System;
using System.Collections.Generic;

namespace RVNTLOLECompatibleLib
{
    public interface IRvnArray
    {
        int GetSize();
        void GetAt(int index, ref object obj);
        void Add(object obj);
        void InsertAt(int index, object obj);
    }

    public interface IRvnNamedContainer
    {
        void Initialize(string containerName, string description, int flags);
        string GetContainerName();
        void Add(string fieldName, object value);
        object Get(string fieldName);
    }

    public enum ESortType
    {
        NoSorting = 0,
        SortByNumber = 1,
        SortByType = 2,
        SortByDate = 3,
        SortByDescription = 4
    }
}

namespace RVNTLLib
{
    using RVNTLOLECompatibleLib;

    public class RvnArrayClass : IRvnArray
    {
        private readonly List<object> _items = new List<object>();

        public int GetSize() { lock (_items) return _items.Count; }

        public void GetAt(int index, ref object obj) { lock (_items) obj = _items[index]; }

        public void Add(object obj) { lock (_items) _items.Add(obj); }

        public void InsertAt(int index, object obj) { lock (_items) _items.Insert(index, obj); }
    }

    /// <summary>
    /// Fields are kept by name; adding a field that exists replaces its value, and reading a
    /// field that does not exist gives null.
    /// </summary>
    public class RvnNamedContainerClass : IRvnNamedContainer
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();
        private string _name;

        public void Initialize(string containerName, string description, int flags) { _name = containerName; }

        public string GetContainerName() { return _name; }

        public void Add(string fieldName, object value) { lock (_fields) _fields[fieldName] = value; }

        public object Get(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName)) throw new ArgumentException("fieldName");
            object value;
            lock (_fields) return _fields.TryGetValue(fieldName, out value) ? value : null;
        }
    }
}

namespace RvnESServerFrwkLib
{
    public enum ERvnRequestResultState
    {
        erv_rsRequestExecuting = 1,
        erv_rsRequestCompleted = 2
    }

    public interface RvnRequestResult
    {
        int GetState();
        object GetResult();
    }

    public interface IRvnESRConnection
    {
        RvnRequestResult CreateRequest(object request);
        void ExecuteRequest(RvnRequestResult result);
    }

    public interface RvnESRequestMachine
    {
        IRvnESRConnection CreateConnection(object connectionParams);
    }

    public interface RvnESMediaTranslationManager
    {
        object StartTranslation(object request);
        void StopTranslation(object request);
        void StopChannel(object request);
        object GetNewFrameBlocks(object request);
        object ExtractFrame(object request);
        object ExecuteReplayCommand(object request);
        object GetSessionList();
        void CloseSession(string sessionId);
    }
}
