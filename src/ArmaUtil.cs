/*
 * Fills and reads two shot records: an origin record (the firing creature, its position and
 * scenario, whether it leans out of a window) and a shot record whose TipoDisparo selects the kind
 * of target. The Set helpers fill these records, and the Play, Check and ComunicaImpacto helpers
 * later read them to emit sounds at the origin and target and to send the impact message to the
 * hit creature. Separate helpers test a target point against a cylindrical or polygonal collision
 * volume and spawn a bullet of the shooter's initial side into the world. Muzzle flash animations
 * are created, advanced and dropped through a caller-held ref field. Map and world lookups go
 * through Globals.g_pMundo.
 */
using UnityEngine;

public static class ArmaUtil
{
    public static void ArmaUtil_SetInfoOrigen_Null(TAUT_InfoOrigen pInfoOrigen)
    {
        // Clears the origin: an iEscenarioOrigen of -1 marks no scenario, and only the sector of
        // DescPosOrigen is cleared, so its Posicion keeps its old value.
        pInfoOrigen.pBichoOrigen = null;
        pInfoOrigen.bAsomadoOrigen = false;
        pInfoOrigen.DescPosOrigen.pSector = null;
        pInfoOrigen.iEscenarioOrigen = -1;
    }

    public static void ArmaUtil_SetInfoOrigen_Bicho(TAUT_InfoOrigen pInfoOrigen, CBicho pBicho, bool bAsomado)
    {
        pInfoOrigen.pBichoOrigen = pBicho;
        pInfoOrigen.bAsomadoOrigen = bAsomado;
        // When leaning out, position and scenario both come from GetPosALaQueMiroPorVentana, which
        // writes the scenario through the ref argument; the angle it also returns into angAux is
        // not kept.
        if (bAsomado) {
            TAngulo angAux = new TAngulo();
            pInfoOrigen.DescPosOrigen.CopyFrom(pBicho.GetPosALaQueMiroPorVentana(ref pInfoOrigen.iEscenarioOrigen, ref angAux));
        }
        else {
            // Not leaning out: the creature's own descriptor and its m_nEscenario are used
            // directly.
            pInfoOrigen.DescPosOrigen.CopyFrom(pBicho.GetpDescPos());
            pInfoOrigen.iEscenarioOrigen = pBicho.m_nEscenario;
        }
    }

    public static void ArmaUtil_SetInfoDisparo_Null(TAUT_InfoDisparo pInfoDisparo)
    {
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_NULO;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.pSector = null;
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = -1;
    }

    public static void ArmaUtil_SetInfoDisparo_Bicho(TAUT_InfoDisparo pInfoDisparo, CBicho pBicho)
    {
        // The sector is taken from the vehicle compartment creature when the target is inside one,
        // but the position is always the target creature's own GetPos.
        CBicho pBichoHabitaculo = pBicho.GetBichoHabitaculoEnElQueEsta();
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_BICHO;
        pInfoDisparo.pBichoObjetivo = pBicho;
        // The target's dummy is stored even for a creature shot, so ArmaUtil_CheckDisparoADummy
        // can hand it back for a TO_BICHO shot as well.
        pInfoDisparo.pDummyObjetivo = pBicho.GetDummy();
        pInfoDisparo.DescPosObjetivo.pSector = pBichoHabitaculo != null ? pBichoHabitaculo.GetSector() : pBicho.GetSector();
        pInfoDisparo.DescPosObjetivo.Posicion = pBicho.GetPos();
        TAUT_InfoDisparo i = pInfoDisparo;
        i.bHabitaculo = pBichoHabitaculo != null;
        pInfoDisparo.iEscenarioObjetivo = pBicho.m_nEscenario;
    }

    public static void ArmaUtil_SetInfoDisparo_Dummy(TAUT_InfoDisparo pInfoDisparo, CDummy pDummy)
    {
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_DUMMY;
        // The owning creature is stored so that ArmaUtil_ComunicaImpacto can deliver hits on a
        // dummy to the creature that owns it.
        pInfoDisparo.pBichoObjetivo = pDummy.GetBicho();
        pInfoDisparo.pDummyObjetivo = pDummy;
        pInfoDisparo.DescPosObjetivo.CopyFrom(pDummy.GetDescPos());
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = pDummy.GetEscenario();
    }

