/*
 * Builds and owns the inventory screen. Init creates a CInterfazInventario and a
 * CMultiGraphicsResourceLibrary. It fills the library with the shared inventory GRL plus the GRL
 * files needed by every bicho in the world's list, and only then initialises the interface. After
 * a successful Init, m_bOk is true, most public methods forward straight to m_pInterfazInv, and
 * GetLibreriaInventario hands out the library. End and a failed Init both drop the two references,
 * so the forwarding methods depend on a successful Init.
 */
using UnityEngine;

/// <summary>
/// Holds two token strings, szTokenComando and szTokenAbi, both starting as empty strings rather
/// than null.
/// </summary>
public class TInfoAbi
{
    public string szTokenComando = "";
    public string szTokenAbi = "";

    public TInfoAbi()
    {
    }
}

/// <summary>
/// Plain record of a TipoCuadricula.Val value with integer x and y coordinates; all three keep
/// their default values until the caller sets them.
/// </summary>
public class TTipoArmaChusmaEnCoordenadas
{
    public TipoCuadricula.Val tipo;
    public int x;
    public int y;

    public TTipoArmaChusmaEnCoordenadas()
    {
    }
}

public class CInventario
{
    private CInterfazInventario m_pInterfazInv;
    private CMultiGraphicsResourceLibrary m_pResourceLibraryInventario;
    /// <summary>
    /// True only after Init has fully succeeded; End skips LiberaVars while it is false.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// Reusable iterator over the world's bicho list; Init sets it, walks it and ends it within a
    /// single call.
    /// </summary>
    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    public CInventario()
    {
        m_bOk = false;
    }
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    /// <summary>
    /// Returns 0 on success and 1 on failure. nError decides whether the interface Init runs and
    /// whether m_bOk is set; any non-zero result ends in LiberaVars.
    /// </summary>
    public int Init()
    {
        int nError = 0;
        m_pInterfazInv = new CInterfazInventario();
        m_pResourceLibraryInventario = new CMultiGraphicsResourceLibrary();




        //
        //	Carga de las librerias
        //
        if (m_pInterfazInv == null ||
            m_pResourceLibraryInventario == null)
        {
            nError = 1;
        }

        if (nError == 0)
        {
            if (nError == 0 && m_pResourceLibraryInventario.Init() != 0)
            {
                nError = 1;
            }
            // The shared inventory GRL is inserted before any per-bicho library.
            m_pResourceLibraryInventario.InsertaGraphicsResourceLibrary("DATA\\INTERFAZ\\INVENTARIO.GRL");
            //
            //	La libreria con todos los GFX posibles para la Interfaz del Inventario
            //
            CLinkedListPtrPlus<CBicho> pLista = null;

            // Insertamos la libreria del inventario de cada uno de los bichos para que precarguen sus graficos
            pLista = Globals.g_pMundo.GetListaBichos();

            // Every bicho in the world list is visited, so the graphics for every grid and grid
            // bicho go into the library during Init.
            m_CBicho_Plus_Iter.Set(pLista, true);
            for (; !m_CBicho_Plus_Iter.IsAtEnd; m_CBicho_Plus_Iter++)
            {
                CBicho pBicho = (CBicho)(m_CBicho_Plus_Iter);
                CCuadriculaInv pCuadricula = pBicho.GetCuadricula();
                TInfoCuadricula pInfoCuadricula = null;

                TInfoBichoEnCuadricula infoBichoEnCuadricula = pBicho.GetInfoBichoEnCuadricula();

                // Inserta gráfico para cuadrícula
                if (pCuadricula != null)
                {
                    pInfoCuadricula = pBicho.GetCuadricula().GetInfoCuadricula();
                }
                if (pInfoCuadricula != null)
                {
                    // GRL de cuadricula
                    string szGRLCuadricula = "DATA\\INTERFAZ\\";
                    // Path example: if the lookup returns NAME, the inserted library is
                    // DATA\\INTERFAZ\\NAME.GRL; every per-bicho GRL below is built with the same
                    // prefix and suffix.
                    szGRLCuadricula += InfoCuadricula.FindNombreGFXCuadriculaPorId(pInfoCuadricula.TipoCuadricula);
                    szGRLCuadricula += ".GRL";
                    m_pResourceLibraryInventario.InsertaGraphicsResourceLibrary(szGRLCuadricula);

                    // GRL de casillas de armas de la cuadricula
                    string sIdArmaCasilla = InfoCuadricula.FindNombreGFXFondoArmaCuadriculaPorId(pInfoCuadricula.TipoCuadricula);

                    // An empty name means this grid type has no weapon-cell background, so no
                    // second GRL is inserted for it.
                    if (sIdArmaCasilla.Length > 0)
                    {
                        szGRLCuadricula = "DATA\\INTERFAZ\\";
                        szGRLCuadricula += sIdArmaCasilla;
                        szGRLCuadricula += ".GRL";
                        m_pResourceLibraryInventario.InsertaGraphicsResourceLibrary(szGRLCuadricula);
                    }
                }

                // Se inserta gráfico para el bicho de la cuadricula
                if (infoBichoEnCuadricula != null)
                {
                    // GRL de cuadricula
                    string szGRLBicho = "DATA\\INTERFAZ\\";
                    szGRLBicho += InfoCuadricula.FindNombreGFXEnCuadPorId(infoBichoEnCuadricula.IdGfxEnCuad);
                    szGRLBicho += ".GRL";
                    m_pResourceLibraryInventario.InsertaGraphicsResourceLibrary(szGRLBicho);

                    // GRL de los bichos que tambien deben cargarse (p. ej. MINA asociada a CARRO)
                    IdGfxEnCuad.Val nIdBichoExtra = InfoCuadricula.FindIdBichoQueTambienDebeCargarGRLPorId(infoBichoEnCuadricula.IdGfxEnCuad);
                    // INV_NULO means no extra bicho graphic is linked to this one, and nothing
                    // more is inserted.
                    if (nIdBichoExtra != IdGfxEnCuad.Val.INV_NULO)
                    {
                        szGRLBicho = "DATA\\INTERFAZ\\";
                        szGRLBicho += InfoCuadricula.FindNombreGFXEnCuadPorId(nIdBichoExtra);
                        szGRLBicho += ".GRL";
                        m_pResourceLibraryInventario.InsertaGraphicsResourceLibrary(szGRLBicho);
                    }
                }
            }
            // Closes the iteration begun by Set, after the last bicho has been handled.
            m_CBicho_Plus_Iter.End();
        }
        if (nError == 0)
        {
            // The interface is initialised only after the library holds all GRLs, and its result
            // code becomes the overall error.
            nError = m_pInterfazInv.Init();
        }
        if (nError == 0)
        {
            m_bOk = true;
        }
        else
        {
            // Clears both references, so the forwarding methods below would reach a null interface
            // after a failed Init.
            LiberaVars();
        }
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Run, Draw and the Notifica methods pass straight through to m_pInterfazInv without checking
    /// m_bOk.
    /// </summary>
    public void Run()
    {
        m_pInterfazInv.Run();
    }
    public void Draw(CRenderContext prc)
    {
        m_pInterfazInv.Draw(prc);
    }
    public void NotificaEventoInput(TEvInput pEvInput)
    {
        m_pInterfazInv.NotificaEventoInput(pEvInput);
    }
    public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo)
    {
        m_pInterfazInv.NotificaCambioModoVideo(pModoVideo);
    }

