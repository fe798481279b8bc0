/// <summary>
/// Maps a character animation to the animation played by what it carries, drags or rides.
/// GetSecuenciaAsociada is usable only after InicializaTablaAsociacionesSecuencias has run.
/// </summary>
public static class AsociacionSecuencias
{
    /// <summary>
    /// Every uSec in the list must be below this, or the fill loop throws an index error.
    /// </summary>
    const int NUM_SECUENCIAS = 865;
    /// <summary>
    /// End marker. It is larger than any valid index, so it is never written into
    /// s_TablaAsociaciones.
    /// </summary>
    const uint SEC_FIN_TABLA = 866;

    static int[] s_TablaAsociaciones = new int[NUM_SECUENCIAS];

    private class TAsociacionSecuencia
    {
        public uint uSec;
        public uint uSecAsociada;

        /// <summary>
        /// Stores the enum values as uint so they can be used directly as array indices.
        /// </summary>
        public TAsociacionSecuencia(Sequence s1, Sequence s2)
        {
            uSec = (uint)s1;
            uSecAsociada = (uint)s2;
        }
    }

    /// <summary>
    /// Several animations may share one associated animation. If a source appears twice, the later
    /// entry wins. The end marker must stay last.
    /// </summary>
    static TAsociacionSecuencia[] s_TablaSecuenciasAsociadas = new TAsociacionSecuencia[]
    {
	    //Asocia cuando llevo una muerto y camino
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_MUERTO_ANDAR, Sequence.SEC_LLEV_POR_COMANDO),

