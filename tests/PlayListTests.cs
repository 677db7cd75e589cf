using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using WelmeVan;
using WelmeVan.ViewModel;
using Xunit;

namespace WelmeVan.Tests
{
    public class PlayListTests
    {
        [Fact]
        public void ASavedPlayListLoadsWithItsEffectsVideosAndDesigns()
        {
            // The design entry points at a real file, which is deleted only after loading.
            string design = Path.GetTempFileName();
            ObservableCollection<LocalPlayListItem> list = new ObservableCollection<LocalPlayListItem>
            {
                new LocalPlayListItem { Type = 0, EffectKey = "MetalBallEffect_v1.0", Name = "effect" },
                new LocalPlayListItem { Type = 1, EffectKey = @"c:\videos\rain.mp4", Name = "video" },
                new LocalPlayListItem { Type = 3, EffectKey = design, Name = "design" },
            };
            string path = MainSettingMgr.Instance.SavePlayList("test-" + Guid.NewGuid().ToString("N"), list);
            try
            {
                ObservableCollection<LocalPlayListItem> read = MainSettingMgr.Instance.LoadPlayList(path);
                // Types, names and order must all survive the save and the load.
                Assert.Equal(new[] { (0, "effect"), (1, "video"), (3, "design") }, read.Select(i => (i.Type, i.Name)));
            }
            finally
            {
                File.Delete(path);
                File.Delete(design);
            }
        }
    }
}
