/*
 * Relays a background path to subscribers by raising BackgroundChanged with this service as
 * sender; nothing is stored.
 */
using System;
using AutoInstallDriverWinUI.AlmenexIoc;

namespace AutoInstallDriverWinUI.Helpers
{
    public class BackgroundService : IBackgroundService
    {
        public void SetBackground(string relativePath)
        {
            BackgroundChanged?.Invoke(this, relativePath);
        }

        // Bridge Event
        public event EventHandler<string>? BackgroundChanged;
    }
}
