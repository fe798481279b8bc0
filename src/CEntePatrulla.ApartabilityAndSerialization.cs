/*
 * Sets a flag on each member the patrol holds according to the patrol's current state, and saves
 * and loads the patrol. ActualizaApartable switches on m_Estado and walks every member slot from
 * GetCantBichos() down to zero, passing true or false to SetApartable on each non-null member.
 * Serialise is one routine for both directions: on a read it first calls BorraVars to restore
 * defaults, then the base class streams its data, and only if IsOk() holds are this class's fields
 * streamed in one fixed order, ending with miSav. Because reading and writing share that order,
 * adding, removing or moving a field changes the saved layout.
 */
using UnityEngine;

public partial class CEntePatrulla : CEnte
{
    /// <summary>
    /// The flag for all members depends only on m_Estado. The method keeps no state of its own, so
    /// a second call in the same state repeats the same writes. Every case body is the same loop
    /// and differs only in the bool literal, so changing one state's setting means editing that
    /// literal alone. There is no default branch, so a TEstado value with no case leaves each
    /// member's flag at whatever an earlier call set.
    /// </summary>
    public void ActualizaApartable()
    {
        // The switch reads m_Estado once, so the branch stays fixed for the whole loop even if the
        // field changes while SetApartable runs.
        switch (m_Estado)
        {
            // The first eight cases, from ST_Inicio through ST_MirandoAliado, all pass true.
            case TEstado.ST_Inicio:
                {
                    // The count is read once before the loop, so the loop runs exactly that many
                    // times and does not see members added or removed by the calls inside. With a
                    // count of zero the body never runs.
                    uint uBicho = GetCantBichos();
                    // This is a post-decrement on a uint: the test compares the old value and then
                    // decrements. A count of 3 visits indices 2, 1 and 0. At 0 the test fails and
                    // the variable wraps to uint.MaxValue, but it is not used after that. Writing
                    // --uBicho > 0 would skip index 0, and a >= 0 test on a uint would never end.
                    while (uBicho-- > 0)
                    {
                        // Slots are visited from last to first. The order has no effect here,
                        // because every member receives the same value.
                        CBicho bicho = GetBicho(uBicho);
                        // A slot that yields null is skipped rather than dereferenced, so gaps in
                        // the group do not throw.
                        if (bicho != null)
                        {
                            // The named argument bApart is the only thing that differs between
                            // cases. The rest of each block repeats this loop.
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_EnCasa repeats the ST_Inicio body exactly, true included.
            case TEstado.ST_EnCasa:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_Fantasma and ST_Muerta also pass true. Even in these states the loop still
            // reaches every non-null member.
            case TEstado.ST_Fantasma:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_Muerta:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // All three Conflicto states, Apuntando, Disparando and Deteniendo, pass true.
            case TEstado.ST_ConflictoApuntando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ConflictoDisparando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ConflictoDeteniendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_MirandoAliado ends the opening run of true cases. The three cases after it pass
            // false.
            case TEstado.ST_MirandoAliado:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_Reagrupando, ST_ReagrupandoEnfundando and ST_Distraido are the first cases that
            // pass false.
            case TEstado.ST_Reagrupando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Reagrupando and its Enfundando variant set the same value, false.
            case TEstado.ST_ReagrupandoEnfundando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // ST_Distraido passes false. SinPatrullajeReagrupando, further down, does the same.
            case TEstado.ST_Distraido:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Of the three Cadaver steps, only this Yendo step passes true. Emparrados and
            // Atendiendo below pass false.
            case TEstado.ST_AtendiendoCadaverYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Emparrados passes false here, as it does in the Sonido, Golpe, Movimiento, Senuelo,
            // Tabaco and Botella families.
            case TEstado.ST_AtendiendoCadaverEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCadaverAtendiendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Both Pisadas states pass true. This family has no Encarando or Emparrados step.
            case TEstado.ST_AtendiendoPisadas:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoPisadasMirandoAlrededor:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // The Sonido family splits two and two: Encarando and Emparrados pass false, Yendo and
            // MirandoAlrededor pass true.
            case TEstado.ST_AtendiendoSonidoEncarando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSonidoEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Sonido Yendo passes true, like most other cases whose name ends in Yendo.
            case TEstado.ST_AtendiendoSonidoYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSonidoMirandoAlrededor:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // The Golpe family follows the same split as Sonido, with its four steps in the same
            // order.
            case TEstado.ST_AtendiendoGolpeEncarando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoGolpeEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Golpe Yendo and Golpe MirandoAlrededor pass true.
            case TEstado.ST_AtendiendoGolpeYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoGolpeMirandoAlrededor:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Both Pasos states pass true. This family has only Yendo and MirandoAlrededor steps.
            case TEstado.ST_AtendiendoPasosYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoPasosMirandoAlrededor:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_AtendiendoMovimientoEncarando passes true, unlike the Encarando steps of the
            // Sonido and Golpe families, which pass false. Its Emparrados partner below passes
            // false.
            case TEstado.ST_AtendiendoMovimientoEncarando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Movimiento Emparrados passes false and ends the Movimiento family.
            case TEstado.ST_AtendiendoMovimientoEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Senuelo has four steps: Yendo and Buscando pass true, Emparrados and Pateando pass
            // false.
            case TEstado.ST_AtendiendoSenueloYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoSenueloEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Buscando is the second Senuelo step that passes true. The name pattern alone would
            // not show this.
            case TEstado.ST_AtendiendoSenueloBuscando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Pateando passes false and closes the Senuelo family.
            case TEstado.ST_AtendiendoSenueloPateando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // For Civil, Yendo passes true and EchandoBulla passes false.
            case TEstado.ST_AtendiendoCivilYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoCivilEchandoBulla:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // For Atontado, Yendo passes true and Esperando passes false.
            case TEstado.ST_AtendiendoAtontadoYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoAtontadoEsperando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Tabaco and Botella share one pattern: Yendo passes true, while Emparrados and
            // Cogiendo pass false.
            case TEstado.ST_AtendiendoTabacoYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoTabacoEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Cogiendo passes false in both the Tabaco and the Botella family.
            case TEstado.ST_AtendiendoTabacoCogiendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // The Botella cases repeat the Tabaco cases exactly, in the same order and with the
            // same values.
            case TEstado.ST_AtendiendoBotellaYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoBotellaEmparrados:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoBotellaCogiendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // In the Patrullando group, YendoAPunto, PasandoPorTransfer, LanzandoTrigger and both
            // EnlazandoConRuta cases pass true. Esperando, Encarando, TirandoseAlSuelo,
            // Arrodillandose and Levantandose pass false.
            case TEstado.ST_PatrullandoYendoAPunto:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // This starts a run of five false cases that ends at ST_PatrullandoLevantandose.
            case TEstado.ST_PatrullandoEsperando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoEncarando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // TirandoseAlSuelo, Arrodillandose and Levantandose all pass false.
            case TEstado.ST_PatrullandoTirandoseAlSuelo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoArrodillandose:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoLevantandose:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // PasandoPorTransfer brings back true after the five false Patrullando cases.
            case TEstado.ST_PatrullandoPasandoPorTransfer:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoLanzandoTrigger:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_PatrullandoEnlazandoConRuta:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // EnlazandoConRutaFinal has its own case but sets the same value as EnlazandoConRuta
            // above, true.
            case TEstado.ST_PatrullandoEnlazandoConRutaFinal:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // For Encarcelando, Yendo passes true and Esperando passes false.
            case TEstado.ST_EncarcelandoYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_EncarcelandoEsperando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // All four Invasion cases pass true, from DejandoDeSerFantasma to
            // YendoPorTransferResto.
            case TEstado.ST_InvasionDejandoDeSerFantasma:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_InvasionYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // The two YendoPorTransfer variants set the same value as plain ST_InvasionYendo.
            case TEstado.ST_InvasionYendoPorTransfer:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_InvasionYendoPorTransferResto:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Among the plain Script cases, only ST_ScriptEsperando and ST_ScriptEsperandoInfinito
            // pass false.
            case TEstado.ST_ScriptYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_ScriptEsperando and ST_ScriptEsperandoInfinito both pass false, as does
            // ST_SinPatrullajeEsperandoInfinito further down.
            case TEstado.ST_ScriptEsperando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptEsperandoInfinito:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // The six Script cases from ST_ScriptDisparandoPos to ST_ScriptCambiandoVisibilidad
            // all pass true.
            case TEstado.ST_ScriptDisparandoPos:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptIgnorando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_ScriptFantasma passes true, matching ST_Fantasma near the top.
            case TEstado.ST_ScriptFantasma:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptDejandoDeSerFantasma:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptInvasion:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptCambiandoVisibilidad:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // For the cases the two groups share, ScriptRuta matches Patrullando case for case.
            // YendoAPunto, PasandoPorTransfer, LanzandoTrigger and EnlazandoConRuta pass true;
            // Esperando, Encarando and the three posture cases pass false.
            case TEstado.ST_ScriptRutaYendoAPunto:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // This starts a run of five false ScriptRuta cases that ends at
            // ST_ScriptRutaArrodillandose.
            case TEstado.ST_ScriptRutaEsperando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaEncarando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // TirandoseAlSuelo, Levantandose and Arrodillandose pass false here, as they do in the
            // Patrullando group.
            case TEstado.ST_ScriptRutaTirandoseAlSuelo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaLevantandose:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaArrodillandose:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // PasandoPorTransfer brings ScriptRuta back to true, as it does in Patrullando.
            case TEstado.ST_ScriptRutaPasandoPorTransfer:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaLanzandoTrigger:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ScriptRuta has no EnlazandoConRutaFinal case, so this is its last route-linking
            // case.
            case TEstado.ST_ScriptRutaEnlazandoConRuta:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // YendoPoseCostumbrista passes true, and the PoseCostumbrista case after it passes
            // false. This repeats the Yendo-true pattern seen elsewhere.
            case TEstado.ST_ScriptRutaYendoPoseCostumbrista:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_ScriptRutaPoseCostumbrista:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // Of the three SinPatrullaje cases, only YendoAPosReposo passes true.
            case TEstado.ST_SinPatrullajeYendoAPosReposo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // SinPatrullajeReagrupando passes false, the same as ST_Reagrupando.
            case TEstado.ST_SinPatrullajeReagrupando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            case TEstado.ST_SinPatrullajeEsperandoInfinito:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // For AtadoYAmordazado, Yendo passes true and Esperando passes false.
            case TEstado.ST_AtendiendoAtadoYAmordazadoYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoAtadoYAmordazadoEsperando:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: false);
                        }
                    }
                    break;
                }
            // The remaining cases, from ST_AtendiendoTioEnPelotasYendo to ST_AtendiendoMolotov,
            // all pass true.
            case TEstado.ST_AtendiendoTioEnPelotasYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // ST_AtendiendoCable and ST_AtendiendoMolotov are single cases with no Yendo or
            // waiting partner.
            case TEstado.ST_AtendiendoCable:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // Both Foso states pass true, following the same pattern as the Pisadas and Pasos
            // families.
            case TEstado.ST_AtendiendoFosoYendo:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            case TEstado.ST_AtendiendoFosoMirandoAlrededor:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
            // This is the last case. Any TEstado value not listed anywhere in the switch falls
            // through and changes nothing.
            case TEstado.ST_AtendiendoMolotov:
                {
                    uint uBicho = GetCantBichos();
                    while (uBicho-- > 0)
                    {
                        CBicho bicho = GetBicho(uBicho);
                        if (bicho != null)
                        {
                            bicho.SetApartable(bApart: true);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Handles both saving and loading through the same ISavRW. Each line of the form x =
    /// _pRW.savX(x) passes the current value in and assigns back what the call returns, so one
    /// sequence of calls describes the layout in both directions. The method returns 0 on every
    /// path.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        // Defaults are applied only on a read. On a write the fields are streamed as they stand.
        if (_pRW.IsReading())
        {
            // Resetting before anything is read means fields that no line below streams start a
            // load from their BorraVars values. Without it they would keep what the object held
            // before.
            BorraVars();
        }
        // The base class's data is streamed before this class's, so the base block comes first in
        // the stream. The value it returns is ignored.
        base.Serialise(_pRW);
        // When IsOk() is false, nothing of this class is streamed. On a read the fields keep their
        // BorraVars defaults, and on a write only the base block is stored. If the reader and
        // writer disagree on IsOk(), every later value falls out of step.
        if (IsOk())
        {
            // The state passes through a byte cast, so every TEstado value must fit in 0 to 255.
            // In an unchecked context a larger value would be cut to its low 8 bits and come back
            // as a different state.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_EstadoGeneral = _pRW.savType(m_EstadoGeneral);
            // m_EstadoInicial uses the same one-byte encoding as m_Estado.
            m_EstadoInicial = (TEstado)_pRW.savType((byte)m_EstadoInicial);
            // Scalars go through savType, whose overload follows the field's type. Changing a
            // field's type can therefore change how it is encoded in saved data.
            m_iZonaDeLlamada = _pRW.savType(m_iZonaDeLlamada);
            m_uTimerEstado = _pRW.savType(m_uTimerEstado);
            m_bDetiene = _pRW.savType(m_bDetiene);
            m_bScriptInterrumpido = _pRW.savType(m_bScriptInterrumpido);
            m_bConExito = _pRW.savType(m_bConExito);
            m_bNerviosos = _pRW.savType(m_bNerviosos);
            // Counts such as m_uCantEventosCambioRuta, m_uCantBichos and m_uCantBichosFuera are
            // streamed before the arrays they go with. Each array is streamed by its own call,
            // though, and no count is passed to it here.
            m_uCantEventosCambioRuta = _pRW.savType(m_uCantEventosCambioRuta);
            m_AngFormacion = _pRW.savType(m_AngFormacion);
            m_AngReposo = _pRW.savType(m_AngReposo);
            m_uCols = _pRW.savType(m_uCols);
            m_uCantBichos = _pRW.savType(m_uCantBichos);
            m_uCantSlots = _pRW.savType(m_uCantSlots);
            m_uSenuelosAtendidos = _pRW.savType(m_uSenuelosAtendidos);
            m_uTicksParaDisparar = _pRW.savType(m_uTicksParaDisparar);
            m_uTicksViendoTarget = _pRW.savType(m_uTicksViendoTarget);
            // The three m_ucLast bytes are streamed one after another in R, G, B order. BorraVars
            // resets each one to 0.
            m_ucLastR = _pRW.savType(m_ucLastR);
            m_ucLastG = _pRW.savType(m_ucLastG);
            m_ucLastB = _pRW.savType(m_ucLastB);
            m_iParGlobalTiempoNerviosos = _pRW.savType(m_iParGlobalTiempoNerviosos);
            m_iTimerNerviosos = _pRW.savType(m_iTimerNerviosos);
            m_uCantBichosFuera = _pRW.savType(m_uCantBichosFuera);
            m_uContadorFormacion = _pRW.savType(m_uContadorFormacion);
            // m_iIndiceCarcel keeps its -1 default only if IsOk() fails. Otherwise the streamed
            // value replaces it.
            m_iIndiceCarcel = _pRW.savType(m_iIndiceCarcel);
            // Tokens, the two animation strings, the zone token and the route-event array go
            // through savStandardSerialise rather than savType.
            m_tokenNodoInvasion = _pRW.savStandardSerialise(m_tokenNodoInvasion);
            m_szAnimDirector = _pRW.savStandardSerialise(m_szAnimDirector);
            m_szAnimSoldado = _pRW.savStandardSerialise(m_szAnimSoldado);
            m_szTokenZonaLlamada = _pRW.savStandardSerialise(m_szTokenZonaLlamada);
            m_pauEventosCambioRuta = _pRW.savStandardSerialise(m_pauEventosCambioRuta);
            // Member arrays and single member references use the pointer variants. BorraVars nulls
            // all four of these first, so after a read they hold only what these calls return.
            m_papBichos = _pRW.savPtrArray(m_papBichos);
            m_papBichosFuera = _pRW.savPtrArray(m_papBichosFuera);
            m_pBichoQueMeDistrae = _pRW.savPtr(m_pBichoQueMeDistrae);
            m_pBichoACoger = _pRW.savPtr(m_pBichoACoger);
            // Nested objects serialise themselves with the same _pRW, so their own field order is
            // part of this class's layout. They are called on the existing fields and never
            // reassigned, so each must already exist before this point.
            m_Operacion.Serialise(_pRW);
            m_EstadoRec.Serialise(_pRW);
            m_Sentidos.Serialise(_pRW);
            m_RecPatrulla.Serialise(_pRW);
            m_DescPosFormarAlSalir.Serialise(_pRW);
            m_DescPosCercaCarcel.Serialise(_pRW);
            // m_AnguloCarcel is streamed between m_DescPosCercaCarcel and m_DescPosReposo. Moving
            // it would shift every field that follows.
            m_AnguloCarcel = _pRW.savType(m_AnguloCarcel);
            m_DescPosReposo.Serialise(_pRW);
            m_DescPosSecundaria.Serialise(_pRW);
            m_EventoInteresante.Serialise(_pRW);
            m_Random.Serialise(_pRW);
            // The two laser-trace references come after all the nested objects. BorraVars also
            // resets both to null.
            m_pOrigenTrazaLaser = _pRW.savPtr(m_pOrigenTrazaLaser);
            m_pDestinoTrazaLaser = _pRW.savPtr(m_pDestinoTrazaLaser);
            // miSav runs last, after every field above, so whatever it streams follows this
            // class's block.
            miSav(_pRW);
        }
        // This value does not report whether IsOk() held or whether any field was streamed.
        return 0;
    }

    /// <summary>
    /// Puts this class's fields back to fixed defaults; Serialise calls it only on a read, before
    /// the base data. Counters go to 0, flags mostly to false, references and arrays to null, and
    /// positions to DP_NULL, with the exceptions noted below. m_Estado, m_EstadoInicial, m_uCols,
    /// m_uCantBichos, m_uCantSlots and the nested objects such as m_Operacion are not touched here.
    /// </summary>
    private void BorraVars()
    {
        // DescPos fields are cleared in place with DP_NULL and angles with SetZero, rather than by
        // assigning new objects.
        m_DescPosFormarAlSalir.DP_NULL();
        m_DescPosCercaCarcel.DP_NULL();
        m_AnguloCarcel.SetZero();
        m_DescPosReposo.DP_NULL();
        m_DescPosSecundaria.DP_NULL();
        m_uCantEventosCambioRuta = 0u;
        m_uContadorFormacion = 0u;
        m_uSenuelosAtendidos = 0u;
        m_uTimerEstado = 0u;
        m_papBichos = null;
        m_papBichosFuera = null;
        // m_pAccion, m_pInvasion, m_pSigueScript and m_pStScript are reset here, and no line of
        // Serialise reads them back. After a load they hold null unless miSav sets them.
        m_pAccion = null;
        m_pauEventosCambioRuta = null;
        m_pInvasion = null;
        m_pSigueScript = null;
        m_pStScript = null;
        m_pBichoQueMeDistrae = null;
        m_pBichoACoger = null;
        m_bDetiene = false;
        m_bScriptInterrumpido = false;
        // m_bConExito defaults to true. It is the only flag here that does not start at false.
        m_bConExito = true;
        m_bNerviosos = false;
        m_uTicksParaDisparar = 0u;
        m_uTicksViendoTarget = 0u;
        m_ucLastR = 0;
        m_ucLastG = 0;
        m_ucLastB = 0;
        // m_EstadoGeneral returns to 0, but m_Estado itself is left as it was.
        m_EstadoGeneral = 0u;
        // m_iZonaDeLlamada and m_iIndiceCarcel start at -1 rather than 0, so the reset value
        // differs from index 0.
        m_iZonaDeLlamada = -1;
        m_iIndiceCarcel = -1;
        m_AngFormacion.SetZero();
        m_AngReposo.SetZero();
        m_iParGlobalTiempoNerviosos = 0;
        m_iTimerNerviosos = 0;
        m_pOrigenTrazaLaser = null;
        m_pDestinoTrazaLaser = null;
        // m_uCantBichosFuera is reset to 0 along with m_papBichosFuera going to null, so the count
        // and its array agree.
        m_uCantBichosFuera = 0u;
        // The zone token becomes an empty string rather than null, unlike the reference fields
        // above.
        m_szTokenZonaLlamada = "";
    }
}