    public static void ArmaUtil_SetInfoDisparo_Posicion(TAUT_InfoDisparo pInfoDisparo, TVector3 pVecDest, int iEscenario)
    {
        // The sector is looked up from the raw vector in that scenario's map; the descriptor
        // overload below skips this lookup and copies the given sector as it is.
        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(iEscenario);
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_POSICION;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.pSector = pMapa.FindSector3D(pVecDest);
        pInfoDisparo.DescPosObjetivo.Posicion = pVecDest;
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = iEscenario;
    }
    public static void ArmaUtil_SetInfoDisparo_Posicion(TAUT_InfoDisparo pInfoDisparo, TDescriptorPosicion pDescDest, int iEscenario)
    {
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_POSICION;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.CopyFrom(pDescDest);
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = iEscenario;
    }

    public static void ArmaUtil_SetInfoDisparo_Fogueo(TAUT_InfoDisparo pInfoDisparo, TVector3 pVecDest, int iEscenario)
    {
        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(iEscenario);
        // A blank shot with a destination stores a target position like TO_POSICION, but
        // ArmaUtil_CheckDisparoDeFogueo reports it as a blank, so the fogueo logical sound is used
        // instead of ping or disparo.
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_FOGUEO_CONDESTINO;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.pSector = pMapa.FindSector3D(pVecDest);
        pInfoDisparo.DescPosObjetivo.Posicion = pVecDest;
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = iEscenario;
    }
    public static void ArmaUtil_SetInfoDisparo_Fogueo(TAUT_InfoDisparo pInfoDisparo, TDescriptorPosicion pDescDest, int iEscenario)
    {
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_FOGUEO_CONDESTINO;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.CopyFrom(pDescDest);
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = iEscenario;
    }

    public static void ArmaUtil_SetInfoDisparo_Fogueo(TAUT_InfoDisparo pInfoDisparo)
    {
        // A blank shot without a destination is the only type for which
        // ArmaUtil_CheckDisparoConDestino returns false, so no sound is played at a target.
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_FOGUEO_SINDESTINO;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.pSector = null;
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = -1;
    }

    public static void ArmaUtil_SetInfoDisparo_Fallado(TAUT_InfoDisparo pInfoDisparo, TDescriptorPosicion pDescDest)
    {
        // The scenario is derived from the descriptor's sector, so pDescDest.pSector must be
        // non-null here.
        int iEscenario = pDescDest.pSector.GetIndiceEscenario();
        pInfoDisparo.TipoDisparo = TAUT_TipoDisparo.TO_FALLADO;
        pInfoDisparo.pBichoObjetivo = null;
        pInfoDisparo.pDummyObjetivo = null;
        pInfoDisparo.DescPosObjetivo.CopyFrom(pDescDest);
        pInfoDisparo.bHabitaculo = false;
        pInfoDisparo.iEscenarioObjetivo = iEscenario;
    }

    public static void ArmaUtil_ModInfoDisparo_Posicion(TAUT_InfoDisparo pInfoDisparo, TDescriptorPosicion pDescDest)
    {
        // Only the target position changes; the type, target references and scenario stay as they
        // were.
        pInfoDisparo.DescPosObjetivo.CopyFrom(pDescDest);
    }
    public static bool ArmaUtil_TestImpacto_Bicho(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget)
    {
        // Position and angle are read from the creature at call time, so the test uses its current
        // pose.
        CVolColision pVolColision = pBicho.GetVolColision();
        TVector3 volCenter = pBicho.GetPos();
        TAngulo angOrientacionPoly = pBicho.GetAngulo();
        return ArmaUtil_TestImpacto_Volumen(pVolColision, volCenter, angOrientacionPoly, pDescriptorPosTarget);
    }
    public static bool ArmaUtil_TestImpacto_Dummy(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget)
    {
        return true;
    }
    public static bool ArmaUtil_TestImpacto_Volumen(CVolColision pVolColision, TVector3 pVolCenter, TAngulo pangOrientacionPoly, TDescriptorPosicion pDescriptorPosTarget)
    {
        bool bImpacto;
        // A creature with no collision volume is never hit.
        if (pVolColision == null)
        {
            return false;
        }

        CVolColision.FormaVolumen Forma = pVolColision.GetFormaVolumen();
        switch (Forma)
        {
            case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                CVolColisionCilindro pColCilindro;
                pColCilindro = (CVolColisionCilindro)pVolColision;
                // Cylinder test: a hit when the GlobalMembers.DistVector distance from the volume
                // centre to the target is no larger than the radius, so a point exactly on the
                // radius counts as a hit.
                float fDist = GlobalMembers.DistVector(pVolCenter, pDescriptorPosTarget.Posicion);
                float fRadio = pColCilindro.GetRadio();
                bImpacto = fDist <= fRadio;
                break;
            case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                CVolColisionPoligonal pColPoly;
                pColPoly = (CVolColisionPoligonal)pVolColision;
                TVector3 ptemp;
                ptemp = new TVector3();
                TVector2 t2temp;
                t2temp = new TVector2();
                // The offset from centre to target is rotated by minus the orientation angle into
                // the polygon's local frame, and z is ignored. Example: at 90 degrees (cos 0, sin
                // 1), an offset of (0,2) becomes (0*0+2*1, -0*1+2*0) = (2,0), and that local point
                // is passed to IsInside.
                GlobalMembers.SubVector(ref ptemp, pDescriptorPosTarget.Posicion, pVolCenter);
                t2temp.x = (ptemp.x * pangOrientacionPoly.Cos()) + (ptemp.y * pangOrientacionPoly.Sin());
                t2temp.y = (-ptemp.x * pangOrientacionPoly.Sin()) + (ptemp.y * pangOrientacionPoly.Cos());
                bImpacto = pColPoly.GetPoly().IsInside(t2temp);
                break;
            default:
                // An unknown shape reports no hit.
                return false;
        }
        return bImpacto;
    }

