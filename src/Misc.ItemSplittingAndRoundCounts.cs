/*
 * Splits one item off a stacked inventory item and builds fresh items from macro text. Most Coge
 * methods check that the source's type-specific count (from GetInfoEspecial) is above one, create
 * a new item with a Crea method, and then lower the source count by one; they return null when
 * nothing is taken. A few split by contents instead: CogeUnCargadorDelArma and
 * CogeCargadorDelCargador move bullets, and CogeTrapoDelUniforme moves patches. NumBalas,
 * NumUnidades and OcupaIgualAlFusionarse read counts and fusion footprint by item type.
 */
using System.Globalization;
using UnityEngine;
using System;

public partial class Misc
{
  /// <summary>
  /// Builds a food tin at the origin of the EXTERIOR scene from a LATACOMIDA macro. The steps here
  /// are the sequence every Crea method in this class repeats: get an automatic name, format the
  /// macro, parse it, Init and PostInit an item, register it, then unload the macro.
  /// </summary>
  public static CBicho CreaLataComida()
  {
    CMsb Lametemachos = null;
    String Buffer = "";
    CToken pToken = new CToken();
    // GetName writes an automatically generated name, built from the seed string, into pToken, and
    // that name becomes the macro's Token field.
    Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(pToken, "13ADIMOCATAL13");
    Buffer = string.Format(CultureInfo.InvariantCulture, " MACRO LATACOMIDA " + " Token {0} " + " PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ] " + " ENDMACRO ", pToken.GetString());
    // The macro is parsed with the mission macro manager when a game object exists, and with null
    // otherwise; the conditional keeps a null g_pJuego from being dereferenced.
    CInfoCMsb InfoMacro = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(Buffer), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
    Lametemachos = InfoMacro.GetMsb();
    CBicho pBicho = new CBicho();
    pBicho.Init(Lametemachos, null);
    pBicho.PostInit();
    pBicho.SetPintable(true);
    Globals.g_pMundo.MeteBichoEnMundo(pBicho);
    // 197u is the list argument also used by CreaBreadcrumb and CreaArma; CreaBotiquin passes 193u
    // and CreaEscalaSabana passes 129u.
    Globals.g_pMundo.MeteBichoEnListas(pBicho, 197u, true);
    // The macro info is released only after Init has taken the CMsb drawn from it and the item has
    // been registered.
    Globals.g_pGestorCMsb.UnLoadMsb(InfoMacro);
    return pBicho;
  }
  /// <summary>
  /// Builds a breadcrumb from the same LATACOMIDA macro, placed at posMundo in the crumb's scene,
  /// hidden, and retyped as a breadcrumb that carries crumb.
  /// </summary>
  public static CBicho CreaBreadcrumb(TVector3 posMundo, LevelData.BreadCrumb crumb)
  {
    // The coordinates are formatted with InvariantCulture, so a value such as 1.5 is written as
    // "1.5" on any locale.
    String sMundo = string.Format(CultureInfo.InvariantCulture, ".XYZ ( {0} {1} {2} ) .ESC ", posMundo.x, posMundo.y, posMundo.z) + Globals.g_pMundo.GetNameEscenarioMundoVisual(crumb.m_scenarioID);
    CToken pToken = new CToken();
    Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(pToken, "13ADIMOCATAL13");
    String Buffer = string.Format(CultureInfo.InvariantCulture, " MACRO LATACOMIDA " + " Token {0} " + " PosMundo [ {1} ] " + " ENDMACRO ", pToken.GetString(), sMundo);
    CInfoCMsb InfoMacro = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(Buffer), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
    CMsb Lametemachos = InfoMacro.GetMsb();
    CBicho pBicho = new CBicho();
    pBicho.Init(Lametemachos, null);
    pBicho.PostInit();
    // Unlike the other Crea methods, this item is not made drawable.
    pBicho.SetPintable(false);
    // SetTipoBicho replaces the type that the macro gave the item, and SetEscenario ties it to the
    // crumb's scene. Both run before the item enters the world.
    pBicho.SetTipoBicho(TipoBicho.TPB_BREADCRUMB, crumb);
    pBicho.SetEscenario(crumb.m_scenarioID);
    Globals.g_pMundo.MeteBichoEnMundo(pBicho);
    Globals.g_pMundo.MeteBichoEnListas(pBicho, 197u, true);
    Globals.g_pGestorCMsb.UnLoadMsb(InfoMacro);
    return pBicho;
  }
  /// <summary>
  /// Builds a first-aid kit holding one dose (CantDeDosis 1). CogeBotiquinDeBotiquin relies on this
  /// to move exactly one dose per split.
  /// </summary>
  public static CBicho CreaBotiquin()
  {
    CMsb Lametemachos = null;
    String Buffer = "";
    CToken pToken = new CToken();
    Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(pToken, "13NIUQITOB13");
    Buffer = String.Format(CultureInfo.InvariantCulture, " MACRO BOTIQUIN " + " Token {0} " + " PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ] " + " CantDeDosis 1 " + " ENDMACRO ", pToken.GetString());
    CInfoCMsb InfoMacro = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(Buffer), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
    Lametemachos = InfoMacro.GetMsb();
    CBicho pBicho = new CBicho();
    pBicho.Init(Lametemachos, null);
    pBicho.PostInit();
    pBicho.SetPintable(true);
    Globals.g_pMundo.MeteBichoEnMundo(pBicho);
    Globals.g_pMundo.MeteBichoEnListas(pBicho, 193u, true);
    Globals.g_pGestorCMsb.UnLoadMsb(InfoMacro);
    return pBicho;
  }
  /// <summary>
  /// Splits one weapon off a stack. For example, a stack of 3 pistols returns a new pistol and
  /// keeps 2. A stack of 1, a null argument, or a type that is not listed returns null and leaves
  /// the stack unchanged.
  /// </summary>
  public static CBicho CogeUnArmaDelArma(CBicho pArma)
  {
    CBicho pArmaCogida = null;
    if (pArma != null)
    {
      // The info object is cast straight to TInfoArma, so the argument must be an item whose info
      // is a TInfoArma.
      TInfoArma pInfoArma = (TInfoArma)pArma.GetInfoEspecial();
      if (pInfoArma != null)
      {
        if (pInfoArma.uNumUnidades > 1)
        {
          bool bSeCoge = true;
          // The new weapon keeps the stack's bArmaJapo flag, which decides which of the two
          // macro-name tables CreaArma reads.
          bool bTipoJapo = pInfoArma.bArmaJapo;
          switch (pArma.GetTipoBicho())
          {
            case TipoBicho.TPB_PISTOLA:
              pArmaCogida = CreaArma(TTipoArma.ARMA_PISTOLA, bTipoJapo);
              break;
            case TipoBicho.TPB_RIFLE:
              pArmaCogida = CreaArma(TTipoArma.ARMA_RIFLECORTO, bTipoJapo);
              break;
            case TipoBicho.TPB_RIFLEFRANCO:
              pArmaCogida = CreaArma(TTipoArma.ARMA_RIFLE, bTipoJapo);
              break;
            case TipoBicho.TPB_METRALLETA:
              pArmaCogida = CreaArma(TTipoArma.ARMA_METRALLETA, bTipoJapo);
              break;
            case TipoBicho.TPB_BAZOOKA:
              pArmaCogida = CreaArma(TTipoArma.ARMA_BAZOOKA, bTipoJapo);
              break;
            case TipoBicho.TPB_ARPON:
              pArmaCogida = CreaArma(TTipoArma.ARMA_ARPON, bTipoJapo);
              break;
            default:
              bSeCoge = false;
              break;
          }
          if (bSeCoge)
          {
            // The count drops only for a recognised weapon type. The weapon taken comes from
            // CreaArma with 0 bullets and 1 unit, so no ammunition moves with it.
            pInfoArma.uNumUnidades--;
          }
        }
      }
    }
    return pArmaCogida;
  }
  /// <summary>
  /// Pulls one magazine's worth of bullets out of a weapon with limited ammunition and puts them
  /// into a new magazine item. It returns null, leaving the weapon untouched, when the weapon has 1
  /// bullet or fewer, or exactly 32000.
  /// </summary>
  public static CBicho CogeUnCargadorDelArma(CBicho pArma)
  {
    CBicho pCargadorCogido = null;

    if (pArma != null)
    {
      if (EsArmaConMunicionLimitada(pArma))
      {
        TInfoArma pInfoArma = (TInfoArma)pArma.GetInfoEspecial();
        if (pInfoArma != null)
        {
          // Si no hay cargadores no puede sacar cargadores.
          if (pInfoArma.uNumBalas > 1 && pInfoArma.uNumBalas != 32000u)
          {
            bool bSeCoge = true;
            switch (pArma.GetTipoBicho())
            {
              case TipoBicho.TPB_PISTOLA:
                pCargadorCogido = CreaCargador(TTipoArma.ARMA_PISTOLA, 0, 0, false);
                break;
              case TipoBicho.TPB_RIFLE:
                pCargadorCogido = CreaCargador(TTipoArma.ARMA_RIFLECORTO, 0, 0, false);
                break;
              case TipoBicho.TPB_RIFLEFRANCO:
                pCargadorCogido = CreaCargador(TTipoArma.ARMA_RIFLE, 0, 0, false);
                break;
              case TipoBicho.TPB_METRALLETA:
                pCargadorCogido = CreaCargador(TTipoArma.ARMA_METRALLETA, 0, 0, false);
                break;
              case TipoBicho.TPB_BAZOOKA:
                pCargadorCogido = CreaCargador(TTipoArma.ARMA_BAZOOKA, 0, 0, false);
                break;
              case TipoBicho.TPB_ARPON:
                pCargadorCogido = CreaCargador(TTipoArma.ARMA_ARPON, 0, 0, false);
                break;
              default:
                bSeCoge = false;
                break;
            }
            if (bSeCoge)
            {
              // The amount taken is the new magazine's own uNumBalas, as CreaCargador set it.
              TInfoCargador pInfoCargador = (TInfoCargador)pCargadorCogido.GetInfoEspecial();
              if (pInfoCargador != null)
              {
                // Example: if the new magazine holds 8, a weapon with 20 bullets drops to 12. A
                // weapon with 5 bullets gives all 5 to the magazine and drops to 0. Comparing
                // first keeps the unsigned subtraction from going below zero.
                if (pInfoArma.uNumBalas > pInfoCargador.uNumBalas)
                {
                  pInfoArma.uNumBalas -= pInfoCargador.uNumBalas;
                }
                else
                {
                  pInfoCargador.uNumBalas = pInfoArma.uNumBalas;
                  pInfoArma.uNumBalas = 0;
                }
              }
            }
          }
        }
      }
    }
    return pCargadorCogido;
  }
  /// <summary>
  /// Splits one mine off a stack. The new mine is created at the stack's position descriptor, and
  /// it is anti-tank exactly when the stack is TPB_MINACONTRACARRO.
  /// </summary>
  public static CBicho CogeMinaDeLaMina(CBicho pMina)
  {
    CBicho pMinaCogida = null;
    if (pMina != null)
    {
      TBombaInfo pInfoMina = (TBombaInfo)pMina.GetInfoEspecial();

      if (pInfoMina != null)
      {
        if (pInfoMina.GetNumUnidades() > 1)
        {
          CBicho pMinaAux;
          pMinaAux = CreaMina(pMina.GetDescPos_INSTANCE(), pMina.GetTipoBicho() == TipoBicho.TPB_MINACONTRACARRO) ;

          if (pMinaAux != null)
          {
            pMinaCogida = pMinaAux;
            // The count is lowered only after CreaMina has returned an item, so a failed creation
            // leaves the stack as it was.
            pInfoMina.SetNumUnidades(pInfoMina.GetNumUnidades() - 1);
          }
        }
      }
    }
    return pMinaCogida;
  }
  /// <summary>
  /// Splits a magazine by bullets rather than by units: a new magazine of the same TipoCargador
  /// takes its default load out of the source.
  /// </summary>
  public static CBicho CogeCargadorDelCargador(CBicho pCargador)
  {
    CBicho pCargadorCogido = null;

    if (pCargador != null)
    {
      TInfoCargador pInfoCargadorOrigen = (TInfoCargador)pCargador.GetInfoEspecial();
      if (pInfoCargadorOrigen != null)
      {
        // Creamos un cargador cualquiera para copiar su info
        CBicho pCargadorAux;
        pCargadorAux = CreaCargador(pInfoCargadorOrigen.TipoCargador, 0,0, false);
        if (pCargadorAux != null)
        {
          TInfoCargador pInfoCargadorAux =   (TInfoCargador)pCargadorAux.GetInfoEspecial();
          if (pInfoCargadorAux != null)
          {
            // Example: with a default load of 8, a source holding 15 becomes 7 and the new
            // magazine is returned. A source holding 8 or fewer is left unchanged, because the
            // split needs strictly more than one full load.
            if (pInfoCargadorAux.uNumBalas < pInfoCargadorOrigen.uNumBalas)
            {
              pInfoCargadorOrigen.uNumBalas -= pInfoCargadorAux.uNumBalas;
              pCargadorCogido = pCargadorAux;
            }
            else
            {
              // sin balas en el cargador, no sacamos cargador
              Globals.g_pMundo.SentenciaBicho(pCargadorAux);
            }
          }
        }
      }
    }
    return pCargadorCogido;
  }
  /// <summary>
  /// Splits one grenade off a stack holding more than one. The gas, smoke and molotov methods that
  /// follow repeat this pattern with their own info type and Crea method.
  /// </summary>
  public static CBicho CogeGranadaDeLaGranada(CBicho pGranada)
  {
    CBicho pGranadaCogida = null;
    if (pGranada != null)
    {
      TInfoGranada pInfocGranada = (TInfoGranada)pGranada.GetInfoEspecial();

      if (pInfocGranada != null)
      {
        if (pInfocGranada.uNumeroGranadas > 1)
        {
          CBicho pGranadaAux = CreaGranada(true);
          if (pGranadaAux != null)
          {
            pGranadaCogida = pGranadaAux;
            // Example: a stack of 3 grenades becomes 2 and one new grenade is returned; a stack of
            // 1 yields null.
            pInfocGranada.uNumeroGranadas--;
          }
        }
      }
    }
    return pGranadaCogida;
  }
  /// <summary>
  /// Same split as for grenades, counted in TInfoBombaGas.uNumeroGranadas.
  /// </summary>
  public static CBicho CogeBombaGasDeLaBombaGas(CBicho pGranada)
  {
    CBicho pGranadaCogida = null;
    if (pGranada != null)
    {
      TInfoBombaGas pInfocGranada = (TInfoBombaGas)pGranada.GetInfoEspecial();

      if (pInfocGranada != null)
      {
        if (pInfocGranada.uNumeroGranadas > 1)
        {
          CBicho pGranadaAux = CreaBombaGas(true);
          if (pGranadaAux != null)
          {
            pGranadaCogida = pGranadaAux;
            pInfocGranada.uNumeroGranadas--;
          }
        }
      }
    }
    return pGranadaCogida;
  }
  /// <summary>
  /// Same split as for grenades, counted in TInfoBombaHumo.uNumeroGranadas.
  /// </summary>
  public static CBicho CogeBoteHumoDelBoteHumo(CBicho pGranada)
  {
    CBicho pGranadaCogida = null;
    if (pGranada != null)
    {
      TInfoBombaHumo pInfocGranada = (TInfoBombaHumo)pGranada.GetInfoEspecial();

      if (pInfocGranada != null)
      {
        if (pInfocGranada.uNumeroGranadas > 1)
        {
          CBicho pGranadaAux = CreaBombaHumo(true);
          if (pGranadaAux != null)
          {
            pGranadaCogida = pGranadaAux;
            pInfocGranada.uNumeroGranadas--;
          }
        }
      }
    }
    return pGranadaCogida;
  }
  /// <summary>
  /// Same split as for grenades, counted in TInfoMolotov.uNumeroGranadas.
  /// </summary>
  public static CBicho CogeMolotovDelMolotov(CBicho pGranada)
  {
    CBicho pGranadaCogida = null;
    if (pGranada != null)
    {
      TInfoMolotov pInfocGranada = (TInfoMolotov)pGranada.GetInfoEspecial();

      if (pInfocGranada != null)
      {
        if (pInfocGranada.uNumeroGranadas > 1)
        {
          CBicho pGranadaAux = CreaMolotov(true);
          if (pGranadaAux != null)
          {
            pGranadaCogida = pGranadaAux;
            pInfocGranada.uNumeroGranadas--;
          }
        }
      }
    }
    return pGranadaCogida;
  }
  /// <summary>
  /// Splits one tobacco unit off a stack and also shares out the cigarettes between the two items.
  /// </summary>
  public static CBicho CogeTabacoDelTabaco(CBicho pTabaco)
  {
    CBicho pTabacoNuevo = null;
    if (pTabaco != null)
    {
      TInfoTabaco pInfoTabacoOrigen = (TInfoTabaco)pTabaco.GetInfoEspecial();
      if (pInfoTabacoOrigen != null)
      {
        if (pInfoTabacoOrigen.uNumUnidades > 1)
        {
          CBicho pTabacoAux = CreaTabaco();
          if (pTabacoAux != null)
          {
            TInfoTabaco pInfoTabacoAux = (TInfoTabaco)pTabacoAux.GetInfoEspecial();
            pTabacoNuevo = pTabacoAux;
            pInfoTabacoOrigen.uNumUnidades--;
            // Ajustar el nº de cigarrillos
            if (pInfoTabacoAux.iNumCigarros < pInfoTabacoOrigen.iNumCigarros)
            {
              // Example: if the new pack holds 10, a source with 20 cigarettes keeps 10 and the
              // new pack keeps its 10. With only 5, the source keeps its 5 and the new pack is set
              // to 0.
              pInfoTabacoOrigen.iNumCigarros -= pInfoTabacoAux.iNumCigarros;
            }
            else
            {
              pInfoTabacoAux.iNumCigarros = 0;
            }
          }
        }
      }
    }
    return pTabacoNuevo;
  }
  /// <summary>
  /// Cuts a rag out of a uniform's spare patches. The uniform keeps at least GetMinRetales()
  /// patches per unit, and only the surplus above that floor can go into the rag.
  /// </summary>
  public static CBicho CogeTrapoDelUniforme(CBicho pBicho)
  {
    CBicho pTrapo = null;
    if (pBicho != null)
    {
      if (EsUniforme(pBicho))
      {
        TInfoTraje pInfoUniforme = (TInfoTraje)pBicho.GetInfoEspecial();
        if (pInfoUniforme != null)
        {
          // Example: if GetMinRetales() returned 5 and the uniform has 2 units, the floor is 10.
          // With 20 patches and a new rag of 6, the uniform drops to 14. With 14 patches, the rag
          // is cut down to 4 and the uniform set to 10.
          if (pInfoUniforme.iNumRetales > (int)pInfoUniforme.uNumUnidades * TablaCantidadesFusion.GetMinRetales())
          {
            // The rag is created with the uniform's rank, RangoTraje.
            pTrapo = CreaTrapo((uint)pInfoUniforme.RangoTraje, false);
            TInfoTrapos pInfoTrapoAux = (TInfoTrapos)pTrapo.GetInfoEspecial();
            if (pInfoUniforme.iNumRetales > (TablaCantidadesFusion.GetMinRetales() * (int)pInfoUniforme.uNumUnidades) + pInfoTrapoAux.iNumRetales)
            {
              pInfoUniforme.iNumRetales -= pInfoTrapoAux.iNumRetales;
            }
            else
            {
              pInfoTrapoAux.iNumRetales = pInfoUniforme.iNumRetales - (TablaCantidadesFusion.GetMinRetales() * (int)pInfoUniforme.uNumUnidades);
              pInfoUniforme.iNumRetales = TablaCantidadesFusion.GetMinRetales() * (int)pInfoUniforme.uNumUnidades;
            }
          }
        }
      }
    }
    return pTrapo;
  }
  /// <summary>
  /// Splits one uniform off a stack holding more than one and gives it a share of the stack's
  /// patches.
  /// </summary>
  public static CBicho CogeUniformeDelUniforme(CBicho pBichoOriginal)
  {
    CBicho pUniforme = null;
    if (pBichoOriginal != null)
    {
      if (EsUniforme(pBichoOriginal))
      {
        TInfoTraje pInfoUni = (TInfoTraje)pBichoOriginal.GetInfoEspecial();
        if (pInfoUni != null)
        {
          if (pInfoUni.uNumUnidades > 1)
          {
            pUniforme = CreaUniforme(pInfoUni.SacaUniformeActual());              
            TInfoTraje pInfoUniforme = (TInfoTraje)pUniforme.GetInfoEspecial();
            // uNumUnidades is read after SacaUniformeActual and CreaUniforme have run, and the
            // share uses integer division by uNumUnidades + 1. Example: 31 patches with
            // uNumUnidades at 2 gives the new uniform 10 and leaves 21.
            pInfoUniforme.iNumRetales = pInfoUni.iNumRetales / ((int)pInfoUni.uNumUnidades + 1);
            pInfoUni.iNumRetales -= pInfoUniforme.iNumRetales;
          }
        }
      }
    }
    return pUniforme;
  }

