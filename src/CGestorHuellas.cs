using UnityEngine;


///-----------------------------------------------------
///CGestorHuellas. Para gestionar las huellas del suelo
///-----------------------------------------------------

public class CGestorHuellas
{
    /// <summary> Duración por defecto de las huellas </summary>
    const int DURACION_DEFECTO = 200; //término medio (en lugar de 100 se pone 200)
    /// <summary> Número máximo de huellas que se gestionan simultáneamente </summary>
    const int MAX_CANT_HUELLAS = 300; //límite que se había observado en las 3 últimas pistas importadas (en lugar de 1000 se pone 300)
    /// <summary> Número máximo de huellas a incrementar en el array</summary>
    const int INC_RESERVA_HUELLAS = 10; //término medio (en lugar de 32 se pone 10)
    /// <summary> Tono Negro de huellas </summary>
    public const int TONO_NEGRO = 0;
    /// <summary> Tono Gris de huellas </summary>
    public const int TONO_GRIS = 2;
    /// <summary> Tono Azul de huellas </summary>
    public const int TONO_AZUL = 4;
    /// <summary> Tono Azulado de huellas </summary>
    public const int TONO_AZULADO = 6;

    /// <summary> Control de puesta en marcha del sistema</summary>
    private bool m_bOk;

    /// <summary> Array de huellas de partículas a gestionar </summary>
    private CHuellaParticulas[] m_papHuellas;
    /// <summary> Número de huellas de partículas reservadas en el array </summary>
    private int m_iCantHuellasReservadas;
    /// <summary> Número de huellas de partículas registradas en el array </summary>
    private int m_iCantHuellas;

    /// <summary>  Constructor </summary>
    public CGestorHuellas()
    {
        m_bOk = false;
    }

    /// <summary>
    /// inicialización del gestor
    /// </summary>
    /// <returns>devuelve -1 si hubo error</returns>
    public int Init()
    {
        End();
        BorraVars();
        m_bOk = true;
        return 0;
    }//Init

    /// <summary>
    /// liberación de datos
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }//End

    /// <summary>
    /// comprueba si el gestor se inició
    /// </summary>
    /// <returns>devuelve verdadero si fue ok</returns>
    public bool IsOk()
    {
        return m_bOk;
    }//IsOk

    /// <summary>
    /// registra un estampado en formato bitmap
    /// </summary>
    /// <param name="oPos">posición 3d</param>
    /// <param name="pBitmap">bitmap</param>
    /// <param name="iTiempoDuracion">duración temporal</param>
    public void CrearHuellaBitmap(TVector3 oPos, CBitmap pBitmap, int iTiempoDuracion = DURACION_DEFECTO)
    {
    }//CrearHuellaBitmap
    /// <summary>
    /// registra un estampado de partículas y planifica su eliminación tras un tiempo
    /// </summary>
    /// <param name="oPos">posición 3d</param>
    /// <param name="Ang">ángulo de rotación</param>
    /// <param name="color">tono de la huella</param>
    /// <param name="iTiempoDuracion">duración temporal</param>
    public void CrearHuellaParticulas(TVector3 oPos, TAngulo Ang, int color = TONO_NEGRO, int iTiempoDuracion = DURACION_DEFECTO)
    {
        Footsteps.CreateFootstep(oPos, Ang, color, iTiempoDuracion);
    }//CrearHuellaParticulas

    /// <summary>
    /// invalida las huellas en una zona del espacio
    /// </summary>
    /// <param name="rect">caja de influencia en el suelo</param>
    public void InvalidarHuellas(TRect rect, uint nCamara)
    {
    }//InvalidarHuella

    /// <summary>
    /// invalida todas las huellas en el espacio 3d
    /// </summary>
    public void InvalidarHuellasTodas()
    {
    }//InvalidarHuellasTodas

    /// <summary>
    /// hace los cálculos en el sistema de huellas
    /// </summary>
    /// <param name="iTiempo">tiempo de referencia</param>
    public void Run(int iTiempo = 1)
    {
        // Expired footprints are removed by moving the last one into their slot, so order is not
        // kept and i stays put to check the moved one.
        int i = 0;
        while (i < m_iCantHuellas)
        {
            m_papHuellas[i].AvanzaTiempo(iTiempo);
            if (m_papHuellas[i].GetTicksRestantes() == 0)
            {
                m_papHuellas[i].End();
                // Needs m_papHuellas to be set up; after Init it is null, so if any footprint were
                // counted this line would throw.
                m_papHuellas[i] = m_papHuellas[m_iCantHuellas - 1];
                m_iCantHuellas--;
            }
            else
            {
                i++;
            }
        }
    }//Run

    /// <summary>
    /// devuelve cantidad de huellas
    /// </summary>
    public int GetCantHuellasParticulas()
    {
        return m_iCantHuellas;
    }//GetCantHuellasParticulas

    /// <summary>
    /// devuelve huella correspondiente a la posición indicada
    /// </summary>
    public CHuellaParticulas GetHuellaParticulas(int i)
    {
        // i must be below GetCantHuellasParticulas.
        return m_papHuellas[i];
    }//GetHuellaParticulas

    /// <summary>
    /// liberación de recursos
    /// </summary>
    private void LiberaVars()
    {
        m_papHuellas = null;
    }//LiberaVars

    /// <summary>
    /// inicialización del estado interno
    /// </summary>
    private void BorraVars()
    {
        m_papHuellas = null;
        m_iCantHuellasReservadas = 0;
        m_iCantHuellas = 0;
    }//BorraVars

    /// <summary>
    /// amplía el tamaño interno destinado a huellas de partículas
    /// </summary>
    private void AmpliarTablaHuellasParticulas()
    {
        // Grows the array by 10 slots at a time and copies the old entries; the first call copies
        // nothing because the old size is 0.
        CHuellaParticulas[] papHuellasAnteriores = m_papHuellas;
        int iCantHuellasAnteriores = m_iCantHuellasReservadas;
        //reserva mas espacio para las huellas
        m_iCantHuellasReservadas += INC_RESERVA_HUELLAS;
        m_papHuellas = new CHuellaParticulas[m_iCantHuellasReservadas];
        //volcado de huellas de partículas a nuevo array
        int i;
        for (i = 0; i < iCantHuellasAnteriores; i++)
        {
            m_papHuellas[i] = papHuellasAnteriores[i];
        }
    }//AmpliarTablaHuellasParticulas
}//CGestorHuellas
