using System;

/// <summary>
/// Loads a versioned visual level file in two stages: Init reads the header and per-camera tables,
/// CargaEscenario builds cameras and volumes, and CargaCamara loads one camera's background and
/// masks on demand. Methods return 0 on success and 1 on failure.
/// </summary>
public class CEscenarioVisualLoader
{
    //=====================================================================
	public class TVersionEscenarioVisualLoader
    {
        //=====================================================================
        public uint     uVersion;               // Versión del fichero
        /// <summary>
        /// Each flag says whether that field is present in this file version. Reading a field the
        /// version lacks would shift every later read.
        /// </summary>
        public bool     bLoadNombre;
        public bool     bLoadFondos;
        public bool     bLoadMascarasAgua;
		/// <summary>
		/// When true, volume masks are built straight from the rectangles; when false, each is
		/// built as RLE and then compressed into a delta mask.
		/// </summary>
		public bool		bMascarasGraficasDelta;
		/// <summary>
		/// When false, the header has no zenith bool, and the camera index is rotated so that the
		/// first camera in the file is stored last.
		/// </summary>
		public bool		bBoolZenital;
        public bool     bLoadMascarasAguaSustitucion;
	}



    //Flags
    const uint F_ESCENARIO_LOADED=0x01;


    /// <summary>
    /// Bit 16 of m_flags. Nothing in this class sets it, so IsNewVer reads false unless a caller
    /// sets the bit.
    /// </summary>
    private const uint F_VER_NEW    =   (1<<16);
    //=====================================================================
    private class TCamaraLoaderInfo
    {
        //=====================================================================
        public TFicheroEscenarioVisualCamaraInfo    CamaraInfo=new TFicheroEscenarioVisualCamaraInfo();
        /// <summary>
        /// Links are read in file order. Links for the same volume must be adjacent, because volume
        /// counting and mask grouping both rely on runs of equal uIdxVolumen.
        /// </summary>
        public TFicheroEscenarioLinkMascara[]       paLinksMascara;     // Array con uLinks y el offset real
        /// <summary>
        /// Number of runs of equal uIdxVolumen in paLinksMascara. For volume indices 4,4,7,4 this
        /// is 3, not 2.
        /// </summary>
        public uint                                 nVolsMascara;      // Número de volumenes que tienen máscaras
        public bool                                 bGeneradosVolsComp;
                            
        /// <summary>
        /// A camera counts as loaded only when both this flag and bIsLoadedResto are true.
        /// </summary>
        public bool                                 bIsLoadedMasksVol;  // Máscaras volumen
        public bool                                 bIsLoadedResto;     // El resto (fondos, etc)

        public void SetLoaded() { bIsLoadedMasksVol=bIsLoadedResto=true; }
        public void SetNoLoaded() { bIsLoadedMasksVol=bIsLoadedResto=false;}
        public bool IsAllLoaded() { return (bIsLoadedMasksVol && bIsLoadedResto); }



    };


    private TFicheroEscenarioVisualHeader     m_EscenarioHeader=new TFicheroEscenarioVisualHeader();

