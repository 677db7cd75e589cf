using System;
using System.Text;
using System.Text.Json;
using Xunit;

namespace WelmeVan.Tests
{
    public class WebItemTests
    {
        /// <summary>
        /// The two LocalWebItem types share no code, and System.Text.Json's default reading matches
        /// property names case-sensitively, so renaming or recasing a property on either side fails
        /// here.
        /// </summary>
        [Fact]
        public void TheWebItemWelmeVanSendsIsTheOneTheWebPluginReads()
        {
            // The non-ASCII title exercises the UTF-8 step, and iId is left out of the comparison.
            WelmeVan.LocalWebItem sent = new WelmeVan.LocalWebItem
            {
                iId = 3,
                Title = "Rain 雨",
                AppVersion = "1.2",
                ConfigFunction = "livelyPropertyListener",
                EffectPath = @"c:\users\a\appdata\roaming\welmevan\websiteeffect\rain\index.html",
                EffectConfigPath = @"c:\users\a\appdata\roaming\welmevan\websiteeffect\rain\livelyproperties.json",
            };
            // MonitorEffectInfo.RunWebSit: indented JSON, UTF-8, Base64, as the renderer's command.
            string command = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(sent, new JsonSerializerOptions { WriteIndented = true })));

            // WebEffectModule's EffectView.RefreshEffect.
            var read = JsonSerializer.Deserialize<WebEffectModule.ViewModel.LocalWebItem>(Encoding.UTF8.GetString(Convert.FromBase64String(command)));
            Assert.Equal((sent.Title, sent.AppVersion, sent.ConfigFunction, sent.EffectPath, sent.EffectConfigPath),
                (read.Title, read.AppVersion, read.ConfigFunction, read.EffectPath, read.EffectConfigPath));
        }
    }
}
