using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using CydeRel;
using Xunit;

namespace WelmeVan.Tests
{
    public class EffectOptionFileTests
    {
        public static string RepoRoot()
        {
            string dir = Directory.GetCurrentDirectory();
            // At the drive root GetDirectoryName gives null and Path.Combine throws, so a run
            // outside the repository stops here.
            while (!File.Exists(Path.Combine(dir, "WelmeVan.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        /// <summary>
        /// Each effect's option file parses whole, and holds every key its OnConfigValueChange
        /// handles, as the view reads it when loaded.
        /// </summary>
        [Theory]
        [InlineData("MetalBallEffect", "MetalBallEffect_v1.0")]
        [InlineData("TurbulenceTunnelEffect", "TurbulenceTunnelEffect_v1.0")]
        [InlineData("MpvEffectModule", "VideoEffectModule_v1.0")]
        public void OptionFileHoldsEveryKeyTheEffectHandles(string folder, string effectName)
        {
            string root = Path.Combine(RepoRoot(), folder);
            string json = File.ReadAllText(Path.Combine(root, "Resources", "config.json"));
            // The suffix keeps this parse away from any default .cfg saved under the effect's real
            // name.
            EffectConfigInfo info = EffectConfigTool.EffectConfigParseString(json, Path.Combine(root, "effect.dll"), effectName + "-test", 0);

            int declared = JsonDocument.Parse(json).RootElement.EnumerateObject().Count();
            // Equal counts mean no entry of the file was dropped while parsing.
            Assert.Equal(declared, info.items.Count);

            string view = File.ReadAllText(Path.Combine(root, "src", "EffectView.xaml.cs"));
            string handler = view.Substring(view.IndexOf("void OnConfigValueChange(string key, string value)"));
            // The handler is cut at the first closing brace with eight spaces of indent after a
            // bare LF. With CRLF endings nothing matches and Substring throws.
            handler = handler.Substring(0, handler.IndexOf("\n        }\n"));
            string[] handled = Regex.Matches(handler, "case \"(\\w+)\":").Select(m => m.Groups[1].Value).ToArray();
            Assert.NotEmpty(handled);
            // Every parsed key must be one of the handled cases; handled cases without an option
            // are allowed.
            Assert.Subset(info.items.Select(i => i.key).ToHashSet(), handled.ToHashSet());

            // The package descriptor names the same key and the DLL it ships; the video module is
            // built in and has none.
            if (!Directory.Exists(Path.Combine(root, "Package")))
            {
                return;
            }
            using JsonDocument package = JsonDocument.Parse(File.ReadAllText(Path.Combine(root, "Package", "config.json")));
            Assert.Equal(effectName, package.RootElement.GetProperty("sIdentifyKey").GetString());
            Assert.True(File.Exists(Path.Combine(root, "Package", package.RootElement.GetProperty("sThumbPicName").GetString())));
        }
    }
}
