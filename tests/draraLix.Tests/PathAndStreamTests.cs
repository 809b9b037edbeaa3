using System;
using System.IO;
using System.Linq;
using System.Threading;
using draraLix.Collections;
using draraLix.IO;
using draraLix.Security.Checksums;
using Xunit;
using Path = draraLix.IO.Path;

namespace draraLix.Tests
{
    public class PathAndStreamTests : IDisposable
    {
        readonly TempDir _dir = new TempDir();
        public void Dispose() => _dir.Dispose();

        [Fact]
        public void PathOperationsWorkWithoutTheShell()
        {
            Assert.Equal("/a/c/d", new Path("/a/b/../c/./d").Canonicalize().ToString());
            Assert.Equal("/a/b", new Path("/a/b/c").GetCommonPrefix("/a/b/d.txt").ToString());
            Assert.Equal("/", new Path("/x").GetCommonPrefix("/y").ToString());
            Assert.Equal("/home/.../report.txt", new Path("/home/user/documents/report.txt").Compact(20));
            Assert.Equal("/home/.../report.txt", new Path("/home/user/documents/report.txt").ToString("C20", null));
            Assert.Equal("c/d.txt", new Path("/a/b").MakeRelativePathTo("/a/b/c/d.txt", MakeRelativeOptions.SrcIsDir).ToString());
            Assert.Equal("./c/d.txt", new Path("/a/b/").MakeRelativePathTo("/a/b/c/d.txt", MakeRelativeOptions.DotSlash).ToString());
            Assert.Equal("../x y.txt", new Path("/a/b/c.txt").MakeRelativePathTo("/a/x y.txt", MakeRelativeOptions.None).ToString());
            Assert.Equal(Path.Empty, new Path("rel").MakeRelativePathTo("/a", MakeRelativeOptions.None));
            Assert.True(new Path("/data/Report.TXT").MatchesFilter("/data/*.txt"));
            Assert.False(new Path("/data/report.txt.bak").MatchesFilter("/data/*.txt"));
            Assert.True(new Path("/data/r1.txt").MatchesFilter("/data/r?.txt"));
            Assert.Equal(new Path("/A/B"), new Path("/a/b").GetRealPath());
        }

        [Fact]
        public void PathPartsFormatsAndMimeTypes()
        {
            Path file = new Path("/srv/app") + "assets/site.css";
            Assert.Equal("/srv/app/assets/site.css", file.ToString());
            Assert.Equal("site", file.ToString("N", null));
            Assert.Equal("site.css", file.ToString("FN", null));
            Assert.Throws<FormatException>(() => file.ToString("X", null));
            Assert.Equal("/srv/app/assets/", file.Directory.IncludeTrailingBackslash().ToString());
            Assert.Equal("/srv/app/x", new Path("x").GetFullPathRelativeTo("/srv/app").ToString());
            Assert.Equal("text/css", file.GetMimeType());
            Assert.Equal("application/unknown", new Path("a.qqq").GetMimeType());
            Assert.Null(new Path("a.qqq").GetMimeType(MimeDetectOptions.None));
            Assert.False(Path.CheckInvalidFileNameChars("a/b", false));
            Assert.Throws<ArgumentException>(() => Path.CheckInvalidFileNameChars("a/b", true));
        }

        [Fact]
        public void FilesSortBySizeNameOrTime()
        {
            File.WriteAllText(_dir["b.txt"], "12345");
            File.WriteAllText(_dir["a.log"], "1");
            File.WriteAllText(_dir["c.txt"], "123");
            File.SetLastWriteTimeUtc(_dir["c.txt"], DateTime.UtcNow.AddDays(-2));
            File.SetLastWriteTimeUtc(_dir["b.txt"], DateTime.UtcNow.AddDays(-1));
            FileInfo[] files = new DirectoryInfo(_dir.Path).GetFiles();
            string Sorted(FileInfoComparison by, SortDirection direction) =>
                string.Join(",", files.OrderBy(f => f, new FileInfoComparer(by, direction)).Select(f => f.Name));
            Assert.Equal("b.txt,c.txt,a.log", Sorted(FileInfoComparison.Size, SortDirection.Descending));
            Assert.Equal("a.log,b.txt,c.txt", Sorted(FileInfoComparison.Name, SortDirection.Ascending));
            Assert.Equal("c.txt,b.txt,a.log", string.Join(",", files.OrderBy(f => f, FileInfoComparer.LastWriteTimeAscending).Select(f => f.Name)));
        }

        [Fact]
        public void StreamCopierReportsProgressAndStopsWhenCancelled()
        {
            byte[] data = Enumerable.Range(0, 10).Select(i => (byte)i).ToArray();
            var copier = new StreamCopier(4);
            var progress = new System.Collections.Generic.List<string>();
            copier.SourceBytesRead += (s, e) => progress.Add("r" + e.BytesTransferredDelta + "/" + e.BytesTransferredTotal);
            copier.DestinationBytesWritten += (s, e) => progress.Add("w" + e.BytesTransferredTotal);
            var target = new MemoryStream();
            Assert.True(copier.Copy(new MemoryStream(data), target));
            Assert.Equal(data, target.ToArray());
            Assert.Equal("r4/4 w4 r4/8 w8 r2/10 w10", string.Join(" ", progress));

            var stopAfterWrite = new StreamCopier(4);
            stopAfterWrite.DestinationBytesWritten += (s, e) => e.Cancel = e.BytesTransferredTotal >= 4;
            target = new MemoryStream();
            Assert.False(stopAfterWrite.Copy(new MemoryStream(data), target));
            Assert.Equal(4, target.Length);

            var stopBeforeWrite = new StreamCopier(4);
            stopBeforeWrite.SourceBytesRead += (s, e) => e.Cancel = e.BytesTransferredTotal > 4;
            target = new MemoryStream();
            Assert.False(stopBeforeWrite.Copy(new MemoryStream(data), target));
            Assert.Equal(4, target.Length);

            var cancellation = new CancellationTokenSource();
            var stopByToken = new StreamCopier(4);
            stopByToken.SourceBytesRead += (s, e) => cancellation.Cancel();
            target = new MemoryStream();
            Assert.False(stopByToken.Copy(new MemoryStream(data), target, cancellation.Token));
            Assert.Equal(0, target.Length);
        }

        [Fact]
        public void RingBufferStreamGivesBytesBackInOrderAcrossTheWrap()
        {
            var stream = new RingBufferStream(8);
            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6);
            var buffer = new byte[4];
            Assert.Equal(4, stream.Read(buffer, 0, 4));
            stream.Write(new byte[] { 7, 8, 9, 10, 11 }, 0, 5);
            stream.WriteByte(12);
            Assert.Equal(8, stream.Length);
            Assert.Throws<InvalidOperationException>(() => stream.WriteByte(13));
            Assert.Throws<ArgumentOutOfRangeException>(() => stream.Capacity = 7);
            stream.Capacity = 9;
            stream.WriteByte(13);
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11, 12, 13 }, stream.ToArray());
            Assert.Equal(5, stream.ReadByte());

            var crc = new Crc16Ccitt(Crc16CcitType.NonZero1);
            crc.Update(stream);
            Assert.Equal(0, stream.Length);
            Assert.Equal(-1, stream.ReadByte());
            Assert.Equal(0, stream.Read(buffer, 0, 4));
            Assert.Throws<NotSupportedException>(() => stream.Position);
        }
    }
}
