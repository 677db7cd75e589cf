/*
 * Wraps a list of LocalVideoBase entries; vVideoList is null until it is assigned.
 */
using System.Collections.Generic;

namespace WelmeVan
{
    public class VideoItemConfig
    {
        public List<LocalVideoBase> vVideoList { get; set; }
    }
}
