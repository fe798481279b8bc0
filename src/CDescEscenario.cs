/*
 * Describes one game scenario. Load reads its settings from a CMsb key tree into fields and
 * tables, creates the CEscenarioMundoVisual (m_pEmv) that draws it, and feeds sector currents,
 * friction lines and map destructions into the shared world map. A 2D scenario is drawn in full at
 * load; a 3D one gets only a background, and CargaDatosGraficos loads its geometry later. Callers
 * run Init (reset to defaults and mark ready), then Load, then PostInit, which resolves resonant
 * scenario names and starts the weather manager; End releases the state again. The other methods
 * answer queries from this state, keep 64-bit block masks and pending queues for the 3D
 * background, and map positions onto an exterior 2D map. Serialise stores the same state through
 * ISavRW in a fixed order, and on read MiSav rebuilds the visual object and reapplies currents,
 * destructions, footprints and colour substitutions.
 */
using System;
using System.Globalization;
using System.Text;
using Unity.Mathematics;
using UnityEngine;
using Math = System.Math;
using uint16 = System.UInt16;
using int32 = System.Int32;
using uint32 = System.UInt32;
using uint64 = System.UInt64;
using uint8 = System.Byte;

/// <summary>
/// Every Serialise here, including those of the nested types, makes one ISavRW call per field in a
/// fixed order, and the same code runs for writing and for reading. That call order is therefore
/// the stored layout. Adding, removing or reordering a call changes the format and must be the same
/// in both directions, or every later field is read from the wrong place.
/// </summary>
public class CDescEscenario : ISavRWSerialise
{
    /// <summary>
    /// Chosen in Load from the TIPO key ("2D" or "3D"). It decides whether Load and MiSav call
    /// m_pEmv.Init or InitFondo3d. The block methods and the graphics load and unload methods act
    /// only for TIPO3D.
    /// </summary>
    public enum TTipo
    {
        TIPO2D = 0,
        TIPO3D
    }

    /// <summary>
    /// Set from the LIMITE3D key: "CASA" gives CASA_3D and "NINGUNO" gives NINGUNO_3D. Any other
    /// text keeps the CASA_3D default written by BorraVars.
    /// </summary>
    public enum TTipoLimite3D
    {
        NINGUNO_3D = 0,
        CASA_3D
    }

    /// <summary>
    /// Selects how GetZSuperficie(TSector, TVector3) works. NONE returns the constant 100000000,
    /// ABSOLUTO returns m_fZSuperficie, and REL_SECTOR adds m_fZSuperficie to the sector height at
    /// the position. The value is kept in m_iTipoLimiteSuperior as an int.
    /// </summary>
    public enum TTipoLimiteSuperior
    {
        LIMSUP_NONE = 0,
        LIMSUP_ABSOLUTO,
        LIMSUP_REL_SECTOR
    }

    /// <summary>
    /// One map destruction that is switched on, kept in m_DestruccionesMapa by
    /// ActivaDestruccionMapa. After a read, MiSav turns each stored id back on in the new
    /// destruction manager.
    /// </summary>
    public class TDestruccionMapa : ISavRWSerialise
    {
        /// <summary>
        /// Id that the destruction manager's GetId returned for a destruction name. uint.MaxValue
        /// is never stored, because ActivaDestruccionMapa rejects it.
        /// </summary>
        public uint uidDestruccion; 


        public int Serialise(ISavRW _pRW)
        {
            uidDestruccion = _pRW.savType(uidDestruccion);
            return 0;
        }
    }

    /// <summary>
    /// Outline polygon tied to one camera view. Load fills the array from CONTORNOS, and
    /// GetContorno looks a polygon up by its view.
    /// </summary>
    public class TContorno : ISavRWSerialise {

        /// <summary>
        /// View number compared with the camera index in GetContorno.
        /// </summary>
        public uint uiVista;
        /// <summary>
        /// Load builds this only when the entry has a POLY key, so it can be null after Load.
        /// </summary>
        public CPolygon2Concavo pContorno;


        //-------------------------------------------------------------

        public int MiSav(ISavRW _pRW)
        {
            // Writing stores the vertex count and then each vertex. Reading reads the count,
            // builds a new CPolygon2Concavo of that size and fills it in the same order. pContorno
            // must be set when writing, because its vertex count is read from it directly.
            if (_pRW.IsWriting())
            {
                // The loop bound is the value returned by the same call that stores the count, so
                // writer and reader use the same number of vertices.
                uint32 uiCantidadVertex = _pRW.savType(pContorno.GetNVertices());
                for (uint32 i = 0; i < uiCantidadVertex; i++)
                    _pRW.savType(pContorno.GetVertex(i));
            }
            else
            {
                // On reading, the argument only selects the uint overload; the count used below is
                // the value read from the stream.
                uint32 uiCantidadVertex = _pRW.savType((uint)0);
                // A fresh polygon replaces whatever pContorno held before the read.
                pContorno = new CPolygon2Concavo();
                pContorno.Init(uiCantidadVertex);
                for (uint32 i = 0; i < uiCantidadVertex; i++)
                    pContorno.SetVertex(i, _pRW.savType(TVector2.Zero));
            }
            return 0;
        }

        //-------------------------------------------------------------
        public int Serialise(ISavRW _pRW)
        {
            // The view is stored first and the polygon second, the order MiSav here expects.
            uiVista = _pRW.savType(uiVista);

            MiSav(_pRW);

            return 0;
        }
    }
    //-----------------------------------------------------------------
    public class TSpeedAgua : ISavRWSerialise {
        /// <summary>
        /// One water speed for a named mesh in one view. Load builds these from SPEEDAGUA. Load and
        /// MiSav both forward each entry to m_pEmv.SetSpeedAgua, and MiSav does so again after
        /// every replayed YUV change.
        /// </summary>
        public uint uiVista;
        public string sMalla;
        public TVector2 vSpeed;


        //-------------------------------------
        public int Serialise(ISavRW _pRW)
        {
            // The stored order is name, view, speed, which differs from the order the fields are
            // declared in. The layout follows these calls, not the declarations.
            sMalla = _pRW.savStandardSerialise(sMalla);
            uiVista = _pRW.savType(uiVista);
            vSpeed = _pRW.savType(vSpeed);

            return 0;
        }
    }
    //-----------------------------------------------------------------
    public class TInfoAnguloCamaras : ISavRWSerialise {
        /// <summary>
        /// Horizontal camera angle. Entry 0 gives GetAnguloCamaraDefecto.
        /// </summary>
        public float fAngulo;
        /// <summary>
        /// Taken from INCLINACION (default 40) for CAMARAS entries, or from each entry's second
        /// value under CAMARASINC.
        /// </summary>
        public float fInclinacion;

        //-------------------------------------
        public int Serialise(ISavRW _pRW)
        {
            fAngulo = _pRW.savType(fAngulo);
            fInclinacion = _pRW.savType(fInclinacion);
            return 0;
        }
    }
    //-----------------------------------------------------------------
    public class TInfoDestinoBuceo : ISavRWSerialise {
        /// <summary>
        /// Zone index in this scenario's map, found by GetIndiceZona from the entry's ZONA name.
        /// The result is stored as returned, whatever GetIndiceZona gives for that name.
        /// </summary>
        public int iZona;
        /// <summary>
        /// Load always sets this to its own iIndice, the scenario being loaded.
        /// </summary>
        public int iEscenarioZona;
        /// <summary>
        /// Scenario id looked up by the scenario manager from the DESTINO name.
        /// </summary>
        public int iEscenarioDestino;


        //-------------------------------------
        public int Serialise(ISavRW _pRW)
        {
            // The stored order is scenario zone, destination, zone; this differs from the
            // declaration order, and reading depends on this exact sequence.
            iEscenarioZona = _pRW.savType(iEscenarioZona);
            iEscenarioDestino = _pRW.savType(iEscenarioDestino);
            iZona = _pRW.savType(iZona);
            return 0;
        }
    }

    /// <summary>
    /// Camera preset for one zone, built from ZONAS_CAMARA_AUTOMATICA. CalcInfoCamaraAutomatica
    /// copies out the first preset whose zone contains a given sector.
    /// </summary>
    public class TInfoCamaraAutomatica : ISavRWSerialise {
        public enum TTipo
        {
            FIJA = 0,
            TRAVELLING
        }
        /// <summary>
        /// -1 when the entry has no ZONA or GetIndiceZona returned -1 for it.
        /// CalcInfoCamaraAutomatica skips such entries, and Load leaves their other fields unset.
        /// </summary>
        public int iZona;
        public int iEscenarioZona;
        public TTipo Tipo;
        public float fGiroPreferente;
        public float fInclinacionPreferente;
        public float fZoomPreferente;
        /// <summary>
        /// Read from POS only for FIJA presets. TRAVELLING presets keep the zero vector.
        /// </summary>
        public TVector3 posPreferente;
        /// <summary>
        /// Load always sets this to 1.
        /// </summary>
        public float fEscalaAngulo;


        //-------------------------------------
        public int Serialise(ISavRW _pRW)
        {
            iZona = _pRW.savType(iZona);
            iEscenarioZona = _pRW.savType(iEscenarioZona);
            // The type is stored as a single byte, so its values must fit in 0-255.
            Tipo = (TTipo)_pRW.savType((byte)Tipo);
            fGiroPreferente = _pRW.savType(fGiroPreferente);
            fInclinacionPreferente = _pRW.savType(fInclinacionPreferente);
            fZoomPreferente = _pRW.savType(fZoomPreferente);
            posPreferente = _pRW.savType(posPreferente);
            fEscalaAngulo = _pRW.savType(fEscalaAngulo);
            return 0;
        }
    }


    /// <summary>
    /// Extra scenario linked to this one, built by Init_EscenarioAdicional from one ADICIONALES
    /// entry.
    /// </summary>
    public class TDatosEscenarioAdicional: ISavRWSerialise {
        /// <summary>
        /// Scenario id looked up from the ESCENARIO name. BorraVars sets -1 to mark the record
        /// unused.
        /// </summary>
        public int iNumEscenario;
        public TInfoEscenarioAdicional pInfo;


        //-------------------------------------------------------------
        public int Serialise(ISavRW _pRW)
        {
            iNumEscenario = _pRW.savType(iNumEscenario);
            // The info object is stored after the id through savSerialiseInstance.
            _pRW.savSerialiseInstance(ref pInfo);

            return 0;
        }

        public void BorraVars()
        {
            iNumEscenario = -1;
            pInfo = null;
        }
    }

    /// <summary>
    /// Runtime state of the scenario: an unload countdown, a counter kept by IncBichosFijaEsc and
    /// DecBichosFijaEsc, painting flags, whether graphics are loaded, whether the scenario may be
    /// unloaded, and a bitmask of cameras being painted. The outer Serialise calls this class's
    /// Serialise directly.
    /// </summary>
    public class TDatosDinamicos {
        /// <summary>
        /// AvanzaTiempoParaDescarga decrements this down to 0, and ResetTicksParaDescarga sets it.
        /// </summary>
        public int iTicksParaDescarga;
        public int iCantBichosFijaEsc;
        public bool bPintadoDuranteEsteTick;
        public bool bPintandose;
        public bool bDatosGraficosEnMemoria;
        public bool bEsDescargable;
        /// <summary>
        /// Bit n set means camera n is painting; see SetCamaraPintandose.
        /// </summary>
        public uint uCamarasPintandose;


        public void BorraVars()
        {
            iTicksParaDescarga = 0;
            bPintadoDuranteEsteTick = false;
            bDatosGraficosEnMemoria = false;
            bEsDescargable = false;
            bPintandose = false;
            iCantBichosFijaEsc = 0;
            uCamarasPintandose = 0;
        }

        public int Serialise(ISavRW _pRW)
        {
            iTicksParaDescarga = _pRW.savType(iTicksParaDescarga);
            iCantBichosFijaEsc = _pRW.savType(iCantBichosFijaEsc);
            bPintadoDuranteEsteTick = _pRW.savType(bPintadoDuranteEsteTick);
            bPintandose = _pRW.savType(bPintandose);
            bDatosGraficosEnMemoria = _pRW.savType(bDatosGraficosEnMemoria);
            bEsDescargable = _pRW.savType(bEsDescargable);
            uCamarasPintandose = _pRW.savType(uCamarasPintandose);
            return 0;
        }
    }

    /// <summary>
    /// Scenario that also receives the logical sounds made in this one; see NotificaSonidoLogico.
    /// </summary>
    public class TEscenarioResonante : ISavRWSerialise {
        /// <summary>
        /// -1 after Load, until PostInit resolves it from pszName.
        /// </summary>
        public int iID;
        /// <summary>
        /// Needed only between Load and PostInit. PostInit and a read both set it to null.
        /// </summary>
        public string pszName;


        //-----------------------------------
        public int Serialise(ISavRW _pRW)
        {
            // Only the id is stored, so after a read the name is gone and the id must already have
            // been resolved before saving.
            iID = _pRW.savType(iID);
            return 0;
        }
    }
    /// <summary>
    /// One navigable river as an open polyline. GetClosestRiverPoint measures against each segment
    /// between consecutive points.
    /// </summary>
    public class TRiverLine : ISavRWSerialise {

        /// <summary>
        /// Loops use this count rather than the array length. When the POINTS list is empty the
        /// count stays 0 and apPoints is never allocated.
        /// </summary>
        public uint uNumPoints;
        public TVector3[] apPoints;


        //-----------------------------------
        public int Serialise(ISavRW _pRW)
        {
            uNumPoints = _pRW.savType(uNumPoints);
            // The array is stored after the count and independently of it.
            apPoints = _pRW.savStandardSerialise(apPoints);
            return 0;
        }
    }
    /// <summary>
    /// Pivot rule for the 3D camera. TCtrlLimites3d holds it, and the outer class reads it through
    /// the GetTipoPivotado3d family of getters.
    /// </summary>
    public class TPivotado3d : ISavRWSerialise {
        public enum TTipoPivotado3d
        {
            TPV3D_NULO = 0,
            TPV3D_TIENDE_A_POSGIRO,
            TPV3D_LIMITE_CIRCULAR,
            TPV3D_POLILINEA
        }
        /// <summary>
        /// Points of a POLILINEA pivot; uCantPuntos is the number to use.
        /// </summary>
        public struct _pretendUnionPoli
        {
            public TVector3[] paPuntos;
            public uint uCantPuntos;
        };

        /// <summary>
        /// Parameters for each pivot type. In C# these are separate fields, not shared storage.
        /// Init_ControladorLimites_Pivotado3d fills only the one that matches TipoPivotado, and
        /// Serialise stores only that one.
        /// </summary>
        public struct _pretendUnion
        {
            public float fRadio_LimiteCircular;
            public float fZoomNoScroll_TiendeAPosGiro;
            public _pretendUnionPoli poli;
        };
        /// <summary>
        /// TPV3D_NULO until the pivot is configured.
        /// </summary>
        public TTipoPivotado3d TipoPivotado;
        public _pretendUnion u;
        //-----------------------------------
        public TPivotado3d()
        {
            TipoPivotado = TTipoPivotado3d.TPV3D_NULO;
        }
        public int Serialise(ISavRW _pRW)
        {
            // The type byte comes first. The switch then stores only that type's parameter, and
            // nothing for NULO, so a reader must get the type before its data.
            TipoPivotado = (TTipoPivotado3d)_pRW.savType((uint8)TipoPivotado);
            switch (TipoPivotado)
            {
                case TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
                    u.fZoomNoScroll_TiendeAPosGiro = _pRW.savType(u.fZoomNoScroll_TiendeAPosGiro);
                    break;
                case TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR:
                    u.fRadio_LimiteCircular = _pRW.savType(u.fRadio_LimiteCircular);
                    break;
                case TTipoPivotado3d.TPV3D_POLILINEA:
                    u.poli.uCantPuntos = _pRW.savType(u.poli.uCantPuntos);
                    // The count and the array are stored separately; the getters hand out the
                    // count, so the two must agree.
                    u.poli.paPuntos = _pRW.savStandardSerialise(u.poli.paPuntos);
                    break;
            }
            return 0;
        }
    }

    public class TCaja3d : ISavRWSerialise {
        /// <summary>
        /// Always eight corners. Serialise replaces the whole array.
        /// </summary>
        public TVector3[] avVertex = new TVector3[8];

        public void ConfiguraConDosVertex(TVector3 _vParam0, TVector3 _vParam1)
        {
            // Builds all eight corners from two opposite corners. The point with the larger z
            // becomes vP0; corners 0-3 take vP0.z and corners 4-7 take vP1.z, with x and y mixed
            // from both points. Example: (0,0,10) and (5,8,2) give (0,0,10), (0,8,10), (5,8,10),
            // (5,0,10), (0,0,2), (0,8,2), (5,8,2), (5,0,2). The x and y values are not sorted, so
            // the corner positions follow the points as given.
            TVector3 vP0, vP1;
            vP0 = default(TVector3);
            vP1 = default(TVector3);
            // When both z values are equal, the else branch makes the second argument vP0.
            if (_vParam0.z > _vParam1.z)
            {
                vP0 = _vParam0;
                vP1 = _vParam1;
            }
            else
            {
                vP0 = _vParam1;
                vP1 = _vParam0;
            }
            avVertex[0] = vP0;
            avVertex[1].x = vP0.x;
            avVertex[1].y = vP1.y;
            avVertex[1].z = vP0.z;

            avVertex[2].x = vP1.x;
            avVertex[2].y = vP1.y;
            avVertex[2].z = vP0.z;

            avVertex[3].x = vP1.x;
            avVertex[3].y = vP0.y;
            avVertex[3].z = vP0.z;

            avVertex[4].x = vP0.x;
            avVertex[4].y = vP0.y;
            avVertex[4].z = vP1.z;

            avVertex[5].x = vP0.x;
            avVertex[5].y = vP1.y;
            avVertex[5].z = vP1.z;

            avVertex[6] = vP1;

            avVertex[7].x = vP1.x;
            avVertex[7].y = vP0.y;
            avVertex[7].z = vP1.z;
        }

        public int Serialise(ISavRW _pRW)
        {
            avVertex = _pRW.savStandardSerialise(avVertex);
            return 0;
        }
    }

    /// <summary>
    /// Camera limits of a 3D scenario. A null member means that part is not configured, and the
    /// outer class's getters check for null before using it.
    /// </summary>
    public class TCtrlLimites3d : ISavRWSerialise {
        public TCaja3d pCajaLimite3d;
        public TCaja3d pCajaZoomMaximo3d;
        public TPivotado3d pPivotado3d;
        /// <summary>
        /// Read from USA_STANDARD. It lets Init_ControladorLimites succeed without PIVOTADO3D or
        /// CAJA_LIMITE_3D.
        /// </summary>
        public bool bUsaCfgStandard;


        public TCtrlLimites3d()
        {
            pCajaLimite3d = null;
            pCajaZoomMaximo3d = null;
            pPivotado3d = null;
            bUsaCfgStandard = false;
        }

        public int Serialise(ISavRW _pRW)
        {
            // The flag comes first, then the two boxes and the pivot, each through
            // savSerialiseInstance.
            bUsaCfgStandard = _pRW.savType(bUsaCfgStandard);
            _pRW.savSerialiseInstance(ref pCajaLimite3d);
            _pRW.savSerialiseInstance(ref pCajaZoomMaximo3d);
            _pRW.savSerialiseInstance(ref pPivotado3d);
            return 0;
        }
    }

    /// <summary>
    /// Maps positions in this scenario onto an exterior 2D map, configured from the CORRESPONDENCIA
    /// key by CargarCorrespondenciaPosicionEnEscenario2D.
    /// </summary>
    public class TCorrespondenciaExterior
    {
        /// <summary>
        /// Zonal mapping data: two opposite interior corners, the exterior size of that zone, its
        /// rotation as a direction vector, and the exterior anchor point.
        /// CalcularCorrespondenciaZonal combines them.
        /// </summary>
        public struct _PretendUnionZona
        {
            public TVector3 PuntoCeroInterior;
            public TVector3 PuntoUnoInterior;
            public TVector3 VectorDireccion;
            public TVector3 VectorDimension;
            public TVector3 PuntoExterior;
        };

        public struct _PretendUnion
        {
            public TVector3 Punto;
            public _PretendUnionZona Zona;
        };

        /// <summary>
        /// Holds one of the CORRESPONDENCIA_* constants.
        /// </summary>
        public uint TipoCorrespondencia;
        public _PretendUnion Posicion;

        public int Serialise(ISavRW _pRW)
        {
            // Every position field is stored whatever the type, so the layout does not depend on
            // TipoCorrespondencia.
            TipoCorrespondencia = _pRW.savType(TipoCorrespondencia);
            Posicion.Punto = _pRW.savType(Posicion.Punto);
            Posicion.Zona.PuntoCeroInterior = _pRW.savType(Posicion.Zona.PuntoCeroInterior);
            Posicion.Zona.PuntoUnoInterior = _pRW.savType(Posicion.Zona.PuntoUnoInterior);
            Posicion.Zona.VectorDireccion = _pRW.savType(Posicion.Zona.VectorDireccion);
            Posicion.Zona.VectorDimension = _pRW.savType(Posicion.Zona.VectorDimension);
            Posicion.Zona.PuntoExterior = _pRW.savType(Posicion.Zona.PuntoExterior);
            return 0;
        }
    }
    //-------------------------------------------------------------------------
    //-----------------            ATRIBUTOS            -----------------------
    //-------------------------------------------------------------------------
    public const int LUZAMBIENTE_DIA = 0;
    /// <summary>
    /// Ambient light modes kept in m_iLuzAmbiente. Load picks a non-day mode only when the scenario
    /// asks for it and the scenario manager reports that same mode as supported; otherwise the mode
    /// is DIA (0).
    /// </summary>
    public const int LUZAMBIENTE_NOCHE = 1;
    public const int LUZAMBIENTE_VIRADO = 2;
    public const int LUZAMBIENTE_COLORIZE = 3;

    /// <summary>
    /// Values of TipoCorrespondencia. NULA means there is no exterior mapping and makes
    /// TieneCorrespondenciaEnMapa2D false.
    /// </summary>
    private const uint CORRESPONDENCIA_NULA = 0;
    private const uint CORRESPONDENCIA_PUNTUAL = 1;
    private const uint CORRESPONDENCIA_ZONAL = 2;
    private const uint CORRESPONDENCIA_SINCRONA = 3;

