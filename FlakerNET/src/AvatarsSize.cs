namespace FlakerNET
{
    /// <summary>Возможные размеры аватаров пользователей.</summary>
    public enum AvatarsSize
    {
        /// <summary>
        /// Numeric values are fixed explicitly so the codes stay stable if members are reordered.
        /// </summary>
        Small = 0,
        Medium = 1,
        Big = 2
    }
}
