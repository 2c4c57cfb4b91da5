/*
 * Declares setting a background by relative path plus a change event.
 */
using System;

namespace AutoInstallDriverWinUI.AlmenexIoc
{
    public interface IBackgroundService
    {
        event EventHandler<string> BackgroundChanged;

        void SetBackground(string relativePath);
    }
}
