/*
 * Runs the inventory screen. It shows a left grid for the character being inspected, an optional
 * right grid for a second character, a row of faces and four action buttons, and lets items be
 * moved by mouse drag or by a console-style cursor. Input arrives through the Notifica* and
 * Cuadricula_Notifica* callbacks: m_Estado decides what a grid click means, and m_Modo (one
 * inventory, or an exchange between two) picks the drop handler. Every drop is sorted by
 * CalculaFusionarInsertarFallarSoltar into fuse, insert, drop to the world or fail. Each real
 * change is sent as a TOrdenUsuario to a sub-interface instead of being applied here, and sending
 * usually calls BloqueaInterfaz, which ignores clicks until DesbloqueaInterfaz. Grid cells come
 * only from setCurrentGridAndPos, so it must be fed before a drop is resolved; Init must succeed
 * first, and SalDeInventario takes the whole window tree down again.
 */
using System;
using UnityEngine;

#region Tipos Enumerados

public partial class CInterfazInventario {
    /// <summary>
    /// What the next grid click means. NEUTRO picks items up, the CON_ICONO_* states follow the
    /// pressed button, ARRASTRANDO_OBJETO is a mouse drag and ARRASTRANDO_OBJETO_CONSOLA is a drag
    /// moved cell by cell from the console cursor.
    /// </summary>
    public enum TEstado {
        NEUTRO,
        CON_ICONO_EXAMINAR,
        CON_ICONO_INTERCAMBIAR,
        CON_ICONO_USAR,
        ARRASTRANDO_OBJETO,
        ARRASTRANDO_OBJETO_CONSOLA,
        CON_BITMAP_INFORMATIVO
    }
    /// <summary>
    /// Set whenever a grid is created. The INVENTARIO modes apply while only the left grid exists,
    /// the INTERCAMBIO modes once a right grid is open, and ally versus non-ally follows the bando
    /// and visibility test on that grid's owner. Drop handlers dispatch on this value; MODO_NULO
    /// and MODO_INVENTARIO_NOALIADO select no drop handler, so drops do nothing in them.
    /// </summary>
    private enum TModo {
        MODO_NULO,
        MODO_INVENTARIO_ALIADO,
        MODO_INVENTARIO_NOALIADO,
        MODO_INTERCAMBIO_ALIADOS,
        MODO_INTERCAMBIO_ALIADO_NOALIADO
    }
    /// <summary>
    /// One-shot modifier read by PonObjetoEnInventario. DUPLICAR and CREACARGADOR turn the next
    /// transfer to another character into a duplicate-and-pass or create-cargador-and-pass order,
    /// and the value is reset to MODESP_NINGUNO as soon as it is read.
    /// </summary>
    private enum TModEspecial {
        MODESP_NINGUNO,
        MODESP_DUPLICAR,
        MODESP_CREACARGADOR
    }
}

#endregion

public partial class CInterfazInventario {
    #region Constructores

    /// <summary>
    /// Only marks the object as not ready. Windows, buttons and state are built by Init, so IsOk
    /// stays false until Init has succeeded.
    /// </summary>
    public CInterfazInventario() {
        m_bOk = false;
    }

    #endregion

    /// <summary>
    /// Starting minimum for every nearest-item search. A candidate replaces the current best only
    /// when its score is strictly lower, so an item scoring 5000 or more is never selected and a
    /// search that finds nothing returns null.
    /// </summary>
    private const int MAX_DISTANCIA_SELECCION_OBJETO = 5000;

    /// <summary>
    /// Threshold for Misc.Dist2Bichos in EstanCerca. Two characters count as close only when that
    /// value is below 5000.
    /// </summary>
    private const float MAX_DISTANCIA_INTERCAMBIO2 = 5000f;

    /// <summary>
    /// Last mouse x seen by NotificaEventoInput. It is static, so every instance shares it.
    /// </summary>
    private static int xD;

    /// <summary>
    /// Last mouse y seen by NotificaEventoInput, shared across instances like xD.
    /// </summary>
    private static int yD;

    /// <summary>
    /// Lookup table for GetNombreAbiPorBicho. The key chosen for a character is compared
    /// case-insensitively with szTokenComando, and the szTokenAbi of the first match is given to
    /// that character's face window.
    /// </summary>
    private static TInfoAbi[] s_pzTablaAbis =
    {
        new (){ szTokenComando = "COMANDO", szTokenAbi = "" },
        new (){ szTokenComando = "FRANCOTIRADOR", szTokenAbi = "" },
        new (){ szTokenComando = "LANCHERO", szTokenAbi = "" },
        new (){ szTokenComando = "CONDUCTOR", szTokenAbi = "" },
        new (){ szTokenComando = "ARTIFICIERO", szTokenAbi = "" },
        new (){ szTokenComando = "RATERO", szTokenAbi = "" },
        new (){ szTokenComando = "ESPIA", szTokenAbi = "" },
        new (){ szTokenComando = "NATACHA", szTokenAbi = "" },
        new (){ szTokenComando = "ALEMAN", szTokenAbi = "" },
        new (){ szTokenComando = "VEHICULO", szTokenAbi = "" },
        new (){ szTokenComando = "WHISKY", szTokenAbi = "" },
    };

    /// <summary>
    /// True only between a successful Init and End. End frees resources only while it is set.
    /// </summary>
    private bool m_bOk = false;
    /// <summary>
    /// Meaning of the next click. DesactivaBotonActivo, Examinar and Usar clicks, a finished drop
    /// and SalDeInventario all put it back to NEUTRO.
    /// </summary>
    private CInterfazInventario.TEstado m_Estado = CInterfazInventario.TEstado.NEUTRO;
    /// <summary>
    /// Single-inventory or exchange mode; it picks which drop handler runs.
    /// </summary>
    private CInterfazInventario.TModo m_Modo = CInterfazInventario.TModo.MODO_NULO;
    private CVentanaBotonInventario m_pBotonExaminar;
    private CVentanaBotonInventario m_pBotonIntercambiar;
    private CVentanaBotonInventario m_pBotonSalir;
    private CVentanaBotonInventario m_pBotonUsar;
    /// <summary>
    /// The one button currently pressed, or null. Pressing it again releases it, and pressing
    /// another button releases it first, so at most one button is ever active.
    /// </summary>
    private CVentanaBotonInventario m_pBotonActivo;
    /// <summary>
    /// Left grid, showing the inventory of the character being inspected. The GeneraCuadriculaIzq
    /// methods set it, SalDeInventario clears it, and Run does nothing beyond the window manager
    /// while it is null.
    /// </summary>
    private CVentanaCuadriculaInv m_pVCuadriculaIzq;
    /// <summary>
    /// Right grid of a second character, or null when only one inventory is shown. Opening it
    /// switches m_Modo to an exchange mode; closing it puts the mode back to
    /// MODO_INVENTARIO_ALIADO.
    /// </summary>
    private CVentanaCuadriculaInv m_pVCuadriculaDcha;
    /// <summary>
    /// Face window highlighted for the right grid's owner. It is cleared together with
    /// m_pVCuadriculaDcha everywhere the right grid is closed.
    /// </summary>
    private CVentanaCaraInventario m_pCaraDcha;
    /// <summary>
    /// Item currently carried by the mouse or by the console cursor. Its bSiendoArrastrado flag is
    /// switched on and off in step with this field.
    /// </summary>
    private TInfoObjeto m_pObjetoArrastrado;
    /// <summary>
    /// Grid that owns the carried or console-selected item. Drop logic compares the target grid
    /// with it, takes the order's owner from it, and releases mouse capture on it.
    /// </summary>
    private CVentanaCuadriculaInv m_pVCuadriculaDuena;

    /// <summary>
    /// Reusable iterators. Every loop calls Set before walking and End afterwards, so one iterator
    /// must not be used by two loops nested inside each other.
    /// </summary>
    private CLinkedListPtrIterator<CSubInterfaz> m_CSubInterfaz_Iter = new();
    private CLinkedListIterator<CBicho> m_CBicho_Iter = new();

    /// <summary>
    /// Screen position of the carried item's top-left corner. During a mouse drag it is the mouse
    /// minus m_OffsetObjetoArr; during a console move it sits on whole cells.
    /// </summary>
    private TVectorI2 m_PosObjetoArrastrado = new();
    /// <summary>
    /// Copy of m_PosObjetoArrastrado, refreshed on each call to
    /// ActualizaCoordenadasDeObjetoArrastrandose.
    /// </summary>
    private TVectorI2 m_PosPintadoObjetoArrastrado = new();
    /// <summary>
    /// Half the item's size in pixels, at 50 pixels per cell, so the mouse holds the item by its
    /// centre. A 2x3 item gives (2*50&gt;&gt;1, 3*50&gt;&gt;1) = (50, 75).
    /// </summary>
    private TVectorI2 m_OffsetObjetoArr = new();
    /// <summary>
    /// Item under the console cursor. While it is null the directional selection methods return at
    /// once.
    /// </summary>
    private TInfoObjeto m_pObjetoSelConsola;
    /// <summary>
    /// Screen position of the console-selected item. It moves by 50 pixels per step in
    /// ActualizaCoordenadasObjetoSelConsola.
    /// </summary>
    private TVectorI2 m_PosObjetoSelConsola = new();
    /// <summary>
    /// Cell of the hooked item while the console moves it, measured inside
    /// m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.
    /// </summary>
    private TVectorI2 m_CoordsObjetoSelConsolaEnDesplazamiento = new();
    /// <summary>
    /// Grid the console cursor is on. While a hooked item is carried across the border it can
    /// differ from m_pVCuadriculaDuena, which stays the grid the item came from.
    /// </summary>
    private CVentanaCuadriculaInv m_pVCuadriculaSobreLaQueEstaObjetoSelConsola;
    /// <summary>
    /// Cursor handed out by GetCursorDeseado. Pressing a button sets it, and mouse moves refine it.
    /// </summary>
    private CursorGrafico.Val m_CursorSel;
    /// <summary>
    /// Set by BloqueaInterfaz whenever an order is sent. While it is true, grid clicks, button
    /// clicks, right clicks and ESC are ignored until DesbloqueaInterfaz clears it.
    /// </summary>
    private bool m_bBloqueado;
    /// <summary>
    /// True from DesbloqueaInterfaz until the end of the next Run.
    /// </summary>
    private bool m_bRecienDesbloqueado;
    private CLinkedListPtrIterator<CVentanaCaraInventario> m_CVentanaCaraInventario_Iter = new();
    /// <summary>
    /// Face windows built by CreaCaras. Run compares them with a freshly built list of reachable
    /// characters on every call.
    /// </summary>
    private CLinkedListPtr<CVentanaCaraInventario> m_ListaCaras = new();
    private CInterfazInventario.TModEspecial m_ModificadorEspecial;
    /// <summary>
    /// Cargador kept only locally. PriEliminaCargadorSoloLocal takes it out of its container and
    /// sentences it.
    /// </summary>
    private CBicho m_pCargadorSoloLocal;
    /// <summary>
    /// Effect, screen position and bitmap prepared by GestionaCogerChichinabo when a TPB_CHICHINABO
    /// item is clicked.
    /// </summary>
    private CFXChichinabo m_pFXChichinabo;
    private TVectorI2 m_PosChichinabo = new();
    private CLinkedListPtrIterator<TInfoObjeto> m_TInfoObjeto_Iter = new();
    private CBitmap m_pBitmapChichinabo;
    /// <summary>
    /// Grid window and cell last reported through setCurrentGridAndPos. CompruebaEstaEnCuadricula
    /// reads only these fields, and a negative cell means no grid cell is hovered.
    /// </summary>
    private CVentanaCuadriculaInv m_UnityCurentWIndow = null;
    private int m_unityCurrentGridX = -1;
    private int m_unityCurrentGridY = 1;

    #region Metodos

    /// <summary>
    /// Builds the four buttons and then preloads the sounds. It returns 0 on success, otherwise 1
    /// or the first nonzero button Init result; each step runs only while iRet is still 0, so the
    /// first failure skips everything after it.
    /// </summary>
    public int Init() {
        int iRet = 0;
        // Clears every field first, so a second Init starts from a blank state.
        BorraVars();
        m_pBotonExaminar = new CVentanaBotonInventario();
        m_pBotonIntercambiar = new CVentanaBotonInventario();
        m_pBotonSalir = new CVentanaBotonInventario();
        m_pBotonUsar = new CVentanaBotonInventario();
        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
        if (m_pBotonExaminar == null || m_pBotonIntercambiar == null || m_pBotonSalir == null ||
            m_pBotonUsar == null)
            iRet = 1;

        if (iRet == 0)
            iRet = m_pBotonExaminar.Init(310, "Examinar", "ExaminarA", "ExaminarI", this,
                IdBotonInv.Val.BOTON_EXAMINAR, "EXAMINAR", 98, 100);
        if (iRet == 0)
            iRet = m_pBotonIntercambiar.Init(310, "Intercambiar", "IntercambiarA",
                "IntercambiarI", this, IdBotonInv.Val.BOTON_INTERCAMBIAR, "INTERCAMBIAR", 53, 100);
        if (iRet == 0)
            iRet = m_pBotonSalir.Init(310, "Salir", "SalirA", "SalirI", this,
                IdBotonInv.Val.BOTON_SALIR, "SALIR", 8, 100);
        if (iRet == 0)
            iRet = m_pBotonUsar.Init(310, "Usar", "UsarA", "UsarI", this, IdBotonInv.Val.BOTON_USAR, "USAR",
                143, 100);

        // On failure LiberaVars drops every button that never joined a window manager, and m_bOk
        // stays false.
        if (iRet == 0)
            m_bOk = true;
        else
            LiberaVars();


        // The preloads run after m_bOk has been set, so a failure here changes only the return
        // value. The chain stops at the first nonzero PreloadSound; each id is a four-character
        // code packed by Base.STR2FLI.
        if (iRet == 0) {
            if (Globals.g_pMundo.GetpSonidosFisicos()
                .PreloadSound(Base.STR2FLI('B', 'O', 'T', 'O')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('B', 'O', 'T', 'O')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('M', 'O', 'C', 'H')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('M', 'O', 'C', 'H')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('E', 'N', 'G', 'N')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('D', 'E', 'E', 'N')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('D', 'E', 'E', 'N')) != 0)
                iRet = 1;
            else if (Globals.g_pMundo.GetpSonidosFisicos()
                     .PreloadSound(Base.STR2FLI('S', 'O', 'L', 'L')) != 0)
                iRet = 1;
        }

        return iRet;
    }

