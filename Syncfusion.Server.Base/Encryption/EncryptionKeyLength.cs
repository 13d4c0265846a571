namespace Syncfusion.Server.Base.Encryption
{
    /// <summary>
    /// The AES key length of <see cref="TokenCryptography" />. A value must be decrypted with the
    /// key length it was encrypted with; the database connection string always uses Bit128.
    /// </summary>
    public enum EncryptionKeyLength
    {
        /// <summary>
        /// The default key length (256 bits).
        /// </summary>
        Default = 0,

        Bit128 = 128,

        /// <summary>
        /// Another name of Bit128 (the SMTP password is encrypted with it).
        /// </summary>
        Key128Bits = Bit128,

        /// <summary>
        /// Another name of Bit128 (the item locations handed to the dashboard viewer are encrypted with it).
        /// </summary>
        Big = Bit128,

        /// <summary>
        /// Another name of Bit128 (the item locations handed to the embedded dashboard viewer, the same viewer).
        /// </summary>
        Steps128 = Bit128,

        Bit256 = 256,

        /// <summary>
        /// Another name of Bit256 (the web app's machine key sent with watch requests).
        /// </summary>
        High = Bit256
    }
}
