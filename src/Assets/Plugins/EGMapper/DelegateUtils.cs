namespace Utils
{
    /// <summary>
    /// Callback delegates used across the app
    /// </summary>
    public static class DelegateUtils
    {
        public delegate void CallbackBlock();

        public delegate void CallbackBlock<T>(T value);

        public delegate void CallbackBlock<T1, T2>(T1 value1, T2 value2);

        public delegate void CallbackBlock<T1, T2, T3>(T1 value1, T2 value2, T3 value3);
    }
}
