/*
 * Holds one accent setting in sequential layout, four 32-bit fields in declaration order, so it
 * can be marshalled to native code.
 */
using System.Runtime.InteropServices;
using WelmeVan.TaskbarTool.Enums;

namespace WelmeVan.TaskbarTool.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct AccentPolicy
    {
        /// <summary>
        /// Forces the enum to marshal as a 4-byte integer whatever its underlying type is.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public AccentState AccentState;

        public int AccentFlags;
        public int GradientColor; // 颜色须为AABBGGRR格式，如0xCC000000，0xCC是透明度，000000为颜色黑色
        public int AnimationId;

        public AccentPolicy(AccentState accentState, int accentFlags, int gradientColor, int animationId)
        {
            this.AccentState = accentState;
            this.AccentFlags = accentFlags;
            this.GradientColor = gradientColor;
            this.AnimationId = animationId;
        }
    }
}
