/*
 * Keeps CRailPathTool objects in a fixed-size static table. RPM_Init must run first to allocate
 * nMaxPaths slots. Live tools always sit packed in slots 0 to count-1, and each tool is told its
 * slot through SetRegIndex. Removing a tool moves the last tool into the freed slot. After
 * loading, each tool puts itself back through RPM_AssignRailPathTool.
 */
using UnityEngine;

public static class RailPathManager
{
  private static bool s_bOk = false;

  private static uint s_nNumberOfRailPathTools;
  private static uint s_nMaxRailPathTools;
  private static CRailPathTool[] s_papRailPathToolList;

  // INITIALIZATION OF RAIL PATH MANAGER. MUST BE CALLED BEFORE USING IT
  public static int RPM_Init(uint nMaxPaths)
  {
    RPM_End();

    BorraVars();
    
    int iRes = 1;
    s_papRailPathToolList = new CRailPathTool[nMaxPaths];
  
    if(s_papRailPathToolList != null)
    {
      s_nMaxRailPathTools = nMaxPaths;
      iRes = 0;
      s_bOk = true;
    }
    return iRes;

  }

  // CREATION OF RAILPATH TOOL
  public static int RPM_CreateRailPathTool(ref CRailPathTool ppDestRailPathTool)
  {
    // The new tool goes into the slot equal to the current count. For example, with 2 tools it
    // lands in slot 2, gets index 2, and the count becomes 3.
    ppDestRailPathTool = new CRailPathTool();
    s_papRailPathToolList[s_nNumberOfRailPathTools] = ppDestRailPathTool;
    int iRes = 0;

    s_papRailPathToolList[s_nNumberOfRailPathTools].SetRegIndex(s_nNumberOfRailPathTools);
    s_nNumberOfRailPathTools++;

    return iRes;
  }

  // DESTRUCCIÓN DE TOOL RAIL
  public static void RPM_DestroyRailPathTool(ref CRailPathTool ppDestRailPathTool)
  { 
    uint nI = 0;
    bool bFound = false;
  
    // Primero lo buscamos en la lista, ya que de no estar aqui querría decir que no está creado por el manager
    for(; ((bFound == false) && (nI < s_nNumberOfRailPathTools)) ; nI++)
    {
      // A found tool's slot takes the last tool, and that tool gets its new index. For example,
      // with count 4 and slot 1 removed, slot 3 moves to slot 1 and the count becomes 3. The loop
      // condition stops the search after the first match.
      bFound = (s_papRailPathToolList[nI] == ppDestRailPathTool);
      if(bFound)
      {
        if(nI < s_nNumberOfRailPathTools - 1)
        {
          s_papRailPathToolList[nI] = s_papRailPathToolList[s_nNumberOfRailPathTools - 1];
          
          s_papRailPathToolList[nI].SetRegIndex(nI);
        }
        
        s_nNumberOfRailPathTools--;
      }
    }
  
    // The caller's reference is set to null only when the tool was in the table.
    if(bFound)
    {
      ppDestRailPathTool = null;
    }
  }

  // END OF RAIL PATH MANAGER
  public static void RPM_End()
  {
    if(s_bOk)
    {
      LiberaVars();
      s_bOk = false;
    }
  }

  // ASSIGN

  public static void RPM_AssignRailPathTool(uint index, CRailPathTool pRailPathTool)
  {
    // Each call adds one to the count whatever the index. Assigning slots 0 to n-1 after RPM_Init
    // therefore gives a count of n.
    s_papRailPathToolList[index] = pRailPathTool;
    s_papRailPathToolList[index].SetRegIndex(index);
    s_nNumberOfRailPathTools++;
  }

  // GETTERS

  public static uint RPM_GetNumRailPathTools()
  {
    return s_nNumberOfRailPathTools;
  }

  public static CRailPathTool RPM_GetRailPathTool(uint i)
  {
    return s_papRailPathToolList[i];
  }

  /// <summary>
  /// s_nMaxRailPathTools is not reset here.
  /// </summary>
  private static void BorraVars()
  {
    s_nNumberOfRailPathTools = 0;
    s_papRailPathToolList = null;
  }

  private static void LiberaVars()
  {
    s_nNumberOfRailPathTools = 0;
    s_papRailPathToolList = null;
  }
}