    /// <summary>
    /// Scenario index passed to Load as iIndice. It is also used to find the sector map for
    /// friction lines, footprints and saved currents.
    /// </summary>
    uint m_uEscenario;
    /// <summary>
    /// 0xFFFFFFFF when no ESCENARIO_PADRE_VISUALIZABLE is given; GetTieneEscenarioPadre tests for
    /// that value.
    /// </summary>
    uint m_uEscenarioPadre;
    string m_szMusica;
    bool m_bTieneColorAlemanCerca;
    bool m_bTieneColorAlemanLejos;
    bool m_bTieneColorAlemanRangoFoco;
    bool m_bTieneColorAliadoCerca;
    bool m_bTieneColorAliadoLejos;
    bool m_bTieneColorAliadoRangoFoco;
    /// <summary>
    /// Two RGB triples. BorraVars sets (0,128,128) and (0,0,0), and COLORBUBBLES replaces all six.
    /// </summary>
    uint8 m_ucBubblesColorR1;
    uint8 m_ucBubblesColorG1;
    uint8 m_ucBubblesColorB1;
    uint8 m_ucBubblesColorR2;
    uint8 m_ucBubblesColorG2;
    uint8 m_ucBubblesColorB2;
    /// <summary>
    /// Also makes IsUnderwater return true.
    /// </summary>
    bool m_bDeformableAgua;

    /// <summary>
    /// Visual object that Load builds and MiSav rebuilds on read. BorraVars and LiberaVars set it
    /// to null.
    /// </summary>
    CEscenarioMundoVisual m_pEmv;
    TTipo m_Tipo;
    string m_pacNombre;
    /// <summary>
    /// Full path (directory plus file name), or empty when no water file is configured.
    /// </summary>
    string m_pszFileAgua;
    string m_pszPaletaNocheAgua;
    string m_pszFileSuperBitmaps;
    string m_pacDirectorio;
    string m_pacFichero;
    bool m_bOk;
    /// <summary>
    /// -1 when no dive destination is configured.
    /// </summary>
    int32 m_iDestinoBuceo;
    int32 m_iDestinoSalidaBuceo;
    float m_fZSuperficie;
    float m_fZoomBase;
    /// <summary>
    /// Each table below has its own count field. Loops use the count rather than the array length,
    /// so both must change together.
    /// </summary>
    TSpeedAgua[] m_paSpeedAgua;
    int32 m_iNumSpeedAgua;
    /// <summary>
    /// Friction lines. Load registers them in the sector map's hash, and MiSav registers them again
    /// after a read.
    /// </summary>
    CLineaRoce[] m_paLineasRoce;
    int32 m_iNumLineasRoce;
    int32 m_iNumContornos;
    TContorno[] m_paContornos;
    int32 m_iCamaraDefecto;
    bool m_bSonidoPasosAmplio;
    /// <summary>
    /// From XYZDEFECTO; the zero vector when the key is absent.
    /// </summary>
    TVector3 m_vPosDefecto;
    TVector3 m_vPosGiro; ///< Si no es float.MaxValue guarda la posicion de giro en el escenario
    /// <summary>
    /// Creature lists changed by the Inserta and Saca methods, saved as pointer lists and emptied
    /// by LiberaVars.
    /// </summary>
    CLinkedListPtr<CBicho> m_ListaVentanas = new CLinkedListPtr<CBicho>();
    CLinkedListPtr<CBicho> m_ListaVallas = new CLinkedListPtr<CBicho>();
    CLinkedListPtr<CBicho> m_ListaPuertas = new CLinkedListPtr<CBicho>();
    /// <summary>
    /// Valid indices are 0-3 only. Load sets the heights, defaulting to 5000, 6000, 7000 and 8000.
    /// BorraVars sets the factors to 1, 1.25, 1.5 and 1.75, and they are never read from the key
    /// tree.
    /// </summary>
    float[] m_TablaAlturasVisionDummysVentana = new float[4];
    float[] m_TablaFactoresVisionDummysVentana = new float[4];
    TTipoLimite3D m_TipoLimite3D;
    TInfoDestinoBuceo[] m_pTablaDestinoBuceo;
    int32 m_iNumDestinoBuceo;
    TInfoCamaraAutomatica[] m_paTablaCamaraAutomatica;
    int32 m_nNumCamarasAutomaticas;
    TInfoAnguloCamaras[] m_pTablaAnguloCamaras;
    int32 m_iNumAnguloCamaras;
    /// <summary>
    /// Shadow colour from COLORSOMBRA, and the alternative one from COLORSOMBRAALTERNATIVO; all
    /// channels default to zero.
    /// </summary>
    uint8 m_uSombraR;
    uint8 m_uSombraG;
    uint8 m_uSombraB;
    uint8 m_uSombraRAlternativo;
    uint8 m_uSombraGAlternativo;
    uint8 m_uSombraBAlternativo;
    float m_fAnguloSombra;
    float m_fElongSombra;
    /// <summary>
    /// At most 2, the size of m_paZonasSombraAlternativa. Unused slots hold -1.
    /// </summary>
    uint m_uNumZonasDeSombraAlternativa;
    int[] m_paZonasSombraAlternativa = new int[2];
    int m_iLuzAmbiente;
    bool m_bParedesSolidasFinalMundo;
    bool m_bParedesSolidasGolpeables;
    bool m_bEsFrio;
    bool m_bNevando;
    bool m_bLloviendo;
    /// <summary>
    /// uint.MaxValue means unset; PostInit passes any other value to the weather manager.
    /// </summary>
    uint m_uPrimerTickLluvia;
    bool m_bGestorMeteorologicoDuranteBriefing;
    /// <summary>
    /// Created in PostInit when it is raining or snowing, or restored by MiSav on read.
    /// </summary>
    CGestorMeteorologico m_pGestorMeteorologico;
    /// <summary>
    /// Destructions that are switched on. The iterator below is shared by ActivaDestruccionMapa,
    /// LiberaVars and MiSav. Each of them sets it, walks the list and ends it, so none of them may
    /// run inside another.
    /// </summary>
    CLinkedListPtr<TDestruccionMapa> m_DestruccionesMapa = new CLinkedListPtr<TDestruccionMapa>();
    CLinkedListPtrIterator<TDestruccionMapa> m_TDestruccionMapa_Iter = new CLinkedListPtrIterator<TDestruccionMapa>();
    TDatosDinamicos m_DatosDinamicos = new TDatosDinamicos();
    TDatosEscenarioAdicional[] m_paEscenariosAdicionales;
    uint m_uCantEscenariosAdicionales;
    bool m_bSePuedeMirarConPrismaticos;
    bool m_bAplicarCurvaAmbienteAgua;
    uint m_uNumEscenariosResonantes;
    TEscenarioResonante[] m_pEscenariosResonantes;
    int32 m_iTipoLimiteSuperior;

    uint m_uRiverLinesCount;
    TRiverLine[] m_apRiverLines; // Conjuntos de líneas que describen los ríos navegables.

    /// <summary>
    /// Two 32-bit words that form a 64-block mask: block n uses word 1 when n &gt;= 32 and bit n
    /// &amp; 31. BorraVars sets every active bit and clears every no-z-buffer bit.
    /// </summary>
    uint[] m_aBloquesActivos = new uint[2];
    uint[] m_aBloquesNoZ = new uint[2]   { 0, 0 };
    /// <summary>
    /// Block names waiting until the 3D background reports IsOk; ActualizaBloquesPendientes drains
    /// them. Only the activate and deactivate queues are saved by MiSav.
    /// </summary>
    CLinkedListPtr<CToken> m_BloquesPendientesActivar = new CLinkedListPtr<CToken>();
    CLinkedListPtr<CToken> m_BloquesPendientesDesactivar = new CLinkedListPtr<CToken>();
    CLinkedListPtr<CToken> m_BloquesPendientesSinZBuffer = new CLinkedListPtr<CToken>();
    CLinkedListPtrIterator<CToken> m_CToken_Iter = new CLinkedListPtrIterator<CToken>();
    /// <summary>
    /// Set only for 3D scenarios whose Load reached that step without error; null otherwise.
    /// </summary>
    TCtrlLimites3d m_pCtrlLimites3d;

    /// <summary>
    /// Points of interest from PUNTOS_INTERESANTES; Load keeps only those for which a sector was
    /// found.
    /// </summary>
    CDynamicSet<TDescriptorPosicion> m_PuntosInteresantes = new CDynamicSet<TDescriptorPosicion>();

    public TCorrespondenciaExterior m_CorrespondenciaExterior = new TCorrespondenciaExterior();
    //-------------------------------------------------------------------------
    //----------------------            FLAGS            ----------------------
    //-------------------------------------------------------------------------
    uint m_uFlagsEscenario;

    /// <summary>
    /// Bits of m_uFlagsEscenario. Load sets FL_MIRAR_EN_SUBJETIVA for 3D scenarios unless
    /// NO_MIRAR_CON_CAMARA_SUBJETIVA is true.
    /// </summary>
    public enum TFlagsEscenario
    {
        FL_NONE = 0,
        FL_MIRAR_EN_SUBJETIVA = 1 << 0
    }
    //-------------------------------------------------------------------------
    //--------  VARIABLES PARA LOS PINTADOS DE LOS CAMBIOS YUV  ----------------
    //-------------------------------------------------------------------------
    uint m_uNumIDSCambiosYUVAgua;
    /// <summary>
    /// Ids listed under IDS_CAMBIOS_YUV_NO_AFECTAN_AGUA; m_uNumIDSCambiosYUVAgua holds how many
    /// there are.
    /// </summary>
    uint[] m_apIDSCambiosYUVAgua;
    /// <summary>
    /// YUV changes applied so far. At most 8 are kept, and they are replayed after a read.
    /// </summary>
    uint m_uNumCambiosYUVRealizados;
    uint[] m_apCambiosYUVRealizados = new uint[8];
    //***********************************************************************




    //-------------------------------------------------------------------------
    //-----------------            METODOS PUBLICOS            ----------------
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    public CDescEscenario()
    {
        // Nothing else is set here; the other fields hold type defaults until Init runs BorraVars.
        m_bOk = false;
    }

    //-------------------------------------------------------------------------
    public int32 Init(string pszNombre)
    {
        // iError is never changed in this method, so Init always ends with m_bOk true and returns
        // RET_OK. Load relies on this flag, so Init must run first.
        int32 iError = 0;

        // End releases only when the object is ready, so the first Init skips it, and a second
        // Init discards the earlier load first.
        End();

        BorraVars();

        // The name set here is later used by the current loaders to find the sector map by name.
        SetNombre(pszNombre);

        if (iError == Base.RET_OK) m_bOk = true;
        else LiberaVars();

        return m_bOk ? Base.RET_OK : Base.RET_FAIL;
    }
    //-------------------------------------------------------------------------
    public void PostInit()
    {
        // Turns each resonant scenario name stored by Load into a world scenario id, then drops
        // the name. Must run after Load has filled the names.
        for (uint i = 0; i < m_uNumEscenariosResonantes; ++i)
        {
            TEscenarioResonante pEscenarioResonante = m_pEscenariosResonantes[i];
            pEscenarioResonante.iID = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pEscenarioResonante.pszName);
            pEscenarioResonante.pszName = null;
        }

