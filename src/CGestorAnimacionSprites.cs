/// <summary>
/// Keeps a fixed table of looping sprite animations, one slot per TTipoAnimacion value. Init clears
/// the table and fills each slot from a null-terminated array of bitmap names, which are resolved
/// through the game's resource library, together with a frame timer and render flags. Run is meant
/// to be called once per tick: it advances every slot's timer and steps its frame, wrapping to the
/// first bitmap after the last. GetBitmap and GetRenderFlags read the current frame and the flags
/// of one slot.
/// </summary>
public class CGestorAnimacionSprites
{
    // Definicion de enumerados
    public enum TTipoAnimacion
    {
        SELECCION1,
        SELECCION2,
        ADMIRACION,
        EXPINTERROG,
        SORPRESA,
        DURMIENDO,
        ATOLONDRAO,
        NUMERO_1,
        NUMERO_2,
        NUMERO_3,
        NUMERO_4,
        NUMERO_5,
        NUMERO_6,
        NUMERO_7,
        NUMERO_8,
        NUMERO_9,
        NUMERO_10,
        NUMERO_11,
        NUMERO_12,
        NUMERO_13,
        NUMERO_14,
        NUMERO_15,
        NUMERO_16,
        NUMERO_17,
        NUMERO_18,
        NUMERO_19,
        NUMERO_20,
        /// <summary>
        /// Count of the preceding values; it sizes m_aAnimaciones and bounds the Run and reset
        /// loops, so new kinds must go before it.
        /// </summary>
        NUMANIMACIONES
    };

    // Definicion de estructuras propias
    public class TInfoAnimacion
    {
        /// <summary>
        /// Holds one bitmap per name in the slot's name array, and iNumBitmaps is its length.
        /// </summary>
        public CBitmap[] papBitmap = null;
        public int iNumBitmaps = 0;
        /// <summary>
        /// iTimer is the number of ticks per frame, and iTimerActual counts up to it.
        /// </summary>
        public int iTimer = 0;
        public int iTimerActual = 0;
        /// <summary>
        /// Index into papBitmap; Run keeps it between 0 and iNumBitmaps−1.
        /// </summary>
        public int iFrame = 0;
        public int uRenderFlags = 0;
    };

    bool m_bOk;

    /// <summary>
    /// Indexed by a TTipoAnimacion cast to int.
    /// </summary>
    TInfoAnimacion[] m_aAnimaciones = Arrays.NewArray<TInfoAnimacion>((int)TTipoAnimacion.NUMANIMACIONES);

    public CGestorAnimacionSprites()
    {
        m_bOk = false;
    }
    // Inicializa la tabla de animacion
    public int Init()
    {
        // iRet is never changed, so Init always sets m_bOk and returns RET_OK.
        int iRet = Base.RET_OK;

        End();
        BorraVars();

        // Inicializando os punteiros
        SetInfoAnimacion(TTipoAnimacion.SELECCION1, paSeleccion1, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.SELECCION2, paSeleccion2, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.ADMIRACION, paAdmiracion, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.EXPINTERROG, paExpinterrog, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.SORPRESA, paSorpresa, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.DURMIENDO, paDurmiendo, 2, 1u);
        // Every slot uses a timer of 2, so frames change every second tick; this slot alone uses
        // render flags 5, and the others use 1.
        SetInfoAnimacion(TTipoAnimacion.ATOLONDRAO, paAtolondrao, 2, 5u);

        SetInfoAnimacion(TTipoAnimacion.NUMERO_1, paNumero_1, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_2, paNumero_2, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_3, paNumero_3, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_4, paNumero_4, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_5, paNumero_5, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_6, paNumero_6, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_7, paNumero_7, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_8, paNumero_8, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_9, paNumero_9, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_10, paNumero_10, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_11, paNumero_11, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_12, paNumero_12, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_13, paNumero_13, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_14, paNumero_14, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_15, paNumero_15, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_16, paNumero_16, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_17, paNumero_17, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_18, paNumero_18, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_19, paNumero_19, 2, 1u);
        SetInfoAnimacion(TTipoAnimacion.NUMERO_20, paNumero_20, 2, 1u);

        if (iRet == Base.RET_OK)
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
        }

