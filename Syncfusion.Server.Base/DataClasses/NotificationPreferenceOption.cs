namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A notification preference: on, off, or as the level above it sets.
    /// </summary>
    public enum NotificationPreferenceOption
    {
        Inherit = 0,

        Enable = 1,

        Disable = 2
    }
}