    public static void ArmaUtil_SetSonidosDisparo_Null(TAUT_SonidosDisparo pSonidosDisparo)
    {
        // A zero id means no sound, because the play helpers skip any id equal to zero.
        pSonidosDisparo.uSonidoFisico_Disparo = 0;
        pSonidosDisparo.uSonidoLogico_Disparo = 0;
        pSonidosDisparo.uSonidoLogico_Fogueo = 0;
        pSonidosDisparo.uSonidoLogico_Ping = 0;
    }

    //sonidos que se escuchan en los objetivos
    public static void ArmaUtil_PlaySonidosDisparo(TAUT_InfoOrigen pInfoOrigen, TAUT_InfoDisparo pInfoDisparo, TAUT_SonidosDisparo pSonidosDisparo)
    {
        CBicho pBichoOrigen = pInfoOrigen.pBichoOrigen;
        TDescriptorPosicion DescPosLanzamiento = new TDescriptorPosicion();
        // DescPosLanzamiento receives the target descriptor only when the shot has a destination;
        // without one, nothing is played at the target.
        bool bDisparoConDestino = ArmaUtil_CheckDisparoConDestino(pInfoDisparo, DescPosLanzamiento);
        if (bDisparoConDestino)
        {
            bool bDisparoDeFogueo = ArmaUtil_CheckDisparoDeFogueo(pInfoDisparo);
            // A blank uses the fogueo sound and any other shot uses the ping sound; the disparo
            // sound is heard only at the origin.
            uint uSonidoLogico = bDisparoDeFogueo ? pSonidosDisparo.uSonidoLogico_Fogueo : pSonidosDisparo.uSonidoLogico_Ping;
            if (uSonidoLogico != 0)
            {
                PrimSonidos.PlaySonidoLogico(uSonidoLogico, DescPosLanzamiento.Posicion, DescPosLanzamiento.pSector, pBichoOrigen);

                //si se ha acertado a un dummy, añadimos un nuevo ping en la posicion del dummy, ademas del que se ha oido en la del bicho
                CDummy pDummyObjetivo = null;
                // pDummyObjetivo is always filled from the record, but a second ping is played at
                // the dummy's position only when the shot type is TO_DUMMY.
                bool bDisparoADummy = ArmaUtil_CheckDisparoADummy(pInfoDisparo, ref pDummyObjetivo);
                if (bDisparoADummy)
                {
                    PrimSonidos.PlaySonidoLogico(uSonidoLogico, pDummyObjetivo.GetPos(), pDummyObjetivo.GetSector(), pBichoOrigen);
                }
            }
        }
    }

