/*
 * Starts the development build once with console lines, then checks the echoed output and the meta
 * save: a read after a valid write returns its value, and an unreadable argument or unknown
 * command only prints a warning.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Lines typed into the developer console of the development build, through a start of host/.</summary>
    public class ConsoleTests
    {
        [Fact]
        public void ACommandChangesStateThatAnotherReadsBackAndWrongLinesChangeNothing()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-console-").FullName;
            var (code, output) = HostRun.Start(folder, "narration.hand 2", "narration.hand", "narration.hand two", "no.such.command",
                "narration.hand", "click QuitAppButton");
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            // Finds the nth echo "> typed" and returns the line just after it, so nth 1 is the
            // second plain read.
            string After(string typed, int nth = 0) => lines[lines.Select((l, i) => (l, i)).Where(x => x.l == "> " + typed).ElementAt(nth).i + 1];

            Assert.True(code == 0, output);
            Assert.Equal("2", After("narration.hand"));
            Assert.Equal("[Warning] narration.hand: 'two' can't be read as Int32.", After("narration.hand two"));
            Assert.Equal("[Warning] No command named no.such.command.", After("no.such.command"));
            // This read follows both bad lines, so a 2 here shows they changed nothing.
            Assert.Equal("2", After("narration.hand", 1));
            // The value also reached the meta save.
            Assert.Equal(2, (int)JObject.Parse(File.ReadAllText(Path.Combine(folder, "MetaSave.save")))["narration"]["handType"]);
            Directory.Delete(folder, true);
        }
    }
}
