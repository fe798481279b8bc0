/// <summary>
/// Builds and serves a per-character table of face sequences. RellenaTablaCaras3D has to run before
/// the getters, once the global face sequence manager exists. For each character and each kind it
/// picks an IDS, resolves the sequence id by name and computes a frame count. The IDS comes from
/// m_aTablaRelacionISD_IDSEC, or from GetSecuenciaCaraAliado when that table holds -1.
/// GetAnim3DPorId, GetSecuenciaPorIDSEC and GetNumFramesPorIDSEC read the results back and return
/// -1 outside their checked range.
/// </summary>
public class TablaAnimsCarasInterfaz
{
    /// <summary>
    /// Rows are listed in IdSec order, so the row index equals IdSec. Ids -1 means the character's
    /// own IDS is used, while both CALAVERA kinds force IDS 11. The IDSEC_ULTIMO row is the
    /// sentinel that stops BuscarIDSEnTabla.
    /// </summary>
    static TRelacionIDSEC_IDS[] m_aTablaRelacionISD_IDSEC = 
	{
         new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_PRIMERO           , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_QUIETO            , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_INQUIETO          , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_HABLAR            , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_AFIRMACION        , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_ESFUERZO          , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_HERIDO            , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_NEGACION          , Ids=-1}                    , 
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_SIGILO            , Ids=-1}					   ,
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_CALAVERA_QUIETO   , Ids=11}                    ,
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_CALAVERA_INQUIETO , Ids=11}                    ,
		 new TRelacionIDSEC_IDS{IdSec=(int)IdSecCara3d.Val.IDSEC_ULTIMO            , Ids=-1}                    , 
		 
	}; 	
    /// <summary>
    /// Rows are indexed by (int)IdAliado - 1 and columns by (int)IdSecCara3d - 1, so IDSEC_QUIETO
    /// sits in column 0; the table is sized 12 by IDSEC_ULTIMO, which is 11.
    /// </summary>
    static TRelacionIDSEC_IDS[][] m_aTablaSecsAliados = Arrays.NewArray<TablaAnimsCarasInterfaz.TRelacionIDSEC_IDS>(12, (int)IdSecCara3d.Val.IDSEC_ULTIMO);
    /// <summary>
    /// Indexed directly by IdSecCara3d value, not minus one; the CALAVERA kinds at 9 and 10 reuse
    /// the names QUIETO and INQUIETO but are looked up under IDS 11.
    /// </summary>
    static string[] m_aTablaNombreSecsAliados = new string[] {"BASE","QUIETO","INQUIETO","HABLAR","AFIRMACION","ESFUERZO","HERIDO","NEGACION","SIGILO","QUIETO","INQUIETO","BASE"};
        //Nombres sacados de la tabla de la prueba
    private class TRelacionIDSEC_IDS
    {
        public int IdSec;
        public int Ids;
		public int iNumFrames;
    }
	public static void RellenaTablaCaras3D()
	{
		CGestorGeneralSecuencias3D gestor_caras = Globals.g_pJuego.m_pGestorGeneralSecuencias3DCaras;
		// With no face manager the loops are skipped and the table is left as it was.
		if (gestor_caras != null)
		{
		//Inicializamos la tabla
			for (IdAliado.Val iCont = IdAliado.Val.ID_COMANDO; (int)iCont < 12; iCont++)
			{
				// Runs for kinds 1 to 10, leaving out IDSEC_PRIMERO and IDSEC_ULTIMO, which the
				// getters also reject.
				for (int iContIDSEC = 1; iContIDSEC < (int)IdSecCara3d.Val.IDSEC_ULTIMO; ++iContIDSEC)
				{
					int iIds = BuscarIDSEnTabla(iContIDSEC);
					if (iIds == -1)
					{
						// For example, IDSEC_HABLAR (3) has Ids -1 in the relation table, so
						// ID_FRANCOTIRADOR falls back to IDS 2 and the name HABLAR is looked up in
						// that IDS.
						iIds = TablaAnimsCarasInterfaz.GetSecuenciaCaraAliado(iCont);		//Combate
					}

					//Lo escogemos de la secuencia principal
					int iIdSec = gestor_caras.Get_IdSecuencia3D(iIds, m_aTablaNombreSecsAliados[iContIDSEC]);
					int iNumFrames = -1;
					if ((iIds != -1) && (iIdSec != -1))
					{
						// The duration is scaled by 25 and truncated, so 2.5 gives 62; if either
						// the IDS or the sequence id is -1, the count stays -1.
						iNumFrames = (int)(GameHudFaces.Instance().GetAnimationDuration(iCont, (FaceAnimationIndex)iIds) * 25);
					}
					m_aTablaSecsAliados[(int)iCont - 1][iContIDSEC - 1].IdSec = iIdSec;
                    m_aTablaSecsAliados[(int)iCont - 1][iContIDSEC - 1].Ids = iIds;
					m_aTablaSecsAliados[(int)iCont - 1][iContIDSEC - 1].iNumFrames = iNumFrames;
				}
			}
		}
	}

	public static int GetAnim3DPorId(IdAliado.Val _anIdAliado, IdSecCara3d.Val _anIdSecCara3D)
	{
		int iCondAnim3D = -1;
		// Accepts characters from ID_COMANDO while the value is below 11, and kinds strictly
		// between IDSEC_PRIMERO and IDSEC_ULTIMO; anything else returns -1 without reading the
		// table.
		if ((_anIdAliado >= IdAliado.Val.ID_COMANDO) && ((int)_anIdAliado < 11) && (_anIdSecCara3D > IdSecCara3d.Val.IDSEC_PRIMERO) && (_anIdSecCara3D < IdSecCara3d.Val.IDSEC_ULTIMO))
		{    
			// Returns the sequence id resolved by name during the fill, which can itself be -1.
			iCondAnim3D = m_aTablaSecsAliados[(int)_anIdAliado - 1][(int)_anIdSecCara3D - 1].IdSec;
		}
		return (iCondAnim3D);
	}

    /// <summary>
    /// Dado Idaliado devuelve el ID de Secuencia de Cara que es su combate habitual
    /// Habrá otros direccionamientos en la tabla de relación para otras caras.
    /// </summary>
    /// <param name="_anIdAliado"></param>
    /// <returns>ID de secuencia </returns>
    public static int GetSecuenciaCaraAliado(IdAliado.Val _anIdAliado)
	{
		int iIds = -1;
		switch (_anIdAliado)
		{
			case IdAliado.Val.ID_COMANDO:        { iIds = 1;        break; }
			case IdAliado.Val.ID_ARTIFICIERO:    { iIds = 4;        break; }
			case IdAliado.Val.ID_FRANCOTIRADOR:  { iIds = 2;        break; }
			case IdAliado.Val.ID_CONDUCTOR:      { iIds = 3;        break; }
			case IdAliado.Val.ID_LANCHERO:       { iIds = 6;        break; }
			case IdAliado.Val.ID_ESPIA:          { iIds = 5;        break; }
			case IdAliado.Val.ID_NATACHA:        { iIds = 7;        break; }
			case IdAliado.Val.ID_RATERO:         { iIds = 8;        break; }
			case IdAliado.Val.ID_WHISKY:         { iIds = 9;        break; }
			case IdAliado.Val.ID_WILSON:         { iIds = 10;       break; }
		}
        // The ten listed characters each get a distinct IDS from 1 to 10; any other value returns
        // -1.
        return (iIds);
    }

	public static IdAliado.Val GetCharacterIdFromFaceId(TIdSecuencia3D aFaceId)
	{
		switch (aFaceId)
		{
			case TIdSecuencia3D.IDS_CARACOMANDO:		{ return IdAliado.Val.ID_COMANDO;		}
			case TIdSecuencia3D.IDS_CARAARTIFICIERO:	{ return IdAliado.Val.ID_ARTIFICIERO;   }
			case TIdSecuencia3D.IDS_CARAFRANCOTIRADOR:  { return IdAliado.Val.ID_FRANCOTIRADOR;	}
			case TIdSecuencia3D.IDS_CARACONDUCTOR:      { return IdAliado.Val.ID_CONDUCTOR;		}
			case TIdSecuencia3D.IDS_CARALANCHERO:       { return IdAliado.Val.ID_LANCHERO;		}
			case TIdSecuencia3D.IDS_CARAESPIA:          { return IdAliado.Val.ID_ESPIA;			}
			case TIdSecuencia3D.IDS_CARANATACHA:        { return IdAliado.Val.ID_NATACHA;		}
			case TIdSecuencia3D.IDS_CARARATERO:         { return IdAliado.Val.ID_RATERO;		}
			case TIdSecuencia3D.IDS_CARAWHISKY:         { return IdAliado.Val.ID_WHISKY;		}
			case TIdSecuencia3D.IDS_CARAWILSON:         { return IdAliado.Val.ID_WILSON;		}
		}

		// Any IDS other than the ten character faces maps to ID_NULO.
		return IdAliado.Val.ID_NULO;
	}

    /// <summary>
    /// DAdo el ID del aliado y un ID secuencia devuelve la IDS (secuencia) correspondiente
    /// </summary>
    /// <param name="_anIdAliado,_anIdSecCara3D"></param>
    /// <returns>IDs</returns>
	public static int GetSecuenciaPorIDSEC(IdAliado.Val _anIdAliado, IdSecCara3d.Val _anIdSecCara3D)
	{
		int iIds = -1;
		if ((_anIdAliado >= IdAliado.Val.ID_COMANDO) && ((int)_anIdAliado < 11) && (_anIdSecCara3D > IdSecCara3d.Val.IDSEC_PRIMERO) && (_anIdSecCara3D < IdSecCara3d.Val.IDSEC_ULTIMO))
		{    
			iIds = m_aTablaSecsAliados[(int)_anIdAliado - 1][(int)_anIdSecCara3D - 1].Ids;
		}
		return (iIds);
    }

    public static int GetNumFramesPorIDSEC(IdAliado.Val _anIdAliado, IdSecCara3d.Val _anIdSecCara3D)
	{
		int iNumFrames = -1;
		if ((_anIdAliado >= IdAliado.Val.ID_COMANDO) && ((int)_anIdAliado < 11) && (_anIdSecCara3D > IdSecCara3d.Val.IDSEC_PRIMERO) && (_anIdSecCara3D < IdSecCara3d.Val.IDSEC_ULTIMO))
		{    
			iNumFrames = m_aTablaSecsAliados[(int)_anIdAliado - 1][(int)_anIdSecCara3D - 1].iNumFrames;
		}
		return (iNumFrames);
    }

    //Esta función dado un id de de la tabla de relación de IDS_CARA e IDSEC busca el IDS correspondiente
	public static int BuscarIDSEnTabla(int iContIDSEC)
	{ 
		bool Encontrado=false;
		int iRet = -1;
		// The search starts at index 1, so the IDSEC_PRIMERO row is never checked and looking up 0
		// returns -1.
		int iCont= (int)IdSecCara3d.Val.IDSEC_QUIETO;

		// Stops at the IDSEC_ULTIMO sentinel, so a kind missing from the table, or 11 itself,
		// yields -1; a row that is found can also carry -1.
		while ((!Encontrado) && (m_aTablaRelacionISD_IDSEC[iCont].IdSec!=(int)IdSecCara3d.Val.IDSEC_ULTIMO))
		{
			if (m_aTablaRelacionISD_IDSEC[iCont].IdSec == iContIDSEC)
			{
				Encontrado = true;    
				iRet = m_aTablaRelacionISD_IDSEC[iCont].Ids;
			}
			else
			{
				iCont++;
			}
		} 

		return iRet ;
	}
}