    //sonidos que se escuchan en el origen
    public static void ArmaUtil_PlaySonidosOrigen(TAUT_InfoOrigen pInfoOrigen, TAUT_InfoDisparo pInfoDisparo, TAUT_SonidosDisparo pSonidosDisparo)
    {
        CBicho pBicho = pInfoOrigen.pBichoOrigen;
        // pInfoOrigen.pBichoOrigen must be non-null, because it is dereferenced here without a
        // check.
        CDummy pDummy = pBicho.GetDummy();
        //sonido fisico
        if (pSonidosDisparo.uSonidoFisico_Disparo != 0)
        {
            // The physical sound carries the shooter's token; the extra copy played at the dummy
            // position passes null instead.
            PrimSonidos.PlaySonidoFisicoPos(pSonidosDisparo.uSonidoFisico_Disparo, pBicho.GetPos(), pBicho.m_nEscenario, pBicho.GetToken(), 0.75f);

            //si he disparado asomado a una ventana, me oigo el sonido dos veces: en mi posicion GDE y en la del dummy
            if (pInfoOrigen.bAsomadoOrigen)
            {
                PrimSonidos.PlaySonidoFisicoPos(pSonidosDisparo.uSonidoFisico_Disparo, pDummy.GetPos(), pDummy.GetEscenario(), null, 0.75f);
            }
        }

        //sonido logico
        bool bDisparoDeFogueo = ArmaUtil_CheckDisparoDeFogueo(pInfoDisparo);
        // The origin hears the disparo sound, unlike the target side, which hears ping; blanks use
        // the fogueo sound in both places.
        uint uSonidoLogico = bDisparoDeFogueo ? pSonidosDisparo.uSonidoLogico_Fogueo : pSonidosDisparo.uSonidoLogico_Disparo;
        if (uSonidoLogico != 0)
        {
            PrimSonidos.PlaySonidoLogico(uSonidoLogico, pBicho.GetPos(), pBicho.GetSector(), pBicho);

            //si he disparado asomado a una ventana, me oigo el sonido dos veces: en mi posicion GDE y en la del dummy
            if (pInfoOrigen.bAsomadoOrigen)
            {
                PrimSonidos.PlaySonidoLogico(uSonidoLogico, pDummy.GetPos(), pDummy.GetSector(), pBicho);
            }
        }
    }

    public static bool ArmaUtil_NotificaBalaEnPos(CBicho pBicho, bool bPorVentana,
                        CImpacto.TTipoImpacto TipoImpacto, bool bFogueo,   //Tipo/fogueo indican la bala que dispara
                        TVector3 pVecDest, int iEscenario, bool bDanioEspecifico, uint uDanioEspecifico)  //disparamos a posicion generica 3d sin volumen)
    {
        CMundoSectores pMundoSectores = Globals.g_pMundo.GetMundoSectores();
        // The sector is found from the vector in the scenario's map, and the call then goes to the
        // descriptor overload below.
        TSector pSector = pMundoSectores.GetMapa(iEscenario).FindSector3D(pVecDest);
        TDescriptorPosicion tempDescriptorPos = new TDescriptorPosicion();
        tempDescriptorPos.pSector = pSector;
        tempDescriptorPos.Posicion = pVecDest;
        return ArmaUtil_NotificaBalaEnDescPos(pBicho, bPorVentana, TipoImpacto, bFogueo, tempDescriptorPos, bDanioEspecifico, uDanioEspecifico);
    }
    public static bool ArmaUtil_NotificaBalaEnDescPos(CBicho pBicho, bool bPorVentana,
                        CImpacto.TTipoImpacto TipoImpacto, bool bFogueo,   //Tipo/fogueo indican la bala que dispara
                        TDescriptorPosicion pDescriptorPosTarget, bool bDanioEspecifico, uint uDanioEspecifico)  //disparamos a posicion generica 3d sin volumen)
    {
        CBala pIfBala = null;
        bool bHedisparado = true;
        // The bullet class is chosen from the shooter's initial side; a side other than these
        // three leaves pIfBala null, and no bullet is placed.
        switch (pBicho.GetTipoBandoInicial())
        {
            case TipoBando.TBA_ALIADO:
                pIfBala = new CBalaAliada();
                break;
            case TipoBando.TBA_ALEMAN:
                pIfBala = new CBalaAlemana();
                break;
            case TipoBando.TBA_NEUTRAL:
                pIfBala = new CBalaNeutral();
                break;
        }

        //Ponemos bala en mundo
        if (pIfBala!=null && (pIfBala.Init(pBicho, pDescriptorPosTarget.Posicion, pDescriptorPosTarget.pSector, TipoImpacto, bPorVentana, false, true,
            bDanioEspecifico, uDanioEspecifico) == 0) && (Globals.g_pMundo.MeteBalaEnMundo(pIfBala) == 0))
        {
            pIfBala.Start(bFogueo);
            bHedisparado = false;
        }

        if (bHedisparado && pIfBala != null)
        {
            pIfBala = null;
        }
        // The return value is false once a bullet has been placed and started, and true if no
        // bullet class matched, Init failed or MeteBalaEnMundo failed.
        return bHedisparado;
    }

