public class PrimSonidos
{ // <CSTYLEREF name="PrimSonidos">
  // Tipos de Sonidos fisicos.
    public const int SONIDO_FISICO_INDEFINIDO = 0;
    public const int SONIDO_FISICO_BICHO_MANEJADO = 1;
	public const int SONIDO_FISICO_BICHO_NO_MANEJADO = 2;
	public const int SONIDO_FISICO_AMBIENTE = 3;
	public const int CANT_TIPOS_SONIDOS_FISICOS = 4;
	// Identificador "nulo" de un sonido fisico.
	public const uint SONIDO_FISICO_DESCONOCIDO = (0xFFFFFFFF);

    /// <summary>
    /// Inserts a logical sound that characters can react to, at Pos within pSector. uDuracion
    /// defaults to 1.
    /// </summary>
    public static bool PlaySonidoLogico
	(
        uint uTipo,
        float fRadio,
		TVector3 Pos,
		TSector pSector,
		CBicho pBicho = null,
        uint uDuracion = 1
	)
	{ 
		return (Globals.g_pMundo.GetpSonidosLogicos()).InsertaSonidoLogico(uTipo, fRadio, Pos, pSector, pBicho, uDuracion);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="PlaySonidoLogico">
	public static bool PlaySonidoLogico
	(
		uint uFli,
		TVector3 Pos,
		TSector pSector,
		CBicho pBicho = null
	)
	{ 
		return (Globals.g_pMundo.GetpSonidosLogicos()).InsertaSonidoLogico(uFli, Pos, pSector, pBicho);
	} // </CSTYLEREF>
	
	// <CSTYLEREF name="PlaySonidoLogicoBuclado">
	public static TSonLog PlaySonidoLogicoBuclado
	(
        uint uTipo,
        float fRadio,
		TVector3 Pos,
		TSector pSector,
		CBicho pBicho = null
	)
	{ 
		return (Globals.g_pMundo.GetpSonidosLogicos()).InsertaSonidoLogicoBuclado(uTipo, fRadio, Pos, pSector, pBicho);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="PlaySonidoLogicoBuclado">
	public static TSonLog PlaySonidoLogicoBuclado
	(
		uint uFli,
		TVector3 Pos,
		TSector pSector,
		CBicho pBicho = null
	)
	{ 
		return (Globals.g_pMundo.GetpSonidosLogicos()).InsertaSonidoLogicoBuclado(uFli, Pos, pSector,pBicho);
	} // </CSTYLEREF>
	
	// <CSTYLEREF name="StopSonidoLogicoBuclado">
	public static bool StopSonidoLogicoBuclado
	( 
		TSonLog pSonLog
	) 
	{
	bool bstop = false;
		// A null handle returns false without touching the world's logical sound list.
		if (pSonLog != null)
		{
			bstop = (Globals.g_pMundo.GetpSonidosLogicos()).EliminaSonidoLogicoBuclado(pSonLog);
		}
		return (bstop);
	} // </CSTYLEREF>

	// <CSTYLEREF name="GetRadioSonidoPorFLI">
	public static float GetRadioSonidoPorFLI 
	( 
		uint uFli
	) 
	{
		return (Globals.g_pMundo.GetpSonidosLogicos()).GetRadioSonidoLogico(uFli);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="Play_SonidoFisicoGlobal">
	/**
	 * @name Básico
	 *
	 * Métodos básicos. Son partes de otros más complejos, pero pueden ser llamados por separados.
	 */
	//@{
	/**
	 * Reproduce un sonido FDF según los parámetros especificados.
	 */
	public static uint Play_SonidoFisicoGlobal
	(
		uint uFli, 
	        uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f,
		float fPan = 0.0f	// Por defecto el centro.
	)
	{ 
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayOneShotGlobal(uFli, fVol, fPan, TipoSonFis);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="Play_SonidoFisicoBucladoGlobal">
	/**
	 * Reproduce un sonido del tipo CDS_GLOBAL, según los parámetros especificados.
	 */
	public static uint Play_SonidoFisicoBucladoGlobal
	(
		uint uFli,
        uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f,
		float fPan = 0.0f	// Por defecto el centro.
	)
	{ 
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayLoopGlobal(uFli, fVol, fPan, TipoSonFis);
	} // </CSTYLEREF>
	//@}
	
	
	// <CSTYLEREF name="Play_SonidoFisico">
	/**
	 * Alisa al sonido fisico Global para cada uno que llame a esta funcion 
	 */
	public static uint Play_SonidoFisico
	(
		uint uFli, 
		uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f,
		float fPan = 0.0f	// Por defecto el centro.
	)
	{ 
		// Always plays globally, with no position or scenario.
		return Play_SonidoFisicoGlobal(uFli, TipoSonFis, fVol, fPan);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="Play_SonidoFisicoEscenario">
	/**
	 * @name Play_Sonido contra un escenario genérico.
	 */
	//@{
	public static uint Play_SonidoFisicoEscenario
	(
		uint uFli,
		int iEscenario,
		uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f,
		float fPan = 0.0f  	// Por defecto el centro.
	)	
	{ 
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayOneShotEscenario(uFli, iEscenario, fVol, fPan, TipoSonFis);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="Play_SonidoFisicoBucladoEscenario">
	public static uint Play_SonidoFisicoBucladoEscenario
	(
		uint uFli,
		int iEscenario,
		uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f,
		float fPan = 0.0f	// Por defecto el centro.
	)	
	{ 
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayLoopEscenario(uFli, iEscenario, fVol, fPan, TipoSonFis); 
	} // </CSTYLEREF>
	
	// <CSTYLEREF name="Play_SonidoFisicoPos">
	public static uint Play_SonidoFisicoPos
	(
		uint uFli, 
		TVector3 pPos, 
		int iEscenario,
		uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		string pszId = null,
		float fVol = 0.75f
	)	
	{ 
		// The scenario index is cast to uint, so a negative value wraps, e.g. -1 becomes
		// 4294967295.
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayOneShotPos(uFli, pPos, (uint)iEscenario, fVol, TipoSonFis, pszId);
	} // </CSTYLEREF>

	public static uint Play_SonidoFisicoBucladoPos
	(
		uint uFli,
		TVector3 pPos,
		int iEscenario,
		uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f
	)
	{
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayLoopPos(uFli, pPos, (uint)iEscenario, fVol, TipoSonFis);
	}

	public static uint Play_SonidoFisicoBucladoVector
	(
		uint uFli,
		TVector3[] pPos,
		int iNumPoints,
		int iEscenario,
		uint TipoSonFis = SONIDO_FISICO_INDEFINIDO,
		float fVol = 0.75f
	)
	{
		return (Globals.g_pMundo.GetpSonidosFisicos()).PlayLoopVector(uFli, pPos, iNumPoints, (uint)iEscenario, fVol, TipoSonFis);
	}
	//@}    //<CSTYLEREF> PlaySonidoFisica

    public static uint PlaySonidoFisicoGlobal
    (
        uint uFli,
        float fVol = 0.75f,
        float fPan = 0.0f	// Por defecto el centro.
    )
    {
        // Same as Play_SonidoFisicoGlobal with the type fixed to SONIDO_FISICO_INDEFINIDO; the
        // other unprefixed Play methods below do the same for their variants.
        return Play_SonidoFisicoGlobal(uFli, SONIDO_FISICO_INDEFINIDO, fVol, fPan);
    } 

    public static uint PlaySonidoFisicoBucladoGlobal
    (
        uint uFli,
        float fVol = 0.75f,
        float fPan = 0.0f	// Por defecto el centro.
    )
    {
        return Play_SonidoFisicoBucladoGlobal( uFli, SONIDO_FISICO_INDEFINIDO, fVol, fPan);
    } 

    public
	static void UpdateFocoEmisorBucladoGlobal(
		uint uId,
		float fVol = 0.75f,
		float fPan = 0.0f 	// Por defecto el centro.
	)
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).UpdateLoopGlobal(uId, fVol, fPan);
	}

	//@}    //<CSTYLEREF> PlaySonidoFisica
	
	
	public static uint PlaySonidoFisicoEscenario
	(
		uint uFli,
		int iEscenario,
        float fVol = 0.75f,
        float fPan = 0.0f	// Por defecto el centro.
	)
	{ 
		return Play_SonidoFisicoEscenario(uFli,iEscenario,SONIDO_FISICO_INDEFINIDO, fVol, fPan);
	} 
	
	public static uint PlaySonidoFisicoBucladoEscenario
	(
		uint uFli,
		int iEscenario,
        float fVol = 0.75f,
        float fPan = 0.0f	// Por defecto el centro.
	)
	{ 
		return Play_SonidoFisicoBucladoEscenario(uFli,iEscenario,SONIDO_FISICO_INDEFINIDO, fVol, fPan); 
	} 
	
	public static void UpdateFocoEmisorBucladoEscenario(
		uint uId,
		int iEscenario,
        float fVol = 0.75f,
        float fPan = 0.0f	// Por defecto el centro.
	)
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).UpdateLoopEscenario(uId, iEscenario, fVol, fPan);
	}
	
	public static uint PlaySonidoFisicoPos
	( 
		uint uFli,
		TVector3 pPos,
		int iEscenario,
		string pszId = null,
		float fVol = 0.75f
	)	
	{ 
		return Play_SonidoFisicoPos(uFli,pPos,iEscenario,SONIDO_FISICO_INDEFINIDO,pszId,fVol);
	} 
	
	public static uint PlaySonidoFisicoBucladoPos
	(
		uint uFli,
		TVector3 pPos,
		int iEscenario,
        float fVol = 0.75f
	)	
	{ 
		return Play_SonidoFisicoBucladoPos(uFli,pPos,iEscenario, SONIDO_FISICO_INDEFINIDO,fVol);
	}
	
	public static uint PlaySonidoFisicoBucladoVector
	(
		uint uFli,
		TVector3[] pPos,
		int iNumPoints,
		int iEscenario,
		float fVol = 0.75f
	)
	{
		return Play_SonidoFisicoBucladoVector(uFli, pPos,iNumPoints,iEscenario, SONIDO_FISICO_INDEFINIDO, fVol);
	}

	public static void UpdateFocoEmisorBucladoPos
	(
	    uint uId,
	    TVector3 pPos,
	    int iEscenario,
	    float fVol = 0.75f
	)	
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).UpdateLoopPos(uId,pPos,(uint)iEscenario,fVol);
	}


