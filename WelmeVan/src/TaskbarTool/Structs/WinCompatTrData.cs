/*
 * Pairs a composition attribute with a pointer to its data and that data's size in bytes, for
 * native interop.
 */
using System;

namespace WelmeVan.TaskbarTool.Structs
{
    public struct WinCompatTrData
    {
        public Enums.WindowCompositionAttribute Attribute;
        public IntPtr Data;
        public int SizeOfData;

        public WinCompatTrData(Enums.WindowCompositionAttribute attribute, IntPtr data, int sizeOfData)
        {
            this.Attribute = attribute;
            this.Data = data;
            this.SizeOfData = sizeOfData;
        }
    }
}
