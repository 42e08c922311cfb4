namespace Alrovel
{
    /// <summary>
    /// Отображаемые с помощью aspx-страниц дизайны интерфейса пользователя Alrovel
    /// </summary>
    public enum PageDesign
    {
        /// <summary>
        /// Members start at 1, so a default zero value matches none of them.
        /// </summary>
        Auto = 1,
        Pc = 2,
        Mobile = 3,
        MobileLandscape = 4,
        MobilePortrait = 5
    }
}
