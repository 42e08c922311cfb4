/*
 * Defines the fault codes that mark a SOAP exception as known, and an extension that checks an
 * exception's Code against them. A null exception counts as unknown. The names carry no namespace,
 * and XmlQualifiedName equality compares the namespace too, so only codes with an empty namespace
 * match.
 */
using System.Web.Services.Protocols;
using System.Xml;

public static class KnownException
{
    public static readonly XmlQualifiedName MyKnownException = new XmlQualifiedName("KnownException");

    public static readonly XmlQualifiedName LoginException = new XmlQualifiedName("KnownLoginException");
    public static readonly XmlQualifiedName WrongPassword = new XmlQualifiedName("KnownLoginException_WrongPassword");

    public static readonly XmlQualifiedName SourcesListException = new XmlQualifiedName("KnownSourcesListException");

    public static bool IsKnownException(this SoapException exception)
    {
        return exception != null && (exception.Code == KnownException.LoginException 
            || exception.Code == KnownException.WrongPassword 
            || exception.Code == KnownException.MyKnownException
            || exception.Code == KnownException.SourcesListException
            );
    }
}
