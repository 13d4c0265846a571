namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A successful answer to a page's call, with its value.
    /// </summary>
    public class Success<T1>
    {
        public Success(T1 value)
        {
            Value = value;
        }

        public T1 Value { get; }
    }

    /// <summary>
    /// A successful answer to a page's call, with its two values.
    /// </summary>
    public class Success<T1, T2> : Success<T1>
    {
        public Success(T1 value, T2 value2)
            : base(value)
        {
            Value2 = value2;
        }

        public T2 Value2 { get; }
    }

    /// <summary>
    /// A successful answer to a page's call, with its three values.
    /// </summary>
    public class Success<T1, T2, T3> : Success<T1, T2>
    {
        public Success(T1 value, T2 value2, T3 value3)
            : base(value, value2)
        {
            Value3 = value3;
        }

        public T3 Value3 { get; }
    }
}
