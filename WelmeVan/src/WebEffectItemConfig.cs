/*
 * Wraps a list of LocalWebItem entries; vWebList is null until it is assigned.
 */
using System.Collections.Generic;

namespace WelmeVan
{
    public class WebEffectItemConfig
    {
        public List<LocalWebItem> vWebList { get; set; }
    }
}