    /// <summary>
    /// Index into s_aVersionesSoportadas, used again by CargaCamara and CargaMascarasVolumenCamara
    /// after Init has closed the file.
    /// </summary>
    private int                             m_iIdVersion;                   // Version que hay que cargar. -1 indica que el fichero no se ha abierto
    private CEscenarioMundoVisual           m_pEscenario;                   // Escenario que se está cargando
    /// <summary>
    /// Open only while a method reads from it; each method closes it and sets it back to null.
    /// </summary>
    private CFichero                        m_pEscenarioFile;               // Fichero de Loader_Pal
    private TCamaraLoaderInfo[]             m_paCamInfo;
    /// <summary>
    /// Kept so the file can be reopened by path whenever a camera or the scene is loaded.
    /// </summary>
    private string                          m_pszFileName;        // Nombre del fichero original
    private uint                            m_flags;
    private bool                            m_bSustitucion;
    //---------------------------------------------------------------------
    public CEscenarioVisualLoader()
    {
        m_pEscenario=null;
    }
    //---------------------------------------------------------------------
    public int Init(CEscenarioMundoVisual pMundoVisual, string pszFileName, string pszFileAgua, string pszFileSuperBitmaps )
    {
        int Ok=0;
        
        m_flags=0;
        m_bSustitucion=false;
        
        m_paCamInfo=null;
        
        // Puntero 
        m_pEscenario=pMundoVisual;

        // Nombre
        m_pszFileName=pszFileName;

        // Abrir el fichero
        m_pEscenarioFile=Globals.g_pSistemaFicheros.Open(pszFileName, CSistemaFicheros.TTipoOpen.READ, true);
        // If the open fails, Ok is set to 1 and the version is not read.
        if(m_pEscenarioFile==null)
        {
            Ok=1;
        }

        // Leemos la versión del fichero
        uint uVersion=(Ok==0)?m_pEscenarioFile.ReadUint():0;

        TVersionEscenarioVisualLoader pVersionInfo=null;
			

        // Buscar que versión coincide con el fichero
        m_iIdVersion=-1;
        if(Ok==0)
        {
            // No break: if two entries had the same version number, the last one would win.
            for(UInt32 j=0;j<s_aVersionesSoportadas.Length;j++)
            {
                if(s_aVersionesSoportadas[j].uVersion==uVersion)
                {
                    pVersionInfo=s_aVersionesSoportadas[j];
                    m_iIdVersion=(int)j;
                }
            }
            if(pVersionInfo==null)
            {
                Ok=1;
            }
        }

        // Cargar la cabecera
        if(Ok==0)
        {
            // Leemos el nombre del fichero (PWEK o POG)
            if(pVersionInfo.bLoadNombre)
                m_EscenarioHeader.szNombre=m_pEscenarioFile.ReadString(24);
            else
                m_EscenarioHeader.szNombre=null;

            // En la versión 1 hay un bool indicando si incluye 
			// la vista zenital
			//-------------------------------------------------
			if(pVersionInfo.bBoolZenital)
				m_EscenarioHeader.bIncluyeVistaZenital=m_pEscenarioFile.ReadBool();
			else
				m_EscenarioHeader.bIncluyeVistaZenital=true;

			// Número de cámaras, volúmenes y links
			m_EscenarioHeader.nCamaras=m_pEscenarioFile.ReadUint();
            // The file order is fixed: camera count, volume count, link count, then the two mask
            // counts, then the offsets. Reordering these reads breaks every later field.
            m_EscenarioHeader.nVols=m_pEscenarioFile.ReadUint();
            m_EscenarioHeader.nLinks=m_pEscenarioFile.ReadUint();
			m_EscenarioHeader.nMasksBitmaps=m_pEscenarioFile.ReadUint();
			m_EscenarioHeader.nMasksPolis=m_pEscenarioFile.ReadUint();

            // Offsets a las cámaras, volúmenes y links
			m_EscenarioHeader.iOffsetCamaras=m_pEscenarioFile.ReadInt();
            m_EscenarioHeader.iOffsetVols=m_pEscenarioFile.ReadInt();
            m_EscenarioHeader.iOffsetLinks=m_pEscenarioFile.ReadInt();

			// Llevar el tema de si muestra o no la vista zenital
			pMundoVisual.SetIncluyeVistaZenital(m_EscenarioHeader.bIncluyeVistaZenital);

            // Offset a los fondos
			//--------------------
            if(pVersionInfo.bLoadFondos)
                m_EscenarioHeader.iOffsetFondos=m_pEscenarioFile.ReadInt();
            else
                m_EscenarioHeader.iOffsetFondos=0;

            // Offset a los bitmaps de las máscaras
			//-------------------------------------
			m_EscenarioHeader.iOffsetBitmaps=m_pEscenarioFile.ReadInt();
	        
			// Offset a las mascara poligonales
			//---------------------------------
			m_EscenarioHeader.iOffsetPolis=m_pEscenarioFile.ReadInt();
            // Volume geometry runs from this offset to the end of the file; CargaEscenario reads
            // that whole range as one buffer.
            m_EscenarioHeader.iOffsetVolData=m_pEscenarioFile.ReadInt();
        }

        // Array con la información de las cámaras
        if(Ok==0)
        {
            // One entry per camera. Every later per-camera access indexes this array, so nCamara
            // must be below nCamaras.
            m_paCamInfo=Arrays.NewArray<TCamaraLoaderInfo>(m_EscenarioHeader.nCamaras);
            if(m_paCamInfo==null)
            {
                return 1;
            }
        }
        // Leer la información de las cámaras
        //----------------------------------
        if(Ok==0)
        {
                
            // Camera records lie back to back in the file, so they must be read in file order even
            // when nCam is remapped.
            for(UInt32 i=0;i<m_EscenarioHeader.nCamaras && Ok==0;i++)
            {
                // En POG la cámara cenital es la del final, por eso
                // cambio el indice
				//-------------------------------------------------
                int     nCam=(int)i;
                
                // Versions without the zenith bool store the zenith camera first. For 5 cameras,
                // file entries 0,1,2,3,4 go to slots 4,0,1,2,3.
                if(!pVersionInfo.bBoolZenital)
                    nCam=(i==0)?((int)m_EscenarioHeader.nCamaras-1):(int)(i-1);


                // Flags informando de si está cargado el fondo de la cámara
                //----------------------------------------------------------
                m_paCamInfo[nCam].bGeneradosVolsComp=false;
                m_paCamInfo[nCam].bIsLoadedMasksVol=false;
                m_paCamInfo[nCam].bIsLoadedResto=false;
                
                // Pivote en el escenario. Va a ser la posición relativa al centro del escenario
                // La altura se calculará en tiempo de ejecución
                //----------------------------------------------------
                m_paCamInfo[nCam].CamaraInfo.fPivotX=m_pEscenarioFile.ReadFloat();
                // Pivot X/Y is relative to the level centre; the height is filled in at run time.
                m_paCamInfo[nCam].CamaraInfo.fPivotY=m_pEscenarioFile.ReadFloat();

                // Ángulos
                //--------
                m_paCamInfo[nCam].CamaraInfo.fGiro=m_pEscenarioFile.ReadFloat();
                m_paCamInfo[nCam].CamaraInfo.fInclinacion=m_pEscenarioFile.ReadFloat();

                // Links
                m_paCamInfo[nCam].CamaraInfo.nLinks=m_pEscenarioFile.ReadUint();
                m_paCamInfo[nCam].CamaraInfo.iOffsetLinks=m_pEscenarioFile.ReadInt();
                // iOffsetLinks is relative to the header's iOffsetLinks. The two are added
                // together when seeking.
                m_paCamInfo[nCam].CamaraInfo.iSizeLinks=m_pEscenarioFile.ReadInt();

                // Máscarasd de agua
                if(pVersionInfo.bLoadMascarasAgua)
                    m_paCamInfo[nCam].CamaraInfo.iOffsetMascarasAgua=m_pEscenarioFile.ReadInt();
                else
                    m_paCamInfo[nCam].CamaraInfo.iOffsetMascarasAgua=0;

                 // Fondos
                if(pVersionInfo.bLoadFondos)
                {
                    m_paCamInfo[nCam].CamaraInfo.iOffsetFondo=m_pEscenarioFile.ReadInt();
                    m_paCamInfo[nCam].CamaraInfo.iSizeFondo=m_pEscenarioFile.ReadInt();
                }
                else
                {
                    m_paCamInfo[nCam].CamaraInfo.iOffsetFondo=0;
                    m_paCamInfo[nCam].CamaraInfo.iSizeFondo=0;
                }
    

                // Máscaras de volúmenes
                m_paCamInfo[nCam].CamaraInfo.iOffsetMasks=m_pEscenarioFile.ReadInt();
                // iOffsetMasks is relative to the header's iOffsetBitmaps, and iSizeMasks is the
                // exact byte count read later.
                m_paCamInfo[nCam].CamaraInfo.iSizeMasks=m_pEscenarioFile.ReadInt();
                

                // Polígonos
                m_paCamInfo[nCam].CamaraInfo.iOffsetPolis=m_pEscenarioFile.ReadInt();
                m_paCamInfo[nCam].CamaraInfo.iSizePolis=m_pEscenarioFile.ReadInt();

                if(pVersionInfo.bLoadMascarasAguaSustitucion)
                {
                    m_paCamInfo[nCam].CamaraInfo.iOffsetMascarasAguaSustitucion=m_pEscenarioFile.ReadInt();
                }
                else
                {
                    // Versions without this field get 0, the same default used for the other
                    // missing offsets.
                    m_paCamInfo[nCam].CamaraInfo.iOffsetMascarasAguaSustitucion=0;                
                }


                // Crear la tabla de links.
                if(m_paCamInfo[nCam].CamaraInfo.nLinks>0)
                {
                    // With zero links the array stays null, and every later loop is bounded by
                    // nLinks so it is never indexed.
                    m_paCamInfo[nCam].paLinksMascara=Arrays.NewArray<TFicheroEscenarioLinkMascara>(m_paCamInfo[nCam].CamaraInfo.nLinks);
                }
                else
                {
                    m_paCamInfo[nCam].paLinksMascara=null;
                }
            } // Recorrido por las cámaras
        }



        // Cargar las tablas de Links
        //----------------------------
        if(Ok==0)
        {
            // This pass must use the same index remap as the camera pass, or links would be
            // attached to the wrong camera.
            for(int i1=0;i1<m_EscenarioHeader.nCamaras;i1++)
            { 
                        // En POG la cámara cenital es la del final, por eso
                // cambio el indice
				//-------------------------------------------------
                int     nCam=i1;
                
                if(!pVersionInfo.bBoolZenital)
                    nCam=(i1==0)?((int)m_EscenarioHeader.nCamaras-1):(i1-1);

                // The position is absolute: the table start from the header plus the camera's own
                // offset.
                m_pEscenarioFile.Seek(m_EscenarioHeader.iOffsetLinks+m_paCamInfo[nCam].CamaraInfo.iOffsetLinks, CFichero.TTipoSeek.SET);
                for(int i2=0;i2<m_paCamInfo[nCam].CamaraInfo.nLinks;i2++)
                {
                    m_paCamInfo[nCam].paLinksMascara[i2].LoadFrom(m_pEscenarioFile);
                }

                if(Ok==0)
                {
                    // The sentinel uint.MaxValue makes the first link always count as a new
                    // volume.
                    uint uCurrVolum=uint.MaxValue;
                    m_paCamInfo[nCam].nVolsMascara=0;
                    for(uint i=0;i<m_paCamInfo[nCam].CamaraInfo.nLinks;i++)
                    {
                        if(uCurrVolum!=m_paCamInfo[nCam].paLinksMascara[i].uIdxVolumen)
                        {
                            uCurrVolum=m_paCamInfo[nCam].paLinksMascara[i].uIdxVolumen;
                            m_paCamInfo[nCam].nVolsMascara++;
                        }
                    }
                }
            }
        }

        // Terminar con error
        if(Ok==1)
        {
            if(m_paCamInfo!=null)
            {
                for(uint i=0;i<m_EscenarioHeader.nCamaras;i++)
                {
                    // The assignments are repeated and have no extra effect.
                    m_paCamInfo[i].paLinksMascara=null;
                    m_paCamInfo[i].paLinksMascara = null;
                }
                m_paCamInfo = null;
                m_paCamInfo = null;
            }
            m_paCamInfo = null;
            // Clearing the scene makes IsOk false, so every later load call does nothing.
            m_pEscenario=null;
        }
        else if(pszFileSuperBitmaps.Length>0)
        {
            // Pegotes
            CGestorPegotesMapaLoader    pPegotesLoader=new CGestorPegotesMapaLoader();
            // Overlay bitmaps and destruction data are both read from the same file, opened twice.
            // The second result overwrites Ok from the first.
            CFichero                    pFilePegotes=Globals.g_pSistemaFicheros.Open(pszFileSuperBitmaps, CSistemaFicheros.TTipoOpen.READ, true);
            if(pFilePegotes!=null)
            {
                Ok=pPegotesLoader.Init(pFilePegotes, m_pEscenario.m_GestorPegotes);
                if(Ok==0)
                    Ok=pPegotesLoader.Load();
                Globals.g_pSistemaFicheros.Close(pFilePegotes);
            }
            
            // Destrucciones
            CGestorDestruccionesMapaLoader  pDestruccionesLoader=new CGestorDestruccionesMapaLoader();
            CFichero                        pFileDestrucciones=Globals.g_pSistemaFicheros.Open(pszFileSuperBitmaps, CSistemaFicheros.TTipoOpen.READ, true);
            if(pFileDestrucciones!=null)
            {
                Ok=pDestruccionesLoader.Init(pFileDestrucciones, m_pEscenario.m_GestorDestrucciones);
                if(Ok==0)
                    Ok=pDestruccionesLoader.Load(m_pEscenario);
                Globals.g_pSistemaFicheros.Close(pFileDestrucciones);
            }
        }


        // Cerrar el fichero
        Globals.g_pSistemaFicheros.Close(m_pEscenarioFile);
        // The header data stays in memory; later loads reopen the file by name.
        m_pEscenarioFile=null;

        return Ok;
    }

   
    //---------------------------------------------------------------------
    // End: Finaliza el objeto
    //---------------------------------------------------------------------
    public void End()
    {
        // End only acts while a scene is attached. After a failed Init it does nothing.
        if(IsOk())
        {
            // Destruir el array con la información de las cámaras 
            //-------------------------------------------------------
            if(m_paCamInfo!=null)
            {
                for(UInt32 i=0;i<m_EscenarioHeader.nCamaras;i++)
                {
                    m_paCamInfo[i].paLinksMascara=null;
                    m_paCamInfo[i].paLinksMascara=null;
                }
                m_paCamInfo=null;
                m_paCamInfo=null;
            }
            m_paCamInfo=null;

            // No hay escenario
            m_pEscenario=null;

            // This runs after m_pEscenario is cleared, so IsOk is false and DescargaEscenario does
            // nothing here.
            DescargaEscenario();
        }
    }


