/*
 * Wraps one animated 3D character placed in a scenario: it builds a dynamic visual with a model
 * slot, an animation controller loaded from an ABI file and an optional silhouette. Init must come
 * first, since every other call uses the visual or the controller it creates. InitVolCilindro or
 * InitVolPoligono then gives the visual a collision volume. Run is called each tick to push the
 * current frame into the model and advance the animation. Serialise writes the plain fields and
 * rebuilds the graphics, volume and silhouette on load through miSav.
 */
using System;
using UnityEngine;


//************************************
//      CAnimChumis   
public class CAnimChumis : ISavRWSerialise
{
    //**** Constantes
    const int VISUALGRAFICO_MODELO3D = 0;
    const int VISUALGRAFICO_SILUETA = 1;
    const int VISUALGRAFICO_NUMERO = 2;

    //**** Atributos
    private bool m_bIsOk;
    private bool m_bVDPref;
    private ETipoVisualDinamico m_eTipoVD;
    private bool m_bQuieto;
    private TVector3 m_tPosicion;
    private TAngulo m_tAngulo;
    private string m_szABI = "";
    private string m_szSecuencia = "";
    private int m_iEscenario;
    private float m_fAltura, m_fRadio;
    private float m_fFotogramaAct;
    /// <summary>
    /// Zero means the volume is a cylinder; non-zero means a polygon with this many vertices in
    /// m_pLados, and miSav relies on that choice when loading.
    /// </summary>
    private uint m_uNumLados;
    private TVector2[] m_pLados = null;

    //compuestos
    private CVisualDinamico m_pVisualDinamico = null;
    private CVisualGraficoModelo3d m_pModelo3D = null;
    private CControladorAnimacion3d m_pCtrlAnim3D = null;

    private CUsaSilueta m_pUsaSilueta;


    //**** Métodos     
    public CAnimChumis()
    {
        BorraVars();
    }

    /// <summary>
    /// Calls End and BorraVars first, so calling Init again releases the previous visual before
    /// building a new one. Returns 0 on success and 1 if the graphics could not be set up; a null
    /// _pszInitSec leaves the default sequence (index 0) to be used.
    /// </summary>
    public virtual int Init(int _iEscenario, string _pszAbiFile, string _pszInitSec = null, string _aDebugName = null, ETipoVisualDinamico _eTipoVD = ETipoVisualDinamico.TVD_NORMAL)
    {

        End();
        BorraVars();

        // guardo el abi
        m_iEscenario = _iEscenario;
        m_eTipoVD = _eTipoVD;
        m_szABI = _pszAbiFile;
        if (_pszInitSec != null)
        {
            m_szSecuencia = _pszInitSec;
        }

        // inicializo gráficos
        m_bIsOk = init_graficos();

        if (!m_bIsOk)
        {
            return 1; //Error
        }

        // OK
        return 0;
    }

