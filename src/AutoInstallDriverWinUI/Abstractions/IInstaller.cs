/*
 * Contracts for installing one driver while writing informational and fatal messages to a logger
 * passed into each call.
 */
using AutoInstallDriverWinUI.Models;
using System;

namespace AutoInstallDriverWinUI.Abstractions
{
    public interface IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger);
    }

    public interface ILogger
    {
        public void Info(string message);

        public void Fatal(string message);

        public void Fatal(Exception ex);
    }
}
