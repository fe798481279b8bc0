/*
 * Static predicates decide which contextual action the controlled character may take on the object
 * under the cursor: use, pick up, drive, break down, deactivate or examine. Further helpers pick a
 * window-jump verb, test facing angles and derive camera position and turn angle. Most action
 * checks first intersect the object's flag set with the matching ability flags in the character's
 * ally info, then apply rules per object type using the object's special-info record. The ladder
 * and hook helpers compare the cursor's map point with the object's selection zone, so one spot on
 * the object offers use and another offers pick-up; a null cursor descriptor skips that split. The
 * camera helpers fill a position descriptor and a turn angle from the transfer object a character
 * looks through, and null the sector when no case applies.
 */
using UnityEngine;
using Petardas;

public partial class Misc
{
    /// <summary>
    /// Per-type rules run only when the object has usable flags, the character has can-use flags,
    /// and the two sets share at least one flag. pDescPosCursor may be null; then ladders and hooks
    /// are accepted without checking where on them the cursor lies.
    /// </summary>
    public static bool CompruebaBichoEsUsable(CBicho pBichoBajoCursor, CBicho pBichoManejable, TDescPosicionCursor pDescPosCursor){
        TInfoAliado Aliado = pBichoManejable.GetInfoAliado();
        CFlags FlagsUsable = pBichoBajoCursor.GetFlagsUsable();
        CFlags FlagsPuedeUsar = Aliado.FlagsPuedeUsar;
        bool bRes=false;

        // The two zero checks come before IsAnySet, so an empty flag set on either side rejects
        // the object outright.
        if ( (FlagsUsable.GetVal()!=0)&&(FlagsPuedeUsar.GetVal()!=0)&& FlagsPuedeUsar.IsAnySet( FlagsUsable.GetVal() ) ){
          CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
          // An object with an elevator cabin is judged before its type is looked at. It is usable
          // only while its motor reports no movement initiative.
          if ( (pHabitaculo!=null)&&(pHabitaculo.GetTipo()==CHabitaculo.TType.ASCENSOR) ){
              if ( !(pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento()) ){
                  bRes=true;
              }
          }else{
              switch (pBichoBajoCursor.GetTipoBicho()){
                case TipoBicho.TPB_INTERRUPTOR:
                  // A switch is usable when the ally's usable-switch mask and the switch's own
                  // type share a bit. For example, masks 0b0110 and 0b0100 AND to 0b0100, which is
                  // non-zero, so the result is true.
                  TINFOINTERRUPTOR pInfoInterruptor=pBichoBajoCursor.GetInfoEspecial() as TINFOINTERRUPTOR;
                  if ( (pInfoInterruptor!=null)&&(( Aliado.uTipoInterruptoresUsables & pInfoInterruptor.uTipoInterruptor )!=0) ) {
                      bRes=true;
                  }
                break;
                case TipoBicho.TPB_PUERTA:
                  TInfoPuerta InfoPuerta = pBichoBajoCursor.GetInfoEspecial() as TInfoPuerta;
                  // For doors the extra test is one fixed bit of the ally's can-use flags, on top
                  // of the generic intersection above; the door info only has to exist.
                  if ( (InfoPuerta != null) && (Aliado.FlagsPuedeUsar.IsSet(4u)) ) {
                      bRes=true;
                  }
                break;
                case TipoBicho.TPB_VENTANA:
                  // A window is usable if either the jump-through check or the squeeze-through
                  // check passes. Both take the window first and the character second.
                  if ( CompruebaPuedeSaltarPorVentana( pBichoBajoCursor, pBichoManejable ) || 
                       CompruebaPuedeColarsePorVentana( pBichoBajoCursor, pBichoManejable ) ) {
                      bRes = true;
                  }
                break;
                case TipoBicho.TPB_ALAMBRADA:
                  TInfoAlambrada infoAlambrada = pBichoBajoCursor.GetInfoEspecial() as TInfoAlambrada;
                  // A fence is usable while it is neither cut nor being cut and the object lacks
                  // one usable-flag bit. If the info is not fence info, or those conditions fail,
                  // the same test is retried with the info read as an electrifiable fence.
                  if (infoAlambrada != null && !infoAlambrada.Cortada() && !infoAlambrada.SiendoCortada() && !pBichoBajoCursor.GetFlagsUsable().IsSet(536870912u)){
                      bRes = true;
                  }else{
                      TInfoVallaElectrificable infoValla=pBichoBajoCursor.GetInfoEspecial() as TInfoVallaElectrificable;
                      if (infoValla != null && !infoValla.Cortada() && !infoValla.SiendoCortada() && !pBichoBajoCursor.GetFlagsUsable().IsSet(536870912u)){
                        bRes = true;
                      }
                  }
                break;
                case TipoBicho.TPB_VALLA_ELECTRIFICABLE:
                  TInfoVallaElectrificable infoValla2=pBichoBajoCursor.GetInfoEspecial() as TInfoVallaElectrificable;
                  if (infoValla2 != null && !infoValla2.Cortada() && !infoValla2.SiendoCortada() && !pBichoBajoCursor.GetFlagsUsable().IsSet(536870912u)){
                      bRes = true;
                  }
                break;
                case TipoBicho.TPB_ESCALA_ENROLLABLE:
                    // With a cursor descriptor the answer depends on which part of the ladder's
                    // selection zone the cursor is on; without one the ladder is accepted.
                    if (pDescPosCursor != null) {
                        bRes = CompruebaEsEscalaEnrollableUsable(pBichoBajoCursor, pDescPosCursor);
                    }else{
                        bRes=true;
                    }
                break;
                case TipoBicho.TPB_ESCALA_SABANA:
                    if (pDescPosCursor != null) {
                        bRes = CompruebaEsEscalaSabanaUsable(pBichoBajoCursor, pDescPosCursor);
                    }else{
                        bRes=true;
                    }
                break;
                case TipoBicho.TPB_GANCHO:
                    if (pDescPosCursor != null) {
                        bRes = CompruebaEsGarfioUsable(pBichoBajoCursor, pDescPosCursor);
                    }else{
                        bRes=true;
                    }
                break;
                case TipoBicho.TPB_ESCONDITE:
                  // Plain, pit and seat hiding spots share one rule: the info must be of the
                  // matching type, and one general flag of the ally must be clear.
                  if ( (pBichoBajoCursor.GetInfoEspecial() is TInfoEscondite) && (Aliado.FlagsGenerales.IsSet(262144u)==false) ){
                      bRes=true;
                  }
                break;
                case TipoBicho.TPB_ESCONDITEFOSA:
                  if ( (pBichoBajoCursor.GetInfoEspecial() is TInfoEsconditeFosa) && (Aliado.FlagsGenerales.IsSet(262144u)==false) ){
                      bRes=true;
                  }
                break;
                case TipoBicho.TPB_CAJAFUERTE:
                  TInfoCajaFuerte pInfoCajaFuerte = pBichoBajoCursor.GetInfoEspecial() as TInfoCajaFuerte;
                  // Safes, and locked boxes below, need the ally to carry flag number 30 in
                  // FlagsLleva. A safe must also still be closed, and a box must be locked with
                  // keys.
                  if ((pInfoCajaFuerte != null)&&(!pInfoCajaFuerte.bAbierta)&&(Aliado.FlagsLleva.IsSetFlagNum(30u))){
                      bRes = true;
                  }
                break;
                case TipoBicho.TPB_CAJA:
                case TipoBicho.TPB_CAJA_GRANADAS:
                TInfoCaja pInfoCaja = pBichoBajoCursor.GetInfoEspecial() as TInfoCaja;
                  if ((pInfoCaja != null)&&((pInfoCaja.EstaCerradaConLlaves()))&&(Aliado.FlagsLleva.IsSetFlagNum(30u))){
                      bRes = true;
                  }
                break;
                case TipoBicho.TPB_TELEFONO:
                  TInfoTelefono pInfoTelefono = pBichoBajoCursor.GetInfoEspecial() as TInfoTelefono;
                  if ((pInfoTelefono != null) && !(pInfoTelefono.bOcupado)){
                      bRes = true;
                  }
                break;
                case TipoBicho.TPB_ASIENTOESCONDITE:
                    if ( (pBichoBajoCursor.GetInfoEspecial() is TInfoAsientoEscondite) && (Aliado.FlagsGenerales.IsSet(262144u)==false) ){
                        bRes=true;
                    }
                break;
                // Any other type that passed the flag intersection is usable with no further
                // check.
                default:
                    bRes=true;
                break;
              }
          }
        }

        return bRes;
    }