    //comunicamos el impacto al bicho atacado
    //No se comunica nada a dummy porque el bicho se entera
    public static void ArmaUtil_ComunicaImpacto(TAUT_InfoOrigen pInfoOrigen, TAUT_InfoDisparo pInfoDisparo, CImpacto pImpacto)
    {
        CBicho pBichoObjetivo=null;
        TAUT_TipoDisparo TipoDisparo=pInfoDisparo.TipoDisparo;
        // Only TO_BICHO and TO_DUMMY pick a recipient; for every other shot type pBichoObjetivo
        // stays null and no message is sent.
        switch(TipoDisparo){
            case TAUT_TipoDisparo.TO_BICHO: 
                pBichoObjetivo=pInfoDisparo.pBichoObjetivo;			
                break;
            case TAUT_TipoDisparo.TO_DUMMY: 
                pBichoObjetivo=pInfoDisparo.pBichoObjetivo;		//<-- todos los disparos a dummy comunican al bicho propietario
                break;
        }
		
        if(pBichoObjetivo!=null){
            TMsgImpacto MsgImpacto=new TMsgImpacto();
            // The message carries a copy of the origin descriptor and the shooter, and pDummy is
            // always null even when the shot hit a dummy.
            MsgImpacto.DescPosOrigen.CopyFrom(pInfoOrigen.DescPosOrigen);
            MsgImpacto.pBicho=pInfoOrigen.pBichoOrigen;
            MsgImpacto.pDummy=null;
            MsgImpacto.pImpacto=pImpacto;
            pBichoObjetivo.RecibeMensaje(TMensaje.MSG_ERES_IMPACTADO, MsgImpacto);
        }
    }

    public static void ArmaUtil_RunFogonazoFX(ref CVisualSimpleAnimation ppVSG_Fogonazo)
    {
        if (ppVSG_Fogonazo != null)
        {
            // The animation advances one step per call; once it reports finished, the caller's
            // field is set to null, so later calls do nothing until a new flash is created.
            ppVSG_Fogonazo.Run();
            if (ppVSG_Fogonazo.IsFinished())
            {
                ArmaUtil_DestruyeFogonazoFX(ref ppVSG_Fogonazo);
            }
        }
    }
    public static void ArmaUtil_DestruyeFogonazoFX(ref CVisualSimpleAnimation ppVSG_Fogonazo)
    {
        ppVSG_Fogonazo = null;
    }
    public static void ArmaUtil_CreaFogonazoFX(ref CVisualSimpleAnimation ppVSG_Fogonazo, TVector3 pvecPos, int iEscenario, string pszRes)
    {
        CEscenarioMundoVisual pEmv = Globals.g_pMundo.GetDescEscenario(iEscenario).GetEmv();
        CGraphicsResourceLibrary pRes = Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary();
        ppVSG_Fogonazo = new CVisualSimpleAnimation();
        // If Init returns nonzero, the caller's ref field is set to null, so callers test for null
        // to detect a failed creation.
        if (ppVSG_Fogonazo.Init(pEmv, pvecPos, 10, pRes, pRes.GetBitmapIndex(pszRes), 7, 5, 0.5f) != 0)
        {
            ppVSG_Fogonazo = null;
        }
    }

    public static bool ArmaUtil_CheckDisparoConDestino(TAUT_InfoDisparo pInfoDisparo, TDescriptorPosicion pDescPosDest = null)
    {
        // Every type except TO_FOGUEO_SINDESTINO counts as having a destination, including
        // TO_NULO, TO_FALLADO and blanks with a destination.
        bool bConDestino = pInfoDisparo.TipoDisparo != TAUT_TipoDisparo.TO_FOGUEO_SINDESTINO;
        if (pDescPosDest != null && bConDestino)
        {
            pDescPosDest.CopyFrom(pInfoDisparo.DescPosObjetivo);
        }
        return bConDestino;
    }
    public static bool ArmaUtil_CheckDisparoADummy(TAUT_InfoDisparo pInfoDisparo, ref CDummy ppDummy)
    {
        bool bADummy = pInfoDisparo.TipoDisparo == TAUT_TipoDisparo.TO_DUMMY;
        // ppDummy is assigned even when the result is false, so callers should use it only on a
        // true result.
        ppDummy = pInfoDisparo.pDummyObjetivo;
        return bADummy;
    }
    public static bool ArmaUtil_CheckDisparoDeFogueo(TAUT_InfoDisparo pInfoDisparo)
    {
        bool fogueo1 = pInfoDisparo.TipoDisparo == TAUT_TipoDisparo.TO_FOGUEO_CONDESTINO;
        bool fogueo2 = pInfoDisparo.TipoDisparo == TAUT_TipoDisparo.TO_FOGUEO_SINDESTINO;
        return fogueo1 || fogueo2;
    }

    public static bool ArmaUtil_CheckDisparoABicho(TAUT_InfoDisparo pInfoDisparo)
    {
        return pInfoDisparo.TipoDisparo == TAUT_TipoDisparo.TO_BICHO;
    }
}