  /// <summary>
  /// Splits one sheet off a sheet ladder holding more than one; the source loses exactly one sheet.
  /// </summary>
  public static CBicho CogeEscalaSabanaDeLaEscalaSabana(CBicho pEscalaSabana)
  {
    CBicho pCogido = null;
    if (pEscalaSabana != null)
    {
      TInfoEscala pInfoEscalaSabanaOrigen = (TInfoEscala)pEscalaSabana.GetInfoEspecial();
      if (pInfoEscalaSabanaOrigen != null)
      {
        if (pInfoEscalaSabanaOrigen.GetNumSabanas() > 1)
        {
          CBicho pEscalaSabanaAux = CreaEscalaSabana();
          if (pEscalaSabanaAux != null)
          {
            pCogido = pEscalaSabanaAux;
            pInfoEscalaSabanaOrigen.SetNumSabanas(pInfoEscalaSabanaOrigen.GetNumSabanas() - 1);
          }
        }
      }
    }
    return pCogido;
  }
  /// <summary>
  /// Splits one ampoule off a stack holding more than one.
  /// </summary>
  public static CBicho CogeAmpollaDeLaAmpolla(CBicho pAmpolla)
  {
    CBicho pCogido = null;
    if (pAmpolla != null)
    {
      TInfoAmpolla pInfoAmpollaOrigen = (TInfoAmpolla)pAmpolla.GetInfoEspecial();
      if (pInfoAmpollaOrigen != null)
      {
        if (pInfoAmpollaOrigen.uNumAmpollas > 1)
        {
          CBicho pAmpollaAux = CreaAmpolla();
          if (pAmpollaAux != null)
          {
            pCogido = pAmpollaAux;
            pInfoAmpollaOrigen.uNumAmpollas--;
            // Each ampoule taken also removes 3 doses from the source. Example: 4 ampoules with 12
            // doses become 3 ampoules with 9 doses.
            pInfoAmpollaOrigen.uNumDosis -= 3;
          }
        }
      }
    }
    return pCogido;
  }
  /// <summary>
  /// Splits one food tin off a stack; the new tin comes from CreaLataComida at the world origin.
  /// </summary>
  public static CBicho CogeLataComidaDeLataComida(CBicho pLataComida)
  {
    CBicho pCogido = null;
    if (pLataComida != null)
    {
      TInfoLataComida pInfoLataComidaOrigen = (TInfoLataComida)pLataComida.GetInfoEspecial();
      if (pInfoLataComidaOrigen != null)
      {
        if (pInfoLataComidaOrigen.uNumUnidades > 1)
        {
          CBicho pLataComidaAux = CreaLataComida();
          if (pLataComidaAux != null)
          {
            pCogido = pLataComidaAux;
            pInfoLataComidaOrigen.uNumUnidades--;
          }
        }
      }
    }
    return pCogido;
  }
  /// <summary>
  /// Splits by doses. Because CreaBotiquin makes a one-dose kit, a kit with 3 doses becomes 2 and a
  /// one-dose kit is returned; a kit with 1 dose yields null.
  /// </summary>
  public static CBicho CogeBotiquinDeBotiquin(CBicho pBotiquin)
  {
    CBicho pCogido = null;
    if (pBotiquin != null)
    {
      TInfoBotiquin pInfoBotiquinOrigen = (TInfoBotiquin)pBotiquin.GetInfoEspecial();
      if (pInfoBotiquinOrigen != null)
      {
        if (pInfoBotiquinOrigen.iCantDeDosis > 1)
        {
          CBicho pBotiquinAux = CreaBotiquin();
          if (pBotiquinAux != null)
          {
            pCogido = pBotiquinAux;
            pInfoBotiquinOrigen.iCantDeDosis--;
          }
        }
      }
    }
    return pCogido;
  }
  /// <summary>
  /// Tells whether two items keep the same inventory footprint once fused. The result is false when
  /// either item is null, when BichoEsFusionableConBicho rejects the pair, or when the inventory
  /// item's type is not listed.
  /// </summary>
  public static bool OcupaIgualAlFusionarse(CBicho pBichoEnInventario, CBicho pBichoAFusionar)
  {
    bool bOcupanIgual = false;
    if (pBichoEnInventario != null && pBichoAFusionar != null && BichoEsFusionableConBicho(pBichoEnInventario, pBichoAFusionar) == true)
    {
      switch (pBichoEnInventario.GetTipoBicho())
      {
        case TipoBicho.TPB_PISTOLA:
        case TipoBicho.TPB_TABACO:
        case TipoBicho.TPB_RIFLE:
        case TipoBicho.TPB_RIFLEFRANCO:
        case TipoBicho.TPB_BAZOOKA:
        case TipoBicho.TPB_METRALLETA:
        case TipoBicho.TPB_BOTIQUIN:
        case TipoBicho.TPB_GRANADA:
        case TipoBicho.TPB_MINA:
        case TipoBicho.TPB_MINACONTRACARRO:
        case TipoBicho.TPB_JERINGUILLA:
        case TipoBicho.TPB_MOLOTOV:
        case TipoBicho.TPB_AMPOLLA:
        case TipoBicho.TPB_LATA_COMIDA:
        case TipoBicho.TPB_BOMBA_HUMO:
        case TipoBicho.TPB_BOMBA_GAS:
        case TipoBicho.TPB_ARPON:
        case TipoBicho.TPB_ESCALA_SABANA:
        case TipoBicho.TPB_DOCS_COLDITZ:
          bOcupanIgual = true;
          break;
        // A magazine counts only when it is merged with another magazine or with a pistol.
        case TipoBicho.TPB_CARGADOR:
          bOcupanIgual = ((pBichoAFusionar.GetTipoBicho() == TipoBicho.TPB_CARGADOR) ||
                       (pBichoAFusionar.GetTipoBicho() == TipoBicho.TPB_PISTOLA));
          break;
        case TipoBicho.TPB_TRAPOS:
          bOcupanIgual = true;
          break;
        case TipoBicho.TPB_TRAJEGENERICO:
          if (BichoEsFusionableConBicho(pBichoEnInventario, pBichoAFusionar))
          {
            bOcupanIgual = true;
          }
          break;
      }
    }
    return bOcupanIgual;
  }
    /// <summary>
    /// These iterators are static, so one iterator per element type is shared by every use within
    /// Misc instead of being allocated on each call.
    /// </summary>
    static CLinkedListPtrIterator<CBicho> s_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

