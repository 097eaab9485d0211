/*
 * Lists the individual checks. None is -1, so the real items start with SGX at 0, and each later
 * item is one higher than the one before it.
 */
using System.Windows.Controls;

namespace UHDBDCheckTool
{
    public enum CheckItemEnum
    {
        None = -1,
        SGX = 0x00,
        DXVA_BD,
        DXVA_BD3D,
        DXVA_UHDBD,
        HDCP_BD,
        HDCP_UHDBD,
        PAVP_UHDBD,
        HDR,
        Win7OrGreater,
        Win10OrGreater,
        MediaPlayer,
        Above4GRAM,
        Above6GRAM,
        UHDBDDrive,
        BDDrive,
        _3DMonitor,
        Above2GRAM,
        Above1GRAM,
       
    }
}