    /// <summary>
    /// Frees resources only if Init succeeded, and calling it again does nothing.
    /// </summary>
    public void End() {
        if (m_bOk) {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() {
        return m_bOk;
    }

    /// <summary>
    /// Per-call update. It runs the window manager, rebuilds the list of characters the left owner
    /// can reach, and rebuilds the face strip if that set changed. It also closes the right grid
    /// when its owner is out of reach and advances the face animations. When there is no left grid
    /// or owner, only the window manager runs.
    /// </summary>
    public void Run() {
        Globals.g_pJuego.GetGestorVentanas().Run();

        if (m_pVCuadriculaIzq == null) return;
        if (m_pVCuadriculaIzq.GetPropietario() == null) return;

        CBicho pPropietario = m_pVCuadriculaIzq.GetPropietario();
        TSector pSectorPropietario = pPropietario.GetSector();

        // Crea una lista con los bichos que pueden ser examinados. 
        CLinkedList<CBicho> Lista = new CLinkedList<CBicho>();
        // The left owner is always first in the list, so it always gets a face.
        Lista.Inserta(pPropietario);
        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
        // Every sub-interface's character is a candidate. The owner itself is skipped so it is not
        // listed twice.
        m_CSubInterfaz_Iter.Set(Globals.g_pJuego.GetSupraInterfaz().GetListaSubInterfaces());
        while (!m_CSubInterfaz_Iter.IsAtEnd) {
            CSubInterfaz pSubInterf = (CSubInterfaz)m_CSubInterfaz_Iter;
            CBicho pCandidato = pSubInterf.GetBicho();
            if (pPropietario != pCandidato) {
                // When both characters have a sector, reach is decided by EsValidoBicho (distance,
                // obstacles and flags). When either sector is null, only BichosEnMismoHabitaculo
                // decides. EsValidoBichoParaMultiplayer is applied in both branches.
                if (pPropietario.GetSector() != null && pCandidato.GetSector() != null) {
                    if (EsValidoBicho(pPropietario, pCandidato) &&
                        EsValidoBichoParaMultiplayer(pCandidato))
                        Lista.Inserta(pCandidato);
                } else if (Globals.g_pJuego.GetSupraInterfaz()
                               .BichosEnMismoHabitaculo(pPropietario, pCandidato) &&
                           EsValidoBichoParaMultiplayer(pCandidato))
                    Lista.Inserta(pCandidato);
            }

            m_CSubInterfaz_Iter++;
        }

        m_CSubInterfaz_Iter.End();

        bool bHayQueBorrar = false;
        bool bMismoHabitaculo = false;
        // The right grid survives only if its owner passes the same reach test. Otherwise
        // bHayQueBorrar forces a face rebuild and the right grid is closed below.
        if (m_pVCuadriculaDcha != null) {
            if (m_pVCuadriculaIzq.GetPropietario().GetSector() != null &&
                m_pVCuadriculaDcha.GetPropietario().GetSector() != null) {
                if (EsValidoBicho(m_pVCuadriculaIzq.GetPropietario(),
                        m_pVCuadriculaDcha.GetPropietario()))
                    bMismoHabitaculo = true;
            } else if (Globals.g_pJuego.GetSupraInterfaz().BichosEnMismoHabitaculo(
                           m_pVCuadriculaIzq.GetPropietario(), m_pVCuadriculaDcha.GetPropietario()))
                bMismoHabitaculo = true;


            if (!bMismoHabitaculo)
                bHayQueBorrar = true;
        }

        // Faces are rebuilt if the count differs. With equal counts, iCont reaches 0 only if every
        // face's character appears in the list, one step down per match.
        if (m_ListaCaras.Cuenta() != Lista.Cuenta())
            bHayQueBorrar = true;
        else {
            // Example: list {A, B} and faces {A, C}. The counts match (2), but only A matches, so
            // iCont ends at 1 and the faces are rebuilt.
            uint iCont = Lista.Cuenta();
            m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
            while (!m_CVentanaCaraInventario_Iter.IsAtEnd) {
                CVentanaCaraInventario pVCaraCont = (CVentanaCaraInventario)m_CVentanaCaraInventario_Iter;
                m_CBicho_Iter.Set(Lista);
                while (!m_CBicho_Iter.IsAtEnd) {
                    CBicho pBicho1 = (CBicho)m_CBicho_Iter;
                    CBicho pBicho2 = pVCaraCont.GetPropietario();
                    if (pBicho1 == pBicho2) {
                        --iCont;
                    }

                    m_CBicho_Iter++;
                }

                m_CBicho_Iter.End();
                m_CVentanaCaraInventario_Iter++;
            }

            m_CVentanaCaraInventario_Iter.End();

            if (iCont != 0) bHayQueBorrar = true;
        }

        // Rebuild: the old faces are detached, CreaCaras makes one face per listed character, and
        // the face of the left owner's ally id is highlighted again.
        if (bHayQueBorrar) {
            DesactivarCaras();
            Globals.g_pInventario.CreaCaras(Lista, IdAliado.GetIdAliadoPorBicho(m_pVCuadriculaIzq.GetPropietario()));
            // When the right owner went out of reach, the right grid and its face highlight are
            // removed and Intercambiar becomes the pressed button again. m_Estado is not changed
            // here.
            if (!bMismoHabitaculo && m_pVCuadriculaDcha != null) {
                m_pBotonIntercambiar.Activa(true);
                m_pBotonActivo = m_pBotonIntercambiar;
                pRaiz.SacaHija(m_pVCuadriculaDcha);
                m_pVCuadriculaDcha = null;

                if (m_pCaraDcha != null) {
                    m_pCaraDcha.Activa(false);
                    m_pCaraDcha = null;
                }

                m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO;
            }
        }

        // Face appearance and animation are updated on every Run, whether or not the faces were
        // rebuilt.
        PonerAspectoCaras();
        m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
        while (!m_CVentanaCaraInventario_Iter.IsAtEnd) {
            CVentanaCaraInventario pVCara = (CVentanaCaraInventario)m_CVentanaCaraInventario_Iter;
            if (pVCara != null)
                pVCara.AvanzaAnimacion(false);
            m_CVentanaCaraInventario_Iter++;
        }
        m_CVentanaCaraInventario_Iter.End();

        // Clears the just-unlocked flag one Run after DesbloqueaInterfaz set it.
        if (m_bRecienDesbloqueado)
            m_bRecienDesbloqueado = false;
    }

    public void Draw(CRenderContext prc) {
    }

    /// <summary>
    /// Routes raw input. Mouse events go straight to the window manager in inventory mode; keyboard
    /// events go there first and are handled here only if the manager did not consume them.
    /// </summary>
    public void NotificaEventoInput(TEvInput pEvInput) {
        if (pEvInput.IsMouse()) {
            xD = pEvInput.Mouse.x;
            yD = pEvInput.Mouse.y;
            Globals.g_pJuego.GetGestorVentanas().NotificaEventoInputRaton(ModosAplicacionEventos.Val.MODO_INVENTARIO, pEvInput);
        }

        if (pEvInput.IsKbd()) {
            if (Globals.g_pJuego.GetGestorVentanas().NotificaEventoInputTeclado(ModosAplicacionEventos.Val.MODO_INVENTARIO, pEvInput)) {
                return;
            }

            if (pEvInput.Tipo == TEvInput.TTipo.KEYDOWN) {
                // ESC leaves the inventory unless an item is being dragged with the mouse or the
                // interface is blocked waiting for an order.
                if (pEvInput.Keyboard.nKeyCode == Base.KEY.KEY_ESC) {
                    if (m_Estado != CInterfazInventario.TEstado.ARRASTRANDO_OBJETO) {
                        if (!m_bBloqueado) {
                            SalDeInventario();
                        }
                    }
                } else if (pEvInput.ModifKeyState == (int)TPSMODKEY.MKS_ALT) {
                    switch (pEvInput.Keyboard.nKeyCode) {
                        case Base.KEY.KEY_F1:
                            Globals.g_pPreferencias.SetModoVideoJuego(0);
                            break;
                        case Base.KEY.KEY_F2:
                            Globals.g_pPreferencias.SetModoVideoJuego(1);
                            break;
                        case Base.KEY.KEY_F3:
                            Globals.g_pPreferencias.SetModoVideoJuego(2);
                            break;
                        case Base.KEY.KEY_F4:
                            Globals.g_pPreferencias.SetModoVideoJuego(3);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resizes the root window to the new video mode, so the whole window tree below it gets the
    /// new screen rectangle.
    /// </summary>
    public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo) {
        TRect rcRectangulo = new TRect() { x = 0, y = 0, w = (int)pModoVideo.uSizeX, h = (int)pModoVideo.uSizeY };
        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
        if (pRaiz != null) {
            pRaiz.V_SetRect(rcRectangulo);
        }
    }

    public void NotificaEventoCaptureChanged() {
        Globals.g_pJuego.GetGestorVentanas().NotificaEventoCaptureChanged();
    }

    public void NotificaEventoMouseOut() {
        Globals.g_pJuego.GetGestorVentanas().NotificaEventoMouseOut();
    }

    /// <summary>
    /// Button presses toggle. Pressing the active button releases it; otherwise the old button is
    /// released, the new one becomes active and sets m_Estado and the cursor, and Salir leaves the
    /// inventory instead. Ignored while the interface is blocked.
    /// </summary>
    public void NotificaClickEnBoton(IdBotonInv.Val IdBoton) {
        if (m_bBloqueado) return;

        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();

        if (m_pBotonActivo != null && m_pBotonActivo.GetIdBoton() == IdBoton) {
            DesactivaBotonActivo();
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0, 0.75f);
            return;
        }

        // Releasing the previous button first keeps at most one button pressed.
        DesactivaBotonActivo();
        switch (IdBoton) {
            case IdBotonInv.Val.BOTON_EXAMINAR:
                m_pBotonExaminar.Activa(true);
                m_pBotonActivo = m_pBotonExaminar;
                m_Estado = CInterfazInventario.TEstado.CON_ICONO_EXAMINAR;
                m_CursorSel = CursorGrafico.Val.NEXAMINAR;
                break;
            case IdBotonInv.Val.BOTON_INTERCAMBIAR:
                m_pBotonIntercambiar.Activa(true);
                m_pBotonActivo = m_pBotonIntercambiar;
                m_CursorSel = CursorGrafico.Val.INTERCAMBIAR;
                // Entering exchange-picking closes any open right grid and tells the active
                // sub-interface that its owner is no longer being examined, leaving only the left
                // inventory on screen.
                if (m_pVCuadriculaDcha != null) {
                    TOrdenUsuario Orden = new TOrdenUsuario();
                    Orden.RellenaValoresPorDefecto();
                    Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO;
                    Orden.u.pBicho = m_pVCuadriculaDcha.GetPropietario();

                    Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()
                        .MandaOrden(Orden, false);

                    pRaiz.SacaHija(m_pVCuadriculaDcha);
                    m_pVCuadriculaDcha = null;
                    if (m_pCaraDcha != null) {
                        m_pCaraDcha.Activa(false);
                        m_pCaraDcha = null;
                    }

                    m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO;
                }

                m_Estado = CInterfazInventario.TEstado.CON_ICONO_INTERCAMBIAR;
                break;
            // Salir is refused during a mouse drag. It returns before the click sound because
            // SalDeInventario plays its own sound.
            case IdBotonInv.Val.BOTON_SALIR:

                if (m_Estado != CInterfazInventario.TEstado.ARRASTRANDO_OBJETO) {
                    SalDeInventario();
                }

                return;
            case IdBotonInv.Val.BOTON_USAR:
                m_pBotonUsar.Activa(true);
                m_pBotonActivo = m_pBotonUsar;
                m_Estado = CInterfazInventario.TEstado.CON_ICONO_USAR;
                m_CursorSel = CursorGrafico.Val.NUSAR_EN_INVENTARIO;
                break;
            default:
                break;
        }

        PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0, 0.75f);
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::NotificaClickEnCara()
    //--------------------------------------------------------------------
    public void NotificaClickEnCara(CBicho pPropietarioCara) {
        // In exchange-picking state, clicking another character's face opens that character's
        // inventory on the right. Button and state are reset even when nothing opens, for example
        // when the face already belongs to the right grid's owner. Ignored while blocked.
        bool bIntercambiar = false;
        if (m_bBloqueado) return;

        // A click on the left owner's own face does nothing here.
        if (m_Estado == CInterfazInventario.TEstado.CON_ICONO_INTERCAMBIAR && m_pVCuadriculaIzq.GetPropietario() != pPropietarioCara) {
            if (m_pVCuadriculaDcha != null) {
                if (m_pVCuadriculaDcha.GetPropietario() != pPropietarioCara) {
                    bIntercambiar = true;
                    V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                    pRaiz.SacaHija(m_pVCuadriculaDcha);
                    m_pVCuadriculaDcha = null;
                    if (m_pCaraDcha != null) {
                        m_pCaraDcha.Activa(false);
                        m_pCaraDcha = null;
                    }

                    m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO;
                }
            } else {
                bIntercambiar = true;
            }

            if (m_pBotonActivo != null) {
                m_pBotonActivo.Activa(false);
                m_pBotonActivo = null;
            }

            m_Estado = CInterfazInventario.TEstado.NEUTRO;
        }

        // Walks the faces until one for this character gets highlighted. A character whose
        // TengoInventario is false gets neither highlight nor grid.
        if (bIntercambiar) {
            m_CursorSel = CursorGrafico.Val.DEFECTO;
            m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
            while (!m_CVentanaCaraInventario_Iter.IsAtEnd && m_pCaraDcha == null) {
                CVentanaCaraInventario pVCaraAux = (CVentanaCaraInventario)m_CVentanaCaraInventario_Iter;

                if (pVCaraAux.GetPropietario() == pPropietarioCara && pPropietarioCara.TengoInventario()) {
                    m_pCaraDcha = pVCaraAux;
                    m_pCaraDcha.Activa(true);
                    // GeneraCuadriculaDchaPorBicho also sets an exchange mode and sends the order
                    // marking the character as being examined.
                    int resultCreaCuadriculaDerecha = GeneraCuadriculaDchaPorBicho(pPropietarioCara);
                }

                m_CVentanaCaraInventario_Iter++;
            }

            m_CVentanaCaraInventario_Iter.End();
        }
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::NotificaRightClick()
    //--------------------------------------------------------------------
    public void NotificaRightClick() {
        // A right click outside the grids releases the pressed button.
        if (m_bBloqueado) return;

        DesactivaBotonActivo();
        PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0, 0.75f);
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::Cuadricula_NotificaLEFTCLICK()
    //--------------------------------------------------------------------
    public void Cuadricula_NotificaLEFTCLICK(CVentanaCuadriculaInv pVCuadInv, TEvInput pEvInput, int coordx,
                                              int coordy) {
        // Grid left clicks are read according to m_Estado, with coordx and coordy as cell
        // coordinates inside pVCuadInv. Ignored while blocked.
        if (m_bBloqueado)
            return;

        TInfoObjeto pObjeto = null;

        switch (m_Estado) {
            case CInterfazInventario.TEstado.NEUTRO:
                // An item may be picked up when the player controls the grid's owner, or in any
                // mode other than ally exchange. In ally exchange, therefore, only items of
                // controllable allies move.
                if (Globals.g_pInfoJuegoParticular.PuedoControlarAli(pVCuadInv.GetCuadricula().GetPropietario()
                        .GetToken()) || m_Modo != CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADOS) {
                    pObjeto = pVCuadInv.GetCuadricula().GetObjetoEnCoordenadasCuadricula(coordx, coordy);
                    if (pObjeto != null) {
                        // Immovable items cannot be picked up, and neither can items flagged as
                        // travelling (set by SueltaObjetoSelConsola before its drop order is
                        // sent).
                        if (pObjeto.pBicho.EsMovible() == true &&
                            !pObjeto.pBicho.GetEnInventarioDeViaje())
                        {
                            if (pObjeto.pBicho != null) {
                                pObjeto.pBicho.SacaExplicacionBichoSiTipoNoExplicado();
                            }

                            TVectorI2 PosCursor = new TVectorI2(pEvInput.Mouse.x, pEvInput.Mouse.y);
                            TTipoArma TipoArma =
                                TiposArmas.GetTipoArmaPorTipoBicho(pObjeto.pBicho.GetTipoBicho());

                            // && binds tighter than ||. This is true for a limited-ammo weapon
                            // clicked inside its cargador zone, or for a uniform clicked inside
                            // its uniform zone; both zone tests use the mouse's screen pixels, not
                            // cells.
                            if (TipoArma != TTipoArma.ARMA_NINGUNA &&
                                Misc.EsArmaConMunicionLimitada(pObjeto.pBicho) &&
                                TablaSeleccionCargadores.EstaPosEnZonaDeCargador(PosCursor.x,
                                    PosCursor.y, TipoArma)
                                || Misc.EsUniforme(pObjeto.pBicho) &&
                                TablaSeleccionCargadores.EstaPosEnZonaDeUniforme(PosCursor.x,
                                    PosCursor.y)) {
                                // Asks for a cargador to be made from the item, which blocks the
                                // interface. It then drags the partner that
                                // BuscaObjetoFusionableCon finds in the same container; with no
                                // partner, nothing is dragged and the 'DEEN' sound plays.
                                SacaCargadorSiPuedes(pObjeto, coordx, coordy);
                                TInfoObjeto pObjFusionable = BuscaObjetoFusionableCon(pObjeto);
                                if (pObjFusionable != null) {
                                    pObjeto = pObjFusionable;
                                } else {
                                    pObjeto = null;
                                }
                            } else if (pEvInput.ModifKeyState == (int)TPSMODKEY.MKS_ALT) {
                                DuplicaSiPuedes(pObjeto);
                                TInfoObjeto pObjFusionable = BuscaObjetoFusionableCon(pObjeto);
                                if (pObjFusionable != null) {
                                    pObjeto = pObjFusionable;
                                }
                            }

                            if (pObjeto != null) {
                                // Items consumed on first click (TPB_CHICHINABO) are never
                                // dragged.
                                if (!GestionaPrimerClickEnObjetoInventario(pObjeto)) {
                                    m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO;
                                    m_pObjetoArrastrado = pObjeto;

                                    m_pObjetoArrastrado.bSiendoArrastrado = true;

                                    Debug.Log("[ADF] bSiendoArrastrado --> TRUE");

                                    // Drag start: remember the owner grid and the item's screen
                                    // position, tell the grid its item is being dragged, update
                                    // the foreign markers, and capture the mouse so later moves
                                    // and clicks reach this grid.
                                    m_pVCuadriculaDuena = pVCuadInv;
                                    m_pVCuadriculaDuena.GetPosPantallaObjeto(ref m_PosObjetoArrastrado, pObjeto);
                                    
                                    Debug.Log($"[ADF] Get position --> [{m_PosObjetoArrastrado.x}, {m_PosObjetoArrastrado.y}]");

                                    // Offset is (cells * 50) >> 1 on each axis; a 3-cell width
                                    // gives 75 pixels.
                                    m_OffsetObjetoArr.x =
                                        pObjeto.pBicho.GetInfoBichoEnCuadricula().iDimCX * 50 >> 1;
                                    m_OffsetObjetoArr.y =
                                        pObjeto.pBicho.GetInfoBichoEnCuadricula().iDimCY * 50 >> 1;

                                    m_pVCuadriculaDuena.ObjetoArrastrandose(pObjeto, m_PosObjetoArrastrado,
                                        m_OffsetObjetoArr);
                                    ActualizaCoordenadasDeObjetoArrastrandose();
                                    m_pVCuadriculaDuena.GetGestor().SetCapturaRaton(m_pVCuadriculaDuena);
                                    PrimSonidos.Play_SonidoFisico(Base.STR2FLI('E', 'N', 'G', 'N'), 0, 0.75f);
                                }
                            } else {
                                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
                            }
                        }
                    }
                }

                break;
            // Examinar shows the item's picture or its explanation, then always releases the
            // button and returns to NEUTRO, so each examine takes one click.
            case CInterfazInventario.TEstado.CON_ICONO_EXAMINAR:
                pObjeto = pVCuadInv.GetCuadricula().GetObjetoEnCoordenadasCuadricula(coordx, coordy);
                if (pObjeto != null) {
                    if (pObjeto.pBicho.TieneJPGAsociado()) {
                        pObjeto.pBicho.MuestraJPGAsociado();
                    } else {
                        pObjeto.pBicho.SacaExplicacionBichoSiTipoNoExplicado(true);
                    }
                } else {
                    PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
                }

                if (m_pBotonActivo != null) {
                    m_pBotonActivo.Activa(false);
                    m_pBotonActivo = null;
                    m_CursorSel = CursorGrafico.Val.DEFECTO;
                }

                m_Estado = CInterfazInventario.TEstado.NEUTRO;
                break;
            case CInterfazInventario.TEstado.CON_ICONO_INTERCAMBIAR:
                break;
            // Usar works only on the left grid of a controllable owner. A usable item produces an
            // order sent through the owner's sub-interface, with the interface blocked and the
            // item hidden. Clicks elsewhere leave the Usar state in place.
            case CInterfazInventario.TEstado.CON_ICONO_USAR:
                if (pVCuadInv == m_pVCuadriculaIzq && Globals.g_pInfoJuegoParticular.PuedoControlarAli(m_pVCuadriculaIzq
                        .GetPropietario().GetToken())) {
                    CBicho pPropietarioBichoConUsable = pVCuadInv.GetCuadricula().GetPropietario();

                    pObjeto = pVCuadInv.GetCuadricula().GetObjetoEnCoordenadasCuadricula(coordx, coordy);
                    if (ObjetoEsUsableDesdeInventario(pObjeto, pPropietarioBichoConUsable)) {
                        TOrdenUsuario Orden = new TOrdenUsuario();
                        Orden.RellenaValoresPorDefecto();

                        RellenaOrdenUsuarioDesdeInventarioPorObjeto(Orden, pObjeto);

                        // RellenaOrdenUsuarioDesdeInventarioPorObjeto sets V_NULO for items with
                        // no inventory use, so nothing is sent for them.
                        if (Orden.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO) {
                            CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                .BuscaSubInterfazPorBicho(pPropietarioBichoConUsable);

                            if (pSubInterfaz != null) {
                                BloqueaInterfaz(pObjeto.pBicho);
                                pSubInterfaz.MandaOrden(Orden, false);
                            }
                        }
                    }

                    if (m_pBotonActivo != null) {
                        m_pBotonActivo.Activa(false);
                        m_pBotonActivo = null;
                        m_CursorSel = CursorGrafico.Val.DEFECTO;
                    }

                    m_Estado = CInterfazInventario.TEstado.NEUTRO;
                }

                break;
            case CInterfazInventario.TEstado.ARRASTRANDO_OBJETO:

                // A second click while dragging places, fuses, swaps or drops the carried item.
                GestionaLEFTCLICK_ArrastandoObjeto(pEvInput);
                
                break;
            default:
                break;
        }
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::Cuadricula_NotificaMouseMove()
    //--------------------------------------------------------------------
    public void Cuadricula_NotificaMouseMove(CVentanaCuadriculaInv pVCuadInv, int coordx, int coordy) {
        // Resets the cursor, then picks it from the current state.
        m_CursorSel = CursorGrafico.Val.DEFECTO;
        switch (m_Estado) {
            case CInterfazInventario.TEstado.ARRASTRANDO_OBJETO:
                // Top-left = point minus offset. With offset (50, 50) and point (300, 200), the
                // item is drawn from (250, 150).
                m_PosObjetoArrastrado.x = coordx - m_OffsetObjetoArr.x;
                m_PosObjetoArrastrado.y = coordy - m_OffsetObjetoArr.y;
                ActualizaCoordenadasDeObjetoArrastrandose();
                break;
            case CInterfazInventario.TEstado.CON_ICONO_EXAMINAR:
                TInfoObjeto pObjeto = pVCuadInv.GetCuadricula().GetObjetoEnCoordenadasCuadricula(coordx, coordy);
                if (pObjeto != null) {
                    m_CursorSel = CursorGrafico.Val.EXAMINAR;
                } else {
                    m_CursorSel = CursorGrafico.Val.NEXAMINAR;
                }

                break;
            case CInterfazInventario.TEstado.CON_ICONO_INTERCAMBIAR:
                m_CursorSel = CursorGrafico.Val.INTERCAMBIAR;
                break;
            // CompruebaObjetoUsableBajoCursor looks only at the left grid, so hovering the right
            // grid always shows the not-usable cursor.
            case CInterfazInventario.TEstado.CON_ICONO_USAR:
                if (CompruebaObjetoUsableBajoCursor(coordx, coordy)) {
                    m_CursorSel = CursorGrafico.Val.USAR;
                } else {
                    m_CursorSel = CursorGrafico.Val.NUSAR_EN_INVENTARIO;
                }

                break;
        }
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::Cuadricula_NotificaRightClick()
    //--------------------------------------------------------------------
    public void Cuadricula_NotificaRightClick(CVentanaCuadriculaInv pVCuadInv, TEvInput pEvInput, int coordx,
                                              int coordy) {
        // In NEUTRO, right-clicking a uniform on a grid the player may touch asks for it to be
        // rotated. In any other state it releases the pressed button. Ignored while blocked.
        if (m_bBloqueado)
            return;

        if (m_Estado == CInterfazInventario.TEstado.NEUTRO) {
            if (Globals.g_pInfoJuegoParticular.PuedoControlarAli(pVCuadInv.GetCuadricula().GetPropietario().GetToken()) || 
                m_Modo != CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADOS) {
                TInfoObjeto pObjeto = pVCuadInv.GetCuadricula().GetObjetoEnCoordenadasCuadricula(coordx, coordy);
                if (pObjeto != null) {
                    if (Misc.EsUniforme(pObjeto.pBicho)) {
                        GestionarClickDerechoSobreUniforme(pObjeto, pVCuadInv.GetCuadricula());
                    }
                }
            }
        } else {
            DesactivaBotonActivo();
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('B', 'O', 'T', 'O'), 0, 0.75f);
        }
    }

    /// <summary>
    /// Returns the owner of the grid opposite pVCuadInv. Any grid other than the left one maps to
    /// the left owner; the left grid maps to the right owner, or to null when there is no right
    /// grid.
    /// </summary>
    public CBicho GetPropietarioOtraCuadricula(CVentanaCuadriculaInv pVCuadInv) {
        CBicho pPropietario;

        if (pVCuadInv != m_pVCuadriculaIzq) {
            pPropietario = m_pVCuadriculaIzq.GetPropietario();
        } else if (m_pVCuadriculaDcha != null)
            pPropietario = m_pVCuadriculaDcha.GetPropietario();
        else
            pPropietario = null;
        return pPropietario;
    }

    /// <summary>
    /// Builds the left grid for the character with this token and attaches it with Salir and Usar;
    /// Examinar and Intercambiar are attached only for the user's own grid. Returns the grid's Init
    /// result, and the buttons, mode and console selection are set only when it is 0.
    /// </summary>
    public int GeneraCuadriculaIzqPorToken(string _pszToken, bool _bCuadriculaUsuario) {
        int iRet = 0;

        CBicho pBicho = Globals.g_pMundo.GetBichoPorToken(_pszToken);
        CCuadriculaInv pCuadricula = pBicho.GetCuadricula();
        m_pVCuadriculaIzq = new CVentanaCuadriculaInv();
        if (m_pVCuadriculaIzq != null) {
            // The origin (2, 145) matches what CompruebaCursorEstaSobreObjeto subtracts for the
            // left grid; the right grid uses (302, 145).
            iRet = m_pVCuadriculaIzq.Init(300, pCuadricula, this, 2, 145);
            if (iRet == 0) {
                V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                pRaiz.InsertaHija(m_pVCuadriculaIzq);
                pRaiz.InsertaHija(m_pBotonSalir);
                pRaiz.InsertaHija(m_pBotonUsar);
                if (_bCuadriculaUsuario) {
                    pRaiz.InsertaHija(m_pBotonExaminar);
                    pRaiz.InsertaHija(m_pBotonIntercambiar);
                }

                // Bando 0 or an ally visibility flag counts as allied. The same test chooses the
                // right grid's mode and the key in GetNombreAbiPorBicho.
                if (pBicho.GetTipoBando() == 0 || pBicho.GetFlagsVisibilidad().IsSet(
                        (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) ||
                    pBicho.GetFlagsVisibilidad().IsSet(
                        (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA)) {
                    m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO;
                } else {
                    m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_NOALIADO;
                }

                // With console input, the first item (top row, leftmost) is selected at once.
                if (Globals.g_pGestorAplicacion.UsaInterfazConsolas()) {
                    SeleccionaPrimerObjeto();
                }
            }
        } else {
            iRet = 1;
        }

        return iRet;
    }

    /// <summary>
    /// Same as the token version, but it takes the character directly and can leave the buttons
    /// out. It clears m_pVCuadriculaDuena so no owner grid from an earlier screen survives.
    /// </summary>
    public int GeneraCuadriculaIzqPorBicho(CBicho pBicho, bool _bCuadriculaUsuario,
                                            bool _bMuestraBotones) {
        int iRet = 0;
        m_pVCuadriculaDuena = null;

        CCuadriculaInv pCuadricula = pBicho.GetCuadricula();
        m_pVCuadriculaIzq = new CVentanaCuadriculaInv();
        if (m_pVCuadriculaIzq != null) {
            iRet = m_pVCuadriculaIzq.Init(300, pCuadricula, this, 2, 145);
            if (iRet == 0) {
                V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                pRaiz.InsertaHija(m_pVCuadriculaIzq);
                if (_bMuestraBotones) {
                    pRaiz.InsertaHija(m_pBotonSalir);
                    pRaiz.InsertaHija(m_pBotonUsar);
                    if (_bCuadriculaUsuario) {
                        pRaiz.InsertaHija(m_pBotonExaminar);
                        pRaiz.InsertaHija(m_pBotonIntercambiar);
                    }
                }

                if (pBicho.GetTipoBando() == 0 || pBicho.GetFlagsVisibilidad().IsSet(
                        (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) ||
                    pBicho.GetFlagsVisibilidad().IsSet(
                        (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA)) {
                    m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO;
                } else {
                    m_Modo = CInterfazInventario.TModo.MODO_INVENTARIO_NOALIADO;
                }
                
                if (Globals.g_pGestorAplicacion.UsaInterfazConsolas()) {
                    SeleccionaPrimerObjeto();
                }
            }
        } else {
            iRet = 1;
        }

        return iRet;
    }

    /// <summary>
    /// Creates one face per character from left to right, each at the sum of the previous faces'
    /// widths. The face matching IdCaraPulsada is highlighted unless that id is ID_NULO. Stops
    /// after the first face whose Init fails and returns that code.
    /// </summary>
    public int CreaCaras(CLinkedList<CBicho> pBichos, IdAliado.Val IdCaraPulsada) {
        int iRet = 0;
        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();

        CLinkedListIterator<CBicho> Iterador = new CLinkedListIterator<CBicho>(pBichos);
        int iPosX = 0;
        int iPosY = 0;

        for (; !Iterador.IsAtEnd && iRet == 0; Iterador++) {
            CBicho pBicho = (CBicho)Iterador;
            CVentanaCaraInventario pVCara = new CVentanaCaraInventario();
            iRet = pVCara.Init(300, this, pBicho, iPosX, iPosY, pBicho.GetToken(), pBicho.GetToken(), null,
                GetNombreAbiPorBicho(pBicho));

            if (iRet == 0) {
                m_ListaCaras.Inserta(pVCara);
                pRaiz.InsertaHija(pVCara);
            }

            if (IdAliado.GetIdAliadoPorBicho(pBicho) == IdCaraPulsada && IdCaraPulsada != IdAliado.Val.ID_NULO) {
                pVCara.Activa(true);
            }

            // Example: faces 60 pixels wide land at x = 0, 60 and 120.
            iPosX += pVCara.V_GetRect().w;
        }

        PrimSonidos.Play_SonidoFisico(Base.STR2FLI('M', 'O', 'C', 'H'), 0, 0.75f);

        return iRet;
    }

    /// <summary>
    /// Replaces any right grid with one for this token's character at (302, 145) and sets an
    /// exchange mode. Unlike GeneraCuadriculaDchaPorBicho, it sends no examining mark.
    /// </summary>
    public int GeneraCuadriculaDchaPorToken(String _pszToken) {
        int iRet = 0;
        CBicho pBicho = Globals.g_pMundo.GetBichoPorToken(_pszToken);

        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
        if (m_pVCuadriculaDcha != null) {
            pRaiz.SacaHija(m_pVCuadriculaDcha);
            m_pVCuadriculaDcha = null;
            if (m_pCaraDcha != null) {
                m_pCaraDcha.Activa(false);
                m_pCaraDcha = null;
            }
        }

        CCuadriculaInv pCuadricula = pBicho.GetCuadricula();
        m_pVCuadriculaDcha = new CVentanaCuadriculaInv();
        if (m_pVCuadriculaDcha != null) {
            iRet = m_pVCuadriculaDcha.Init(200, pCuadricula, this, 302, 145);
            if (iRet == 0) {
                pRaiz.InsertaHija(m_pVCuadriculaDcha);
            }

            if (pBicho.GetTipoBando() == 0 || pBicho.GetFlagsVisibilidad().IsSet(
                    (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) ||
                pBicho.GetFlagsVisibilidad().IsSet(
                    (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA)) {
                m_Modo = CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADOS;
            } else {
                m_Modo = CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADO_NOALIADO;
            }

            // The console selection is reset only when nothing is selected yet.
            if (Globals.g_pGestorAplicacion.UsaInterfazConsolas() && m_pObjetoSelConsola == null) {
                SeleccionaPrimerObjeto();
            }
        } else {
            iRet = 1;
        }

        return iRet;
    }

    /// <summary>
    /// Same replacement as the token version, then asks the active sub-interface to mark the
    /// character as being examined. SalDeInventario and the Intercambiar button send the matching
    /// unmark.
    /// </summary>
    public int GeneraCuadriculaDchaPorBicho(CBicho pBicho) {
        int iRet = 1;
        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
        if (m_pVCuadriculaDcha != null) {
            pRaiz.SacaHija(m_pVCuadriculaDcha);
            m_pVCuadriculaDcha = null;
            if (m_pCaraDcha != null) {
                m_pCaraDcha.Activa(false);
                m_pCaraDcha = null;
            }
        }

        CCuadriculaInv pCuadricula = pBicho.GetCuadricula();
        m_pVCuadriculaDcha = new CVentanaCuadriculaInv();
        if (m_pVCuadriculaDcha != null) {
            iRet = m_pVCuadriculaDcha.Init(200, pCuadricula, this, 302, 145);
            if (iRet == 0) {
                pRaiz.InsertaHija(m_pVCuadriculaDcha);
            }

            if (pBicho.GetTipoBando() == 0 || pBicho.GetFlagsVisibilidad().IsSet(
                    (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) ||
                pBicho.GetFlagsVisibilidad().IsSet(
                    (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA)) {
                m_Modo = CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADOS;
            } else {
                m_Modo = CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADO_NOALIADO;
            }

            if (Globals.g_pGestorAplicacion.UsaInterfazConsolas() && m_pObjetoSelConsola == null) {
                SeleccionaPrimerObjeto();
            }

            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO;
            Orden.u.pBicho = pBicho;

            if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null) {
                Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().MandaOrden(Orden, false);
            }
        } else {
            iRet = 1;
        }

        return iRet;
    }

    public CursorGrafico.Val GetCursorDeseado() {
        return m_CursorSel;
    }

    /// <summary>
    /// Moves the console selection to the first item of the other grid. From the left grid it goes
    /// to the right one; otherwise the left grid is tried, and if it is empty the right grid's
    /// first item is used. Nothing changes when no target item is found.
    /// </summary>
    public void CambiaDeCuadricula() {
        CVentanaCuadriculaInv pVCuad = null;
        if (m_pVCuadriculaDuena == m_pVCuadriculaIzq) {
            pVCuad = m_pVCuadriculaDcha;
        } else {
            pVCuad = m_pVCuadriculaIzq;
        }

        if (pVCuad != null) {
            m_pObjetoSelConsola = SeleccionaPrimerObjetoPorColocacion(pVCuad);
            if (m_pObjetoSelConsola != null) {
                if (m_pVCuadriculaDuena != null) {
                    m_pVCuadriculaDuena.DeseleccionaObjetoSelConsola();
                }

                TVectorI2 Coordenadas = new TVectorI2();
                Coordenadas.x = m_pObjetoSelConsola.coordx;
                Coordenadas.y = m_pObjetoSelConsola.coordy;

                m_pVCuadriculaDuena = pVCuad;
                m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
                // Cell to grid to window to screen conversion. The window position is also passed
                // to the grid so it can draw the selection.
                m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                    .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));

                m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                    m_pVCuadriculaDuena
                        .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            } else {
                if (pVCuad == m_pVCuadriculaIzq) {
                    pVCuad = m_pVCuadriculaDcha;
                    if (pVCuad != null) {
                        m_pObjetoSelConsola = SeleccionaPrimerObjetoPorColocacion(pVCuad);
                        if (m_pObjetoSelConsola != null) {
                            if (m_pVCuadriculaDuena != null) {
                                m_pVCuadriculaDuena.DeseleccionaObjetoSelConsola();
                            }

                            TVectorI2 Coordenadas = new TVectorI2();
                            Coordenadas.x = m_pObjetoSelConsola.coordx;
                            Coordenadas.y = m_pObjetoSelConsola.coordy;

                            m_pVCuadriculaDuena = pVCuad;
                            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
                            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                                .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));

                            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                                m_pVCuadriculaDuena.CuadriculaAVentana(
                                    m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selects the first item of the left grid, falling back to the right grid when the left one is
    /// empty. With both empty, m_pObjetoSelConsola stays null and nothing else changes.
    /// </summary>
    public void SeleccionaPrimerObjeto() {
        CVentanaCuadriculaInv pVCuad = m_pVCuadriculaIzq;
        m_pObjetoSelConsola = SeleccionaPrimerObjetoPorColocacion(m_pVCuadriculaIzq);

        if (m_pObjetoSelConsola == null && m_pVCuadriculaDcha != null) {
            m_pObjetoSelConsola = SeleccionaPrimerObjetoPorColocacion(m_pVCuadriculaDcha);
            pVCuad = m_pVCuadriculaDcha;
        }

        if (m_pObjetoSelConsola != null) {
            TVectorI2 Coordenadas = new TVectorI2();
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;

            m_pVCuadriculaDuena = pVCuad;
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(
                pVCuad.CuadriculaAVentana(pVCuad.GridACuadricula(Coordenadas)));

            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                pVCuad.CuadriculaAVentana(pVCuad.GridACuadricula(Coordenadas)));
        }
    }

    /// <summary>
    /// Scans rows top to bottom and each row left to right, returning the item in the first
    /// occupied cell, or null. With items at (3, 0) and (0, 1), (3, 0) wins because row 0 is
    /// scanned first.
    /// </summary>
    public TInfoObjeto SeleccionaPrimerObjetoPorColocacion(CVentanaCuadriculaInv pVCuad) {
        TInfoObjeto pObjetoRetorno = null;

        TInfoCuadricula pInfoCuadricula = pVCuad.GetCuadricula().GetInfoCuadricula();

        for (int y = 0; y < pInfoCuadricula.iAlto && pObjetoRetorno == null; ++y) {
            for (int x = 0; x < pInfoCuadricula.iAncho && pObjetoRetorno == null; ++x) {
                pObjetoRetorno = pVCuad.GetCuadricula().GetObjetoEnCoordenadasCuadricula(x, y);
            }
        }

        return pObjetoRetorno;
    }

    /// <summary>
    /// Searches only the current grid, along the row just above the selected item and as wide as
    /// it. An item at (2, 3) that is two cells wide searches from (2, 2) to (3, 2). Nothing happens
    /// at row 0.
    /// </summary>
    public void SeleccionaObjetoMasCercanoArriba() {
        if (m_pObjetoSelConsola == null ||
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == null) return;

        int iHuecoSuperiorX = m_pObjetoSelConsola.coordx;
        int iHuecoSuperiorY = m_pObjetoSelConsola.coordy - 1;

        if (iHuecoSuperiorY < 0) return;

        int ix1 = iHuecoSuperiorX;
        int iy1 = iHuecoSuperiorY;

        TVectorI2 PosIniBusqueda = new TVectorI2(ix1, iy1);

        int ix2 = m_pObjetoSelConsola.coordx + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCX - 1;
        int iy2 = iHuecoSuperiorY;

        TVectorI2 PosFinBusqueda = new TVectorI2(ix2, iy2);

        // The helper scans rows 0 through that row and returns the item whose cells come closest
        // to the strip.
        TInfoObjeto pObjSel = GetObjetoMasCercanoEnCuadriculaHaciaArriba(PosIniBusqueda, PosFinBusqueda,
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola);

        if (pObjSel != null) {
            m_pObjetoSelConsola = pObjSel;
            TVectorI2 Coordenadas = new TVectorI2();
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;

            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
        }

    }

    /// <summary>
    /// Mirror of the upward search. The strip is the row below the item's top cell, and the helper
    /// scans from there to the bottom; the helper ignores the selected item, so a tall item cannot
    /// select itself.
    /// </summary>
    public void SeleccionaObjetoMasCercanoAbajo() {
        if (m_pObjetoSelConsola == null ||
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == null) return;

        int iHuecoInferiorX = m_pObjetoSelConsola.coordx;
        int iHuecoInferiorY = m_pObjetoSelConsola.coordy + 1;

        if (iHuecoInferiorY >= m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GetCuadricula().GetInfoCuadricula()
            .iAlto) return;

        int ix1 = iHuecoInferiorX;
        int iy1 = iHuecoInferiorY;

        TVectorI2 PosIniBusqueda = new TVectorI2(ix1, iy1);

        int ix2 = m_pObjetoSelConsola.coordx + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCX - 1;
        int iy2 = iHuecoInferiorY;

        TVectorI2 PosFinBusqueda = new TVectorI2(ix2, iy2);

        TInfoObjeto pObjSel = GetObjetoMasCercanoEnCuadriculaHaciaAbajo(PosIniBusqueda, PosFinBusqueda,
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola);

        if (pObjSel != null) {
            m_pObjetoSelConsola = pObjSel;
            TVectorI2 Coordenadas = new TVectorI2();
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;

            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
        }
    }

    /// <summary>
    /// Looks left inside the current grid and, when the selection is in the right grid, also into
    /// the left grid. Both searches share iDistanciaMinima, so the closer hit wins and a later
    /// equal score does not replace an earlier one.
    /// </summary>
    public void SeleccionaObjetoMasCercanoIzquierda() {
        if (m_pObjetoSelConsola == null ||
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == null) return;

        // At column 0 the same-grid search is skipped, but from the right grid the left grid is
        // still searched.
        bool bEnLaMismaCuadriculaSePuedeMirar = true;

        int iHuecoIzquierdaX = m_pObjetoSelConsola.coordx - 1;
        int iHuecoIzquierdaY = m_pObjetoSelConsola.coordy;

        int ix1, ix2, iy1, iy2;
        TVectorI2 PosIniBusqueda = default, PosFinBusqueda = default;

        TInfoObjeto pObjSel = null;

        int iDistanciaMinima = MAX_DISTANCIA_SELECCION_OBJETO;

        CVentanaCuadriculaInv pVCuadriculaConObjetoSel = null;

        if (iHuecoIzquierdaX < 0) {
            bEnLaMismaCuadriculaSePuedeMirar = false;
        }

        if (m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == m_pVCuadriculaDcha) {
            if (bEnLaMismaCuadriculaSePuedeMirar) {
                ix1 = iHuecoIzquierdaX;
                iy1 = iHuecoIzquierdaY;

                PosIniBusqueda = new TVectorI2(ix1, iy1);

                ix2 = iHuecoIzquierdaX;
                // The strip is the column just left of the item, as tall as the item.
                iy2 = iHuecoIzquierdaY + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCY - 1;

                PosFinBusqueda = new TVectorI2(ix2, iy2);

                if (GetObjetoMasCercanoEnCuadriculaHaciaIzquierda(PosIniBusqueda, PosFinBusqueda,
                        m_pVCuadriculaDcha, ref iDistanciaMinima, ref pObjSel)) {
                    pVCuadriculaConObjetoSel = m_pVCuadriculaDcha;
                }
            }

            // For the left grid, the item's column is shifted by the left grid's width, as if the
            // right grid continued it. Left width 6 with the item at column 1 gives column 7.
            int dimCx = m_pVCuadriculaIzq.GetCuadricula().GetInfoCuadricula().iAncho;
            int coordX = dimCx + m_pObjetoSelConsola.coordx;

            ix1 = coordX;
            iy1 = iHuecoIzquierdaY;

            PosIniBusqueda = new TVectorI2(ix1, iy1);

            ix2 = coordX + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCX - 1;
            iy2 = iHuecoIzquierdaY + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCY - 1;

            PosFinBusqueda = new TVectorI2(ix2, iy2);

            // A left-grid hit replaces a right-grid hit only if it is strictly closer.
            if (m_pVCuadriculaIzq != null && GetObjetoMasCercanoEnCuadriculaHaciaIzquierda(PosIniBusqueda,
                    PosFinBusqueda,
                    m_pVCuadriculaIzq,
                    ref iDistanciaMinima,
                    ref pObjSel)) {
                pVCuadriculaConObjetoSel = m_pVCuadriculaIzq;
            }
        } else if (bEnLaMismaCuadriculaSePuedeMirar) {
            ix1 = iHuecoIzquierdaX;
            iy1 = iHuecoIzquierdaY;

            PosIniBusqueda = new TVectorI2(ix1, iy1);

            ix2 = iHuecoIzquierdaX;
            iy2 = iHuecoIzquierdaY + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCY - 1;

            PosFinBusqueda = new TVectorI2(ix2, iy2);

            if (GetObjetoMasCercanoEnCuadriculaHaciaIzquierda(PosIniBusqueda, PosFinBusqueda, m_pVCuadriculaIzq,
                    ref iDistanciaMinima, ref pObjSel)) {
                pVCuadriculaConObjetoSel = m_pVCuadriculaIzq;
            }
        }

        // Moving the selection, possibly to the other grid, first deselects it in the old owner
        // grid.
        if (pObjSel != null && pVCuadriculaConObjetoSel != null) {
            m_pObjetoSelConsola = pObjSel;
            if (m_pVCuadriculaDuena != null) {
                m_pVCuadriculaDuena.DeseleccionaObjetoSelConsola();
            }

            TVectorI2 Coordenadas = new TVectorI2();
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;

            m_pVCuadriculaDuena = pVCuadriculaConObjetoSel;
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));

            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
        }
    }

    /// <summary>
    /// Mirror of the left search. It looks right inside the current grid and, from the left grid,
    /// also into the right grid, with one shared minimum distance.
    /// </summary>
    public void SeleccionaObjetoMasCercanoDerecha() {
        if (m_pObjetoSelConsola == null ||
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == null) return;

        bool bEnLaMismaCuadriculaSePuedeMirar = true;

        // Independientemente de en que cuadricula estemos debemos mirar dentro de esa cuadrícula en la posición adyacente.
        int iHuecoDerechaX = m_pObjetoSelConsola.coordx + 1;
        int iHuecoDerechaY = m_pObjetoSelConsola.coordy;

        int ix1, ix2, iy1, iy2;
        TVectorI2 PosIniBusqueda = default, PosFinBusqueda = default;
        TInfoObjeto pObjSel = null;
        int iDistanciaMinima = MAX_DISTANCIA_SELECCION_OBJETO;

        CVentanaCuadriculaInv pVCuadriculaConObjetoSel = null;

        // Past the current grid's last column only the cross-grid search is left.
        if (iHuecoDerechaX >= m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GetCuadricula().GetInfoCuadricula()
            .iAncho) {
            bEnLaMismaCuadriculaSePuedeMirar = false;
        }

        if (m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == m_pVCuadriculaIzq) {
            if (bEnLaMismaCuadriculaSePuedeMirar) {
                ix1 = iHuecoDerechaX;
                iy1 = iHuecoDerechaY;

                PosIniBusqueda = new TVectorI2(ix1, iy1);

                ix2 = iHuecoDerechaX + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCX - 1;
                // The strip starts one column right of the item and spans the item's width and
                // height, e.g. an item at (1, 2) of size 2x1 gives (2, 2) to (3, 2).
                iy2 = iHuecoDerechaY + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCY - 1;

                PosFinBusqueda = new TVectorI2(ix2, iy2);

                if (GetObjetoMasCercanoEnCuadriculaHaciaDerecha(PosIniBusqueda, PosFinBusqueda, m_pVCuadriculaIzq,
                        ref iDistanciaMinima, ref pObjSel)) {
                    pVCuadriculaConObjetoSel = m_pVCuadriculaIzq;
                }
            }

            // The right grid is searched with the item's column turned negative by its distance to
            // the left grid's right edge: width 6 with the item at column 4 gives start column -2.
            int numArriba =
                (m_pVCuadriculaIzq.GetCuadricula().GetInfoCuadricula().iAncho - m_pObjetoSelConsola.coordx) * -1;

            ix1 = numArriba;
            iy1 = iHuecoDerechaY;

            PosIniBusqueda = new TVectorI2(ix1, iy1);

            ix2 = numArriba + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCX - 1;
            iy2 = iHuecoDerechaY + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCY - 1;

            PosFinBusqueda = new TVectorI2(ix2, iy2);

            if (m_pVCuadriculaDcha != null && GetObjetoMasCercanoEnCuadriculaHaciaDerecha(PosIniBusqueda,
                    PosFinBusqueda,
                    m_pVCuadriculaDcha,
                    ref iDistanciaMinima,
                    ref pObjSel)) {
                pVCuadriculaConObjetoSel = m_pVCuadriculaDcha;
            }
        } else if (bEnLaMismaCuadriculaSePuedeMirar) {
            ix1 = iHuecoDerechaX;
            iy1 = iHuecoDerechaY;

            PosIniBusqueda = new TVectorI2(ix1, iy1);

            ix2 = iHuecoDerechaX + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCX - 1;
            iy2 = iHuecoDerechaY + m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula().iDimCY - 1;

            PosFinBusqueda = new TVectorI2(ix2, iy2);

            if (GetObjetoMasCercanoEnCuadriculaHaciaDerecha(PosIniBusqueda, PosFinBusqueda, m_pVCuadriculaDcha,
                    ref iDistanciaMinima, ref pObjSel)) {
                pVCuadriculaConObjetoSel = m_pVCuadriculaDcha;
            }
        }

        if (pObjSel != null && pVCuadriculaConObjetoSel != null) {
            m_pObjetoSelConsola = pObjSel;
            if (m_pVCuadriculaDuena != null) {
                m_pVCuadriculaDuena.DeseleccionaObjetoSelConsola();
            }

            TVectorI2 Coordenadas = new TVectorI2();
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;

            m_pVCuadriculaDuena = pVCuadriculaConObjetoSel;
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));

            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
        }
    }

    /// <summary>
    /// Hooks the console-selected item for moving. It enters ARRASTRANDO_OBJETO_CONSOLA, makes the
    /// item the carried one with a zero offset (it moves by whole cells, not held by its centre),
    /// and starts the move at its current cell. Returns false and changes nothing when nothing is
    /// selected.
    /// </summary>
    public bool EnganchaObjetoConsola() {
        bool bObjetoEnganchado = false;
        if (m_pObjetoSelConsola != null) {
            m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO_CONSOLA;
            bObjetoEnganchado = true;

            TVectorI2 PosicionObjetoCoordenadasCuadricula = new TVectorI2();
            PosicionObjetoCoordenadasCuadricula.x = m_pObjetoSelConsola.coordx;
            PosicionObjetoCoordenadasCuadricula.y = m_pObjetoSelConsola.coordy;

            m_CoordsObjetoSelConsolaEnDesplazamiento = PosicionObjetoCoordenadasCuadricula;
            // The grid is told the item is being dragged at its own cell's screen position.
            TVectorI2 PosicionObjetoPantalla = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                .CuadriculaAVentana(m_pVCuadriculaDuena
                    .GridACuadricula(PosicionObjetoCoordenadasCuadricula)));

            m_pVCuadriculaDuena.ObjetoArrastrandose(m_pObjetoSelConsola, PosicionObjetoPantalla,
                TVectorI2.Zero);

            m_pObjetoArrastrado = m_pObjetoSelConsola;
            m_pVCuadriculaDuena.GetPosPantallaObjeto(ref m_PosObjetoArrastrado, m_pObjetoSelConsola);
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('E', 'N', 'G', 'N'), 0, 0.75f);
        }

        return bObjetoEnganchado;
    }

    /// <summary>
    /// Places the hooked item with the handler for the current mode. Returns true when the hook
    /// ended (placed, fused or dropped); a swap keeps the hook with the item that was underneath.
    /// In MODO_NULO or MODO_INVENTARIO_NOALIADO it returns false.
    /// </summary>
    public bool DesenganchaObjetoConsola() {
        bool bObjetoDesenganchado = false;

        switch (m_Modo) {
            case CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO:
                bObjetoDesenganchado = DesenganchaObjetoSelConsola_ModoInventarioAliado();
                break;
            case CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADOS:
            case CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADO_NOALIADO:
                bObjetoDesenganchado = DesenganchaObjetoSelConsola_ModoIntercambio();
                break;
        }

        return bObjetoDesenganchado;
    }

    /// <summary>
    /// Moves the hooked item one cell right. In the left grid at the last column it crosses into
    /// the right grid, entering at column 0; in the right grid it stops at the last column. The
    /// limit uses the item's left column, not its width.
    /// </summary>
    public void DesplazaObjetoSelConsolaDerecha() {
        TInfoCuadricula pInfoCuadricula =
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GetCuadricula().GetInfoCuadricula();

        if (m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == m_pVCuadriculaIzq) {
            if (m_CoordsObjetoSelConsolaEnDesplazamiento.x < pInfoCuadricula.iAncho - 1) {
                ActualizaCoordenadasObjetoSelConsola(1, 0);
            } else {
                // Without a right grid PasaObjetoSelConsolaACuadricula does nothing, so the item
                // stays where it is.
                PasaObjetoSelConsolaACuadricula(m_pVCuadriculaDcha);
            }
        } else {
            if (m_CoordsObjetoSelConsolaEnDesplazamiento.x < pInfoCuadricula.iAncho - 1) {
                ActualizaCoordenadasObjetoSelConsola(1, 0);
            }
        }
    }

    /// <summary>
    /// Mirror of the right move. In the right grid at column 0 it crosses into the left grid at its
    /// last column; in the left grid it stops at column 0.
    /// </summary>
    public void DesplazaObjetoSelConsolaIzquierda() {
        TInfoCuadricula pInfoCuadricula =
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GetCuadricula().GetInfoCuadricula();

        if (m_pVCuadriculaSobreLaQueEstaObjetoSelConsola == m_pVCuadriculaDcha) {
            if (m_CoordsObjetoSelConsolaEnDesplazamiento.x > 0) {
                ActualizaCoordenadasObjetoSelConsola(-1, 0);
            } else {
                PasaObjetoSelConsolaACuadricula(m_pVCuadriculaIzq);
            }
        } else {
            if (m_CoordsObjetoSelConsolaEnDesplazamiento.x > 0) {
                ActualizaCoordenadasObjetoSelConsola(-1, 0);
            }
        }
    }

    /// <summary>
    /// Keeps the item's bottom row inside the grid. With height 5, an item 2 tall at row 2 passes 2
    /// + 1 &lt; 4 and moves to row 3; at row 3, 4 &lt; 4 fails and it stays.
    /// </summary>
    public void DesplazaObjetoSelConsolaAbajo() {
        TInfoCuadricula pInfoCuadricula =
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GetCuadricula().GetInfoCuadricula();

        TInfoBichoEnCuadricula pInfoBicho = m_pObjetoSelConsola.pBicho.GetInfoBichoEnCuadricula();

        if (m_CoordsObjetoSelConsolaEnDesplazamiento.y + (pInfoBicho.iDimCY - 1) < pInfoCuadricula.iAlto - 1) {
            ActualizaCoordenadasObjetoSelConsola(0, 1);
        }
    }

    /// <summary>
    /// Row 0 is the upper limit; the item's height does not matter going up.
    /// </summary>
    public void DesplazaObjetoSelConsolaArriba() {
        if (m_CoordsObjetoSelConsolaEnDesplazamiento.y > 0) {
            ActualizaCoordenadasObjetoSelConsola(0, -1);
        }
    }

    /// <summary>
    /// Console drop to the world. If PuedoSoltarBicho allows it, sends
    /// V_SUELTA_BICHO_DESDE_INVENTARIO through the owner's sub-interface, clears every console
    /// marker in the grid and selects the first remaining item. When the drop is refused nothing
    /// changes, including the state.
    /// </summary>
    public void SueltaObjetoSelConsola() {
        if (m_pObjetoSelConsola != null && PuedoSoltarBicho(m_pObjetoSelConsola.pBicho)) {
            CBicho pBichoDueno = m_pVCuadriculaDuena.GetCuadricula().GetPropietario();

            CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBichoDueno);

            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO;
            Orden.u.InfoSoltar.pObjeto = m_pObjetoSelConsola.pBicho;
            Orden.u.InfoSoltar.pBichoDueno = pBichoDueno;

            if (pSubInterfaz != null) {
                // Flagging the item as travelling before the order keeps
                // Cuadricula_NotificaLEFTCLICK from picking it up while the order is pending.
                m_pObjetoSelConsola.pBicho.SetEnInventarioDeViaje(true);

                pSubInterfaz.MandaOrden(Orden, false);
            }

            // The sound plays even when no sub-interface was found to carry the order.
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('S', 'O', 'L', 'L'), 0, 0.75f);

            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            m_pVCuadriculaDuena.DeseleccionaObjetoSelConsola();
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.ObjetoArrastrandose(null, TVectorI2.Zero, TVectorI2.Zero);
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.ObjetoAjenoSobreCuadricula(null, TVectorI2.Zero);
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.ObjetoSelConsola(null, TVectorI2.Zero);
            m_pObjetoSelConsola = null;
            m_CoordsObjetoSelConsolaEnDesplazamiento = TVectorI2.Zero;

            // Selection restarts at the first item of the grid the cursor was on; if that grid is
            // empty, the selection stays null.
            m_pObjetoSelConsola = SeleccionaPrimerObjetoPorColocacion(m_pVCuadriculaSobreLaQueEstaObjetoSelConsola);

            if (m_pObjetoSelConsola != null) {
                TVectorI2 Coordenadas = new TVectorI2();
                Coordenadas.x = m_pObjetoSelConsola.coordx;
                Coordenadas.y = m_pObjetoSelConsola.coordy;

                m_pVCuadriculaDuena = m_pVCuadriculaSobreLaQueEstaObjetoSelConsola;
                m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(m_pVCuadriculaDuena
                    .CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
                m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                    m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            }

            m_Estado = CInterfazInventario.TEstado.NEUTRO;
        }
    }

    /// <summary>
    /// Closes the inventory. It sends a stop-examining order for the left owner and an unmark order
    /// for the right owner, then detaches every button, grid and face from the root window and
    /// hands control back to the game. Fields are cleared so a later GeneraCuadriculaIzq starts
    /// fresh.
    /// </summary>
    public void SalDeInventario() {
        if (m_pVCuadriculaIzq != null) {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_EXAMINAR;
            CSubInterfaz pSubInterfaz =
                Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaIzq.GetPropietario());
            if (pSubInterfaz != null) {
                pSubInterfaz.MandaOrden(Orden, false);
            }
        }

        if (m_pVCuadriculaDcha != null) {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO;
            Orden.u.pBicho = m_pVCuadriculaDcha.GetCuadricula().GetPropietario();

            // The unmark order goes through the left owner's sub-interface.
            Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaIzq.GetPropietario()).MandaOrden(Orden, false);
        }

        if (m_pBotonActivo != null) {
            m_pBotonActivo.Activa(false);
            m_pBotonActivo = null;
        }

        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();

        // Buttons are removed only while GetGestor is set; Examinar and Intercambiar are attached
        // only for the user's own grid.
        pRaiz.SacaHija(m_pVCuadriculaIzq);
        if (m_pBotonExaminar != null && m_pBotonExaminar.GetGestor() != null) {
            pRaiz.SacaHija(m_pBotonExaminar);
        }

        if (m_pBotonIntercambiar != null && m_pBotonIntercambiar.GetGestor() != null) {
            pRaiz.SacaHija(m_pBotonIntercambiar);
        }

        if (m_pBotonSalir != null && m_pBotonSalir.GetGestor() != null) {
            pRaiz.SacaHija(m_pBotonSalir);
        }

        if (m_pBotonUsar != null && m_pBotonUsar.GetGestor() != null) {
            pRaiz.SacaHija(m_pBotonUsar);
        }

        if (m_pVCuadriculaDcha != null) {
            pRaiz.SacaHija(m_pVCuadriculaDcha);
            m_pVCuadriculaDcha = null;
        }

        // The loop has no increment, so it relies on BorraAct to remove the current face and move
        // on.
        m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
        while (!m_CVentanaCaraInventario_Iter.IsAtEnd) {
            CVentanaCaraInventario pCara = (CVentanaCaraInventario)m_CVentanaCaraInventario_Iter;
            pCara.Activa(false);
            pRaiz.SacaHija(pCara);
            m_CVentanaCaraInventario_Iter.BorraAct();
            pCara = null;
        }

        m_CVentanaCaraInventario_Iter.End();

        m_pCaraDcha = null;

        m_pVCuadriculaIzq = null;
        // FinDeInventario and PeticionIrAJuego run only when an application manager exists.
        if (Globals.g_pGestorAplicacion != null) {
            Globals.g_pJuego.GetSupraInterfaz().FinDeInventario();
            Globals.g_pGestorAplicacion.PeticionIrAJuego();
        }

        m_Estado = CInterfazInventario.TEstado.NEUTRO;
        m_pObjetoSelConsola = null;
        m_CoordsObjetoSelConsolaEnDesplazamiento = TVectorI2.Zero;
        PrimSonidos.Play_SonidoFisico(Base.STR2FLI('M', 'O', 'C', 'H'), 0, 0.75f);
        // A local-only cargador is destroyed whenever the inventory closes.
        PriEliminaCargadorSoloLocal();

        // A drag still in progress has its flag cleared; the field itself keeps the reference.
        if (m_pObjetoArrastrado != null) {
            m_pObjetoArrastrado.bSiendoArrastrado = false;
            Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
        }
    }

    // -------------------------------------------------------------------
    // CInterfazInventario::CalculaFusionarInsertarFallarSoltar
    //--------------------------------------------------------------------
    public void CalculaFusionarInsertarFallarSoltar(ref bool bFusionar, ref bool bInsertar, ref bool bFallar,
        ref bool bSoltar) {
        // Decides what a drop at the hovered cell means, leaving at most one flag true. bFusionar
        // merges with a compatible item, bInsertar places it (swapping when exactly one item is
        // underneath), bSoltar drops it to the world from outside both grids, and bFallar refuses.
        // The cell comes from setCurrentGridAndPos, not from m_PosObjetoArrastrado.
        bFusionar = bInsertar = bFallar = bSoltar = false;

        bool bFusionarAOtroObjetoDistintoAlQueHayDebajo = false;
        CCuadriculaInv pCuadriculaDestino = null;
        int iX = 0, iY = 0;
        bool bRoto = false;
        TInfoObjeto pObjetoAQuitar = null;

        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY)) {
            pCuadriculaDestino = m_pVCuadriculaIzq.GetCuadricula();
        } else if (m_pVCuadriculaDcha != null && CompruebaEstaEnCuadricula(m_pVCuadriculaDcha,
                       m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX, ref iY)) {
            pCuadriculaDestino = m_pVCuadriculaDcha.GetCuadricula();
        } else {
            bSoltar = true;
        }

        Debug.Log($"[ADF] CalculaFusionarInsertarFallarSoltar --> Pos: [{m_PosObjetoArrastrado.x}, {m_PosObjetoArrastrado.y}]. Coords: [{iX}, {iY}]");

        if (!bSoltar) {
            // Moving inside the owner grid is always allowed; into the other grid the item must be
            // EsTransferibleA that grid's owner, or the drop fails.
            if (pCuadriculaDestino == m_pVCuadriculaDuena.GetCuadricula() ||
                m_pObjetoArrastrado.pBicho.EsTransferibleA(pCuadriculaDestino.GetPropietario())) {
                // The target owner is asked for an item the dragged one can fuse with.
                CBicho pBicho = pCuadriculaDestino.GetPropietario()
                    .GetBichoEnInventarioFusionableConBicho(m_pObjetoArrastrado.pBicho);
                if (pBicho != null) {
                    if (Misc.BichoEsFusionableConBicho(pBicho, m_pObjetoArrastrado.pBicho)) {
                        // If fusing does not change the space taken, fuse outright. Otherwise the
                        // item must fit at the cell, with nothing underneath or only the fusion
                        // partner.
                        if (Misc.OcupaIgualAlFusionarse(pBicho, m_pObjetoArrastrado.pBicho)) {
                            bFusionar = true;
                        } else {
                            TInfoObjeto pInfoDebajoSoloUno;
                            pInfoDebajoSoloUno = GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno();
                            if (pInfoDebajoSoloUno == null || pInfoDebajoSoloUno.pBicho == pBicho) {
                                // bRoto is never set to true here, so only the unrotated fit is
                                // tested.
                                if (pCuadriculaDestino.CompruebaSiCabeEnCoordenadas(m_pObjetoArrastrado.pBicho, iX, iY,
                                        bRoto, ref pObjetoAQuitar)) {
                                    bFusionar = true;
                                } else {
                                    bFallar = true;
                                }
                            } else {
                                bFallar = true;
                            }
                        }
                    } else {
                        bFallar = true;
                    }
                } else {
                    // With no fusion partner, the placement rules below decide.
                    bFusionarAOtroObjetoDistintoAlQueHayDebajo = true;
                }

                if (bFusionarAOtroObjetoDistintoAlQueHayDebajo) {
                    // TPB_TRAPOS items are never placed by insertion.
                    if (m_pObjetoArrastrado.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAPOS) {
                        bFallar = true;
                    } else {
                        // Anything under the item blocks placement unless exactly one other item
                        // is there, which turns the drop into a swap. A 2x2 item over one 1x1 item
                        // inserts; over two different items it fails.
                        if (HayAlgunObjetoDebajoDelObjetoArrastrado()) {
                            bFallar = true;
                            pObjetoAQuitar = GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno();
                            if (pObjetoAQuitar != null) {
                                bInsertar = true;
                                bFallar = false;
                            }
                        } else {
                            bInsertar = true;
                        }
                    }
                }
            } else {
                bFallar = true;
            }
        } else {
            // Outside the grids, a drop the world cannot take becomes a failure.
            if (!PuedoSoltarBicho(m_pObjetoArrastrado.pBicho)) {
                bFallar = true;
                bSoltar = false;
            }
        }
    }

    /// <summary>
    /// Reverses BloqueaInterfaz: input is accepted again, both grids draw the hidden item again,
    /// and m_bRecienDesbloqueado is set until the next Run ends.
    /// </summary>
    public void DesbloqueaInterfaz() {
        m_bRecienDesbloqueado = true;
        m_bBloqueado = false;

        if (m_pVCuadriculaIzq != null)
            m_pVCuadriculaIzq.UnSetNoDibujar();
        if (m_pVCuadriculaDcha != null)
            m_pVCuadriculaDcha.UnSetNoDibujar();
    }

    /// <summary>
    /// Looks at the cells the dragged item would cover at the hovered cell and returns the one
    /// other item there. Returns null when there is none or more than one. Uses the left grid when
    /// hovered, otherwise the right grid whenever one exists.
    /// </summary>
    public TInfoObjeto GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno() {
        TInfoBichoEnCuadricula pInfo = m_pObjetoArrastrado.pBicho.GetInfoBichoEnCuadricula();

        int iX, iY;
        iX = iY = 0;

        int i, j;

        TInfoObjeto pObjetoRet = null;
        bool bMasDeUno = false;
        CCuadriculaInv pCuadriculaEncontrada = null;

        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY)) {
            pCuadriculaEncontrada = m_pVCuadriculaIzq.GetCuadricula();
        } else if (m_pVCuadriculaDcha != null) {
            CompruebaEstaEnCuadricula(m_pVCuadriculaDcha, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY);
            pCuadriculaEncontrada = m_pVCuadriculaDcha.GetCuadricula();
        }

        if (pCuadriculaEncontrada != null) {
            // Stops as soon as a second distinct item is seen; cells holding the dragged item
            // itself are skipped.
            for (i = 0; i < pInfo.iDimCX && !bMasDeUno; ++i) {
                for (j = 0; j < pInfo.iDimCY && !bMasDeUno; ++j) {
                    TInfoObjeto pObjeto =
                        pCuadriculaEncontrada.GetObjetoEnCoordenadasCuadricula(iX + i, iY + j);
                    // Until a candidate is recorded, whatever the cell holds (even null) is
                    // stored, so the first non-null other item becomes the candidate.
                    if (pObjetoRet == null && pObjeto != m_pObjetoArrastrado) {
                        pObjetoRet =
                            pCuadriculaEncontrada.GetObjetoEnCoordenadasCuadricula(iX + i, iY + j);
                    } else if (pObjeto != null && pObjeto != m_pObjetoArrastrado && pObjetoRet != pObjeto) {
                        bMasDeUno = true;
                    }
                }
            }
        }

        if (!bMasDeUno) {
            return pObjetoRet;
        }

        return null;
    }

    /// <summary>
    /// Nearest-item search over one grid or both. Both grids share one running minimum, so the
    /// closer one wins. Returns null when nothing is console-selected or nothing scores below 5000.
    /// </summary>
    public TInfoObjeto GetObjetoMasCercano(TVectorI2 PosInicioBusqueda, TVectorI2 PosFinBusqueda,
        bool bSoloEnLaCuadriculaSobreLaQueEstaElObjetoSelConsola) {
        TInfoObjeto pObjetoSeleccionado = null;

        int iDistanciaMinima = MAX_DISTANCIA_SELECCION_OBJETO;

        if (m_pObjetoSelConsola != null && m_pVCuadriculaSobreLaQueEstaObjetoSelConsola != null) {
            if (bSoloEnLaCuadriculaSobreLaQueEstaElObjetoSelConsola) {
                GetObjetoMasCercanoEnCuadricula(PosInicioBusqueda, PosFinBusqueda,
                    m_pVCuadriculaSobreLaQueEstaObjetoSelConsola,
                    ref iDistanciaMinima, ref pObjetoSeleccionado);
            } else {
                if (m_pVCuadriculaIzq != null) {
                    GetObjetoMasCercanoEnCuadricula(PosInicioBusqueda, PosFinBusqueda, m_pVCuadriculaIzq,
                        ref iDistanciaMinima, ref pObjetoSeleccionado);
                }

                if (m_pVCuadriculaDcha != null) {
                    GetObjetoMasCercanoEnCuadricula(PosInicioBusqueda, PosFinBusqueda, m_pVCuadriculaDcha,
                        ref iDistanciaMinima, ref pObjetoSeleccionado);
                }
            }
        }

        return pObjetoSeleccionado;
    }

    /// <summary>
    /// Scores every occupied cell's item (ignoring the selected item) by its smallest distance to
    /// any cell of the search rectangle. It keeps the item when that is strictly below the caller's
    /// running minimum, which is updated in place. A multi-cell item is met once per cell with the
    /// same score, so only its first hit can win.
    /// </summary>
    public void GetObjetoMasCercanoEnCuadricula(TVectorI2 PosInicioBusqueda, TVectorI2 PosFinBusqueda,
        CVentanaCuadriculaInv pVCuadricula, ref int piDistanciaMinima, ref TInfoObjeto pObjetoMasCercano) {
        TInfoObjeto pOBjetoCandidato8 = null;
        for (int ix = 0; ix < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAncho; ++ix) {
            for (int iy = 0; iy < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAlto; ++iy) {
                TInfoObjeto pObjetoCandidato = pVCuadricula.GetCuadricula()
                    .GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(ix, iy, m_pObjetoSelConsola.pBicho, null);
                if (pObjetoCandidato != null && pObjetoCandidato != pOBjetoCandidato8) {
                    int iDistanciaMinimaACadaPosCandidatoPOSIBLES = MAX_DISTANCIA_SELECCION_OBJETO;
                    int iDistanciaObjetoCandidatoAPosActual = MAX_DISTANCIA_SELECCION_OBJETO;
                    for (int xPosCandidatoPosibles = PosInicioBusqueda.x;
                         xPosCandidatoPosibles <= PosFinBusqueda.x;
                         ++xPosCandidatoPosibles) {
                        for (int yPosCandidatoPosibles = PosInicioBusqueda.y;
                             yPosCandidatoPosibles <= PosFinBusqueda.y;
                             ++yPosCandidatoPosibles) {
                            TVectorI2 PosCandidatoPosible =
                                new TVectorI2(xPosCandidatoPosibles, yPosCandidatoPosibles);

                            iDistanciaObjetoCandidatoAPosActual =
                                CalculaDistanciaDeObjetoACoordenadas(pObjetoCandidato, PosCandidatoPosible);

                            if (iDistanciaObjetoCandidatoAPosActual <
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES) {
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES =
                                    iDistanciaObjetoCandidatoAPosActual;
                            }
                        }
                    }

                    if (iDistanciaMinimaACadaPosCandidatoPOSIBLES < piDistanciaMinima) {
                        piDistanciaMinima = iDistanciaMinimaACadaPosCandidatoPOSIBLES;
                        pObjetoMasCercano = pObjetoCandidato;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans rows from the strip's row down to the bottom. pOBjetoCandidato8 skips the item just
    /// scored when the next cell scanned holds it again. Returns the item whose cells come closest
    /// to the strip, or null.
    /// </summary>
    public TInfoObjeto GetObjetoMasCercanoEnCuadriculaHaciaAbajo(TVectorI2 PosInicioBusqueda, TVectorI2 PosFinBusqueda,
        CVentanaCuadriculaInv pVCuadricula) {
        TInfoObjeto pObjetoMasCercano = null;
        TInfoObjeto pOBjetoCandidato8 = null;

        int piDistanciaMinima = MAX_DISTANCIA_SELECCION_OBJETO;

        for (int iy = PosInicioBusqueda.y; iy < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAlto; ++iy) {
            for (int ix = 0; ix < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAncho; ++ix) {
                TInfoObjeto pObjetoCandidato = pVCuadricula.GetCuadricula()
                    .GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(ix, iy, m_pObjetoSelConsola.pBicho, null);
                if (pObjetoCandidato != null && pObjetoCandidato != pOBjetoCandidato8) {
                    pOBjetoCandidato8 = pObjetoCandidato;
                    int iDistanciaMinimaACadaPosCandidatoPOSIBLES = MAX_DISTANCIA_SELECCION_OBJETO;
                    int iDistanciaObjetoCandidatoAPosActual = MAX_DISTANCIA_SELECCION_OBJETO;
                    for (int xPosCandidatoPosibles = PosInicioBusqueda.x;
                         xPosCandidatoPosibles <= PosFinBusqueda.x;
                         ++xPosCandidatoPosibles) {
                        for (int yPosCandidatoPosibles = PosInicioBusqueda.y;
                             yPosCandidatoPosibles <= PosFinBusqueda.y;
                             ++yPosCandidatoPosibles) {
                            TVectorI2 PosCandidatoPosible =
                                new TVectorI2(xPosCandidatoPosibles, yPosCandidatoPosibles);

                            iDistanciaObjetoCandidatoAPosActual =
                                CalculaDistanciaDeObjetoACoordenadas(pObjetoCandidato, PosCandidatoPosible);

                            if (iDistanciaObjetoCandidatoAPosActual <
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES) {
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES =
                                    iDistanciaObjetoCandidatoAPosActual;
                            }
                        }
                    }

                    if (iDistanciaMinimaACadaPosCandidatoPOSIBLES < piDistanciaMinima) {
                        piDistanciaMinima = iDistanciaMinimaACadaPosCandidatoPOSIBLES;
                        pObjetoMasCercano = pObjetoCandidato;
                    }
                }
            }
        }

        return pObjetoMasCercano;
    }

    /// <summary>
    /// Same scoring, over rows 0 to the strip's row, so only items at or above the strip are
    /// considered.
    /// </summary>
    public TInfoObjeto GetObjetoMasCercanoEnCuadriculaHaciaArriba(TVectorI2 PosInicioBusqueda,
        TVectorI2 PosFinBusqueda, CVentanaCuadriculaInv pVCuadricula) {
        TInfoObjeto pObjetoMasCercano = null;
        TInfoObjeto pOBjetoCandidato8 = null;

        int piDistanciaMinima = MAX_DISTANCIA_SELECCION_OBJETO;

        for (int iy = 0; iy <= PosInicioBusqueda.y; ++iy) {
            for (int ix = 0; ix < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAncho; ++ix) {
                TInfoObjeto pObjetoCandidato = pVCuadricula.GetCuadricula()
                    .GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(ix, iy, m_pObjetoSelConsola.pBicho, null);
                if (pObjetoCandidato != null && pObjetoCandidato != pOBjetoCandidato8) {
                    pOBjetoCandidato8 = pObjetoCandidato;
                    int iDistanciaMinimaACadaPosCandidatoPOSIBLES = MAX_DISTANCIA_SELECCION_OBJETO;
                    int iDistanciaObjetoCandidatoAPosActual = MAX_DISTANCIA_SELECCION_OBJETO;
                    for (int xPosCandidatoPosibles = PosInicioBusqueda.x;
                         xPosCandidatoPosibles <= PosFinBusqueda.x;
                         ++xPosCandidatoPosibles) {
                        for (int yPosCandidatoPosibles = PosInicioBusqueda.y;
                             yPosCandidatoPosibles <= PosFinBusqueda.y;
                             ++yPosCandidatoPosibles) {
                            TVectorI2 PosCandidatoPosible =
                                new TVectorI2(xPosCandidatoPosibles, yPosCandidatoPosibles);

                            iDistanciaObjetoCandidatoAPosActual =
                                CalculaDistanciaDeObjetoACoordenadas(pObjetoCandidato, PosCandidatoPosible);

                            if (iDistanciaObjetoCandidatoAPosActual <
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES) {
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES =
                                    iDistanciaObjetoCandidatoAPosActual;
                            }
                        }
                    }

                    if (iDistanciaMinimaACadaPosCandidatoPOSIBLES < piDistanciaMinima) {
                        piDistanciaMinima = iDistanciaMinimaACadaPosCandidatoPOSIBLES;
                        pObjetoMasCercano = pObjetoCandidato;
                    }
                }
            }
        }

        return pObjetoMasCercano;
    }

    /// <summary>
    /// Same scoring, over columns 0 to the strip's column, one column at a time. Updates the
    /// caller's running minimum and reports whether this grid improved it.
    /// </summary>
    public bool GetObjetoMasCercanoEnCuadriculaHaciaIzquierda(TVectorI2 PosInicioBusqueda,
        TVectorI2 PosFinBusqueda, CVentanaCuadriculaInv pVCuadricula, ref int piDistanciaMinima,
        ref TInfoObjeto pObjetoMasCercano) {
        TInfoObjeto pOBjetoCandidato8 = null;
        bool bEncontrado = false;

        for (int ix = 0; ix <= PosInicioBusqueda.x; ++ix) {
            for (int iy = 0; iy < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAlto; ++iy) {
                TInfoObjeto pObjetoCandidato = pVCuadricula.GetCuadricula()
                    .GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(ix, iy, m_pObjetoSelConsola.pBicho, null);
                if (pObjetoCandidato != null && pObjetoCandidato != pOBjetoCandidato8) {
                    pOBjetoCandidato8 = pObjetoCandidato;
                    int iDistanciaMinimaACadaPosCandidatoPOSIBLES = MAX_DISTANCIA_SELECCION_OBJETO;
                    int iDistanciaObjetoCandidatoAPosActual = MAX_DISTANCIA_SELECCION_OBJETO;
                    for (int xPosCandidatoPosibles = PosInicioBusqueda.x;
                         xPosCandidatoPosibles <= PosFinBusqueda.x;
                         ++xPosCandidatoPosibles) {
                        for (int yPosCandidatoPosibles = PosInicioBusqueda.y;
                             yPosCandidatoPosibles <= PosFinBusqueda.y;
                             ++yPosCandidatoPosibles) {
                            TVectorI2 PosCandidatoPosible =
                                new TVectorI2(xPosCandidatoPosibles, yPosCandidatoPosibles);

                            iDistanciaObjetoCandidatoAPosActual =
                                CalculaDistanciaDeObjetoACoordenadas(pObjetoCandidato, PosCandidatoPosible);

                            if (iDistanciaObjetoCandidatoAPosActual <
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES) {
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES =
                                    iDistanciaObjetoCandidatoAPosActual;
                            }
                        }
                    }

                    if (iDistanciaMinimaACadaPosCandidatoPOSIBLES < piDistanciaMinima) {
                        piDistanciaMinima = iDistanciaMinimaACadaPosCandidatoPOSIBLES;
                        pObjetoMasCercano = pObjetoCandidato;
                        bEncontrado = true;
                    }
                }
            }
        }

        return bEncontrado;
    }

    /// <summary>
    /// Same scoring, over columns from the strip's column to the last one. A negative start column,
    /// passed from the left grid, makes the scan begin before column 0.
    /// </summary>
    public bool GetObjetoMasCercanoEnCuadriculaHaciaDerecha(TVectorI2 PosInicioBusqueda,
        TVectorI2 PosFinBusqueda, CVentanaCuadriculaInv pVCuadricula, ref int piDistanciaMinima,
        ref TInfoObjeto pObjetoMasCercano) {
        TInfoObjeto pOBjetoCandidato8 = null;
        bool bEncontrado = false;

        for (int ix = PosInicioBusqueda.x; ix < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAncho; ++ix) {
            for (int iy = 0; iy < pVCuadricula.GetCuadricula().GetInfoCuadricula().iAlto; ++iy) {
                TInfoObjeto pObjetoCandidato = pVCuadricula.GetCuadricula()
                    .GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(ix, iy, m_pObjetoSelConsola.pBicho, null);
                if (pObjetoCandidato != null && pObjetoCandidato != pOBjetoCandidato8) {
                    pOBjetoCandidato8 = pObjetoCandidato;
                    int iDistanciaMinimaACadaPosCandidatoPOSIBLES = MAX_DISTANCIA_SELECCION_OBJETO;
                    int iDistanciaObjetoCandidatoAPosActual = MAX_DISTANCIA_SELECCION_OBJETO;
                    for (int xPosCandidatoPosibles = PosInicioBusqueda.x;
                         xPosCandidatoPosibles <= PosFinBusqueda.x;
                         ++xPosCandidatoPosibles) {
                        for (int yPosCandidatoPosibles = PosInicioBusqueda.y;
                             yPosCandidatoPosibles <= PosFinBusqueda.y;
                             ++yPosCandidatoPosibles) {
                            TVectorI2 PosCandidatoPosible =
                                new TVectorI2(xPosCandidatoPosibles, yPosCandidatoPosibles);

                            iDistanciaObjetoCandidatoAPosActual =
                                CalculaDistanciaDeObjetoACoordenadas(pObjetoCandidato, PosCandidatoPosible);

                            if (iDistanciaObjetoCandidatoAPosActual <
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES) {
                                iDistanciaMinimaACadaPosCandidatoPOSIBLES =
                                    iDistanciaObjetoCandidatoAPosActual;
                            }
                        }
                    }

                    if (iDistanciaMinimaACadaPosCandidatoPOSIBLES < piDistanciaMinima) {
                        piDistanciaMinima = iDistanciaMinimaACadaPosCandidatoPOSIBLES;
                        pObjetoMasCercano = pObjetoCandidato;
                        bEncontrado = true;
                    }
                }
            }
        }

        return bEncontrado;
    }

    /// <summary>
    /// Distance from a cell to an item is the smallest Dist2Vector over all cells the item covers,
    /// so a large item is as close as its nearest cell. An item at (4, 1) of size 2x1 checks (4, 1)
    /// and (5, 1).
    /// </summary>
    public int CalculaDistanciaDeObjetoACoordenadas(TInfoObjeto pObjetoEnCoordenadas, TVectorI2 Coordenadas) {
        int iDistanciaMin = MAX_DISTANCIA_SELECCION_OBJETO;
        for (int xObjeto = pObjetoEnCoordenadas.coordx;
             xObjeto < pObjetoEnCoordenadas.pBicho.GetInfoBichoEnCuadricula().iDimCX +
             pObjetoEnCoordenadas.coordx;
             ++xObjeto) {
            for (int yObjeto = pObjetoEnCoordenadas.coordy;
                 yObjeto < pObjetoEnCoordenadas.pBicho.GetInfoBichoEnCuadricula().iDimCY +
                 pObjetoEnCoordenadas.coordy;
                 ++yObjeto) {
                TVectorI2 PosObjeto = new TVectorI2(xObjeto, yObjeto);

                int iDistanciaObjetoACoordenadas = GlobalMembers.Dist2Vector(Coordenadas, PosObjeto);

                if (iDistanciaObjetoACoordenadas < iDistanciaMin) {
                    iDistanciaMin = iDistanciaObjetoACoordenadas;
                }
            }
        }

        return iDistanciaMin;
    }

    public TInfoObjeto GetCurrentPickedUpObject() {
        return m_pObjetoArrastrado;
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::DesactivaBotonActivo()
    //--------------------------------------------------------------------
    private void DesactivaBotonActivo() {
        if (m_pBotonActivo != null) {
            m_pBotonActivo.Activa(false);
            m_pBotonActivo = null;
            m_Estado = CInterfazInventario.TEstado.NEUTRO;
            m_CursorSel = CursorGrafico.Val.DEFECTO;
        }
    }

    /// <summary>
    /// During a drag, tells the opposite grid whether the item is over it, so that grid draws it as
    /// foreign. The marker is cleared when the item is over its own grid or outside both.
    /// </summary>
    private void ActualizaCoordenadasDeObjetoArrastrandose() {
        int iX = 0;
        int iY = 0;

        // The opposite grid is the right one when the owner is the left grid, otherwise the left
        // one; it is null when the owner is the left grid and there is no right grid.
        CVentanaCuadriculaInv pVCuadriculaContraria = m_pVCuadriculaIzq;
        if (m_pVCuadriculaDuena == m_pVCuadriculaIzq) {
            pVCuadriculaContraria = m_pVCuadriculaDcha;
        }

        if (CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                ref iX, ref iY)) {
            m_PosPintadoObjetoArrastrado.x = m_PosObjetoArrastrado.x;
            m_PosPintadoObjetoArrastrado.y = m_PosObjetoArrastrado.y;

            if (pVCuadriculaContraria != null)
                pVCuadriculaContraria.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
        } else {
            if (pVCuadriculaContraria != null) {
                if (CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x,
                        m_PosObjetoArrastrado.y, ref iX, ref iY)) {
                    m_PosPintadoObjetoArrastrado.x = m_PosObjetoArrastrado.x;
                    m_PosPintadoObjetoArrastrado.y = m_PosObjetoArrastrado.y;

                    pVCuadriculaContraria.ObjetoAjenoSobreCuadricula(m_pObjetoArrastrado, m_PosObjetoArrastrado);
                } else {
                    m_PosPintadoObjetoArrastrado.x = m_PosObjetoArrastrado.x;
                    m_PosPintadoObjetoArrastrado.y = m_PosObjetoArrastrado.y;

                    pVCuadriculaContraria.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
                }
            } else {
                m_PosPintadoObjetoArrastrado.x = m_PosObjetoArrastrado.x;
                m_PosPintadoObjetoArrastrado.y = m_PosObjetoArrastrado.y;
                if (pVCuadriculaContraria != null) {
                    pVCuadriculaContraria.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
                }
            }
        }
    }

    /// <summary>
    /// Moves the console-carried item by whole cells, 50 screen pixels per cell, keeps the drag
    /// position in step, and lets the grid redraw it at the new cell. A call with (0, 0) only
    /// resynchronises.
    /// </summary>
    private void ActualizaCoordenadasObjetoSelConsola(int Aumentocoordx, int Aumentocoordy) {
        m_CoordsObjetoSelConsolaEnDesplazamiento.x += Aumentocoordx;
        m_CoordsObjetoSelConsolaEnDesplazamiento.y += Aumentocoordy;

        m_PosObjetoSelConsola.x += Aumentocoordx * 50;
        m_PosObjetoSelConsola.y += Aumentocoordy * 50;

        m_PosObjetoArrastrado = m_PosObjetoSelConsola;

        m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.ActualizaCoordenadasObjetoSelConsola(
            m_CoordsObjetoSelConsolaEnDesplazamiento);
    }

    /// <summary>
    /// Reports the hovered cell stored by setCurrentGridAndPos. x and y are always overwritten with
    /// that cell, even when false is returned. The result is true only when the cell is
    /// non-negative and pCuadricula is the stored window; the pixel arguments are not read.
    /// </summary>
    private bool CompruebaEstaEnCuadricula(CVentanaCuadriculaInv pCuadricula, int coordx, int coordy, ref int x,
        ref int y) {
        x = m_unityCurrentGridX;
        y = m_unityCurrentGridY;

        if (x < 0 || y < 0) {
            return false;
        }

        if(pCuadricula != m_UnityCurentWIndow) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Carries the hooked item across the grid border. Entering the right grid it starts at column
    /// 0; entering the left grid it starts at that grid's last column (width 6 gives column 5); the
    /// row does not change.
    /// </summary>
    private void PasaObjetoSelConsolaACuadricula(CVentanaCuadriculaInv pVCuadriculaDestino) {
        if (pVCuadriculaDestino != null) {
            // Ponemos a la que no tenemos el objeto en consola como pVCuadriculaSobreLaQueEstaObjetoSelConsola para definitivamente acabar en la que tenemos el objeto seleccionado.
            CVentanaCuadriculaInv pVCuadriculaContraria = m_pVCuadriculaDcha;

            m_CoordsObjetoSelConsolaEnDesplazamiento.x =
                m_pVCuadriculaIzq.GetCuadricula().GetInfoCuadricula().iAncho - 1;
            if (pVCuadriculaDestino == m_pVCuadriculaDcha) {
                pVCuadriculaContraria = m_pVCuadriculaIzq;
                m_CoordsObjetoSelConsolaEnDesplazamiento.x = 0;
            }

            pVCuadriculaContraria.DeseleccionaObjetoSelConsola();
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = pVCuadriculaDestino;
            m_PosObjetoSelConsola = pVCuadriculaDestino.VentanaAPantalla(
                pVCuadriculaDestino.CuadriculaAVentana(
                    pVCuadriculaDestino.GridACuadricula(m_CoordsObjetoSelConsolaEnDesplazamiento)));
            m_PosObjetoArrastrado = m_PosObjetoSelConsola;
            // The destination grid gets the drag and selection markers; the other grid loses its
            // selection and foreign markers.
            pVCuadriculaDestino.ObjetoArrastrandose(m_pObjetoSelConsola, m_PosObjetoSelConsola,
                TVectorI2.Zero);
            pVCuadriculaDestino.ObjetoSelConsola(m_pObjetoSelConsola,
                pVCuadriculaDestino.CuadriculaAVentana(
                    pVCuadriculaDestino.GridACuadricula(m_CoordsObjetoSelConsolaEnDesplazamiento)));
            pVCuadriculaContraria.ObjetoArrastrandose(m_pObjetoSelConsola, m_PosObjetoSelConsola,
                TVectorI2.Zero);
            pVCuadriculaContraria.ObjetoSelConsola(null, TVectorI2.Zero);
            pVCuadriculaContraria.ObjetoAjenoSobreCuadricula(null, TVectorI2.Zero);

            // On a grid other than its owner grid, the item is also shown as foreign.
            if (pVCuadriculaDestino != m_pVCuadriculaDuena) {
                pVCuadriculaDestino.ObjetoAjenoSobreCuadricula(m_pObjetoSelConsola, m_PosObjetoSelConsola);
            }
        }
    }

    /// <summary>
    /// Dispatches a drop click by mode. Ignored while blocked or when no mouse drag is in progress.
    /// </summary>
    public void GestionaLEFTCLICK_ArrastandoObjeto(TEvInput pEvInput) {
        if (!m_bBloqueado && m_Estado == CInterfazInventario.TEstado.ARRASTRANDO_OBJETO) {
            switch (m_Modo) {
                case CInterfazInventario.TModo.MODO_INVENTARIO_ALIADO:
                    GestionaLEFTCLICK_ArrastrandoObjeto_EnModoInventarioAliado(pEvInput);
                    break;
                case CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADOS:
                case CInterfazInventario.TModo.MODO_INTERCAMBIO_ALIADO_NOALIADO:
                    GestionaLEFTCLICK_ArrastrandoObjeto_EnModoIntercambio(pEvInput);
                    break;
                default: break;
            }
        }
    }

    /// <summary>
    /// Single-inventory drop. A fusion or a plain placement sends an order through the owner's
    /// sub-interface, a swap places the old item and starts dragging the one that was underneath,
    /// and a drop outside sends the item to the world. bSoltarObjetoEnInventario stays true while
    /// the item is still held and turns false when the drag ends.
    /// </summary>
    private void GestionaLEFTCLICK_ArrastrandoObjeto_EnModoInventarioAliado(TEvInput pEvInput) {
        int iX = 0;
        int iY = 0;
        bool bSoltarObjetoEnInventario = true;

        // Clears any foreign marker on the left grid before deciding.
        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY))
            m_pVCuadriculaIzq.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);


        bool bFusionar, bInsertar, bFallar, bSoltar;
        bFusionar = bInsertar = bFallar = bSoltar = false;
        CalculaFusionarInsertarFallarSoltar(ref bFusionar, ref bInsertar, ref bFallar, ref bSoltar);
        bool bRotado = false;

        CBicho pBicho = m_pVCuadriculaDuena.GetCuadricula().GetPropietario();
        TInfoObjeto pObjetoDebajoDelObjetoArrastradoSiSoloHayUno;
        pObjetoDebajoDelObjetoArrastradoSiSoloHayUno = GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno();

        if (bFusionar) {
            // Refreshes iX and iY from the stored cell before the order is built.
            CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                ref iX, ref iY);
            
            Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
            m_pObjetoArrastrado.bSiendoArrastrado = false;

            CSubInterfaz pSubInterfaz;

            pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                    .BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                        .GetPropietario());

            PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado
                , pBicho);

            bSoltarObjetoEnInventario = false;
        } else if (bInsertar) {
            // With one item underneath, using the dragged narcotic on it is tried first; only if
            // that is not possible does a swap happen, and only if the dragged item fits there.
            if (pObjetoDebajoDelObjetoArrastradoSiSoloHayUno != null) {
                bool bEsNarcoDeUnaPastilla = false;
                if (m_pObjetoArrastrado.pBicho.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS) {
                    TInfoNarcoticos pInfoNarcoticoArrastrado =
                        (TInfoNarcoticos)m_pObjetoArrastrado.pBicho.GetInfoEspecial();
                    if (pInfoNarcoticoArrastrado.iNumPastillas == 1)
                        bEsNarcoDeUnaPastilla = true;
                }

                if (!NarcotizaEnInventarioSiPuedes(m_pObjetoArrastrado.pBicho,
                        pObjetoDebajoDelObjetoArrastradoSiSoloHayUno.pBicho)) {
                    CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                        ref iX, ref iY);
                    TInfoObjeto pInfoObjetoAQuitar = null;
                    if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                            m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                        CSubInterfaz pSubInterfaz =
                            Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                                .GetPropietario());
                        if (pSubInterfaz != null) {
                            CBicho pBichoAux = m_pObjetoArrastrado.pBicho;
                            // Order matters: the dragged bicho is saved before
                            // IntercambiaObjetoActualPor replaces m_pObjetoArrastrado with the
                            // item underneath, and the drag then continues with that item.
                            IntercambiaObjetoActualPor(pObjetoDebajoDelObjetoArrastradoSiSoloHayUno, pEvInput);

                            PonObjetoEnInventario(pSubInterfaz, pBichoAux, iX, iY, bRotado, pBicho);

                            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);

                            m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO;
                        }
                    }
                }
                else if (bEsNarcoDeUnaPastilla) {
                    Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                    m_pObjetoArrastrado.bSiendoArrastrado = false;
                    SueltaObjeto(m_pVCuadriculaDuena, m_pObjetoArrastrado);
                    bSoltarObjetoEnInventario = false;
                }
            } else {
                CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                    ref iX, ref iY);
                TInfoObjeto pInfoObjetoAQuitar = null;