	/// <summary>
	/// Unlike the other checks, this one does not require the flag intersection: the object's type
	/// alone decides, and radios and vehicles also need a flag on the selected character. A null
	/// object, or a type not listed, gives false.
	/// </summary>
	public static bool CompruebaBichoEsUsablePorChusma( CBicho pBichoBajoCursor, CBicho pBichoSeleccionado ) {
        bool bRes = false;

        if (pBichoBajoCursor!=null){
            CFlags FlagsUsable = pBichoBajoCursor.GetFlagsUsable();
            CFlags FlagsPuedeUsar = pBichoSeleccionado.GetInfoAliado().FlagsPuedeUsar;

            switch (pBichoBajoCursor.GetTipoBicho()){
                case TipoBicho.TPB_PUERTASECTOR:
                    bRes = true;
                break;
                case TipoBicho.TPB_PUERTA:
                    bRes = true;
                break;
                case TipoBicho.TPB_RADIO:
                    if (FlagsPuedeUsar.IsSet(8388608u)) {
                        bRes = true;
                    }
                break;
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_ACCESOESCALA:
                    bRes = true;
                break;
                case TipoBicho.TPB_VEHICULO:
                    // The vehicle case reads the character's own can-drive flags through
                    // GetFlagsPuedeConducir, not the copy in its ally info.
                    bRes = pBichoSeleccionado.GetFlagsPuedeConducir().IsSet(2147483648u);
                break;
            }
        }

        return bRes;
    }

    /// <summary>
    /// True exactly when the object is in the ally's list of actionable objects; no flag or type
    /// check is involved.
    /// </summary>
    public static bool EsBichoActivable(CBicho pBicho, CBicho pBichoManejable){
        if (pBichoManejable.GetInfoAliado().ListaBichosActuables.EstaInsertado(pBicho))
            return true;
        else
            return false;
    }
  