	//---------------------------------------------------------------------
	// IsOk: ¿Es válido el objeto?
	//---------------------------------------------------------------------
	public bool IsOk()
	{
		// Valid means a scene is attached; a failed Init clears it.
		return (m_pEscenario!=null);
	}


    //---------------------------------------------------------------------
    // CargaCamara: Descomprime los bitmaps de la cámara que se le pasa
    //  por parámetro.  Devuelve 0 si lo consigue
    //---------------------------------------------------------------------
    public int CargaCamara(UInt32 nCamara, bool bCargarMascarasDeVolumenes=true)
    {
        // The global mask index is reset on every call, including when the camera is already
        // loaded.
        CMascaraGrafica.ResetIndex();

        // Defaults to failure, so a call made before the scene is loaded, or with a bad version,
        // returns 1.
        int Ok=1;

        // Comprobaciones
        if(IsOk() && m_pEscenario.m_paCamaras!=null && IsEscenarioLoaded() && m_iIdVersion>=0)
        {
            // Ya está cargada la cámara
            if(IsCamLoaded(nCamara))
                return 0;
            
            // The cast is safe here because the condition above requires m_iIdVersion >= 0.
            TVersionEscenarioVisualLoader   pVersionInfo=s_aVersionesSoportadas[m_iIdVersion];

            Ok=0;

            // Abrir el fichero
            m_pEscenarioFile=Globals.g_pSistemaFicheros.Open(m_pszFileName, CSistemaFicheros.TTipoOpen.READ, true);
            if(m_pEscenarioFile==null)
            {
                Ok=1;
            }

        
            // Datos de a cámara
            CCamaraEscenarioVisual      pCamara=m_pEscenario.m_paCamaras[nCamara];
            // There is no bounds check, so nCamara must be below the camera count.
            TFicheroEscenarioVisualCamaraInfo   pCamInfo=m_paCamInfo[nCamara].CamaraInfo;

            
            // Cargar los datos de los links
            uint[]  auTablaConversionLinks=new uint[pCamInfo.nLinks];
            // new never returns null, so this check never fires.
            if(auTablaConversionLinks==null)
            {
                Ok=1;
            }



            // Fondo
            //-------------------
            if(Ok==0 && pVersionInfo.bLoadFondos && m_paCamInfo[nCamara].bIsLoadedResto==false)
            {

                // When backgrounds are enabled, a camera with no background data makes the whole
                // camera load fail.
                if(pCamInfo.iSizeFondo>0)
                {

                    // Buscar el fondo en el fichero
                    //---------------------------------------------
                    m_pEscenarioFile.Seek(m_EscenarioHeader.iOffsetFondos+pCamInfo.iOffsetFondo, CFichero.TTipoSeek.SET);
                
                    // Cabecera del fondo
                    //-------------------//
                    TFicheroEscenarioFondoHeader    pFondoHeader=new TFicheroEscenarioFondoHeader();

                    // nSizeFondo and offset are computed but not used here.
                    UInt32  nSizeFondo=(UInt32)pCamInfo.iSizeFondo;

                    pFondoHeader.LoadFrom(m_pEscenarioFile);

                
                    // Leemos el fondo 
                    //-------------------//
                    pCamara.GetFondo().Init(pFondoHeader.width, pFondoHeader.height, pFondoHeader.lenDatosFondo);
                    pCamara.GetFondo().SetHotSpot(TVectorI2.Zero);
                    int offset=m_pEscenarioFile.Tell();

                    // Error al inicializar el fondo
                    if(Ok==1)
                    {
                        pCamara.GetFondo().End();
                    }
                }
                else
                {
                    Ok=1;
                }
            }

            
            // Mascaras de agua 
            // Guarradería de niveles.
            //-------------------------------------------------
            CargaMascarasAgua(nCamara);



            // Máscaras
            //----------
        	if(Ok==0 && bCargarMascarasDeVolumenes==true && m_paCamInfo[nCamara].bIsLoadedMasksVol==false)
            {
                // Cargar las máscaras
                Ok=CargaMascarasVolumenCamara(nCamara, auTablaConversionLinks);

	            // Only non-zenith cameras pass the link conversion table to the destruction
	            // manager, so destruction state follows the mask numbering built here.
	            CGestorDestruccionesMapa    pGestorDestrucciones=m_pEscenario.GetGestorDestrucciones();

                // Hay gestor de destrucciones
                if(pGestorDestrucciones!=null && pGestorDestrucciones.IsOk() && pCamara.EsZenital()==false)
                {
                    // Actualizo el gestor de destrucciones de la cámara con los datos del escenario que me han cargado
                    pGestorDestrucciones.UpdateFromTablaConversion(nCamara, auTablaConversionLinks, pCamInfo.nLinks);
                }
            }

            // On failure the camera is torn down so that no half-loaded state remains.
            if(Ok==1)
            {
                // Si no has cargado quiere decir que no has liberado la cámara
                pCamara.End();
            }

            // Los datos de la cámara:
			//--------------------------
			if(Ok==0 && m_paCamInfo[nCamara].bIsLoadedResto==false)
            {
	            // Rotación
			    pCamara.SetTransformacion(
				    TAngulo.MakeAnguloGrados(m_paCamInfo[nCamara].CamaraInfo.fGiro),
			        TAngulo.MakeAnguloGrados(m_paCamInfo[nCamara].CamaraInfo.fInclinacion),
				    new TVector2(m_paCamInfo[nCamara].CamaraInfo.fPivotX, m_paCamInfo[nCamara].CamaraInfo.fPivotY));

               // Generar los volumenes comp de la cámara
               if(Globals.g_pPreferencias.GetGestionDinamicaVolsComp()==false && m_pEscenario.m_nVolumenesEscenario>0)
               {
                    // Volume composites are generated up front only when dynamic handling is off
                    // and there are volumes; otherwise they are left to be generated later.
                    m_pEscenario.GenerarTodosVolsCompCamara(nCamara);
                    m_paCamInfo[nCamara].bGeneradosVolsComp=true;
               }
               else
               {
                    m_paCamInfo[nCamara].bGeneradosVolsComp=false;
               }

               // bIsLoadedResto is set only here, so IsCamLoaded becomes true only after this full
               // success path.
               m_paCamInfo[nCamara].bIsLoadedResto=true;

               // He cargado la cámara con grafica y con máscaras
               pCamara.MarkAsLoaded(true);
            }



            // Cerrar el fichero
            auTablaConversionLinks=null;
            // The file is closed on every path that opened it; Close receives null if the open
            // failed.
            Globals.g_pSistemaFicheros.Close(m_pEscenarioFile);
            m_pEscenarioFile=null;
        }

        return Ok;
    }