  static CLinkedListPtrIterator<TInfoBichoContenido> s_TInfoBichoContenido_Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();

  static CLinkedListPtrIterator<TInfoBichoLlevado> s_TInfoBichoLlevado_Iter = new CLinkedListPtrIterator<TInfoBichoLlevado>();


  // Sector validity criteria of a pedestrian (CMotorPeaton.SetCriterioValidezSectores): the
  // CMotorPeaton.TiposFuncionVolumenValido a walking, crouched (with or without crossing wire
  // fences) or diving character uses.
  public const uint CRITERIO_VALIDEZ_SECTORES_NORMAL = (uint)CMotorPeaton.TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO;
  public const uint CRITERIO_VALIDEZ_SECTORES_PUEDE_SER_INTERIOR = (uint)CMotorPeaton.TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO;
  public const uint CRITERIO_VALIDEZ_SECTORES_SIN_OBSTACULOS = (uint)CMotorPeaton.TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO_ALAMBRADA;
  public const uint CRITERIO_VALIDEZ_SECTORES_SUBACUATICO = (uint)CMotorPeaton.TiposFuncionVolumenValido.PF_VOLVALIDO_BUCEANDO;

  /// <summary>
  /// The values are explicit, 0 to 5, so TDISP_NULO is also the enum's default value.
  /// </summary>
  private enum TTipoDisparo
  {  
  	TDISP_NULO = 0, // Disparo nulo
  	TDISP_NORMAL = 1, 
  	TDISP_A_OTRO_ESCENARIO = 2,
    TDISP_A_DISTANCIA = 3,
    // Through a window transfer: looking through the window, or not (Misc.ShotValidityAndTransferInfo.cs lists them so).
    TDISP_POR_VENTANA = 4,
    TDISP_VENTANA = 5
  }

