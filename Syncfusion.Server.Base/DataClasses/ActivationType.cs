namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// How a new user account becomes active; kept as its number in the system settings table.
    /// </summary>
    public enum ActivationType
    {
        /// <summary>The user activates the account through the link mailed to them.</summary>
        Self = 0,

        /// <summary>The administrator activates the account.</summary>
        Admin = 1
    }
}
