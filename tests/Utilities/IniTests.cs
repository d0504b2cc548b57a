/*
 * Round-trip tests for IniFile, each running in its own temporary directory that the constructor
 * creates and Dispose deletes with its contents. Since xUnit builds a new instance per test, every
 * test gets an isolated folder. Files are written with the helper, loaded, changed and saved, then
 * either reloaded or compared line by line with the expected text.
 */
using System;
using System.IO;
using TalteLin.Utilities.Ini;
using Xunit;

namespace TalteLin.Tests.Utilities
{
    public class IniTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public IniTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Writes the lines to a file in this test's directory and returns the path for IniFile to
        /// open.
        /// </summary>
        private string write(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void LoadChangeAddAndSave()
        {
            // The leading comment, the inline ";the port" comment and the blank line before
            // [Other] exercise parsing, and the reload below expects the inline comment to survive
            // the save.
            string path = write("a.ini", "; settings", "[MAIN]", "port=18001 ;the port", "name=Default", "", "[Other]", "x=1");
            IniFile ini = new IniFile(path);
            Assert.Equal(18001, ini.ReadInt("MAIN", "port"));
            ini.WriteInt("MAIN", "port", 9);
            ini.GetSection("MAIN").AddKey("extra", "yes");
            ini.WriteString("New", "k", "v");
            ini.Save();

            IniFile back = new IniFile(path);
            Assert.Equal(9, back.ReadInt("MAIN", "port"));
            Assert.Equal("the port", back.ReadComment("MAIN", "port"));
            Assert.True(back.ReadBool("MAIN", "extra"));
            Assert.Equal("Default", back.ReadString("MAIN", "name"));
            Assert.Equal("v", back.ReadString("New", "k"));
            Assert.Equal(1, back.ReadInt("Other", "x"));
        }

        [Fact]
        public void AppendFileOverridesRepeatedSectionsAndKeys()
        {
            IniFile ini = new IniFile(write("defaults.ini", "[MAIN]", "port=18001", "name=Default", "debug=false"));
            // The second file repeats [MAIN]. The saved lines show that its keys replace the
            // matching ones in place and that port from the first file is kept.
            ini.AppendFile(write("user.ini", "[MAIN]", "name=User", "debug=true"));
            Assert.Equal("User", ini.ReadString("MAIN", "name"));
            string saved = Path.Combine(dir, "settings.ini");
            ini.Save(saved);
            Assert.Equal(new[] { "[MAIN]", "port=18001", "name=User", "debug=true" }, File.ReadAllLines(saved));
        }

        [Fact]
        public void RemovedSectionsAndKeysAreNotSaved()
        {
            string path = write("r.ini", "[A]", "a=1", "b=2", "[B]", "; about c", "c=3", "", "[C]", "d=4");
            IniFile ini = new IniFile(path);
            ini.GetSection("A").RemoveKey("b");
            ini.RemoveSection("B");
            ini.Save();
            // The comment above c and the blank line go away with section B, leaving only the kept
            // keys.
            Assert.Equal(new[] { "[A]", "a=1", "[C]", "d=4" }, File.ReadAllLines(path));
        }
    }
}
