/*
 * Holds one computer's view settings: start page, design, camera-title visibility, last visit time
 * and the settings of the observation, replay and event journal pages. The page-settings getters
 * create defaults on the first read and store them, so they do not return null after a null
 * assignment and later edits persist. ComputerProfileList uses LastUserVisitDate to expire
 * entries.
 */
using System.Web;
using System.Web.Profile;
using System;
using Alrovel;

namespace Alrovel
{
    /// <summary>
    /// Domain sub-profile for PageView
    /// </summary>
    [Serializable]
    public class SubProfile
    {
        #region Properties
        public Boolean UseGeneralSettings { get; set; }

        public PageDesign PageDesign { get; set; }

        /// <summary>
        /// Starts at the construction time; a deserialized value replaces it through the setter.
        /// </summary>
        DateTime _lastUserVisitDate = DateTime.Now;
        public DateTime LastUserVisitDate
        {
            get
            {
                return _lastUserVisitDate;
            }
            set
            {
                _lastUserVisitDate = value;
            }
            
        }

        public String ComputerCookie { get; set; }

        public Pages StartPage { get; set; }
        public Pages ModeLast { get; set; }
        #endregion

        #region Ctor
        /// <summary>
        /// The parameterless constructor sets the defaults. It is the one XmlSerializer needs, and
        /// SubProfileUtils uses it for GeneralSettings, which has no cookie.
        /// </summary>
        public SubProfile()
        {
            StartPage = Pages.Translation;
            ModeLast = Pages.Translation;

            // NOTE: Use separate layout setting
            UseGeneralSettings = false;
            PageDesign = PageDesign.Auto;
            IsCameraTitleVisible = true;
        }

        /// <summary>
        /// Runs the default setup first, then rejects a null or empty cookie. Every per-computer
        /// entry created by ComputerProfileList therefore carries a cookie.
        /// </summary>
        public SubProfile(string computerCookie)
            :this()            
        {
            if (String.IsNullOrEmpty(computerCookie)) throw new ArgumentException("The parameter 'computerCookie' cannot be an empty");

            ComputerCookie = computerCookie;
        }
        #endregion

        #region SharingParams
        /// <summary>
        /// A fixed value of 300 that is not stored or settable.
        /// </summary>
        public Int32 Observation_PTZStep
        {
            get
            {
                return 300;
            }
        }

        public bool IsCameraTitleVisible { get; set; }
        #endregion

        #region Pages settings
        ObservationPageSettings _observation;
        public ObservationPageSettings Observation
        {
            get
            {
                // Substitutes the default on the first read and keeps it. A null assignment is
                // thus replaced by a fresh default at the next read.
                if(_observation == null) _observation = ObservationPageSettings.Default;

                return _observation;
            }
            set
            {
                _observation = value;
            }
        }

        ReplayPageSettings _replay;
        public ReplayPageSettings Replay
        {
            get
            {            
                if (_replay == null) _replay = ReplayPageSettings.Default;

                return _replay;
            }
            set
            {
                _replay = value;
            }
        }

        EventJournalPageSettings _eventJournal;
        public EventJournalPageSettings EventJournal
        {
            get
            {            
                if (_eventJournal == null) _eventJournal = EventJournalPageSettings.Default;

                return _eventJournal;
            }
            set
            {
                _eventJournal = value;
            }
        }
        #endregion
    }    
}
