/*
 * Wraps a list of LocalPackageItem entries; vEffectList stays null until it is assigned.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace WelmeVan
{
    public class LocalEffectListConfig
    {
        public List<LocalPackageItem> vEffectList { get; set; }
    }
}
