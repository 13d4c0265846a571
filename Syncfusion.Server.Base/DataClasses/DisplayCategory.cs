namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The section of an item list that a page shows.
    /// </summary>
    public enum DisplayCategory
    {
        Category,

        All,

        /// <summary>The widgets page's name of <see cref="All" />.</summary>
        AllItem = All,

        FavouriteCategory,

        PublicCategory,

        /// <summary>The widgets page's name of <see cref="PublicCategory" />.</summary>
        AllPublicItem = PublicCategory,

        RecentCategory,

        MostViewed
    }
}
