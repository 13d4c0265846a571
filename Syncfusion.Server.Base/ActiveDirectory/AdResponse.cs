namespace Syncfusion.Server.Base.ActiveDirectory
{
    /// <summary>
    /// The outcome of a directory connection test.
    /// </summary>
    public class AdResponse
    {
        public bool Status { get; set; }

        public string Message { get; set; }
    }
}