    //---------------------------------------------------------------------
    // DescargaCamara: Descarga la cámara
    //---------------------------------------------------------------------
    public int DescargaCamara(UInt32 nCamara)
    {
        // Only cameras whose masks and remaining data are both loaded are reset.
        if(IsOk() && m_pEscenario.m_paCamaras!=null &&
            IsCamLoaded(nCamara))
        {        
            //Matar a la cámara y recrearla, para evitar memory leaks tanto
            //en la fachada de objetos de la cámara como en la fachada del fondo de la cámara.
				
			CCamaraEscenarioVisual pCam = m_pEscenario.m_paCamaras[nCamara];
            // The camera is destroyed and re-created rather than cleared, then given its transform
            // again, so it stays usable once unloaded.
            pCam.End();
            pCam.Init(m_pEscenario, nCamara);

            pCam.SetTransformacion(
				TAngulo.MakeAnguloGrados(m_paCamInfo[nCamara].CamaraInfo.fGiro),
				TAngulo.MakeAnguloGrados(m_paCamInfo[nCamara].CamaraInfo.fInclinacion),
				new TVector2(m_paCamInfo[nCamara].CamaraInfo.fPivotX, m_paCamInfo[nCamara].CamaraInfo.fPivotY));

			// SetNoLoaded clears both flags, so the next CargaCamara reloads everything.
			m_paCamInfo[nCamara].SetNoLoaded();
        }

        // Always returns 1, whether or not anything was unloaded.
        return 1;
    }
    

