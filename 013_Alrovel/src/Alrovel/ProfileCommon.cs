using System.Web.Profile;

namespace Alrovel
{
    /// <summary>
    /// The user's profile: the service credentials kept at sign-in, and the per-computer
    /// sub-profiles declared in web.config as ComputerProfileList.
    /// </summary>
    public class ProfileCommon : ProfileBase
    {
        public virtual string UserName
        {
            get { return (string)GetPropertyValue("UserName"); }
            set { SetPropertyValue("UserName", value); }
        }

        public virtual string Password
        {
            get { return (string)GetPropertyValue("Password"); }
            set { SetPropertyValue("Password", value); }
        }

        public virtual ProfileCommon GetProfile(string username)
        {
            return (ProfileCommon)Create(username);
        }

        /// <summary>
        /// The sub-profiles are changed in place, which does not mark the property dirty, so a
        /// signed-in user's list is set again to have it written.
        /// </summary>
        public override void Save()
        {
            if (!IsAnonymous)
                this["ComputerProfileList"] = this["ComputerProfileList"];
            base.Save();
        }
    }
}
