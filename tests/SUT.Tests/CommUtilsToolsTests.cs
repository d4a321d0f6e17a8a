using System;
using System.Collections.Generic;
using App;
using Xunit;

namespace SUT.Tests
{
    public class CommUtilsToolsTests
    {
        private class Recorder : ITimedNotifier
        {
            public List<string> Names = new List<string>();

            public void Notify(string name, TimeSpan elapsed)
            {
                Names.Add(name);
            }
        }

        [Fact]
        public void TimedCallReturnsItsResultAndReportsTheMethod()
        {
            Recorder recorder = new Recorder();
            Func<int, int> twice = x => x * 2;
            MethodTimer.Logger = recorder;
            try
            {
                Assert.Equal(42, MethodTimer.InvokeTimed(twice, 21));
            }
            finally
            {
                MethodTimer.Logger = null;
            }
            Assert.Equal(new[] { twice.Method.Name }, recorder.Names);
        }

        [Fact]
        public void EnumValuesAreDescribedAndUnknownOnesFallBack()
        {
            Assert.Equal("Connected (1)", TypedRegistry<EventKind>.DescribeInt(1));
            Assert.Equal("9", TypedRegistry<EventKind>.DescribeInt(9));
            Assert.Equal(EventKind.Removed, TypedRegistry<EventKind>.FromString("Removed"));
            Assert.Equal(EventKind.Unknown, TypedRegistry<EventKind>.FromInt(9));
        }

        [Fact]
        public void OnlyDeviceArrivalRaisesDeviceChanged()
        {
            DeviceChangeWatcher watcher = new DeviceChangeWatcher(IntPtr.Zero);
            int raised = 0;
            watcher.DeviceChanged += (sender, e) => raised++;

            bool handled = false;
            watcher.HandleWindowMessage(IntPtr.Zero, 0x0219, (IntPtr)0x8004, IntPtr.Zero, ref handled);
            Assert.False(handled);
            watcher.HandleWindowMessage(IntPtr.Zero, 0x0219, (IntPtr)0x8000, IntPtr.Zero, ref handled);
            Assert.True(handled);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void LocalizedTextsAreFoundByKindAndKey()
        {
            LocalizedStrings texts = new LocalizedStrings();
            texts.AddLabel("ok", "OK");
            texts.AddCategorized("fault", "2", "Overcurrent");

            Assert.Equal("OK", texts.GetLabel("ok"));
            Assert.Equal("", texts.GetMessage("ok"));
            Assert.Equal("Overcurrent", texts.GetCategorized("fault", "2"));
            texts.Clear();
            Assert.Equal("", texts.GetLabel("ok"));
        }
    }
}