  /// <summary>
  /// Reads the bullet count of a magazine or a weapon; any other type, or a missing info object,
  /// gives 0. The argument must not be null, because GetTipoBicho is called on it without a check.
  /// </summary>
  static uint NumBalas(CBicho pBichoEmbalado)
  {
    uint uSuNumero = 0;
    TipoBicho Tipo = pBichoEmbalado.GetTipoBicho();
    switch(Tipo)
    {
      case TipoBicho.TPB_CARGADOR:
        TInfoCargador pInfoCargador = (TInfoCargador)pBichoEmbalado.GetInfoEspecial();
        if (pInfoCargador != null)
        {
          uSuNumero = pInfoCargador.uNumBalas;
        }
      break;
      case TipoBicho.TPB_PISTOLA:
      case TipoBicho.TPB_RIFLE:
      case TipoBicho.TPB_RIFLEFRANCO:
      case TipoBicho.TPB_BAZOOKA:
      case TipoBicho.TPB_METRALLETA:
      case TipoBicho.TPB_ARPON:
        TInfoArma pInfoArma = (TInfoArma)pBichoEmbalado.GetInfoEspecial();
        if (pInfoArma != null)
        {
          uSuNumero = pInfoArma.uNumBalas;
        }
      break;
    }
    return uSuNumero;
  }