    /// <summary>
    /// The pick-up flags of the object and the character's can-pick-up flags must intersect before
    /// anything else is looked at. The flag groups are then tested in order and the first matching
    /// group decides, so an object carrying several of them follows the earliest branch.
    /// </summary>
    public static bool CompruebaBichoEsCogible(CBicho pBichoBajoCursor, CBicho pBichoManejable, TDescPosicionCursor pDescPosCursor){
        bool bRes = false;

        CFlags FlagsCogible   = pBichoBajoCursor.GetFlagsCogible();
        CFlags FlagsPuedeCoger = pBichoManejable.GetInfoAliado().FlagsPuedeCoger;

        if ( (FlagsCogible.GetVal()!=0)&&(FlagsPuedeCoger.GetVal()!=0)&& FlagsPuedeCoger.IsAnySet( FlagsCogible.GetVal() ) ){
          // For this flag group the character needs a trailer that carries nothing, and the
          // object's sector must not be deep water.
          if ( FlagsCogible.IsAnySet( 65537u ) ) {
              if ( (pBichoManejable.GetRemolque()!=null) && !pBichoManejable.GetRemolque().LlevaAlgunBicho() && !pBichoBajoCursor.GetpDescPos().pSector.EsTerrenoAguaProfunda() ) {
                  bRes = true;
              }
          } else if ( FlagsCogible.IsSet( 2097152u ) ) {
              if ( (pBichoManejable.GetRemolque()!=null) && !pBichoManejable.GetRemolque().LlevaAlgunBicho() && !pBichoBajoCursor.GetpDescPos().pSector.EsTerrenoAguaProfunda() &&
                   !pBichoBajoCursor.GetFlags().IsSet( 33554432u ) ) {
                  bRes = true;
              }
          } else if ( FlagsCogible.IsSet( 8u ) ) {
              bRes = false;
          } else {
              switch (pBichoBajoCursor.GetTipoBicho()){
                  case TipoBicho.TPB_MOCHILA:
                    TInfoMochila pInfoMochila = pBichoBajoCursor.GetInfoEspecial() as TInfoMochila;
                    // A backpack can be picked up only by its owner, compared by the ally id
                    // derived from the character.
                    if (IdAliado.GetIdAliadoPorBicho(pBichoManejable)==pInfoMochila.AliadoPropietario){
                        bRes = true;
                    }
                  break;
                  case TipoBicho.TPB_ESCALA_ENROLLABLE:
                      // This uses the opposite zone test from the usability check, so pick-up is
                      // offered only at the ladder's pick-up point.
                      if (pDescPosCursor != null) {
                        bRes = CompruebaEsEscalaEnrollableCogible(pBichoBajoCursor, pDescPosCursor);
                      }else{
                        bRes=true;
                      }
                  break;
                  case TipoBicho.TPB_ESCALA_SABANA:
                      if (pDescPosCursor != null) {
                        bRes = CompruebaEsEscalaSabanaCogible(pBichoBajoCursor, pDescPosCursor);
                      }else{
                          bRes=true;
                      }
                  break;
                  case TipoBicho.TPB_GANCHO:
                      if (pDescPosCursor != null) {
                        bRes = CompruebaEsGarfioCogible(pBichoBajoCursor, pDescPosCursor);
                      }else{
                          bRes=true;
                      }
                  break;
                  // Every other type can be picked up unless its sector is deep water.
                  default:
                      if (pBichoBajoCursor.GetpDescPos().pSector.EsTerrenoAguaProfunda()==false){
                        bRes = true;
                      }
                  break;
              }
          }
        }

        return bRes;
    }

    /// <summary>
    /// With no cabin the result is false even when the flags match. The cabin must give
    /// CalcNumAlemanes of zero or allow mounting anyway, and then the drivable and can-drive flags
    /// must intersect.
    /// </summary>
    public static bool CompruebaBichoEsConducible(CBicho pBichoBajoCursor, CBicho pBichoManejable){
        bool bRes = false;

        CFlags FlagsConducible   = pBichoBajoCursor.GetFlagsConducible();
        CFlags FlagsPuedeConducir = pBichoManejable.GetInfoAliado().FlagsPuedeConducir;

        CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();

        if (pHabitaculo!=null){
            if ((pHabitaculo.CalcNumAlemanes()==0)||(pHabitaculo.EsMontableAunHabiendoAlemanes())) {
                if ( (FlagsConducible.GetVal()!=0)&&(FlagsPuedeConducir.GetVal()!=0)&& FlagsPuedeConducir.IsAnySet( FlagsConducible.GetVal() ) ){
                    bRes = true;
                }
            }
        }

        return bRes;
    }

    public static bool CompruebaBichoEsPuertaDerribable( CBicho pBichoBajoCursor, CBicho pBichoManejable ) {
        bool bRes=false;

        // Needs one ability flag on the ally and a door type; the door must then be locked with a
        // key and not already broken down.
        if (pBichoManejable.GetInfoAliado().FlagsPuedo.IsSet(131072u) &&
            pBichoBajoCursor.GetTipoBicho()==TipoBicho.TPB_PUERTA ) {
            TInfoPuerta infoPuerta = (TInfoPuerta)(pBichoBajoCursor.GetInfoEspecial());
            bRes = infoPuerta.EstaCerradaConLLave() && (!infoPuerta.EstaDerribada());
        }

        return bRes;
    }

    public static bool CompruebaBichoEsDesactivable(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado){
        TInfoAliado Aliado = pBichoSeleccionado.GetInfoAliado();

        // The object's cursor flags and the ally's ability flags must each have their own bit set;
        // the object type is not checked.
        return pBichoBajoCursor.GetFlagsCursor().IsSet(32768u)
                    && Aliado.FlagsPuedo.IsSet(8388608u);
    }