    //---------------------------------------------------------------------
    // CargaEscenario: Inicializa las cámaras y los volúmenes
    //---------------------------------------------------------------------
    public int CargaEscenario()
    {
        // Returns 1 if the scene is already loaded or no scene is attached.
        int Ok=1;

        // Comprobaciones
        if(IsOk() && !IsEscenarioLoaded())
        {
		    Ok=0;

            m_pEscenario.m_paVolumenesEscenario=null;
            m_pEscenario.m_paCamaras=null;

            // Abrir el fichero
            m_pEscenarioFile=Globals.g_pSistemaFicheros.Open(m_pszFileName, CSistemaFicheros.TTipoOpen.READ, true);
            if(m_pEscenarioFile==null)
            {
                Ok=1;
            }

            // Crear el array de volúmenes
            if(Ok==0)
            {
                // The counts are set before the arrays are created; if allocation fails, the error
                // path sets them back to 0.
                m_pEscenario.m_nVolumenesEscenario=m_EscenarioHeader.nVols;
                m_pEscenario.m_nCamaras=m_EscenarioHeader.nCamaras;
                
                // ARRAY DE CÁMARAS
                if(m_EscenarioHeader.nCamaras>0)
                {    
                    m_pEscenario.m_paCamaras=Arrays.NewArray<CCamaraEscenarioVisual>(m_EscenarioHeader.nCamaras);
                    if(m_pEscenario.m_paCamaras==null)
                        Ok=1;
                }
            }

            if(Ok==0)
            {
                // ARRAY DE VOLÚMENES
                if(m_EscenarioHeader.nVols>0)
                {
                    m_pEscenario.m_paVolumenesEscenario=Arrays.NewArray<CVolumenEscenario>(m_EscenarioHeader.nVols);
                    if(m_pEscenario.m_paVolumenesEscenario==null)
                        Ok=1;
                    else
                    {
                        // Array con los datos de los volúmenes
                        int nSizeDatosVols=m_pEscenarioFile.Length()-m_EscenarioHeader.iOffsetVolData;
                        m_pEscenarioFile.Seek(m_EscenarioHeader.iOffsetVolData, CFichero.TTipoSeek.SET);
                        ByteBufferParser    pBuffer=new ByteBufferParser(nSizeDatosVols);
                        if(m_pEscenarioFile.Read(pBuffer.m_buffer.GetAddr(nSizeDatosVols), nSizeDatosVols)!=nSizeDatosVols)
                        {
                            Ok=1;
                        }
                        else
                        {
                            // VOLUMENES
                            m_pEscenarioFile.Seek(m_EscenarioHeader.iOffsetVols, CFichero.TTipoSeek.SET);

                            // A single data holder is reused for every volume, so each
                            // LoadCylinder or LoadPoly call overwrites the previous contents.
                            TFicheroEscenarioDatosVolumenInfo   VolumenInfo=new TFicheroEscenarioDatosVolumenInfo();
                            for(UInt32 i=0;i<m_EscenarioHeader.nVols;i++)
                            {
                                CVolumenEscenario   pVolumen=m_pEscenario.m_paVolumenesEscenario[i];

                                TFicheroEscenarioVolumenInfo    InfoVolumen=new TFicheroEscenarioVolumenInfo();

                                InfoVolumen.LoadFrom(m_pEscenarioFile);


                                // COMIENZAN EN EL OFFSET DE DATOS DE LOS VOLUMENES
                                pBuffer.SetCursor(InfoVolumen.iOffsetDatos);

                                // nLados == 0 marks a cylinder; any other value is the number of
                                // polygon vertices.
                                if(InfoVolumen.nLados==0)
                                {
                                    VolumenInfo.LoadCylinder(pBuffer);
                                    // Ok is overwritten for each volume, so a failure in an
                                    // earlier volume is lost if a later one succeeds.
                                    Ok=pVolumen.InitCylinder(InfoVolumen.vPos, VolumenInfo.VolCil.fRadio, VolumenInfo.VolCil.fAltura);
                                }
                                else
                                {
                                    VolumenInfo.LoadPoly(pBuffer);
                                    Ok=pVolumen.InitPolygon(InfoVolumen.vPos, InfoVolumen.nLados, VolumenInfo.VolPol.planeCap);
                                    if(Ok==0)
                                    {
                                        CGraphicVolume   pGVolume=pVolumen.GetVolume();
                                        for(UInt32 j=0;j<InfoVolumen.nLados;j++)
                                        {
                                            pGVolume.SetVertex(j, VolumenInfo.VolPol.aVertices[j]);
                                        }
                                    }
                                }
                                // The same trace colour is used for every volume.
                                pVolumen.SetTraceColor(0x0fa1f);

                            } // Bucle de volúmenes
                        }

                    }
                }
            }


            // Error creando los arrays de volumenes y cámaras
            if(Ok==1)
            {
                m_pEscenario.m_paCamaras=null;
                m_pEscenario.m_paVolumenesEscenario=null;
                m_pEscenario.m_nVolumenesEscenario=0;
                m_pEscenario.m_nCamaras=0;
            }
            else
            {
                // Cameras are created unloaded, with only their transform set from the header
                // data; bitmaps come later through CargaCamara.
                for(UInt32 nCamaras=0;nCamaras<m_pEscenario.m_nCamaras;nCamaras++)
                {
                    m_pEscenario.m_paCamaras[nCamaras].Init(m_pEscenario, nCamaras);
                    
                    m_pEscenario.m_paCamaras[nCamaras].SetTransformacion(
                        TAngulo.MakeAnguloGrados(m_paCamInfo[nCamaras].CamaraInfo.fGiro),
                        TAngulo.MakeAnguloGrados(m_paCamInfo[nCamaras].CamaraInfo.fInclinacion),
                        new TVector2(m_paCamInfo[nCamaras].CamaraInfo.fPivotX, m_paCamInfo[nCamaras].CamaraInfo.fPivotY));


                    // Cámara sin cargar
                    m_paCamInfo[nCamaras].SetNoLoaded();
                }
            }
            // Cerrar el fichero
            Globals.g_pSistemaFicheros.Close(m_pEscenarioFile);
            m_pEscenarioFile=null;
        }

        // Se ha cargado el escenario
		if(Ok==0)
		    m_flags|=F_ESCENARIO_LOADED;


        return Ok;
    }



