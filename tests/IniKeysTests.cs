/*
 * Runs IniKeys against temporary files. A write rewrites an existing key as key=value and matches
 * section names regardless of case. It adds a new key after its section's last line and leaves
 * comments and other sections untouched. Missing keys or sections give the defaults. A missing
 * file gives defaults and is not created by a write.
 */
using System.IO;
using Dalrifen.JobReady;
using Xunit;

namespace Dalrifen.Tests
{
	public class IniKeysTests
	{
		[Fact]
		public void WritesAndReadsKeysKeepingOtherLines()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "; settings\n[Other]\nCount=1\n\n[Window]\nTitle = Old\n");
			IniKeys.WriteKey(file, "Window", "Title", "New");
			IniKeys.WriteKey(file, "window", "Count", "-42");
			Assert.Equal("New", IniKeys.GetKeyString(file, "Window", "Title", "x"));
			Assert.Equal(-42, IniKeys.GetKeyInt(file, "Window", "Count", 0));
			Assert.Equal("; settings\n[Other]\nCount=1\n\n[Window]\nTitle=New\nCount=-42\n", File.ReadAllText(file));
			Assert.Equal("x", IniKeys.GetKeyString(file, "Window", "Missing", "x"));
			Assert.Equal(7, IniKeys.GetKeyInt(file, "Missing", "Count", 7));
			File.Delete(file);
		}

		[Fact]
		public void MissingFileGivesDefaultAndStaysUncreated()
		{
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Assert.Equal("x", IniKeys.GetKeyString(file, "Window", "Title", "x"));
			Assert.Equal(7, IniKeys.GetKeyInt(file, "Window", "Count", 7));
			IniKeys.WriteKey(file, "Window", "Title", "New");
			Assert.False(File.Exists(file));
		}
	}
}