    public void NotificaEventoCaptureChanged()
    {
        m_pInterfazInv.NotificaEventoCaptureChanged();
    }
    public void NotificaEventoMouseOut()
    {
        m_pInterfazInv.NotificaEventoMouseOut();
    }
    public CMultiGraphicsResourceLibrary GetLibreriaInventario()
    {
        return m_pResourceLibraryInventario;
    }
    /// <summary>
    /// The Genera methods fill the interface's left or right grid from either a token string or a
    /// bicho; the bool flags are passed through unchanged.
    /// </summary>
    public void GeneraCuadriculaIzqInterfazInvPorToken(string _pszToken, bool _bCuadriculaUsuario)
    {
        m_pInterfazInv.GeneraCuadriculaIzqPorToken(_pszToken, _bCuadriculaUsuario);
    }
    public void GeneraCuadriculaIzqInterfazInvPorBicho(CBicho _pBicho, bool _bCuadriculaUsuario, bool _bMostrarBotones = true)
    {
        m_pInterfazInv.GeneraCuadriculaIzqPorBicho(_pBicho, _bCuadriculaUsuario, _bMostrarBotones);
    }
    public void GeneraCuadriculaDchaInterfazInvPorToken(string _pszToken)
    {
        m_pInterfazInv.GeneraCuadriculaDchaPorToken(_pszToken);
    }
    public void GeneraCuadriculaDchaInterfazInvPorBicho(CBicho _pBicho)
    {
        m_pInterfazInv.GeneraCuadriculaDchaPorBicho(_pBicho);
    }
    public void CreaCaras(CLinkedList<CBicho> pBichos, IdAliado.Val IdCaraPulsada)
    {
        m_pInterfazInv.CreaCaras(pBichos, IdCaraPulsada);
    }
    public CursorGrafico.Val GetCursorDeseado()
    {
        return m_pInterfazInv.GetCursorDeseado();
    }
    public void SalDeInventario()
    {
        m_pInterfazInv.SalDeInventario();
    }
    public CInterfazInventario GetInterfazInventario()
    {
        return m_pInterfazInv;
    }
    /// <summary>
    /// BorraVars and LiberaVars clear the same two references.
    /// </summary>
    public void BorraVars()
    {
        m_pInterfazInv = null;
        m_pResourceLibraryInventario = null;
    }
    public void LiberaVars()
    {
        m_pInterfazInv = null;
        m_pResourceLibraryInventario = null;
    }
}
