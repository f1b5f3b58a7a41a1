/*
 * Defines an empty argument class and an EventArgs subclass that carries a URL string.
 */
using System;

namespace GARVIRIO.Controls
{
	public class CookieNavigatedEventArgs
	{
		public CookieNavigatedEventArgs()
		{
		}
	}

    public class CookieNavigationEventArgs : EventArgs
    {
        public string Url { get; set; }
    }
}
