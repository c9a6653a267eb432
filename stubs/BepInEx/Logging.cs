// Stand-in for the BepInEx plug-in loader (BepInEx.dll): log sources. Each line goes to the console
// and to LogOutput.log in the BepInEx root.
using System;
using System.IO;
using UnityEngine;

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data)
        {
            string line = $"[{level,-7}:{SourceName,10}] {data}";
            Console.WriteLine(line);
            Directory.CreateDirectory(Paths.BepInExRootPath);
            File.AppendAllText(Path.Combine(Paths.BepInExRootPath, "LogOutput.log"), line + Environment.NewLine);
        }
    }

    // Unity's Debug messages enter BepInEx's log here.
    public static class UnityLogSource
    {
        private static readonly ManualLogSource Source = new ManualLogSource("Unity Log");

        internal static void Attach() => Application.logMessageReceived += OnUnityLogMessageReceived;

        private static void OnUnityLogMessageReceived(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Error) Source.LogError(message);
            else if (type == LogType.Warning) Source.LogWarning(message);
            else Source.LogInfo(message);
        }
    }
}