  /// <summary>
  /// Reads an item's stack count from the field that its type uses: grenade-like items use
  /// uNumeroGranadas, ladders GetNumSabanas, syringes iNumDosis and kits iCantDeDosis. Unlisted
  /// types and missing info give 0, and the argument must not be null.
  /// </summary>
  static uint  NumUnidades(CBicho pBichoUnidado)
  {
    uint uSuNumero = 0;
    TipoBicho Tipo = pBichoUnidado.GetTipoBicho();
    switch(Tipo)
    {
      case TipoBicho.TPB_MINA:
      case TipoBicho.TPB_MINACONTRACARRO:
        TBombaInfo pInfoMina = (TBombaInfo)pBichoUnidado.GetInfoEspecial();
        if (pInfoMina != null)
        {
          uSuNumero = pInfoMina.GetNumUnidades();
        }
      break;
      case TipoBicho.TPB_GRANADA:
        TInfoGranada pInfoGranada = (TInfoGranada)pBichoUnidado.GetInfoEspecial();
        if (pInfoGranada != null)
        {
          uSuNumero = pInfoGranada.uNumeroGranadas;
        }
      break;
      case TipoBicho.TPB_BOMBA_GAS:
        TInfoBombaGas pInfoBombaGas = (TInfoBombaGas)pBichoUnidado.GetInfoEspecial();
        if (pInfoBombaGas != null)
        {
          uSuNumero = pInfoBombaGas.uNumeroGranadas;
        }
      break;
      case TipoBicho.TPB_BOMBA_HUMO:
        TInfoBombaHumo pInfoBombaHumo = (TInfoBombaHumo)pBichoUnidado.GetInfoEspecial();
        if (pInfoBombaHumo != null)
        {
          uSuNumero = pInfoBombaHumo.uNumeroGranadas;
        }
      break;
      case TipoBicho.TPB_MOLOTOV:
        TInfoMolotov pInfoMolotov = (TInfoMolotov)pBichoUnidado.GetInfoEspecial();
        if (pInfoMolotov != null)
        {
          uSuNumero = pInfoMolotov.uNumeroGranadas;
        }
      break;
      // For a magazine this is its unit count, not its bullets, which NumBalas returns.
      case TipoBicho.TPB_CARGADOR:
        TInfoCargador pInfoCargador = (TInfoCargador)pBichoUnidado.GetInfoEspecial();
        if (pInfoCargador != null)
        {
          uSuNumero = pInfoCargador.uNumUnidades;
        }
      break;
      case TipoBicho.TPB_PISTOLA:
      case TipoBicho.TPB_RIFLE:
      case TipoBicho.TPB_RIFLEFRANCO:
      case TipoBicho.TPB_BAZOOKA:
      case TipoBicho.TPB_METRALLETA:
      case TipoBicho.TPB_ARPON:
        TInfoArma pInfoArma = (TInfoArma)pBichoUnidado.GetInfoEspecial();
        if (pInfoArma != null)
        {
          uSuNumero = pInfoArma.uNumUnidades;
        }
      break;
      case TipoBicho.TPB_TABACO:
        TInfoTabaco pInfoTabaco = (TInfoTabaco)pBichoUnidado.GetInfoEspecial();
        if (pInfoTabaco != null)
        {
          uSuNumero = pInfoTabaco.uNumUnidades;
        }
      break;
      case TipoBicho.TPB_TRAJEGENERICO:
        TInfoTraje pInfoTraje = (TInfoTraje)pBichoUnidado.GetInfoEspecial();
        if (pInfoTraje != null)
        {
          // Only uniforms report units; any other kind of suit gives 0.
          if (pInfoTraje.TipoTraje == TTipoTraje.UNIFORME)
          {
            uSuNumero = pInfoTraje.uNumUnidades;
          }
        }
      break;
      case TipoBicho.TPB_ESCALA_SABANA:
        TInfoEscala pInfoEscala = (TInfoEscala)pBichoUnidado.GetInfoEspecial();
        if (pInfoEscala != null)
        {
          uSuNumero = pInfoEscala.GetNumSabanas();
        }
      break;
      case TipoBicho.TPB_JERINGUILLA:
        TInfoJeringuilla pInfoJeringuilla = (TInfoJeringuilla)pBichoUnidado.GetInfoEspecial();
        if (pInfoJeringuilla != null)
        {
          uSuNumero = pInfoJeringuilla.iNumDosis;
        }
      break;
      case TipoBicho.TPB_AMPOLLA:
        TInfoAmpolla pInfoAmpolla = (TInfoAmpolla)pBichoUnidado.GetInfoEspecial();
        if (pInfoAmpolla != null)
        {
          uSuNumero = pInfoAmpolla.uNumAmpollas;
        }
      break;
      case TipoBicho.TPB_LATA_COMIDA:
        TInfoLataComida pInfoLataComida = (TInfoLataComida)pBichoUnidado.GetInfoEspecial();
        if (pInfoLataComida != null)
        {
          uSuNumero = pInfoLataComida.uNumUnidades;
        }
      break;
      case TipoBicho.TPB_BOTIQUIN:
        TInfoBotiquin pInfoBotiquin = (TInfoBotiquin)pBichoUnidado.GetInfoEspecial();
        if (pInfoBotiquin != null)
        {
          uSuNumero = pInfoBotiquin.iCantDeDosis;
        }
      break;
    }
    return uSuNumero;
  }

