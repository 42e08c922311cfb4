/*
 * Identifies Alrovel pages: Unknown is -1 and the known pages are numbered 1 to 6.
 */
namespace Alrovel
{
    /// <summary>
    /// Перечисление страниц Alrovel
    /// </summary>
    public enum Pages
    {
        Unknown = -1,
        Translation = 1,
        Replay = 2,
        UserCommands = 3,
        Events = 4,
        Setup = 5,
        LastSelected = 6

    }
}
