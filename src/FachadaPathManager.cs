/// <summary>
/// Registry of path tools in a fixed-capacity array. Live entries occupy slots 0..count-1, and each
/// tool stores its own slot index.
/// </summary>
public static class FachadaPathManager {
    //--
    /// Flag que dice si se ha inicializado el sistema o no
    private static bool s_bOk;

	/// Numero de paths de fachada que hay cargados o los que se van a cargar
    private static uint s_nNumberOfFachadaPathTools;
	
	/// Numero maximo de paths que se va a cargar.
	private static uint s_nMaxFachadaPathTools;

	/// Lista de paths de fachada.
    private static CFachadaPathTool[] s_papFachadaPathToolList;

    //--
    public static int FPM_Init(uint nMaxFachadas) {
        FPM_End();
        BorraVars();

        int nRes = 1;

        //--
        if(nMaxFachadas != 0) {
            // The capacity is fixed here. Creating a tool fails once the count reaches it.
            s_papFachadaPathToolList = new CFachadaPathTool[nMaxFachadas];
            if(s_papFachadaPathToolList != null) {
                s_nMaxFachadaPathTools = nMaxFachadas;
                nRes = 0;

                s_bOk = true;
            }
        }

        return nRes;
    }

    //--
    /// Deja guardado el path de fachadas en la posicion indicada (index).
    public static int FPM_CreateFachadaPathTool(ref CFachadaPathTool ppDestFachadaPathTool) {
        int nRes = 1;

        if(s_bOk==true && s_nNumberOfFachadaPathTools < s_nMaxFachadaPathTools) {
            ppDestFachadaPathTool = new CFachadaPathTool();
            // A new tool takes the first free slot at the end and records that index, so the
            // tool's index and its array slot agree.
            s_papFachadaPathToolList[s_nNumberOfFachadaPathTools] = ppDestFachadaPathTool;
		    s_papFachadaPathToolList[s_nNumberOfFachadaPathTools].SetRegIndex(s_nNumberOfFachadaPathTools);

		    s_nNumberOfFachadaPathTools++;

            nRes = 0;
        }

        return nRes;
    }

    //--
    /// Limpio la posicion guardada en la lista. 
    /// En caso de estar llena la posicion que se borra, se reordena la lista de paths de fachada. 
    /// Lo que hay al final de la lista pasa a la posicion que se borra.
    public static void FPM_DestroyFachadaPathTool(ref CFachadaPathTool ppDestFachadaPathTool) {
        uint i=0;
        bool bExiste = false;

        // Removal swaps the last entry into the hole to keep the slots dense, so order is not
        // preserved. For example, with 5 tools, removing slot 1 moves the tool from slot 4 into
        // slot 1 and resets its index to 1.
        for(; !bExiste && i<s_nNumberOfFachadaPathTools; i++) {
            bExiste = s_papFachadaPathToolList[i] == ppDestFachadaPathTool;
            if(bExiste) {
                if(i < (s_nNumberOfFachadaPathTools - 1)) {
                    s_papFachadaPathToolList[i] = s_papFachadaPathToolList[s_nNumberOfFachadaPathTools - 1];
                    s_papFachadaPathToolList[i].SetRegIndex(i);
                }
                s_nNumberOfFachadaPathTools--;
            }
        }
        
        if(bExiste) {
            // The caller's reference is cleared only when the tool was found in the list.
            ppDestFachadaPathTool = null;
        }
    }

    //--
    /// Deshace la gestion de paths de fachadas.
    public static void FPM_End() {
        if(s_bOk==true) {
            LiberaVars();

            s_bOk = false;
        }
    }

    //--
    /// Asigna el path de fachada que se le pasa a la posicion de la lista que se le pasa.
    public static void FPM_AssignFachadaPathTool(uint index, CFachadaPathTool pFachadaPathTool) {
        // The tool is placed at the given slot, and the count grows by one on every call whatever
        // the index.
        if(pFachadaPathTool != null && index < s_nMaxFachadaPathTools && s_papFachadaPathToolList != null) {
            s_papFachadaPathToolList[index] = pFachadaPathTool;
            s_papFachadaPathToolList[index].SetRegIndex(index);

            s_nNumberOfFachadaPathTools++;
        }
    }

    //--
    /// Da la lista de paths que estan cargados en el sistema.
    public static uint FPM_GetNumFachadaPathTools() {
        return s_nNumberOfFachadaPathTools;
    }
    
    //--
    /// Path n-esimo de la lista de paths que hay cargados en el sistema.
    public static CFachadaPathTool FPM_GetFachadaPathTool(uint i) {
        CFachadaPathTool pRes = null;
        // Only slots below the current count are returned. Any other index gives null.
        if(s_bOk==true && i<s_nNumberOfFachadaPathTools 
            && s_papFachadaPathToolList != null) {
            pRes = s_papFachadaPathToolList[i];
        }
        return pRes;
    }





    //-
    //--
    private static void BorraVars() {
        s_nNumberOfFachadaPathTools = 0;
        s_papFachadaPathToolList = null;
    }

    //--
    private static void LiberaVars() {
        s_nNumberOfFachadaPathTools = 0;
        s_papFachadaPathToolList = null;
    }
}
