/*
 * Holds the per-page settings that a user's sub-profile stores, plus the list of per-computer
 * sub-profiles. Each settings class has a static Default property that builds a new instance on
 * every read. The property is marked XmlIgnore so XML serialization skips it. Observation and
 * replay settings can drop cameras that are no longer among the current video sources, and can
 * render their source lists as XElement trees. ComputerProfileList's indexer changes the list it
 * reads from: it removes stale sub-profiles and adds a new one for an unknown cookie.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Alrovel.Service;

namespace Alrovel
{
    #region DomainModel (data structures)

    #region EventJournalPageSettings
    [Serializable]
    public class EventJournalPageSettings
    {
        /// <summary>
        /// Callers get a fresh object from each read, so changing it never affects later defaults.
        /// SubProfile keeps the first one it gets, which makes the changes stick.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static EventJournalPageSettings Default
        {
            get
            {
                // Both times come from DateTime.Now at the moment of the read, so the window spans
                // one hour. For example, a read at 10:30 gives LeftTime 9:30 and RightTime 10:30.
                // SelectedEventTypeFilter is left at 0.
                return new EventJournalPageSettings()
                {
                    LeftTime = DateTime.Now.AddHours(-1),
                    RightTime = DateTime.Now,
                    SlectedComputerID = Guid.Empty,
                    SortType = Alrovel.Service.ESortType.SortByDate,
                    IsAscending = true,
                    PageSize = 15
                };
            }
        }

        #region Properties
        public DateTime LeftTime { get; set; }

        public DateTime RightTime { get; set; }

        public Guid SlectedComputerID { get; set; }

        public UInt32 SelectedEventTypeFilter { get; set; }

        public Int32 PageSize { get; set; }

        public Boolean IsAscending { get; set; }

        public ESortType SortType { get; set; }
        #endregion
    }
    #endregion

    #region ObservationPageSettings
    [Serializable]
    public class ObservationPageSettings
    {
        [System.Xml.Serialization.XmlIgnore]
        public static ObservationPageSettings Default
        {
            get
            {
                // SourceLists starts as an empty list rather than null, because GetSourceList and
                // RefreshSourceList enumerate it without a null check.
                return new ObservationPageSettings()
                {
                    SourceLists = new List<CameraSettingsList>(),                    
                    TelemetryMode = ControlModes.Presets,
                    TelemetryPresetNumber = 1
                };
            }
        }

        public enum ControlModes
        {
            Presets,                
            Sequence,
        }

        public ControlModes TelemetryMode { get; set; }

        public Int32 TelemetryPresetNumber { get; set; }

        public List<CameraSettingsList> SourceLists { get; set; }

        /// <summary>
        /// Finds a list by exact, case-sensitive name; with duplicate names the first one wins.
        /// With addIfNotExist false it returns null when no list matches; with true it appends a
        /// new named list to SourceLists and returns it. A null or empty name throws
        /// ArgumentException.
        /// </summary>
        public CameraSettingsList GetSourceList(string listName, bool addIfNotExist)
        {
            if (String.IsNullOrEmpty(listName)) throw new ArgumentException("listName");

            CameraSettingsList sourceList = SourceLists.FirstOrDefault(item => item.Name == listName);

            if (sourceList == null && addIfNotExist)
            {
                sourceList = new CameraSettingsList() { Name = listName };
                SourceLists.Add(sourceList);
            }

            return sourceList;
        }

        public void RefreshSourceList(IEnumerable<VideoSource> existingSourcesList)
        {
            // The set holds the ids of the sources that still exist, leaving out Guid.Empty. A
            // saved camera whose id is Guid.Empty therefore never matches and is removed from
            // every list.
            var existingSourcesListHash = new HashSet<Guid>(existingSourcesList.Where(item => item.Id != Guid.Empty).Select(item => item.Id));
            foreach (var sourceList in SourceLists)
            {
                sourceList.CameraList.RemoveAll(sourceItem => !existingSourcesListHash.Contains(sourceItem.Camera.Id));
            }
        }
        /// <summary>
        /// Set by the source command handler from its setmode parameter. ToXElement below does not
        /// write it.
        /// </summary>
        public string SelectedListName { get; set; }

        /// <summary>
        /// Writes only the source lists, one child element each, inside an ObservationPageSettings
        /// element. TelemetryMode, TelemetryPresetNumber and SelectedListName are not included.
        /// </summary>
        public System.Xml.Linq.XElement ToXElement()
        {
            System.Xml.Linq.XElement settingsXml = new System.Xml.Linq.XElement("ObservationPageSettings");

            foreach (var list in SourceLists)
            {
                settingsXml.Add(list.ToXElement());
            }

            return settingsXml;
        }
    }
    #endregion

    #region ReplayPageSettings
    [Serializable]
    public class ReplayPageSettings
    {
        [System.Xml.Serialization.XmlIgnore]
        public static ReplayPageSettings Default
        {
            get
            {
                // Replay keeps a single unnamed source list, and the replay date starts at the
                // time of the read.
                return new ReplayPageSettings()
                {
                    SourceList = new CameraSettingsList(),
                    ReplayDate = DateTime.Now
                };
            }
        }

        public CameraSettingsList SourceList { get; set; }

        /// <summary>
        /// Does the same pruning as ObservationPageSettings.RefreshSourceList, but for the single
        /// replay list.
        /// </summary>
        public void RefreshModes(IEnumerable<VideoSource> existingSourcesList)
        {
            var existingSourcesListHash = new HashSet<Guid>(existingSourcesList.Where(item => item.Id != Guid.Empty).Select(item => item.Id));
            SourceList.CameraList.RemoveAll(sourceItem => !existingSourcesListHash.Contains(sourceItem.Camera.Id));
        }

        public DateTime ReplayDate { get; set; }

        public System.Xml.Linq.XElement ToXElement()
        {
            // The result holds exactly one child, built from SourceList.
            var settingsXml = new System.Xml.Linq.XElement("ReplayPageSettings");
            
            settingsXml.Add(SourceList.ToXElement());

            return settingsXml;
        }
    }
    #endregion

    #region ComputerProfileList
    [Serializable]
    public class ComputerProfileList
    {
        public SubProfile GeneralSettings { get; set; }
        public List<SubProfile> SubProfileList { get; set; }

        /// <summary>
        /// Reading this indexer modifies SubProfileList: it creates the list when it is null,
        /// purges expired entries and adds any missing cookie's entry. A null or empty cookie
        /// throws ArgumentException.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SubProfile this[string computerCookie]
        {
            get
            {
                if (String.IsNullOrEmpty(computerCookie))
                    throw new ArgumentException("Index must not be null or empty.");

                if (SubProfileList == null)
                {
                    SubProfileList = new List<SubProfile>();
                }

                // An entry expires when more than 31 days have passed since its last visit. One
                // visited 32 days ago is removed, one visited 30 days ago stays, and exactly 31
                // days is kept because the comparison is strict.
                TimeSpan expirationPeriod = new TimeSpan(31, 0, 0, 0, 0);
                DateTime currentTime = DateTime.Now;

                // The expired items are copied with ToList before removal, because removing from
                // SubProfileList while the lazy Where query is still enumerating it would throw.
                List<SubProfile> invalidItemList = SubProfileList.Where(sProfile => (currentTime - sProfile.LastUserVisitDate) > expirationPeriod).ToList();
                foreach (SubProfile invalidItem in invalidItemList)
                {
                    SubProfileList.Remove(invalidItem);
                }

                // This getter does not update LastUserVisitDate on the entry it finds.
                SubProfile subProfile = SubProfileList.FirstOrDefault(sProfile => computerCookie == sProfile.ComputerCookie);
                if (subProfile == null)
                {
                    // A new entry's LastUserVisitDate is the creation time, so it lasts 31 days
                    // from now.
                    subProfile = new SubProfile(computerCookie);
                    SubProfileList.Add(subProfile);
                }

                return subProfile;
            }
        }
    }
    #endregion

    #region Trace
    [Serializable]
    public class Trace
    {
        #region Properties
        public UInt32 Id { get; set; }

        public String Name { get; set; }
        #endregion
    }
    #endregion

    #region Preset
    [Serializable]
    public class Preset
    {
        #region Properties
        public UInt32 Id { get; set; }

        public String Name { get; set; }
        #endregion
    }
    #endregion
    #endregion
}