                if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                        m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                    Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                    m_pObjetoArrastrado.bSiendoArrastrado = false;

                    CSubInterfaz pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                            .GetPropietario());

                    if (pSubInterfaz != null) {
                        PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                            pBicho);
                        bSoltarObjetoEnInventario = false;
                    }
                }
            }
        } else if (bSoltar) {
            // A world drop needs the owner to be in a sector and the item not to be TPB_TRAPOS;
            // otherwise the item stays in hand.
            if (m_pVCuadriculaDuena.GetPropietario().GetSector() != null &&
                m_pObjetoArrastrado.pBicho.GetTipoBicho() != TipoBicho.TPB_TRAPOS) {
                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;
                SueltaObjeto(m_pVCuadriculaDuena, m_pObjetoArrastrado);
                bSoltarObjetoEnInventario = false;
            }
        } else if  (bFallar) {
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        }

        // Ending the drag releases the mouse capture, puts the grid's dragged item back, clears
        // the drag fields and returns to NEUTRO.
        if (!bSoltarObjetoEnInventario) {
            m_pVCuadriculaDuena.GetGestor().SueltaCapturaRaton(m_pVCuadriculaDuena);
            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            m_pVCuadriculaDuena = null;
            m_pObjetoArrastrado = null;
            m_Estado = CInterfazInventario.TEstado.NEUTRO;
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        }
    }

    /// <summary>
    /// Exchange drop. It works like the single-inventory handler, but the target may be the
    /// opposite grid, in which case the order names that grid's owner as receiver. When the owner
    /// grid's character has no sub-interface, the opposite owner's is used.
    /// </summary>
    private void GestionaLEFTCLICK_ArrastrandoObjeto_EnModoIntercambio(TEvInput pEvInput) {
        int iX = 0;
        int iY = 0;
        bool bSoltarObjetoEnInventario = true;

        CVentanaCuadriculaInv pVCuadriculaContraria =
            m_pVCuadriculaDuena == m_pVCuadriculaIzq ? m_pVCuadriculaDcha : m_pVCuadriculaIzq;

        // Clears the foreign marker on whichever grid is hovered.
        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY)) {
            m_pVCuadriculaIzq.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
            CCuadriculaInv pCuadricula = m_pVCuadriculaIzq.GetCuadricula();
        } else if (m_pVCuadriculaDcha != null && CompruebaEstaEnCuadricula(m_pVCuadriculaDcha,
                       m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX, ref iY)) {
            m_pVCuadriculaDcha.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
            CCuadriculaInv pCuadricula = m_pVCuadriculaDcha.GetCuadricula();
        }

        bool bFusionar, bInsertar, bFallar, bSoltar;
        bFusionar = bInsertar = bFallar = bSoltar = false;
        CalculaFusionarInsertarFallarSoltar(ref bFusionar, ref bInsertar, ref bFallar, ref bSoltar);
        bool bRotado = false;

        CBicho pBicho = m_pVCuadriculaDuena.GetCuadricula().GetPropietario();
        TInfoObjeto pObjetoDebajoDelObjetoArrastradoSiSoloHayUno;
        pObjetoDebajoDelObjetoArrastradoSiSoloHayUno = GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno();

        if (bFusionar) {
            Debug.Log("[ADF] LEFTCLICK_ArrastrandoObjet --> FUSION");
            
            // Fusing into the opposite grid passes its owner as pBichoQueRecibe; fusing inside the
            // owner grid passes none.
            if (CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                    ref iY)) {
                CCuadriculaInv pCuadriculaHaciaLaQueFusionamos = null;

                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;

                if (pVCuadriculaContraria != null) {
                    pCuadriculaHaciaLaQueFusionamos = pVCuadriculaContraria.GetCuadricula();
                }

                CSubInterfaz pSubInterfaz =
                    Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                if (pSubInterfaz == null)
                    pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                        .BuscaSubInterfazPorBicho(pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                    pBicho,
                    pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                bSoltarObjetoEnInventario = false;
            } else {
                CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                    ref iX, ref iY);

                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;

                CSubInterfaz pSubInterfaz =
                    Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                if (pSubInterfaz == null)
                    pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pVCuadriculaContraria.GetPropietario());

                PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                    pBicho, null);
                bSoltarObjetoEnInventario = false;
            }
        } else if (bInsertar) {
            Debug.Log("[ADF] LEFTCLICK_ArrastrandoObjet --> INSERT");
            CCuadriculaInv pCuadriculaHaciaLaQueFusionamos = null;

            if (pObjetoDebajoDelObjetoArrastradoSiSoloHayUno != null) {
                bool bEsNarcoDeUnaPastilla = false;
                if (m_pObjetoArrastrado.pBicho.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS) {
                    TInfoNarcoticos pInfoNarcoticoArrastrado =
                        (TInfoNarcoticos)m_pObjetoArrastrado.pBicho.GetInfoEspecial();
                    if (pInfoNarcoticoArrastrado.iNumPastillas == 1)
                        bEsNarcoDeUnaPastilla = true;
                }

                if (!NarcotizaEnInventarioSiPuedes(m_pObjetoArrastrado.pBicho,
                        pObjetoDebajoDelObjetoArrastradoSiSoloHayUno.pBicho)) {
                    // A swap in the owner grid or in the opposite grid reads the cell against the
                    // hovered grid and checks the fit there.
                    if (CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                            ref iX, ref iY)) {
                        TInfoObjeto pInfoObjetoAQuitar = null;
                        if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                                m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                            CSubInterfaz pSubInterfaz =
                                Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                                    .GetPropietario());
                            if (pSubInterfaz == null)
                                pSubInterfaz =
                                    Globals.g_pJuego.GetSupraInterfaz()
                                        .BuscaSubInterfazPorBicho(pVCuadriculaContraria.GetPropietario());

                            if (pSubInterfaz != null) {
                                CBicho pBichoAux = m_pObjetoArrastrado.pBicho;
                                IntercambiaObjetoActualPor(pObjetoDebajoDelObjetoArrastradoSiSoloHayUno,
                                    pEvInput);

                                PonObjetoEnInventario(pSubInterfaz, pBichoAux, iX, iY, bRotado, pBicho,
                                    null);

                                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);

                                m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO;
                            }
                        }
                    } else {
                        TInfoObjeto pInfoObjetoAQuitar = null;
                        CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x,
                            m_PosObjetoArrastrado.y, ref iX, ref iY);
                        if (CompruebaSiCabeEnCoordenadas(pVCuadriculaContraria.GetCuadricula(),
                                m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                            if (pVCuadriculaContraria != null) {
                                pCuadriculaHaciaLaQueFusionamos = pVCuadriculaContraria.GetCuadricula();
                            }

                            CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                .BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                            if (pSubInterfaz == null)
                                pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                    .BuscaSubInterfazPorBicho(pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                            if (pSubInterfaz != null) {
                                CBicho pBichoAux = m_pObjetoArrastrado.pBicho;
                                IntercambiaObjetoActualPor(pObjetoDebajoDelObjetoArrastradoSiSoloHayUno,
                                    pEvInput);

                                PonObjetoEnInventario(pSubInterfaz, pBichoAux, iX, iY, bRotado, pBicho,
                                    pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);

                                m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO;
                            }
                        }
                    }
                }
                else if (bEsNarcoDeUnaPastilla) {
                    Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                    m_pObjetoArrastrado.bSiendoArrastrado = false;
                    bSoltarObjetoEnInventario = false;
                }
            } else {
                // Plain placement: the target is the owner grid if hovered, otherwise the opposite
                // grid, whose owner becomes the receiver.
                if (CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                        ref iX, ref iY)) {
                    TInfoObjeto pInfoObjetoAQuitar = null;
                    if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                            m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                        Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                        m_pObjetoArrastrado.bSiendoArrastrado = false;

                        CSubInterfaz pSubInterfaz =
                            Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                                .GetPropietario());

                        if (pSubInterfaz == null) {
                            pSubInterfaz =
                                Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pVCuadriculaContraria
                                    .GetPropietario());
                        }

                        if (pSubInterfaz != null) {
                            PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                                pBicho, null);
                            bSoltarObjetoEnInventario = false;
                        }
                    }
                } else {
                    TInfoObjeto pInfoObjetoAQuitar = null;

                    CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x,
                        m_PosObjetoArrastrado.y, ref iX, ref iY);
                    if (CompruebaSiCabeEnCoordenadas(pVCuadriculaContraria.GetCuadricula(),
                            m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                        Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                        m_pObjetoArrastrado.bSiendoArrastrado = false;

                        if (pVCuadriculaContraria != null) {
                            pCuadriculaHaciaLaQueFusionamos = pVCuadriculaContraria.GetCuadricula();
                        }

                        CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                            .BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                        if (pSubInterfaz == null)
                            pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                .BuscaSubInterfazPorBicho(pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                        if (pSubInterfaz != null) {
                            PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                                pBicho, pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                            bSoltarObjetoEnInventario = false;
                        }
                    }
                }
            }
        } else if (bSoltar) {
            // World drop follows the same sector and TPB_TRAPOS rules as in single-inventory mode.
            Debug.Log("[ADF] LEFTCLICK_ArrastrandoObjet --> DROP / RELEASE");
            if (m_pVCuadriculaDuena.GetPropietario().GetSector() != null &&
                m_pObjetoArrastrado.pBicho.GetTipoBicho() != TipoBicho.TPB_TRAPOS) {
                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;
                SueltaObjeto(m_pVCuadriculaDuena, m_pObjetoArrastrado);
                bSoltarObjetoEnInventario = false;
            }
        } else if (bFallar) {
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        }

        // Ending the drag releases capture, puts the dragged item back, clears the drag fields and
        // returns to NEUTRO.
        if (!bSoltarObjetoEnInventario) {
            m_pVCuadriculaDuena.GetGestor().SueltaCapturaRaton(m_pVCuadriculaDuena);
            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            m_pVCuadriculaDuena = null;
            m_pObjetoArrastrado = null;
            m_Estado = CInterfazInventario.TEstado.NEUTRO;
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        }
    }

    /// <summary>
    /// Finds the entry holding this bicho in the grid under the console cursor and selects it
    /// again. Used after a placement, since the bicho's entry and cell may have changed. Leaves the
    /// selection unchanged if the bicho is not found.
    /// </summary>
    private void BuscaObjetoSelConsolaEnCuadriculaSobreLaQueEsta(CBicho pBichoSelConsola) {
        TInfoObjeto pObjetoHallado = null;

        if (pBichoSelConsola != null && m_pVCuadriculaSobreLaQueEstaObjetoSelConsola != null) {
            CLinkedListPtr<TInfoObjeto> pListaObjetos =
                m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GetCuadricula().GetListaObjetos();
            if (pListaObjetos != null) {
                m_TInfoObjeto_Iter.Set(pListaObjetos);
                while (!m_TInfoObjeto_Iter.IsAtEnd && pObjetoHallado == null) {
                    TInfoObjeto pObjetoCandidato = (TInfoObjeto)m_TInfoObjeto_Iter;
                    if (pObjetoCandidato.pBicho == pBichoSelConsola) {
                        pObjetoHallado = pObjetoCandidato;
                    }

                    m_TInfoObjeto_Iter++;
                }

                m_TInfoObjeto_Iter.End();

                if (pObjetoHallado != null) {
                    TVectorI2 Coordenadas = TVectorI2.Zero;
                    Coordenadas.x = pObjetoHallado.coordx;
                    Coordenadas.y = pObjetoHallado.coordy;
                    m_pVCuadriculaDuena.ObjetoSelConsola(pObjetoHallado,
                        m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.CuadriculaAVentana(
                            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola.GridACuadricula(Coordenadas)));
                    m_pObjetoSelConsola = pObjetoHallado;
                }
            }
        }
    }

    /// <summary>
    /// Converts screen pixels to cells for each grid by removing the grid origin plus a 15x18
    /// margin. Adding half a cell before the integer division rounds to the nearest cell. The left
    /// grid is tried first.
    /// </summary>
    private bool CompruebaCursorEstaSobreObjeto(int coordx, int coordy) {
        int x = 0, y = 0;
        bool bEstaEncima = false;

        if (m_pVCuadriculaIzq != null) {
            x = (coordx - 15 - 2 + CCuadriculaInv.TAM_CELDACUAD_PIXELS / 2) / CCuadriculaInv.TAM_CELDACUAD_PIXELS;
            y = (coordy - 18 - 145 + CCuadriculaInv.TAM_CELDACUAD_PIXELS / 2) /
                CCuadriculaInv.TAM_CELDACUAD_PIXELS;
            TInfoObjeto pObjeto = m_pVCuadriculaIzq.GetCuadricula().GetObjetoEnCoordenadasCuadricula(x, y);
            if (pObjeto != null) {
                bEstaEncima = true;
            }
        }

        if (!bEstaEncima && m_pVCuadriculaDcha != null) {
            x = (coordx - 15 - 302 + CCuadriculaInv.TAM_CELDACUAD_PIXELS / 2) /
                CCuadriculaInv.TAM_CELDACUAD_PIXELS;
            y = (coordy - 18 - 145 + CCuadriculaInv.TAM_CELDACUAD_PIXELS / 2) /
                CCuadriculaInv.TAM_CELDACUAD_PIXELS;
            TInfoObjeto pObjeto = m_pVCuadriculaDcha.GetCuadricula().GetObjetoEnCoordenadasCuadricula(x, y);
            if (pObjeto != null) {
                bEstaEncima = true;
            }
        }

        return bEstaEncima;
    }

    /// <summary>
    /// True only for a usable item in the left grid of a controllable owner.
    /// </summary>
    private bool CompruebaObjetoUsableBajoCursor(int coordx, int coordy) {
        TInfoObjeto pObjeto = null;
        CBicho pBichoPropietario = null;

        if (m_pVCuadriculaIzq != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(m_pVCuadriculaIzq
                .GetPropietario().GetToken())) {
            pObjeto = m_pVCuadriculaIzq.GetCuadricula().GetObjetoEnCoordenadasCuadricula(coordx, coordy);
            pBichoPropietario = m_pVCuadriculaIzq.GetCuadricula().GetPropietario();
        }

        return pObjeto != null && pBichoPropietario != null &&
               ObjetoEsUsableDesdeInventario(pObjeto, pBichoPropietario);
    }

    /// <summary>
    /// Medical kits and food cans are usable only while the owner's current life is below its
    /// initial life; every other type is not usable.
    /// </summary>
    private bool ObjetoEsUsableDesdeInventario(TInfoObjeto pObjeto, CBicho pBichoPropietario) {
        bool bEsUsable = false;

        if (pObjeto != null) {
            if (pObjeto.pBicho != null) {
                switch (pObjeto.pBicho.GetTipoBicho()) {
                    case TipoBicho.TPB_BOTIQUIN:
                        bEsUsable = pBichoPropietario.GetVidaInicial() > pBichoPropietario.GetVidaActual();
                        break;
                    case TipoBicho.TPB_LATA_COMIDA: {
                        bEsUsable = pBichoPropietario.GetVidaInicial() > pBichoPropietario.GetVidaActual();
                    }

                        break;
                }
            }
        }

        return bEsUsable;
    }

    /// <summary>
    /// Maps the item type to a use order that targets the item. Types without a use get V_NULO,
    /// which callers read as no order; a non-null object with a null bicho leaves the verb
    /// unchanged.
    /// </summary>
    private void RellenaOrdenUsuarioDesdeInventarioPorObjeto(TOrdenUsuario pOrden, TInfoObjeto pObjeto) {
        if (pObjeto != null) {
            if (pObjeto.pBicho != null) {
                switch (pObjeto.pBicho.GetTipoBicho()) {
                    case TipoBicho.TPB_BOTIQUIN:
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CURATE_DESDE_INVENTARIO;
                        pOrden.u.pBicho = pObjeto.pBicho;
                        break;
                    case TipoBicho.TPB_LATA_COMIDA: {
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COME_DESDE_INVENTARIO;
                        pOrden.u.pBicho = pObjeto.pBicho;
                    }

                        break;
                    default:
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
                        break;
                }
            }
        } else {
            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
        }
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::SueltaObjeto()
    //--------------------------------------------------------------------
    private void SueltaObjeto(CVentanaCuadriculaInv pVCuad, TInfoObjeto pObjeto) {
        Debug.Log($"[ADF] RELEASE OBJECT (SueltaObjeto) --> {pObjeto.coordx} , {pObjeto.coordy}");
        
        if (Globals.g_pGestorAplicacion.UsaInterfazConsolas()) {
            SueltaObjetoSelConsola();
        } else {
            if (PuedoSoltarBicho(pObjeto.pBicho)) {
                CBicho pBichoDueno = pVCuad.GetCuadricula().GetPropietario();

                CSubInterfaz pSubInterfaz =
                    Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBichoDueno);

                TOrdenUsuario Orden = new TOrdenUsuario();
                Orden.RellenaValoresPorDefecto();
                Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO;
                Orden.u.InfoSoltar.pObjeto = pObjeto.pBicho;
                Orden.u.InfoSoltar.pBichoDueno = pBichoDueno;

                if (pSubInterfaz != null) {
                    BloqueaInterfaz(pObjeto.pBicho);

                    pSubInterfaz.MandaOrden(Orden, false);
                }

                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('S', 'O', 'L', 'L'), 0, 0.75f);
            } else {
                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
            }
        }
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::CompruebaSiCabeEnCoordenadas()
    //--------------------------------------------------------------------
    // ppObjetoAQuitar: Si solo estorba un objeto nos lo devuelve y si estorban más de uno de vuelve nullptr
    private bool CompruebaSiCabeEnCoordenadas(CCuadriculaInv pCuadricula, CBicho pBichoArrastado, int iCoordX,
        int iCoordY, bool bRotado, ref TInfoObjeto ppObjetoAQuitar) {
        // Adds one rule to the grid's own fit test: if the single blocking item it reports cannot
        // be moved, the spot does not fit.
        Debug.Log($"[ADF] CompruebaSiCabeEnCoordenadas --> {iCoordX} , {iCoordY}");

        bool bRet = pCuadricula.CompruebaSiCabeEnCoordenadas(pBichoArrastado, iCoordX, iCoordY, bRotado,
            ref ppObjetoAQuitar);

        if (ppObjetoAQuitar != null && !ppObjetoAQuitar.pBicho.EsMovible()) {
            bRet = false;
        }

        return bRet;
    }

    /// <summary>
    /// World-drop test for the owner grid's character. Refused for bando 1 without visibility flag
    /// 8, buried owners, owners outside a sector or inside a habitáculo, items not
    /// EsTransferiblePorUso, and TPB_TRAPOS. Otherwise a position must be found and be valid for
    /// that owner's angle, and the owner must have ally info and not be FL_ESCONDIDO.
    /// </summary>
    private bool PuedoSoltarBicho(CBicho pBicho) {
        bool bPuedoSoltarBicho = true;
        CBicho pBichoPropietario = m_pVCuadriculaDuena.GetCuadricula().GetPropietario();

        if (pBichoPropietario.GetTipoBando() == 1 &&
            !pBichoPropietario.GetFlagsVisibilidad().IsSet(8)) {
            bPuedoSoltarBicho = false;
        } else {
            TInfoAliado pInfoAliadoPropietario = pBichoPropietario.GetInfoAliado();
            if ((pInfoAliadoPropietario != null &&
                 pInfoAliadoPropietario.FlagsGenerales.IsSet(
                     TInfoAliado.FL_ENTERRADO)) //0x080000
                || pBichoPropietario.GetSector() == null ||
                pBichoPropietario.GetBichoHabitaculoEnElQueEsta() != null ||
                !pBicho.EsTransferiblePorUso() ||
                pBicho.GetTipoBicho() == TipoBicho.TPB_TRAPOS)
            {
                bPuedoSoltarBicho = false;
            } else {
                TDescriptorPosicion DescriptorPosicion = new TDescriptorPosicion();
                DescriptorPosicion.DP_NULL();
                // The position search and the validity check both use GetTipoSuelta, so a diving
                // owner only ever drops into water.
                if (SoltadorObjetos.CalcPosicionSoltarObjeto(pBichoPropietario, pBicho,
                        ref DescriptorPosicion.Posicion, ref DescriptorPosicion.pSector,
                        GetTipoSuelta(pBicho), null)) {
                    if (pInfoAliadoPropietario != null) {
                        if (!SoltadorObjetos.PosicionSoltarBichoValida(pBichoPropietario, pBicho,
                                DescriptorPosicion.Posicion, DescriptorPosicion.pSector,
                                m_pVCuadriculaDuena.GetCuadricula().GetPropietario().GetAngulo(),
                                GetTipoSuelta(pBicho), null)
                            || pInfoAliadoPropietario.FlagsGenerales.IsSet(
                                TInfoAliado.FL_ESCONDIDO)) //0x0040000
                        {
                            bPuedoSoltarBicho = false;
                        }
                    } else {
                        bPuedoSoltarBicho = false;
                    }
                } else {
                    bPuedoSoltarBicho = false;
                }
            }
        }

        return bPuedoSoltarBicho;
    }

    /// <summary>
    /// A vehicle in a water habitáculo is dropped preferably on a nearby shore, items held by a
    /// diving owner only into water, and everything else onto walkable ground.
    /// </summary>
    public TiposSuelta GetTipoSuelta(CBicho pBicho) {
        TiposSuelta iTipoSuelta;
        if (pBicho.GetHabitaculo() != null &&
            (pBicho.GetHabitaculo().GetnFlags() & CHabitaculo.FLG_AGUA) != 0 &&
            pBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO) {
            // vhc pateras y dumy barco.
            iTipoSuelta = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ORILLA_CERCANA;
        } else if (m_pVCuadriculaDuena.GetCuadricula().GetPropietario()
                   .GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO) {
            iTipoSuelta = TiposSuelta.SUELTA_SOLO_EN_ACUATICO;
        } else {
            iTipoSuelta = TiposSuelta.SUELTA_EN_CAMINABLE;
        }

        return iTipoSuelta;
    }

    /// <summary>
    /// Sends a narcotize-from-inventory order when the two bichos differ and
    /// Misc.EsBichoNarcotizable accepts them, a displayed grid owner can narcotize (the left owner
    /// is preferred), and the character holding pBicho1 can narcotize too. Returns true only when
    /// the order was sent, and blocks input without hiding any item.
    /// </summary>
    private bool NarcotizaEnInventarioSiPuedes(CBicho pBicho1, CBicho pBicho2) {
        bool bNarcotizacionCorrecta = false;
        CBicho pBicho1EnInventarioIzq = null;
        CBicho pBicho1EnInventarioDcha = null;
        CBicho pBicho1EnInventarioAli = null;

        if (pBicho1 != null && pBicho2 != null && pBicho1 != pBicho2 && Misc.EsBichoNarcotizable(pBicho1, pBicho2)) {
            if (m_pVCuadriculaIzq != null) {
                pBicho1EnInventarioIzq = m_pVCuadriculaIzq.GetPropietario();
            }

            if (m_pVCuadriculaDcha != null) {
                pBicho1EnInventarioDcha = m_pVCuadriculaDcha.GetPropietario();
            }

            if (pBicho1EnInventarioIzq != null && pBicho1EnInventarioIzq.GetInfoAliado() != null &&
                pBicho1EnInventarioIzq.GetInfoAliado().FlagsPuedo.IsSet(
                    TInfoAliado.FL_PUEDO_NARCOTIZAR)) //0x100000
            {
                pBicho1EnInventarioAli = pBicho1EnInventarioIzq;
            } else {
                pBicho1EnInventarioAli =
                    (pBicho1EnInventarioDcha != null) && (pBicho1EnInventarioDcha.GetInfoAliado() != null) &&
                    pBicho1EnInventarioDcha.GetInfoAliado().FlagsPuedo.IsSet(
                        TInfoAliado.FL_PUEDO_NARCOTIZAR)
                        ? pBicho1EnInventarioDcha
                        : null;
            }

            if (pBicho1EnInventarioAli != null) {
                CBicho pBicho1EnMundo = pBicho1.GetBichoContenedorEnElQueEsta();
                TInfoAliado pInfoAliadoPropietario1 = pBicho1EnMundo.GetInfoAliado();
                if (pInfoAliadoPropietario1 != null &&
                    pInfoAliadoPropietario1.FlagsPuedo.IsSet(
                        TInfoAliado.FL_PUEDO_NARCOTIZAR)) //0x00100000
                {
                    TOrdenUsuario Orden = new TOrdenUsuario();
                    Orden.RellenaValoresPorDefecto();
                    Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NARCOTIZA_DESDE_INVENTARIO;
                    Orden.u.InfoDobleBicho.pSegundoBicho = pBicho2;
                    Orden.u.InfoDobleBicho.pPrimerBicho = pBicho1;

                    CSubInterfaz pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBicho1EnInventarioAli);

                    if (pSubInterfaz != null) {
                        BloqueaInterfaz(null);

                        pSubInterfaz.MandaOrden(Orden, false);

                        bNarcotizacionCorrecta = true;
                    }
                }
            }
        }

        return bNarcotizacionCorrecta;
    }

    /// <summary>
    /// Makes pObjetoAQuitar the carried item. The old capture and flag are released, the owner grid
    /// switches sides when the new item is not in it, the offset is recentred, and the item is
    /// placed at the mouse (or at its own cell when no event is given) before the mouse is captured
    /// again. With console input the console selection follows the new item.
    /// </summary>
    private void IntercambiaObjetoActualPor(TInfoObjeto pObjetoAQuitar, TEvInput pEvInput = null) {
        m_pVCuadriculaDuena.GetGestor().SueltaCapturaRaton(m_pVCuadriculaDuena);
        m_pObjetoArrastrado.bSiendoArrastrado = false;

        Debug.Log("[ADF] bSiendoArrastrado --> FALSE");

        m_pObjetoArrastrado = pObjetoAQuitar;
        // GetObjetoConBicho shows whether the item lives in the current owner grid. If not, that
        // grid's dragged item is put back before switching.
        if (m_pVCuadriculaDuena.GetCuadricula().GetObjetoConBicho(pObjetoAQuitar.pBicho) != pObjetoAQuitar) {
            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            if (m_pVCuadriculaDuena == m_pVCuadriculaDcha) {
                m_pVCuadriculaDuena = m_pVCuadriculaIzq;
            } else {
                m_pVCuadriculaDuena = m_pVCuadriculaDcha;
            }
        }

        m_pObjetoArrastrado.bSiendoArrastrado = true;

        Debug.Log("[ADF] bSiendoArrastrado --> TRUE");

        m_OffsetObjetoArr.x = pObjetoAQuitar.pBicho.GetInfoBichoEnCuadricula().iDimCX * 50 >> 1;
        m_OffsetObjetoArr.y = pObjetoAQuitar.pBicho.GetInfoBichoEnCuadricula().iDimCY * 50 >> 1;

        if (pEvInput != null) {
            m_PosObjetoArrastrado.x = pEvInput.Mouse.x - m_OffsetObjetoArr.x;
            m_PosObjetoArrastrado.y = pEvInput.Mouse.y - m_OffsetObjetoArr.y;
        } else {
            m_pVCuadriculaDuena.GetPosPantallaObjeto(ref m_PosObjetoArrastrado, m_pObjetoArrastrado);
        }

        m_pVCuadriculaDuena.ObjetoArrastrandose(pObjetoAQuitar, m_PosObjetoArrastrado, m_OffsetObjetoArr);
        ActualizaCoordenadasDeObjetoArrastrandose();
        m_pVCuadriculaDuena.GetGestor().SetCapturaRaton(m_pVCuadriculaDuena);

        if (Globals.g_pGestorAplicacion.UsaInterfazConsolas()) {
            m_CoordsObjetoSelConsolaEnDesplazamiento =
                new TVectorI2(m_pObjetoArrastrado.coordx, m_pObjetoArrastrado.coordy);
            m_pVCuadriculaDuena.ObjetoSelConsola(pObjetoAQuitar,
                m_pVCuadriculaDuena.CuadriculaAVentana(m_CoordsObjetoSelConsolaEnDesplazamiento));
            m_pObjetoSelConsola = m_pObjetoArrastrado;
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDuena;
        }
    }

    /// <summary>
    /// Builds the placement order. A distinct receiver makes it a transfer (V_PASA_OBJETO with
    /// InfoIntercambiar). Otherwise InfoColocar is filled, with V_PASA_OBJETO when the receiver
    /// equals the owner and V_COLOCA_OBJETO when there is none. A pending DUPLICAR or CREACARGADOR
    /// replaces the transfer verb and is used up even when no transfer happens.
    /// </summary>
    private void PonObjetoEnInventario(CSubInterfaz pSubInterfaz, CBicho pObjeto, int Coorcuadx, int Coorcuady,
        bool bRotado, CBicho pBichoDueno, CBicho pBichoQueRecibe = null) {
        if (pBichoDueno != null && pSubInterfaz != null) {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();

            if (m_ModificadorEspecial == CInterfazInventario.TModEspecial.MODESP_DUPLICAR) {
                Debug.Log($"[ADF] PonObjetoEnInventario MODESP_DUPLICAR --> {Coorcuadx} , {Coorcuady}");
                if (pBichoQueRecibe != null && pBichoQueRecibe != pBichoDueno) {
                    Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DUPLICA_Y_PASA;
                    Orden.u.InfoIntercambiar.pObjeto = pObjeto;
                    Orden.u.InfoIntercambiar.x = Coorcuadx;
                    Orden.u.InfoIntercambiar.y = Coorcuady;
                    Orden.u.InfoIntercambiar.bRotado = bRotado;
                    Orden.u.InfoIntercambiar.pBichoDueno = pBichoDueno;
                    Orden.u.InfoIntercambiar.pBichoQueRecibe = pBichoQueRecibe;
                }

                m_ModificadorEspecial = CInterfazInventario.TModEspecial.MODESP_NINGUNO;
            } else if (m_ModificadorEspecial == CInterfazInventario.TModEspecial.MODESP_CREACARGADOR) {
                Debug.Log($"[ADF] PonObjetoEnInventario MODESP_CREACARGADOR --> {Coorcuadx} , {Coorcuady}");
                if (pBichoQueRecibe != null && pBichoQueRecibe != pBichoDueno) {
                    CBicho pBichoABorrar = pBichoDueno.GetBichoEnInventarioFusionableConBicho(pObjeto);
                    Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR_Y_PASA;
                    // For CREACARGADOR the order carries the owner's fusable item, not pObjeto.
                    Orden.u.InfoIntercambiar.pObjeto = pBichoABorrar;
                    Orden.u.InfoIntercambiar.x = Coorcuadx;
                    Orden.u.InfoIntercambiar.y = Coorcuady;
                    Orden.u.InfoIntercambiar.bRotado = bRotado;
                    Orden.u.InfoIntercambiar.pBichoDueno = pBichoDueno;
                    Orden.u.InfoIntercambiar.pBichoQueRecibe = pBichoQueRecibe;
                }

                // The local-only cargador is discarded once the create-cargador transfer has been
                // requested.
                PriEliminaCargadorSoloLocal();
                m_ModificadorEspecial = CInterfazInventario.TModEspecial.MODESP_NINGUNO;
            } else {
                Debug.Log($"[ADF] PonObjetoEnInventario --> {Coorcuadx} , {Coorcuady}");
                if (pBichoQueRecibe != null && pBichoQueRecibe != pBichoDueno) {
                    Orden.m_Verbo = pBichoQueRecibe != null
                        ? TOrdenUsuario.Verbo.Val.V_PASA_OBJETO
                        : TOrdenUsuario.Verbo.Val.V_COLOCA_OBJETO;
                    Orden.u.InfoIntercambiar.pObjeto = pObjeto;
                    Orden.u.InfoIntercambiar.x = Coorcuadx;
                    Orden.u.InfoIntercambiar.y = Coorcuady;
                    Orden.u.InfoIntercambiar.bRotado = bRotado;
                    Orden.u.InfoIntercambiar.pBichoDueno = pBichoDueno;
                    Orden.u.InfoIntercambiar.pBichoQueRecibe = pBichoQueRecibe;
                } else {
                    Orden.m_Verbo = pBichoQueRecibe != null
                        ? TOrdenUsuario.Verbo.Val.V_PASA_OBJETO
                        : TOrdenUsuario.Verbo.Val.V_COLOCA_OBJETO;
                    Orden.u.InfoColocar.pObjeto = pObjeto;
                    Orden.u.InfoColocar.x = Coorcuadx;
                    Orden.u.InfoColocar.y = Coorcuady;
                    Orden.u.InfoColocar.bRotado = bRotado;
                    Orden.u.InfoColocar.pBichoDueno = pBichoDueno;
                }
            }

            // Only a real verb is sent, and sending blocks input with pObjeto hidden in both
            // grids. Nothing is sent without an owner and a sub-interface.
            if (Orden.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO) {
                BloqueaInterfaz(pObjeto);
                pSubInterfaz.MandaOrden(Orden, false);
            }
        }
    }

    /// <summary>
    /// True if any cell the dragged item would cover at the hovered cell holds another item. Uses
    /// the right grid whenever the left one is not hovered.
    /// </summary>
    private bool HayAlgunObjetoDebajoDelObjetoArrastrado() {
        TInfoBichoEnCuadricula pInfo = m_pObjetoArrastrado.pBicho.GetInfoBichoEnCuadricula();

        int iX, iY;
        iX = iY = 0;

        int i, j;

        bool bHayAlgo = false;
        CCuadriculaInv pCuadriculaEncontrada = null;

        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY)) {
            pCuadriculaEncontrada = m_pVCuadriculaIzq.GetCuadricula();
        } else {
            CompruebaEstaEnCuadricula(m_pVCuadriculaDcha, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY);
            pCuadriculaEncontrada = m_pVCuadriculaDcha.GetCuadricula();
        }

        for (i = 0; i < pInfo.iDimCX && !bHayAlgo; ++i) {
            for (j = 0; j < pInfo.iDimCY && !bHayAlgo; ++j) {
                TInfoObjeto info = pCuadriculaEncontrada.GetObjetoEnCoordenadasCuadricula(iX + i, iY + j);
                bHayAlgo = info != null && info != m_pObjetoArrastrado;
            }
        }

        return bHayAlgo;
    }

    /// <summary>
    /// Requests a duplicate of the item through the left owner's sub-interface and blocks input
    /// until the interface is unblocked.
    /// </summary>
    private void DuplicaSiPuedes(TInfoObjeto pObjeto) {
        if (pObjeto != null) {
            if (pObjeto.pBicho != null) {
                TOrdenUsuario Orden = new TOrdenUsuario();
                Orden.RellenaValoresPorDefecto();
                Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DUPLICA_EL_OBJETO;
                Orden.u.InfoObjeto.pInfoObjeto = pObjeto;

                if (m_pVCuadriculaIzq != null) {
                    CSubInterfaz pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz()
                            .BuscaSubInterfazPorBicho(m_pVCuadriculaIzq.GetPropietario());

                    if (pSubInterfaz != null) {
                        BloqueaInterfaz(null);

                        pSubInterfaz.MandaOrden(Orden, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requests a cargador made from the item at its cell, through the left owner's sub-interface,
    /// and blocks input.
    /// </summary>
    public void SacaCargadorSiPuedes(TInfoObjeto pObjeto, int coordx, int coordy) {
        if (pObjeto != null) {
            if (pObjeto.pBicho != null) {
                TOrdenUsuario Orden = new TOrdenUsuario();
                Orden.RellenaValoresPorDefecto();
                Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR;
                Orden.u.InfoObjeto.pInfoObjeto = pObjeto;
                Orden.u.InfoObjeto.iCoordCuadX = coordx;
                Orden.u.InfoObjeto.iCoordCuadY = coordy;

                if (m_pVCuadriculaIzq != null) {
                    CSubInterfaz pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz()
                            .BuscaSubInterfazPorBicho(m_pVCuadriculaIzq.GetPropietario());

                    if (pSubInterfaz != null) {
                        BloqueaInterfaz(null);

                        pSubInterfaz.MandaOrden(Orden, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks in the inventory of the container holding the item for another item it can fuse with
    /// and returns that item's grid entry. Null when there is no container or no partner.
    /// </summary>
    private TInfoObjeto BuscaObjetoFusionableCon(TInfoObjeto pObjeto) {
        TInfoObjeto pObjetoRetorno = null;

        if (pObjeto != null) {
            if (pObjeto.pBicho != null) {
                if (pObjeto.pBicho.GetBichoContenedorEnElQueEsta() != null) {
                    CBicho pBichoContenedor = pObjeto.pBicho.GetBichoContenedorEnElQueEsta();
                    CBicho pBichoCargador = pBichoContenedor.GetBichoEnInventarioFusionableConBicho(pObjeto.pBicho);

                    if (pBichoCargador != null) {
                        pObjetoRetorno = pBichoContenedor.GetCuadricula().GetObjetoConBicho(pBichoCargador);
                    }
                }
            }
        }

        return pObjetoRetorno;
    }

    /// <summary>
    /// Asks the active sub-interface to rotate the uniform, blocking input while the order is
    /// pending.
    /// </summary>
    private void GestionarClickDerechoSobreUniforme(TInfoObjeto pObjeto, CCuadriculaInv pCuadricula) {
        TOrdenUsuario pOrden = new TOrdenUsuario();
        CSubInterfaz pSubInterfaz;

        pOrden.RellenaValoresPorDefecto();

        pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        if (pSubInterfaz != null) {
            BloqueaInterfaz(null);

            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ROTA_UNIFORME;
            pOrden.u.pBicho = pObjeto.pBicho;
            pSubInterfaz.MandaOrden(pOrden, false);
        }
    }

    /// <summary>
    /// Blocks grid clicks, button clicks and ESC until DesbloqueaInterfaz. When a bicho is given,
    /// both grids stop drawing it in the meantime.
    /// </summary>
    private void BloqueaInterfaz(CBicho pBichoNoDibujar = null) {
        if (pBichoNoDibujar != null) {
            if (m_pVCuadriculaIzq != null)
                m_pVCuadriculaIzq.SetNoDibujar(pBichoNoDibujar);
            if (m_pVCuadriculaDcha != null)
                m_pVCuadriculaDcha.SetNoDibujar(pBichoNoDibujar);
        }

        m_bBloqueado = true;
    }

    /// <summary>
    /// Resets every field to its empty state without touching any window; Init calls it before
    /// building anything.
    /// </summary>
    private void BorraVars() {
        m_Estado = CInterfazInventario.TEstado.NEUTRO;
        m_Modo = CInterfazInventario.TModo.MODO_NULO;
        m_pBotonExaminar = null;
        m_pBotonIntercambiar = null;
        m_pBotonActivo = null;
        m_pBotonSalir = null;
        m_pBotonUsar = null;
        m_pVCuadriculaIzq = null;
        m_pVCuadriculaDcha = null;
        m_pCaraDcha = null;
        m_pObjetoArrastrado = null;
        m_pVCuadriculaDuena = null;
        m_pObjetoSelConsola = null;
        m_PosObjetoSelConsola = TVectorI2.Zero;
        m_CoordsObjetoSelConsolaEnDesplazamiento = TVectorI2.Zero;
        m_OffsetObjetoArr = TVectorI2.Zero;
        m_CursorSel = CursorGrafico.Val.DEFECTO;
        m_bBloqueado = false;
        m_bRecienDesbloqueado = false;
        m_ModificadorEspecial = CInterfazInventario.TModEspecial.MODESP_NINGUNO;
        m_pCargadorSoloLocal = null;
        m_pFXChichinabo = null;
        m_PosChichinabo.x = 0;
        m_PosChichinabo.y = 0;
        m_pBitmapChichinabo = null;
        m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = null;
        m_PosObjetoArrastrado = TVectorI2.Zero;
    }

    /// <summary>
    /// Drops the references of buttons that never joined a window manager and empties the face
    /// list, relying on BorraAct to advance.
    /// </summary>
    private void LiberaVars() {
        if (m_pBotonExaminar != null && m_pBotonExaminar.GetGestor() == null) {
            m_pBotonExaminar = null;
        }

        if (m_pBotonIntercambiar != null && m_pBotonIntercambiar.GetGestor() == null) {
            m_pBotonIntercambiar = null;
        }

        if (m_pBotonSalir != null && m_pBotonSalir.GetGestor() == null) {
            m_pBotonSalir = null;
        }

        if (m_pBotonUsar != null && m_pBotonUsar.GetGestor() == null) {
            m_pBotonUsar = null;
        }

        m_pFXChichinabo = null;

        m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
        while (!m_CVentanaCaraInventario_Iter.IsAtEnd) {
            CVentanaCaraInventario pVentanaCara = (CVentanaCaraInventario)m_CVentanaCaraInventario_Iter;

            m_CVentanaCaraInventario_Iter.BorraAct();
            if (pVentanaCara != null && pVentanaCara.GetGestor() == null) {
                pVentanaCara = null;
            }
        }

        m_CVentanaCaraInventario_Iter.End();
    }

    /// <summary>
    /// A second character is reachable when EstanCerca holds and either one of the listed cursor
    /// flags is set or it is a dead bando-0 character.
    /// </summary>
    private bool EsValidoBicho(CBicho Bicho1, CBicho Bicho2) {
        bool bEstan_cerca = EstanCerca(Bicho1, Bicho2);
        bool bNoVoy =
            Bicho2.GetFlagsCursor().IsSet(1u) ||
            Bicho2.GetFlagsCursor().IsSet(64u) ||
            Bicho2.GetFlagsCursor().IsSet(128u) ||
            Bicho2.GetFlagsCursor().IsSet(31u) ||
            (Bicho2.GetTipoBando() == 0 && Bicho2.EstaMuerto());

        return bEstan_cerca && bNoVoy;
    }

    /// <summary>
    /// Removes the faces when the right owner is out of reach of the left owner, using the same two
    /// tests as Run.
    /// </summary>
    void TratarCasoExaminarCadaver() {
        CBicho pPropietario = m_pVCuadriculaIzq.GetPropietario();
        CBicho pPropietarioOtro = m_pVCuadriculaDcha.GetPropietario();


        if (pPropietario != null && pPropietarioOtro != null) {
            if (pPropietario.GetSector() != null && pPropietarioOtro.GetSector() != null) {
                if (!EsValidoBicho(pPropietario, pPropietarioOtro)) {
                    DesactivarCaras();
                }
            } else if (!Globals.g_pJuego.GetSupraInterfaz().BichosEnMismoHabitaculo(pPropietario,
                           pPropietarioOtro)) {
                DesactivarCaras();
            }
        }
    }

    /// <summary>
    /// Detaches and drops every face window, ends the list and clears the right-face highlight.
    /// </summary>
    private void DesactivarCaras() {
        V_CVentana pRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();

        m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
        while (!m_CVentanaCaraInventario_Iter.IsAtEnd) {
            CVentanaCaraInventario pCara = (CVentanaCaraInventario)m_CVentanaCaraInventario_Iter;
            pCara.Activa(false);
            pRaiz.SacaHija(pCara);
            m_CVentanaCaraInventario_Iter.BorraAct();
            pCara = null;
        }

        m_CVentanaCaraInventario_Iter.End();
        m_ListaCaras.End();

        m_pCaraDcha = null;
    }

    /// <summary>
    /// Close means Dist2Bichos below 5000 and, when both are in underwater sectors and pBicho2 is
    /// not in a habitáculo, a TraceLineMove3D between them that returns true. In every other case
    /// no obstacle test is made.
    /// </summary>
    private bool EstanCerca(CBicho pBicho1, CBicho pBicho2) {
        bool bDistanciaACorta = false;
        bool bHayObstaculos = false;

        if (Misc.Dist2Bichos(pBicho1, pBicho2) < MAX_DISTANCIA_INTERCAMBIO2) {
            bDistanciaACorta = true;
        }

        if (pBicho2.GetBichoHabitaculoEnElQueEsta() == null) {
            if (pBicho1.GetSector().EsTerrenoSubmarino() && pBicho2.GetSector().EsTerrenoSubmarino()) {
                TSector pSector = null;
                TVector3 PosicionColision = TVector3.Zero;
                bHayObstaculos = !pBicho1.GetSector().GetMapa()
                    .TraceLineMove3D(pBicho1.GetPos(), pBicho2.GetPos(), pBicho1.GetSector(), ref pSector,
                        ref PosicionColision);
            } else {
                bHayObstaculos = false;
            }
        } else {
            CBicho pHabitaculo = pBicho2.GetBichoHabitaculoEnElQueEsta();
            bHayObstaculos = false;
        }

        return bDistanciaACorta && !bHayObstaculos;
    }

    /// <summary>
    /// Returns true when a special item used up the click. Only TPB_CHICHINABO does, so such items
    /// are never dragged.
    /// </summary>
    private bool GestionaPrimerClickEnObjetoInventario(TInfoObjeto pObjeto) {
        bool bObjetoGestionado = false;

        TipoBicho iTipoBicho = pObjeto.pBicho.GetTipoBicho();

        switch (iTipoBicho) {
            case TipoBicho.TPB_CHICHINABO: {
                GestionaCogerChichinabo(pObjeto);
                bObjetoGestionado = true;
            }
                break;
            default:
                break;
        }

        return bObjetoGestionado;
    }

    /// <summary>
    /// Prepares the effect and its bitmap, and works out their screen position from the right grid
    /// (zero when there is no right grid). Then sends V_COGE_CHICHINABO_DE_INVENTARIO through the
    /// active sub-interface.
    /// </summary>
    private void GestionaCogerChichinabo(TInfoObjeto pObjeto) {
        TOrdenUsuario pOrden = new TOrdenUsuario();
        CBicho pBicho = pObjeto.pBicho;
        CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        pOrden.RellenaValoresPorDefecto();

        if (m_pFXChichinabo == null) {
            m_pFXChichinabo = new CFXChichinabo();
        }

        if (m_pFXChichinabo != null) {
            m_pFXChichinabo.Init();

            String pszChichinaboToken = "";

            pBicho.GetGfxEnCuad(ref pszChichinaboToken, CBicho.CUAD_ID_LIBRERIA);

            m_pBitmapChichinabo =
                Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName(pszChichinaboToken);

            m_pFXChichinabo.Reset();
            TVectorI2 PosVentanaAuxChichinabo;
            PosVentanaAuxChichinabo = new TVectorI2();
            TVectorI2 CoordsCuadriculaObjetoEncontrado;
            CoordsCuadriculaObjetoEncontrado = new TVectorI2();
            TVectorI2 coordsObjetoEncontrado;
            coordsObjetoEncontrado = new TVectorI2();
            coordsObjetoEncontrado.x = pObjeto.coordx;
            coordsObjetoEncontrado.y = pObjeto.coordy;
            CoordsCuadriculaObjetoEncontrado = m_pVCuadriculaDcha != null
                ? m_pVCuadriculaDcha.GridACuadricula(coordsObjetoEncontrado)
                : TVectorI2.Zero;
            PosVentanaAuxChichinabo = m_pVCuadriculaDcha != null
                ? m_pVCuadriculaDcha.CuadriculaAVentana(CoordsCuadriculaObjetoEncontrado)
                : TVectorI2.Zero;

            m_PosChichinabo = m_pVCuadriculaDcha != null
                ? m_pVCuadriculaDcha.VentanaAPantalla(PosVentanaAuxChichinabo)
                : TVectorI2.Zero;
        }

        if (pSubInterfaz != null) {
            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COGE_CHICHINABO_DE_INVENTARIO;
            pOrden.u.pBicho = pBicho;
            pSubInterfaz.MandaOrden(pOrden, false);
        }
    }

    private void DrawDocsColditz(CRenderContext prc, CBicho pDocsColditz, TVectorI2 Pos) {
    }

    /// <summary>
    /// For every face of an allied character, sets the facial aspect of that ally's face sequence
    /// from the character's state.
    /// </summary>
    private void PonerAspectoCaras() {
        m_CVentanaCaraInventario_Iter.Set(m_ListaCaras);
        while (!m_CVentanaCaraInventario_Iter.IsAtEnd) {
            CBicho pBicho = ((CVentanaCaraInventario)m_CVentanaCaraInventario_Iter).GetPropietario();
            if (pBicho.EsAliado()) {
                IdAliado.Val IdAli = IdAliado.GetIdAliadoPorBicho(pBicho);
                int IdTablaAnimsCara =
                    TablaAnimsCarasInterfaz.GetSecuenciaCaraAliado(IdAli);
                if (pBicho.EstaMuertoOMuriendo() && Dificultad.GetNivelDificultadActual() != 0) {
                    IdAliado.GetIdAliadoPorBicho(pBicho);
                }

                Globals.g_pJuego.GetGestorGeneralSecuencias3DCaras().Set_AspectoSecuencia(
                    (uint)TablaAnimsCarasInterfaz.GetSecuenciaCaraAliado(IdAli),
                    Misc.GetAspectoFacialPorBicho(pBicho));
            }


            m_CVentanaCaraInventario_Iter++;
        }

        m_CVentanaCaraInventario_Iter.End();
    }

    /// <summary>
    /// Takes the local-only cargador out of its container without putting it in the world,
    /// sentences it and forgets it; calling it again does nothing.
    /// </summary>
    private void PriEliminaCargadorSoloLocal() {
        if (m_pCargadorSoloLocal != null) {
            m_pCargadorSoloLocal.GetBichoContenedorEnElQueEsta().SacaDeInventarioSinInsertarEnMundo(m_pCargadorSoloLocal);
            Globals.g_pMundo.SentenciaBicho(m_pCargadorSoloLocal);
            m_pCargadorSoloLocal = null;
        }
    }

    /// <summary>
    /// Picks a key: VEHICULO for a character in a transferable habitáculo, the character's own
    /// token for allies, WHISKY when the dog flag is set, and ALEMAN for other non-allies. Returns
    /// the szTokenAbi of the first entry matching case-insensitively, or null when none matches.
    /// </summary>
    private static string GetNombreAbiPorBicho(CBicho pBicho) {
        String pszNombreAbi;
        pszNombreAbi = "";

        CHabitaculo pHabitaculo = pBicho.GetHabitaculo();
        if (pHabitaculo != null) {
            if ((pHabitaculo.GetnFlags() & CHabitaculo.FLG_TRANSLADABLE) != 0) {
                pszNombreAbi = "VEHICULO";
            }
        } else {
            if (pBicho.GetTipoBando() == 0 ||
                pBicho.GetFlagsVisibilidad().IsSet(
                    (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO) ||
                pBicho.GetFlagsVisibilidad().IsSet(
                    (int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA)) {
                pszNombreAbi = pBicho.GetToken();
            } else {
                if (pBicho.GetFlagsVisibilidad().IsSet(
                        (int)CBicho.TFlagsVisibilidad.FL_VIS_PERRO)) {
                    pszNombreAbi = "WHISKY";
                } else {
                    pszNombreAbi = "ALEMAN";
                }
            }
        }

        string pszAbiCara = null;

        // The loop stops at the first match, so with duplicate keys the earlier entry wins.
        for (int i = 0; i < s_pzTablaAbis.Length && pszAbiCara == null; ++i) {
            if (Base.EqualStringNoCase(pszNombreAbi, s_pzTablaAbis[i].szTokenComando)) {
                pszAbiCara = s_pzTablaAbis[i].szTokenAbi;
            }
        }

        return pszAbiCara;
    }

    /// <summary>
    /// Accepts every character.
    /// </summary>
    private bool EsValidoBichoParaMultiplayer(CBicho pBicho) {
        bool bValido = true;

        return bValido;
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::DesenganchaObjetoSelConsola_ModoInventarioAliado()
    //--------------------------------------------------------------------
    private bool DesenganchaObjetoSelConsola_ModoInventarioAliado() {
        // Console version of the single-inventory mouse drop, with the same decisions. When the
        // hook ends, the placed item is found again by its bicho and the drag position moves to
        // its cell. When the item stays hooked (failure or swap), the carried position is moved
        // back to the selected item's stored cell.
        int iX = 0,
            iY = 0;
        bool bSoltarObjetoEnInventario = true;

        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY)) {
            m_pVCuadriculaIzq.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
        }

        bool bFusionar, bInsertar, bFallar, bSoltar;
        bFusionar = bInsertar = bFallar = bSoltar = false;
        CalculaFusionarInsertarFallarSoltar(ref bFusionar, ref bInsertar, ref bFallar, ref bSoltar);
        bool bRotado = false;

        CBicho pBicho = m_pVCuadriculaDuena.GetCuadricula().GetPropietario();
        TInfoObjeto pObjetoDebajoDelObjetoArrastradoSiSoloHayUno = GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno();
        if (bFusionar) {
            CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY);

            Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
            m_pObjetoArrastrado.bSiendoArrastrado = false;

            CSubInterfaz pSubInterfaz;

            pSubInterfaz =
                Globals.g_pJuego.GetSupraInterfaz()
                    .BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

            PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado, pBicho, null);

            bSoltarObjetoEnInventario = false;
        } else if (bInsertar) {
            if (pObjetoDebajoDelObjetoArrastradoSiSoloHayUno != null) {
                bool bEsNarcoDeUnaPastilla = false;
                if (m_pObjetoArrastrado.pBicho.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS) {
                    TInfoNarcoticos pInfoNarcoticoArrastrado =
                        (TInfoNarcoticos)m_pObjetoArrastrado.pBicho.GetInfoEspecial();
                    if (pInfoNarcoticoArrastrado.iNumPastillas == 1)
                        bEsNarcoDeUnaPastilla = true;
                }

                if (!NarcotizaEnInventarioSiPuedes(m_pObjetoArrastrado.pBicho,
                        pObjetoDebajoDelObjetoArrastradoSiSoloHayUno.pBicho)) {
                    CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                        ref iX, ref iY);
                    TInfoObjeto pInfoObjetoAQuitar = null;
                    if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                            m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                        CSubInterfaz pSubInterfaz =
                            Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                                .GetPropietario());
                        if (pSubInterfaz != null) {
                            CBicho pBichoAux = m_pObjetoArrastrado.pBicho;
                            IntercambiaObjetoActualPor(pObjetoDebajoDelObjetoArrastradoSiSoloHayUno);

                            PonObjetoEnInventario(pSubInterfaz, pBichoAux, iX, iY, bRotado, pBicho);

                            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);

                            // A swap keeps the hook, now on the item that was underneath.
                            m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO_CONSOLA;
                        }
                    }
                }
                else if (bEsNarcoDeUnaPastilla) {
                    Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                    m_pObjetoArrastrado.bSiendoArrastrado = false;
                    SueltaObjeto(m_pVCuadriculaDuena, m_pObjetoArrastrado);
                    bSoltarObjetoEnInventario = false;
                }
            } else {
                CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                    ref iX, ref iY);
                TInfoObjeto pInfoObjetoAQuitar = null;

                if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                        m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar)) {
                    Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                    m_pObjetoArrastrado.bSiendoArrastrado = false;

                    CSubInterfaz pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                            .GetPropietario());

                    if (pSubInterfaz != null) {
                        PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                            pBicho);
                        bSoltarObjetoEnInventario = false;
                    }
                }
            }
        } else if (bSoltar) {
            if (m_pVCuadriculaDuena.GetPropietario().GetSector() != null &&
                m_pObjetoArrastrado.pBicho.GetTipoBicho() != TipoBicho.TPB_TRAPOS) {
                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;
                SueltaObjeto(m_pVCuadriculaDuena, m_pObjetoArrastrado);
                bSoltarObjetoEnInventario = false;
            }
        } else if (bFallar) {
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        }

        if (!bSoltarObjetoEnInventario) {
            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            m_pVCuadriculaDuena.ObjetoAjenoSobreCuadricula(null, TVectorI2.Zero);
            m_pVCuadriculaDuena.ObjetoSelConsola(null, TVectorI2.Zero);
            // The placed item's entry may have changed, so it is looked up again by bicho before
            // its cell is read.
            BuscaObjetoSelConsolaEnCuadriculaSobreLaQueEsta(m_pObjetoSelConsola.pBicho);
            TVectorI2 Coordenadas = TVectorI2.Zero;
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;
            m_PosObjetoArrastrado =
                m_pVCuadriculaDuena.VentanaAPantalla(
                    m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));

            m_Estado = CInterfazInventario.TEstado.NEUTRO;
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        } else {
            TVectorI2 Coordenadas = TVectorI2.Zero;
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;
            m_PosObjetoArrastrado =
                m_pVCuadriculaDuena.VentanaAPantalla(
                    m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            m_PosObjetoSelConsola = m_PosObjetoArrastrado;
            ActualizaCoordenadasObjetoSelConsola(0, 0);
        }

        return !bSoltarObjetoEnInventario;
    }

    //--------------------------------------------------------------------
    //  CInterfazInventario::DesenganchaObjetoSelConsola_ModoIntercambio()
    //--------------------------------------------------------------------
    private bool DesenganchaObjetoSelConsola_ModoIntercambio() {
        // Console exchange drop. It first records which grid the item is over, then decides like
        // the mouse exchange handler. On success the console cursor stays on that grid and
        // reselects pBichoSelecConsola.
        int iX = 0,
            iY = 0;
        bool bSoltarObjetoEnInventario = true;

        CVentanaCuadriculaInv pVCuadriculaContraria = m_pVCuadriculaIzq;
        if (m_pVCuadriculaDuena == m_pVCuadriculaIzq) {
            pVCuadriculaContraria = m_pVCuadriculaDcha;
        }

        CBicho pBichoSelecConsola = m_pObjetoSelConsola.pBicho;
        if (CompruebaEstaEnCuadricula(m_pVCuadriculaIzq, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                ref iY)) {
            m_pVCuadriculaIzq.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
            CCuadriculaInv pCuadricula = m_pVCuadriculaIzq.GetCuadricula();
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaIzq;
        } else if (m_pVCuadriculaDcha != null && CompruebaEstaEnCuadricula(m_pVCuadriculaDcha,
                       m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX, ref iY)) {
            m_pVCuadriculaDcha.ObjetoAjenoSobreCuadricula(null, m_PosObjetoArrastrado);
            CCuadriculaInv pCuadricula = m_pVCuadriculaDcha.GetCuadricula();
            m_pVCuadriculaSobreLaQueEstaObjetoSelConsola = m_pVCuadriculaDcha;
        }

        bool bFusionar, bInsertar, bFallar, bSoltar;
        bFusionar = bInsertar = bFallar = bSoltar = false;
        CalculaFusionarInsertarFallarSoltar(ref bFusionar, ref bInsertar, ref bFallar, ref bSoltar);
        bool bRotado = false;

        CBicho pBicho = m_pVCuadriculaDuena.GetCuadricula().GetPropietario();
        TInfoObjeto pObjetoDebajoDelObjetoArrastradoSiSoloHayUno = GetObjetoDebajoDelObjetoArrastradoSiSoloHayUno();
        if (bFusionar) {
            if (CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y, ref iX,
                    ref iY)) {
                // After a fusion, the item kept selected is the partner in the target inventory
                // that the dragged one merged into.
                pBichoSelecConsola =
                    pVCuadriculaContraria.GetPropietario()
                        .GetBichoEnInventarioFusionableConBicho(m_pObjetoArrastrado.pBicho);
                CCuadriculaInv pCuadriculaHaciaLaQueFusionamos = null;

                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;

                if (pVCuadriculaContraria != null) {
                    pCuadriculaHaciaLaQueFusionamos = pVCuadriculaContraria.GetCuadricula();
                }

                CSubInterfaz pSubInterfaz =
                    Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                if (pSubInterfaz == null)
                    pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                        .BuscaSubInterfazPorBicho(pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado, pBicho,
                    pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                bSoltarObjetoEnInventario = false;
            } else {
                pBichoSelecConsola =
                    m_pVCuadriculaDuena.GetPropietario()
                        .GetBichoEnInventarioFusionableConBicho(m_pObjetoArrastrado.pBicho);
                CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                    ref iX, ref iY);

                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;

                CSubInterfaz pSubInterfaz =
                    Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                if (pSubInterfaz == null)
                    pSubInterfaz =
                        Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pVCuadriculaContraria.GetPropietario());

                PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                    pBicho, null);
                bSoltarObjetoEnInventario = false;
            }
        } else if (bInsertar) {
            CCuadriculaInv pCuadriculaHaciaLaQueFusionamos = null;

            if (pObjetoDebajoDelObjetoArrastradoSiSoloHayUno != null) {
                bool bEsNarcoDeUnaPastilla = false;
                if (m_pObjetoArrastrado.pBicho.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS) {
                    TInfoNarcoticos pInfoNarcoticoArrastrado =
                        (TInfoNarcoticos)m_pObjetoArrastrado.pBicho.GetInfoEspecial();
                    if (pInfoNarcoticoArrastrado.iNumPastillas == 1)
                        bEsNarcoDeUnaPastilla = true;
                }

                if (!NarcotizaEnInventarioSiPuedes(m_pObjetoArrastrado.pBicho,
                        pObjetoDebajoDelObjetoArrastradoSiSoloHayUno.pBicho)) {
                    if (CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                            ref iX, ref iY)) {
                        TInfoObjeto pInfoObjetoAQuitar2 = null;
                        if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                                m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar2)) {
                            CSubInterfaz pSubInterfaz =
                                Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                                    .GetPropietario());
                            if (pSubInterfaz == null)
                                pSubInterfaz =
                                    Globals.g_pJuego.GetSupraInterfaz()
                                        .BuscaSubInterfazPorBicho(pVCuadriculaContraria.GetPropietario());

                            if (pSubInterfaz != null) {
                                CBicho pBichoAux = m_pObjetoArrastrado.pBicho;
                                IntercambiaObjetoActualPor(pObjetoDebajoDelObjetoArrastradoSiSoloHayUno);

                                PonObjetoEnInventario(pSubInterfaz, pBichoAux, iX, iY, bRotado, pBicho,
                                    null);

                                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);

                                m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO_CONSOLA;
                            }
                        }
                    } else {
                        TInfoObjeto pInfoObjetoAQuitar2 = null;
                        CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x,
                            m_PosObjetoArrastrado.y, ref iX, ref iY);
                        if (CompruebaSiCabeEnCoordenadas(pVCuadriculaContraria.GetCuadricula(),
                                m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar2)) {
                            if (pVCuadriculaContraria != null) {
                                pCuadriculaHaciaLaQueFusionamos = pVCuadriculaContraria.GetCuadricula();
                            }

                            CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                .BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                            if (pSubInterfaz == null)
                                pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                    .BuscaSubInterfazPorBicho(pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                            if (pSubInterfaz != null) {
                                CBicho pBichoAux = m_pObjetoArrastrado.pBicho;
                                IntercambiaObjetoActualPor(pObjetoDebajoDelObjetoArrastradoSiSoloHayUno);

                                PonObjetoEnInventario(pSubInterfaz, pBichoAux, iX, iY, bRotado, pBicho,
                                    pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                                PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);

                                m_Estado = CInterfazInventario.TEstado.ARRASTRANDO_OBJETO_CONSOLA;
                            }
                        }
                    }
                }
                else if (bEsNarcoDeUnaPastilla) {
                    Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                    m_pObjetoArrastrado.bSiendoArrastrado = false;
                    bSoltarObjetoEnInventario = false;
                }
            } else {
                if (CompruebaEstaEnCuadricula(m_pVCuadriculaDuena, m_PosObjetoArrastrado.x, m_PosObjetoArrastrado.y,
                        ref iX, ref iY)) {
                    TInfoObjeto pInfoObjetoAQuitar2 = null;
                    if (CompruebaSiCabeEnCoordenadas(m_pVCuadriculaDuena.GetCuadricula(),
                            m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar2)) {
                        Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                        m_pObjetoArrastrado.bSiendoArrastrado = false;

                        CSubInterfaz pSubInterfaz =
                            Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pVCuadriculaDuena
                                .GetPropietario());

                        if (pSubInterfaz == null) {
                            pSubInterfaz =
                                Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pVCuadriculaContraria
                                    .GetPropietario());
                        }

                        if (pSubInterfaz != null) {
                            PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                                pBicho, null);
                            bSoltarObjetoEnInventario = false;
                        }
                    }
                } else {
                    TInfoObjeto pInfoObjetoAQuitar2 = null;

                    CompruebaEstaEnCuadricula(pVCuadriculaContraria, m_PosObjetoArrastrado.x,
                        m_PosObjetoArrastrado.y, ref iX, ref iY);
                    if (CompruebaSiCabeEnCoordenadas(pVCuadriculaContraria.GetCuadricula(),
                            m_pObjetoArrastrado.pBicho, iX, iY, bRotado, ref pInfoObjetoAQuitar2)) {
                        Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                        m_pObjetoArrastrado.bSiendoArrastrado = false;

                        if (pVCuadriculaContraria != null) {
                            pCuadriculaHaciaLaQueFusionamos = pVCuadriculaContraria.GetCuadricula();
                        }

                        CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                            .BuscaSubInterfazPorBicho(m_pVCuadriculaDuena.GetPropietario());

                        if (pSubInterfaz == null)
                            pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz()
                                .BuscaSubInterfazPorBicho(pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                        if (pSubInterfaz != null) {
                            PonObjetoEnInventario(pSubInterfaz, m_pObjetoArrastrado.pBicho, iX, iY, bRotado,
                                pBicho, pCuadriculaHaciaLaQueFusionamos.GetPropietario());

                            bSoltarObjetoEnInventario = false;
                        }
                    }
                }
            }
        } else if (bSoltar) {
            if (m_pVCuadriculaDuena.GetPropietario().GetSector() != null &&
                m_pObjetoArrastrado.pBicho.GetTipoBicho() != TipoBicho.TPB_TRAPOS) {
                Debug.Log("[ADF] bSiendoArrastrado --> FALSE");
                m_pObjetoArrastrado.bSiendoArrastrado = false;
                SueltaObjeto(m_pVCuadriculaDuena, m_pObjetoArrastrado);
                bSoltarObjetoEnInventario = false;
            }
        } else if (bFallar) {
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        }

        if (!bSoltarObjetoEnInventario) {
            m_pVCuadriculaDuena.GetGestor().SueltaCapturaRaton(m_pVCuadriculaDuena);
            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            m_pVCuadriculaDuena.ObjetoSelConsola(null, TVectorI2.Zero);
            m_pVCuadriculaDuena.ObjetoAjenoSobreCuadricula(null, TVectorI2.Zero);
            // The owner grid becomes the grid the item ended on, so later console moves start
            // there.
            m_pVCuadriculaDuena = m_pVCuadriculaSobreLaQueEstaObjetoSelConsola;
            BuscaObjetoSelConsolaEnCuadriculaSobreLaQueEsta(pBichoSelecConsola);
            TVectorI2 Coordenadas = TVectorI2.Zero;
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;
            m_pVCuadriculaDuena.ObjetoSelConsola(m_pObjetoSelConsola,
                m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            m_PosObjetoSelConsola = m_pVCuadriculaDuena.VentanaAPantalla(
                m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            m_pVCuadriculaDuena.RecuperaObjetoArrastrado();
            m_Estado = CInterfazInventario.TEstado.NEUTRO;
            PrimSonidos.Play_SonidoFisico(Base.STR2FLI('D', 'E', 'E', 'N'), 0, 0.75f);
        } else {
            // Still hooked: snap the carried position back to the selected item's cell and resync
            // the grid.
            TVectorI2 Coordenadas = TVectorI2.Zero;
            Coordenadas.x = m_pObjetoSelConsola.coordx;
            Coordenadas.y = m_pObjetoSelConsola.coordy;
            m_PosObjetoArrastrado =
                m_pVCuadriculaDuena.VentanaAPantalla(
                    m_pVCuadriculaDuena.CuadriculaAVentana(m_pVCuadriculaDuena.GridACuadricula(Coordenadas)));
            m_PosObjetoSelConsola = m_PosObjetoArrastrado;
            ActualizaCoordenadasObjetoSelConsola(0, 0);
        }

        return !bSoltarObjetoEnInventario;
    }

    /// <summary>
    /// Current click meaning, for code outside this class.
    /// </summary>
    public CInterfazInventario.TEstado GetCurrentState() {
        return m_Estado;
    }

    /// <summary>
    /// Left grid window, or null when the inventory is closed.
    /// </summary>
    public CVentanaCuadriculaInv GetLeftInventoryWindow() {
        return m_pVCuadriculaIzq;
    }

    /// <summary>
    /// Right grid window, or null when only one inventory is shown.
    /// </summary>
    public CVentanaCuadriculaInv GetRightInventoryWindow() {
        return m_pVCuadriculaDcha;
    }

    /// <summary>
    /// Feeds in the hovered grid window and cell from outside. All drop decisions read these values
    /// instead of pixel positions, so this must be called before a drop is resolved; a negative
    /// cell means nothing is hovered.
    /// </summary>
    public void setCurrentGridAndPos(int gridX, int gridY, CVentanaCuadriculaInv window) {
        m_UnityCurentWIndow = window;
        m_unityCurrentGridX = gridX;
        m_unityCurrentGridY = gridY;
    }
    #endregion
}