    //---------------------------------------------------------------------
    // DescargaEscenario: Descarga el escenario
    //---------------------------------------------------------------------
    public int DescargaEscenario()
    {
        if(IsOk())
        {
            // Descargar todas las cámaras
            for(UInt32 i=0;i<m_pEscenario.m_nCamaras;i++)
            {
                DescargaCamara(i);
            }

            m_pEscenario.m_paCamaras=null;
            m_pEscenario.m_paVolumenesEscenario=null;
            m_pEscenario.m_nVolumenesEscenario=0;
            m_pEscenario.m_nCamaras=0;

            // Clearing the flag allows CargaEscenario to run again.
            m_flags&=~F_ESCENARIO_LOADED;
        }

        return 1;
    }


    //---------------------------------------------------------------------
    // IsEscenarioLoaded: True si ya está cargado el array de cámaras y volúmenes
    //---------------------------------------------------------------------
    public bool IsEscenarioLoaded()
    {
        return ((m_flags & F_ESCENARIO_LOADED)!=0);
    }


    //---------------------------------------------------------------------
    // IsCamLoaded: True si la cámara se ha cargado
    //---------------------------------------------------------------------
    public bool IsCamLoaded(UInt32 nCamara)
    {
        // There is no bounds check on nCamara, and m_paCamInfo must exist, which requires a
        // successful Init.
        if(IsOk() && m_paCamInfo[nCamara].IsAllLoaded()==true)
            return true;
        else
            return false;
    }


    public bool IsMasksVolLoaded(UInt32 nCamara) { return m_paCamInfo[nCamara].bIsLoadedMasksVol; }
    //---------------------------------------------------------------------
    // SetGeneradosVolsComp
    //---------------------------------------------------------------------
    public void SetGeneradosVolsComp(UInt32 nCamara, bool bValor)
    {
        m_paCamInfo[nCamara].bGeneradosVolsComp=bValor;
    }



