/*
 * Keeps a fixed-size registry of live path tools and passes world-change notices to each of them.
 * PM_Init sizes the array and must come first. Creating a tool appends it at the current count,
 * and destroying one moves the last entry into the freed slot, so live tools sit in slots 0 to
 * count-1. Each tool learns its slot through SetRegIndex, and PM_End drops both the array and the
 * count.
 */
using System;

public static class PathManager
{
    // Para saber si el modulo esta OKEY Dokey
    private static Boolean s_bOk;

    // registro de instancias PathTool activas
    private static UInt32 s_nNumberOfPathTools;
    private static UInt32 s_nMaxPathTools;
    private static CPathTool[] s_papPathToolList;

    /// <summary>
    /// Returns 0 once an array of nMaxPaths slots is in place. Any previous registry is dropped
    /// first, so calling this again discards every registered tool. With nMaxPaths of 0, every
    /// later create fails.
    /// </summary>
    public static Int32 PM_Init(UInt32 nMaxPaths)
    {
        Int32 u32Ret = 1;

        PM_End();
        BorraVars();

        s_papPathToolList = new CPathTool[nMaxPaths]; // igual a un malloc;
        if (s_papPathToolList != null)
        {
            s_nMaxPathTools = nMaxPaths;

            u32Ret = 0;
            s_bOk = true;
        }

        return u32Ret;
    }

    /// <summary>
    /// Returns 1 and leaves ppDestPathTool unchanged when the registry is full. Otherwise the new
    /// tool takes the slot at the current count and 0 is returned; for example, with 2 of 4 slots
    /// used it lands in slot 2 and the count becomes 3.
    /// </summary>
    public static Int32 PM_CreatePathTool(ref CPathTool ppDestPathTool)
    {
        Int32 u32Ret = 1;

        if (s_nNumberOfPathTools < s_nMaxPathTools)
        {
            ppDestPathTool = new CPathTool();

            s_papPathToolList[s_nNumberOfPathTools] = ppDestPathTool;
            s_papPathToolList[s_nNumberOfPathTools].SetRegIndex(s_nNumberOfPathTools);

            s_nNumberOfPathTools++;
            u32Ret = 0;
        }

        return u32Ret;
    }

    /// <summary>
    /// Removes by swap. With 3 tools, destroying the one in slot 0 moves the slot-2 tool into slot
    /// 0, renumbers it to 0 and drops the count to 2. The destroyed tool is flagged, and the
    /// caller's reference is set to null only when it was found.
    /// </summary>
    public static void PM_DestroyPathTool(ref CPathTool ppDestPathTool)
    {
        UInt32 i = 0;
        Boolean bFound = false;

        while ((!bFound) && (i < s_nNumberOfPathTools))
        {
            bFound = (s_papPathToolList[i] == ppDestPathTool);
            if (bFound)
            {
                if (i < (s_nNumberOfPathTools - 1))
                {
                    s_papPathToolList[i] = s_papPathToolList[s_nNumberOfPathTools - 1];
                    s_papPathToolList[i].SetRegIndex(i);
                }

                ppDestPathTool.SetFlagDestruyendo();

                s_nNumberOfPathTools--;
            }

            i++;
        }

        if (bFound)
        {
            ppDestPathTool = null;
        }
    }

    /// <summary>
    /// Forwards the notice to each registered tool in slot order, the same loop the four methods
    /// below use.
    /// </summary>
    public static void PM_ProcessChange_Sector(TSector pSector, UInt32 nFlags)
    {
        UInt32 i = 0;

        while (i < s_nNumberOfPathTools)
        {
            s_papPathToolList[i].NoticeChangeSector(pSector, nFlags);
            i++;
        }
    }

    public static void PM_ProcessChange_PorHuevos_Sector(TSector pSector)
    {
        UInt32 i = 0;

        while (i < s_nNumberOfPathTools)
        {
            s_papPathToolList[i].NoticeChangeSector_PorHuevos(pSector);
            i++;
        }
    }

    public static void PM_ProcessChange_Tramos(TSector pSector)
    {
        UInt32 i = 0;

        while (i < s_nNumberOfPathTools)
        {
            s_papPathToolList[i].NoticeChangeCreacionDestruccionTramos(pSector);
            i++;
        }
    }

    public static void PM_ProcessChange_TransferOff(CBicho pTransfer)
    {
        UInt32 i = 0;

        while (i < s_nNumberOfPathTools)
        {
            s_papPathToolList[i].NoticeChangeTransferOff(pTransfer);
            i++;
        }
    }

    public static void PM_ProcessChange_EscalaOff(CBicho pEscala)
    {
        UInt32 i = 0;

        while (i < s_nNumberOfPathTools)
        {
            s_papPathToolList[i].NoticeChangeEscalaOff(pEscala);
            i++;
        }
    }

    public static void PM_End()
    {
        if (s_bOk)
        {
            LiberaVars();
            s_bOk = false;
        }
    }


    // Esto se llama de los load's de los pathtool de los bichos
    public static void PM_AssignPathTool(UInt32 index, CPathTool pPathTool)
    {
        s_papPathToolList[index] = pPathTool;
        s_papPathToolList[index].SetRegIndex(index);

        s_nNumberOfPathTools++;
    }

    public static UInt32 PM_GetNumPathTools()
    {
        return s_nNumberOfPathTools;
    }

    public static CPathTool PM_GetPathTool(UInt32 i)
    {
        return s_papPathToolList[i];
    }

    static void BorraVars()
    {
        s_nNumberOfPathTools = 0;
        s_papPathToolList = null;
    }

    /// <summary>
    /// The array is dropped and the count reset with it.
    /// </summary>
    static void LiberaVars()
    {
        s_nNumberOfPathTools = 0;
        s_papPathToolList = null;
    }
}
