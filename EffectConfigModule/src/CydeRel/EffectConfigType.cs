/*
 * Numbers each kind of effect configuration entry: negative values mark titles and separators,
 * zero upward are field kinds, and MaxType, being 9, follows the last.
 */
using EffectConfigModule.Convert;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using EffectConfigModule.SpectrumHelp;
using System.Windows;

namespace CydeRel
{
    public enum EffectConfigType : int
    {
        titleType = -1,
        splitType = -2,

        labelType = 0,
        checkType = 1,
        colorType = 2,
        sliderType = 3,
        dropdownType = 4,
        folderDropdownType = 5,
        folderSelect = 6,
        fontType = 7,
        listType = 8,

        MaxType,
    }
}
