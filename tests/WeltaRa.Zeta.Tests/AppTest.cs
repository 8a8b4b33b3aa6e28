using System;
using System.IO;
using System.Linq;
using Host;
using Rg.Plugins.Popup.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeltaRa.Zeta.Tests
{
    /// <summary>
    /// Each test starts with an empty data folder of its own and no popup left open, and drives
    /// the app on the stand-in phone as the host does.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "zeta-tests", Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            while (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
            lock (Phone.Printed)
                Phone.Printed.Clear();
        }

        public void Dispose()
        {
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }

        protected static string[] Printed()
        {
            lock (Phone.Printed)
                return Phone.Printed.ToArray();
        }

        /// <summary>Taps the numbered thing on the screen whose line holds the text.</summary>
        protected static void Tap(Phone phone, string text) => phone.Do($"tap {NumberOf(phone, text)}");

        protected static int NumberOf(Phone phone, string text)
        {
            var line = phone.Screen().Split(Environment.NewLine).Last(l => l.Contains(text) && l.StartsWith("["));
            return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
        }
    }
}