  /// <summary>
  /// Builds a sheet ladder at the origin of the EXTERIOR scene from an ESCALASABANA macro,
  /// registered with the list argument 129u.
  /// </summary>
  static CBicho CreaEscalaSabana()
  {
    CMsb Lametemachos = null;
    String Buffer = "";
    CToken pToken = new CToken();
    Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(pToken, "13ANABASALACSE13");
    Buffer = String.Format(CultureInfo.InvariantCulture, " MACRO ESCALASABANA " +
                                              " Token {0} " +
                                              " PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ] " +
                                              " ENDMACRO ", pToken.GetString());
    
    CInfoCMsb InfoMacro = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(Buffer), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
    Lametemachos = InfoMacro.GetMsb();
    CBicho pBicho = new CBicho();
    pBicho.Init(Lametemachos, null);
    pBicho.PostInit();
    pBicho.SetPintable(true);
    Globals.g_pMundo.MeteBichoEnMundo(pBicho);
    Globals.g_pMundo.MeteBichoEnListas(pBicho, 129u, true);
    Globals.g_pGestorCMsb.UnLoadMsb(InfoMacro);
    return pBicho;
  }

  /// <summary>
  /// Builds a weapon whose macro name is chosen from its type and the bEsJapo flag, and returns it
  /// with 0 bullets and 1 unit.
  /// </summary>
  static CBicho CreaArma(TTipoArma TipoArma, bool bEsJapo)
  {
    CMsb Lametemachos = null;
    string Buffer = "";
    String sTipoArma = "";

    CToken pToken = new CToken();
    Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(pToken, "13AMRA13");
    // The Japanese table covers the pistol, the short rifle and the rifle; the other table covers
    // all six weapon types.
    if (bEsJapo)
    {
      switch (TipoArma)
      {
        case TTipoArma.ARMA_PISTOLA:
          sTipoArma = "PISTOLAJAPO";
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          sTipoArma = "RIFLEJAPO";
          break;
        case TTipoArma.ARMA_RIFLE:
          sTipoArma = "RIFLEFRANCOJA";
          break;
      }
    }
    else
    {
      switch (TipoArma)
      {
        case TTipoArma.ARMA_PISTOLA:
          sTipoArma = "PISTOLAALEMANA";
          break;
        case TTipoArma.ARMA_RIFLE:
          sTipoArma = "RIFLEFRANCOAL";
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          sTipoArma = "RIFLEALEMAN";
          break;
        case TTipoArma.ARMA_METRALLETA:
          sTipoArma = "METRALLETAALEMANA";
          break;
        case TTipoArma.ARMA_ARPON:
          sTipoArma = "ARPONALEMAN";
          break;
        case TTipoArma.ARMA_BAZOOKA:
          sTipoArma = "BAZOOKA";
          break;
      }
    }

    Buffer = String.Format(CultureInfo.InvariantCulture, " MACRO " + sTipoArma +
                                                " Token {0} " +
                                                " PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ] " +
                                                " ENDMACRO ", pToken.GetString());

    CInfoCMsb InfoMacro = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(Buffer), Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
    Lametemachos = InfoMacro.GetMsb();
    CBicho pBicho = new CBicho();
    pBicho.Init(Lametemachos, null);
    pBicho.PostInit();
    Globals.g_pMundo.MeteBichoEnMundo(pBicho);
    Globals.g_pMundo.MeteBichoEnListas(pBicho, 197u, true);
    pBicho.SetPintable(true);
    TInfoArma pInfoArma = (TInfoArma)pBicho.GetInfoEspecial();
    // These assignments override whatever counts the macro set, so a weapon split off a stack
    // never carries ammunition.
    pInfoArma.uNumBalas = 0;
    pInfoArma.uNumUnidades = 1;

    Globals.g_pGestorCMsb.UnLoadMsb(InfoMacro);
    // MSG_FORCE_ANIM_STATE is sent last, after the counts are set and the macro info has been
    // released.
    pBicho.RecibeMensaje((int)TMensaje.MSG_FORCE_ANIM_STATE, null);

    return pBicho;
  }

}
