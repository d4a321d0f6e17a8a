using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace App
{
    internal static class AudioQueue { internal static List<LogEntry> Call() { return new List<LogEntry>(); } }
    internal static class SingletonHolder129 { internal static Delegate Call(Delegate source, Delegate value) { return Delegate.Combine(source, value); } }
    internal static class SingletonHolder52 { internal static Delegate Call(Delegate source, Delegate value) { return Delegate.Remove(source, value); } }
    internal static class Sentinel4 { internal static bool Invoke(string text, string value) { return text.Contains(value); } }
    internal static class ValueHolder054 { internal static string Invoke(LogEntry entry) { return entry.Message; } }
    internal static class ValueHolder049 { internal static string Invoke(LogEntry entry) { return entry.DriveName; } }
    internal static class SingletonHolder83 { internal static LogEntry.EventType Invoke(LogEntry entry) { return entry.Type; } }
    internal static class ValueHolder027 { internal static void Invoke(StatusReportHandler handler, LogEntry entry) { handler(entry); } }
    internal static class SingletonHolder23 { internal static void Invoke(ProgressReportHandler handler, LogEntry entry) { handler(entry); } }
    internal static class SingletonHolder21 { internal static void Invoke(List<LogEntry> list, LogEntry entry) { list.Add(entry); } }
    internal static class SingletonHolder44 { internal static void Invoke(LogEntry entry, List<LogEntry> list) { entry.Parent = list; } }
    internal static class SingletonHolder1032 { internal static int Call(DateTime left, DateTime right) { return DateTime.Compare(left, right); } }
    internal static class SingletonHolder40 { internal static DateTime Invoke(LogEntry entry) { return entry.Time; } }
    internal static class SessionOfEntries { internal static void Clear(List<LogEntry> list) { list.Clear(); } }
    internal static class ImageLoader { internal static BitmapFrame LoadFrame(string path) { return BitmapFrame.Create(new Uri(path)); } }
}
