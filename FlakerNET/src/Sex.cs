namespace FlakerNET
{
    /// <summary>Содержит определения полов пользователей, с добавлением категории 'неопределённого пола'.</summary>
    public enum Sex
    {
        /// <summary>Пол пользователя был определён как женский.</summary>
        Female,
        /// <summary>Пол пользователя был определён как мужской.</summary>
        Male,
        /// <summary>Пол пользователя не был указан.</summary>
        Undefined
    }
}
