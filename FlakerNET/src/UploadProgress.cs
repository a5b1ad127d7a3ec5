namespace FlakerNET
{
    /// <summary>Используется для указания текущего прогресса в загрузке.</summary>
    /// <param name="length">Размер всего объёма данных в байтах.</param>
    /// <param name="position">На сколько байт данные уже передали.</param>
    public delegate void UploadProgress(int length, int position);
}