        if (IsOk() == false)
        {
            return Base.RET_FAIL;
        }
        else
            return Base.RET_OK;
    }

    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }


    /// <summary>
    /// Counts names up to the first null, so papGraficos must end with a null entry. An array whose
    /// first entry is null leaves the slot as it was. Example: paSeleccion1 holds six names, giving
    /// six bitmaps that cycle through the four distinct images and back.
    /// </summary>
    public void SetInfoAnimacion(TTipoAnimacion iNumAnimacion, string[] papGraficos, int iTimer, uint uRenderFlags)
    {
        int i = 0;
        while (papGraficos[i] != null) i++;
        if (i == 0) return;

        m_aAnimaciones[(int)iNumAnimacion].papBitmap = new CBitmap[i];
        m_aAnimaciones[(int)iNumAnimacion].iNumBitmaps = i;
        m_aAnimaciones[(int)iNumAnimacion].iTimer = iTimer;
        m_aAnimaciones[(int)iNumAnimacion].iTimerActual = 0;
        m_aAnimaciones[(int)iNumAnimacion].iFrame = 0;
        m_aAnimaciones[(int)iNumAnimacion].uRenderFlags = (int)uRenderFlags;


        // Second pass over the same names fills the array sized by the count above, in the same
        // order.
        i = 0;
        while (papGraficos[i] != null)
        {
            m_aAnimaciones[(int)iNumAnimacion].papBitmap[i] = Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(papGraficos[i]);
            i++;
        }
    }

    /// <summary>
    /// Every slot advances, including slots that were never filled.
    /// </summary>
    public void Run()
    {
        for (int i = 0; i < (int)TTipoAnimacion.NUMANIMACIONES; i++)
            Run(i);
    }

    public CBitmap GetBitmap(TTipoAnimacion iNumAnimacion)
    {
        CBitmap pBitmap = null;
        // Null comes back for a slot that was never filled.
        if (m_aAnimaciones[(int)iNumAnimacion].papBitmap != null)
        {
            pBitmap = m_aAnimaciones[(int)iNumAnimacion].papBitmap[m_aAnimaciones[(int)iNumAnimacion].iFrame];
        }
        return pBitmap;
    }

    public uint GetRenderFlags(TTipoAnimacion iNumAnimacion)
    {
        return (uint)(m_aAnimaciones[(int)iNumAnimacion].uRenderFlags);
    }
    //---------------
    // Metodos Privados
    //---------------
    void BorraVars()
    {
        // Only the bitmaps and their count are reset here; SetInfoAnimacion resets the timer and
        // frame when a slot is filled.
        for (int i = 0; i < (int)TTipoAnimacion.NUMANIMACIONES; i++)
        {
            m_aAnimaciones[i].papBitmap = null;
            m_aAnimaciones[i].iNumBitmaps = 0;
        }
    }

    void LiberaVars()
    {
        for (int i = 0; i < (int)TTipoAnimacion.NUMANIMACIONES; i++)
        {
            m_aAnimaciones[i].papBitmap = null;
        }
    }
  
    // Run
    // incrementa timerActual. Cuando es igual a timer aumenta frame. Cuando es igual a numframes lo pon a 0
    void Run(int iNum)
    {
        // Example with iTimer 2 and six bitmaps: the first tick raises the timer to 1, and the
        // second reaches 2, moves to the next frame and zeroes the timer. Frame 5 then steps to 6
        // and wraps to 0.
        m_aAnimaciones[iNum].iTimerActual++;
        if (m_aAnimaciones[iNum].iTimerActual >= m_aAnimaciones[iNum].iTimer)
        {
            m_aAnimaciones[iNum].iFrame++;
            if (m_aAnimaciones[iNum].iFrame >= m_aAnimaciones[iNum].iNumBitmaps)
            {
                m_aAnimaciones[iNum].iFrame = 0;
            }
            m_aAnimaciones[iNum].iTimerActual = 0;
        }
    }

    /// <summary>
    /// Each name array ends with null, which SetInfoAnimacion relies on to count its entries;
    /// repeated names play the same bitmap again within the cycle.
    /// </summary>
    static string[] paSeleccion1 = {
        "Seleccion01",
        "Seleccion02",
        "Seleccion03",
        "Seleccion04",
        "Seleccion03",
        "Seleccion02",
        null };

    static string[] paSeleccion2 = {
        "Seleccion01",
        "Seleccion02",
        "Seleccion03",
        "Seleccion04",
        "Seleccion03",
        "Seleccion02",
        null };

    static string[] paAdmiracion = {
        "Admira",
        null };

    static string[] paExpinterrog = {
        "Expinterrog",
        null };

    static string[] paDurmiendo = {
        "Durmiendo00",
        "Durmiendo01",
        "Durmiendo02",
        "Durmiendo03",
        "Durmiendo04",
        "Durmiendo05",
        "Durmiendo06",
        "Durmiendo07",
        "Durmiendo08",
        "Durmiendo09",
        "Durmiendo10",
        "Durmiendo11",
        "Durmiendo12",
        "Durmiendo13",
        "Durmiendo14",
        "Durmiendo15",
        null };

    static string[] paAtolondrao = {
        "atolondrao00",
        "atolondrao01",
        "atolondrao02",
        "atolondrao03",
        "atolondrao04",
        "atolondrao05",
        "atolondrao06",
        "atolondrao07",
        "atolondrao08",
        null
    };

    static string[] paSorpresa = {
        "Sorpresa",
        null };

    static string[] paNumero_1 = {
        "1",
        null };

    static string[] paNumero_2 = {
        "2",
        null };

    static string[] paNumero_3 = {
        "3",
        null };

    static string[] paNumero_4 = {
        "4",
        null };

    static string[] paNumero_5 = {
        "5",
        null };

    static string[] paNumero_6 = {
        "6",
        null };

    static string[] paNumero_7 = {
        "7",
        null };

    static string[] paNumero_8 = {
        "8",
        null };

    static string[] paNumero_9 = {
        "9",
        null };

    static string[] paNumero_10 = {
        "10",
        null };

    static string[] paNumero_11 = {
        "11",
        null };

    static string[] paNumero_12 = {
        "12",
        null };

    static string[] paNumero_13 = {
        "13",
        null };

    static string[] paNumero_14 = {
        "14",
        null };

    static string[] paNumero_15 = {
        "15",
        null };

    static string[] paNumero_16 = {
        "16",
        null };

    static string[] paNumero_17 = {
        "17",
        null };

    static string[] paNumero_18 = {
        "18",
        null };

    static string[] paNumero_19 = {
        "19",
        null };

    static string[] paNumero_20 = {
        "20",
        null };
}