    //---------------------------------------------------------------------
    // HayGeneradosVolsComp
    //---------------------------------------------------------------------
    public bool HayGeneradosVolsComp(UInt32 nCamara) { return m_paCamInfo[nCamara].bGeneradosVolsComp; }



    //Sobrecargamos...
    public int CargaMascarasVolumenCamara(UInt32 nCamara)
    {
    	// With null, the method allocates its own conversion table and drops it afterwards.
    	return CargaMascarasVolumenCamara(nCamara, null);
    }


    //---------------------------------------------------------------------
    // CargaMascarasCamara: Carga las máscaras de la cámara
    //---------------------------------------------------------------------
    public int CargaMascarasVolumenCamara(UInt32 nCamara, uint[] _auTablaConversionLinks)
    {
        // Datos de las máscaras
        CCamaraEscenarioVisual	        pCamara=m_pEscenario.m_paCamaras[nCamara];
        TFicheroEscenarioVisualCamaraInfo    pCamInfo=m_paCamInfo[nCamara].CamaraInfo;
        // The file must already be open and positioned by the caller: this method seeks
        // m_pEscenarioFile but never opens it.
        int                             Ok=0;


        TVersionEscenarioVisualLoader   pVersionInfo=s_aVersionesSoportadas[m_iIdVersion];

        // A camera with no links leaves bIsLoadedMasksVol false and returns 0.
        if(pCamInfo.nLinks>0)
        {
            // Cargar los datos de los links
            uint[]  auTablaConversionLinks=_auTablaConversionLinks;
            bool    bLiberarTablaDeConversion=false;
            
            if(auTablaConversionLinks==null)
            {
            	auTablaConversionLinks=new uint[pCamInfo.nLinks];
	            // A table allocated here is dropped at the end, so the caller never sees its
	            // values.
	            bLiberarTablaDeConversion=true;
            }
            
            

            // Alojar la memoria del volumen
            if(Ok==0)
                Ok=pCamara.InitMascarasVolumen(m_paCamInfo[nCamara].nVolsMascara, (uint)pCamInfo.iSizeMasks);




            // Leer los bitmaps
            if(Ok==0)
            {
                // The mask bytes for the whole camera are read in one block, at iOffsetBitmaps
                // plus the camera's mask offset.
                m_pEscenarioFile.Seek(m_EscenarioHeader.iOffsetBitmaps+pCamInfo.iOffsetMasks, CFichero.TTipoSeek.SET);
                if(m_pEscenarioFile.Read(pCamara.GetDatosMascaras(), pCamInfo.iSizeMasks)!=pCamInfo.iSizeMasks)
                {
                    Ok=1;
                }
            }


                
            if(Ok==0)
            {
                uint    nMascVolumen=0;

                // i advances by whole runs (i += nMascs below), not by 1 per iteration.
                for (uint i = 0; i < pCamInfo.nLinks; )
                {
                    uint uCurrVol=m_paCamInfo[nCamara].paLinksMascara[i].uIdxVolumen;
            
                    // Contar el número de máscaras por volumen (siempre serán contíguas!!)
                    uint nMascs=0;
                    // There is always at least one mask; the run extends while the volume index
                    // stays the same and the links are not exhausted.
                    do
                    {
                        nMascs++;
                    } while ((i+nMascs<pCamInfo.nLinks) &&
                             (uCurrVol==m_paCamInfo[nCamara].paLinksMascara[i+nMascs].uIdxVolumen));


                    // Cargar los bitmap de las máscaras
                    CMascarasVolumenCamara  pMascaras=pCamara.GetMascaraVolumen(nMascVolumen);
                    // nMascVolumen counts runs and must stay in step with nVolsMascara from Init,
                    // or GetMascaraVolumen would go out of range.
                    Ok=pMascaras.InitDelta(
                    	m_pEscenario.m_paVolumenesEscenario[uCurrVol],
                    	nMascs,
                    	(int)nCamara);

                    if(pVersionInfo.bMascarasGraficasDelta)
                    {
                        for(uint j=0; j<nMascs; j++)
                        {
                            Ok=((CMascaraGraficaDelta)pMascaras.GetMascara(j)).
                                InitConMemoria(m_paCamInfo[nCamara].paLinksMascara[i+j].rectMapa, null);

                            // Packed entry: the volume-mask index goes in the high 16 bits and the
                            // link index within the run in the low 16. For example, run 2 and link
                            // 3 give 0x00020003.
                            auTablaConversionLinks[i+j]=
        						(nMascVolumen<<16)|			// Id de la máscara de volumen
		    					(j&0xffff);					// Id del link en la máscara de volumen
                        }
                    }
                    else
                    {
            			// One RLE mask is reused for each link in the run, compressed into the
            			// delta mask, then re-initialised for the next link.
            			CMascaraGraficaRLE  pMascRLE=new CMascaraGraficaRLE();
						
                        for(uint j=0;j<nMascs;j++)
                        {
			                Ok=pMascRLE.Init(m_paCamInfo[nCamara].paLinksMascara[i+j].rectMapa);
                            if(Ok==0)
                            {
                                auTablaConversionLinks[i+j]=
            						(nMascVolumen<<16)|			// Id de la máscara de volumen
            						(j&0xffff);					// Id del link en la máscara de volumen

                                ((CMascaraGraficaDelta)pMascaras.GetMascara(j)).Comprime(pMascRLE);
                            }
                        }
                    }
                
                    // The mask bounding rectangle is recomputed once the whole run is initialised.
                    pMascaras.RecalcRectMapa((int)nCamara);
                    
                    i+=nMascs;

                    nMascs=0;
                    nMascVolumen++;

                    // Every loaded mask group is also added to a global list; unloading does not
                    // remove it from there.
                    OriginalGame.mascaraVolumenCamara.Add(pMascaras);
                } // for(i<nLinks)
            }

            // The raw mask buffer is kept only for delta masks; for RLE-built masks the data has
            // already been compressed, so the buffer is released.
            if(!pVersionInfo.bMascarasGraficasDelta)
			{
				//Guarrada: Para cambiar el buffer de datos cuando no me hace falta con el delta
				pCamara.SetDatosMascaras(null);
			}

            // Liberar la tabla de conversion
            if(bLiberarTablaDeConversion)
            {
                auTablaConversionLinks=null;
            }


			// The loaded flag is set even if a mask step failed; Ok carries that failure back to
			// the caller.
			m_paCamInfo[nCamara].bIsLoadedMasksVol=true;
			pCamara.MarkMasksLoaded(true);
        }

        return Ok;
    }


