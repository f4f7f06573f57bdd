/*
 * Base type for popups; each subclass decides how Show displays itself.
 */
using Android.Content;
namespace telverio.alert
{
    public abstract class PopupAlert
    {
        public abstract void Show();
    }
}
