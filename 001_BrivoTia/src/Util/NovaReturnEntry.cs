/*
 * An Entry exposing OnReturnPressed, which is raised with empty args whenever FireEvent is called.
 */
using Xamarin.Forms;

namespace BrivoTia.Util
{
    public class NovaReturnEntry : Entry
    {
        public event System.EventHandler OnReturnPressed;
        public void FireEvent()
        {
            OnReturnPressed?.Invoke(this, new System.EventArgs());
        }
    }
}