    //---------------------------------------------------------------------
    // DescargaMascarasVolumenCamara: Descarga las máscaras de volumen 
    //  pertenecientes a esa cámara
    //---------------------------------------------------------------------
    public void DescargaMascarasVolumenCamara(UInt32 nCamara)
    {
        // Does nothing if the masks are not loaded, so repeated calls are harmless.
        if(m_paCamInfo[nCamara].bIsLoadedMasksVol==true)
        {
            // Datos de las máscaras
            CCamaraEscenarioVisual			pCamara=m_pEscenario.m_paCamaras[nCamara];

            // Liberar la matriz de máscaras y los bitmaps comprimidos
            pCamara.LiberaMascarasVolumen();

			pCamara.MarkMasksLoaded(false);
            m_paCamInfo[nCamara].bIsLoadedMasksVol=false;
        }
    }


    //---------------------------------------------------------------------
    // CargaMascarasAgua: Carga las máscaras de agua de la cámara
    //---------------------------------------------------------------------
    public int CargaMascarasAgua(UInt32 nCamara)
    {
        // Water masks are not loaded: this always reports success with no effect.
        return 0;
    }


    //---------------------------------------------------------------------
    // DescargaMascarasAgua: Descarga las máscaras de agua
    //  pertenecientes a esa cámara
    //---------------------------------------------------------------------
    public void DescargaMascarasAgua(UInt32 nCamara)
    {
    }

	//---------------------------------------------------------------------
	// SetSustitucion
	//---------------------------------------------------------------------
	public void SetSustitucion(bool bSustitucion)
	{
		// Stored but not read anywhere else in this class.
		m_bSustitucion=bSustitucion;
	}


	//---------------------------------------------------------------------
	// IsNewVer
	//---------------------------------------------------------------------
	private bool IsNewVer()	{ return ((m_flags & F_VER_NEW)!=0); }
	
// ---------------------------------------------------------------//
// ---------------------------------------------------------------//
//  Atributos                                                     //
// ---------------------------------------------------------------//
// ---------------------------------------------------------------//
	
	
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------
	// Definción de las versiones del fichero
	// NUEVA VERSIÓN: Introducir los cambios de la versión y añadir una entrada
	// en el array de versiones soportadas 
	//---------------------------------------------------------------------
	//	* byte flags
	//	[bit0-15] -> Tamaño de la cabecera del fichero PP2
	//	[bit16-31] -> Version del fichero PP2
	//
	// 	* Version PWEK 	1.0
	// 		+ Versión del fichero: 1.0
	// 		+ Añade el campo nombre
	//  	+ Añade el campo iOffsetFondos
	//  	+ Añade los campos nMasksBitmaps y nMaskPolis
	//
	// 	* Version PWEK 	1.1
	// 		+ Versión del fichero: 1.1
	// 		+ Se elimina siOffset a los bitmaps de las máscaras
	// 		+ Se elimina el campo uWidth de volumen
	//
	// 	* Version de POG 	1.0 
	// 		+ Versión del fichero: 1.0 
	// 		+ Elimina del campo nombre
	// 		+ El campo de fondos está vacío
	//===========================================================================
	private static TVersionEscenarioVisualLoader[] s_aVersionesSoportadas=
	                                               new TVersionEscenarioVisualLoader[]{ new TVersionEscenarioVisualLoader(){
	                                                       // The versions are matched by exact value of the
	                                                       // first uint in the file. To support a new format,
	                                                       // add an entry here.
	                                                       uVersion=0,
	                                                       bLoadNombre=false,
	                                                       bLoadFondos=true,
	                                                       bLoadMascarasAgua=false,
		                                                   bMascarasGraficasDelta=false,
		                                                   bBoolZenital=false,
		                                                   bLoadMascarasAguaSustitucion=false
	                                                   }, 
	                                               new TVersionEscenarioVisualLoader(){
   	                                                   uVersion=1,
	                                                   bLoadNombre=true,
	                                                   bLoadFondos=false,
	                                                   bLoadMascarasAgua=true,
		                                               bMascarasGraficasDelta=false,
		                                               bBoolZenital=false,
		                                               bLoadMascarasAguaSustitucion=false
                                                   },
                                                   new TVersionEscenarioVisualLoader()				{
   	                                                   uVersion=2,
	                                                   bLoadNombre=true,
	                                                   bLoadFondos=false,
	                                                   bLoadMascarasAgua=true,
		                                               bMascarasGraficasDelta=true,
		                                               bBoolZenital=true,
		                                               bLoadMascarasAguaSustitucion=false
                                                    },
                                                   new TVersionEscenarioVisualLoader()				{
   	                                                   uVersion=3,
	                                                   bLoadNombre=true,
	                                                   bLoadFondos=false,
	                                                   bLoadMascarasAgua=true,
		                                               bMascarasGraficasDelta=true,
		                                               bBoolZenital=true,
		                                               bLoadMascarasAguaSustitucion=true
                                                    }};
    //---------------------------------------------------------------------
}
