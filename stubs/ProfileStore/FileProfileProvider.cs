// Stand-in for ASP.NET's SQL Server profile provider, which kept the site's profiles: each
// signed-in user's profile properties are kept in one XML file in the folder set by the provider's
// "folder" attribute in web.config. Anonymous profiles are not kept. Properties that the profile
// class declares itself (UserName) come as ProviderSpecific and are kept as plain text.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Profile;
using System.Xml.Linq;

public class FileProfileProvider : ProfileProvider
{
    private static readonly object Lock = new object();
    private string _folder;

    public override string ApplicationName { get; set; }

    public override void Initialize(string name, NameValueCollection config)
    {
        _folder = HostingEnvironment.MapPath(config["folder"]);
        config.Remove("folder");
        base.Initialize(name, config);
    }

    private string FileOf(SettingsContext context)
    {
        return Path.Combine(_folder, HttpUtility.UrlEncode((string)context["UserName"]) + ".xml");
    }

    public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
    {
        var values = new SettingsPropertyValueCollection();
        var file = FileOf(context);
        XElement stored;
        lock (Lock) stored = (bool)context["IsAuthenticated"] && File.Exists(file) ? XElement.Load(file) : new XElement("profile");
        foreach (SettingsProperty property in collection)
        {
            var value = new SettingsPropertyValue(property);
            var element = stored.Elements("property").FirstOrDefault(e => (string)e.Attribute("name") == property.Name);
            if (element != null && property.SerializeAs == SettingsSerializeAs.ProviderSpecific)
            {
                value.PropertyValue = element.Value;
                value.IsDirty = false;
            }
            else if (element != null)
            {
                value.SerializedValue = element.Value;
                value.Deserialized = false;
            }
            values.Add(value);
        }
        return values;
    }

    public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
    {
        if (!(bool)context["IsAuthenticated"]) return;

        var file = FileOf(context);
        lock (Lock)
        {
            var stored = File.Exists(file) ? XElement.Load(file) : new XElement("profile");
            foreach (SettingsPropertyValue value in collection)
            {
                if (!value.IsDirty) continue;
                var text = value.SerializedValue as string ?? value.PropertyValue as string;
                stored.Elements("property").Where(e => (string)e.Attribute("name") == value.Name).Remove();
                if (text != null) stored.Add(new XElement("property", new XAttribute("name", value.Name), text));
            }
            Directory.CreateDirectory(_folder);
            stored.Save(file);
        }
    }

    /// <summary>
    /// Deleting, counting, listing and searching stored profiles all throw NotSupportedException in
    /// this stub, whereas SqlProfileProvider carries these operations out against its database.
    /// </summary>
    public override int DeleteProfiles(ProfileInfoCollection profiles) { throw new NotSupportedException(); }
    public override int DeleteProfiles(string[] usernames) { throw new NotSupportedException(); }
    public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
    public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
    public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
}
