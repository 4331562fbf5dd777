// Stand-in for the device id helper: a stable id of this machine.
using System;
using System.IO;

public static class IDHelperAndroid
{
    public static string AndroidId()
    {
        const string machineIdPath = "/etc/machine-id";
        return File.Exists(machineIdPath) ? File.ReadAllText(machineIdPath).Trim() : Environment.MachineName;
    }
}
