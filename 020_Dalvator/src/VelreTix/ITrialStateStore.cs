namespace VelreTix;

/// <summary>
/// Абстракция над хранилищем строки состояния триала.
/// </summary>
internal interface ITrialStateStore
{
    /// <summary>
    /// Ключ шифрования для строки состояния.
    /// </summary>
    byte[] CryptoKey { get; }

    /// <summary>
    /// Сырая строка из хранилища, если есть.
    /// </summary>
    bool TryRead(out string rawValue);

    /// <summary>
    /// Записывает сырую строку.
    /// </summary>
    void Write(string rawValue);
}