    public static bool CompruebaBichoEsExaminable( CBicho pBichoBajoCursor, CBicho pBichoManejable ) {
        bool bRes = false;

        // Gated on one ability flag. Safes are examinable when open, or when closed if the ally
        // carries flag number 30; wardrobes always are; boxes only when not locked with keys; any
        // other type gives false.
        if (pBichoManejable.GetInfoAliado().FlagsPuedo.IsSet(2u)) {
            switch (pBichoBajoCursor.GetTipoBicho()){
                case TipoBicho.TPB_CAJAFUERTE:
                  TInfoCajaFuerte pInfoCajaFuerte = pBichoBajoCursor.GetInfoEspecial() as TInfoCajaFuerte;
                  if (pInfoCajaFuerte!=null){
                    if (pInfoCajaFuerte.bAbierta) {
                        bRes = true;
                    }else if ( pBichoManejable.GetInfoAliado().FlagsLleva.IsSetFlagNum(30u) ) {
                        bRes = true;
                    }
                  }
                break;
                case TipoBicho.TPB_ARMARIO:
                bRes = true;
                break;
                case TipoBicho.TPB_CAJA:
                TInfoCaja pInfoCaja = pBichoBajoCursor.GetInfoEspecial() as TInfoCaja;
                    if ((pInfoCaja!=null)&&!(pInfoCaja.EstaCerradaConLlaves())){
                        bRes = true;
                    }
                break;
            }
        }

        return bRes;
    }
  


    /// <summary>
    /// Usable means the ladder is deployed and the cursor is not on the pick-up point of its
    /// selection zone. CompruebaEsEscalaEnrollableCogible tests the same point the other way, so
    /// the two actions split the ladder between them. The map point is truncated toward zero, so
    /// (12.7, 3.2) becomes (12, 3).
    /// </summary>
    public static bool CompruebaEsEscalaEnrollableUsable(CBicho pBichoEscalaEnrollable, TDescPosicionCursor pDescPosCursor) {
        bool bRes=false;

        TInfoEscala escala = (TInfoEscala)pBichoEscalaEnrollable.GetInfoEspecial();
        if ((escala != null)&&(escala.EstaDesplegada())) {
              TVectorI2 PosMapaBicho = new TVectorI2( (int)(pDescPosCursor.PosMapa.x),
                                                      (int)(pDescPosCursor.PosMapa.y) );
              bRes = !(pBichoEscalaEnrollable.GetZonaSeleccion().EsPuntoParaRecogerEscala(pDescPosCursor.pTransMundo, PosMapaBicho));
        }

        return bRes;
    }



    /// <summary>
    /// Same as the roll-up ladder check, but the ladder must also be a sheet ladder (EsSabana).
    /// </summary>
    public static bool CompruebaEsEscalaSabanaUsable(CBicho pBichoEscalaSabana, TDescPosicionCursor pDescPosCursor) {
        bool bRes=false;

        TInfoEscala escala = (TInfoEscala)pBichoEscalaSabana.GetInfoEspecial();

        if ((escala != null)&&(escala.EsSabana()==true)&&(escala.EstaDesplegada()==true)) {
           TVectorI2 PosMapaBicho = new TVectorI2( (int)(pDescPosCursor.PosMapa.x),
                                                    (int)(pDescPosCursor.PosMapa.y) );
              bRes = !(pBichoEscalaSabana.GetZonaSeleccion().EsPuntoParaRecogerEscala(pDescPosCursor.pTransMundo, PosMapaBicho));
        }

        return bRes;
    }

    /// <summary>
    /// A hook is usable while it is hanging and can be used, and the cursor is not on its unhook
    /// point. The cogible counterpart claims that point.
    /// </summary>
    public static bool CompruebaEsGarfioUsable(CBicho pGarfio, TDescPosicionCursor pDescPosCursor) {
        bool bRes = false;

        TInfoGancho infoGancho = (TInfoGancho)pGarfio.GetInfoEspecial();
        if ((infoGancho != null) && (infoGancho.EstaColgado())&&(infoGancho.PuedeSerUsado())) {
            TVectorI2 PosMapaBicho = new TVectorI2((int)(pDescPosCursor.PosMapa.x),
                                                   (int)(pDescPosCursor.PosMapa.y));
            bRes = !(pGarfio.GetZonaSeleccion().EsPuntoParaDescolgarGancho(pDescPosCursor.pTransMundo, PosMapaBicho));
        }

        return bRes;
    }

    /// <summary>
    /// A ladder that is not deployed is always pick-up-able here. A deployed one is pick-up-able
    /// only at the pick-up point and with nobody on it. In that branch pDescPosCursor is
    /// dereferenced; callers in this file pass it only when it is non-null.
    /// </summary>
    public static bool CompruebaEsEscalaEnrollableCogible(CBicho pBichoEscalaEnrollable, TDescPosicionCursor pDescPosCursor) {
        bool bRes=false;

        TInfoEscala escala = (TInfoEscala)pBichoEscalaEnrollable.GetInfoEspecial();
        if ((escala != null)&&(escala.EstaDesplegada())) {
            TVectorI2 PosMapaBicho = new TVectorI2( (int)(pDescPosCursor.PosMapa.x),
                                                    (int)(pDescPosCursor.PosMapa.y) );
            bRes = (pBichoEscalaEnrollable.GetZonaSeleccion().EsPuntoParaRecogerEscala(pDescPosCursor.pTransMundo, PosMapaBicho) && !escala.HayAlguienEnLaEscala());
        } else {
            bRes = true;
        }

        return bRes;
    }

