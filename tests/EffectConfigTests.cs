using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using CydeRel;
using Xunit;

namespace WelmeVan.Tests
{
    public class EffectConfigTests
    {
        /// <summary>
        /// Runs when the test assembly loads, before any test, so no test reads %AppData% while
        /// it changes.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseTestAppData()
        {
            // %AppData% (where option values and designs go) becomes a folder of the test run.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        private const string OptionFile = @"{
            // comments and trailing commas are allowed
            ""head"": { ""type"": ""title"", ""text"": ""Head"", ""value"": """" },
            ""line"": { ""type"": ""split"", ""text"": """", ""value"": """" },
            ""on"": { ""type"": ""checkbox"", ""text"": ""On"", ""value"": ""true"" },
            ""tint"": { ""type"": ""color"", ""text"": ""Tint"", ""value"": ""#FF8000"" },
            ""speed"": { ""type"": ""slider"", ""text"": ""Speed"", ""value"": ""30"", ""min"": ""1"", ""max"": ""100"", ""tick"": ""1"" },
            ""bad"": { ""type"": ""slider"", ""text"": ""Bad"", ""value"": ""0.5"", ""min"": ""0"", ""max"": ""1"", ""tick"": ""1"" },
            ""mode"": { ""type"": ""dropdown"", ""text"": ""Mode"", ""value"": ""1"", ""items"": [""a"", ""b"", ""c""] },
            ""pic"": { ""type"": ""folderDropdown"", ""text"": ""Pic"", ""value"": ""a.png"", ""filter"": ""*.png;*.jpg"", ""folder"": ""img"" },
            ""file"": { ""type"": ""folderSelect"", ""text"": ""File"", ""value"": """" },
            ""face"": { ""type"": ""font"", ""text"": ""Face"", ""value"": ""Arial, 12pt"" },
            ""words"": { ""type"": ""list"", ""text"": ""Words"", ""value"": ""x|y"", ""separator"": ""|"" },
            ""note"": { ""type"": ""text"", ""text"": ""Note"", ""value"": ""hi"" },
            ""nokind"": { ""text"": ""No type"", ""value"": ""1"" },
        }";

        /// <summary>
        /// Each call gets a new effect folder. Each test passes its own effect name, so one test's
        /// saved default .cfg cannot reach another test's parse.
        /// </summary>
        private static EffectConfigInfo Parse(string effectName, out string dllDir)
        {
            dllDir = Directory.CreateTempSubdirectory().FullName;
            return EffectConfigTool.EffectConfigParseString(OptionFile, Path.Combine(dllDir, "effect.dll"), effectName, 0);
        }

        [Fact]
        public void ParsingAnOptionFileGivesOneItemOfEachKind()
        {
            string dllDir = Directory.CreateTempSubdirectory().FullName;
            // The folder-dropdown folder is the effect's folder joined with "\" and the folder name.
            string imgDir = dllDir + "\\img";
            Directory.CreateDirectory(imgDir);
            // c.txt is outside the "*.png;*.jpg" filter and must not appear in the list.
            foreach (string name in new[] { "a.png", "b.jpg", "c.txt" })
            {
                File.WriteAllText(Path.Combine(imgDir, name), "");
            }
            EffectConfigInfo info = EffectConfigTool.EffectConfigParseString(OptionFile, Path.Combine(dllDir, "effect.dll"), "ParseEach", 0);

            // The malformed slider and the entry without a type are skipped.
            Assert.Equal(new[] { "head", "line", "on", "tint", "speed", "mode", "pic", "file", "face", "words", "note" }, info.items.Select(i => i.key));
            // The title is -1 and the split -2, the two kinds that carry no value; text is 0 and
            // the other kinds run 1 to 8.
            Assert.Equal(new[] { -1, -2, 1, 2, 3, 4, 5, 6, 7, 8, 0 }, info.items.Select(i => i.typeIndex));
            EffectConfigItem Item(string key) => info.items.Single(i => i.key == key);
            Assert.True(Item("on").checkboxItem.value);
            Assert.Equal("#FF8000", Item("tint").colorItem.value);
            Assert.Equal((1, 100, 1, 30), (Item("speed").sliderItem.min, Item("speed").sliderItem.max, Item("speed").sliderItem.tick, Item("speed").sliderItem.value));
            Assert.Equal(1, Item("mode").dropdownItem.value);
            Assert.Equal(new[] { "a", "b", "c" }, Item("mode").dropdownItem.items);
            Assert.Equal(new[] { "x", "y" }, Item("words").listItem.items.Select(v => v.value));
            // The list's value is its items joined with the "|" separator again.
            Assert.Equal("x|y", Item("words").GetValue());
            Assert.Equal("hi", Item("note").labelItem.value);
            Assert.Equal(dllDir, info.effectDictPath);

            // The folder's files are listed in the background, only those the filter names.
            folderDropdown pic = Item("pic").folderItem;
            Assert.Equal(imgDir, pic.path);
            // The wait ends at two files. The short sleep then gives a wrongly listed third file
            // time to show up before the exact comparison.
            SpinWait.SpinUntil(() => pic.items.Count >= 2, 5000);
            Thread.Sleep(100);
            Assert.Equal(new[] { "a.png", "b.jpg" }, pic.items.OrderBy(n => n));
        }

        [Fact]
        public void SavedOptionsComeBackOnTheItems()
        {
            EffectConfigInfo info = Parse("SaveLoad", out string dllDir);
            EffectConfigItem Item(string key) => info.items.Single(i => i.key == key);
            // The checkbox takes the text "False" as well as "false".
            Item("on").SetValue("False");
            Item("speed").SetValue("77");
            Item("words").SetValue("p|q|r");
            Item("file").SetValue("pic.png");

            string cfg = Path.Combine(info.effectConfigFolder, "mine.cfg");
            EffectConfigTool.SaveConfig(info, cfg);
            EffectConfig saved = JsonSerializer.Deserialize<EffectConfig>(File.ReadAllText(cfg));
            // Titles and splits carry no value and are left out.
            Assert.Equal(info.items.Where(i => i.typeIndex >= 0).Select(i => i.key), saved.vConfig.Select(c => c.sKey));

            // Loading a saved file sets only the keys it holds; a file path without a drive is
            // taken relative to the file's folder.
            EffectConfigInfo other = Parse("SaveLoadOther", out _);
            EffectConfigItem Other(string key) => other.items.Single(i => i.key == key);
            // The settings window reports a list to the effect when its items are set from code.
            var listChanges = new System.Collections.Generic.List<string>();
            // The handler is attached before loading so that it sees the load itself. One "items"
            // change is expected for the whole list, not one per item.
            Other("words").listItem.PropertyChanged += (s, e) => listChanges.Add(e.PropertyName);
            other.LoadConfigPath(cfg);
            Assert.Equal(new[] { "items" }, listChanges);
            Assert.False(Other("on").checkboxItem.value);
            Assert.Equal(77, Other("speed").sliderItem.value);
            Assert.Equal(new[] { "p", "q", "r" }, Other("words").listItem.items.Select(v => v.value));
            // "pic.png" has no drive, so it becomes the .cfg file's folder plus "\pic.png".
            Assert.Equal(Path.GetDirectoryName(cfg) + "\\pic.png", Other("file").folderSelItem.value);

            // The default .cfg of an effect is what a new parse starts from.
            EffectConfigTool.SaveConfig(info);
            // This uses a new effect folder but the same effect name. The 77 comes back because
            // the default .cfg follows the effect name, not the folder.
            EffectConfigInfo again = Parse("SaveLoad", out _);
            Assert.Equal(77, again.items.Single(i => i.key == "speed").sliderItem.value);
            // The saved file is listed in the effect's folder of option files.
            Assert.Equal("mine.cfg", Assert.Single(PathHelp.GetConfigList(info.effectConfigFolder)).fileName);
        }

        [Fact]
        public void SavingADesignWritesItsFilesAndTellsTheHost()
        {
            EffectConfigInfo info = Parse("DesignEffect", out string dllDir);
            string picture = Path.Combine(dllDir, "photo.png");
            File.WriteAllText(picture, "png");
            info.items.Single(i => i.key == "file").SetValue(picture);

            // A unique folder name keeps designs from earlier runs out of the way.
            string name = "design-" + Guid.NewGuid().ToString("N");
            string reportedPath = null;
            EffectDesign reported = null;
            using ManualResetEventSlim done = new ManualResetEventSlim();
            // actRefreshDesign is one shared event, so only the design saved here is taken. The
            // report may come on another thread, hence the wait.
            Action<string, EffectDesign> listener = (path, design) =>
            {
                if (design.sName == "My design")
                {
                    reportedPath = path;
                    reported = design;
                    done.Set();
                }
            };
            EffectConfigEvent.Instance.actRefreshDesign += listener;
            EffectConfigTool.SaveDesign(info, name, "My design", "desc", "me", "me@example.org", "1920x1080 100%");
            Assert.True(done.Wait(10000));
            EffectConfigEvent.Instance.actRefreshDesign -= listener;

            string folder = PathHelp.GetDesignPath(name);
            // GetDesignPath ends with a separator, so file names are appended directly.
            Assert.Equal(folder + "design.cfg", reportedPath);
            EffectDesign onDisk = JsonSerializer.Deserialize<EffectDesign>(File.ReadAllText(reportedPath));
            // The option file inside a design is always named config.cfg, whatever the design's
            // name.
            Assert.Equal(("DesignEffect", "config.cfg", "me", "1920x1080 100%"), (onDisk.sEffectName, onDisk.sConfigFile, onDisk.author, onDisk.sDesignRatio));
            Assert.True(onDisk.lCreatTime > 0);
            Assert.Equal(onDisk.sName, reported.sName);

            // WelmeVan lists the design by reading design.cfg (MainVM.LoadDesign).
            WelmeVan.EffectDesignJson listed = Newtonsoft.Json.JsonConvert.DeserializeObject<WelmeVan.EffectDesignJson>(File.ReadAllText(reportedPath));
            // Both JSON readers must agree on every field that the list shows.
            Assert.Equal((onDisk.sEffectName, onDisk.sName, onDisk.sConfigFile, onDisk.sThumbFile, onDisk.lCreatTime, onDisk.sDesignRatio, onDisk.email),
                (listed.sEffectName, listed.sName, listed.sConfigFile, listed.sThumbFile, listed.lCreatTime, listed.sDesignRatio, listed.email));

            // The chosen file is copied into the design and named there without its folder.
            Assert.Equal("png", File.ReadAllText(folder + "photo.png"));
            var values = EffectConfigTool.GetLastConfig(folder + "config.cfg");
            // The file value is stored as the bare name of the copy. "speed" keeps its default of
            // 30 from the option file.
            Assert.Equal("photo.png", values["file"]);
            Assert.Equal("30", values["speed"]);
        }

        [Fact]
        public void APluginOptionFileKeepsItsFileSelectValue()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(dir, "config.json");
            // In JSON, "c:\\b.png" reads as c:\b.png. A plugin file keeps it as given, with no
            // folder joined on.
            File.WriteAllText(file, @"{ ""bg"": { ""type"": ""folderSelect"", ""text"": ""Bg"", ""value"": ""c:\\b.png"" } }");
            EffectConfigInfo info = EffectConfigTool.EffectConfigParseFile(file, "PluginFileSelect");
            Assert.Equal((int)EffectGenre.Plugin, info.effectType);
            Assert.Equal(@"c:\b.png", info.items.Single().GetValue());
        }
    }
}