	/**
	 * Detiene el sonido de física de identificador <uId>.
	 */
	public static void StopSonidoFisico
	(
		uint uId
	)
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).StopOneShot(uId);
	}
	
	
	// <CSTYLEREF name="StopSonidoFisicoBuclado">
	/**
	 * Detiene el sonido fisico en bucle de identificador <uId>
	 */
	public static void StopSonidoFisicoBuclado
	(
		uint uId
	)
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).StopLoop(uId);
	} // </CSTYLEREF>
	
	// <CSTYLEREF name="SetFrecuenciaSonidoFisico">
	public static void SetFrecuenciaSonidoFisico
	(
		uint uId, 
		float fFreq
	)
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).SetFreq(uId, fFreq);
	} // </CSTYLEREF>
	
	// <CSTYLEREF name="SetVolumenSonidoFisico">
	public static void SetVolumenSonidoFisico
	(
		uint uId, 
		float fVol
	)
	{ 
		(Globals.g_pMundo.GetpSonidosFisicos()).SetVol(uId, fVol);
	} // </CSTYLEREF>

	public static bool EstaSonandoSonidoFisico
	(
	    uint uId
	)
	{
		return (Globals.g_pMundo.GetpSonidosFisicos()).SonandoStatic(uId);
	}
	
	
	// <CSTYLEREF name="PlaySonidoFisicoYLogico">
	/**
	 * @name Doble
	 *
	 * Estos métodos son la combinación de las dos funciones anteriores. 
	 */
	//@{
	 
	/**
	 * Reproduce un sonido, tanto fisico como logico, según los parámetros especificados.
	 */
	public static bool PlaySonidoFisicoYLogico
	(
		uint uFli,
		TVector3 pPos,
		TSector pSector,
		CBicho pBicho = null,
	    float fVol = 0.75f
	)
	{
		bool bPlayed = false;

		// The physical sound plays only if the logical one was accepted, so nothing is audible
		// that characters could not hear. The result reflects the logical insert alone; the
		// physical id is discarded.
		if (PlaySonidoLogico(uFli, pPos, pSector, pBicho))
		{
			string pszNombreSonidoBicho = ( pBicho != null ) ? pBicho.GetToken() : null;
			// pSector must be non-null here because its scenario index is read without a check.
			// pBicho may be null, in which case no token is passed as the sound id.
			PrimSonidos.PlaySonidoFisicoPos(uFli,pPos,pSector.GetIndiceEscenario(),pszNombreSonidoBicho,fVol );
			bPlayed = true;
		}
		return (bPlayed);
	} // </CSTYLEREF>
	
	
	// <CSTYLEREF name="PlaySonidoFisicoYLogicoBuclado">
	/**
	 * Reproduce un sonido, tanto fisico como logico, según los parámetros especificados.
	 */
	public static bool PlaySonidoFisicoYLogicoBuclado
	(
		uint uFli, 
		ref TSonLog ppDestSonLog, 
		ref uint pDestFisId,
		TVector3 pPos,
		TSector pSector,
		CBicho pBicho = null,
	    float fVol = 0.75f
	)
	{
		bool bPlayed = false;
		// The logical loop is started first and the physical one only if it succeeds. ppDestSonLog
		// is always overwritten, even with null; pDestFisId is left untouched when the logical
		// insert fails.
		ppDestSonLog = PlaySonidoLogicoBuclado(uFli, pPos, pSector,pBicho);
		if (ppDestSonLog != null) 
		{
			pDestFisId = PrimSonidos.PlaySonidoFisicoBucladoPos(uFli,pPos,pSector.GetIndiceEscenario(),fVol);
			// A physical id of 0 is treated as failure. The logical loop already inserted stays
			// running and the caller still holds it in ppDestSonLog, so it must stop it even when
			// this returns false.
			if (pDestFisId != 0)
			{
				bPlayed = true;
			}
		}
        return bPlayed;
	}
	
	
	/**
	 * Detiene un sonido logico y fisico según los parámetros especificados.
	 */
	public static bool StopSonidoFisicoYLogicoBuclado
	( 
		TSonLog pSonLog, 
		uint nId
	) 
	{
	bool bstop = false;
		// The physical loop is stopped only when the logical stop succeeds. If the logical loop
		// was already gone, nId keeps playing and false is returned.
		if ( (pSonLog!=null) && StopSonidoLogicoBuclado(pSonLog))
		{
			StopSonidoFisicoBuclado(nId); 
			bstop = true;
		}
		return bstop;
	} // </CSTYLEREF>
	
    //<CSTYLEREF> PreloadSonido
    
    
    public static int PreloadSonido
    (
    	uint uFli
    
    )
    {
        return Globals.g_pMundo.GetpSonidosFisicos().PreloadSound(uFli);
    }

} // </CSTYLEREF>