    /// <summary>
    /// Anything other than a deployed sheet ladder, including a roll-up ladder, returns true.
    /// </summary>
    public static bool CompruebaEsEscalaSabanaCogible(CBicho pBichoEscalaSabana, TDescPosicionCursor pDescPosCursor) {
        bool bRes=false;

        TInfoEscala escala = (TInfoEscala)pBichoEscalaSabana.GetInfoEspecial();
        if ((escala != null)&&(escala.EsSabana()==true)&&(escala.EstaDesplegada()==true)) {
           TVectorI2 PosMapaBicho = new TVectorI2( (int)(pDescPosCursor.PosMapa.x),
                                                   (int)(pDescPosCursor.PosMapa.y) );
           bRes= (pBichoEscalaSabana.GetZonaSeleccion().EsPuntoParaRecogerEscala(pDescPosCursor.pTransMundo, PosMapaBicho) && !escala.HayAlguienEnLaEscala());    
        } else{
          bRes=true;
        }

        return bRes;
    }

    /// <summary>
    /// Null info gives false. A hanging hook with a cursor descriptor needs the cursor on the
    /// unhook point and nobody on the hook. Any other hook, including a hanging one with no
    /// descriptor, can be picked up unless it is in use as a trap.
    /// </summary>
    public static bool CompruebaEsGarfioCogible(CBicho pGarfio, TDescPosicionCursor pDescPosCursor) {
        bool bRes = false;

        TInfoGancho infoGancho = (TInfoGancho)pGarfio.GetInfoEspecial();
        if (infoGancho != null) {
            if ((infoGancho.EstaColgado()) && (pDescPosCursor != null)) {
                TVectorI2 PosMapaBicho = new TVectorI2((int)(pDescPosCursor.PosMapa.x),
                                                       (int)(pDescPosCursor.PosMapa.y));
                bRes = (pGarfio.GetZonaSeleccion().EsPuntoParaDescolgarGancho(pDescPosCursor.pTransMundo, PosMapaBicho) && !infoGancho.HayAlguienEnElGancho());
            } else if (!infoGancho.GetEstaSiendoUsadoComoTrampa()) {
                bRes = true;
            }
        }

        return bRes;
    }

  //************* Funciones de comprobacion previas a la ejecucion de verbos contextuales ******************+

