using System.Collections.Generic;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A page of a list and the count of the whole list.
    /// </summary>
    public class EntityData<T>
    {
        public IEnumerable<T> Result { get; set; }

        public int Count { get; set; }
    }
}
