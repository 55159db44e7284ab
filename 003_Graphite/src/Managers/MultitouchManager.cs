/*
 * Creates a multitouch gesture handler for the given window through the library factory and
 * returns it without storing it.
 */
using System.Windows;
using Windows7.Multitouch;
using Windows7.Multitouch.WPF;

namespace Graphite.Managers
{
    public class MultitouchManager : Singleton<MultitouchManager>
    {
        public GestureHandler InitMultitouch(Window wnd)
        {
            GestureHandler handler = Factory.CreateGestureHandler(wnd);
            return handler;
        }

    }
}
