/*
 * Adapts the static NLogHelper to the ILogger interface; constructing an instance initializes
 * logging and repeats the old-log purge, and each method forwards its argument unchanged.
 */
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using System;

namespace AutoInstallDriverWinUI.Helpers
{
  public class NLogLogger : ILogger
  {
    public NLogLogger()
    {
      NLogHelper.BuilderLogger();
    }
    public void Info(string message)
    {
      NLogHelper.Info(message);
    }

    public void Fatal(string message)
    {
      NLogHelper.Fatal(message);
    }

    public void Fatal(Exception ex)
    {
      NLogHelper.Fatal(ex);
    }
  }
}
