/*
 * Adds a Refresh extension that synchronously runs an empty delegate at Render priority, so
 * pending rendering is processed before long UI-thread work continues.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace SongBackgrounds
{
    public static class WpfUtilities
    {
        private static readonly Action EmptyDelegate = delegate
        {
        };

        public static void Refresh(this UIElement uiElement)
        {
            if (uiElement.Dispatcher != null)
            {
                uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
            }
        }
    }
}
