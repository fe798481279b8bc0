/// <summary>
/// Handles a cursor mode that reacts to every creature and area and moves the camera instead of
/// giving orders. A left click on a creature sends it a clicked message. If there is no creature
/// under the cursor, the creature that owns a dummy there is used instead. When that creature is a
/// door, window, ladder access or a ladder leading to another scenario, the selected world viewer
/// is centred on the destination, with a heading built from the creature's angle and the
/// destination angle. A left click on empty ground moves the camera only when the sector is a
/// pedestrian auto-transfer, deep water or submarine terrain, and each of these finds its own
/// destination sector. A right button release only sends a right-click message to the creature.
/// </summary>
public class CCursorEspecial : CCursorLogicoSimple
{
    public CCursorEspecial()
    {}
    public override int Init()
    {
        // Reset the instance variables before the base initialisation so Init returns the base
        // result on a clean object. BorraVars has nothing to reset in this class.
        BorraVars();
        return (base.Init());
    }
    public override void End()
    {
        // Teardown runs only while the cursor is in a valid state, so calling End on a cursor
        // whose Init failed does nothing.
        if(IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        // Every creature counts as sensitive whatever the selection is. Because pBichoSeleccionado
        // is never read here, the click handler works on any creature.
        return true;
    }
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        // The graphic does not depend on what lies under the cursor.
        CursorGrafico.Val nCursorGrafico = CursorGrafico.Val.SENSIBLE;
        return nCursorGrafico;
    }
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion == null)
            return;
        TDescPosicionCursor pDescPosCursorPrincipal = pInfoPulsacion.pDescPosCursor;
        CBicho pBicho = null;
        if (pDescPosCursorPrincipal != null)
        {
            // A creature directly under the cursor wins, otherwise the owner of a dummy under the
            // cursor is used. Both stay null when there is no cursor description.
            pBicho = pDescPosCursorPrincipal.pBichoBajoCursor;
            if(pBicho == null)
            {
                CDummy pDummy = pDescPosCursorPrincipal.pDummyBajoCursor;
                if (pDummy != null)
                    pBicho = pDummy.GetBicho();
            }
        } 
        // Only left click and right button release are handled. Any other input type falls through
        // with no effect.
        switch (pInfoPulsacion.pEvInput.Tipo)
        {
            case TEvInput.TTipo.LEFTCLICK:
            {
                // Since EsSensibleABicho always returns true here, this branch runs whenever a
                // creature was resolved, and the else branch covers clicks with no creature.
                if(pBicho != null && EsSensibleABicho(pBicho, pBichoSeleccionado))
                {
                    // The message is sent before any camera move. Creatures that are not transfers
                    // also get it, and they end with nEscDest still -1, so the camera does not
                    // change.
                    pBicho.RecibeMensaje((int)TMensaje.MSG_CLICKADO, null);
                    TAngulo angAntiDestino = new TAngulo();
                    // Start from the creature's angle turned by the 180-degree constant, so a
                    // creature at 30 degrees gives 210. The door and window cases then combine
                    // this with the destination angle, while the ladder cases overwrite it.
                    angAntiDestino.SetSuma(TAngulo.c_180_Ang, pBicho.GetAngulo());
                    TVector3 vPosDestino = new TVector3();
                    // -1 means no destination scenario. The camera moves only if a case below sets
                    // a non-negative index.
                    int nEscDest = -1;
                    switch (pBicho.GetTipoBicho())
                    {
                        case TipoBicho.TPB_PUERTA:
                        {
                            TInfoPuerta pInfo = pBicho.GetInfoEspecial() as TInfoPuerta;
                            if (pInfo != null)
                            {
                                nEscDest = pInfo.GetEscenarioDestino();
                                // The heading becomes SetResta of the destination angle and the
                                // reversed door angle, so it depends on both how the door is
                                // turned and where it leads.
                                angAntiDestino.SetResta(pInfo.GetAnguloDestino(), angAntiDestino);
                                vPosDestino = pInfo.GetPosDestino();
                            }
                        }
                        break;
                        case TipoBicho.TPB_VENTANA:
                        {
                            TInfoVentana pInfo = pBicho.GetInfoEspecial() as TInfoVentana;
                            if (pInfo != null)
                            {
                                nEscDest = pInfo.GetEscenarioDestino();
                                angAntiDestino.SetResta(pInfo.GetAnguloDestino(), angAntiDestino);
                                vPosDestino = pInfo.GetPosDestino();
                            }
                        }
                        break;
                        case TipoBicho.TPB_ACCESOESCALA:
                        {
                            TInfoAccesoEscala pInfo = (pBicho.GetInfoEspecial() as TInfoAccesoEscala);
                            // A ladder access uses its own stored angle and the ladder's position.
                            // The scenario comes from the ladder's sector and stays -1 when that
                            // sector is null.
                            angAntiDestino.CopyFrom(pInfo.GetAngulo());
                            vPosDestino = pInfo.GetEscala().GetPos();
                            TSector pSector = pInfo.GetEscala().GetSector();
                            if (pSector != null)
                                nEscDest = pSector.GetIndiceEscenario();
                        }
                        break;
                        case TipoBicho.TPB_ESCALA:
                        {
                            TInfoEscala pInfo = (pBicho.GetInfoEspecial() as TInfoEscala);
                            // Descending to another scenario is checked first, so a ladder that
                            // goes both down and up to other scenarios uses the descent point. A
                            // ladder that does neither leaves nEscDest at -1.
                            if(pInfo.BajaAOtroEscenario())
                            {
                                nEscDest = pInfo.GetSectorBajadaOtroEscenario().GetIndiceEscenario();
                                angAntiDestino.CopyFrom(pInfo.GetAnguloBajada());
                                vPosDestino = pInfo.GetPuntoBajada();
                            }
                            else if(pInfo.SubeAOtroEscenario())
                            {
                                nEscDest = pInfo.GetSectorSubidaOtroEscenario().GetIndiceEscenario();
                                angAntiDestino.CopyFrom(pInfo.GetAnguloSubida());
                                vPosDestino = pInfo.GetPuntoSubida();
                            }
                        }
                        break;
                    }
                    CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
                    // El destino
                    if (nEscDest >= 0 && gestorVentanasVisor != null)
                    {
                        CVentanaVisorMundo visorSeleccionado = gestorVentanasVisor.GetVisorMundoSeleccionado();
                        if(visorSeleccionado != null)
                        {
                            // Add the selected viewer's current rotation so the heading is
                            // relative to how that viewer is turned, then centre on the
                            // destination using the heading in degrees.
                            angAntiDestino.SetSuma(angAntiDestino, visorSeleccionado.GetGiro());
                            gestorVentanasVisor.CentraEnMundo(vPosDestino, nEscDest, angAntiDestino.GetGrados(), float.MaxValue);
                        }
                    }
                }
                else
                {
                    // Si clicó en un sector, centramos la cámara ahí
                    if(pDescPosCursorPrincipal != null && pDescPosCursorPrincipal.pSector != null)
                    {
                        CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
                        if (gestorVentanasVisor != null)
                        {
                            CVentanaVisorMundo visorSeleccionado = gestorVentanasVisor.GetVisorMundoSeleccionado();
                            if (visorSeleccionado != null)
                            {
                                // Every transition below starts from the clicked world point in
                                // the clicked sector.
                                TDescriptorPosicion posOrigen = new TDescriptorPosicion();
                                posOrigen.Posicion = pDescPosCursorPrincipal.PosMundo;
                                posOrigen.pSector = pDescPosCursorPrincipal.pSector;

                                // Only these three sector kinds move the camera. A click on an
                                // ordinary sector builds the origin and stops there.
                                if (pDescPosCursorPrincipal.pSector.EsAutoTransferPeatones())
                                {
                                    // Si cae en un auto-transfer, llevamos a la cámara al destino del auto-transfer
                                    CAutoTransfers.TATInfo pInfo = Globals.g_pMundo.GetAutoTransferInfo(pDescPosCursorPrincipal.pSector);
                                    // The auto-transfer supplies the target position, the target
                                    // sector and the target angle, so the camera also turns to
                                    // that angle.
                                    if (pInfo != null)
                                    {
                                        TDescriptorPosicion posDestino = new TDescriptorPosicion();
                                        posDestino.Posicion = pInfo.GetPosicionDestino();
                                        posDestino.pSector = pInfo.GetSectorDestino();

                                        Misc.TransicionCamara(posOrigen, posDestino, visorSeleccionado.GetGiro(),
                                            pInfo.GetAnguloDestino(), null, true, true, false);
                                    }
                                }
                                else if (pDescPosCursorPrincipal.pSector.EsTerrenoAguaProfunda())
                                {
                                    // Si cae en una posición que da a un submarino, calculamos el punto de contacto con el submarino y llevamos ahí la cámara
                                    int nEscenario = Globals.g_pMundo.CalcEscenarioDestinoBuceo(pDescPosCursorPrincipal.pSector);
                                    // -1 means no dive scenario exists for this sector, and
                                    // nothing happens.
                                    if (nEscenario != -1)
                                    {
                                        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(nEscenario);

                                        TDescriptorPosicion posDestino = new TDescriptorPosicion();
                                        posDestino.Posicion = pDescPosCursorPrincipal.PosMundo;   // Lo mantenemos igual
                                        posDestino.pSector = null;
                                        if (pMapa != null)
                                        {
                                            // The same world point is looked up among the
                                            // destination map's 3D sectors. The transition happens
                                            // only if a sector contains that point, and the viewer
                                            // keeps its current rotation.
                                            posDestino.pSector = pMapa.FindSector3D(pDescPosCursorPrincipal.PosMundo);
                                            if (posDestino.pSector != null)
                                            {
                                                Misc.TransicionCamara(posOrigen, posDestino, visorSeleccionado.GetGiro(),
                                                    visorSeleccionado.GetGiro(), null, true, true, false);
                                            }
                                        }
                                    }
                                }
                                else if (pDescPosCursorPrincipal.pSector.EsTerrenoSubmarino())
                                {
                                    // Si cae en un submarino, utilizamos calculamos los límites donde acaba el submarino y desde la paralela al submarino 
                                    // que esté en el escenario destino llevamos ahí la cámara
                                    int nEscenario = Globals.g_pMundo.GetDestinoSalidaBuceo(pDescPosCursorPrincipal.iEsc);
                                    // Unlike the deep-water case, the exit scenario is worked out
                                    // from the clicked scenario index rather than from the sector.
                                    if(nEscenario != -1)
                                    {
                                        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(nEscenario);

                                        TDescriptorPosicion posDestino = new TDescriptorPosicion();
                                        posDestino.Posicion = pDescPosCursorPrincipal.PosMundo;    // Lo mantenemos igual
                                        posDestino.pSector = null;
                                        if (pMapa != null)
                                        {
                                            // This lookup uses FindSectorNormal rather than
                                            // FindSector3D. If no sector contains the point, the
                                            // camera stays where it is.
                                            posDestino.pSector = pMapa.FindSectorNormal(pDescPosCursorPrincipal.PosMundo);
                                            if (posDestino.pSector != null)
                                            {
                                                Misc.TransicionCamara(posOrigen, posDestino, visorSeleccionado.GetGiro(), 
                                                    visorSeleccionado.GetGiro(), null, true, true, false);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            break;
            case TEvInput.TTipo.RIGHTUNCLICK:
            {
                // A right button release only notifies the creature and never moves the camera.
                if(pBicho != null)
                {
                    if(EsSensibleABicho(pBicho, pBichoSeleccionado))
                    {
                        pBicho.RecibeMensaje((int)TMensaje.MSG_RCLICK, null);
                    }
                }
            }
            break;
        }
    }

    public override bool EsSensibleAArea(CArea pArea, CBicho pBichoSeleccionado)
    { return true; }
    public override bool CompruebaActuaSobreManejable()
    { return true; }

    public override int Serialise(ISavRW _pRW)
    {
        int nError = 0;

        // When loading, the variables are cleared before the base reads its data, in the same
        // order as Init.
        if(_pRW.IsReading())
            BorraVars();
        nError = base.Serialise(_pRW);
        return (nError);
    }
    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }
}