    public static TOrdenUsuario.Verbo.Val SeleccionaVerboSaltoPorVentana( CBicho pBichoSeleccionado, CBicho pVentana, bool bCorriendo ) {
        // Returns V_NULO unless the generic window-jump check passes. The branches are tried in
        // priority order: a running character with the impulse ability jumps with impulse first.
        // Otherwise it tries hook on the sibling window, unrolled ladder, cable, facade and
        // gutter, and impulse again last.
        TInfoAliado   infoAliado = pBichoSeleccionado.GetInfoAliado();
        TInfoVentana  infoVentana = (TInfoVentana)pVentana.GetInfoEspecial();

        TOrdenUsuario.Verbo.Val verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        if ( (infoAliado != null)           &&
             (infoVentana != null)          &&
             CompruebaPuedeSaltarPorVentana(pVentana, pBichoSeleccionado) ) {

            CBicho pBichoVentanaHermano = infoVentana.GetHermano();
            // The sibling window's info is needed only for the hook branch; it stays null when the
            // window has no sibling.
            TInfoVentana infoVentanaHermano = (pBichoVentanaHermano != null) ? (TInfoVentana)(pBichoVentanaHermano.GetInfoEspecial()) : null;

            // bCorriendo is only read here. The last branch repeats the impulse test without it,
            // so impulse is still chosen when nothing else fits.
            if (infoAliado.FlagsGenerales2.IsSet(32u) &&
                CompruebaPuedeSaltarPorVentanaConImpulso(pVentana, pBichoSeleccionado) &&
                bCorriendo) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO;

            }else if (infoAliado.FlagsGenerales2.IsSet(8192u) &&
                      infoVentanaHermano != null && infoVentanaHermano.TieneGancho() ) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO;

            }else if (infoAliado.FlagsGenerales2.IsSet(16u) && infoVentana.TieneEscalaDesenrollable() ) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA;

            }else if (infoAliado.FlagsGenerales2.IsSet(2u) && infoVentana.TieneCable() ) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE;

            }else if (infoAliado.FlagsGenerales2.IsSet(1u) && infoVentana.TieneFachada() ) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA;

            }else if (infoAliado.FlagsGenerales2.IsSet(8u) && infoVentana.TieneCanalon() ) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON;

            }else if (infoAliado.FlagsGenerales2.IsSet(32u) &&
                    CompruebaPuedeSaltarPorVentanaConImpulso(pVentana, pBichoSeleccionado) ) {
                verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO;

            }
        }

        return verbo;
    }


    public static int GetEscenarioAlQueMira( CBicho pBicho ){
        // Stays -1 unless the ally is peeking through a transfer object and the character is also
        // registered as leaning out of that same kind of object. In that case the matching
        // per-type getter supplies the scenario index; types outside the five listed keep -1.
        int iEsc=-1;

        TInfoAliado Aliado = pBicho.GetInfoAliado();

        if (Aliado!=null && Aliado.pTransferPorElQueCotilleo!=null) {
            switch( Aliado.pTransferPorElQueCotilleo.GetTipoBicho() ) {
                case TipoBicho.TPB_ACCESOESCALA:
                    if (pBicho.GetBichoAccesoEscalaAsomado()!=null){
                        iEsc=pBicho.GetEscenarioAlQueMiroPorAccesoEscala();
                    }
                break;
                case TipoBicho.TPB_ESCALA:
                    if (pBicho.GetBichoEscalaAsomado()!=null){
                        iEsc=pBicho.GetEscenarioAlQueMiroPorEscala();
                    }
                break;
                case TipoBicho.TPB_GANCHO:
                    if (pBicho.GetBichoGanchoAsomado()!=null){
                        iEsc=pBicho.GetEscenarioAlQueMiroPorGancho();
                    }
                break;
                case TipoBicho.TPB_PUERTA:
                    if (pBicho.GetBichoPuertaAsomado()!=null){
                        iEsc=pBicho.GetEscenarioAlQueMiroPorPuerta();
                    }
                break;
                case TipoBicho.TPB_VENTANA: {
                    if (pBicho.GetBichoVentanaAsomado()!=null){
                        iEsc=pBicho.GetEscenarioAlQueMiroPorVentana();
                    }
                }
                break;
            }
        }

        return iEsc;
    }

    //************ Funciones de comprobacion de direccion de la mirada de los bichos *******************+

    static bool CompruebaEstaEncaradoAPosicion(CDummy pDummyAEncarar, TVector3 PosicionHacia, float fAnguloMargen ) {
        // Facing is the dummy's base angle plus its relative angle. The 2D vector to the target
        // becomes an angle, and its distance to that facing is compared with the margin in
        // degrees; z is ignored. For example, facing 90°, target direction 100° and margin 15°
        // give a distance of 10°, so the result is true.
        TAngulo Ang = default(TAngulo);
        TAngulo Orientacion = default(TAngulo);

        Orientacion.SetSuma(pDummyAEncarar.GetAnguloBase(), pDummyAEncarar.GetAnguloRel());

        TVector2 V = new TVector2();
        V.x=PosicionHacia.x-pDummyAEncarar.GetPos().x;
        V.y=PosicionHacia.y-pDummyAEncarar.GetPos().y;

        Ang.SetFromVector( V.x, V.y );
        Ang.CopyFrom(Ang.GetDistancia( Orientacion ));

        return (Ang.EsMenorQue( TAngulo.MakeAnguloGrados(fAnguloMargen) ));
    }

    static bool CompruebaEstaEncaradoAPosicion(CBicho pBichoAEncarar, TVector3 PosicionHacia, float fAnguloMargen ) {
        bool bRes;

        // A character looking through a window is judged by its dummy's orientation instead of its
        // own angle.
        if (pBichoAEncarar.CompruebaEstaMirandoPorVentana()){
            bRes = CompruebaEstaEncaradoAPosicion(pBichoAEncarar.GetDummy(), PosicionHacia, fAnguloMargen);
        }else{
            TAngulo Ang = default(TAngulo);

            TVector2 V = new TVector2();
            V.x=PosicionHacia.x-pBichoAEncarar.GetPos().x;
            V.y=PosicionHacia.y-pBichoAEncarar.GetPos().y;

            Ang.SetFromVector( V.x, V.y );
            Ang.CopyFrom(Ang.GetDistancia( pBichoAEncarar.GetAngulo() ));

            bRes = (Ang.EsMenorQue( TAngulo.MakeAnguloGrados(fAnguloMargen) ));
        }

        return bRes;
    }

    static TAngulo GetAnguloEntre(CBicho pBicho, TDescriptorPosicion DescPos) {
        // Gives the angular distance between the character's heading and the direction to DescPos,
        // using only x and y.
        TVector3 Pos = pBicho.GetPos();
        TAngulo Ang = default(TAngulo);

        Ang.SetFromVector( DescPos.Posicion.x-Pos.x, DescPos.Posicion.y-Pos.y );
        return Ang.GetDistancia( pBicho.GetAngulo() );
    }

    static TAngulo GetAnguloEntre(CDummy pDummy, TDescriptorPosicion DescPos) {
        TVector3 Pos = pDummy.GetPos();
        TAngulo Ang = default(TAngulo);

        Ang.SetFromVector( DescPos.Posicion.x-Pos.x, DescPos.Posicion.y-Pos.y );

        TAngulo Orientacion = default(TAngulo);
        // This dummy variant sums GetAngulo and GetAnguloBase, whereas
        // CompruebaEstaEncaradoAPosicion sums GetAnguloBase and GetAnguloRel.
        Orientacion.SetSuma(pDummy.GetAngulo(), pDummy.GetAnguloBase());

        return Ang.GetDistancia( Orientacion );
    }

    static bool CompruebaBichoEncaradoAPosicion(CBicho pBicho, TDescriptorPosicion DescPos, TAngulo AngMargen){
        // The position counts as faced when the margin is greater than the angular distance from
        // GetAnguloEntre.
        return (AngMargen.EsMayorQue( GetAnguloEntre(pBicho, DescPos ) ));
    }

    static bool CompruebaDummyEncaradoAPosicion(CDummy pDummy, TDescriptorPosicion DescPos, TAngulo AngMargen){
        return (AngMargen.EsMayorQue( GetAnguloEntre(pDummy, DescPos ) ));
    }

    //************* Funciones de comprobacion de visibilidad de bichos *****************************

    static TDescriptorPosicion GetDescPosBichoParaCamara(CBicho pBicho){
        TDescriptorPosicion DescPos = new TDescriptorPosicion();
        // pSector is nulled first so that, when no look-through case below matches, the later test
        // sends control to the enclosure fallbacks. The look-through cases are checked in fixed
        // order (ladder access, ladder, door, window), and the first match wins.
        DescPos.pSector = null;

        if (pBicho.CompruebaEstaMirandoPorAccesoEscala()){
            DescPos.CopyFrom( pBicho.GetPosALaQueMiroPorAccesoEscala() );
        }else if (pBicho.CompruebaEstaMirandoPorEscala()){
            DescPos.CopyFrom( pBicho.GetPosALaQueMiroPorEscala() );
        }else if (pBicho.CompruebaEstaMirandoPorPuerta()){
            DescPos.CopyFrom( pBicho.GetPosALaQueMiroPorPuerta() );
        }else if (pBicho.CompruebaEstaMirandoPorVentana()){
            DescPos.CopyFrom( pBicho.GetPosALaQueMiroPorVentana() );
        }

        if (DescPos.pSector!=null){
            // If the looked-at scenario has a subjective-view description, the camera stays on the
            // character itself rather than on the peeked position.
            if (GetDescEscenarioSiEsMirarEnSubjetiva(DescPos.pSector.GetIndiceEscenario())!=null){
                DescPos.CopyFrom( pBicho.GetDescPos_INSTANCE() );
            }
        }else if (pBicho.GetBichoHabitaculoEnElQueEsta()!=null){
            DescPos.CopyFrom( pBicho.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE() );
        }else if (pBicho.GetVehiculoInteriorEnElQueEsta()!=null){        
            DescPos.CopyFrom( pBicho.GetVehiculoInteriorEnElQueEsta().GetDescPos_INSTANCE() );
        }else if (pBicho.GetBichoContenedorEnElQueEsta()!=null){
            DescPos.CopyFrom( pBicho.GetBichoContenedorEnElQueEsta().GetDescPos_INSTANCE() );
        }else{
            DescPos.CopyFrom( pBicho.GetDescPos_INSTANCE() );
        }

        return DescPos;
    }

    static bool EsAliadoApuntandoPorVentana(CBicho pBicho) {
        // This and EsAliadoCotilleandoPorVentana differ only in the dummy's visibility, so for a
        // given character at most one of them is true.
        return pBicho.CompruebaEstaMirandoPorVentana()    &&    pBicho.GetDummy().GetVisibleParaVista();
    }
    
    static bool EsAliadoCotilleandoPorVentana(CBicho pBicho) {
        return pBicho.CompruebaEstaMirandoPorVentana() && !(pBicho.GetDummy().GetVisibleParaVista());
    }

    static bool BichoVisibleDesdeObservador(CBicho pBicho, TAngulo AngGiro, TAngulo AngInclinacion){
        // Visibility is judged at the camera descriptor rather than the raw position, so a peeking
        // or enclosed character is judged where the camera would go.
        return PosicionVisibleDesdeObservador( GetDescPosBichoParaCamara(pBicho), AngGiro, AngInclinacion);
    }

    static bool VentanaDramaticaTapa(TVector2 v2PosMapa) {
        // Projects a map position into viewer coordinates through the selected world viewer, then
        // tests it against the dramatic window rectangle.
        CGestorVentanasVisor GestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
        CTransformacionVisor rTransVisor = GestorVentanasVisor.GetVisorMundoSeleccionado().GetTransformacionVisor();

        TVectorI2 MapaHuyendoShy=new TVectorI2();
        rTransVisor.MapaAVisor(ref MapaHuyendoShy, v2PosMapa);

        return GlobalMembers.RectContains( GestorVentanasVisor.GetRectVentanaDramatica(), MapaHuyendoShy.x, MapaHuyendoShy.y );
    }

    static void SeleccionaGiroEInclinacionPorDefecto(TDescriptorPosicion DescPos, ref TAngulo pAngGiro, ref TAngulo pAngInclinacion ) {
        // The default angles, in degrees, come from the sector's scenario, or from its parent
        // scenario when it has one.
        CDescEscenario pDesc = GetDescEscenario(GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPos.pSector));
        pAngGiro.SetGrados(pDesc.GetAnguloCamaraDefecto());
        pAngInclinacion.SetGrados(pDesc.GetInclinacionDefecto());
    }

    static bool CentraVisorEnPosicionProgresivamente(TDescriptorPosicion DescPosAnterior, TDescriptorPosicion DescPosACentrar, TAngulo AngGiro, TAngulo AngInclinacion ) {
        // Progressive centring starts only when the destination is visible with the given angles.
        // The return value lets callers take another route when it is false.
        bool bDestinoPosibleDeVerSinBypass = PosicionVisibleDesdeObservador(DescPosACentrar, AngGiro, AngInclinacion);

        if (bDestinoPosibleDeVerSinBypass){
            GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosACentrar.pSector);
            Globals.g_pJuego.GetGestorVentanasVisor().CentraEnMundoProgresivamente(DescPosAnterior.Posicion, DescPosACentrar.Posicion, 
                                                                                    GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosACentrar.pSector), 
                                                                                    AngGiro.GetGrados(), AngInclinacion.GetGrados(), 1);
        }

        return bDestinoPosibleDeVerSinBypass;
    }

    static void GetParametrosCamaraDeVentana( TInfoVentana pInfoVentana, TDescriptorPosicion pDescPos, ref TAngulo pAngGiro ) {
      // The camera target is the window's destination point and sector. The turn is its best
      // camera angle when one exists; otherwise it is the destination angle plus 90°, so 30° gives
      // 120°.
      pDescPos.Posicion = pInfoVentana.GetPosDestino();
      pDescPos.pSector  = pInfoVentana.GetSectorDestino();

      if (pInfoVentana.HayAnguloCamara()){
          pAngGiro.Set( pInfoVentana.GetMejorAnguloCamara());
      }else{
          TAngulo pAng90 = default(TAngulo);
          pAng90.SetSuma(pInfoVentana.GetAnguloDestino(), TAngulo.c_90_Ang);
          pAngGiro.Set(pAng90);
      }
    }

    static void GetParametrosCamaraDePuerta( TInfoPuerta pInfoPuerta, TDescriptorPosicion pDescPos, ref TAngulo pAngGiro ) {
      // Same rule as for windows: the best camera angle, or the destination angle plus 90°.
      pDescPos.Posicion = pInfoPuerta.GetPosDestino();
      pDescPos.pSector  = pInfoPuerta.GetSectorDestino();
      
      if (pInfoPuerta.HayAnguloCamara()){
          pAngGiro.Set( pInfoPuerta.GetMejorAnguloCamara());
      }else{
          TAngulo pAng90 = default(TAngulo);
          pAng90.SetSuma(pInfoPuerta.GetAnguloDestino(), TAngulo.c_90_Ang);
          pAngGiro.Set(pAng90);
      }
    }

    static void GetParametrosCamaraDeEscala( TInfoEscala pInfoEscala, TDescriptorPosicion pDescPos, ref TAngulo pAngGiro) {
      // Uses the climbing point and the climb-side sector in the other scenario, with the climb
      // angle; there is no fallback angle.
      pDescPos.Posicion = pInfoEscala.GetPuntoSubida();
      pDescPos.pSector  = pInfoEscala.GetSectorSubidaOtroEscenario();
      pAngGiro.Set(pInfoEscala.GetAnguloSubida());      
    }

    static void GetParametrosCamaraDeGancho( TInfoGancho pInfoGancho, TDescriptorPosicion pDescPos, ref TAngulo pAngGiro) {
      // Only a hook hanging on a window changes the outputs: the camera takes the sibling window's
      // position, sector and angle. In every other case pDescPos and pAngGiro keep the values the
      // caller passed in.
      if (pInfoGancho!=null){
        if (pInfoGancho.EstaColgadoAVentana()){
          CBicho pVentana = ((TInfoVentana)(pInfoGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial())).GetHermano();
          if (pVentana!=null){
            pDescPos.Posicion = pVentana.GetPos();
            pDescPos.pSector  = pVentana.GetSector();
            pAngGiro.Set(pVentana.GetAngulo());
          }
        }
      }
    }

    static void GetParametrosCamaraDeAccesoEscala( TInfoAccesoEscala pInfoAccesoEscala, TDescriptorPosicion pDescPos, ref TAngulo pAngGiro) {
      // Goes from the access to its ladder and uses the ladder's top point and top sector, with
      // the climb angle.
      TInfoEscala pInfoEscala = (TInfoEscala)(pInfoAccesoEscala.GetEscala().GetInfoEspecial());
      pDescPos.Posicion = pInfoEscala.GetPuntoAlto();
      pDescPos.pSector  = pInfoEscala.GetSectorAlto();
      pAngGiro.Set(pInfoEscala.GetAnguloSubida());     
    }

    static void GetParametrosCamaraDeTransfer( CBicho pTransfer, TDescriptorPosicion pDescPos, ref TAngulo pAngGiro) {

    // A null transfer, missing info or an unlisted type leaves pInfoEspecial null, and the sector
    // is then cleared below so callers can tell that no camera parameters were set.
    object pInfoEspecial = (pTransfer != null) ? pTransfer.GetInfoEspecial() : null;

    if (pInfoEspecial != null){
        switch (pTransfer.GetTipoBicho()) {
            case TipoBicho.TPB_VENTANA:
                GetParametrosCamaraDeVentana((TInfoVentana)pInfoEspecial, pDescPos, ref pAngGiro);
                break;
            case TipoBicho.TPB_PUERTA:
                GetParametrosCamaraDePuerta((TInfoPuerta)pInfoEspecial, pDescPos, ref pAngGiro);
                break;
            case TipoBicho.TPB_ESCALA:
                GetParametrosCamaraDeEscala((TInfoEscala)pInfoEspecial, pDescPos, ref pAngGiro);
                break;
            case TipoBicho.TPB_ACCESOESCALA:
                GetParametrosCamaraDeAccesoEscala((TInfoAccesoEscala)pInfoEspecial, pDescPos, ref pAngGiro);
                break;
            case TipoBicho.TPB_GANCHO:
                GetParametrosCamaraDeGancho((TInfoGancho)pInfoEspecial, pDescPos, ref pAngGiro);
                break;
            default: 
                // Clearing the reference here sends unlisted types into the sector reset below.
                pInfoEspecial = null;
                break;
        }
    }

        if (pInfoEspecial == null) {
            pDescPos.pSector = null;
        }
    }

    static TAngulo GetAnguloTransformador(TAngulo AngOrig, TAngulo AngDest ) {
        TAngulo AngGiroTeorico=default(TAngulo);
        // The turn from orig to dest is taken first, then 180° is subtracted. For example, orig
        // 30° and dest 100° give 70°, then 70° − 180° = −110°, before whatever range handling
        // TAngulo applies.
        AngGiroTeorico.SetResta(AngDest, AngOrig);
        AngGiroTeorico.SetResta(AngGiroTeorico, TAngulo.c_180_Ang);

        return AngGiroTeorico;
    }
}
