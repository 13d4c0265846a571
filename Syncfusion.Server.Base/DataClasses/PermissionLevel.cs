namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The level of the permission entities; the value is the permission entity table's EntityType.
    /// </summary>
    public enum PermissionLevel
    {
        Item = 1
    }
}
