namespace telverio
{
    /// <summary>
    /// Pairs a toolbar label with its action. Nothing here checks callback for null.
    /// </summary>
    public class UIButton
    {
        /// <summary>
        /// The message to show on the toolbar
        /// </summary>
        public string message;

        public delegate void buttoncallback();

        public buttoncallback callback;

        public UIButton(string _message, buttoncallback _callback)
        {
            message = _message;
            callback = _callback;
        }
    }
}
