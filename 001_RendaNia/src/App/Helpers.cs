using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using RendaNia.UIComponents;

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
    internal static class StorageQueue { internal static List<LocalizedString> Execute() { return new List<LocalizedString>(); } }
    internal static class SingletonHolder104 { internal static int Invoke(List<LocalizedString> list) { return list.Count; } }
    internal static class LayoutQueue { internal static LocalizedString Invoke(List<LocalizedString> list, int index) { return list[index]; } }
    internal static class ValueHolder111 { internal static void Invoke(List<LocalizedString> list, int index, LocalizedString entry) { list[index] = entry; } }
    internal static class SoundManager { internal static void Invoke(List<LocalizedString> list, LocalizedString entry) { list.Add(entry); } }
    internal static class InputBuffer { internal static string Invoke(LocalizedString entry) { return entry.ID; } }
    internal static class SingletonHolder85 { internal static string Invoke(LocalizedString entry) { return entry.Text; } }
    internal static class SingletonHolder1022 { internal static string Invoke(LocalizedString entry) { return entry.DefaultText; } }
    internal static class NetworkManager { internal static void Invoke(LocalizedString entry, string text) { entry.Text = text; } }
    internal static class SingletonHolder010 { internal static bool Invoke(string left, string right) { return string.Equals(left, right); } }
    internal static class SingletonHolder24 { internal static List<LocalizedString>.Enumerator Invoke(List<LocalizedString> list) { return list.GetEnumerator(); } }
    internal static class ValueHolder070 { internal static bool Execute(ref List<LocalizedString>.Enumerator enumerator) { return enumerator.MoveNext(); } }
    internal static class PrintSession { internal static LocalizedString Execute(ref List<LocalizedString>.Enumerator enumerator) { return enumerator.Current; } }
    internal static class SingletonHolder045 { internal static string Execute(string format, string text) { return string.Format(format, text); } }
    internal static class SingletonHolder076 { internal static string Execute(string first, string second, string third) { return string.Concat(first, second, third); } }
    internal static class StorageManager { internal static string Execute(string first, string second, string third, string fourth) { return string.Concat(first, second, third, fourth); } }
    internal static class ValueHolder109 { internal static string Execute() { return Environment.NewLine; } }
    internal static class OutputBuffer { internal static string Invoke(Exception exception) { return exception.Message; } }
    internal static class ValueHolder083 { internal static bool Invoke(string text, ref int value) { return int.TryParse(text, out value); } }
    internal static class OutputLogger { internal static void Invoke(FailureRow row, int id) { typeof(FailureRow).GetProperty("ID").SetValue(row, id); } }
    internal static class VideoLogger { internal static void Invoke(FailureRow row, string name) { typeof(FailureRow).GetProperty("Name").SetValue(row, name); } }
    internal static class SingletonHolder048 { internal static void Invoke(FailureRow row, string description) { typeof(FailureRow).GetProperty("Description").SetValue(row, description); } }
    internal static class VideoRouter { internal static void Invoke(FailureRow row, bool failed) { typeof(FailureRow).GetProperty("Failed").SetValue(row, failed); } }
}
