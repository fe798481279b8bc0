using UnityEngine;

public partial class CEntePatrulla : CEnte
{
    /// <summary>
    /// Marks every member of the patrol as able or unable to be pulled aside, depending on the
    /// current state. Any state not listed in the switch leaves each member's flag exactly as it
    /// was. Every case uses the same loop and differs only in the value it passes to SetApartable.
    /// </summary>
    public void ActualizaApartable()
    {
        switch (m_Estado)
        {
            case TEstado.ST_Inicio:
                {
                    // Walks the members from last to first. The test runs before the decrement, so
                    // a count of 3 visits indices 2, 1 and 0. A count of 0 never enters the loop.
                    // The decrement then wraps the uint around, but that value is never used.
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho = GetBicho(num);
                        // Empty slots in the member list are skipped, so a count that includes
                        // missing members is tolerated.
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_EnCasa:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho2 = GetBicho(num);
                        if (bicho2 != null)
                        {
                            bicho2.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_Fantasma:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho3 = GetBicho(num);
                        if (bicho3 != null)
                        {
                            bicho3.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_Muerta:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho4 = GetBicho(num);
                        if (bicho4 != null)
                        {
                            bicho4.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ConflictoApuntando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho5 = GetBicho(num);
                        if (bicho5 != null)
                        {
                            bicho5.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ConflictoDisparando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho6 = GetBicho(num);
                        if (bicho6 != null)
                        {
                            bicho6.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ConflictoDeteniendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho7 = GetBicho(num);
                        if (bicho7 != null)
                        {
                            bicho7.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_MirandoAliado:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho8 = GetBicho(num);
                        if (bicho8 != null)
                        {
                            bicho8.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Regrouping states lock members in place. The group is gathering, so no member may be
            // pulled away.
            case TEstado.ST_Reagrupando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho9 = GetBicho(num);
                        if (bicho9 != null)
                        {
                            bicho9.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ReagrupandoEnfundando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho10 = GetBicho(num);
                        if (bicho10 != null)
                        {
                            bicho10.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // A distracted patrol cannot have members pulled aside.
            case TEstado.ST_Distraido:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho11 = GetBicho(num);
                        if (bicho11 != null)
                        {
                            bicho11.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // In most "attending" sequences, the moving ("Yendo") and looking-around phases allow
            // pulling members aside. The phases where the group is huddled ("Emparrados"), facing
            // ("Encarando"), picking up ("Cogiendo") or acting on the spot do not allow it.
            case TEstado.ST_AtendiendoCadaverYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho12 = GetBicho(num);
                        if (bicho12 != null)
                        {
                            bicho12.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCadaverEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho13 = GetBicho(num);
                        if (bicho13 != null)
                        {
                            bicho13.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCadaverAtendiendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho14 = GetBicho(num);
                        if (bicho14 != null)
                        {
                            bicho14.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoPisadas:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho15 = GetBicho(num);
                        if (bicho15 != null)
                        {
                            bicho15.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoPisadasMirandoAlrededor:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho16 = GetBicho(num);
                        if (bicho16 != null)
                        {
                            bicho16.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSonidoEncarando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho17 = GetBicho(num);
                        if (bicho17 != null)
                        {
                            bicho17.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSonidoEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho18 = GetBicho(num);
                        if (bicho18 != null)
                        {
                            bicho18.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSonidoYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho19 = GetBicho(num);
                        if (bicho19 != null)
                        {
                            bicho19.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSonidoMirandoAlrededor:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho20 = GetBicho(num);
                        if (bicho20 != null)
                        {
                            bicho20.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoGolpeEncarando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho21 = GetBicho(num);
                        if (bicho21 != null)
                        {
                            bicho21.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoGolpeEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho22 = GetBicho(num);
                        if (bicho22 != null)
                        {
                            bicho22.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoGolpeYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho23 = GetBicho(num);
                        if (bicho23 != null)
                        {
                            bicho23.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoGolpeMirandoAlrededor:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho24 = GetBicho(num);
                        if (bicho24 != null)
                        {
                            bicho24.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoPasosYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho25 = GetBicho(num);
                        if (bicho25 != null)
                        {
                            bicho25.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoPasosMirandoAlrededor:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho26 = GetBicho(num);
                        if (bicho26 != null)
                        {
                            bicho26.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // This is an exception to the pattern above: facing a movement still allows pulling
            // members aside, while facing a sound or a hit does not.
            case TEstado.ST_AtendiendoMovimientoEncarando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho27 = GetBicho(num);
                        if (bicho27 != null)
                        {
                            bicho27.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoMovimientoEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho28 = GetBicho(num);
                        if (bicho28 != null)
                        {
                            bicho28.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSenueloYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho29 = GetBicho(num);
                        if (bicho29 != null)
                        {
                            bicho29.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSenueloEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho30 = GetBicho(num);
                        if (bicho30 != null)
                        {
                            bicho30.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSenueloBuscando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho31 = GetBicho(num);
                        if (bicho31 != null)
                        {
                            bicho31.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSenueloPateando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho32 = GetBicho(num);
                        if (bicho32 != null)
                        {
                            bicho32.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCivilYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho33 = GetBicho(num);
                        if (bicho33 != null)
                        {
                            bicho33.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCivilEchandoBulla:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho34 = GetBicho(num);
                        if (bicho34 != null)
                        {
                            bicho34.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoAtontadoYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho35 = GetBicho(num);
                        if (bicho35 != null)
                        {
                            bicho35.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoAtontadoEsperando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho36 = GetBicho(num);
                        if (bicho36 != null)
                        {
                            bicho36.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoTabacoYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho37 = GetBicho(num);
                        if (bicho37 != null)
                        {
                            bicho37.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoTabacoEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho38 = GetBicho(num);
                        if (bicho38 != null)
                        {
                            bicho38.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoTabacoCogiendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho39 = GetBicho(num);
                        if (bicho39 != null)
                        {
                            bicho39.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoBotellaYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho40 = GetBicho(num);
                        if (bicho40 != null)
                        {
                            bicho40.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoBotellaEmparrados:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho41 = GetBicho(num);
                        if (bicho41 != null)
                        {
                            bicho41.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoBotellaCogiendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho42 = GetBicho(num);
                        if (bicho42 != null)
                        {
                            bicho42.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // While patrolling, only travelling, passing a transfer, firing a trigger and linking
            // to another route allow pulling members aside. Waiting, facing, kneeling, lying down
            // and standing up do not.
            case TEstado.ST_PatrullandoYendoAPunto:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho43 = GetBicho(num);
                        if (bicho43 != null)
                        {
                            bicho43.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoEsperando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho44 = GetBicho(num);
                        if (bicho44 != null)
                        {
                            bicho44.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoEncarando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho45 = GetBicho(num);
                        if (bicho45 != null)
                        {
                            bicho45.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoTirandoseAlSuelo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho46 = GetBicho(num);
                        if (bicho46 != null)
                        {
                            bicho46.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoArrodillandose:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho47 = GetBicho(num);
                        if (bicho47 != null)
                        {
                            bicho47.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoLevantandose:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho48 = GetBicho(num);
                        if (bicho48 != null)
                        {
                            bicho48.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoPasandoPorTransfer:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho49 = GetBicho(num);
                        if (bicho49 != null)
                        {
                            bicho49.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoLanzandoTrigger:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho50 = GetBicho(num);
                        if (bicho50 != null)
                        {
                            bicho50.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoEnlazandoConRuta:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho51 = GetBicho(num);
                        if (bicho51 != null)
                        {
                            bicho51.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoEnlazandoConRutaFinal:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho52 = GetBicho(num);
                        if (bicho52 != null)
                        {
                            bicho52.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // When taking someone to jail, members can be pulled aside on the way but not while
            // waiting.
            case TEstado.ST_EncarcelandoYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho53 = GetBicho(num);
                        if (bicho53 != null)
                        {
                            bicho53.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_EncarcelandoEsperando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho54 = GetBicho(num);
                        if (bicho54 != null)
                        {
                            bicho54.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_InvasionDejandoDeSerFantasma:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho55 = GetBicho(num);
                        if (bicho55 != null)
                        {
                            bicho55.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_InvasionYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho56 = GetBicho(num);
                        if (bicho56 != null)
                        {
                            bicho56.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_InvasionYendoPorTransfer:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho57 = GetBicho(num);
                        if (bicho57 != null)
                        {
                            bicho57.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_InvasionYendoPorTransferResto:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho58 = GetBicho(num);
                        if (bicho58 != null)
                        {
                            bicho58.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Script states follow the same rule: movement and transitions allow pulling members
            // aside, and waiting or poses do not.
            case TEstado.ST_ScriptYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho59 = GetBicho(num);
                        if (bicho59 != null)
                        {
                            bicho59.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptEsperando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho60 = GetBicho(num);
                        if (bicho60 != null)
                        {
                            bicho60.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptEsperandoInfinito:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho61 = GetBicho(num);
                        if (bicho61 != null)
                        {
                            bicho61.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptDisparandoPos:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho62 = GetBicho(num);
                        if (bicho62 != null)
                        {
                            bicho62.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptIgnorando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho63 = GetBicho(num);
                        if (bicho63 != null)
                        {
                            bicho63.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptFantasma:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho64 = GetBicho(num);
                        if (bicho64 != null)
                        {
                            bicho64.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptDejandoDeSerFantasma:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho65 = GetBicho(num);
                        if (bicho65 != null)
                        {
                            bicho65.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptInvasion:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho66 = GetBicho(num);
                        if (bicho66 != null)
                        {
                            bicho66.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptCambiandoVisibilidad:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho67 = GetBicho(num);
                        if (bicho67 != null)
                        {
                            bicho67.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaYendoAPunto:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho68 = GetBicho(num);
                        if (bicho68 != null)
                        {
                            bicho68.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaEsperando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho69 = GetBicho(num);
                        if (bicho69 != null)
                        {
                            bicho69.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaEncarando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho70 = GetBicho(num);
                        if (bicho70 != null)
                        {
                            bicho70.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaTirandoseAlSuelo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho71 = GetBicho(num);
                        if (bicho71 != null)
                        {
                            bicho71.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaLevantandose:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho72 = GetBicho(num);
                        if (bicho72 != null)
                        {
                            bicho72.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaArrodillandose:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho73 = GetBicho(num);
                        if (bicho73 != null)
                        {
                            bicho73.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaPasandoPorTransfer:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho74 = GetBicho(num);
                        if (bicho74 != null)
                        {
                            bicho74.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaLanzandoTrigger:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho75 = GetBicho(num);
                        if (bicho75 != null)
                        {
                            bicho75.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaEnlazandoConRuta:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho76 = GetBicho(num);
                        if (bicho76 != null)
                        {
                            bicho76.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaYendoPoseCostumbrista:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho77 = GetBicho(num);
                        if (bicho77 != null)
                        {
                            bicho77.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaPoseCostumbrista:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho78 = GetBicho(num);
                        if (bicho78 != null)
                        {
                            bicho78.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Without a patrol route, only the walk to the rest position allows pulling members
            // aside. Regrouping and waiting indefinitely do not.
            case TEstado.ST_SinPatrullajeYendoAPosReposo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho79 = GetBicho(num);
                        if (bicho79 != null)
                        {
                            bicho79.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_SinPatrullajeReagrupando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho80 = GetBicho(num);
                        if (bicho80 != null)
                        {
                            bicho80.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_SinPatrullajeEsperandoInfinito:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho81 = GetBicho(num);
                        if (bicho81 != null)
                        {
                            bicho81.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoAtadoYAmordazadoYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho82 = GetBicho(num);
                        if (bicho82 != null)
                        {
                            bicho82.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoAtadoYAmordazadoEsperando:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho83 = GetBicho(num);
                        if (bicho83 != null)
                        {
                            bicho83.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoTioEnPelotasYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho84 = GetBicho(num);
                        if (bicho84 != null)
                        {
                            bicho84.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCable:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho85 = GetBicho(num);
                        if (bicho85 != null)
                        {
                            bicho85.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoFosoYendo:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho86 = GetBicho(num);
                        if (bicho86 != null)
                        {
                            bicho86.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoFosoMirandoAlrededor:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho87 = GetBicho(num);
                        if (bicho87 != null)
                        {
                            bicho87.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // The last listed state. Any TEstado value added after it gets no case here until one
            // is written, so it keeps the members' existing flags.
            case TEstado.ST_AtendiendoMolotov:
                {
                    uint num = GetCantBichos();
                    while (num-- > 0)
                    {
                        CBicho bicho88 = GetBicho(num);
                        if (bicho88 != null)
                        {
                            bicho88.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Saves or loads this patrol through the same sequence of calls, so one routine handles both
    /// directions. Fields are read back in exactly the order they were written. Inserting, removing
    /// or reordering any line below shifts every later field and breaks existing save games. The
    /// method always returns 0, even when IsOk() fails and nothing of this class is saved or
    /// loaded.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        // The reset happens before base.Serialise, so the base class reads into an object whose
        // own fields are already at their defaults.
        if (_pRW.IsReading())
        {
            // Clears fields first when loading. This matters most for members the stream never
            // carries, such as m_pAccion, m_pInvasion, m_pSigueScript and m_pStScript. After a
            // load they end up null instead of keeping values from the patrol's state before the
            // load.
            BorraVars();
        }
        base.Serialise(_pRW);
        // If the base class reports a bad state, none of this class's fields are written or read.
        // On load, they keep the defaults that BorraVars just set.
        if (IsOk())
        {
            // The state is stored as a single byte, so every TEstado value must stay between 0 and
            // 255 or it will be cut short on save. On load, the byte is cast straight back to
            // TEstado without any range check.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_EstadoGeneral = _pRW.savType(m_EstadoGeneral);
            // Stored as a byte for the same reason as m_Estado, so the same 0 to 255 limit
            // applies.
            m_EstadoInicial = (TEstado)_pRW.savType((byte)m_EstadoInicial);
            m_iZonaDeLlamada = _pRW.savType(m_iZonaDeLlamada);
            m_uTimerEstado = _pRW.savType(m_uTimerEstado);
            m_bDetiene = _pRW.savType(m_bDetiene);
            m_bScriptInterrumpido = _pRW.savType(m_bScriptInterrumpido);
            m_bConExito = _pRW.savType(m_bConExito);
            m_bNerviosos = _pRW.savType(m_bNerviosos);
            m_uCantEventosCambioRuta = _pRW.savType(m_uCantEventosCambioRuta);
            m_AngFormacion = _pRW.savType(m_AngFormacion);
            m_AngReposo = _pRW.savType(m_AngReposo);
            m_uCols = _pRW.savType(m_uCols);
            // The member count is restored separately from the member array further down. The two
            // must agree, because GetCantBichos drives the loops in ActualizaApartable.
            m_uCantBichos = _pRW.savType(m_uCantBichos);
            m_uCantSlots = _pRW.savType(m_uCantSlots);
            m_uSenuelosAtendidos = _pRW.savType(m_uSenuelosAtendidos);
            m_uTicksParaDisparar = _pRW.savType(m_uTicksParaDisparar);
            m_uTicksViendoTarget = _pRW.savType(m_uTicksViendoTarget);
            m_ucLastR = _pRW.savType(m_ucLastR);
            m_ucLastG = _pRW.savType(m_ucLastG);
            m_ucLastB = _pRW.savType(m_ucLastB);
            m_iParGlobalTiempoNerviosos = _pRW.savType(m_iParGlobalTiempoNerviosos);
            m_iTimerNerviosos = _pRW.savType(m_iTimerNerviosos);
            // The count of members outside the group is likewise saved apart from
            // m_papBichosFuera, which is restored a few lines later.
            m_uCantBichosFuera = _pRW.savType(m_uCantBichosFuera);
            m_uContadorFormacion = _pRW.savType(m_uContadorFormacion);
            m_iIndiceCarcel = _pRW.savType(m_iIndiceCarcel);
            // Strings and the route-change event array go through the standard serialiser, while
            // the plain numeric fields above use savType.
            m_tokenNodoInvasion = _pRW.savStandardSerialise(m_tokenNodoInvasion);
            m_szAnimDirector = _pRW.savStandardSerialise(m_szAnimDirector);
            m_szAnimSoldado = _pRW.savStandardSerialise(m_szAnimSoldado);
            m_szTokenZonaLlamada = _pRW.savStandardSerialise(m_szTokenZonaLlamada);
            // This array is saved separately from m_uCantEventosCambioRuta, which was written
            // earlier. Both must describe the same number of events.
            m_pauEventosCambioRuta = _pRW.savStandardSerialise(m_pauEventosCambioRuta);
            // The member arrays and the single member references are saved as pointers through the
            // reader/writer, not as copies of the members.
            m_papBichos = _pRW.savPtrArray(m_papBichos);
            m_papBichosFuera = _pRW.savPtrArray(m_papBichosFuera);
            m_pBichoQueMeDistrae = _pRW.savPtr(m_pBichoQueMeDistrae);
            m_pBichoACoger = _pRW.savPtr(m_pBichoACoger);
            // These sub-objects serialise themselves in place against the same stream, so their
            // internal field order is part of this save format too.
            m_Operacion.Serialise(_pRW);
            m_EstadoRec.Serialise(_pRW);
            m_Sentidos.Serialise(_pRW);
            m_RecPatrulla.Serialise(_pRW);
            m_DescPosFormarAlSalir.Serialise(_pRW);
            m_DescPosCercaCarcel.Serialise(_pRW);
            // m_AnguloCarcel sits between the position descriptors instead of next to the other
            // angles. It must stay at this position in the stream.
            m_AnguloCarcel = _pRW.savType(m_AnguloCarcel);
            m_DescPosReposo.Serialise(_pRW);
            m_DescPosSecundaria.Serialise(_pRW);
            m_EventoInteresante.Serialise(_pRW);
            // The random generator's state is saved, so a loaded game continues the same random
            // sequence it would have produced.
            m_Random.Serialise(_pRW);
            m_pOrigenTrazaLaser = _pRW.savPtr(m_pOrigenTrazaLaser);
            m_pDestinoTrazaLaser = _pRW.savPtr(m_pDestinoTrazaLaser);
            // miSav runs last and receives the stream positioned after every field above.
            miSav(_pRW);
        }
        return 0;
    }

    /// <summary>
    /// Puts every field back to its starting value before a load. Some defaults are not zero:
    /// m_bConExito starts true, and both m_iZonaDeLlamada and m_iIndiceCarcel start at -1.
    /// </summary>
    private void BorraVars()
    {
        m_DescPosFormarAlSalir.DP_NULL();
        m_DescPosCercaCarcel.DP_NULL();
        m_AnguloCarcel.SetZero();
        m_DescPosReposo.DP_NULL();
        m_DescPosSecundaria.DP_NULL();
        m_uCantEventosCambioRuta = 0u;
        m_uContadorFormacion = 0u;
        m_uSenuelosAtendidos = 0u;
        m_uTimerEstado = 0u;
        // Drops references to the member arrays. The load then fills them again from the stream
        // through savPtrArray.
        m_papBichos = null;
        m_papBichosFuera = null;
        // m_pAccion, m_pInvasion, m_pSigueScript and m_pStScript are not part of the saved stream.
        // This reset is the only value they get during a load.
        m_pAccion = null;
        m_pauEventosCambioRuta = null;
        m_pInvasion = null;
        m_pSigueScript = null;
        m_pStScript = null;
        m_pBichoQueMeDistrae = null;
        m_pBichoACoger = null;
        m_bDetiene = false;
        m_bScriptInterrumpido = false;
        // Unlike the other flags, this one starts true. A patrol that is loaded before it has ever
        // saved this flag begins as successful.
        m_bConExito = true;
        m_bNerviosos = false;
        m_uTicksParaDisparar = 0u;
        m_uTicksViendoTarget = 0u;
        m_ucLastR = 0;
        m_ucLastG = 0;
        m_ucLastB = 0;
        m_EstadoGeneral = 0u;
        // -1 for the call zone and the jail index is the "none" value here, not zero. Zero would
        // be a valid index.
        m_iZonaDeLlamada = -1;
        m_iIndiceCarcel = -1;
        m_AngFormacion.SetZero();
        m_AngReposo.SetZero();
        m_iParGlobalTiempoNerviosos = 0;
        m_iTimerNerviosos = 0;
        m_pOrigenTrazaLaser = null;
        m_pDestinoTrazaLaser = null;
        m_uCantBichosFuera = 0u;
        // The zone token is reset to an empty string rather than null, so it is never null before
        // the standard serialiser reads it.
        m_szTokenZonaLlamada = "";
    }
}
