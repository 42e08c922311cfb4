namespace Alrovel
{
    /// <summary>
    /// Типы качества изображения
    /// </summary>
    public enum QualityType
    {
        /// <summary>
        /// Values rise by one from Low to Best, and zero matches no member.
        /// </summary>
        Low = 1,
        AboveLow = 2,
        Medium = 3,
        AboveMedium = 4,
        High = 5,
        Best = 6
    }
}