    /// <summary>
    /// Needs Init to have run, because the volume belongs to the dynamic visual. Returns 1 when the
    /// volume rejects the cylinder, 0 otherwise.
    /// </summary>
    public int InitVolCilindro(float _fRadio, float _fAltura)
    {
        m_fRadio = _fRadio;
        m_fAltura = _fAltura;

        if (!init_vol_cilindro())
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Copies the first _uNumLados entries, so _pLados must hold at least that many. For example, 4
    /// sides and height 2 produce a four-vertex polygon capped at height 2. Returns 0 on success, 1
    /// on failure.
    /// </summary>
    public int InitVolPoligono(uint _uNumLados, TVector2[] _pLados, float _fAltura)
    {
        m_uNumLados = _uNumLados;
        m_fAltura = _fAltura;
        m_pLados = null;

        m_pLados = new TVector2[(int)_uNumLados];
        for (uint i = 0; i < _uNumLados; ++i)
        {
            m_pLados[i] = _pLados[i];
        }

        if (!init_vol_poligono())
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Does nothing unless the object is initialised, so it can be called more than once.
    /// </summary>
    public void End()
    {
        if (m_bIsOk)
        {
            LiberaVars();

            // terminado
            m_bIsOk = false;
        }
    }

    public bool IsOk()
    {
        return (m_bIsOk);
    }

    /// <summary>
    /// Reads the frame before advancing, so m_fFotogramaAct and the model both show the frame that
    /// was current at the start of this tick. The animation then moves forward one step.
    /// </summary>
    public virtual void Run()
    {
        // obtengo el fotograma actual
        m_fFotogramaAct = m_pCtrlAnim3D.GetFotogramaActual();

        // seteo el frame data en el modelo3d
        m_pModelo3D.SetFrameData(m_pCtrlAnim3D.GetFrameData(), null);

        // avanzo el controlador de animación
        m_pCtrlAnim3D.AvanzaAnimacion(1.0f);

    }

    /// <summary>
    /// Creates the silhouette on first use; returns false when none exists, for example before
    /// Init.
    /// </summary>
    public bool RunSilueta()
    {
        bool retVal = false;

        SetUsaSilueta();

        if (m_pUsaSilueta != null)
        {
            retVal = m_pUsaSilueta.Run();
        }

        return retVal;
    }

    /// <summary>
    /// Counts sequences by probing indices from 0 until the controller returns null. For example,
    /// sequences at 0, 1 and 2 give 3.
    /// </summary>
    public uint GetNumSecuencias()
    {
        uint nSecuenicias = 0;

        while (m_pCtrlAnim3D.GetSeqByIdx(nSecuenicias) != null)
        {
            ++nSecuenicias;
        }

        return nSecuenicias;
    }

    /// <sumary>
    /// Return the sequence name corresponding to the index 
    /// <sumary>
    public string GetSeqNameByIdx(int _idx)
    {
        string pszSec = null;
        CSecuenciaAnimacion pSec = m_pCtrlAnim3D.GetSeqByIdx((uint)_idx);

        if (pSec != null)
        {
            pszSec = pSec.GetName();
        }

        return (pszSec);
    }

    public void SetPosicion(TVector3 _tPos)
    {
        m_tPosicion = _tPos;
        m_pVisualDinamico.SetPos(_tPos);
    }

    public void SetAngulo(TAngulo _tAng)
    {
        m_tAngulo.CopyFrom(_tAng);
        m_pVisualDinamico.SetAngle(_tAng);
    }

    /// <summary>
    /// A null or empty name falls back to sequence index 0 and leaves the stored name unchanged.
    /// </summary>
    public void SetSecuencia(string _pszSecuencia, float _fFotogramaInicial = -1)
    {
        if (!string.IsNullOrEmpty(_pszSecuencia))
        {
            m_szSecuencia = _pszSecuencia;
            m_pCtrlAnim3D.SetSecuencia(_pszSecuencia, _fFotogramaInicial, 1);
        }
        else
        {
            m_pCtrlAnim3D.SetSecuencia(0, _fFotogramaInicial, 1);
        }

    }

    public TAngulo GetAngulo()
    {
        return (m_pVisualDinamico.GetAngle());
    }

    public TVector3 GetPosicion()
    {
        return (m_pVisualDinamico.GetPos());
    }

    public uint GetNumFrames()
    {
        return (m_pCtrlAnim3D.GetFotogramas());
    }

    public CVisualDinamico GetVisualDinamico()
    {
        return (m_pVisualDinamico);
    }

    public CControladorAnimacion3d GetControladorAnm3D()
    {
        return (m_pCtrlAnim3D);
    }

    public bool SecuenciaHaAcabado()
    {
        return (m_pCtrlAnim3D.SecuenciaIsAtEnd());
    }

    public void SetAnimQuieto(bool _bQuieto)
    {
        m_bQuieto = _bQuieto;
    }

    /// <summary>
    /// The stored type changes only when the scenario's world visual exists; otherwise it stays the
    /// same, so a later call with the same type will try again.
    /// </summary>
    public void SetTipoVisualDinamicos(ETipoVisualDinamico _eTipo)
    {
        if (_eTipo != m_eTipoVD)
        {
            CEscenarioMundoVisual _pEMV = Globals.g_pMundo.GetDescEscenario(m_iEscenario).GetEmv();

            if (_pEMV != null)
            {
                _pEMV.SetTipoVisualDinamico(m_pVisualDinamico, _eTipo);
                m_eTipoVD = _eTipo;
            }
        }
    }

    /// <summary>
    /// Builds the silhouette only once, and only after a successful Init. It binds the silhouette
    /// to the model in slot 0 and draws into slot 1.
    /// </summary>
    public void SetUsaSilueta()
    {
        if ((m_bIsOk) && (m_pUsaSilueta == null))
        {
            if (m_pVisualDinamico != null)
            {
                m_pUsaSilueta = new CUsaSilueta();
                if (m_pUsaSilueta != null)
                {
                    m_pUsaSilueta.Init();
                    m_pUsaSilueta.SetVisualDinamico(m_pVisualDinamico, VISUALGRAFICO_MODELO3D, VISUALGRAFICO_SILUETA);
                }
            }
        }
    }



    #region metodos privados

    // libera memoria
    public void LiberaVars()
    {
        CDescEscenario _pEsc = Globals.g_pMundo.GetDescEscenario(m_iEscenario);
        if ((_pEsc != null) && (_pEsc.GetEmv() != null))
        {
            // libero gráficos
            borra_visualdinamico(m_pVisualDinamico);
        }

        // libero datos animación
        if (m_pCtrlAnim3D != null)
        {
            m_pCtrlAnim3D.End();
        }

        // libero silueta
        m_pUsaSilueta = null;

        // libero variables
        m_pUsaSilueta = null;
        m_pCtrlAnim3D = null;
        m_pLados = null;
        m_uNumLados = 0;
    }

    // inicializa atributos
    public void BorraVars()
    {
        m_bIsOk = false;
        m_pVisualDinamico = null;
        m_pModelo3D = null;
        m_pCtrlAnim3D = null;
        m_eTipoVD = ETipoVisualDinamico.TVD_NORMAL;
        m_iEscenario = -1;
        m_szABI = null;
        m_szSecuencia = null;
        m_bQuieto = false;
        m_fRadio = 0.0f;
        m_fAltura = 0.0f;
        m_uNumLados = 0;
        m_pLados = null;
        m_fFotogramaAct = 0.0f;
        m_tPosicion = TVector3.Zero;
        m_pUsaSilueta = null;
    }

    // desactiva silueta
    public void Anim_DesactivaSilueta()
    {
        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.SetSilueta(TipoSiluetaAnimador.SILUETA_NINGUNA, false);
        }
    }

    public void Anim_ActivaSilueta(TipoSiluetaAnimador Silueta, bool bEnmascarable = false)
    {
        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.SetSilueta(Silueta, bEnmascarable);
        }
    }