	    //Asocia cuando llevo un muerto y me quedo quieto
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_MUERTO_QUIETO, Sequence.SEC_LLEV_POR_COMANDO_QUIETO),

        //Asocia cuando llevo un muerto y me quedo en estado inquieto (mover cabeza)
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_MUERTO_INQUIETO, Sequence.SEC_LLEV_POR_COMANDO_QUIETO),

	    //Comienzo a caminar girando con el muerto
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_DRH_MUERTO, Sequence.SEC_LLEV_POR_COMANDO_GIRO_90_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_IZQ_MUERTO, Sequence.SEC_LLEV_POR_COMANDO_GIRO_90_IZQ),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_DRH_MUERTO,Sequence.SEC_LLEV_POR_COMANDO_GIRO_180_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_IZQ_MUERTO,Sequence.SEC_LLEV_POR_COMANDO_GIRO_180_IZQ),

	    //ARRASTRAR MUERTO
	    //Asocia cuando arrastro una muerto y camino
	    new TAsociacionSecuencia(	Sequence.SEC_ARRASTRAR_MUERTO_ANDAR,      Sequence.SEC_ARR_POR_COMANDO),
	    //Asocia cuando arrastro un muerto y me quedo quieto
	    new TAsociacionSecuencia(	Sequence.SEC_ARRASTRAR_MUERTO_QUIETO,      Sequence.SEC_ARR_POR_COMANDO_QUIETO),
	    //Asocia cuando arrastro un muerto y me quedo en estado inquieto (mover cabeza)
	    new TAsociacionSecuencia(	Sequence.SEC_ARRASTRAR_MUERTO_INQUIETO,      Sequence.SEC_ARR_POR_COMANDO_QUIETO),

	    //Comienzo a caminar girando ARRASTRANDO
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_DRH_ARRMUE, Sequence.SEC_ARR_POR_COMANDO_GIRO_90_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_IZQ_ARRMUE, Sequence.SEC_ARR_POR_COMANDO_GIRO_90_IZQ),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_DRH_ARRMUE,Sequence.SEC_ARR_POR_COMANDO_GIRO_180_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_IZQ_ARRMUE,Sequence.SEC_ARR_POR_COMANDO_GIRO_180_IZQ),


	    //ACARREANDO CAJA NARANJA
	    //Asocia cuando acarreo caja y camino
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_CAJA_ANDAR, Sequence.SEC_LLEV_POR_COMANDO),
	    //Asocia cuando acarreo caja y me quedo quieto
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_CAJA_QUIETO, Sequence.SEC_LLEV_POR_COMANDO_QUIETO),
	    //Comienzo a caminar girando automaticamente con la caja
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_DRH_CAJA, Sequence.SEC_LLEV_POR_COMANDO_GIRO_90_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_IZQ_CAJA, Sequence.SEC_LLEV_POR_COMANDO_GIRO_90_IZQ),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_DRH_CAJA, Sequence.SEC_LLEV_POR_COMANDO_GIRO_180_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_IZQ_CAJA, Sequence.SEC_LLEV_POR_COMANDO_GIRO_180_IZQ),


	    //LLEVANDO BIDON DE GASOLINA
	    //Asocia cuando llevo el bidon y camino
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_BIDON_ANDAR, Sequence.SEC_LLEV_POR_COMANDO),
	    //Asocia cuando llevo el bidon y me quedo quieto
	    new TAsociacionSecuencia(	Sequence.SEC_LLEVAR_BIDON_QUIETO, Sequence.SEC_LLEV_POR_COMANDO_QUIETO),

	    //Comienzo a caminar girando automaticamente con el bidon
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_DRH_BIDON, Sequence.SEC_LLEV_POR_COMANDO_GIRO_90_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_90_IZQ_BIDON, Sequence.SEC_LLEV_POR_COMANDO_GIRO_90_IZQ),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_DRH_BIDON, Sequence.SEC_LLEV_POR_COMANDO_GIRO_180_DRH),
	    new TAsociacionSecuencia(Sequence.SEC_COMZA_ANDAR_GIRO_180_IZQ_BIDON, Sequence.SEC_LLEV_POR_COMANDO_GIRO_180_IZQ),

	    //CONDUCIENDO ELEFANTE

	    //Asocia cuando el elefante esta andando
	    new TAsociacionSecuencia(	Sequence.SEC_ANDAR, Sequence.SEC_CONDUCE_ELEFANTE_AVANZAR),

	    //Asocia cuando el elefante esta nadando
	    new TAsociacionSecuencia(	Sequence.SEC_NADAR, Sequence.SEC_COND_ELEFANTE_NADAR),

	    //Asocia cuando el elefante esta retrocediendo
	    new TAsociacionSecuencia(	Sequence.SEC_RETROCEDER, Sequence.SEC_CONDUCE_ELEFANTE_RETROCEDER),

	    // Asocia cuando el elefanet nada hacia atras
	    new TAsociacionSecuencia(Sequence.SEC_NADAR_HACIA_ATRAS, Sequence.SEC_COND_ELEFANTE_NADAR_MA),

	    //Asocia cuando el elefante esta quieto 
	    new TAsociacionSecuencia(Sequence.SEC_QUIETO_DE_PIE, Sequence.SEC_SENTADO_ELEFANTE),

	    //Asocia cuando el elefante esta quieto en el agua
	    new TAsociacionSecuencia(Sequence.SEC_QUIETO_EN_AGUA_ELEFANTE, Sequence.SEC_COND_ELEFANTE_NADAR),

	    //Ultimo!
	    new TAsociacionSecuencia((Sequence)SEC_FIN_TABLA, (Sequence)SEC_FIN_TABLA)

    };

    //*********************************************//
    //AsociacionSecuencias::InicializaTablaAsociacionesSecuencias
    //*********************************************//
    //Inicializa la tabla de asociaciones de secuencias
    public static void InicializaTablaAsociacionesSecuencias()
    {
        // Every slot starts at -1, meaning "no associated animation".
        int i;
        for (i = 0; i < NUM_SECUENCIAS; i++)
        {
            s_TablaAsociaciones[i] = -1;
        }

        // The loop stops at the end marker instead of the array length, so removing the marker
        // would run past the end of the array.
        for (i = 0; s_TablaSecuenciasAsociadas[i].uSec != SEC_FIN_TABLA; i++)
        {
            uint uSec, uSecAsociada;
            uSec = s_TablaSecuenciasAsociadas[i].uSec;
            uSecAsociada = s_TablaSecuenciasAsociadas[i].uSecAsociada;

            s_TablaAsociaciones[uSec] = (int)uSecAsociada;
        }
    }

    //*********************************************//
    //AsociacionSecuencias::GetSecuenciaAsociada
    //*********************************************//
    //devuelve el la secuencia asociada a la secuencia uSec
    //o -1 si no existen secuencia asociadas a uSec
    public static int GetSecuenciaAsociada(uint uSec)
    {
        // uSec must be below NUM_SECUENCIAS, or this throws. Before initialisation every slot
        // reads 0, not -1.
        return s_TablaAsociaciones[uSec];
    }
}