        //---------------------------
        //  INICIO INICIALIZACION METEOROLOGIA DEL ESCENARIO
        if (m_bLloviendo || m_bNevando)
        {
            // Rain takes priority: the state is 2 when raining, even if also snowing, and 1 when
            // only snowing.
            int32 iTipo = m_bLloviendo ? 2 : 1;
            m_pGestorMeteorologico = new CGestorMeteorologico();
            m_pGestorMeteorologico.Init((int32)m_uEscenario, m_bGestorMeteorologicoDuranteBriefing);
            m_pGestorMeteorologico.SetEstado(iTipo);
            // A first rain tick is passed on only when PRIMER_TICK_LLUVIA was given.
            if (m_uPrimerTickLluvia != uint.MaxValue)
                m_pGestorMeteorologico.SetPrimerTickLluvia(m_uPrimerTickLluvia);

            // With atmospheric effects turned off, the manager is still created and linked to
            // m_pEmv, only deactivated.
            if (!(Globals.g_pPreferencias.GetConEfectosAtmosfericos()))
                m_pGestorMeteorologico.Desactiva();

            // ponemos el puntero al gestor en el EMV
            m_pEmv.InitMeteorologia(m_pGestorMeteorologico);
        }
        //  FIN INICIALIZACION METEOROLOGIA DEL ESCENARIO
        //---------------------------

    }
    //-------------------------------------------------------------------------
    public int32 Load(CGestorEscenarios pGestorEscenarios, CMsb pMsbEscenario,
                     string pszDirectorio, int32 iIndice, CMsb _pDatosEspeciales)
    {
        // Reads most keys from pMsbEscenario, and a few (NOCTURNO, SUPERBITMAPS, the colour view
        // flags, ELONGSOMBRA, DESTROZOS_INICIALES) from _pDatosEspeciales. iError becomes RET_FAIL
        // when TIPO is missing or is not 2D or 3D, when m_pEmv fails to initialise, on an unknown
        // alternative shadow zone, or when a SPEEDAGUA or CONTORNOS entry lacks a required key.
        // Steps guarded by iError are then skipped. The surface height, friction lines,
        // correspondence and initial destructions still run.
        int32 iError = 0;

        // Without separate special data, those keys are read from the scenario tree itself.
        if (_pDatosEspeciales == null) _pDatosEspeciales = pMsbEscenario;

        // With no scenario tree nothing is loaded, and the result depends only on IsOk.
        if (pMsbEscenario != null)
        {
            m_uEscenario = (uint)iIndice;

            //  lectura del ZOOM_BASE
            {

                // ZOOM_BASE defaults to 1.
                CMsb pMsb = pMsbEscenario.FindKey("ZOOM_BASE");
                if (pMsb != null)
                    m_fZoomBase = pMsb.GetFloat();
                else
                    m_fZoomBase = 1.0f;

            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                // Each of the four window-dummy vision heights has its own default: 5000, 6000,
                // 7000 and 8000.
                CMsb pMsb =
                    pMsbEscenario.FindKey("ALTURA_VISION_DUMMYS_0");
                if (pMsb != null)
                    m_TablaAlturasVisionDummysVentana[0] = pMsb.GetFloat();
                else
                    m_TablaAlturasVisionDummysVentana[0] = 5000.0f;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("ALTURA_VISION_DUMMYS_1");
                if (pMsb != null)
                    m_TablaAlturasVisionDummysVentana[1] = pMsb.GetFloat();
                else
                    m_TablaAlturasVisionDummysVentana[1] = 6000.0f;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("ALTURA_VISION_DUMMYS_2");
                if (pMsb != null)
                    m_TablaAlturasVisionDummysVentana[2] = pMsb.GetFloat();
                else
                    m_TablaAlturasVisionDummysVentana[2] = 7000.0f;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("ALTURA_VISION_DUMMYS_3");
                if (pMsb != null)
                    m_TablaAlturasVisionDummysVentana[3] = pMsb.GetFloat();
                else
                    m_TablaAlturasVisionDummysVentana[3] = 8000.0f;
            }
            //-----------------------------------------
            bool bEsNocturno = false;
            bool bEsVirado = false;
            bool bEsColorize = false;
            if (iError == Base.RET_OK)
            {

                // NOCTURNO comes from the special data; VIRADO_SEPIA and COLORIZE below come from
                // the scenario tree.
                CMsb pMsb =
                    _pDatosEspeciales.FindKey("NOCTURNO");
                if (pMsb != null)
                    bEsNocturno = pMsb.GetBool();
                else
                    bEsNocturno = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("VIRADO_SEPIA");
                if (pMsb != null)
                    bEsVirado = pMsb.GetBool();
                else
                    bEsVirado = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("COLORIZE");
                if (pMsb != null)
                    bEsColorize = pMsb.GetBool();
                else
                    bEsColorize = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("FRIO");
                if (pMsb != null)
                    m_bEsFrio = pMsb.GetBool();
                else
                    m_bEsFrio = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("NEVANDO");
                if (pMsb != null)
                    m_bNevando = pMsb.GetBool();
                else
                    m_bNevando = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("LLOVIENDO");
                if (pMsb != null)
                    m_bLloviendo = pMsb.GetBool();
                else
                    m_bLloviendo = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("DEFORMABLE_AGUA");
                if (pMsb != null)
                    m_bDeformableAgua = pMsb.GetBool();
                else
                    m_bDeformableAgua = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("SEPUEDEMIRARCONPRISMATICOS");
                if (pMsb != null)
                    m_bSePuedeMirarConPrismaticos = pMsb.GetBool();
                else
                    m_bSePuedeMirarConPrismaticos = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("PAREDESSOLIDAS_FINALMUNDO");
                if (pMsb != null)
                    m_bParedesSolidasFinalMundo = pMsb.GetBool();
                else
                    m_bParedesSolidasFinalMundo = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                CMsb pMsb =
                    pMsbEscenario.FindKey("PAREDESSOLIDAS_GOLPEABLES");
                if (pMsb != null)
                    m_bParedesSolidasGolpeables = pMsb.GetBool();
                else
                    m_bParedesSolidasGolpeables = false;
            }

            //------------------------------------------------
            if (iError == Base.RET_OK)
            {
                CMsb pMsb = pMsbEscenario.FindKey("METEOROLOGIA_EN_BRIEFING");

                if (pMsb != null)
                    m_bGestorMeteorologicoDuranteBriefing = pMsb.GetBool();
                else
                    m_bGestorMeteorologicoDuranteBriefing = false;
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                // Read as an int and cast to uint. When the key is absent, uint.MaxValue marks it
                // as unset for PostInit.
                CMsb pMsb = pMsbEscenario.FindKey("PRIMER_TICK_LLUVIA");
                if (pMsb != null)
                    m_uPrimerTickLluvia = (uint)pMsb.GetInt();
                else
                    m_uPrimerTickLluvia = uint.MaxValue;
            }

            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                // Defaults to true here, although BorraVars sets it to false.
                CMsb pMsb = pMsbEscenario.FindKey("APLICAR_CURVA_AMBIENTE_AGUA");
                if (pMsb != null)
                    m_bAplicarCurvaAmbienteAgua = pMsb.GetBool();
                else
                    m_bAplicarCurvaAmbienteAgua = true;
            }

            // Obtenemos datos del escenario padre visualizable
            string szEscenarioPadre = "";
            if (iError == Base.RET_OK)
            {
                CMsb pMsb = pMsbEscenario.FindKey("ESCENARIO_PADRE_VISUALIZABLE");
                szEscenarioPadre = (pMsb != null) ? pMsb.GetStr() : "";
            }

            // A non-empty parent name becomes a world scenario id. An empty name gives 0xFFFFFFFF,
            // which GetTieneEscenarioPadre reads as no parent.
            m_uEscenarioPadre = (szEscenarioPadre.Length > 0) ? (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenarioPadre) : 0xFFFFFFFF;

            // Three passes, each later one overriding the earlier ones. For one supported mode,
            // the three compare it with different constants, so at most one can match. Example:
            // NOCTURNO and COLORIZE both true, with support for COLORIZE (3): the first pass gives
            // DIA, the second keeps it, and the third gives COLORIZE.
            m_iLuzAmbiente = (bEsNocturno && pGestorEscenarios.GetLuzAmbienteSoportada() == LUZAMBIENTE_NOCHE) ? LUZAMBIENTE_NOCHE : LUZAMBIENTE_DIA;
            m_iLuzAmbiente = (bEsVirado && pGestorEscenarios.GetLuzAmbienteSoportada() == LUZAMBIENTE_VIRADO) ? LUZAMBIENTE_VIRADO : m_iLuzAmbiente;
            m_iLuzAmbiente = (bEsColorize && pGestorEscenarios.GetLuzAmbienteSoportada() == LUZAMBIENTE_COLORIZE) ? LUZAMBIENTE_COLORIZE : m_iLuzAmbiente;

            //-----------------------------------------

            CMsb pMsbSuperficie;
            // ZSUPERFICIE sets an absolute limit. ZSUPERFICIESOBRESECTOR is added to the sector
            // height in GetZSuperficie. With neither key, the map's maximum z becomes the absolute
            // limit. This block runs whatever iError is.
            if ((pMsbSuperficie=pMsbEscenario.FindKey("ZSUPERFICIE"))!=null)
            {
                    //  lectura del ZSUPERFICIE
                    m_fZSuperficie = pMsbSuperficie.GetFloat();
                    m_iTipoLimiteSuperior = (int32)TTipoLimiteSuperior.LIMSUP_ABSOLUTO;
            }
            else if((pMsbSuperficie=pMsbEscenario.FindKey("ZSUPERFICIESOBRESECTOR"))!=null)
            {
                    //  lectura del ZSUPERFICIESOBRESECTOR
                    m_fZSuperficie = pMsbSuperficie.GetFloat();
                    m_iTipoLimiteSuperior =
                        (int32)TTipoLimiteSuperior.LIMSUP_REL_SECTOR;
            }
            else
            {
                // Poner valor por defecto
                m_fZSuperficie = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIndice).
                    GetMaxZ();
                m_iTipoLimiteSuperior = (int32)TTipoLimiteSuperior.LIMSUP_ABSOLUTO;
            }

            //-----------------------------------------
            m_pacDirectorio = pszDirectorio;
            //-----------------------------------------
            // Tenemos qué hacer de distinto si es 2D o 3D
            string pacTipo = "";
            // TIPO is required. Without it the load fails, and the type keeps its BorraVars value,
            // TIPO2D.
            if (iError == Base.RET_OK)
            {

                CMsb pMsb = pMsbEscenario.FindKey("TIPO");
                pacTipo = pMsb != null ? pMsb.GetStr() : "Desconocido";
                if (pMsb == null)
                {
                    iError = Base.RET_FAIL;
                }
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {

                if (Base.stricmp(pacTipo, "2D") == 0)
                {
                    m_Tipo = TTipo.TIPO2D;
                }
                else if (Base.stricmp(pacTipo, "3D") == 0)
                {
                    m_Tipo = TTipo.TIPO3D;
                    // 3D scenarios use the subjective camera unless NO_MIRAR_CON_CAMARA_SUBJETIVA
                    // is true.
                    m_uFlagsEscenario |= ((uint)TFlagsEscenario.FL_MIRAR_EN_SUBJETIVA);
                    CMsb pMsb =
                        pMsbEscenario.FindKey("NO_MIRAR_CON_CAMARA_SUBJETIVA");
                    if (pMsb != null && pMsb.GetBool())
                        m_uFlagsEscenario &= ~((uint)TFlagsEscenario.FL_MIRAR_EN_SUBJETIVA);
                }
                else
                {
                    // Any other TIPO text fails the load before m_pEmv is created, so the visual
                    // object stays null.
                    iError = Base.RET_FAIL;
                }
                if (iError == Base.RET_OK)
                {

                    // The visual object exists before the file names are chosen, because both
                    // branches below initialise it.
                    m_pEmv = new CEscenarioMundoVisual();
                    //---
                    string szF = "";
                    // Night graphics are chosen from the raw NOCTURNO key, not from the resolved
                    // light mode. A missing or empty FICHERO_NOCHE falls back to FICHERO.
                    if (bEsNocturno)
                    {
                        if (iError == Base.RET_OK)
                        {
                            CMsb pMsb =
                                pMsbEscenario.FindKey("FICHERO_NOCHE");
                            szF = pMsb != null ? pMsb.GetStr() : "";
                        }
                    }
                    if (szF.Length == 0 && iError == Base.RET_OK)
                    {
                        CMsb pMsb =
                            pMsbEscenario.FindKey("FICHERO");
                        szF = pMsb != null ? pMsb.GetStr() : "";
                    }

                    string pszFileAgua = "";
                    string pszPaletaNocheAgua = "";

                    // The water file uses the same fallback. The night water palette is stored
                    // only when NOCTURNO is set.
                    if (bEsNocturno)
                    {
                        if (iError == Base.RET_OK)
                        {
                            CMsb pMsb =
                                pMsbEscenario.FindKey("AGUA_NOCHE");
                            pszFileAgua = pMsb != null ? pMsb.GetStr() : "";
                        }
                        if (iError == Base.RET_OK)
                        {
                            CMsb pMsb =
                                pMsbEscenario.FindKey("PALETA_NOCHE_AGUA");
                            pszPaletaNocheAgua = pMsb != null ? pMsb.GetStr() : "";
                        }
                        m_pszPaletaNocheAgua = pszPaletaNocheAgua;
                    }

                    if (pszFileAgua.Length == 0 && iError == Base.RET_OK)
                    {
                        CMsb pMsb =
                            pMsbEscenario.FindKey("AGUA");
                        pszFileAgua = pMsb != null ? pMsb.GetStr() : "";
                    }
                    // Paths are plain concatenation with no separator added, so pszDirectorio must
                    // end with its own separator: "data/" and "agua.msk" give "data/agua.msk".
                    if (pszFileAgua.Length > 0)
                    {
                        string szFA = String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                                 pszDirectorio, pszFileAgua);
                        m_pszFileAgua = szFA;
                    }

                    string pszFileSuperBitmaps = "";

                    if (iError == Base.RET_OK)
                    {
                        CMsb pMsb =
                            _pDatosEspeciales.FindKey("SUPERBITMAPS");
                        pszFileSuperBitmaps = pMsb != null ? pMsb.GetStr() : "";
                    }

                    if (pszFileSuperBitmaps.Length > 0)
                    {
                        string szFA = String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                            pszDirectorio, pszFileSuperBitmaps);
                        m_pszFileSuperBitmaps = szFA;
                    }

                    //---
                    CMsb pMsbPos;
                    // Without POSGIRO, m_vPosGiro keeps the float.MaxValue marker from BorraVars,
                    // and TienePosicionFija stays false.
                    if ((pMsbPos=pMsbEscenario.FindKey("POSGIRO"))!=null)
                    {
                        pMsbPos.GetVector3(ref m_vPosGiro);
                    }

                    if ((pMsbPos=pMsbEscenario.FindKey("XYZDEFECTO"))!=null)
                    {
                        pMsbPos.GetVector3(ref m_vPosDefecto);
                    }
                    //---
                    m_iCamaraDefecto = pMsbEscenario.FindKeyedInt("CAMARADEFECTO", 1);
                    m_bSonidoPasosAmplio = pMsbEscenario.FindKeyedBool("SONIDOPASOSAMPLIO", false);
                    //---
                    if (iError == Base.RET_OK)
                    {
                        // Only the file name is kept. CargaDatosGraficos and MiSav rebuild the
                        // full path from m_pacDirectorio.
                        m_pacFichero = szF;
                        string szF2 =
                            String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                                 pszDirectorio, szF);
                        if (iError == Base.RET_OK)
                        {
                            switch (m_Tipo)
                            {
                                case TTipo.TIPO2D:
                                    //-------------------
                                    // No metemos los bloques de tipo 3D
                                    bool bMetePredicho =
                                        Globals.g_pPreferencias.GetCargaDinamicaMasksVol() == false;
                                    // A 2D scenario is fully loaded now. m_pEmv.Init gets the main
                                    // file, water, night palette, super bitmaps and the scenario
                                    // manager's dynamic load manager. bMetePredicho is true when
                                    // dynamic loading of volume masks is off. The graphics then
                                    // count as in memory, and the scenario is marked as not
                                    // unloadable.
                                    if (m_pEmv.Init(szF2, (uint)iIndice,
                                            m_pszFileAgua,
                                            m_pszPaletaNocheAgua,
                                            m_pszFileSuperBitmaps,
                                            pGestorEscenarios.GetGestoCargaDin(),
                                            bMetePredicho)!=Base.RET_OK)
                                    {
                                        iError = Base.RET_FAIL;
                                    }
                                    //-------------------
                                    m_DatosDinamicos.bDatosGraficosEnMemoria = true;
                                    //-------------------
                                    SetDescargable(false);
                                    break;
                                // A 3D scenario only prepares its background here, with the
                                // lighting and provisional-background flags. CargaDatosGraficos
                                // loads the geometry later, so bDatosGraficosEnMemoria stays false
                                // and the scenario is marked unloadable.
                                case TTipo.TIPO3D:
                                    //---------------------------------------
                                    // En caso de que sea 3D hacemos la ilu-
                                    // minacion de las camaras. EL FLAG
                                    // LIGHTING ES EL QUE SE ENCARGA DE ESO
                                    // EN LA FUNCION INIT
                                    if (m_pEmv.InitFondo3d(m_uEscenario,
                                            (uint)(CEscenarioMundoVisual.Flags.ILUMINACION |
                                                CEscenarioMundoVisual.Flags.FONDO_3D_PROVISORIO)
                                        )!=Base.RET_OK)
                                    {
                                        iError = Base.RET_FAIL;
                                    }
                                    SetDescargable(true);
                                    //---------------------------------------
                                    break;
                            }
                        }
                    }
                }
            }
            //------------------------------
            if (iError == Base.RET_OK)
            {
                //---(sólo pone los valores si están)-------
                if (_pDatosEspeciales.FindKey("COLORVISTAALEMANCERCA") != null)
                    m_bTieneColorAlemanCerca = true;
                // These six checks only record that a colour key exists in the special data. The
                // colours themselves are not read here, and a missing key leaves its flag as it
                // was.
                if (_pDatosEspeciales.FindKey("COLORVISTAALEMANLEJOS") != null)
                    m_bTieneColorAlemanLejos = true;
                if (_pDatosEspeciales.FindKey("COLORVISTAALEMANRANGOFOCO") != null)
                    m_bTieneColorAlemanRangoFoco = true;

                if (_pDatosEspeciales.FindKey("COLORVISTAALIADOCERCA") != null)
                    m_bTieneColorAliadoCerca = true;
                if (_pDatosEspeciales.FindKey("COLORVISTAALIADOLEJOS") != null)
                    m_bTieneColorAliadoLejos = true;
                if (_pDatosEspeciales.FindKey("COLORVISTAALIADORANGOFOCO") != null)
                    m_bTieneColorAliadoRangoFoco = true;
                //---
                CMsb pMsb =
                    pMsbEscenario.FindKey("LIMITE3D");
                // LIMITE3D accepts "CASA" or "NINGUNO"; any other text keeps CASA_3D.
                if (pMsb != null)
                {
                    string acTipoLimite3D = pMsb.GetStr();
                    if (Base.stricmp(acTipoLimite3D, "CASA") == 0)
                        m_TipoLimite3D = TTipoLimite3D.CASA_3D;
                    if (Base.stricmp(acTipoLimite3D, "NINGUNO") == 0)
                        m_TipoLimite3D = TTipoLimite3D.NINGUNO_3D;
                }

                //---
                float fInclinacion = 0.0f;

                // One inclination shared by every CAMARAS entry, defaulting to 40 degrees.
                if (iError == Base.RET_OK)
                {

                    //  lectura de la inclinacion (grados)
                    CMsb pMsbInclinacion =
                        pMsbEscenario.FindKey("INCLINACION");
                    if (pMsbInclinacion != null)
                        fInclinacion = pMsbInclinacion.GetFloat();
                    else
                        fInclinacion = 40.0f;
                }
                //---
                if((pMsb=
                        pMsbEscenario.FindKey("ZONASBUCEO"))!=null) {

                        // Dive zones: each entry names a zone of this scenario (ZONA) and a
                        // destination scenario (DESTINO). An entry that GetByIndex returns as null
                        // is not filled in.
                        int32 iNum = pMsb.GetNumIndexed();

                    if (iNum != 0)
                    {
                        // The table and its count are set together; ZB_GetNum and the ZB_ getters
                        // read this count.
                        m_pTablaDestinoBuceo = Arrays.NewArray<TInfoDestinoBuceo>(iNum);
                        m_iNumDestinoBuceo = iNum;
                        for (int32 i = 0; i < m_iNumDestinoBuceo; i++)
                        {
                            CMsb pMsbDestino = pMsb.GetByIndex(i);
                            if (pMsbDestino != null)
                            {
                                string szNombreZonaOrigen =
                                    pMsbDestino.FindKeyedStr("ZONA", "");

                                m_pTablaDestinoBuceo[i].iEscenarioZona = iIndice;
                                // The zone index comes from this scenario's own map, since
                                // iEscenarioZona was just set to iIndice.
                                m_pTablaDestinoBuceo[i].iZona =
                                    Globals.g_pMundo.GetMundoSectores().
                                        GetMapa((uint)m_pTablaDestinoBuceo[i].iEscenarioZona).
                                        GetIndiceZona(szNombreZonaOrigen);
                                //----
                                string szNombreEscenarioDestino =
                                    pMsbDestino.FindKeyedStr("DESTINO", "");
                                m_pTablaDestinoBuceo[i].iEscenarioDestino =
                                    pGestorEscenarios.
                                        GetIdEscenarioMundoVisualByName(
                                            szNombreEscenarioDestino);
                            }
                        }
                    }
                }
                //------
                if((pMsb=
                        pMsbEscenario.FindKey("ZONAS_SOMBRA_ALTERNATIVA"))!=null) {

                        // At most two zones are accepted; with more, the whole key is ignored and
                        // the count stays 0. With two or fewer, the count is set to the number
                        // listed, and the first name that gives -1 stops the loop and fails the
                        // load. Example: ["A","X"] with X unknown leaves slot 0 set, slot 1 at -1
                        // and the count at 2.
                        uint uiElem = (uint)pMsb.GetNumIndexed();

                    bool bSigueOk = true;
                    if (uiElem <= 2)
                    {
                        m_uNumZonasDeSombraAlternativa = uiElem;
                        for (uint32 iZoneNum = 0; bSigueOk && (iZoneNum < uiElem);
                             iZoneNum++)
                        {
                            string szNombreZonaSombra =
                                pMsb.GetByIndex((int)iZoneNum).GetStr();
                            int32 iIndiceZona =
                                Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIndice).
                                    GetIndiceZona(szNombreZonaSombra);
                            bSigueOk = iIndiceZona != -1;
                            if (bSigueOk)
                            {
                                m_paZonasSombraAlternativa[iZoneNum] = iIndiceZona;
                            }
                        }
                    }
                    // With more than two zones, bSigueOk is still true, so ignoring the key does
                    // not fail the load.
                    if (!bSigueOk)
                        iError = Base.RET_FAIL;
                }
                //-----
                if((pMsb=
                        pMsbEscenario.FindKey("ZONAS_CAMARA_AUTOMATICA"))!=null) {

                        // Automatic camera presets. Each entry starts with zone -1 and is only
                        // filled when its ZONA names a known zone. TIPO "TRAVELLING" selects
                        // travelling and any other value selects fixed. ZOOM defaults to 1, GIRO
                        // to 0 and INC to 40.
                        int32 iElem = pMsb.GetNumIndexed();

                    if (iElem != 0)
                    {
                        m_paTablaCamaraAutomatica = Arrays.NewArray < TInfoCamaraAutomatica > (iElem);
                        m_nNumCamarasAutomaticas = iElem;
                        for (int32 i = 0; i < iElem; i++)
                        {
                            TInfoCamaraAutomatica tCameraAutomatic =
                                m_paTablaCamaraAutomatica[i];
                            //
                            tCameraAutomatic.iEscenarioZona = iIndice;
                            //
                            tCameraAutomatic.iZona = -1;
                            //
                            CMsb pMsbLocal = pMsb.GetByIndex(i);
                            if (pMsbLocal != null)
                            {
                                CMsb pMsbCampo;
                                if((pMsbCampo =
                                        pMsbLocal.FindKey("ZONA"))!=null) {

                                        string pszNombreZona = pMsbCampo.GetStr();

                                    tCameraAutomatic.iEscenarioZona = iIndice;
                                    tCameraAutomatic.iZona =
                                        Globals.g_pMundo.GetMundoSectores().
                                            GetMapa((uint)iIndice).
                                            GetIndiceZona(pszNombreZona);
                                    //
                                    if (tCameraAutomatic.iZona != -1)
                                    {
                                        TInfoCamaraAutomatica.TTipo
                                            Tipo = TInfoCamaraAutomatica.TTipo.FIJA;

                                        if((pMsbCampo =
                                                pMsbLocal.FindKey("TIPO"))!=null) {
                                            if (Base.stricmp(pMsbCampo.GetStr(),"TRAVELLING") == 0)
                                            {
                                                Tipo =
                                                    TInfoCamaraAutomatica.TTipo.TRAVELLING;
                                            }
                                            else
                                            {
                                                Tipo =
                                                    TInfoCamaraAutomatica.TTipo.FIJA;
                                            }
                                        }

                                        tCameraAutomatic.Tipo = Tipo;
                                        //
                                        float fZoomPreferente = 1.0f;

                                        if((pMsbCampo =
                                                pMsbLocal.FindKey("ZOOM"))!=null)
                                            //---ojo buscar ZOOM, no GIRO!!!
                                            fZoomPreferente = pMsbCampo.GetFloat();

                                        tCameraAutomatic.fZoomPreferente = fZoomPreferente;
                                        //
                                        float fGiroPreferente = 0.0f;

                                        if((pMsbCampo =
                                                pMsbLocal.FindKey("GIRO"))!=null)
                                            fGiroPreferente = pMsbCampo.GetFloat();

                                        tCameraAutomatic.fGiroPreferente =
                                            fGiroPreferente;
                                        //
                                        float fInc = 40.0f;

                                        if((pMsbCampo =
                                                pMsbLocal.FindKey("INC"))!=null)
                                            fInc = pMsbCampo.GetFloat();

                                        tCameraAutomatic.fInclinacionPreferente = fInc;
                                        //
                                        TVector3 pos = TVector3.Zero;

                                        // Only fixed presets read POS; travelling ones keep the
                                        // zero vector.
                                        if (Tipo == TInfoCamaraAutomatica.TTipo.FIJA)
                                        {
                                            pMsbCampo =
                                                pMsbLocal.
                                                    FindKey("POS");
                                            if (pMsbCampo != null)
                                            {
                                                pMsbCampo.GetVector3(ref pos);
                                            }

                                        }

                                        tCameraAutomatic.posPreferente = pos;
                                        //
                                        tCameraAutomatic.fEscalaAngulo =
                                            1.0f;
                                    }
                                }
                            }
                        }
                    }
                }

                //-----
                CMsb pMsb1 =
                    pMsbEscenario.FindKey("CAMARAS");
                // CAMARAS: one angle per entry, all sharing the inclination read above.
                if (pMsb1 != null)
                {
                    int32 iElem = pMsb1.GetNumIndexed();
                    if (iElem != 0)
                    {
                        m_pTablaAnguloCamaras = Arrays.NewArray < TInfoAnguloCamaras > (iElem);
                        m_iNumAnguloCamaras = iElem;
                        for (int32 i = 0; i < m_iNumAnguloCamaras; i++)
                        {
                            CMsb pMsbLocal = pMsb1.GetByIndex(i);
                            m_pTablaAnguloCamaras[i].fAngulo = pMsbLocal.GetFloat();
                            m_pTablaAnguloCamaras[i].fInclinacion = fInclinacion;
                        }
                    }
                }
                //-----
                CMsb pMsbCamarasInc =
                    pMsbEscenario.FindKey("CAMARASINC");
                // When CAMARASINC is present and non-empty, it replaces the CAMARAS table. Each of
                // its entries is a pair (angle, inclination).
                if (pMsbCamarasInc != null)
                {
                    int32 iElem = pMsbCamarasInc.GetNumIndexed();
                    if (iElem != 0)
                    {
                        m_pTablaAnguloCamaras = Arrays.NewArray < TInfoAnguloCamaras > (iElem);
                        m_iNumAnguloCamaras = iElem;
                        for (int32 i = 0; i < m_iNumAnguloCamaras; i++)
                        {
                            CMsb pMsbLocal = pMsbCamarasInc.GetByIndex(i);
                            m_pTablaAnguloCamaras[i].fAngulo =
                                pMsbLocal.GetByIndex(0).GetFloat();
                            m_pTablaAnguloCamaras[i].fInclinacion =
                                pMsbLocal.GetByIndex(1).GetFloat();
                        }
                    }
                }
                //-----
                CMsb pMsbSpeedAgua;
                if((
                        pMsbSpeedAgua =
                            pMsbEscenario.FindKey("SPEEDAGUA"))!=null) {

                        // Water speeds. MALLA and VISTA are required in each entry, and a missing
                        // one fails the load. After the first failure, the remaining entries skip
                        // those two reads but still read SPEED.
                        int32 iElem = pMsbSpeedAgua.GetNumIndexed();
                    if (iElem != 0)
                    {
                        m_paSpeedAgua = Arrays.NewArray<TSpeedAgua>(iElem);
                        m_iNumSpeedAgua = iElem;

                        for (int32 i = 0; i < m_iNumSpeedAgua; i++)
                        {
                            CMsb pMsbLocal = pMsbSpeedAgua.GetByIndex(i);
                            if (pMsbLocal != null)
                            {
                                // Malla
                                string szNombreMallaSpeed = "";
                                if (iError == Base.RET_OK)
                                {
                                    CMsb pMsbMalla = pMsbLocal.FindKey("MALLA");
                                    // A missing MALLA stores "Desconocido" as the name and fails
                                    // the load.
                                    szNombreMallaSpeed = pMsbMalla != null ? pMsbMalla.GetStr() : "Desconocido";
                                    if (pMsbMalla == null)
                                        iError = Base.RET_FAIL;
                                }

                                // Vista Objetivo
                                if (iError == Base.RET_OK)
                                {
                                    CMsb pMsbVista = pMsbLocal.FindKey("VISTA");
                                    if (pMsbVista != null)
                                        m_paSpeedAgua[i].uiVista =
                                            (uint)pMsbVista.GetInt();
                                    else
                                        m_paSpeedAgua[i].uiVista = 0;
                                    if (pMsbVista == null)
                                        iError = Base.RET_FAIL;
                                }

                                // Speed
                                pMsbLocal.FindKeyedVector2("SPEED", ref m_paSpeedAgua[i].vSpeed);
                                // When the MALLA read was skipped, the name stored here is the
                                // empty string.
                                m_paSpeedAgua[i].sMalla = szNombreMallaSpeed;
                            }
                        }
                    }
                }
                //-----
                if((pMsb=
                        pMsbEscenario.FindKey("CONTORNOS"))!=null) {

                        // Contours: VISTA is required, and a missing one fails the load. POLY
                        // gives the vertices; an entry without POLY keeps a null polygon.
                        int32 iElem = pMsb.GetNumIndexed();
                    if (iElem != 0)
                    {
                        m_paContornos = Arrays.NewArray < TContorno > (iElem);
                        m_iNumContornos = iElem;
                        for (int32 i = 0; i < m_iNumContornos; i++)
                        {
                            CMsb pMsbContorno = pMsb.GetByIndex(i);
                            if (pMsbContorno != null)
                            {
                                m_paContornos[i].pContorno = null;
                                //-----
                                if (iError == Base.RET_OK)
                                {

                                    CMsb pMsbVista = pMsbContorno.FindKey("VISTA");
                                    if (pMsbVista != null)
                                        m_paContornos[i].uiVista =
                                            (uint)pMsbVista.GetInt();
                                    else
                                        m_paContornos[i].uiVista = 0;
                                    if (pMsbVista == null)
                                        iError = Base.RET_FAIL;
                                }
                                //-----
                                CMsb pMsbPoly =
                                    pMsbContorno.FindKey("POLY");
                                if (pMsbPoly != null)
                                {
                                    int32 iNumPuntos = pMsbPoly.GetNumIndexed();
                                    // The polygon is sized from the point count first. A null
                                    // point entry leaves that vertex as the polygon's Init left
                                    // it.
                                    m_paContornos[i].pContorno = new CPolygon2Concavo();
                                    m_paContornos[i].pContorno.Init((uint)iNumPuntos);
                                    for (int32 j = 0; j < iNumPuntos; j++)
                                    {
                                        CMsb pMsbPunto =
                                            pMsbPoly.GetByIndex(j);
                                        if (pMsbPunto != null)
                                        {
                                            TVector2 vPunto = TVector2.Zero;
                                            pMsbPunto.GetVector2(ref vPunto);
                                            m_paContornos[i].pContorno.SetVertex(
                                                (uint)j, vPunto);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                //-----
                if (iError == Base.RET_OK)
                {

                    // Extra scenarios: the loop stops at the first entry whose setup does not
                    // return RET_OK.
                    CMsb pMsbDatosAdic =
                        pMsbEscenario.FindKey("ADICIONALES");
                    if (pMsbDatosAdic != null &&
                        pMsbDatosAdic.GetNumIndexed() > 0)
                    {
                        m_uCantEscenariosAdicionales =
                            (uint)pMsbDatosAdic.GetNumIndexed();
                        m_paEscenariosAdicionales =
                            Arrays.NewArray<TDatosEscenarioAdicional>(m_uCantEscenariosAdicionales);
                        for (uint i = 0; i < m_uCantEscenariosAdicionales && iError == Base.RET_OK; i++)
                        {
                            iError =
                                Init_EscenarioAdicional(pMsbDatosAdic.
                                        GetByIndex((int)i), i,
                                    pGestorEscenarios);
                        }
                    }
                }
                //----------------------------------
                if (iError == Base.RET_OK)
                {

                    CMsb pMsbDatosAdic =
                        pMsbEscenario.FindKey("IDS_CAMBIOS_YUV_NO_AFECTAN_AGUA");
                    if (pMsbDatosAdic != null)
                    {
                        m_uNumIDSCambiosYUVAgua =
                            (uint)pMsbDatosAdic.GetNumIndexed();
                        if (m_uNumIDSCambiosYUVAgua != 0)
                        {
                            // A count of zero leaves the array null from BorraVars, and
                            // IdCambioYUVAfectaMascaraAgua then treats every id as affecting the
                            // water.
                            m_apIDSCambiosYUVAgua = new uint[(int)m_uNumIDSCambiosYUVAgua];
                            if (m_apIDSCambiosYUVAgua != null)
                            {
                                for (uint i = 0; i < m_uNumIDSCambiosYUVAgua; i++)
                                {
                                    m_apIDSCambiosYUVAgua[i] = (uint)pMsbDatosAdic.GetByIndex((int)i).GetInt();
                                }
                            }
                        }
                    }
                }

                //----------------------------------
                //-----
                if (iError == Base.RET_OK)
                {
                    // Dive destination scenarios given by name; a missing name keeps -1.
                    string szNombreEscenarioDestino = "";
                    if (iError == Base.RET_OK)
                    {
                        CMsb pMsb2 =
                            pMsbEscenario.FindKey("DESTINOBUCEO");
                        szNombreEscenarioDestino = pMsb2 != null ? pMsb2.GetStr() : "";
                    }
                    if (szNombreEscenarioDestino.Length > 0)
                    {
                        m_iDestinoBuceo =
                            pGestorEscenarios.GetIdEscenarioMundoVisualByName(
                                szNombreEscenarioDestino);
                    }
                    string szNombreEscenarioDestinoSalidaBuceo = "";
                    if (iError == Base.RET_OK)
                    {
                        CMsb pMsb2 =
                            pMsbEscenario.FindKey("DESTINOSALIDABUCEO");
                        szNombreEscenarioDestinoSalidaBuceo = pMsb2 != null ? pMsb2.GetStr() : "";
                    }
                    if (szNombreEscenarioDestinoSalidaBuceo.Length > 0)
                    {
                        m_iDestinoSalidaBuceo =
                            pGestorEscenarios.GetIdEscenarioMundoVisualByName(
                                szNombreEscenarioDestinoSalidaBuceo);
                    }
                }
                //----------------------------------
                if (iError == Base.RET_OK)
                {

                    // COLORBUBBLES must list six values, two RGB triples, read by index.
                    CMsb pMsb2 =
                        pMsbEscenario.FindKey("COLORBUBBLES");
                    if (pMsb2 != null)
                    {
                        m_ucBubblesColorR1 =
                            (uint8)pMsb2.GetByIndex(0).GetInt();
                        m_ucBubblesColorG1 =
                            (uint8)pMsb2.GetByIndex(1).GetInt();
                        m_ucBubblesColorB1 =
                            (uint8)pMsb2.GetByIndex(2).GetInt();
                        m_ucBubblesColorR2 =
                            (uint8)pMsb2.GetByIndex(3).GetInt();
                        m_ucBubblesColorG2 =
                            (uint8)pMsb2.GetByIndex(4).GetInt();
                        m_ucBubblesColorB2 =
                            (uint8)pMsb2.GetByIndex(5).GetInt();
                    }
                }
                if (iError == Base.RET_OK)
                {

                    // COLORSOMBRA gives three RGB values; when it is absent the colour stays
                    // black.
                    CMsb pMsb2 =
                        pMsbEscenario.FindKey("COLORSOMBRA");
                    if (pMsb2 != null)
                    {
                        m_uSombraR = (uint8)pMsb2.GetByIndex(0).GetInt();
                        m_uSombraG = (uint8)pMsb2.GetByIndex(1).GetInt();
                        m_uSombraB = (uint8)pMsb2.GetByIndex(2).GetInt();
                    }
                    //-
                    if (iError == Base.RET_OK)
                    {

                        // ANGULOSOMBRA comes from the scenario tree (default 160) and ELONGSOMBRA
                        // from the special data (default 0.5).
                        CMsb pMsbElongSombra =
                            pMsbEscenario.FindKey("ANGULOSOMBRA");
                        if (pMsbElongSombra != null)
                            m_fAnguloSombra = pMsbElongSombra.GetFloat();
                        else
                            m_fAnguloSombra = 160.0f;
                    }
                    if (iError == Base.RET_OK)
                    {

                        CMsb pMsbElongSombra =
                            _pDatosEspeciales.FindKey("ELONGSOMBRA");
                        if (pMsbElongSombra != null)
                            m_fElongSombra = pMsbElongSombra.GetFloat();
                        else
                            m_fElongSombra = 0.5f;
                    }
                }
                if (iError == Base.RET_OK)
                {

                    CMsb pMsb2 =
                        pMsbEscenario.FindKey("COLORSOMBRAALTERNATIVO");
                    if (pMsb2 != null)
                    {
                        m_uSombraRAlternativo =
                            (uint8)pMsb2.GetByIndex(0).GetInt();
                        m_uSombraGAlternativo =
                            (uint8)pMsb2.GetByIndex(1).GetInt();
                        m_uSombraBAlternativo =
                            (uint8)pMsb2.GetByIndex(2).GetInt();
                    }
                }
                //------ESCENARIOS RESONANTES
                if (iError == Base.RET_OK)
                {

                    // Only the names are kept now; PostInit turns them into ids.
                    CMsb pMsbResonantes =
                        pMsbEscenario.FindKey("ESCENARIOS_RESONANTES");
                    if (pMsbResonantes != null)
                    {
                        m_uNumEscenariosResonantes =
                            (uint)pMsbResonantes.GetNumIndexed();
                        if (m_uNumEscenariosResonantes != 0)
                        {
                            m_pEscenariosResonantes =
                                Arrays.NewArray<TEscenarioResonante>(m_uNumEscenariosResonantes);
                            for (uint i = 0;
                                 i < m_uNumEscenariosResonantes;
                                 ++i)
                            {
                                TEscenarioResonante
                                    pEscenarioResonante =
                                        m_pEscenariosResonantes[
                                            i];
                                CMsb pMsbLocal = pMsbResonantes.GetByIndex((int)i);
                                pEscenarioResonante.iID = -1;
                                pEscenarioResonante.pszName =
                                    pMsbLocal.GetStr();
                            }
                        }
                    }
                }
                //--------------------
                //-----
                if (iError == Base.RET_OK)
                {

                    CMsb pMsbMusica =
                        pMsbEscenario.FindKey("MUSICA");
                    m_szMusica = pMsbMusica != null ? pMsbMusica.GetStr() : "";
                }
                //---
                //-----
                if (iError == Base.RET_OK)
                {

                    // River lines: every entry must contain POINTS, whose count and vectors make
                    // up one TRiverLine.
                    CMsb pMsbRiverLines =
                        pMsbEscenario.FindKey("RIVER_LINES");
                    if (pMsbRiverLines != null)
                    {
                        m_uRiverLinesCount = (uint)pMsbRiverLines.GetNumIndexed();
                        if (m_uRiverLinesCount != 0)
                        {
                            m_apRiverLines = Arrays.NewArray<TRiverLine>(m_uRiverLinesCount);


                            for (uint uiRiverLine = 0; uiRiverLine < m_uRiverLinesCount; ++uiRiverLine)
                            {
                                CMsb pMsbPoints = pMsbRiverLines.GetByIndex((int)uiRiverLine).FindKey("POINTS");
                                uint uiNumPoints = (uint)pMsbPoints.GetNumIndexed();
                                if (uiNumPoints != 0)
                                {
                                    m_apRiverLines[uiRiverLine].uNumPoints = uiNumPoints;
                                    m_apRiverLines[uiRiverLine].apPoints = new TVector3[uiNumPoints];
                                    for (uint uiPointsIndex = 0;
                                         uiPointsIndex < m_apRiverLines[uiRiverLine].uNumPoints;
                                         ++uiPointsIndex)
                                    {
                                        pMsbPoints.GetByIndex((int)uiPointsIndex)
                                            .GetVector3(ref m_apRiverLines[uiRiverLine].apPoints[uiPointsIndex]);
                                    }
                                }
                            }
                        }
                    }
                }
                //----
                //-----
                // Carga las velocidades de las corrientes
                if (iError == Base.RET_OK)
                {

                    // Zone currents are applied first. Line currents afterwards only fill water
                    // sectors whose current is still zero, so zone currents win where both apply.
                    CMsb pMsbCorrientes =
                        pMsbEscenario.FindKey("CORRIENTES");
                    if (pMsbCorrientes != null)
                    {
                        // Zonas
                        CMsb pMsbZonas =
                            pMsbCorrientes.FindKey("ZONAS");
                        if (pMsbZonas != null)
                        {
                            uint32 uiCantidadZonas = (uint32)pMsbZonas.GetNumIndexed();
                            for (uint32 i = 0; i < uiCantidadZonas; i++)
                            {
                                // Obtenemos la velocidad y dirección de la corriente
                                CMsb pMsbZona = pMsbZonas.GetByIndex((int)i);
                                // Each zone entry goes through CargaCorrientesEnZona, which
                                // requires ZONA and CORRIENTE.
                                CargaCorrientesEnZona(pMsbZona);
                            }
                        }
                        // Lineas
                        CMsb pMsbLineas =
                                pMsbCorrientes.FindKey("LINEAS");
                        if (pMsbLineas != null)
                        {
                            CargaCorrientesEnLinea(pMsbLineas);
                        }
                    }
                }
                if (iError == Base.RET_OK)
                {
                    // Parte para vista 2d o 3d. A traspasar la vista 2d al EMV.
                    for (int32 i = 0; i < m_iNumSpeedAgua; i++)
                    {
                        // Sends every water speed to m_pEmv. MiSav does the same after a read.
                        m_pEmv.SetSpeedAgua(m_paSpeedAgua[i].uiVista, m_paSpeedAgua[i].sMalla,
                            m_paSpeedAgua[i].vSpeed);
                    }
                }
            }
            //--------------------------------------------------------------------------
            //  Puntos interesantes del mapa
            if (iError == Base.RET_OK)
            {
                // Each point of interest has a position (XYZ) and a scenario name (ESC). It is
                // kept only when a sector of that scenario's map contains the position.
                CMsb pMsb =
                    pMsbEscenario.FindKey("PUNTOS_INTERESANTES");

                if (pMsb != null)
                {
                    int32 iElem = pMsb.GetNumIndexed();
                    for (int32 i = 0; i < iElem; i++)
                    {
                        TDescriptorPosicion pDesc = new TDescriptorPosicion();
                        CMsb pMsbLocal = pMsb.GetByIndex(i);

                        if (pMsbLocal != null)
                        {
                            pMsbLocal.FindKeyedVector3("XYZ", ref pDesc.Posicion);
                            string szNombreEscenario =
                                pMsbLocal.FindKeyedStr("ESC", "");
                            int32 iIdEscenario =
                                Globals.g_pMundo.GetIdEscenarioMundoVisualByName(
                                    szNombreEscenario);
                            pDesc.pSector =
                                Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIdEscenario).
                                    FindSector3D(pDesc.Posicion);
                            //
                            if (pDesc.pSector != null)
                                m_PuntosInteresantes.Inserta(pDesc);
                        }
                    }
                }
            }

            //--------------------------------------------------------------------------------
            // Carga de los controladores de limite
            if (iError == Base.RET_OK && m_Tipo == TTipo.TIPO3D)
            {
                // 3D scenarios get a limit controller: from CONTROLADOR_LIMITES_3D when present,
                // otherwise a default one with a TIENDE_A_POSGIRO pivot. A 2D scenario, or a 3D
                // one after an earlier failure, leaves it null.
                CMsb pMsb = pMsbEscenario.FindKey("CONTROLADOR_LIMITES_3D");
                if (pMsb != null)
                    iError = Init_ControladorLimites(pMsb);
                else
                    iError = Init_ControladorLimitesFalso();
            }
            else
                m_pCtrlLimites3d = null;
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {
                if (m_Tipo == TTipo.TIPO3D)
                {
                    // Blocks listed in DESACTIVA_BLOQUES are switched off now, or queued until the
                    // 3D background is ready.
                    CMsb pMsb =
                        pMsbEscenario.FindKey("DESACTIVA_BLOQUES");
                    if (pMsb != null)
                    {
                        for (int32 i = 0; i < pMsb.GetNumIndexed(); i++)
                        {
                            CMsb pMsbBloque = pMsb.GetByIndex(i);
                            DesactivaBloque(pMsbBloque.GetStr());
                        }
                    }
                }
            }
            //-----------------------------------------
            if (iError == Base.RET_OK)
            {
                // Blocks listed in BLOQUES_SIN_ZBUFFER are marked the same way, now or through the
                // pending queue.
                if (m_Tipo == TTipo.TIPO3D)
                {
                    CMsb pMsb =
                        pMsbEscenario.FindKey("BLOQUES_SIN_ZBUFFER");
                    if (pMsb != null)
                    {
                        for (int32 i = 0; i < pMsb.GetNumIndexed(); i++)
                        {
                            CMsb pMsbBloque = pMsb.GetByIndex(i);
                            SetBloqueSinZBuffer(pMsbBloque.GetStr());
                        }
                    }
                }
            }

            //-------------------------------------
            //>-----------CARGA LINEAS DE ROCE EN AGUA---------------------
            CMsb pMsbLineasRoce =
                pMsbEscenario.FindKey("LINEAS_DE_ROCE");
            // Friction lines are loaded whatever iError is. GIRO_PERMITIDO maps AMBOS to 0, CLOCK
            // to 1, ANTICLOCK to 2 and any other text to 0. Each line is then registered in this
            // scenario's sector hash.
            if (pMsbLineasRoce != null)
            {
                m_iNumLineasRoce = pMsbLineasRoce.GetNumIndexed();
                //++++++++
                if (m_iNumLineasRoce != 0)
                {
                    m_paLineasRoce =
                        Arrays.NewArray<CLineaRoce>(m_iNumLineasRoce);
                    for (int32 i = 0; i < m_iNumLineasRoce; i++)
                    {
                        CMsb pMsbLineaRoce =
                            pMsbLineasRoce.GetByIndex(i);
                        if (pMsbLineaRoce != null)
                        {
                            pMsbLineaRoce.FindKeyedVector3("POS0", ref m_paLineasRoce[i].m_v3P0);
                            //--
                            pMsbLineaRoce.FindKeyedVector3("POS1", ref m_paLineasRoce[i].m_v3P1);
                            //--
                            string pszPermisoGiro =
                                pMsbLineaRoce.FindKeyedStr("GIRO_PERMITIDO","AMBOS");
                            int32 iGiro;

                            if (Base.strcmp(pszPermisoGiro, "AMBOS") == 0)
                                iGiro = 0;
                            else if (Base.strcmp(pszPermisoGiro, "CLOCK") == 0)
                                iGiro = 1;
                            else if (Base.strcmp(pszPermisoGiro, "ANTICLOCK") == 0)
                                iGiro = 2;
                            else if (Base.strcmp(pszPermisoGiro, "") == 0)
                                iGiro = 0;
                            else
                                iGiro = 0;
                            //--
                            m_paLineasRoce[i].Init(
                                m_paLineasRoce[i].m_v3P0,
                                m_paLineasRoce[i].m_v3P1,
                                m_uEscenario, iGiro);
                            //+++
                            Globals.g_pMundo.GetMundoSectores().GetMapa(
                                GetIndiceEscenario()).GetpHashSector()
                                .InsertaLineaRoce(m_paLineasRoce[i]);
                        }
                    }
                }
            }
            //>------------------CARGA CORRESPONDENCIAS-----------------------
            CargarCorrespondenciaPosicionEnEscenario2D(pMsbEscenario);
            //-----------------------------------

            CMsb pMsbDestrucciones =
                _pDatosEspeciales.FindKey(
                    "DESTROZOS_INICIALES");
            // Initial destructions from the special data, switched on by name. When m_pEmv or its
            // destruction manager is missing, the id is uint.MaxValue and ActivaDestruccionMapa
            // does nothing.
            if (pMsbDestrucciones != null)
            {
                uint32 uiDestrucciones=(uint)pMsbDestrucciones.GetNumIndexed();
                for (uint32 i=0; i<uiDestrucciones; ++i)
                {
                    ActivaDestruccionMapa(
                        GetIdDestruccionMapa((pMsbDestrucciones.GetByIndex((int)i).GetStr())), true);
                }
            }

        }
        // Load never sets the ready flag itself. Init must have been called first, or this returns
        // KO even when every step worked; a failed step also returns KO.
        if (!IsOk() || iError != Base.RET_OK)
            return Base.RET_FAIL;

        return Base.RET_OK;
    }
    //-------------------------------------------------------------------------
    public void End()
    {
        // Releases only when the object is ready, so End on a fresh object does nothing.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    //-------------------------------------------------------------------------
    public bool IsOk()
    {
        return (m_bOk);
    }
    //-------------------------------------------------------------------------
    public CEscenarioMundoVisual GetEmv()
    {
        return (m_pEmv);
    }
    //-------------------------------------------------------------------------
    public TTipo GetTipo()
    {
        return (m_Tipo);
    }
    //-------------------------------------------------------------------------
    public bool Is3D()
    {
        return (m_Tipo == TTipo.TIPO3D);
    }
    //-------------------------------------------------------------------------
    public bool Is2D()
    {
        return (m_Tipo == TTipo.TIPO2D);
    }
    //-------------------------------------------------------------------------
    public string GetNombre()
    {
        return (m_pacNombre);
    }
    //-------------------------------------------------------------------------
    public uint GetIndiceEscenario()
    {
        return (m_uEscenario);
    }
    //-------------------------------------------------------------------------
    public uint GetIndiceEscenarioPadre()
    {
        return (m_uEscenarioPadre);
    }
    //-------------------------------------------------------------------------
    public bool GetTieneEscenarioPadre() { return m_uEscenarioPadre != 0xFFFFFFFF; }

    //-------------------------------------------------------------------------
    public string GetFileAgua()
    {
        return m_pszFileAgua;
    }
    //-------------------------------------------------------------------------
    public string GetPaletaNocheAgua()
    {
        return m_pszPaletaNocheAgua;
    }
    //-------------------------------------------------------------------------
    public string GetFileSuperBitmaps()
    {
        return m_pszFileSuperBitmaps;
    }
    //-------------------------------------------------------------------------
    public TInfoAnguloCamaras[] GetTablaAnguloCamaras()
    {
        return m_pTablaAnguloCamaras;
    }
    //-------------------------------------------------------------------------
    public int32 GetNumAnguloCamaras()
    {
        return m_iNumAnguloCamaras;
    }
    //-------------------------------------------------------------------------
    public float GetAnguloCamaraDefecto()
    {
        // Without a camera table, the default angle is 0 and the default inclination is 40.
        if (m_iNumAnguloCamaras == 0)
            return 0.0f;
        else
            return m_pTablaAnguloCamaras[0].fAngulo;
    }
    //-------------------------------------------------------------------------
    public float GetInclinacionDefecto()
    {
        if (m_iNumAnguloCamaras == 0)
            return 40.0f;
        else
            return m_pTablaAnguloCamaras[0].fInclinacion;
    }
    //-------------------------------------------------------------------------
    public void InsertaBichoVentana(CBicho pBicho)
    {
        m_ListaVentanas.Inserta(pBicho);
    }
    //-------------------------------------------------------------------------
    public void SacaBichoVentana(CBicho pBicho)
    {
        m_ListaVentanas.Saca(pBicho);
    }
    //-------------------------------------------------------------------------
    public CLinkedListPtr<CBicho> GetListaBichosVentana()
    {
        return m_ListaVentanas;
    }
    //-------------------------------------------------------------------------
    public void InsertaBichoValla(CBicho pBicho)
    {
        m_ListaVallas.Inserta(pBicho);
    }
    //-------------------------------------------------------------------------
    public void SacaBichoValla(CBicho pBicho)
    {
        m_ListaVallas.Saca(pBicho);
    }
    //-------------------------------------------------------------------------
    public CLinkedListPtr<CBicho> GetListaBichosValla()
    {
        return m_ListaVallas;
    }
    //-------------------------------------------------------------------------
    public void InsertaBichoPuerta(CBicho pBicho)
    {
        m_ListaPuertas.Inserta(pBicho);
    }
    //-------------------------------------------------------------------------
    public void SacaBichoPuerta(CBicho pBicho)
    {
        m_ListaPuertas.Saca(pBicho);
    }
    //-------------------------------------------------------------------------
    public CLinkedListPtr<CBicho> GetListaBichosPuerta()
    {
        return m_ListaPuertas;
    }
    //-------------------------------------------------------------------------
    public int32 GetCamaraDefecto()
    {
        return m_iCamaraDefecto;
    }
    //-------------------------------------------------------------------------
    public bool GetSonidoPasosAmplio()
    {
        return m_bSonidoPasosAmplio;
    }
    //-------------------------------------------------------------------------
    public TVector3 GetPosDefecto()
    {
        return m_vPosDefecto;
    }
    //-------------------------------------------------------------------------
    public TVector3 GetPosGiro()
    {
        return m_vPosGiro;
    }
    //-------------------------------------------------------------------------
    public void SetPosGiro(TVector3 pos)
    {
        m_vPosGiro = pos;
    }
    //-------------------------------------------------------------------------
    public float GetZoomBase()
    {
        return m_fZoomBase;
    }
    //-------------------------------------------------------------------------
    public int32 GetCamaraMasCercana(float fGradosParam)
    {
        // Returns the index of the non-zenithal camera whose turn angle is closest to
        // fGradosParam. It returns -1 when there is no such camera, the scenario is not 2D, or
        // m_pEmv is null.
        int32 iRetorno = -1;
        if (GetEmv() != null && GetTipo() == TTipo.TIPO2D)
        {
            TAngulo tPos =
                new TAngulo();
            tPos.SetGrados(fGradosParam);
            int32 iNumCamaras = (int)GetEmv().GetNumCamaras();
            // Starting at 360 lets any difference under a full turn win.
            float fGradosRes = 360.0f;
            for (int32 i = 0; i < iNumCamaras; i++)
            {
                CCamaraEscenarioVisual pCamara =
                    GetEmv().GetCamara((uint)i);
                // Aquí no hay posición cenital
                if (pCamara != null && pCamara.EsZenital() == false)
                {
                    TAngulo tDif = new TAngulo();
                    // The difference comes from TAngulo.SetResta, and its absolute value in
                    // degrees is compared. Only a strictly smaller value replaces the best, so on
                    // a tie the earlier camera stays.
                    tDif.SetResta(pCamara.GetGiro(), tPos);
                    float fDif = math.abs(tDif.GetGrados());
                    if (fDif < fGradosRes)
                    {
                        fGradosRes = fDif;
                        iRetorno = i;
                    }
                }
            }
        }


        return iRetorno;
    }
    //-------------------------------------------------------------------------
    public CPolygon2Concavo GetContorno(uint iCamara)
    {
        // Returns the polygon of the last contour whose view equals iCamara, because the loop does
        // not stop at a match. Returns null when nothing matches or there is no table.
        CPolygon2Concavo pRetorno = null;

        if (m_paContornos != null)
        {
            for (int32 i = 0; i < m_iNumContornos; i++)
            {
                if (m_paContornos[i].uiVista == iCamara)
                {
                    pRetorno = m_paContornos[i].pContorno;
                }
            }
        }

        return pRetorno;
    }
    //-------------------------------------------------------------------------
    public int32 GetIndEscenarioAdicional(uint n)
    {
        // n must be below GetCantEscenariosAdicionales, since the array is indexed directly.
        return m_paEscenariosAdicionales[(int)n].iNumEscenario;
    }
    //-------------------------------------------------------------------------
    public bool HayEscenariosAdicionales()
    {
        return (m_uCantEscenariosAdicionales != 0);
    }
    //-------------------------------------------------------------------------
    public TInfoEscenarioAdicional GetInfoEscenarioAdicional(uint n)
    {
        return m_paEscenariosAdicionales[n].pInfo;
    }

    public uint GetCantEscenariosAdicionales()
    {
        return m_uCantEscenariosAdicionales;
    }
    //-------------------------------------------------------------------------
    public int32 GetDestinoBuceo()
    {
        return m_iDestinoBuceo;
    }
    //-------------------------------------------------------------------------
    public int32 GetDestinoSalidaBuceo()
    {
        return m_iDestinoSalidaBuceo;
    }
    //-------------------------------------------------------------------------
    public void SetNombre(string aName)
    {
        m_pacNombre = aName;
    }

    //-------------------------------------------------------------------------
    public int32 GetLuzAmbiente()
    {
        return m_iLuzAmbiente;
    }
    //-------------------------------------------------------------------------
    public bool EsNocturno()
    {
        return m_iLuzAmbiente == LUZAMBIENTE_NOCHE;
    }
    //-------------------------------------------------------------------------
    public bool EsVirado()
    {
        return m_iLuzAmbiente == LUZAMBIENTE_VIRADO;
    }
    //-------------------------------------------------------------------------
    public bool EsColorize()
    {
        return m_iLuzAmbiente == LUZAMBIENTE_COLORIZE;
    }
    //-------------------------------------------------------------------------
    public bool EsFrio()
    {
        return m_bEsFrio;
    }
    //-------------------------------------------------------------------------
    public int32 ZB_GetNum()
    {
        return m_iNumDestinoBuceo;
    }

    //-------------------------------------------------------------------------
    public int32 ZB_GetZonaOrigen(int32 i)
    {
        // An index at or past the count returns 0 instead of reading the table.
        if (i >= m_iNumDestinoBuceo)
            return 0;
        return m_pTablaDestinoBuceo[i].iZona;
    }
    //-------------------------------------------------------------------------
    public int32 ZB_GetEscenarioDestino(int32 i)
    {
        if (i >= m_iNumDestinoBuceo)
            return 0;
        return m_pTablaDestinoBuceo[i].iEscenarioDestino;
    }
    //-------------------------------------------------------------------------
    public bool ParedesSolidasFinMundo()
    {
        return m_bParedesSolidasFinalMundo;
    }
    //-------------------------------------------------------------------------
    public bool ParedesSolidasGolpeables()
    {
        return m_bParedesSolidasGolpeables;
    }
    //-------------------------------------------------------------------------
    public bool CalcInfoCamaraAutomatica(TSector pSec, ref int32 piZona,
        ref TInfoCamaraAutomatica.TTipo pTipo, ref float pfGiroPreferente,
        ref float pfInclinacionPreferente, ref float pfZoomPreferente,
        ref TVector3 pPosPreferente, ref float pfEscalaAngulo)
    {
        // Scans the presets in table order and copies the first one whose zone contains pSec into
        // the ref outputs. Returns false, and leaves the outputs untouched, for a null sector, no
        // table or no match.
        bool bRetorno = false;
        if (pSec != null && m_paTablaCamaraAutomatica != null)
        {
            for (int32 i = 0; !bRetorno && i < m_nNumCamarasAutomaticas; i++)
            {
                TInfoCamaraAutomatica tZona =
                    m_paTablaCamaraAutomatica[i];
                // Presets whose ZONA was unknown keep -1 and are never tested.
                if (tZona.iZona != -1)
                {
                    if (pSec.GetEstaEnZona((uint)tZona.iZona))
                    {
                        bRetorno = true;
                        piZona = m_paTablaCamaraAutomatica[i].iZona;
                        pTipo = tZona.Tipo;
                        pfGiroPreferente = tZona.fGiroPreferente;
                        pfInclinacionPreferente = tZona.fInclinacionPreferente;
                        pfZoomPreferente = tZona.fZoomPreferente;
                        pPosPreferente = tZona.posPreferente;
                        pfEscalaAngulo = tZona.fEscalaAngulo;
                        //
                    }
                }
            }
        }

        return bRetorno;
    }

    //-------------------------------------------------------------------------
    public bool TienePosicionFija()
    {
        // True only for a 3D scenario with m_pEmv set and a POSGIRO. Only x is compared with the
        // float.MaxValue marker.
        bool bRetorno = false;
        if (GetEmv() != null &&
            GetTipo() == TTipo.TIPO3D &&
            m_vPosGiro.x != float.MaxValue
           )
            bRetorno = true;
        return bRetorno;
    }

    //-------------------------------------------------------------------------
    public float GetZSuperficie(TSector pSector, TVector3 Pos)
    {
        // Returned when the limit type is NONE, or when a relative limit has no sector.
        float fRet = 100000000.0f;

        switch ((TTipoLimiteSuperior)m_iTipoLimiteSuperior)
        {
            case TTipoLimiteSuperior.LIMSUP_ABSOLUTO:
                fRet = m_fZSuperficie;
                break;
            case TTipoLimiteSuperior.LIMSUP_REL_SECTOR:
                // Example: m_fZSuperficie 200 and a sector height of 50 at Pos give 250.
                if (pSector != null)
                {
                    fRet =
                        pSector.GetAltura(Pos) + m_fZSuperficie;
                }
                break;
            default:
                break;
        }

        return fRet;
    }
    //-------------------------------------------------------------------------
    public float GetZSuperficie()
    {
        return m_fZSuperficie;
    }

    //-------------------------------------------------------------------------
    public uint8 GetBubblesColorR1()
    {
        return m_ucBubblesColorR1;
    }
    //-------------------------------------------------------------------------
    public uint8 GetBubblesColorG1()
    {
        return m_ucBubblesColorG1;
    }
    //-------------------------------------------------------------------------
    public uint8 GetBubblesColorB1()
    {
        return m_ucBubblesColorB1;
    }
    //-------------------------------------------------------------------------
    public uint8 GetBubblesColorR2()
    {
        return m_ucBubblesColorR2;
    }
    //-------------------------------------------------------------------------
    public uint8 GetBubblesColorG2()
    {
        return m_ucBubblesColorG2;
    }
    //-------------------------------------------------------------------------
    public uint8 GetBubblesColorB2()
    {
        return m_ucBubblesColorB2;
    }
    //-------------------------------------------------------------------------
    public uint8 GetSombraColorR()
    {
        return m_uSombraR;
    }
    //-------------------------------------------------------------------------
    public uint8 GetSombraColorG()
    {
        return m_uSombraG;
    }
    //-------------------------------------------------------------------------
    public uint8 GetSombraColorB()
    {
        return m_uSombraB;
    }
    //-------------------------------------------------------------------------
    public uint8 GetSombraColorRAlternativo()
    {
        return m_uSombraRAlternativo;
    }
    //-------------------------------------------------------------------------
    public uint8 GetSombraColorGAlternativo()
    {
        return m_uSombraGAlternativo;
    }
    //-------------------------------------------------------------------------
    public uint8 GetSombraColorBAlternativo()
    {
        return m_uSombraBAlternativo;
    }
    //-------------------------------------------------------------------------
    public float GetSombraAngulo()
    {
        return m_fAnguloSombra;
    }
    //-------------------------------------------------------------------------
    public float GetSombraElong()
    {
        return m_fElongSombra;
    }

    //-------------------------------------------------------------------------
    public uint GetNumZonasConSombraAlternativa()
    {
        return m_uNumZonasDeSombraAlternativa;
    }

    //-------------------------------------------------------------------------
    public int32 GetZonaConSombraAlternativa(uint i)
    {
        // i must be below 2, the array size. Read GetNumZonasConSombraAlternativa first to know
        // how many slots are valid.
        return m_paZonasSombraAlternativa[i];
    }
    //-------------------------------------------------------------------------
    public TTipoLimite3D GetTipoLimite3D()
    {
        return m_TipoLimite3D;
    }

    //-------------------------------------------------------------------------
    public bool TieneColorVistaAlemanCerca()
    {
        return m_bTieneColorAlemanCerca;
    }

    //-------------------------------------------------------------------------
    public bool TieneColorVistaAlemanLejos()
    {
        return m_bTieneColorAlemanLejos;
    }

    //-------------------------------------------------------------------------
    public bool TieneColorVistaAlemanRangoFoco()
    {
        return m_bTieneColorAlemanRangoFoco;
    }

    //-------------------------------------------------------------------------
    public bool TieneColorVistaAliadoCerca()
    {
        return m_bTieneColorAliadoCerca;
    }

    //-------------------------------------------------------------------------
    public bool TieneColorVistaAliadoLejos()
    {
        return m_bTieneColorAliadoLejos;
    }

    //-------------------------------------------------------------------------
    public bool TieneColorVistaAliadoRangoFoco()
    {
        return m_bTieneColorAliadoRangoFoco;
    }

    //-------------------------------------------------------------------------
    public bool GetEsDeformableAgua()
    {
        return (m_bDeformableAgua);
    }
    //-------------------------------------------------------------------------
    public bool TieneCamarasAutomaticas()
    {
        return (m_nNumCamarasAutomaticas > 0);
    }
    //-------------------------------------------------------------------------
    public bool MirarConCamaraSubjetiva()
    {
        if (((uint)TFlagsEscenario.FL_MIRAR_EN_SUBJETIVA & m_uFlagsEscenario) == 0)
            return false;

        return true;
    }

    //-------------------------------------------------------------------------
    public bool IsUnderwater()
    {
        // The scenario counts as underwater when its water is deformable or its music name equals
        // "AGUA" exactly; string equality here is case-sensitive.
        if (m_bDeformableAgua)
            return true;

        if (m_szMusica == "AGUA")
            return true;

        return false;
    }

    //-------------------------------------------------------------------------
    public uint GetIdDestruccionMapa(string pszDestruccion)
    {
        // uint.MaxValue when there is no visual object or no destruction manager; otherwise the
        // manager's id for the name, cast to uint.
        uint uiRetorno = uint.MaxValue;
        if (m_pEmv != null)
        {
            CGestorDestruccionesMapa pGestorDestrucciones = m_pEmv.GetGestorDestrucciones();
            if (pGestorDestrucciones != null) uiRetorno = (uint)pGestorDestrucciones.GetId(pszDestruccion);
        }
        return uiRetorno;
    }
    //-------------------------------------------------------------------------
    public int32 ActivaDestruccionMapa(uint uIDDestruccion, bool bActiva)
    {
        // Keeps m_DestruccionesMapa in step with the destruction manager. Switching on an id not
        // yet listed turns it on and records it; switching off a listed id turns it off and
        // removes it. Repeated requests do nothing, an id of uint.MaxValue is ignored, and the
        // result is always RET_OK.
        if (m_pEmv != null && uIDDestruccion != uint.MaxValue)
        {
            CGestorDestruccionesMapa pGestorDestrucciones = m_pEmv.GetGestorDestrucciones();
            if (pGestorDestrucciones != null)
            {
                //-- buscar ocurrencia
                bool bExistia = false;
                //-- mirar a ver si ya esta en la lista
                m_TDestruccionMapa_Iter.Set(m_DestruccionesMapa, true);
                // The search stops on the match without advancing, so BorraAct below removes
                // exactly that entry.
                while (!m_TDestruccionMapa_Iter.IsAtEnd && !bExistia)
                {
                    TDestruccionMapa pDestruccion = (TDestruccionMapa)m_TDestruccionMapa_Iter;
                    if (pDestruccion.uidDestruccion == uIDDestruccion) bExistia = true;
                    else m_TDestruccionMapa_Iter++;
                }
                //-- Nuevo

                if (bActiva)
                {
                    if (!bExistia)
                    {
                        pGestorDestrucciones.Enciende(uIDDestruccion);

                        TDestruccionMapa pDestruccion = new TDestruccionMapa();

                        pDestruccion.uidDestruccion = uIDDestruccion;

                        m_DestruccionesMapa.Inserta(pDestruccion);
                    }
                }
                else
                {
                    if (bExistia)
                    {
                        pGestorDestrucciones.Apaga(uIDDestruccion);
                        m_TDestruccionMapa_Iter.BorraAct();
                    }
                }

                // Ends the shared iterator so the next user can set it again.
                m_TDestruccionMapa_Iter.End();
            }
        }

        return Base.RET_OK;
    }
    //-------------------------------------------------------------------------
    public string GetNombreFile()
    {
        return m_pacFichero;
    }

    //-------------------------------------------------------------------------
    public bool SePuedeMirarConPrismaticos()
    {
        return (m_bSePuedeMirarConPrismaticos);
    }
    //----------------------------------------------------------------------------
    public float GetClosestRiverPoint(TVector3 _vOrig, ref TVector3 _vDest)
    {
        // Stays float.MaxValue, with _vDest untouched, when no river line has at least two points.
        float fMinDist = float.MaxValue;
        for (uint i = 0; i < m_uRiverLinesCount; ++i)
        {
            TRiverLine pRiverLine = m_apRiverLines[i];
            // One pass per segment between points j and j+1; lines with fewer than two points are
            // skipped.
            for (uint j = 0, uiEndJ = pRiverLine.uNumPoints; j + 1 < uiEndJ; ++j)
            {
                TVector3 vShortestPoint;
                vShortestPoint = default(TVector3);
                TVector3 vAB = pRiverLine.apPoints[j];
                TVector3 vCD = pRiverLine.apPoints[j + 1];

                float fMultX = vCD.x - vAB.x;
                float fMultY = vCD.y - vAB.y;

                float fProyAB = 0.0f;
                float fDistPerp = 0.0f;
                // Projects the origin onto the segment's line in the XY plane. fProyAB is the
                // position along the segment (0 at vAB, 1 at vCD, as the interpolation below uses
                // it), and fDistPerp is the distance to that line.
                Geometry.geom2d_project_point_on_line(_vOrig.x, _vOrig.y,
                    vAB.x, vAB.y,
                    fMultX, fMultY,
                    ref fProyAB, ref fDistPerp
                );
                //------
                if (fProyAB < 0)
                {
                    // Before the start, the nearest point is vAB itself and the distance is the
                    // full vector distance; past the end, vCD is used in the same way.
                    fDistPerp = GlobalMembers.DistVector(_vOrig, vAB);
                    vShortestPoint = vAB;
                }
                else if (fProyAB > 1)
                {
                    fDistPerp = GlobalMembers.DistVector(_vOrig, vCD);
                    vShortestPoint = vCD;
                }
                else
                {
                    // Inside the segment, the point is interpolated in x and y only, and z stays
                    // 0. Example: segment (0,0)-(10,0) and origin (4,3) give fProyAB 0.4 and the
                    // point (4,0).
                    vShortestPoint.x = vAB.x + fProyAB * fMultX;
                    vShortestPoint.y = vAB.y + fProyAB * fMultY;
                }
                //------
                if (math.abs(fDistPerp) < fMinDist)
                {
                    // Only a strictly smaller distance replaces the result, so among equal
                    // distances the first segment found wins.
                    fMinDist = math.abs(fDistPerp);
                    _vDest = vShortestPoint;
                }
            }
        }

        return fMinDist;
    }
    //-------------------------------------------------------------------------
    public bool EstaPintandoseActualmente()
    {
        return m_DatosDinamicos.bPintandose;
    }

    //-------------------------------------------------------------------------
    public int32 GetNumSpeed()
    {
        return m_iNumSpeedAgua;
    }

    //-------------------------------------------------------------------------
    public TSpeedAgua GetSpeedAgua(int32 iNum)
    {
        return m_paSpeedAgua[iNum];
    }
    //-------------------------------------------------------------------------
    public int32 GetNumLineasRoce()
    {
        return m_iNumLineasRoce;
    }
    //-------------------------------------------------------------------------
    public CLineaRoce GetLineaRoce(int32 iNum)
    {
        return m_paLineasRoce[iNum];
    }

    //-------------------------------------------------------------------------
    public float GetAlturaVisionDummysVentana(int32 iInd)
    {
        return m_TablaAlturasVisionDummysVentana[iInd];
    }
    //-------------------------------------------------------------------------
    public float GetFactorVisionDummysVentana(int32 iInd)
    {
        return m_TablaFactoresVisionDummysVentana[iInd];
    }

    //-------------------------------------------------------------------------
    public void SetPintadoDuranteEsteTick()
    {
        m_DatosDinamicos.bPintadoDuranteEsteTick = true;
    }
    //-------------------------------------------------------------------------
    public void ClearPintadoDuranteEsteTick()
    {
        m_DatosDinamicos.bPintadoDuranteEsteTick = false;
    }
    //-------------------------------------------------------------------------
    public bool IsPintadoDuranteEsteTick()
    {
        return m_DatosDinamicos.bPintadoDuranteEsteTick;
    }

    //-------------------------------------------------------------------------
    public void AvanzaTiempoParaDescarga()
    {
        // Counts down one tick per call and stops at 0.
        if (m_DatosDinamicos.iTicksParaDescarga > 0)
            m_DatosDinamicos.iTicksParaDescarga--;
    }
    //-------------------------------------------------------------------------
    public int32 GetTicksParaDescarga()
    {
        return (m_DatosDinamicos.iTicksParaDescarga);
    }
    //-------------------------------------------------------------------------
    public void ResetTicksParaDescarga(int32 iTicks)
    {
        m_DatosDinamicos.iTicksParaDescarga = iTicks;
    }

    //-------------------------------------------------------------------------
    public bool EstanDatosGraficosEnMemoria()
    {
        return (m_DatosDinamicos.bDatosGraficosEnMemoria);
    }
    //-------------------------------------------------------------------------
    public bool EsDescargable()
    {
        return (m_DatosDinamicos.bEsDescargable);
    }
    //-------------------------------------------------------------------------
    public void SetDescargable(bool bPar)
    {
        m_DatosDinamicos.bEsDescargable = bPar;
    }
    //-------------------------------------------------------------------------
    public void IncBichosFijaEsc()
    {
        m_DatosDinamicos.iCantBichosFijaEsc++;
    }
    //-------------------------------------------------------------------------
    public void DecBichosFijaEsc()
    {
        m_DatosDinamicos.iCantBichosFijaEsc--;
    }
    //-------------------------------------------------------------------------
    public int32 GetCantBichosFijaEsc()
    {
        return (m_DatosDinamicos.iCantBichosFijaEsc);
    }
    //-------------------------------------------------------------------------
    public void SetCamarasPintandose(uint afCamaras)
    {
        m_DatosDinamicos.uCamarasPintandose = afCamaras;
    }
    //-------------------------------------------------------------------------
    public void SetCamaraPintandose(uint nCamara)
    {
        // Adds the bit for camera nCamara to the current mask; camera 3 adds 8. A uint shift uses
        // only the low five bits of the count, so camera 32 maps to bit 0.
        uint uiCamara = 1;
        uiCamara <<= (int)nCamara;
        m_DatosDinamicos.uCamarasPintandose |= uiCamara;
    }
    public void SetPintandoseActualmente(bool bSet)
    {
        m_DatosDinamicos.bPintandose = bSet;
    }

    //-------------------------------------------------------------------------
    public void CargaDatosGraficos()
    {
        // The full path is the directory plus the file name, as in Load.
        string szF = String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                 m_pacDirectorio, m_pacFichero);
        // Only 3D scenarios load geometry here. A 2D scenario loaded everything in Load, so for it
        // this does nothing.
        if (m_Tipo == TTipo.TIPO3D)
        {
            m_pEmv.CargaEscenario3D(szF);
            //
            m_DatosDinamicos.bDatosGraficosEnMemoria = true;
            // Block changes queued while the background was not ready are applied now that the
            // geometry is loaded.
            ActualizaBloquesPendientes();
        }
    }
    //-------------------------------------------------------------------------
    public void DescargaDatosGraficos()
    {
        if (m_Tipo == TTipo.TIPO3D)
        {
            m_pEmv.DescargaEscenario3D();
            m_DatosDinamicos.bDatosGraficosEnMemoria = false;
        }
    }
    //-------------------------------------------------------------------------
    public void CargaDatosGraficosSiNoEstan()
    {
        if (!m_DatosDinamicos.bDatosGraficosEnMemoria) CargaDatosGraficos();
    }
    //-------------------------------------------------------------------------
    public void DescargaDatosGraficosSiEstan()
    {
        if (m_DatosDinamicos.bDatosGraficosEnMemoria) DescargaDatosGraficos();
    }
    //-----------------------------------------------------------------------------
    public string GetMusica()
    {
        return (m_szMusica);
    }
    //-----------------------------------------------------------------------------
    public bool TieneEscenariosResonantes()
    {
        return (m_uNumEscenariosResonantes != 0);
    }
    //-----------------------------------------------------------------------------
    public void NotificaSonidoLogico(TSonLog _pSonLog)
    {
        // For every resonant scenario that has a sector map, inserts the sound as non-resonant at
        // the centroid of that map's first sector. That map must have at least one sector.
        if (m_uNumEscenariosResonantes != 0)
        {
            for (uint i = 0; i < m_uNumEscenariosResonantes; ++i)
            {
                TEscenarioResonante pEscenarioResonante =
                    m_pEscenariosResonantes[i];
                CMapa pMapa =
                    Globals.g_pMundo.GetMapaSectoresById(
                        pEscenarioResonante.iID);
                if (pMapa != null)
                {
                    TSector pSector = pMapa.GetSectores()[0];
                    TVector3 vPos = pSector.GetCentroide();
                    CGestorSonidosLogicos pGestorSonidosLogicos =
                        Globals.g_pMundo.GetpSonidosLogicos();
                    if (pGestorSonidosLogicos != null)
                        pGestorSonidosLogicos.InsertaSonidoLogico_NoResonante(
                            _pSonLog, vPos, pSector);
                }
            }
        }
    }
    //-----------------------------------------------------------------------------
    public bool GetUsaCfgControladorLimitesStandard()
    {
        if (m_pCtrlLimites3d == null)
            return false;
        else
            return m_pCtrlLimites3d.bUsaCfgStandard;
    }

    //-----------------------------------------------------------------------------
    public TPivotado3d.TTipoPivotado3d GetTipoPivotado3d()
    {
        TPivotado3d.TTipoPivotado3d iRetorno = TPivotado3d.TTipoPivotado3d.TPV3D_NULO;
        if (m_pCtrlLimites3d != null && m_pCtrlLimites3d.pPivotado3d != null)
            iRetorno = m_pCtrlLimites3d.pPivotado3d.TipoPivotado;
        return iRetorno;
    }

    //-----------------------------------------------------------------------------
    public float GetRadioPivotado3d_LimiteCircular()
    {
        // 1 unless the pivot is LIMITE_CIRCULAR.
        float fRetorno = 1.0f;
        if (m_pCtrlLimites3d != null &&
            m_pCtrlLimites3d.pPivotado3d != null &&
            m_pCtrlLimites3d.pPivotado3d.TipoPivotado ==
            TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR)
            fRetorno = m_pCtrlLimites3d.pPivotado3d.u.fRadio_LimiteCircular;
        return fRetorno;
    }
    //-----------------------------------------------------------------------------
    public float GetZoomNoScrollPivotado3D_TiendeAPosGiro()
    {
        // 1 unless the pivot is TIENDE_A_POSGIRO. A default controller from
        // Init_ControladorLimitesFalso never sets the value, so it returns 0.
        float fRetorno = 1.0f;
        if (m_pCtrlLimites3d != null &&
            m_pCtrlLimites3d.pPivotado3d != null &&
            m_pCtrlLimites3d.pPivotado3d.TipoPivotado ==
            TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO)
            fRetorno = m_pCtrlLimites3d.pPivotado3d.u.fZoomNoScroll_TiendeAPosGiro;
        return fRetorno;
    }
    //-----------------------------------------------------------------------------
    public uint GetCantPuntosPivotado3D_Polilinea()
    {
        // 0 unless the pivot is POLILINEA.
        uint uiRetorno = 0;
        if (m_pCtrlLimites3d != null &&
            m_pCtrlLimites3d.pPivotado3d != null &&
            m_pCtrlLimites3d.pPivotado3d.TipoPivotado ==
            TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA)
            uiRetorno = m_pCtrlLimites3d.pPivotado3d.u.poli.uCantPuntos;
        return uiRetorno;
    }
    //-----------------------------------------------------------------------------
    public TVector3[] GetPuntosPivotado3D_Polilinea()
    {
        TVector3[] ParrRetorno = null;
        if (m_pCtrlLimites3d != null &&
            m_pCtrlLimites3d.pPivotado3d != null &&
            m_pCtrlLimites3d.pPivotado3d.TipoPivotado ==
            TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA)
            ParrRetorno = m_pCtrlLimites3d.pPivotado3d.u.poli.paPuntos;
        return ParrRetorno;
    }
    //-----------------------------------------------------------------------------
    public bool GetTieneCajaLimite3dInicializada()
    {
        return m_pCtrlLimites3d != null &&
               m_pCtrlLimites3d.pCajaLimite3d != null;
    }
    //-----------------------------------------------------------------------------
    public TVector3[] GetArrayVertexCajaLimite3d()
    {
        if (m_pCtrlLimites3d == null || m_pCtrlLimites3d.pCajaLimite3d == null)
            return null;
        else
            return m_pCtrlLimites3d.pCajaLimite3d.avVertex;
    }
    //-----------------------------------------------------------------------------
    public bool GetTieneCajaZoomMaximo3dInicializada()
    {
        return m_pCtrlLimites3d != null &&
               m_pCtrlLimites3d.pCajaZoomMaximo3d != null;
    }
    //-----------------------------------------------------------------------------
    public TVector3[] GetArrayVertexCajaZoomMaximo3d()
    {
        if (m_pCtrlLimites3d == null || m_pCtrlLimites3d.pCajaZoomMaximo3d == null)
            return null;
        else
            return m_pCtrlLimites3d.pCajaZoomMaximo3d.avVertex;
    }

    //------------ESCENARIO 3D----------------------------------------------------
    public uint GetNumBloquePorToken(string pszToken)
    {
        // 0 for a 2D scenario or when there is no background; otherwise the background's index for
        // the block name, cast to uint.
        uint uiRet = 0;
        if (m_Tipo == TTipo.TIPO3D)
            if (m_pEmv != null)
                if (m_pEmv.GetFondo3d() != null)
                    uiRet = (uint)m_pEmv.GetFondo3d().GetBloqueByName(pszToken);
        return uiRet;
    }
    //-----------------------------------------------------------------------------
    public void ActivaBloque(string pszToken)
    {
        // When the background is ready, sets the block's bit, sends the whole mask and refreshes
        // the scenario. Otherwise queues the name for ActualizaBloquesPendientes.
        if (m_Tipo == TTipo.TIPO3D)
            if (m_pEmv != null)
                if (m_pEmv.GetFondo3d() != null)
                {
                    if (m_pEmv.GetFondo3d().IsOk())
                    {
                        uint uiBloque = GetNumBloquePorToken(pszToken);
                        uint uiMask = (uint)1 << (int)(uiBloque & 0x1F);
                        // Example: block 35 goes to word 1 with mask 1 << 3 = 8.
                        m_aBloquesActivos[uiBloque >= 32 ? 1 : 0] |= uiMask;
                        //
                        m_pEmv.GetFondo3d().SetBloquesActivos(m_aBloquesActivos);
                        m_pEmv.UpdateEscenario();
                    }
                    else
                    {
                        // Se inserta en la cola para cuando se pueda desencolar el fondo
                        CToken pToken = new CToken();
                        pToken.SetString(pszToken);
                        m_BloquesPendientesActivar.Inserta(pToken);
                    }
                }
    }
    //-----------------------------------------------------------------------------
    public void DesactivaBloque(string pszToken)
    {
        // Mirror of ActivaBloque: clears the bit when the background is ready, or queues the name
        // for deactivation.
        if (m_Tipo == TTipo.TIPO3D)
            if (m_pEmv != null)
                if (m_pEmv.GetFondo3d() != null)
                {
                    if (m_pEmv.GetFondo3d().IsOk())
                    {
                        uint uiBloque = GetNumBloquePorToken(pszToken);
                        uint uiMask = 1u << (int)(uiBloque & 0x1F);
                        m_aBloquesActivos[uiBloque >= 32 ? 1 : 0] &= ~uiMask;
                        //
                        m_pEmv.GetFondo3d().SetBloquesActivos(m_aBloquesActivos);
                        m_pEmv.UpdateEscenario();
                    }
                    else
                    {
                        // Se inserta en la cola para cuando se pueda desencolar el fondo
                        CToken pToken = new CToken();
                        pToken.SetString(pszToken);
                        m_BloquesPendientesDesactivar.Inserta(pToken);
                    }
                }
    }

    //-----------------------------------------------------------------------------
    public void SetBloqueSinZBuffer(string pszToken)
    {
        // Marks a block as drawn without z-buffer, or queues it. The no-z mask is only ever added
        // to here.
        if (m_Tipo == TTipo.TIPO3D)
            if (m_pEmv != null)
                if (m_pEmv.GetFondo3d() != null)
                {
                    if (m_pEmv.GetFondo3d().IsOk())
                    {
                        uint uiBloque = GetNumBloquePorToken(pszToken);
                        uint uiMask = (uint)1 << (int)(uiBloque & 0x1F);
                        m_aBloquesNoZ[uiBloque >= 32 ? 1 : 0] |= uiMask;
                        //
                        m_pEmv.GetFondo3d().SetBloquesSinZBuffer(m_aBloquesNoZ);
                        m_pEmv.UpdateEscenario();
                    }
                    else
                    {
                        // Se inserta en la cola para cuando se pueda desencolar el fondo
                        CToken pToken = new CToken();
                        pToken.SetString(pszToken);
                        m_BloquesPendientesSinZBuffer.Inserta(pToken);
                    }
                }
    }
    //-----------------------------------------------------------------------------
    public void SetBloquesActivos(uint[] aBloquesActivos)
    {
        // Copies both words and passes the caller's array to the background. Unlike ActivaBloque,
        // it does not refresh the scenario. aBloquesActivos must have at least two entries.
        if (m_Tipo == TTipo.TIPO3D)
            if (m_pEmv != null)
                if (m_pEmv.GetFondo3d() != null)
                {
                    m_aBloquesActivos[0] = aBloquesActivos[0];
                    m_aBloquesActivos[1] = aBloquesActivos[1];
                    m_pEmv.GetFondo3d().SetBloquesActivos(aBloquesActivos);
                }
    }
    //-----------------------------------------------------------------------------
    public uint[] GetBloquesActivos()
    {
        return (m_aBloquesActivos);
    }

    //-------------------------------------------------------------------------
    public bool TieneCorrespondenciaEnMapa2D()
    {
        return (m_CorrespondenciaExterior.TipoCorrespondencia != CORRESPONDENCIA_NULA);
    }
    //-------------------------------------------------------------------------
    public TVector3 CogerCorrespondenciaEnMapa2D(TDescriptorPosicion pDescPos)
    {
        // PUNTUAL returns the fixed point, ZONAL maps the given position, and SINCRONA returns the
        // position unchanged. NULA, or any other value, gives the zero vector.
        TVector3 vBuscada = TVector3.Zero;
        switch (m_CorrespondenciaExterior.TipoCorrespondencia)
        {
            case CORRESPONDENCIA_PUNTUAL:
                vBuscada = m_CorrespondenciaExterior.Posicion.Punto;
                break;
            case CORRESPONDENCIA_ZONAL:
                vBuscada = CalcularCorrespondenciaZonal(pDescPos);
                break;
            case CORRESPONDENCIA_SINCRONA:
                vBuscada = pDescPos.Posicion;
                break;
        }

        return (vBuscada);
    }

    //-------------------------------------------------------------------------
    public TVector3 CogerCorrespondenciaEnMapa2D()
    {
        TVector3 vBuscada = TVector3.Zero;
        uint uiTipo = m_CorrespondenciaExterior.TipoCorrespondencia;
        switch (uiTipo)
        {
            case CORRESPONDENCIA_PUNTUAL:
                vBuscada = m_CorrespondenciaExterior.Posicion.Punto;
                break;
            case CORRESPONDENCIA_ZONAL:
                // With no position given, the zonal case maps the midpoint of the two interior
                // corners.
                TDescriptorPosicion pDescPos = new TDescriptorPosicion();
                pDescPos.Posicion.x =
                    (m_CorrespondenciaExterior.Posicion.Zona.PuntoUnoInterior.x +
                     m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.x) / 2.0f;
                pDescPos.Posicion.y =
                    (m_CorrespondenciaExterior.Posicion.Zona.PuntoUnoInterior.y +
                     m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.y) / 2.0f;
                pDescPos.Posicion.z =
                    (m_CorrespondenciaExterior.Posicion.Zona.PuntoUnoInterior.z +
                     m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.z) / 2.0f;
                vBuscada = CalcularCorrespondenciaZonal(pDescPos);
                break;
            case CORRESPONDENCIA_SINCRONA:
                // SINCRONA uses the turn position; if POSGIRO was never set, this is the
                // float.MaxValue marker.
                vBuscada.x = GetPosGiro().x;
                vBuscada.y = GetPosGiro().y;
                vBuscada.z = GetPosGiro().z;
                break;
        }

        return (vBuscada);
    }

    //-------------------------------------------------------------------------
    public bool IdCambioYUVAfectaMascaraAgua(uint _uIDCambio)
    {
        // Returns true when the id is not in the list of changes that leave the water alone.
        // Example with list {5, 9}: id 9 gives false and id 4 gives true.
        bool bAfectado = false;
        for (uint i = 0; !bAfectado && i < m_uNumIDSCambiosYUVAgua; ++i)
        {
            bAfectado = (_uIDCambio == m_apIDSCambiosYUVAgua[i]);
        }
        return (!bAfectado);
    }
    //-------------------------------------------------------------------------
    public void NotificaSustitucionYUV(uint uIDSustitucion)
    {
        // Only the first 8 notifications are recorded; later ones are dropped.
        if (m_uNumCambiosYUVRealizados < 8)
            m_apCambiosYUVRealizados[m_uNumCambiosYUVRealizados++] = uIDSustitucion;
    }
    //-------------------------------------------------------------------------
    public CDynamicSet<TDescriptorPosicion> GetPuntosInteresantes()
    {
        return m_PuntosInteresantes;
    }
    //-------------------------------------------------------------------------
    public int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reading starts from the BorraVars defaults, so fields the stream does not contain
            // keep known values.
            BorraVars();
        }

        // An object that was not ready stores only this flag.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_fZoomBase = _pRW.savType(m_fZoomBase);

            m_uEscenario = _pRW.savType(m_uEscenario);
            m_uEscenarioPadre = _pRW.savType(m_uEscenarioPadre);
            m_iLuzAmbiente = _pRW.savType(m_iLuzAmbiente);
            m_bParedesSolidasFinalMundo = _pRW.savType(m_bParedesSolidasFinalMundo);
            m_bParedesSolidasGolpeables = _pRW.savType(m_bParedesSolidasGolpeables);
            m_bEsFrio = _pRW.savType(m_bEsFrio);

            //*** tempestad ***
            m_bNevando = _pRW.savType(m_bNevando);
            m_bLloviendo = _pRW.savType(m_bLloviendo);
            m_uPrimerTickLluvia = _pRW.savType(m_uPrimerTickLluvia);
            m_bGestorMeteorologicoDuranteBriefing = _pRW.savType(m_bGestorMeteorologicoDuranteBriefing);

            // Pad words: zero is written and the value read back is discarded. They only keep the
            // layout fixed.
            _pRW.savType(0u); //pad
            _pRW.savType(0u); //pad
            _pRW.savType(0u); //pad

            m_bTieneColorAlemanCerca = _pRW.savType(m_bTieneColorAlemanCerca);
            m_bTieneColorAlemanLejos = _pRW.savType(m_bTieneColorAlemanLejos);
            m_bTieneColorAlemanRangoFoco = _pRW.savType(m_bTieneColorAlemanRangoFoco);
            _pRW.savType(0u); //pad
            m_bDeformableAgua = _pRW.savType(m_bDeformableAgua); //bool
            _pRW.savType(0u); //pad
            _pRW.savType(0u); //pad
            _pRW.savType(0u); //pad

            m_bTieneColorAliadoCerca = _pRW.savType(m_bTieneColorAliadoCerca);

            m_bTieneColorAliadoLejos = _pRW.savType(m_bTieneColorAliadoLejos);

            m_bTieneColorAliadoRangoFoco = _pRW.savType(m_bTieneColorAliadoRangoFoco);

            // Each enum goes through a single byte.
            m_TipoLimite3D = (TTipoLimite3D)_pRW.savType((uint8)m_TipoLimite3D);
            m_iTipoLimiteSuperior = _pRW.savType(m_iTipoLimiteSuperior);
            m_fZSuperficie = _pRW.savType(m_fZSuperficie);
            m_Tipo = (TTipo)_pRW.savType((uint8)m_Tipo);
            m_iCamaraDefecto = _pRW.savType(m_iCamaraDefecto);
            m_bSonidoPasosAmplio = _pRW.savType(m_bSonidoPasosAmplio);

            m_TablaAlturasVisionDummysVentana =
                _pRW.savStandardSerialise(m_TablaAlturasVisionDummysVentana);
            m_TablaFactoresVisionDummysVentana =
                _pRW.savStandardSerialise(m_TablaFactoresVisionDummysVentana);

            m_vPosDefecto =
                _pRW.savType(m_vPosDefecto);
            m_vPosGiro=_pRW.savType(m_vPosGiro);

            m_iDestinoBuceo = _pRW.savType(m_iDestinoBuceo);
            // Each count is stored next to its array but separately from it, and the loops run
            // after a read trust the count.
            m_uCantEscenariosAdicionales
                = _pRW.savType(m_uCantEscenariosAdicionales);
            m_paEscenariosAdicionales = _pRW.savSerialiseArray(m_paEscenariosAdicionales);

            m_iDestinoSalidaBuceo = _pRW.savType(m_iDestinoSalidaBuceo);

            m_pacNombre =
                _pRW.savStandardSerialise(m_pacNombre);

            m_pszFileAgua = _pRW.savStandardSerialise(m_pszFileAgua);

            m_pszPaletaNocheAgua = _pRW.savStandardSerialise(m_pszPaletaNocheAgua);

            m_pszFileSuperBitmaps = _pRW.savStandardSerialise(m_pszFileSuperBitmaps);

            m_pacDirectorio = _pRW.savStandardSerialise(m_pacDirectorio);
            m_pacFichero = _pRW.savStandardSerialise(m_pacFichero);

            // The creature lists are stored as pointer lists.
            _pRW.SavSerialisePtrList(m_ListaVentanas);
            _pRW.SavSerialisePtrList(m_ListaVallas);
            _pRW.SavSerialisePtrList(m_ListaPuertas);
            m_iNumAnguloCamaras = _pRW.savType(m_iNumAnguloCamaras);
            m_iNumDestinoBuceo = _pRW.savType(m_iNumDestinoBuceo);
            m_nNumCamarasAutomaticas = _pRW.savType(m_nNumCamarasAutomaticas);
            m_iNumSpeedAgua = _pRW.savType(m_iNumSpeedAgua);
            m_paSpeedAgua = _pRW.savSerialiseArray(m_paSpeedAgua);
            m_iNumLineasRoce = _pRW.savType(m_iNumLineasRoce);
            m_paLineasRoce = _pRW.savSerialiseArray(m_paLineasRoce);

            m_iNumContornos = _pRW.savType(m_iNumContornos);
            m_paContornos = _pRW.savSerialiseArray(m_paContornos);

            m_pTablaAnguloCamaras = _pRW.savSerialiseArray(m_pTablaAnguloCamaras);
            m_pTablaDestinoBuceo = _pRW.savSerialiseArray(m_pTablaDestinoBuceo);
            m_paTablaCamaraAutomatica = _pRW.savSerialiseArray(m_paTablaCamaraAutomatica);

            m_ucBubblesColorR1 = _pRW.savType(m_ucBubblesColorR1);
            m_ucBubblesColorG1 = _pRW.savType(m_ucBubblesColorG1);
            m_ucBubblesColorB1 = _pRW.savType(m_ucBubblesColorB1);
            m_ucBubblesColorR2 = _pRW.savType(m_ucBubblesColorR2);
            m_ucBubblesColorG2 = _pRW.savType(m_ucBubblesColorG2);
            m_ucBubblesColorB2 = _pRW.savType(m_ucBubblesColorB2);

            m_uSombraR = _pRW.savType(m_uSombraR);
            m_uSombraG = _pRW.savType(m_uSombraG);
            m_uSombraB = _pRW.savType(m_uSombraB);
            m_uSombraRAlternativo = _pRW.savType(m_uSombraRAlternativo);
            m_uSombraGAlternativo = _pRW.savType(m_uSombraGAlternativo);
            m_uSombraBAlternativo = _pRW.savType(m_uSombraBAlternativo);
            m_fAnguloSombra = _pRW.savType(m_fAnguloSombra);
            m_fElongSombra = _pRW.savType(m_fElongSombra);
            m_uNumZonasDeSombraAlternativa = _pRW.savType(m_uNumZonasDeSombraAlternativa);
            m_paZonasSombraAlternativa =
                _pRW.savStandardSerialise(m_paZonasSombraAlternativa);
            //-----------------------

            _pRW.SavSerialiseList(m_DestruccionesMapa);
            m_DatosDinamicos.Serialise(_pRW);
            m_bSePuedeMirarConPrismaticos = _pRW.savType(m_bSePuedeMirarConPrismaticos);
            m_bAplicarCurvaAmbienteAgua = _pRW.savType(m_bAplicarCurvaAmbienteAgua);
            m_uNumEscenariosResonantes = _pRW.savType(m_uNumEscenariosResonantes);
            m_pEscenariosResonantes =
                _pRW.savSerialiseArray(m_pEscenariosResonantes);
            m_uRiverLinesCount = _pRW.savType(m_uRiverLinesCount);
            m_szMusica = _pRW.savStandardSerialise(m_szMusica);

            m_apRiverLines = _pRW.savSerialiseArray(m_apRiverLines);

            _pRW.savSerialiseInstance(ref m_pCtrlLimites3d);

            // Block masks are stored as they are; the pending activate and deactivate queues are
            // stored by MiSav.
            m_aBloquesActivos = _pRW.savStandardSerialise(m_aBloquesActivos);
            m_aBloquesNoZ = _pRW.savStandardSerialise(m_aBloquesNoZ);

            m_PuntosInteresantes =
                _pRW.savSerialiseSet(m_PuntosInteresantes);
            m_CorrespondenciaExterior.Serialise(_pRW);

            m_uFlagsEscenario = _pRW.savType(m_uFlagsEscenario);

            m_uNumIDSCambiosYUVAgua = _pRW.savType(m_uNumIDSCambiosYUVAgua);
            // The YUV id array is present only when its count is non-zero; otherwise it stays null
            // from BorraVars on read.
            if (m_uNumIDSCambiosYUVAgua != 0)
            {
                m_apIDSCambiosYUVAgua = _pRW.savStandardSerialise(m_apIDSCambiosYUVAgua);
            }
            m_uNumCambiosYUVRealizados = _pRW.savType(m_uNumCambiosYUVRealizados);
            // All eight slots are stored, whether used or not.
            m_apCambiosYUVRealizados = _pRW.savStandardSerialise(m_apCambiosYUVRealizados);
            // MiSav comes last, because on read it needs the restored type, file names, water
            // speeds, destruction list and YUV data.
            MiSav(_pRW);
        }

        return Base.RET_OK;

    }
    //-------------------------------------------------------------------------
    //-----------------            METODOS PRIVADOS            ----------------
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    private void BorraVars()
    {
        // Resets scalar fields and tables to their defaults. The creature lists, destruction list,
        // points of interest and pending queues are not touched here; LiberaVars empties them.
        m_szMusica = "";
        m_uNumIDSCambiosYUVAgua = 0;
        m_uNumCambiosYUVRealizados = 0;
        m_apIDSCambiosYUVAgua = null;

        for (uint32 i = 0; i < 8; i++) m_apCambiosYUVRealizados[i] = 0;

        // Drops the visual object; Load or a read creates a new one.
        m_pEmv = null;
        m_Tipo = TTipo.TIPO2D;
        m_pacNombre = "";

        m_pacDirectorio = "";
        m_pacFichero = "";
        m_iLuzAmbiente = LUZAMBIENTE_DIA;
        m_bEsFrio = false;
        m_iTipoLimiteSuperior = (int32)TTipoLimiteSuperior.LIMSUP_NONE;

        m_pTablaAnguloCamaras = null;
        m_iNumAnguloCamaras = 0;

        m_pszFileAgua = "";
        m_pszPaletaNocheAgua = "";
        m_pszFileSuperBitmaps = "";
        m_paSpeedAgua = null;
        m_iNumSpeedAgua = 0;
        m_iNumLineasRoce = 0;
        m_paLineasRoce = null;
        m_paContornos = null;

        m_iNumContornos = 0;
        m_iCamaraDefecto = 1;
        m_bSonidoPasosAmplio = false;
        m_vPosDefecto = TVector3.Zero;
        // float.MaxValue on all three axes marks that there is no POSGIRO; TienePosicionFija
        // checks x.
        m_vPosGiro.x = float.MaxValue;
        m_vPosGiro.y = float.MaxValue;
        m_vPosGiro.z = float.MaxValue;
        m_iDestinoBuceo = -1;
        m_iDestinoSalidaBuceo = -1;

        m_uCantEscenariosAdicionales = 0;
        m_paEscenariosAdicionales = null;

        m_ucBubblesColorR1 = 0;
        m_ucBubblesColorG1 = 128;
        m_ucBubblesColorB1 = 128;
        m_ucBubblesColorR2 = 0;
        m_ucBubblesColorG2 = 0;
        m_ucBubblesColorB2 = 0;

        m_uSombraR = 0;
        m_uSombraG = 0;
        m_uSombraB = 0;
        m_uSombraRAlternativo = 0;
        m_uSombraGAlternativo = 0;
        m_uSombraBAlternativo = 0;
        // These are the same shadow defaults that Load applies when ANGULOSOMBRA and ELONGSOMBRA
        // are absent.
        m_fAnguloSombra = 160.0f;
        m_fElongSombra = 0.5f;

        m_uNumZonasDeSombraAlternativa = 0;
        // -1 marks unused alternative shadow zone slots.
        for (uint32 i = 0; i < 2; i++) m_paZonasSombraAlternativa[i] = -1;

        m_fZSuperficie = 0.0f;

        m_TipoLimite3D = TTipoLimite3D.CASA_3D;

        m_bTieneColorAlemanCerca = false;
        m_bTieneColorAlemanLejos = false;
        m_bTieneColorAlemanRangoFoco = false;

        m_bTieneColorAliadoCerca = false;
        m_bTieneColorAliadoLejos = false;
        m_bTieneColorAliadoRangoFoco = false;

        m_pTablaDestinoBuceo = null;
        m_iNumDestinoBuceo = 0;
        m_paTablaCamaraAutomatica = null;
        m_nNumCamarasAutomaticas = 0;

        m_DatosDinamicos.BorraVars();
        m_bSePuedeMirarConPrismaticos = false;

        // Load overwrites this with its own default, true, when APLICAR_CURVA_AMBIENTE_AGUA is
        // absent.
        m_bAplicarCurvaAmbienteAgua = false;

        m_uNumEscenariosResonantes = 0;
        m_pEscenariosResonantes = null;
        m_uRiverLinesCount = 0;
        m_apRiverLines = null;
        m_uEscenario = 0;

        //**** tempestad ****
        m_pGestorMeteorologico = null;
        m_bNevando = false;
        m_bLloviendo = false;

        m_pCtrlLimites3d = null;

        // By default all 64 blocks are active and none is drawn without z-buffer.
        m_aBloquesActivos[0] = 0xFFFFFFFF;
        m_aBloquesActivos[1] = 0xFFFFFFFF;
        m_aBloquesNoZ[0] = 0x00000000;
        m_aBloquesNoZ[1] = 0x00000000;

        // A new correspondence object starts with type 0, CORRESPONDENCIA_NULA.
        m_CorrespondenciaExterior = new TCorrespondenciaExterior();

        m_uFlagsEscenario = (uint)TFlagsEscenario.FL_NONE;

        // This is the only place these factors are set. They stay 1, 1.25, 1.5 and 1.75 unless a
        // read replaces them.
        m_TablaFactoresVisionDummysVentana[0] = 1;
        m_TablaFactoresVisionDummysVentana[1] = 1.25f;
        m_TablaFactoresVisionDummysVentana[2] = 1.5f;
        m_TablaFactoresVisionDummysVentana[3] = 1.75f;
    }

    //-------------------------------------------------------------------------
    private void LiberaVars()
    {
        //Cuando se usan listas (en lugar de vectores) hay que borrarlas de forma distinta.
        m_ListaVallas.Vaciar();
        m_ListaVentanas.Vaciar();
        m_ListaPuertas.Vaciar();

        m_pEmv = null;

        m_pacDirectorio = "";
        m_pacFichero = "";
        m_pTablaAnguloCamaras = null;
        m_pszFileAgua = "";
        m_pszFileSuperBitmaps = "";
        m_pszPaletaNocheAgua = "";
        m_pTablaDestinoBuceo = null;
        m_paEscenariosAdicionales = null;
        m_apIDSCambiosYUVAgua = null;
        // Clears the controller's members before dropping the controller itself.
        if (m_pCtrlLimites3d != null)
        {
            if (m_pCtrlLimites3d.pPivotado3d != null &&
                m_pCtrlLimites3d.pPivotado3d.TipoPivotado ==
                TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA)
            {
                m_pCtrlLimites3d.pPivotado3d.u.poli.paPuntos = null;
            }

            m_pCtrlLimites3d.pPivotado3d = null;
            m_pCtrlLimites3d.pCajaLimite3d = null;
            m_pCtrlLimites3d.pCajaZoomMaximo3d = null;
            m_pCtrlLimites3d = null;
        }

        m_paSpeedAgua = null;
        m_paLineasRoce = null;
        if (m_paContornos != null)
        {
            for (int32 i = 0; i < m_iNumContornos; i++)
            {
                m_paContornos[i].pContorno = null;
            }
        }

        m_paContornos = null;

        // Removes every destruction record using the shared iterator. The destruction manager
        // itself is not switched off here.
        m_TDestruccionMapa_Iter.Set(m_DestruccionesMapa, true);
        while (!m_TDestruccionMapa_Iter.IsAtEnd)
        {
            m_TDestruccionMapa_Iter.BorraAct();
        }

        m_TDestruccionMapa_Iter.End();

        m_paTablaCamaraAutomatica = null;
        //
        if (m_uNumEscenariosResonantes != 0)
        {
            for (uint i = 0; i < m_uNumEscenariosResonantes; ++i)
            {
                TEscenarioResonante pEscenarioResonante =
                    m_pEscenariosResonantes[i];
                pEscenarioResonante.pszName = null;
            }

            m_pEscenariosResonantes = null;
        }

        if (m_uRiverLinesCount != 0)
        {
            for (uint i = 0; i < m_uRiverLinesCount; ++i)
            {
                TRiverLine pRiverLine = m_apRiverLines[i];
                pRiverLine.apPoints = null;
            }

            m_apRiverLines = null;
        }

        //**** tempestad ****
        m_pGestorMeteorologico = null;

        //---
        BorraBloquesPendientes();
        // The pending queues are emptied above only for 3D scenarios; these End calls and the one
        // for the points of interest run for every type.
        m_BloquesPendientesActivar.End();
        m_BloquesPendientesDesactivar.End();
        m_PuntosInteresantes.End();
    }

    //-----------------------------------------------------------------------------
    private int32 MiSav(ISavRW _pRW)
    {
        // The pending activate and deactivate queues are stored first. The no-z-buffer queue is
        // not part of the stream.
        _pRW.SavSerialiseList(m_BloquesPendientesActivar);
        _pRW.SavSerialiseList(m_BloquesPendientesDesactivar);

        // Guardamos primero las partículas actuales
        if (_pRW.IsWriting())
        {
            // Coger las huellas de partículas

            CEscenarioMundoVisual pEmv = GetEmv();
            // Footprints are stored only when a visual object with a footprint manager exists. A
            // read consumes them only under the same condition, so both sides must agree.
            if (pEmv != null)
            {
                CGestorHuellas pGestorHuellas = pEmv.GetGestorHuellas();
                if (pGestorHuellas != null)
                {

                    // The count comes first, then one TSavHuellaParticula per footprint with
                    // position, angle, colour and remaining ticks.
                    int32 iResultado =
                        _pRW.savType(pGestorHuellas.GetCantHuellasParticulas());

                    for (int32 i = 0; i < iResultado; i++)
                    {
                        CHuellaParticulas
                            pHuella = pGestorHuellas.GetHuellaParticulas(i);
                        //-------------------------------------------------------------------

                        TSavHuellaParticula Salvada = new TSavHuellaParticula
                        {
                            vPos = pHuella.GetPos()
                        };
                        Salvada.tAng.CopyFrom(pHuella.GetAng());
                        Salvada.iTono=pHuella.GetColor();
                        Salvada.iVida=pHuella.GetTicksRestantes();
                        Salvada.Serialise(_pRW);
                    }
                }
            }

            // Two bytes of current follow for each aquatic sector, with no count stored. The
            // reader walks the same map in the same order, so the sector list and the water test
            // must give the same result at save and at load.
            CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById((int32)m_uEscenario);
            for (uint32 i = 0; i < pMapa.GetNumSectores(); i++)
            {
                TSector pSector = pMapa.GetSector(i);
                if (pSector != null && pSector.EsTerrenoAcuatico())
                {
                    TVector2 vDir;
                    vDir = default(TVector2);
                    pSector.GetVelCorriente(ref vDir);
                    TAngulo angulo = new TAngulo();
                    angulo.SetAtan2(vDir.y, vDir.x);
                    // Direction in 1/256 of a turn: 90 degrees gives 64. A negative angle such as
                    // -90 gives -64, which the mask turns into 192, read back as 270 degrees, the
                    // same direction.
                    byte ucDir = (byte)((int)(angulo.GetGrados() * 256 / 360) & 0xFF);
                    // Speed in units of 1/16. The read side shifts right by 4 and gets back only
                    // the whole part: speed 5.5 gives 88, which reads back as 5.
                    byte ucVel = (byte)((int)(GlobalMembers.ModVector(vDir) * 16) ) ;

                    _pRW.savType(ucDir);
                    _pRW.savType(ucVel);
                }
            }
        }
        else // Lectura
        {
            // On read, the visual object is rebuilt from the restored fields, replacing any
            // previous one.
            m_pEmv=new CEscenarioMundoVisual();
            string szF = String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                m_pacDirectorio, m_pacFichero);

            if (m_Tipo == TTipo.TIPO2D)
            {
                bool bMetePredicho =
                    Globals.g_pPreferencias.GetCargaDinamicaMasksVol() == false;
                // On reload, a 2D scenario uses the world's dynamic load manager, where Load used
                // the scenario manager's.
                m_pEmv.Init(szF, m_uEscenario,
                    m_pszFileAgua,
                    m_pszPaletaNocheAgua,
                    m_pszFileSuperBitmaps,
                    Globals.g_pMundo.GetGestoCargaDin(),
                    bMetePredicho);
            }
            //
            else // TTipo.TIPO3D
            {
                m_pEmv.InitFondo3d(m_uEscenario,
                    (uint)(CEscenarioMundoVisual.Flags.ILUMINACION |
                        CEscenarioMundoVisual.Flags.FONDO_3D_PROVISORIO));
                // After a read the 3D geometry is not loaded; CargaDatosGraficosSiNoEstan loads it
                // when needed.
                m_DatosDinamicos.bDatosGraficosEnMemoria = false;
            }


            //-------------------------------
            for (int32 i = 0; i < m_iNumSpeedAgua; i++)
            {
                // The water speeds must be sent again to the new visual object.
                m_pEmv.SetSpeedAgua(m_paSpeedAgua[i].uiVista, m_paSpeedAgua[i].sMalla,
                    m_paSpeedAgua[i].vSpeed);
            }

            //---
            CGestorDestruccionesMapa pGestorDestrucciones =
                m_pEmv.GetGestorDestrucciones();
            // Every recorded destruction is switched back on in the new manager.
            if (pGestorDestrucciones != null)
            {
                //-- buscar ocurrencia
                m_TDestruccionMapa_Iter.Set(m_DestruccionesMapa, true);
                while (!m_TDestruccionMapa_Iter.IsAtEnd)
                {
                    TDestruccionMapa pDestruccion = (TDestruccionMapa)m_TDestruccionMapa_Iter;

                    pGestorDestrucciones.Enciende(pDestruccion.uidDestruccion);
                    m_TDestruccionMapa_Iter++;
                }

                m_TDestruccionMapa_Iter.End();
            }

            //-------------------------------
            if (m_uNumEscenariosResonantes != 0)
                for (uint i = 0; i < m_uNumEscenariosResonantes; ++i)
                {
                    // Resonant names are not stored, so the restored ids are used as they are.
                    m_pEscenariosResonantes[i].pszName = null;
                }

            //-------------------------------
            CGestorHuellas pGestorHuellas = m_pEmv.GetGestorHuellas();

            if (pGestorHuellas != null)
            {
                // Footprint records are recreated one by one in the manager, in the order they
                // were written.
                int32 iResultado = _pRW.savType(0);

                for (uint32 i = 0; i < iResultado; i++)
                {
                    TSavHuellaParticula Salvada = new TSavHuellaParticula();

                    Salvada.Serialise(_pRW);
                    //-------------------------------------------------------------------

                    pGestorHuellas.CrearHuellaParticulas(
                        Salvada.vPos,
                        Salvada.tAng,
                        Salvada.iTono, Salvada.iVida);
                }
            }

            //+++

            CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById((int32)m_uEscenario);
            for (uint32 i = 0; i < pMapa.GetNumSectores(); i++)
            {
                TSector pSector = pMapa.GetSector(i);
                if (pSector != null && pSector.EsTerrenoAcuatico())
                {
                    // Reads two bytes for each aquatic sector, in the order they were written.
                    byte ucDir = _pRW.savType((byte)0);
                    byte ucVel = _pRW.savType((byte)0);

                    TAngulo angulo = new TAngulo();
                    // Converts the byte back to degrees: 64 gives 90.
                    angulo.SetGrados((ucDir & 0xFF) * 360.0f / 256);

                    // The speed byte is shifted right by 4, so 88 gives 5.
                    pSector.SetVelCorriente((uint)(ucVel >> 4), angulo);
                }
            }
        }

        // Gestor meteorologico
        _pRW.savSerialiseInstance(ref m_pGestorMeteorologico);

        // After a read, the restored weather manager follows the current atmospheric-effects
        // preference and is linked to the new visual object.
        if (_pRW.IsReading() && m_pGestorMeteorologico != null && m_pEmv != null)
        {
            if (Globals.g_pPreferencias.GetConEfectosAtmosfericos())
                m_pGestorMeteorologico.Activa();
            else
                m_pGestorMeteorologico.Desactiva();

            // ponemos el puntero al gestor en el EMV
            m_pEmv.InitMeteorologia(m_pGestorMeteorologico);
        }

        //>-----------CARGA LINEAS DE ROCE EN AGUA---------------------
        if (_pRW.IsReading() && m_iNumLineasRoce != 0)
        {
            // The friction lines are registered again in the sector hash of this scenario's map.
            for (int32 i = 0; i < m_iNumLineasRoce; i++)
                Globals.g_pMundo.GetMundoSectores().GetMapa(
                    GetIndiceEscenario()).GetpHashSector()
                    .InsertaLineaRoce(m_paLineasRoce[i]);
        }

        if (_pRW.IsReading())
        {
            // Replays each recorded YUV change in the dynamic loader and tells the visual object
            // whether that change affects the water mask. It then sends all water speeds again.
            for (uint32 i = 0; i < m_uNumCambiosYUVRealizados; i++)
            {
                Globals.g_pMundo.GetGestorEscenarios().GetGestoCargaDin().RealizaCambiosBloquesYUV(
                    (int32)m_uEscenario, m_apCambiosYUVRealizados[i]);

                CEscenarioMundoVisual pEmv = GetEmv();
                if(pEmv!=null)
                    pEmv.SetEjecutaSustitucion(
                        IdCambioYUVAfectaMascaraAgua(m_apCambiosYUVRealizados[i]));

                for (int32 j = 0; j < GetNumSpeed(); j++)
                {
                    TSpeedAgua pSpeedAgua = GetSpeedAgua(j);
                    // pEmv here is the visual object created earlier in this read.
                    pEmv.SetSpeedAgua(pSpeedAgua.uiVista, pSpeedAgua.sMalla,
                        pSpeedAgua.vSpeed);
                }
            }
        }

        return Base.RET_OK;
    }
    //-------------------------------------------------------------------------
    private int32 Init_EscenarioAdicional(CMsb pMsb, uint nEscAd,
        CGestorEscenarios pGestorEscenarios)
    {
        // Fills one extra-scenario record from its key tree. It always returns RET_OK, so the loop
        // in Load runs over every entry.
        int32 iError = Base.RET_OK;
        TDatosEscenarioAdicional pEscAd = m_paEscenariosAdicionales[nEscAd];
        pEscAd.pInfo = new TInfoEscenarioAdicional();

        string szNombreEscenario = pMsb.FindKeyedStr("ESCENARIO", "");
        // An empty ESCENARIO name leaves iNumEscenario unchanged.
        if (szNombreEscenario.Length > 0)
            pEscAd.iNumEscenario =
                pGestorEscenarios.GetIdEscenarioMundoVisualByName(szNombreEscenario);

        {
            CMsb pMsbCo;
            // ANGULOS_VISIBLE limits painting to the two angles given, in degrees.
            if ((pMsbCo=pMsb.FindKey("ANGULOS_VISIBLE"))!=null)
            {
                pEscAd.pInfo.bAngulosPintadoLimitados = true;
                pEscAd.pInfo.AngLim1.SetGrados(pMsbCo.GetByIndex(0).
                    GetFloat());
                pEscAd.pInfo.AngLim2.SetGrados(pMsbCo.GetByIndex(1).
                    GetFloat());
            }
        }
        //-------------------------------------
        bool bActivarSoloPorPoligono = false;

        {
            CMsb pMsbCo;
            if ((pMsbCo=
                    pMsb.FindKey("ZONASELECCION"))!=null) {

                    // ZONASELECCION holds one polygon per view. Entries without VISTA or POLY, or
                    // with a view outside 0-3, are skipped.
                    int32 iCuantos = pMsbCo.GetNumIndexed();
                for (int32 i = 0; i < iCuantos; i++)
                {
                    CMsb pMsbPoly = pMsbCo.GetByIndex(i);
                    CMsb pMsbCosa;
                    pMsbCosa =
                        pMsbPoly.FindKey("VISTA");
                    CMsb pMsbVertex;
                    pMsbVertex = pMsbPoly.FindKey("POLY");
                    if (pMsbCosa != null && pMsbVertex != null)
                    {
                        int32 iVistaActual = pMsbCosa.GetInt();
                        if (iVistaActual >= 0 &&
                            iVistaActual < 4)
                        {
                            int32 iPuntosDelPoly = pMsbVertex.GetNumIndexed();
                            // A later entry for the same view replaces the earlier polygon.
                            pEscAd.pInfo.Poly2d[iVistaActual] = new CPolygon2();
                            pEscAd.pInfo.Poly2d[iVistaActual].Init(
                                (uint)iPuntosDelPoly);
                            for (int32 j = 0; j < iPuntosDelPoly; j++)
                            {
                                CMsb pMsbPuntos =
                                    pMsbVertex.GetByIndex(j);
                                if (pMsbPuntos != null)
                                {
                                    TVector2 vPunto;
                                    vPunto = default(TVector2);
                                    pMsbPuntos.GetVector2(
                                        ref vPunto);
                                    pEscAd.pInfo.Poly2d[iVistaActual].SetVertex(
                                        (uint)j,
                                        vPunto);
                                    // Set once at least one vertex has been read; this gates
                                    // bSoloPorPoligono below.
                                    bActivarSoloPorPoligono = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        //-------------------------------------
        {
            CMsb pMsbCo;
            if ((pMsbCo =
                    pMsb.FindKey("ZONA_SELECCION_DETERMINA_VISIBILIDAD"))!=null)
            {
                // Visibility depends on the polygon only when the key is non-zero and a polygon
                // vertex was actually read.
                pEscAd.pInfo.bSoloPorPoligono =
                    (pMsbCo.GetInt() != 0) && bActivarSoloPorPoligono;
            }
        }
        //-------------------------------------
        {
            CMsb pMsbCo;
            if((pMsbCo=
                    pMsb.FindKey("RECTA_SEPARADORA"))!=null) {
                    // RECTA_SEPARADORA gives two 2D points on a separating line.
                    pEscAd.pInfo.bHayRectaSeparadora = true;
                pMsbCo.GetByIndex(0).GetVector2(
                    ref pEscAd.pInfo.vPuntoRecta1);
                pMsbCo.GetByIndex(1).GetVector2(
                    ref pEscAd.pInfo.vPuntoRecta2);
            }
        }
        //-------------------------------------
        {
            CMsb pMsbCo;
            if ((pMsbCo= pMsb.FindKey("RANGO_ZETAS"))!=null)
            {
                // RANGO_ZETAS gives the minimum and maximum heights, in that order.
                pEscAd.pInfo.bHayRangoZetas = true;
                pEscAd.pInfo.fZMin = pMsbCo.GetByIndex(0).GetFloat();
                pEscAd.pInfo.fZMax = pMsbCo.GetByIndex(1).GetFloat();
            }
        }

        //-------------------------------------
        return (iError);
    }

    //-------------------------------------------------------------------------
    private void CargaCorrientesEnZona(CMsb _pDatosZona)
    {
        // ZONA and CORRIENTE are required, since their FindKey results are used directly.
        string szNombreZona = _pDatosZona.FindKey("ZONA").GetStr();
        CMsb pElegida = _pDatosZona.FindKey("CORRIENTE");
        string szClase = pElegida.GetByIndex(0).GetStr();

        // The first element of CORRIENTE is the current class. Only DESDE_PUNTO is handled, with
        // XYZ and VEL (default 0) in the second element; any other class is ignored.
        if (Base.strcmp(szClase, "DESDE_PUNTO")==0)
        {
            TVector3 Posicion;
            Posicion = default(TVector3);
            CMsb pMsbPosicion = pElegida.GetByIndex(1);

            pMsbPosicion.FindKeyedVector3("XYZ", ref Posicion);
            AsignaCorrientesDesdePunto(szNombreZona, Posicion,
                pMsbPosicion.FindKeyedFloat("VEL", 0.0f));
        }
    }
    //-------------------------------------------------------------------------
    private void AsignaCorrientesDesdePunto(string _pNombreZona, TVector3 _vPos,
        float _fVel)
    {
        // Applies a radial current: every aquatic sector in the named zone flows away from _vPos
        // at speed _fVel. The map is looked up by this scenario's name and the zone by its name;
        // if either is not found, nothing changes.
        CMapa pMapa = Globals.g_pMundo.GetMapaSectoresByName(GetNombre());
        if (pMapa != null)
        {
            int32 iZona = pMapa.GetIndiceZona(_pNombreZona);
            if (iZona != -1)
            {
                uint iNumSectores = pMapa.GetNumSectores();

                // Zone membership is tested against the scenario index of the map's first sector.
                int32 iIndiceEscenario = pMapa.GetSectores()[0].GetIndiceEscenario();
                for (uint32 uiSector = 0; uiSector < iNumSectores; uiSector++)
                {
                    TSector pSector = pMapa.GetSectores()[uiSector];
                    if (pSector.GetEstaEnZona((uint)iZona, iIndiceEscenario))
                    {
                        if (pSector.EsTerrenoAcuatico())
                        {
                            TVector3 vPos = pSector.GetCentroide();
                            TVector3 vPosEscalada;
                            vPosEscalada = default(TVector3);
                            // The direction is the vector from the source point to the sector
                            // centroid: (10,10) for source (0,0) and centroid (10,10).
                            GlobalMembers.SubVector(
                                ref vPosEscalada,
                                vPos,
                                _vPos);
                            TAngulo ang = new TAngulo();
                            ang.SetFromVector(vPosEscalada.x, vPosEscalada.y);
                            // Speed is truncated to a whole number: 3.7 gives 3.
                            pSector.SetVelCorriente((uint)(int)_fVel, ang);
                        }
                    }
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    private class TLineaCorriente
    {
        /// <summary>
        /// Line endpoints in the XY plane; the z read from the key tree is dropped.
        /// </summary>
        public TVector2 vp0;
        public TVector2 vp1;
        public float fVel;
    }
    //-------------------------------------------------------------------------
    private void CargaCorrientesEnLinea(CMsb _pDatosLinea)
    {
        // Line currents: each water sector that still has no current takes the direction from p0
        // to p1 and the speed of the nearest line. The nearest line is the one with the smallest
        // absolute signed distance from the sector's centroid to its segment.
        uint uiCantidadLineas = (uint)_pDatosLinea.GetNumIndexed();
        if (uiCantidadLineas != 0)
        {
            TLineaCorriente[] atLinea = Arrays.NewArray<TLineaCorriente>(uiCantidadLineas);

            if (atLinea != null)
            {
                for (uint i = 0; i < uiCantidadLineas; i++)
                {
                    CMsb pDatosLinea = _pDatosLinea.GetByIndex((int)i);
                    TVector3 v3P0;
                    v3P0 = default(TVector3);
                    TVector3 v3P1;
                    v3P1 = default(TVector3);
                    pDatosLinea.FindKeyedVector3("P0", ref v3P0);
                    pDatosLinea.FindKeyedVector3("P1", ref v3P1);
                    atLinea[i].vp0.x = v3P0.x;
                    atLinea[i].vp0.y = v3P0.y;
                    atLinea[i].vp1.x = v3P1.x;
                    atLinea[i].vp1.y = v3P1.y;
                    atLinea[i].fVel = pDatosLinea.FindKeyedFloat("VEL", 0.0f);
                }

                CMapa pMapa = Globals.g_pMundo.GetMapaSectoresByName(GetNombre());
                if (pMapa != null)
                {
                    uint uiNumSectores = pMapa.GetNumSectores();
                    for (uint uiSector = 0; uiSector < uiNumSectores; uiSector++)
                    {
                        TSector pSector = pMapa.GetSectores()[uiSector];
                        TVector2 vDir;
                        vDir = default(TVector2);
                        pSector.GetVelCorriente(ref vDir);

                        // Only sectors with zero current are changed, so zone currents set earlier
                        // stay.
                        if (GlobalMembers.Mod2Vector(vDir) == 0.0f)
                        {
                            if (pSector.EsTerrenoAcuatico())
                            {
                                float fDistMin = float.MaxValue;
                                int32 iIndiceLinea = -1;
                                for (uint uiLinea = 0; uiLinea < uiCantidadLineas; uiLinea++)
                                {
                                    TVector2 vEscalada;
                                    vEscalada = default(TVector2);
                                    GlobalMembers.SubVector(ref vEscalada, atLinea[uiLinea].vp1,
                                        atLinea[uiLinea].vp0);
                                    TVector3 vPos = pSector.GetCentroide();
                                    float fDist = math.abs(Geometry.geom2d_signed_dist_point_to_segment(vPos.x,
                                        vPos.y, atLinea[uiLinea].vp0.x, atLinea[uiLinea].vp0.y, vEscalada.x, vEscalada.y));
                                    // Only a strictly smaller distance wins, so on a tie the
                                    // earlier line is kept.
                                    if (fDist < fDistMin)
                                    {
                                        fDistMin = fDist;
                                        iIndiceLinea = (int32)uiLinea;
                                    }
                                }

                                if (iIndiceLinea != -1)
                                {
                                    TAngulo ang = new TAngulo();
                                    ang.SetFromVector(atLinea[iIndiceLinea].vp1.x - atLinea[iIndiceLinea].vp0.x,
                                        atLinea[iIndiceLinea].vp1.y - atLinea[iIndiceLinea].vp0.y);
                                    // Speed is truncated to a whole number, as for zone currents.
                                    pSector.
                                        SetVelCorriente((uint)(int)
                                            atLinea[iIndiceLinea].fVel, ang);
                                }
                            }
                        }
                    }
                }
                // The temporary line table is only needed inside this method.
                atLinea = null;
            }
        }
    }
    //-------------------------------------------------------------------------
    private int32 Init_ControladorLimites(CMsb pMsb)
    {
        // Builds the controller from CONTROLADOR_LIMITES_3D. The pivot comes from PIVOTADO3D, or
        // with USA_STANDARD a TIENDE_A_POSGIRO pivot is used; otherwise the load fails.
        // CAJA_LIMITE_3D is required unless USA_STANDARD is set or the pivot is POLILINEA.
        // CAJA_ZOOM_MAXIMO_3D is optional.
        int32 iError = Base.RET_OK;
        //---
        if (iError == Base.RET_OK)
        {
            m_pCtrlLimites3d = new TCtrlLimites3d();
            if (m_pCtrlLimites3d == null)
                iError = Base.RET_FAIL;
        }
        //---
        if (iError == Base.RET_OK)
        {
            m_pCtrlLimites3d.bUsaCfgStandard =
                pMsb.FindKeyedBool("USA_STANDARD", false);
        }
        //---
        if (iError == Base.RET_OK)
        {
            CMsb pMsbPivotado3d =
                pMsb.FindKey("PIVOTADO3D");
            if (pMsbPivotado3d != null)
                iError = Init_ControladorLimites_Pivotado3d(pMsbPivotado3d);
            else if (m_pCtrlLimites3d.bUsaCfgStandard)
            {
                m_pCtrlLimites3d.pPivotado3d = new TPivotado3d();
                if (m_pCtrlLimites3d.pPivotado3d != null)
                    m_pCtrlLimites3d.pPivotado3d.TipoPivotado =
                            TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO;
                else iError = Base.RET_FAIL;
            }
            else
                iError = Base.RET_FAIL;
        }
        //---
        if (iError == Base.RET_OK)
        {
            CMsb pMsbCaja3d =
                pMsb.FindKey("CAJA_LIMITE_3D");
            // pPivotado3d is set on every path that reaches here without error, so reading its
            // type is valid.
            if (pMsbCaja3d != null)
                iError = Init_ControladorLimites_CajaLimite3d(pMsbCaja3d);
            else if (!m_pCtrlLimites3d.bUsaCfgStandard &&
                     m_pCtrlLimites3d.pPivotado3d.TipoPivotado !=
                     TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA
                    )
                iError = Base.RET_FAIL;
        }
        //---
        if (iError == Base.RET_OK)
        {
            CMsb pMsbCaja3d =
                pMsb.FindKey("CAJA_ZOOM_MAXIMO_3D");
            if (pMsbCaja3d != null)
                iError = Init_ControladorLimites_CajaZoomMaximo3d(pMsbCaja3d);
        }

        //---
        return iError;
    }
    //-------------------------------------------------------------------------
    private int32 Init_ControladorLimitesFalso()
    {
        // Default controller used when the key is missing: a TIENDE_A_POSGIRO pivot, no boxes and
        // USA_STANDARD false.
        int32 iError = Base.RET_OK;
        //---
        if (iError == Base.RET_OK)
        {
            m_pCtrlLimites3d = new TCtrlLimites3d();
            if (m_pCtrlLimites3d == null)
                iError = Base.RET_FAIL;
        }
        //---
        if (iError == Base.RET_OK)
        {
            m_pCtrlLimites3d.pPivotado3d = new TPivotado3d();
            if (m_pCtrlLimites3d.pPivotado3d == null)
                iError = Base.RET_FAIL;
        }
        //---
        if (iError == Base.RET_OK)
        {
            m_pCtrlLimites3d.pPivotado3d.TipoPivotado =
                TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO;
        }

        return iError;
    }
    //-------------------------------------------------------------------------
    private int32 Init_ControladorLimites_Pivotado3d(CMsb pMsbPivotado3d)
    {
        // The pivot type comes from TIPO; missing or unknown text gives NULO with no parameters.
        int32 iError = Base.RET_OK;
        //---
        if (iError == Base.RET_OK)
        {
            m_pCtrlLimites3d.pPivotado3d = new TPivotado3d();
            if (m_pCtrlLimites3d.pPivotado3d == null)
                iError = Base.RET_FAIL;
            else
            {
                TPivotado3d p =
                    m_pCtrlLimites3d.pPivotado3d;
                //---
                if (m_pCtrlLimites3d.bUsaCfgStandard)
                    p.TipoPivotado =
                            TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO;
                //---
                string pszTipo =
                    pMsbPivotado3d.FindKeyedStr("TIPO", "");
                p.TipoPivotado =
                    Base.stricmp("TIENDE_A_POSGIRO", pszTipo) == 0 ?
                        TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO :
                        Base.stricmp("LIMITE_CIRCULAR", pszTipo) == 0 ?
                            TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR :
                            Base.stricmp("POLILINEA", pszTipo) == 0 ?
                                TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA : TPivotado3d.TTipoPivotado3d.TPV3D_NULO;
                switch (p.TipoPivotado)
                {
                    case TPivotado3d.TTipoPivotado3d.TPV3D_NULO:
                        break;
                    case TPivotado3d.TTipoPivotado3d.TPV3D_LIMITE_CIRCULAR:
                        // RADIO defaults to 1.
                        p.u.fRadio_LimiteCircular =
                            pMsbPivotado3d.FindKeyedFloat("RADIO", 1.0f);
                        break;
                    case TPivotado3d.TTipoPivotado3d.TPV3D_TIENDE_A_POSGIRO:
                        // TIENDE_A_POSGIRO takes the zoom from the last entry of the valid-zoom
                        // table.
                        p.u.fZoomNoScroll_TiendeAPosGiro =
                            TablaZoomValidos.GetZoomFromTablaZoomValidoByIndice(
                                TablaZoomValidos.GetNumElemTablaZoomValido() - 1);
                        break;
                    case TPivotado3d.TTipoPivotado3d.TPV3D_POLILINEA:
                        p.u.poli.uCantPuntos = 0u;
                        //---
                        CMsb pMsbPuntos = pMsbPivotado3d.FindKey("PUNTOS");
                        // A polyline needs at least two points; with fewer, the count stays 0 and
                        // the pivot falls back to NULO.
                        if (pMsbPuntos != null && pMsbPuntos.GetNumIndexed() > 1)
                        {
                            p.u.poli.paPuntos =
                                new TVector3[pMsbPuntos.GetNumIndexed()];
                            if (p.u.poli.paPuntos != null)
                            {
                                p.u.poli.uCantPuntos =
                                    (uint)pMsbPuntos.GetNumIndexed();
                                for (uint32 i = 0; i < p.u.poli.uCantPuntos; i++)
                                {
                                    pMsbPuntos.GetByIndex((int)i).
                                        GetVector3(
                                            ref p.u.poli.paPuntos[i]);
                                }
                            }
                        }
                        if (p.u.poli.uCantPuntos == 0)
                            p.TipoPivotado =
                                TPivotado3d.TTipoPivotado3d.TPV3D_NULO;
                        break;
                }
            }
        }

        return iError;
    }
    //-------------------------------------------------------------------------
    private int32 Init_ControladorLimites_CajaLimite3d(CMsb pMsbCaja3d)
    {
        // Two entries are taken as opposite corners and expanded by ConfiguraConDosVertex, and
        // eight entries give every corner directly. Any other count leaves the eight corners at
        // their zero defaults and still returns RET_OK.
        int32 iError = Base.RET_OK;
        //---
        m_pCtrlLimites3d.pCajaLimite3d = new TCaja3d();
        if (m_pCtrlLimites3d.pCajaLimite3d == null)
            iError = Base.RET_FAIL;
        else if (pMsbCaja3d.GetNumIndexed() == 2)
        {
            TVector3 vVert0;
            vVert0 = default(TVector3);
            TVector3 vVert1;
            vVert1 = default(TVector3);
            pMsbCaja3d.GetByIndex(0).GetVector3(ref vVert0);
            pMsbCaja3d.GetByIndex(1).GetVector3(ref vVert1);
            m_pCtrlLimites3d.pCajaLimite3d.ConfiguraConDosVertex(vVert0,
                vVert1);
        }
        else if (pMsbCaja3d.GetNumIndexed() == 8)
        {
            for (int32 i = 0; i < 8; i++)
            {
                pMsbCaja3d.GetByIndex(i).
                    GetVector3(
                        ref m_pCtrlLimites3d.pCajaLimite3d.avVertex[i]);
            }
        }

        return iError;
    }
    //-------------------------------------------------------------------------
    private int32 Init_ControladorLimites_CajaZoomMaximo3d(CMsb pMsbCajaZoom)
    {
        // Same rules as for the limit box, applied to the maximum-zoom box.
        int32 iError = Base.RET_OK;
        //---
        m_pCtrlLimites3d.pCajaZoomMaximo3d = new TCaja3d();
        if (m_pCtrlLimites3d.pCajaZoomMaximo3d == null)
            iError = Base.RET_FAIL;
        else if (pMsbCajaZoom.GetNumIndexed() == 2)
        {
            TVector3 vVert0;
            vVert0 = default(TVector3);
            TVector3 vVert1;
            vVert1 = default(TVector3);
            pMsbCajaZoom.GetByIndex(0).GetVector3(ref vVert0);
            pMsbCajaZoom.GetByIndex(1).GetVector3(ref vVert1);
            m_pCtrlLimites3d.pCajaZoomMaximo3d.ConfiguraConDosVertex(vVert0,
                vVert1);
        }
        else if (pMsbCajaZoom.GetNumIndexed() == 8)
        {
            for (int32 i = 0; i < 8; i++)
            {
                pMsbCajaZoom.GetByIndex(i).
                    GetVector3(
                        ref m_pCtrlLimites3d.pCajaZoomMaximo3d.avVertex[i]);
            }
        }

        return iError;
    }
    //-----------------------------------------------------------------------------
    private void ActualizaBloquesPendientes()
    {
        // Applies the queued block changes once the background is ready: activations first, then
        // deactivations, then no-z-buffer marks, removing each entry as it goes, and sends both
        // masks once at the end. A block queued both ways ends inactive because deactivations run
        // later. Unlike ActivaBloque, this does not call UpdateEscenario.
        if (m_pEmv != null)
            if (m_pEmv.GetFondo3d() != null)
                if (m_pEmv.GetFondo3d().IsOk())
                {
                    uint uiMask = 1u;
                    m_CToken_Iter.Set(m_BloquesPendientesActivar, true);
                    while (!m_CToken_Iter.IsAtEnd)
                    {
                        CToken pToken = (CToken)m_CToken_Iter;
                        uint uiBloque = GetNumBloquePorToken(pToken.GetString());
                        // Same word and bit selection as ActivaBloque: block 35 sets bit 3 of word
                        // 1.
                        m_aBloquesActivos[uiBloque >= 32 ? 1 : 0] |= uiMask << (int)(uiBloque & 0x1F);
                        m_CToken_Iter.BorraAct();
                    }

                    m_CToken_Iter.End();

                    m_CToken_Iter.Set(m_BloquesPendientesDesactivar, true);
                    while (!m_CToken_Iter.IsAtEnd)
                    {
                        CToken pToken = (CToken)m_CToken_Iter;
                        uint uiBloque = GetNumBloquePorToken(pToken.GetString());
                        m_aBloquesActivos[uiBloque >= 32 ? 1 : 0] &= ~(uiMask << (int)(uiBloque & 0x1F));
                        m_CToken_Iter.BorraAct();
                    }

                    m_CToken_Iter.End();
                    //-----------
                    m_CToken_Iter.Set(m_BloquesPendientesSinZBuffer, true);
                    while (!m_CToken_Iter.IsAtEnd)
                    {
                        CToken pToken = (CToken)m_CToken_Iter;
                        uint uiBloque = GetNumBloquePorToken(pToken.GetString());
                        m_aBloquesNoZ[uiBloque >= 32 ? 1 : 0] |= uiMask << (int)(uiBloque & 0x1F);
                        m_CToken_Iter.BorraAct();
                    }

                    m_CToken_Iter.End();
                    //-----------
                    m_pEmv.GetFondo3d().SetBloquesActivos(m_aBloquesActivos);
                    m_pEmv.GetFondo3d().SetBloquesSinZBuffer(m_aBloquesNoZ);
                }
    }
    //-----------------------------------------------------------------------------
    private void BorraBloquesPendientes()
    {
        // Only 3D scenarios queue blocks, so only they are emptied.
        if (m_Tipo == TTipo.TIPO3D)
        {
            m_CToken_Iter.Set(m_BloquesPendientesActivar, true);
            while (!m_CToken_Iter.IsAtEnd)
            {
                m_CToken_Iter.BorraAct();
            }

            m_CToken_Iter.End();
            m_CToken_Iter.Set(m_BloquesPendientesDesactivar, true);
            while (!m_CToken_Iter.IsAtEnd)
            {
                m_CToken_Iter.BorraAct();
            }
            m_CToken_Iter.End();
            m_CToken_Iter.Set(m_BloquesPendientesSinZBuffer, true);
            while (!m_CToken_Iter.IsAtEnd)
            {
                m_CToken_Iter.BorraAct();
            }
            m_CToken_Iter.End();
        }
    }

    //-------------------------------------------------------------------------
    private int32 CargarCorrespondenciaPosicionEnEscenario2D(CMsb pMsbEscenario)
    {
        // Without CORRESPONDENCIA the type is NULA. Otherwise TIPO "SINCRONA" and "PUNTUAL" are
        // matched exactly, and any other text, including a missing TIPO, is read as zonal.
        CMsb pMsbCorrespondencia = pMsbEscenario.FindKey("CORRESPONDENCIA");
        int32 iError = Base.RET_OK;
        if (pMsbCorrespondencia != null)
        {
            string szTipoCorrespondencia = "";
            if (iError == Base.RET_OK)
            {
                CMsb pMsb =
                    pMsbCorrespondencia.FindKey("TIPO");
                szTipoCorrespondencia = pMsb != null ? pMsb.GetStr() : "";
            }
            if (Base.strcmp(szTipoCorrespondencia, "SINCRONA") == 0)
            {
                m_CorrespondenciaExterior.TipoCorrespondencia =
                    CORRESPONDENCIA_SINCRONA;
            }
            else if (Base.strcmp(szTipoCorrespondencia, "PUNTUAL") == 0)
            {
                CargarCorrespondenciaPosicionEnEscenario2DPuntual(
                    pMsbCorrespondencia);
            }
            else
            {
                CargarCorrespondenciaPosicionEnEscenario2DZonal(
                    pMsbCorrespondencia);
            }
        }
        else
        {
            // No hay correspondencia en el escenario
            m_CorrespondenciaExterior.TipoCorrespondencia =
                CORRESPONDENCIA_NULA;
        }

        // Fails only when the object is not ready; Load ignores the result.
        if (!IsOk())
            return Base.RET_FAIL;

        return Base.RET_OK;
    }

    //-------------------------------------------------------------------------
    private void CargarCorrespondenciaPosicionEnEscenario2DZonal(
        CMsb pMsbCorrespondencia)
    {
        // Every zonal key must be present, since each FindKey result is used directly.
        pMsbCorrespondencia.FindKey("PUNTO_0_INTERIOR").
            GetVector3(ref m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior);
        pMsbCorrespondencia.FindKey("PUNTO_1_INTERIOR").
            GetVector3(ref m_CorrespondenciaExterior.Posicion.Zona.PuntoUnoInterior);
        //
        pMsbCorrespondencia.FindKey("PUNTO_EXTERIOR").
            GetVector3(ref m_CorrespondenciaExterior.Posicion.Zona.PuntoExterior);

        pMsbCorrespondencia.FindKey("VECTOR_DIRECCION").
            GetVector3(ref m_CorrespondenciaExterior.Posicion.Zona.VectorDireccion);
        pMsbCorrespondencia.FindKey("VECTOR_DIMENSION").
            GetVector3(ref m_CorrespondenciaExterior.Posicion.Zona.VectorDimension);
        //
        m_CorrespondenciaExterior.TipoCorrespondencia = CORRESPONDENCIA_ZONAL;
    }

    //-------------------------------------------------------------------------
    private void CargarCorrespondenciaPosicionEnEscenario2DPuntual(
        CMsb pMsbCorrespondencia)
    {
        // PUNTO must be present, since its FindKey result is used directly.
        pMsbCorrespondencia.FindKey("PUNTO").
            GetVector3(ref m_CorrespondenciaExterior.Posicion.Punto);
        m_CorrespondenciaExterior.TipoCorrespondencia = CORRESPONDENCIA_PUNTUAL;
    }

    //-------------------------------------------------------------------------
    private TVector3 CalcularCorrespondenciaZonal(TDescriptorPosicion pDescPos)
    {
        // Maps a position in the interior zone onto the exterior map. It takes the offset from
        // interior corner 0, scales each axis by exterior size over interior size, rotates about Z
        // by the direction angle, and adds the exterior point.
        TVector3 vCalculada = pDescPos.Posicion;
        TVector3 vAux = new TVector3(vCalculada.x - m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.x,
            vCalculada.y - m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.y,
            vCalculada.z - m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.z);
        // Interior corners with the same coordinate on an axis divide by zero on that axis, which
        // gives infinity or NaN.
        float fProporcionalX = m_CorrespondenciaExterior.Posicion.Zona.VectorDimension.x /
                               (m_CorrespondenciaExterior.Posicion.Zona.PuntoUnoInterior.x -
                                m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.x);
        float fProporcionalY = m_CorrespondenciaExterior.Posicion.Zona.VectorDimension.y / (m_CorrespondenciaExterior.
            Posicion.Zona.PuntoUnoInterior.y - m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.y);
        float fProporcionalZ = m_CorrespondenciaExterior.Posicion.Zona.VectorDimension.z / (m_CorrespondenciaExterior.
            Posicion.Zona.PuntoUnoInterior.z - m_CorrespondenciaExterior.Posicion.Zona.PuntoCeroInterior.z);
        // Example: corners (0,0,0) and (100,50,10) with size (10,5,1) turn position (20,10,5) into
        // (2,1,0.5). With a zero-angle direction (1,0,0) and exterior point (500,600,0), the
        // result is (502,601,0.5).
        vAux.x *= fProporcionalX;
        vAux.y *= fProporcionalY;
        vAux.z *= fProporcionalZ;
        TAngulo ang = new TAngulo();
        ang.SetFromVector(m_CorrespondenciaExterior.Posicion.Zona.VectorDireccion.x,
            m_CorrespondenciaExterior.Posicion.Zona.VectorDireccion.y);
        TVector3 vCalculada2;
        vCalculada2 = default(TVector3);
        GlobalMembers.RotateVectorZ(ref vCalculada2, vAux, ang.Cos(),
            ang.Sin());
        // The rotated offset is added to the exterior point, so position PuntoCeroInterior always
        // maps to PuntoExterior.
        GlobalMembers.AddVector(ref vCalculada2, vCalculada2, m_CorrespondenciaExterior.Posicion.Zona.PuntoExterior);
        return vCalculada2;
    }
    /// <summary>
    /// Vertical offset applied to the floor while swimming.
    /// </summary>
    /// <returns>Offset for the current scenario, or 0.</returns>
    public float GetFloorSwimmingOffset()
    {
        // The result depends only on the map id from MapData and this scenario's index, not on
        // anything read by Load.
        if (MapData.Instance().GetMapID() == MapData.MapID.IS)
        {
            uint sala = m_uEscenario;
            // Only index 31 on that map gets 12; every other case returns 0.
            if (sala == 31)
                return 12.0f;
        }

        return 0.0f;
    }
}
