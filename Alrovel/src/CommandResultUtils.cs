/*
 * Renders a CommandResult as a CommandResult element with one child per field, in a fixed order.
 * The source command handler writes this element as its response text.
 */
using System.Xml.Linq;
using Alrovel.Service;

public static class CommandResultUtils
{
    public static XElement ToXElement(this CommandResult commandResult)
    {
        return new XElement("CommandResult", 
            new XElement("BlockNumber", commandResult.BlockNumber), 
            new XElement("FrameNumber", commandResult.FrameNumber),
            new XElement("CustomerId", commandResult.CustomerId), 
            new XElement("HResult", commandResult.HResult), 
            new XElement("InfoDescription", commandResult.InfoDescription));
    }
}
