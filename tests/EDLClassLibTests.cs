using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using EDLClassLib;
using EDLClassLib.Logging;
using Xunit;

namespace Tests
{
    public class EDLClassLibTests
    {
        [Fact]
        public void SplitArgStringKeepsQuotedDelimitersAndCollapsesRuns()
        {
            Assert.Equal(new[] { "prog.exe", "a b", "c", "d" }, MyUtils.SplitArgString("prog.exe  \"a b\" ,\tc,,d"));
            Assert.Equal(new[] { "x", "y z" }, MyUtils.SplitArgString("x;\"y z\"", new[] { ';' }));
            Assert.Equal(new[] { "x;y" }, MyUtils.SplitArgString("x;y"));
            string line = "/b TARGET_PC DEBUG";
            Assert.Equal(new[] { "/b", "TARGET_PC", "DEBUG" }, MyUtils.SplitArgString(ref line));
            line = "a;b c";
            Assert.Equal(new[] { "a", "b", "c" }, MyUtils.SplitArgString(ref line, new[] { ';' }));
        }

        [Fact]
        public void FloatParseReadsADotWhateverTheCulture()
        {
            System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5f, MyUtils.FloatParse("1.5"));
                Assert.Equal(-2e-3f, MyUtils.FloatParse("-2e-3"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void StreamReaderCountsLinesAndReportsThemInErrors()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "one\ntwo\nthree\n");
            using (MyStreamReader reader = new MyStreamReader(path))
            {
                reader.ReadLine();
                reader.ReadLine();
                Assert.Equal(2, reader.LineNum);
                MyException ex = Assert.Throws<MyException>(() => reader.Error("bad value"));
                Assert.Equal("File: " + path + "\nLine: 2\n\nbad value", ex.Text);
            }
            File.Delete(path);
        }

        [Fact]
        public void SuppressedCollectionRaisesOneResetWhenReleased()
        {
            AddRangeObservableCollection<int> items = new AddRangeObservableCollection<int>();
            List<NotifyCollectionChangedAction> events = new List<NotifyCollectionChangedAction>();
            items.CollectionChanged += (s, e) => events.Add(e.Action);
            items.SuppressOnCollectionChanged = true;
            for (int i = 0; i < 1000; i++) items.Add(i);
            Assert.Empty(events);
            items.SuppressOnCollectionChanged = false;
            Assert.Equal(NotifyCollectionChangedAction.Reset, Assert.Single(events));
            events.Clear();
            items.AddRange(new[] { 1, 2, 3 });
            Assert.Equal(NotifyCollectionChangedAction.Reset, Assert.Single(events));
            Assert.Equal(1003, items.Count);
            events.Clear();
            items.Add(7);
            Assert.Equal(NotifyCollectionChangedAction.Add, Assert.Single(events));
        }

        [Fact]
        public void InitLoggingWritesANewFileEachTime()
        {
            string first = Path.Combine(Path.GetTempPath(), "edl_log_first.txt");
            string second = Path.Combine(Path.GetTempPath(), "edl_log_second.txt");
            File.Delete(first);
            File.Delete(second);
            Log.InitLogging(first);
            Log.logger.Info("run {0}", 1);
            Log.InitLogging(second);
            Log.logger.Error("run {0}", 2);
            NLog.LogManager.Flush();
            Assert.Contains("INFO run 1", File.ReadAllText(first));
            Assert.DoesNotContain("run 2", File.ReadAllText(first));
            Assert.Contains("ERROR run 2", File.ReadAllText(second));
        }

        [Fact]
        public void ImageFileNamesOfAPicturePair()
        {
            Assert.Equal("efb.png", MyImageFile.MakeBitmapFileName("efb.png", false));
            Assert.Equal("efb_2.png", MyImageFile.MakeBitmapFileName("efb.png", true));
            Assert.Equal("efb_a.png", MyImageFile.MakeAlphaBitmapFileName("efb.png", false));
            Assert.Equal("efb_2_a.png", MyImageFile.MakeAlphaBitmapFileName("efb.png", true));
            Assert.Equal("tex_mip1.png", MyImageFile.MakeTextureBitmapFileName("tex" + MyImageFile.FileExt, 1));
        }

        [Fact]
        public void UniqueStringListAddsEachStringOnce()
        {
            MyUtils.UniqueStringList list = new MyUtils.UniqueStringList();
            Assert.Equal(0, list.Add("a"));
            Assert.Equal(1, list.Add("b"));
            Assert.Equal(0, list.Add("a"));
            Assert.Equal(2, list.Count);
        }
    }
}