    public void Anim_SetColorSilueta(Byte r, Byte g, Byte b)
    {
        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.SetColor(r, g, b);
        }
    }

    /// <summary>
    /// Builds the model, then a visual with two graphic slots whose slot 0 holds the model. It
    /// creates the animation controller from the ABI file, links its display object to Unity,
    /// selects the sequence and loads the first frame. Every path that completes returns true.
    /// </summary>
    private bool init_graficos()
    {
        // creo data para el modelo 3d
        m_pModelo3D = new CVisualGraficoModelo3d();
        m_pModelo3D.Init();

        CDescEscenario _pEsc = Globals.g_pMundo.GetDescEscenario(m_iEscenario);

        // creo visual dinámico
        m_pVisualDinamico = crea_visualdinamico();
        m_pVisualDinamico.SetNumVisualesGraficos(VISUALGRAFICO_NUMERO);

        // le bind del modelo3d al vd
        m_pVisualDinamico.SetVisualGrafico(m_pModelo3D, VISUALGRAFICO_MODELO3D);

        // y dejo visible
        m_pVisualDinamico.Show(true);

        // Añado los datos de animación, tengo que coger un display object que me sirva
        m_pCtrlAnim3D = Globals.g_pMundo.GetGestorDatosAnimacion().CreaControladorAnimacion3d(m_szABI);

        // Paso la referencia del controlador de animación
        GameObject pDisplayObject = m_pCtrlAnim3D.GetDisplayObject(true);

        // Y lo hago visible en el mundo
        if (pDisplayObject != null)
        {
            GameToUnity.SetGameVisualDinamico(pDisplayObject, m_pCtrlAnim3D, m_pVisualDinamico, null);
        }

        // inicializo la secuencia de animacióno la de por defecto
        if (!string.IsNullOrEmpty(m_szSecuencia))
        {
            m_pCtrlAnim3D.SetSecuencia(m_szSecuencia, -1, 1);
        }
        else
        {
            m_pCtrlAnim3D.SetSecuencia(0, -1, 1);
        }

        // seteo el frame data en el modelo3d
        m_pModelo3D.SetFrameData(m_pCtrlAnim3D.GetFrameData(), null);

        return (true);
    }

    private bool init_vol_cilindro()
    {
        CGraphicVolume pVol = m_pVisualDinamico.GetVolume();

        if (pVol.InitCylinder(m_fRadio, m_fAltura) == 1)
        {
            return (false);
        }

        return (true);
    }

    /// <summary>
    /// InitPolygon returning 1 means failure. On success each stored vertex is set and the height
    /// is applied as the horizontal cap.
    /// </summary>
    private bool init_vol_poligono()
    {
        bool ok = false;
        CGraphicVolume pVol = m_pVisualDinamico.GetVolume();

        // inicializo el polígono
        ok = (pVol.InitPolygon(m_uNumLados) != 1) ? true : false;

        // seteo cada vertice
        if (ok)
        {
            for (uint i = 0; i < m_uNumLados; ++i)
            {
                pVol.SetVertex(i, m_pLados[i]);
            }

            // seteo la profundidad del poligono
            pVol.SetHorizontalCap(m_fAltura);
            ok = true;
        }

        return (ok);
    }

    /// <summary>
    /// Returns null when the scenario descriptor is missing.
    /// </summary>
    private CVisualDinamico crea_visualdinamico()
    {
        CVisualDinamico pRet = null;
        CDescEscenario _pEsc = Globals.g_pMundo.GetDescEscenario(m_iEscenario);

        if (_pEsc != null)
        {
            pRet = _pEsc.GetEmv().CrearVisualDinamico(m_eTipoVD);
        }

        return (pRet);
    }

    private void borra_visualdinamico(CVisualDinamico _pVD)
    {
        CDescEscenario _pEsc = Globals.g_pMundo.GetDescEscenario(m_iEscenario);

        if (_pEsc != null)
        {
            _pEsc.GetEmv().BorrarVisualDinamico(_pVD);
        }
    }

    #endregion

    #region serializacion

    /// <summary>
    /// When loading a state that was initialised, this rebuilds the graphics, reselects the saved
    /// sequence and restores the volume, position and angle. The volume is a polygon if the side
    /// count is non-zero, otherwise a cylinder. Polygon vertices are read or written only here,
    /// after the side count in Serialise. A presence flag for the silhouette follows; on load it
    /// decides whether a new silhouette is created, deserialised, rebound to the visual and
    /// finalised with PostCarga. Always returns 0.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        int iRetVal = 0;
        if (_pRW.IsReading())
        {
            if (m_bIsOk && init_graficos())
            {
                // inicializo como estaba antes de salvar
                // inicializo la secuencia de animación o la secuenciaI de por defecto
                if (!string.IsNullOrEmpty(m_szSecuencia))
                {
                    m_pCtrlAnim3D.SetSecuencia(m_szSecuencia, -1, 1);
                }

                // seteo el frame data en el modelo3d
                m_pModelo3D.SetFrameData(m_pCtrlAnim3D.GetFrameData(), null);

                // inicializo el volumen
                if (m_uNumLados != 0)
                {
                    m_pLados = new TVector2[m_uNumLados];

                    for (uint i = 0; i < m_uNumLados; ++i)
                    {
                        m_pLados[i] = _pRW.savType(m_pLados[i]);
                    }

                    init_vol_poligono();
                }
                else
                {
                    init_vol_cilindro();
                }

                // seteo la posición
                m_pVisualDinamico.SetPos(m_tPosicion);
                m_pVisualDinamico.SetAngle(m_tAngulo);
                m_pVisualDinamico.Show(true);
            }
        }
        else
        {
            // en writing, guardo el volumen
            for (uint i = 0; i < m_uNumLados; ++i)
            {
                _pRW.savType(m_pLados[i]);
            }
        }

        // When writing, this stores whether a silhouette exists; when reading, the value returned
        // is the stored flag.
        if ((iRetVal == 0) && _pRW.savType(m_pUsaSilueta != null))
        {
            // en reading creo el controlador de silueta
            if (_pRW.IsReading())
            {
                m_pUsaSilueta = new CUsaSilueta();
            }
            // serializo
            m_pUsaSilueta.Serialise(_pRW);
        }

        if (m_pVisualDinamico != null)
        {
            if (_pRW.IsReading())
            {
                if (m_pUsaSilueta != null)
                {
                    m_pUsaSilueta.SetVisualDinamico(m_pVisualDinamico, VISUALGRAFICO_MODELO3D, VISUALGRAFICO_SILUETA);
                    m_pUsaSilueta.PostCarga();
                }
            }
        }

        return iRetVal;
    }

    //*** interfaz ISavRWSerialise
    public int Serialise(ISavRW _pRW)
    {

        int iRetVal = 0;

        m_bIsOk = _pRW.savType(m_bIsOk);
        m_bVDPref = _pRW.savType(m_bVDPref);

        m_eTipoVD = (ETipoVisualDinamico)_pRW.savType((Byte)m_eTipoVD);
        m_bQuieto = _pRW.savType(m_bQuieto);
        m_szABI = _pRW.savStandardSerialise(m_szABI);
        m_tPosicion = _pRW.savType(m_tPosicion);
        m_tAngulo = _pRW.savType(m_tAngulo);
        m_szSecuencia = _pRW.savStandardSerialise(m_szSecuencia);
        m_iEscenario = _pRW.savType(m_iEscenario);
        m_fAltura = _pRW.savType(m_fAltura);
        m_fRadio = _pRW.savType(m_fRadio);
        m_fFotogramaAct = _pRW.savType(m_fFotogramaAct);
        m_uNumLados = _pRW.savType(m_uNumLados);

        miSav(_pRW);

        return (iRetVal);
    }

    #endregion
}
