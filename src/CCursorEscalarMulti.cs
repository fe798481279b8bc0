using UnityEngine;
using UnityEngine.UI;
using TMPro;

//========
public class CCursorEscalarMulti : CCursorLogicoMulti
{
	// Vars temporales para evitar allocs. Usado exclusivamente en EvVisor_ClickEnMundo().
	CLinkedListPtrIterator<CBicho> m_CBicho_Iter_EvVisor_ClickEnMundo = new CLinkedListPtrIterator<CBicho>();
	/// <summary>
	/// Second iterator for BuscaBichoAscensorConTioDentro, kept apart from the click loop's
	/// iterator.
	/// </summary>
	CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    //================
	// Constructores-Destructores
    //================
    public CCursorEscalarMulti() {}

    //================
    // Métodos Generales
    //================
    //-------
    // Init
    //
    public override int Init()
    {
        BorraVars();
        return base.Init();
    }

    //-------
    // End
    //
    public override void End()
    {
        if (IsOk() == false) {
            return;
        }

        LiberaVars();
        // Unlike the single-character cursors, End hands over to the base class after releasing
        // vars.
        base.End();
    }

    //-------
    // Dice siempre que este cursor NO es sensible a ningún bicho.
    //
    public override bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        return false;
    }

    //-------
    // Dice siempre que este cursor NO es sensible a ningún bicho.
    //
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        return false;
    }

    //-------
    // Dice siempre que este cursor cuando está activo es sensible, y por tanto es que el jugador puede pulsar botones.
    //
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        CursorGrafico.Val rVal = CursorGrafico.Val.DEFECTO;

        // The icon depends only on a lift carrying one of the controllable characters; without one
        // it stays at DEFECTO.
        CBicho pBichoHabitaculo = BuscaBichoAscensorConTioDentro(pListaBichosManejables);
        bool bSelector = true;
        TVector2 pPosMapa = new TVector2();
        TInfoAscensor pInfoAsc = null;
        if (pDescPosCursor != null && pBichoHabitaculo != null) {
            // Está sobre un bicho habitáculo (ascensor) y ese bicho es el que tenemos manejando.
            pInfoAsc = (TInfoAscensor)pBichoHabitaculo.GetInfoEspecial();
            // The lift's own position is compared with the cursor, not the character's.
            TVector3 pPosMundo = pBichoHabitaculo.GetPos();
            if (pInfoAsc != null) {
                bSelector = false;
                // While the lift moves, bSelector stays false and the icon is left at DEFECTO.
                if (pInfoAsc.bSeEstaMoviendo == false) {
                    // No se está moviendo, lo que hacemos es dar al jugador la posibilidad de mostrar
                    // un cursor que le indique que no se puede usar en la dirección que no va.
                    if (pInfoAsc.bPuedeBajar == false) {
                        rVal = CursorGrafico.Val.ARRIBA;
                    } else if (pInfoAsc.bPuedeSubir == false) {
                        rVal = CursorGrafico.Val.ABAJO;
                    } else {
                        bSelector = true;
                    }
                }
            }
            // Map y grows downward here: a lift at or below the cursor row (y >= cursor y) shows
            // ARRIBA, e.g. lift y 300 with cursor y 200 gives ARRIBA.
            if (bSelector && pDescPosCursor.pSector != null) {
                pDescPosCursor.pTransMundo.MundoAMapa(ref pPosMapa, pPosMundo);
                if (pPosMapa.y >= pDescPosCursor.PosMapa.y) {
                    rVal = CursorGrafico.Val.ARRIBA;
                } else {
                    rVal = CursorGrafico.Val.ABAJO;
                }
            }
        } 
        return rVal;
    }

    //-------
    // Método llamado por el visor (renderizador) cuando pulsamos con el click izquierdo sobre el mundo.
    //
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        TOrdenUsuario ou = new TOrdenUsuario();
		ou.RellenaValoresPorDefecto();
        // pInfoPulsacion itself is dereferenced before this check, so it must not be null.
        if (pInfoPulsacion.pDescPosCursor != null && pListaBichosManejables != null)
        {
            switch (pInfoPulsacion.pEvInput.Tipo) {
                case TEvInput.TTipo.LEFTCLICK:
                    // This return value is discarded; iteration is done by the member iterator set
                    // below.
                    pListaBichosManejables.GetPrimero();
                    CBicho pBichoManejable;
                    m_CBicho_Iter_EvVisor_ClickEnMundo.Set(pListaBichosManejables, true);
                    while (m_CBicho_Iter_EvVisor_ClickEnMundo.IsAtEnd == false)
                    {
                        pBichoManejable = (CBicho)m_CBicho_Iter_EvVisor_ClickEnMundo;

                        TVector3 pPosBicho = pBichoManejable.GetPos();
                        TVector2 pPosMapa = new TVector2();
                        TInfoAscensor pInfoAsc = null;
                        // Characters in any other physical state are skipped and get no order.
                        switch (pBichoManejable.GetEstadoFisico()) {
                            case CBicho.TEstadoFisico.FST_ESCALANDO:
                            case CBicho.TEstadoFisico.FST_ENHABITACULO:
                            case CBicho.TEstadoFisico.FST_TREPANDO:
                            case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                                bool bSoloBajar = false;
                                bool bSoloSubir = false;

                                // Miramos si el pare del bicho es un ascensor.
                                CBicho pBichoHabitaculo = pBichoManejable.GetBichoHabitaculoEnElQueEsta();
                                if (pBichoHabitaculo != null) {
                                    if (pBichoHabitaculo.GetTipoBicho() == TipoBicho.TPB_ASCENSOR ||
                                        pBichoHabitaculo.GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS) {
                                        // Está sobre un bicho habitáculo (ascensor) y ese bicho es el que tenemos manejando.
                                        pInfoAsc = (TInfoAscensor)pBichoHabitaculo.GetInfoEspecial();
                                        if(pInfoAsc != null) {                                        
                                            // A one-way lift forces its only direction, overriding
                                            // where the player clicked.
                                            bSoloSubir = pInfoAsc.bPuedeSubir && !pInfoAsc.bPuedeBajar;
                                            bSoloBajar = pInfoAsc.bPuedeBajar && !pInfoAsc.bPuedeSubir;
                                        }
                                    }
                                }

                                pInfoPulsacion.pDescPosCursor.pTransMundo.MundoAMapa(ref pPosMapa, pPosBicho);
                                // Climb when the character is at or below the cursor on the map
                                // (larger y), unless the lift can only go down.
                                if ((pPosMapa.y >= pInfoPulsacion.pDescPosCursor.PosMapa.y && bSoloBajar == false) || bSoloSubir) {
                                    // The same order object is reused across characters; each
                                    // iteration overwrites its verb before sending.
                                    ou.m_Verbo = SeleccionaVerboSubir(pBichoManejable);
                                } else {
                                    ou.m_Verbo = SeleccionaVerboBajar(pBichoManejable);
                                }
                                // Each character receives the order through its own sub-interface;
                                // characters without one are skipped.
                                CSubInterfaz pSubIfz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBichoManejable);
                                if (pSubIfz != null) {
                                    pSubIfz.MandaOrden(ou, false);
                                }
                                break;
                        }

                        m_CBicho_Iter_EvVisor_ClickEnMundo++;
                    }
                    m_CBicho_Iter_EvVisor_ClickEnMundo.End();
                break;
                case TEvInput.TTipo.RIGHTUNCLICK:
                    ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA;
                    // A right release sends one pause order to the multiple-selection interface
                    // instead of to each character.
                    Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrden(ou, false);
                break;
            }
        }
    }

    //================
    // Métodos propios.
    //================
    //-------
    // Serializa.
    //
    public override int Serialise(ISavRW _pRW)
    {
        int resultado = 0;

        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        resultado = base.Serialise(_pRW);

        return resultado;
    }

    //-------
    // Selecciona verbo para subir dependiendo si estamos o no en un hábitaculo.
    //
    TOrdenUsuario.Verbo.Val SeleccionaVerboSubir(CBicho pBichoSeleccionado)
    {
        TOrdenUsuario.Verbo.Val rVal = TOrdenUsuario.Verbo.Val.V_NULO;

        // Lifts take priority over the physical state; another kind of habitacle leaves V_NULO.
        CBicho pHabitaculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
        if (pHabitaculo != null) {
            // GetHabitaculo is not null-checked here, unlike in BuscaBichoAscensorConTioDentro.
            if (pHabitaculo.GetHabitaculo().GetTipo() == CHabitaculo.TType.ASCENSOR) {
                rVal = TOrdenUsuario.Verbo.Val.V_SUBE_ASCENSOR;
            }
        } else {
            // States without a case, such as FST_ENHABITACULO outside a lift, return V_NULO.
            switch (pBichoSeleccionado.GetEstadoFisico()) {
                case CBicho.TEstadoFisico.FST_ESCALANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA;
                    break;
                case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_MURO;
                    break;
                case CBicho.TEstadoFisico.FST_TREPANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_POSTE;
                    break;
            }
        }
        return rVal;
    }

    //-------
    // Selecciona verbo para bajar dependiendo si estamos o no en un hábitaculo.
    //
    TOrdenUsuario.Verbo.Val SeleccionaVerboBajar(CBicho pBichoSeleccionado)
    {
        TOrdenUsuario.Verbo.Val rVal = TOrdenUsuario.Verbo.Val.V_NULO;

        // Mirrors SeleccionaVerboSubir with the downward verbs; both must keep the same states in
        // step.
        CBicho pHabitaculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
        if (pHabitaculo != null) {
            if (pHabitaculo.GetHabitaculo().GetTipo() == CHabitaculo.TType.ASCENSOR) {
                rVal = TOrdenUsuario.Verbo.Val.V_BAJA_ASCENSOR;
            }
        } else {
            switch (pBichoSeleccionado.GetEstadoFisico()) {
                case CBicho.TEstadoFisico.FST_ESCALANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA;
                    break;
                case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_MURO;
                    break;
                case CBicho.TEstadoFisico.FST_TREPANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_POSTE;
                    break;
            }
        }
        return rVal;
    }

    //-------
    // Localiza si al lado del personaje hay un hábitaculo ascensor para dar la opción de usarlo.
    //
    CBicho BuscaBichoAscensorConTioDentro(CLinkedListPtr<CBicho> pListaBichosManejables) 
    {
        CBicho rVal = null;
        if(pListaBichosManejables != null)
        {
            m_CBicho_Iter.Set(pListaBichosManejables, true);
            bool bEncontrado = false;
            // Stops at the first character inside a lift; later ones are not examined.
            while (m_CBicho_Iter.IsAtEnd == false && bEncontrado == false)
            {
                CBicho pBicho = (CBicho)m_CBicho_Iter;
                CBicho pHabitaculo = pBicho != null ? pBicho.GetBichoHabitaculoEnElQueEsta() : null;
                if (pBicho != null && pHabitaculo != null)
                {
                    CHabitaculo pHab = pHabitaculo.GetHabitaculo();
                    if (pHab != null && pHab.GetTipo() == CHabitaculo.TType.ASCENSOR) {
                        rVal = pHabitaculo;
                        bEncontrado = true;
                    }
                }
                m_CBicho_Iter++;
            }
            // The iterator is ended so the next Set starts clean.
            m_CBicho_Iter.End();
        }

        return rVal;
    }

    //-------
    // Borra las variables miembro a su valor por defecto o a null.
    //
    public override void BorraVars()
    {
    }

    //-------
    // Libera cualquier recurso que tuviera cogido (memoria, objetos de Unity, etc).
    //
    public override void LiberaVars()
    {
    }
}
