using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SUT.Settings;

namespace App
{
    internal static class DelegateFactory
    {
        internal static ImageSource LoadIcon(string path) { return BitmapFrame.Create(new Uri(path)); }
        internal static ImageSource LoadImage(string path) { return new BitmapImage(new Uri(path)); }
        internal static BitmapFrame ImageFromString(string path) { return BitmapFrame.Create(new Uri(path)); }
        internal static ImageSource Format(string path) { return BitmapFrame.Create(new Uri(path)); }
    }
    internal static class ExceptionFormatter
    {
        internal static string Format(Exception exception) { return exception.Message; }
        internal static string Invoke(Exception exception) { return exception.Message; }
        internal static string Call(Exception exception) { return exception.Message; }
    }
    internal static class ProcessStarter { internal static void RunDocument(string workingDirectory, string document) { Process.Start(new ProcessStartInfo(document) { WorkingDirectory = workingDirectory, UseShellExecute = true }); } }

    // OptionsWindow
    internal static class AnimationHolder { internal static AppDomain Call() { return AppDomain.CurrentDomain; } }
    internal static class Holder113 { internal static string Invoke(AppDomain domain) { return domain.BaseDirectory; } }
    internal static class NoticeBoard { internal static string Call(string directory, string file) { return Path.Combine(directory, file); } }
    internal static class LinkChecker { internal static void Call(Window window, ImageSource icon) { window.Icon = icon; } }
    internal static class TaskRunner { internal static Application Call() { return Application.Current; } }
    internal static class RegistrySlot122 { internal static Window Invoke(Application application) { return application.MainWindow; } }
    internal static class RegistrySlot012 { internal static void Call(Window window, bool? result) { window.DialogResult = result; } }
    internal static class WrapRouter { internal static void Call(Window window, string title) { window.Title = title; } }
    internal static class RegistrySlot037 { internal static void Invoke(ContentControl control, object content) { control.Content = content; } }
    internal static class Holder036 { internal static string Call(string first, string second) { return string.Concat(first, second); } }
    internal static class Holder040 { internal static string Call(string first, string second, string third) { return string.Concat(first, second, third); } }
    internal static class Holder031
    {
        internal static Exception Call(string message) { return new Exception(message); }
        internal static Exception Invoke(string message) { return new Exception(message); }
    }
    internal static class ScrollHolder { internal static Binding Call(string path) { return new Binding(path); } }
    internal static class AudioMixer { internal static void Invoke(Binding binding, object source) { binding.Source = source; } }
    internal static class Holder104 { internal static void Invoke(Binding binding, BindingMode mode) { binding.Mode = mode; } }
    internal static class RegistrySlot061 { internal static BindingExpressionBase Invoke(DependencyObject target, DependencyProperty property, BindingBase binding) { return BindingOperations.SetBinding(target, property, binding); } }
    internal static class Holder032 { internal static Visibility Invoke(GeneralOptions options) { return options.CheckForUpdatesVisibility; } }
    internal static class LumaFilter { internal static void Invoke(UIElement element, Visibility visibility) { element.Visibility = visibility; } }
    internal static class Holder064 { internal static void Invoke(CheckBox checkBox, bool? isChecked) { checkBox.IsChecked = isChecked; } }
    internal static class JsonTokenizer { internal static ItemCollection Invoke(ItemsControl control) { return control.Items; } }
    internal static class Holder012 { internal static void Invoke(ItemCollection items) { items.Clear(); } }
    internal static class RegistrySlot119 { internal static ObservableCollection<ComboBoxItem> Call() { return new ObservableCollection<ComboBoxItem>(); } }
    internal static class GlyphRun { internal static void Invoke(ItemsControl control, System.Collections.IEnumerable items) { control.ItemsSource = items; } }
    internal static class RegistrySlot011 { internal static ComboBoxItem Call() { return new ComboBoxItem(); } }
    internal static class ResultHolder { internal static void Invoke(ObservableCollection<ComboBoxItem> items, ComboBoxItem item) { items.Add(item); } }
    internal static class Holder070 { internal static string Invoke(GeneralOptions options) { return options.Language; } }
    internal static class RegistrySlot124 { internal static void Invoke(GeneralOptions options, string language) { options.Language = language; } }
    internal static class RegistrySlot142 { internal static bool Call(string left, string right) { return string.Equals(left, right); } }
    internal static class Holder078 { internal static void Invoke(Selector selector, object item) { selector.SelectedItem = item; } }
    internal static class LongHolder { internal static object Invoke(Selector selector) { return selector.SelectedItem; } }
    internal static class RegistrySlot035 { internal static object Invoke(ContentControl control) { return control.Content; } }
    internal static class DataMapper { internal static string Invoke(object value) { return value.ToString(); } }
    internal static class Holder004 { internal static Process Call() { return Process.GetCurrentProcess(); } }
    internal static class RegistrySlot031 { internal static ProcessModule Invoke(Process process) { return process.MainModule; } }
    internal static class Holder099 { internal static string Invoke(ProcessModule module) { return module.FileName; } }
    internal static class Holder144 { internal static Uri Call(string path) { return new Uri(path); } }
    internal static class GridSnapper { internal static string Call(Uri uri) { return uri.LocalPath; } }
    internal static class RegistrySlot118 { internal static List<string> Call() { return new List<string>(); } }
    internal static class RegistrySlot103 { internal static void Invoke(List<string> list, string item) { list.Add(item); } }
    internal static class RegistrySlot041 { internal static void Invoke(RoutedEventArgs e, bool handled) { e.Handled = handled; } }

    // ProgressPage
    internal static class RecordHolder { internal static string Call(Window window) { return window.Title; } }
    internal static class RegistrySlot081 { internal static bool Invoke(UIElement element) { return !element.IsVisible; } }
    internal static class RegistrySlot051 { internal static bool Call(MainWindow2 window) { return window.Shutdown; } }
    internal static class RegistrySlot083 { internal static string Call(MainWindow2 window) { return window.Outputfile; } }
    internal static class OverlayHost { internal static bool Invoke(string left, string right) { return left != right; } }
    internal static class RegistrySlot057 { internal static void Invoke(string message) { Trace.WriteLine(message); } }
    internal static class RegistrySlot072 { internal static bool Call(MainWindow2 window) { return window.Shutdown; } }
    internal static class BufferHolder { internal static bool Call(MainWindow2 window) { return window.AutoClose; } }
    internal static class SessionHolder { internal static void Call(Window window) { window.Close(); } }

    // StepStatusViewModel
    internal static class Holder055 { internal static void Invoke(PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs e) { handler(sender, e); } }
    internal static class OutputHolder { internal static PropertyChangedEventArgs Invoke(string propertyName) { return new PropertyChangedEventArgs(propertyName); } }
    internal static class RegistrySlot126 { internal static SolidColorBrush Invoke(Color color) { return new SolidColorBrush(color); } }
    internal static class Holder047 { internal static Color Invoke() { return Colors.Red; } }
    internal static class Holder006 { internal static Color Invoke() { return Colors.Green; } }
    internal static class RegistrySlot074 { internal static Color Invoke(byte r, byte g, byte b) { return Color.FromRgb(r, g, b); } }
    internal static class RegistrySlot005 { internal static Delegate Invoke(Delegate source, Delegate value) { return Delegate.Combine(source, value); } }
    internal static class ViewHolder { internal static Delegate Invoke(Delegate source, Delegate value) { return Delegate.Remove(source, value); } }
}
