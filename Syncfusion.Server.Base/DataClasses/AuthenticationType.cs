namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// How the product signs in to its database server.
    /// </summary>
    public enum AuthenticationType
    {
        Windows,
        SqlServer
    }
}
