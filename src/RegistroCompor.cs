using System;
using System.Collections.Generic;
using Petardas;
using Game.Scripts.Entities.Component.Vehicle;

public class RegistroCompor
{
    public static TipoRegistroCCompor GetRegistro_CCompor(string pszNombre)
	{
        TipoRegistroCCompor r;
        if(s_dictionary == null)
        {
            s_dictionary = new Dictionary<string, TipoRegistroCCompor>();
            for(uint i = 0; i < TablaRegistroCCompor.Length; i++)
            {
                s_dictionary[TablaRegistroCCompor[i].Nombre] = TablaRegistroCCompor[i];
            }
        }

        if (!s_dictionary.TryGetValue(pszNombre, out r))
        {
            r = null;
        }
        return r;
	}
	
	public static CCompor CreaCompor(string pszNombre)
	{
		CCompor res = null;
		
		TipoRegistroCCompor uu = GetRegistro_CCompor(pszNombre);
		
		if(uu!=null)
		{
            #if !COMPORCREACP
            res = uu.ctorFuncion();
            #endif
			uu.VMT = res.GetType();
		}	
		
		return res;	
	}

	public static string GetTipoCompor(CCompor pObj)
	{
		Type xTipo = pObj.GetType();
		
		for(uint n= 0; n < TablaRegistroCCompor.Length; n++)
			if (TablaRegistroCCompor[n].VMT == xTipo) return TablaRegistroCCompor[n].Nombre;
			
		return null;
	}

	public static string GetNombreCompor(uint iNum)
	{
		if(iNum<TablaRegistroCCompor.Length) return TablaRegistroCCompor[iNum].Nombre;

        return null;		
	}	

	public static uint GetCantCompor()
	{		
		return (uint)TablaRegistroCCompor.Length;
	}

	public static void InicializaTablaRegistroCompor()
	{
		for(uint n = 0; n < TablaRegistroCCompor.Length; n++)
		{
			CCompor compor = TablaRegistroCCompor[n].ctorFuncion();
			TablaRegistroCCompor[n].VMT = compor.GetType();
		}
	}

    public static TipoRegistroCCompor[] TablaRegistroCCompor =
    {
        new TipoRegistroCCompor("ComporConductorRailes", Constructor_CComporConductorRailes),
        new TipoRegistroCCompor("ComporUsuario", Constructor_CComporUsuario),
        new TipoRegistroCCompor("ComporCamion", Constructor_CComporCamion),
        new TipoRegistroCCompor("ComporWillis", Constructor_CComporWillis),
        new TipoRegistroCCompor("ComporTanque", Constructor_CComporTanque),
        new TipoRegistroCCompor("ComporCanionEstatico", Constructor_CComporCanionEstatico),
        new TipoRegistroCCompor("ComporPatrullero", Constructor_CPatrullero),
        new TipoRegistroCCompor("ComporVentana", Constructor_CComporVentana),
        new TipoRegistroCCompor("ComporPuerta", Constructor_CComporPuerta),
        new TipoRegistroCCompor("ComporEscala", Constructor_CComporEscala),
        new TipoRegistroCCompor("ComporValla", Constructor_CComporValla),
        new TipoRegistroCCompor("ComporVallaElectrificable", Constructor_CVallaElectrificable),
        new TipoRegistroCCompor("ComporBomba", Constructor_CComporBomba),
        new TipoRegistroCCompor("ComporSenuelo", Constructor_CComporDecoy),
        new TipoRegistroCCompor("ComporCasa", Constructor_CCasa),
        new TipoRegistroCCompor("ComporZodiac", Constructor_CComporZodiac),
        new TipoRegistroCCompor("ComporPisada", Constructor_CComporPisada),
        new TipoRegistroCCompor("ComporPistola", Constructor_CComporPistola),
        new TipoRegistroCCompor("ComporCuchillo", Constructor_CComporCuchillo),
        new TipoRegistroCCompor("ComporRifle", Constructor_CComporRifle),
        new TipoRegistroCCompor("ComporCargador", Constructor_CComporCargador),
        new TipoRegistroCCompor("ComporBotella", Constructor_CComporBotella),
        new TipoRegistroCCompor("ComporTabaco", Constructor_CComporTabaco),
        new TipoRegistroCCompor("ComporAlemanScript", Constructor_CAlemanScript),
        new TipoRegistroCCompor("ComporAliadoScript", Constructor_CAliadoScript),
        new TipoRegistroCCompor("ComporCajaFuerte", Constructor_CCompor_CajaFuerte),
        new TipoRegistroCCompor("ComporTrampolin", Constructor_CComporTrampolin),
        new TipoRegistroCCompor("ComporWhisky", Constructor_CComporWhisky),
        new TipoRegistroCCompor("ComporInteriorVehiculo", Constructor_CInteriorVehiculo),
        new TipoRegistroCCompor("ComporAsientoConductor", Constructor_CAsientoConductor),
        new TipoRegistroCCompor("ComporAsientoArtillero", Constructor_CAsientoArtillero),
        new TipoRegistroCCompor("ComporEscotilla", Constructor_CEscotilla),
        new TipoRegistroCCompor("ComporBotiquin", Constructor_CComporBotiquin),
        new TipoRegistroCCompor("ComporConductorAleman", Constructor_CConductorAleman),
        new TipoRegistroCCompor("ComporTenazas", Constructor_CComporTenazas),
        new TipoRegistroCCompor("ComporAscensor", Constructor_CComporAscensor),
        new TipoRegistroCCompor("ComporAlambrada", Constructor_CAlambrada),
        new TipoRegistroCCompor("ComporSoplete", Constructor_CComporSoplete),
        new TipoRegistroCCompor("ComporLanzallamas", Constructor_CComporLanzallamas),
        new TipoRegistroCCompor("ComporNino", Constructor_CComporNino),
        new TipoRegistroCCompor("ComporLlama", Constructor_CComporLlama),
        new TipoRegistroCCompor("ComporMina", Constructor_CComporMina),
        new TipoRegistroCCompor("ComporGranada", Constructor_CComporGranada),
        new TipoRegistroCCompor("ComporBazooka", Constructor_CComporBazooka),
        new TipoRegistroCCompor("ComporPrismaticos", Constructor_CComporPrismaticos),
        new TipoRegistroCCompor("ComporCaja", Constructor_CComporCaja),
        new TipoRegistroCCompor("ComporCajaGranadas", Constructor_CComporCajaGranadas),
        new TipoRegistroCCompor("ComporDetector", Constructor_CComporDetector),
        new TipoRegistroCCompor("ComporSilbato", Constructor_CSilbato),
        new TipoRegistroCCompor("ComporMinaSubmarina", Constructor_CComporMinaSubmarina),
        new TipoRegistroCCompor("ComporGanzua", Constructor_CComporGanzua),
        new TipoRegistroCCompor("ComporJeringuilla", Constructor_CComporJeringuilla),
        new TipoRegistroCCompor("ComporTiburon", Constructor_CComporTiburon),
        new TipoRegistroCCompor("ComporPista", Constructor_CComporPista),
        new TipoRegistroCCompor("ComporEscondite", Constructor_CComporEscondite),
        new TipoRegistroCCompor("ComporPuertaSector", Constructor_CComporPuertaSector),
        new TipoRegistroCCompor("ComporPuertaCorrediza", Constructor_CPuertaCorrediza),
        new TipoRegistroCCompor("ComporPoste", Constructor_CComporPoste),
        new TipoRegistroCCompor("ComporAccesoEscala", Constructor_CComporAccesoEscala),
        new TipoRegistroCCompor("ComporMolotov", Constructor_CComporMolotov),
        new TipoRegistroCCompor("ComporRifleFranco", Constructor_CComporRifleFranco),
        new TipoRegistroCCompor("ComporMetralleta", Constructor_CComporMetralleta),
        new TipoRegistroCCompor("ComporRadio", Constructor_CComporRadio),
        new TipoRegistroCCompor("ComporBombilla", Constructor_CComporBombilla),
        new TipoRegistroCCompor("ComporBombillaMovil", Constructor_CComporBombillaMovil),
        new TipoRegistroCCompor("ComporCache", Constructor_CComporCache),
        new TipoRegistroCCompor("ComporCopilotoAleman", Constructor_CComporCopilotoAleman),
        new TipoRegistroCCompor("ComporRebote", Constructor_CComporRebote),
        new TipoRegistroCCompor("ComporDoberman", Constructor_CComporDoberman),
        new TipoRegistroCCompor("ComporComidaPerro", Constructor_CComporComidaPerro),
        new TipoRegistroCCompor("ComporBancoPeces", Constructor_CComporBancoPeces),
        new TipoRegistroCCompor("ComporComidaPeces", Constructor_CComporComidaPeces),
        new TipoRegistroCCompor("ComporArpon", Constructor_CComporArpon),
        new TipoRegistroCCompor("ComporMinaContraCarro", Constructor_CComporMinaContraCarro),
        new TipoRegistroCCompor("ComporExplotable", Constructor_CComporExplotable),
        new TipoRegistroCCompor("ComporEsconditeFosa", Constructor_CComporEsconditeFosa),
        new TipoRegistroCCompor("ComporBarril", Constructor_CComporBarril),
        new TipoRegistroCCompor("ComporPatrullera", Constructor_CComporPatrullera),
        new TipoRegistroCCompor("ComporBarcaza", Constructor_CComporBarcaza),
        new TipoRegistroCCompor("ComporInterruptor", Constructor_CComporInterruptor),
        new TipoRegistroCCompor("ComporVapor", Constructor_CComporVapor),
        new TipoRegistroCCompor("ComporConductorPatrullera", Constructor_CComporConductorPatrullera),
        new TipoRegistroCCompor("ComporMorsa", Constructor_CComporMorsa),
        new TipoRegistroCCompor("ComporCepo", Constructor_CComporCepo),
        new TipoRegistroCCompor("ComporPala", Constructor_CComporPala),
        new TipoRegistroCCompor("ComporTrampaFoso", Constructor_CComporTrampaFoso),
        new TipoRegistroCCompor("ComporPinguino", Constructor_CComporPinguino),
        new TipoRegistroCCompor("ComporTrampaCable", Constructor_CComporTrampaCable),
        new TipoRegistroCCompor("ComporRampa", Constructor_CComporRampa),
        new TipoRegistroCCompor("ComporCajaDelOro", Constructor_CComporCajaDelOro),
        new TipoRegistroCCompor("ComporTraje", Constructor_CComporTrajeGenerico),
        new TipoRegistroCCompor("ComporMochila", Constructor_CComporMochila),
        new TipoRegistroCCompor("ComporAmpolla", Constructor_CComporAmpolla),
        new TipoRegistroCCompor("ComporElefante", Constructor_CComporElefante),
        new TipoRegistroCCompor("ComporLlave", Constructor_CComporLlave),
        new TipoRegistroCCompor("ComporTirachinas", Constructor_CComporTirachinas),
        new TipoRegistroCCompor("ComporCaballo", Constructor_CComporCaballo),
        new TipoRegistroCCompor("ComporCocodrilo", Constructor_CComporCocodrilo),
        new TipoRegistroCCompor("ComporEnigma", Constructor_CComporEnigma),
        new TipoRegistroCCompor("ComporMuneco", Constructor_CComporMuneco),
        new TipoRegistroCCompor("ComporPuertaGaraje", Constructor_CComporPuertaGaraje),
        new TipoRegistroCCompor("ComporDocsEnigma", Constructor_CComporDocsEnigma),
        new TipoRegistroCCompor("ComporSantoYSena", Constructor_CComporSantoYSena),
        new TipoRegistroCCompor("ComporGranadaGranadero", Constructor_CComporGranadaGranadero),
        new TipoRegistroCCompor("ComporActivador", Constructor_CComporActivador),
        new TipoRegistroCCompor("ComporLataComida", Constructor_CComporLataComida),
        new TipoRegistroCCompor("ComporArmario", Constructor_CComporArmario),
        new TipoRegistroCCompor("ComporAsiento", Constructor_CComporAsiento),
        new TipoRegistroCCompor("ComporCodigosRadio", Constructor_CComporCodigosRadio),
        new TipoRegistroCCompor("ComporMapaInv", Constructor_CComporMapaInv),
        new TipoRegistroCCompor("ComporLanchaMotora", Constructor_CComporLanchaMotora),
        new TipoRegistroCCompor("ComporLanzaEvento", Constructor_CComporLanzaEvento),
        new TipoRegistroCCompor("ComporTelefono", Constructor_CComporTelefono),
        new TipoRegistroCCompor("ComporNarcoticos", Constructor_CComporNarcoticos),
        new TipoRegistroCCompor("ComporCajaDeBotellas", Constructor_CComporCajaDeBotellas),
        new TipoRegistroCCompor("ComporLuzAlarma", Constructor_CComporLuzAlarma),
        new TipoRegistroCCompor("ComporMaquinaTren", Constructor_C_MaquinaTren),
        new TipoRegistroCCompor("ComporVagonTren", Constructor_C_VagonTren),
        new TipoRegistroCCompor("ComporRadioSimple", Constructor_CComporRadioSimple),
        new TipoRegistroCCompor("ComporGancho", Constructor_CComporGancho),
        new TipoRegistroCCompor("ComporEspejo", Constructor_CComporEspejo),
        new TipoRegistroCCompor("ComporAsientoEscondite", Constructor_CComporAsientoEscondite),
        new TipoRegistroCCompor("ComporCarcelBambu", Constructor_C_CarcelBambu),
        new TipoRegistroCCompor("ComporBombaHumo", Constructor_CComporBombaHumo),
        new TipoRegistroCCompor("ComporColumnaHumo", Constructor_CComporColumnaHumo),
        new TipoRegistroCCompor("ComporTrapo", Constructor_CComporTrapos),
        new TipoRegistroCCompor("ComporSpriteConRuta", Constructor_CComporSpriteConRuta),
        new TipoRegistroCCompor("ComporBombaGas", Constructor_CComporBombaGas),
        new TipoRegistroCCompor("ComporExplosionGas", Constructor_CComporExplosionGas),
        new TipoRegistroCCompor("ComporBoteHumo", Constructor_CComporBoteHumo),
        new TipoRegistroCCompor("ComporMoribundo", Constructor_CComporMoribundo),
        new TipoRegistroCCompor("ComporGloboAerostatico", Constructor_CComporGloboAerostatico),
        new TipoRegistroCCompor("ComporRodillosEnigma", Constructor_CComporRodillosEnigma),
        new TipoRegistroCCompor("ComporPajaro", Constructor_CComporPajaro),
        new TipoRegistroCCompor("ComporBombaRetardo", Constructor_CComporBombaRetardo),
        new TipoRegistroCCompor("ComporJaulaBambuAcuatica", Constructor_CComporJaulaBambuAcuatica),
        new TipoRegistroCCompor("ComporMonoOro", Constructor_CComporMonoOro),
        new TipoRegistroCCompor("ComporExplosionMolotov", Constructor_CComporExplosionMolotov),
        new TipoRegistroCCompor("ComporFogata", Constructor_CComporFogata),
        new TipoRegistroCCompor("ComporNotificadorImpacto", Constructor_CComporNotificadorImpacto),
        new TipoRegistroCCompor("ComporChichinabo", Constructor_CComporChichinabo),
        new TipoRegistroCCompor("ComporGenerico", Constructor_CComporGenerico),
        new TipoRegistroCCompor("ComporDocsColditz", Constructor_CComporDocsColditz),
        new TipoRegistroCCompor("ComporBoya", Constructor_CComporBoya),
        new TipoRegistroCCompor("ComporDetonadorAlicates", Constructor_CComporDetonadorAlicates),
        new TipoRegistroCCompor("ComporZeroMovil", Constructor_CComporZeroMovil),
        new TipoRegistroCCompor("ComporTimonZeroSaboteable", Constructor_CComporTimonZeroSaboteable),
    };
	
	public class TipoRegistroCCompor
	{
		public readonly String Nombre;
		public Type VMT;
        public delegate CCompor ctorFuncionDelegate();
        public ctorFuncionDelegate ctorFuncion;

		public TipoRegistroCCompor(string aName, ctorFuncionDelegate aDelegate)
		{
			Nombre = aName;
			ctorFuncion = aDelegate;
		}
	}
	
#if !COMPORCREACP

    static private CComporConductorRailes Constructor_CComporConductorRailes()
    {
        return new CComporConductorRailes(); 
    }
    static private CCompor ConstructorCasteado_CComporConductorRailes()
    {
        return new CComporConductorRailes(); 
    }

    static private CComporUsuario Constructor_CComporUsuario()
    {
        return new CComporUsuario(); 
    }
    static private CCompor ConstructorCasteado_CComporUsuario()
    {
        return new CComporUsuario(); 
    }

    static private CComporCamion Constructor_CComporCamion()
    {
        return new CComporCamion(); 
    }
    static private CCompor ConstructorCasteado_CComporCamion()
    {
        return new CComporCamion(); 
    }

    static private CComporWillis Constructor_CComporWillis()
    {
        return new CComporWillis(); 
    }
    static private CCompor ConstructorCasteado_CComporWillis()
    {
        return new CComporWillis(); 
    }

    static private CComporTanque Constructor_CComporTanque()
    {
        return new CComporTanque(); 
    }
    static private CCompor ConstructorCasteado_CComporTanque()
    {
        return new CComporTanque(); 
    }

    static private CComporCanionEstatico Constructor_CComporCanionEstatico()
    {
        return new CComporCanionEstatico(); 
    }
    static private CCompor ConstructorCasteado_CComporCanionEstatico()
    {
        return new CComporCanionEstatico(); 
    }

    static private CPatrullero Constructor_CPatrullero()
    {
        return new CPatrullero(); 
    }
    static private CCompor ConstructorCasteado_CPatrullero()
    {
        return new CPatrullero(); 
    }

    static private CComporVentana Constructor_CComporVentana()
    {
        return new CComporVentana(); 
    }
    static private CCompor ConstructorCasteado_CComporVentana()
    {
        return new CComporVentana(); 
    }

    static private CComporPuerta Constructor_CComporPuerta()
    {
        return new CComporPuerta(); 
    }
    static private CCompor ConstructorCasteado_CComporPuerta()
    {
        return new CComporPuerta(); 
    }

    static private CComporEscala Constructor_CComporEscala()
    {
        return new CComporEscala(); 
    }
    static private CCompor ConstructorCasteado_CComporEscala()
    {
        return new CComporEscala(); 
    }

    static private CComporValla Constructor_CComporValla()
    {
        return new CComporValla(); 
    }
    static private CCompor ConstructorCasteado_CComporValla()
    {
        return new CComporValla(); 
    }

    static private CVallaElectrificable Constructor_CVallaElectrificable()
    {
        return new CVallaElectrificable(); 
    }
    static private CCompor ConstructorCasteado_CVallaElectrificable()
    {
        return new CVallaElectrificable(); 
    }

    static private CComporBomba Constructor_CComporBomba()
    {
        return new CComporBomba(); 
    }
    static private CCompor ConstructorCasteado_CComporBomba()
    {
        return new CComporBomba(); 
    }

    static private CComporDecoy Constructor_CComporDecoy()
    {
        return new CComporDecoy(); 
    }
    static private CCompor ConstructorCasteado_CComporDecoy()
    {
        return new CComporDecoy(); 
    }

    static private CCasa Constructor_CCasa()
    {
        return new CCasa(); 
    }
    static private CCompor ConstructorCasteado_CCasa()
    {
        return new CCasa(); 
    }

    static private CComporZodiac Constructor_CComporZodiac()
    {
        return new CComporZodiac(); 
    }
    static private CCompor ConstructorCasteado_CComporZodiac()
    {
        return new CComporZodiac(); 
    }

    static private CComporPisada Constructor_CComporPisada()
    {
        return new CComporPisada(); 
    }
    static private CCompor ConstructorCasteado_CComporPisada()
    {
        return new CComporPisada(); 
    }

    static private CComporPistola Constructor_CComporPistola()
    {
        return new CComporPistola(); 
    }
    static private CCompor ConstructorCasteado_CComporPistola()
    {
        return new CComporPistola(); 
    }

    static private CComporCuchillo Constructor_CComporCuchillo()
    {
        return new CComporCuchillo(); 
    }
    static private CCompor ConstructorCasteado_CComporCuchillo()
    {
        return new CComporCuchillo(); 
    }

    static private CComporRifle Constructor_CComporRifle()
    {
        return new CComporRifle(); 
    }
    static private CCompor ConstructorCasteado_CComporRifle()
    {
        return new CComporRifle(); 
    }

    static private CComporCargador Constructor_CComporCargador()
    {
        return new CComporCargador(); 
    }
    static private CCompor ConstructorCasteado_CComporCargador()
    {
        return new CComporCargador(); 
    }

    static private CComporBotella Constructor_CComporBotella()
    {
        return new CComporBotella(); 
    }
    static private CCompor ConstructorCasteado_CComporBotella()
    {
        return new CComporBotella(); 
    }

    static private CComporTabaco Constructor_CComporTabaco()
    {
        return new CComporTabaco(); 
    }
    static private CCompor ConstructorCasteado_CComporTabaco()
    {
        return new CComporTabaco(); 
    }

    static private CAlemanScript Constructor_CAlemanScript()
    {
        return new CAlemanScript(); 
    }
    static private CCompor ConstructorCasteado_CAlemanScript()
    {
        return new CAlemanScript(); 
    }

    static private CAliadoScript Constructor_CAliadoScript()
    {
        return new CAliadoScript(); 
    }
    static private CCompor ConstructorCasteado_CAliadoScript()
    {
        return new CAliadoScript(); 
    }

    static private CCompor_CajaFuerte Constructor_CCompor_CajaFuerte()
    {
        return new CCompor_CajaFuerte(); 
    }
    static private CCompor ConstructorCasteado_CCompor_CajaFuerte()
    {
        return new CCompor_CajaFuerte(); 
    }

    static private CComporTrampolin Constructor_CComporTrampolin()
    {
        return new CComporTrampolin(); 
    }
    static private CCompor ConstructorCasteado_CComporTrampolin()
    {
        return new CComporTrampolin(); 
    }

    static private CComporWhisky Constructor_CComporWhisky()
    {
        return new CComporWhisky(); 
    }
    static private CCompor ConstructorCasteado_CComporWhisky()
    {
        return new CComporWhisky(); 
    }

    static private CInteriorVehiculo Constructor_CInteriorVehiculo()
    {
        return new CInteriorVehiculo(); 
    }
    static private CCompor ConstructorCasteado_CInteriorVehiculo()
    {
        return new CInteriorVehiculo(); 
    }

    static private CAsientoConductor Constructor_CAsientoConductor()
    {
        return new CAsientoConductor(); 
    }
    static private CCompor ConstructorCasteado_CAsientoConductor()
    {
        return new CAsientoConductor(); 
    }

    static private CAsientoArtillero Constructor_CAsientoArtillero()
    {
        return new CAsientoArtillero(); 
    }
    static private CCompor ConstructorCasteado_CAsientoArtillero()
    {
        return new CAsientoArtillero(); 
    }

    static private CEscotilla Constructor_CEscotilla()
    {
        return new CEscotilla(); 
    }
    static private CCompor ConstructorCasteado_CEscotilla()
    {
        return new CEscotilla(); 
    }

    static private CComporBotiquin Constructor_CComporBotiquin()
    {
        return new CComporBotiquin(); 
    }
    static private CCompor ConstructorCasteado_CComporBotiquin()
    {
        return new CComporBotiquin(); 
    }

    static private CConductorAleman Constructor_CConductorAleman()
    {
        return new CConductorAleman(); 
    }
    static private CCompor ConstructorCasteado_CConductorAleman()
    {
        return new CConductorAleman(); 
    }

    static private CComporTenazas Constructor_CComporTenazas()
    {
        return new CComporTenazas(); 
    }
    static private CCompor ConstructorCasteado_CComporTenazas()
    {
        return new CComporTenazas(); 
    }

    static private CComporAscensor Constructor_CComporAscensor()
    {
        return new CComporAscensor(); 
    }
    static private CCompor ConstructorCasteado_CComporAscensor()
    {
        return new CComporAscensor(); 
    }

    static private CAlambrada Constructor_CAlambrada()
    {
        return new CAlambrada(); 
    }
    static private CCompor ConstructorCasteado_CAlambrada()
    {
        return new CAlambrada(); 
    }

    static private CComporSoplete Constructor_CComporSoplete()
    {
        return new CComporSoplete(); 
    }
    static private CCompor ConstructorCasteado_CComporSoplete()
    {
        return new CComporSoplete(); 
    }

    static private CComporLanzallamas Constructor_CComporLanzallamas()
    {
        return new CComporLanzallamas(); 
    }
    static private CCompor ConstructorCasteado_CComporLanzallamas()
    {
        return new CComporLanzallamas(); 
    }

    static private CComporNino Constructor_CComporNino()
    {
        return new CComporNino(); 
    }
    static private CCompor ConstructorCasteado_CComporNino()
    {
        return new CComporNino(); 
    }

    static private CComporLlama Constructor_CComporLlama()
    {
        return new CComporLlama(); 
    }
    static private CCompor ConstructorCasteado_CComporLlama()
    {
        return new CComporLlama(); 
    }

    static private CComporMina Constructor_CComporMina()
    {
        return new CComporMina(); 
    }
    static private CCompor ConstructorCasteado_CComporMina()
    {
        return new CComporMina(); 
    }

    static private CComporGranada Constructor_CComporGranada()
    {
        return new CComporGranada(); 
    }
    static private CCompor ConstructorCasteado_CComporGranada()
    {
        return new CComporGranada(); 
    }

    static private CComporBazooka Constructor_CComporBazooka()
    {
        return new CComporBazooka(); 
    }
    static private CCompor ConstructorCasteado_CComporBazooka()
    {
        return new CComporBazooka(); 
    }

    static private CComporPrismaticos Constructor_CComporPrismaticos()
    {
        return new CComporPrismaticos(); 
    }
    static private CCompor ConstructorCasteado_CComporPrismaticos()
    {
        return new CComporPrismaticos(); 
    }

    static private CComporCaja Constructor_CComporCaja()
    {
        return new CComporCaja(); 
    }
    static private CCompor ConstructorCasteado_CComporCaja()
    {
        return new CComporCaja(); 
    }

    static private CComporCajaGranadas Constructor_CComporCajaGranadas()
    {
        return new CComporCajaGranadas(); 
    }
    static private CCompor ConstructorCasteado_CComporCajaGranadas()
    {
        return new CComporCajaGranadas(); 
    }

    static private CComporDetector Constructor_CComporDetector()
    {
        return new CComporDetector(); 
    }
    static private CCompor ConstructorCasteado_CComporDetector()
    {
        return new CComporDetector(); 
    }

    static private CSilbato Constructor_CSilbato()
    {
        return new CSilbato(); 
    }
    static private CCompor ConstructorCasteado_CSilbato()
    {
        return new CSilbato(); 
    }

    static private CComporMinaSubmarina Constructor_CComporMinaSubmarina()
    {
        return new CComporMinaSubmarina(); 
    }
    static private CCompor ConstructorCasteado_CComporMinaSubmarina()
    {
        return new CComporMinaSubmarina(); 
    }

    static private CComporGanzua Constructor_CComporGanzua()
    {
        return new CComporGanzua(); 
    }
    static private CCompor ConstructorCasteado_CComporGanzua()
    {
        return new CComporGanzua(); 
    }

    static private CComporJeringuilla Constructor_CComporJeringuilla()
    {
        return new CComporJeringuilla(); 
    }
    static private CCompor ConstructorCasteado_CComporJeringuilla()
    {
        return new CComporJeringuilla(); 
    }

    static private CComporTiburon Constructor_CComporTiburon()
    {
        return new CComporTiburon(); 
    }
    static private CCompor ConstructorCasteado_CComporTiburon()
    {
        return new CComporTiburon(); 
    }

    static private CComporPista Constructor_CComporPista()
    {
        return new CComporPista(); 
    }
    static private CCompor ConstructorCasteado_CComporPista()
    {
        return new CComporPista(); 
    }

    static private CComporEscondite Constructor_CComporEscondite()
    {
        return new CComporEscondite(); 
    }
    static private CCompor ConstructorCasteado_CComporEscondite()
    {
        return new CComporEscondite(); 
    }

    static private CComporPuertaSector Constructor_CComporPuertaSector()
    {
        return new CComporPuertaSector(); 
    }
    static private CCompor ConstructorCasteado_CComporPuertaSector()
    {
        return new CComporPuertaSector(); 
    }

    static private CPuertaCorrediza Constructor_CPuertaCorrediza()
    {
        return new CPuertaCorrediza(); 
    }
    static private CCompor ConstructorCasteado_CPuertaCorrediza()
    {
        return new CPuertaCorrediza(); 
    }

    static private CComporPoste Constructor_CComporPoste()
    {
        return new CComporPoste(); 
    }
    static private CCompor ConstructorCasteado_CComporPoste()
    {
        return new CComporPoste(); 
    }

    static private CComporAccesoEscala Constructor_CComporAccesoEscala()
    {
        return new CComporAccesoEscala(); 
    }
    static private CCompor ConstructorCasteado_CComporAccesoEscala()
    {
        return new CComporAccesoEscala(); 
    }

    static private CComporMolotov Constructor_CComporMolotov()
    {
        return new CComporMolotov(); 
    }
    static private CCompor ConstructorCasteado_CComporMolotov()
    {
        return new CComporMolotov(); 
    }

    static private CComporRifleFranco Constructor_CComporRifleFranco()
    {
        return new CComporRifleFranco(); 
    }
    static private CCompor ConstructorCasteado_CComporRifleFranco()
    {
        return new CComporRifleFranco(); 
    }

    static private CComporMetralleta Constructor_CComporMetralleta()
    {
        return new CComporMetralleta(); 
    }
    static private CCompor ConstructorCasteado_CComporMetralleta()
    {
        return new CComporMetralleta(); 
    }

    static private CComporRadio Constructor_CComporRadio()
    {
        return new CComporRadio(); 
    }
    static private CCompor ConstructorCasteado_CComporRadio()
    {
        return new CComporRadio(); 
    }

    static private CComporBombilla Constructor_CComporBombilla()
    {
        return new CComporBombilla(); 
    }
    static private CCompor ConstructorCasteado_CComporBombilla()
    {
        return new CComporBombilla(); 
    }

    static private CComporBombillaMovil Constructor_CComporBombillaMovil()
    {
        return new CComporBombillaMovil(); 
    }
    static private CCompor ConstructorCasteado_CComporBombillaMovil()
    {
        return new CComporBombillaMovil(); 
    }

    static private CComporCache Constructor_CComporCache()
    {
        return new CComporCache(); 
    }
    static private CCompor ConstructorCasteado_CComporCache()
    {
        return new CComporCache(); 
    }

    static private CComporCopilotoAleman Constructor_CComporCopilotoAleman()
    {
        return new CComporCopilotoAleman(); 
    }
    static private CCompor ConstructorCasteado_CComporCopilotoAleman()
    {
        return new CComporCopilotoAleman(); 
    }

    static private CComporRebote Constructor_CComporRebote()
    {
        return new CComporRebote(); 
    }
    static private CCompor ConstructorCasteado_CComporRebote()
    {
        return new CComporRebote(); 
    }

    static private CComporDoberman Constructor_CComporDoberman()
    {
        return new CComporDoberman(); 
    }
    static private CCompor ConstructorCasteado_CComporDoberman()
    {
        return new CComporDoberman(); 
    }

    static private CComporComidaPerro Constructor_CComporComidaPerro()
    {
        return new CComporComidaPerro(); 
    }
    static private CCompor ConstructorCasteado_CComporComidaPerro()
    {
        return new CComporComidaPerro(); 
    }

    static private CComporBancoPeces Constructor_CComporBancoPeces()
    {
        return new CComporBancoPeces(); 
    }
    static private CCompor ConstructorCasteado_CComporBancoPeces()
    {
        return new CComporBancoPeces(); 
    }

    static private CComporComidaPeces Constructor_CComporComidaPeces()
    {
        return new CComporComidaPeces(); 
    }
    static private CCompor ConstructorCasteado_CComporComidaPeces()
    {
        return new CComporComidaPeces(); 
    }

    static private CComporArpon Constructor_CComporArpon()
    {
        return new CComporArpon(); 
    }
    static private CCompor ConstructorCasteado_CComporArpon()
    {
        return new CComporArpon(); 
    }

    static private CComporMinaContraCarro Constructor_CComporMinaContraCarro()
    {
        return new CComporMinaContraCarro(); 
    }
    static private CCompor ConstructorCasteado_CComporMinaContraCarro()
    {
        return new CComporMinaContraCarro(); 
    }

    static private CComporExplotable Constructor_CComporExplotable()
    {
        return new CComporExplotable(); 
    }
    static private CCompor ConstructorCasteado_CComporExplotable()
    {
        return new CComporExplotable(); 
    }

    static private CComporEsconditeFosa Constructor_CComporEsconditeFosa()
    {
        return new CComporEsconditeFosa(); 
    }
    static private CCompor ConstructorCasteado_CComporEsconditeFosa()
    {
        return new CComporEsconditeFosa(); 
    }

    static private CComporBarril Constructor_CComporBarril()
    {
        return new CComporBarril(); 
    }
    static private CCompor ConstructorCasteado_CComporBarril()
    {
        return new CComporBarril(); 
    }

    static private CComporPatrullera Constructor_CComporPatrullera()
    {
        return new CComporPatrullera(); 
    }
    static private CCompor ConstructorCasteado_CComporPatrullera()
    {
        return new CComporPatrullera(); 
    }

    static private CComporBarcaza Constructor_CComporBarcaza()
    {
        return new CComporBarcaza(); 
    }
    static private CCompor ConstructorCasteado_CComporBarcaza()
    {
        return new CComporBarcaza(); 
    }

    static private CComporInterruptor Constructor_CComporInterruptor()
    {
        return new CComporInterruptor(); 
    }
    static private CCompor ConstructorCasteado_CComporInterruptor()
    {
        return new CComporInterruptor(); 
    }

    static private CComporVapor Constructor_CComporVapor()
    {
        return new CComporVapor(); 
    }
    static private CCompor ConstructorCasteado_CComporVapor()
    {
        return new CComporVapor(); 
    }

    static private CComporConductorPatrullera Constructor_CComporConductorPatrullera()
    {
        return new CComporConductorPatrullera(); 
    }
    static private CCompor ConstructorCasteado_CComporConductorPatrullera()
    {
        return new CComporConductorPatrullera(); 
    }

    static private CComporMorsa Constructor_CComporMorsa()
    {
        return new CComporMorsa(); 
    }
    static private CCompor ConstructorCasteado_CComporMorsa()
    {
        return new CComporMorsa(); 
    }

    static private CComporCepo Constructor_CComporCepo()
    {
        return new CComporCepo(); 
    }
    static private CCompor ConstructorCasteado_CComporCepo()
    {
        return new CComporCepo(); 
    }

    static private CComporPala Constructor_CComporPala()
    {
        return new CComporPala(); 
    }
    static private CCompor ConstructorCasteado_CComporPala()
    {
        return new CComporPala(); 
    }

    static private CComporTrampaFoso Constructor_CComporTrampaFoso()
    {
        return new CComporTrampaFoso(); 
    }
    static private CCompor ConstructorCasteado_CComporTrampaFoso()
    {
        return new CComporTrampaFoso(); 
    }

    static private CComporPinguino Constructor_CComporPinguino()
    {
        return new CComporPinguino(); 
    }
    static private CCompor ConstructorCasteado_CComporPinguino()
    {
        return new CComporPinguino(); 
    }

    static private CComporTrampaCable Constructor_CComporTrampaCable()
    {
        return new CComporTrampaCable(); 
    }
    static private CCompor ConstructorCasteado_CComporTrampaCable()
    {
        return new CComporTrampaCable(); 
    }

    static private CComporRampa Constructor_CComporRampa()
    {
        return new CComporRampa(); 
    }
    static private CCompor ConstructorCasteado_CComporRampa()
    {
        return new CComporRampa(); 
    }

    static private CComporCajaDelOro Constructor_CComporCajaDelOro()
    {
        return new CComporCajaDelOro(); 
    }
    static private CCompor ConstructorCasteado_CComporCajaDelOro()
    {
        return new CComporCajaDelOro(); 
    }

    static private CComporTrajeGenerico Constructor_CComporTrajeGenerico()
    {
        return new CComporTrajeGenerico(); 
    }
    static private CCompor ConstructorCasteado_CComporTrajeGenerico()
    {
        return new CComporTrajeGenerico(); 
    }

    static private CComporMochila Constructor_CComporMochila()
    {
        return new CComporMochila(); 
    }
    static private CCompor ConstructorCasteado_CComporMochila()
    {
        return new CComporMochila(); 
    }

    static private CComporAmpolla Constructor_CComporAmpolla()
    {
        return new CComporAmpolla(); 
    }
    static private CCompor ConstructorCasteado_CComporAmpolla()
    {
        return new CComporAmpolla(); 
    }

    static private CComporElefante Constructor_CComporElefante()
    {
        return new CComporElefante(); 
    }
    static private CCompor ConstructorCasteado_CComporElefante()
    {
        return new CComporElefante(); 
    }

    static private CComporLlave Constructor_CComporLlave()
    {
        return new CComporLlave(); 
    }
    static private CCompor ConstructorCasteado_CComporLlave()
    {
        return new CComporLlave(); 
    }

    static private CComporTirachinas Constructor_CComporTirachinas()
    {
        return new CComporTirachinas(); 
    }
    static private CCompor ConstructorCasteado_CComporTirachinas()
    {
        return new CComporTirachinas(); 
    }

    static private CComporCaballo Constructor_CComporCaballo()
    {
        return new CComporCaballo(); 
    }
    static private CCompor ConstructorCasteado_CComporCaballo()
    {
        return new CComporCaballo(); 
    }

    static private CComporCocodrilo Constructor_CComporCocodrilo()
    {
        return new CComporCocodrilo(); 
    }
    static private CCompor ConstructorCasteado_CComporCocodrilo()
    {
        return new CComporCocodrilo(); 
    }

    static private CComporEnigma Constructor_CComporEnigma()
    {
        return new CComporEnigma(); 
    }
    static private CCompor ConstructorCasteado_CComporEnigma()
    {
        return new CComporEnigma(); 
    }

    static private CComporMuneco Constructor_CComporMuneco()
    {
        return new CComporMuneco(); 
    }
    static private CCompor ConstructorCasteado_CComporMuneco()
    {
        return new CComporMuneco(); 
    }

    static private CComporPuertaGaraje Constructor_CComporPuertaGaraje()
    {
        return new CComporPuertaGaraje(); 
    }
    static private CCompor ConstructorCasteado_CComporPuertaGaraje()
    {
        return new CComporPuertaGaraje(); 
    }

    static private CComporDocsEnigma Constructor_CComporDocsEnigma()
    {
        return new CComporDocsEnigma(); 
    }
    static private CCompor ConstructorCasteado_CComporDocsEnigma()
    {
        return new CComporDocsEnigma(); 
    }

    static private CComporSantoYSena Constructor_CComporSantoYSena()
    {
        return new CComporSantoYSena(); 
    }
    static private CCompor ConstructorCasteado_CComporSantoYSena()
    {
        return new CComporSantoYSena(); 
    }

    static private CComporGranadaGranadero Constructor_CComporGranadaGranadero()
    {
        return new CComporGranadaGranadero(); 
    }
    static private CCompor ConstructorCasteado_CComporGranadaGranadero()
    {
        return new CComporGranadaGranadero(); 
    }

    static private CComporActivador Constructor_CComporActivador()
    {
        return new CComporActivador(); 
    }
    static private CCompor ConstructorCasteado_CComporActivador()
    {
        return new CComporActivador(); 
    }

    static private CComporLataComida Constructor_CComporLataComida()
    {
        return new CComporLataComida(); 
    }
    static private CCompor ConstructorCasteado_CComporLataComida()
    {
        return new CComporLataComida(); 
    }

    static private CComporArmario Constructor_CComporArmario()
    {
        return new CComporArmario(); 
    }
    static private CCompor ConstructorCasteado_CComporArmario()
    {
        return new CComporArmario(); 
    }

    static private CComporAsiento Constructor_CComporAsiento()
    {
        return new CComporAsiento(); 
    }
    static private CCompor ConstructorCasteado_CComporAsiento()
    {
        return new CComporAsiento(); 
    }

    static private CComporCodigosRadio Constructor_CComporCodigosRadio()
    {
        return new CComporCodigosRadio(); 
    }
    static private CCompor ConstructorCasteado_CComporCodigosRadio()
    {
        return new CComporCodigosRadio(); 
    }

    static private CComporMapaInv Constructor_CComporMapaInv()
    {
        return new CComporMapaInv(); 
    }
    static private CCompor ConstructorCasteado_CComporMapaInv()
    {
        return new CComporMapaInv(); 
    }

    static private CComporLanchaMotora Constructor_CComporLanchaMotora()
    {
        return new CComporLanchaMotora(); 
    }
    static private CCompor ConstructorCasteado_CComporLanchaMotora()
    {
        return new CComporLanchaMotora(); 
    }

    static private CComporLanzaEvento Constructor_CComporLanzaEvento()
    {
        return new CComporLanzaEvento(); 
    }
    static private CCompor ConstructorCasteado_CComporLanzaEvento()
    {
        return new CComporLanzaEvento(); 
    }

    static private CComporTelefono Constructor_CComporTelefono()
    {
        return new CComporTelefono(); 
    }
    static private CCompor ConstructorCasteado_CComporTelefono()
    {
        return new CComporTelefono(); 
    }

    static private CComporNarcoticos Constructor_CComporNarcoticos()
    {
        return new CComporNarcoticos(); 
    }
    static private CCompor ConstructorCasteado_CComporNarcoticos()
    {
        return new CComporNarcoticos(); 
    }

    static private CComporCajaDeBotellas Constructor_CComporCajaDeBotellas()
    {
        return new CComporCajaDeBotellas(); 
    }
    static private CCompor ConstructorCasteado_CComporCajaDeBotellas()
    {
        return new CComporCajaDeBotellas(); 
    }

    static private CComporLuzAlarma Constructor_CComporLuzAlarma()
    {
        return new CComporLuzAlarma(); 
    }
    static private CCompor ConstructorCasteado_CComporLuzAlarma()
    {
        return new CComporLuzAlarma(); 
    }

    static private C_MaquinaTren Constructor_C_MaquinaTren()
    {
        return new C_MaquinaTren(); 
    }
    static private CCompor ConstructorCasteado_C_MaquinaTren()
    {
        return new C_MaquinaTren(); 
    }

    static private C_VagonTren Constructor_C_VagonTren()
    {
        return new C_VagonTren(); 
    }
    static private CCompor ConstructorCasteado_C_VagonTren()
    {
        return new C_VagonTren(); 
    }

    static private CComporRadioSimple Constructor_CComporRadioSimple()
    {
        return new CComporRadioSimple(); 
    }
    static private CCompor ConstructorCasteado_CComporRadioSimple()
    {
        return new CComporRadioSimple(); 
    }

    static private CComporGancho Constructor_CComporGancho()
    {
        return new CComporGancho(); 
    }
    static private CCompor ConstructorCasteado_CComporGancho()
    {
        return new CComporGancho(); 
    }

    static private CComporEspejo Constructor_CComporEspejo()
    {
        return new CComporEspejo(); 
    }
    static private CCompor ConstructorCasteado_CComporEspejo()
    {
        return new CComporEspejo(); 
    }

    static private CComporAsientoEscondite Constructor_CComporAsientoEscondite()
    {
        return new CComporAsientoEscondite(); 
    }
    static private CCompor ConstructorCasteado_CComporAsientoEscondite()
    {
        return new CComporAsientoEscondite(); 
    }

    static private C_CarcelBambu Constructor_C_CarcelBambu()
    {
        return new C_CarcelBambu(); 
    }
    static private CCompor ConstructorCasteado_C_CarcelBambu()
    {
        return new C_CarcelBambu(); 
    }

    static private CComporBombaHumo Constructor_CComporBombaHumo()
    {
        return new CComporBombaHumo(); 
    }
    static private CCompor ConstructorCasteado_CComporBombaHumo()
    {
        return new CComporBombaHumo(); 
    }

    static private CComporColumnaHumo Constructor_CComporColumnaHumo()
    {
        return new CComporColumnaHumo(); 
    }
    static private CCompor ConstructorCasteado_CComporColumnaHumo()
    {
        return new CComporColumnaHumo(); 
    }

    static private CComporTrapos Constructor_CComporTrapos()
    {
        return new CComporTrapos(); 
    }
    static private CCompor ConstructorCasteado_CComporTrapos()
    {
        return new CComporTrapos(); 
    }

    static private CComporSpriteConRuta Constructor_CComporSpriteConRuta()
    {
        return new CComporSpriteConRuta(); 
    }
    static private CCompor ConstructorCasteado_CComporSpriteConRuta()
    {
        return new CComporSpriteConRuta(); 
    }

    static private CComporBombaGas Constructor_CComporBombaGas()
    {
        return new CComporBombaGas(); 
    }
    static private CCompor ConstructorCasteado_CComporBombaGas()
    {
        return new CComporBombaGas(); 
    }

    static private CComporExplosionGas Constructor_CComporExplosionGas()
    {
        return new CComporExplosionGas(); 
    }
    static private CCompor ConstructorCasteado_CComporExplosionGas()
    {
        return new CComporExplosionGas(); 
    }

    static private CComporBoteHumo Constructor_CComporBoteHumo()
    {
        return new CComporBoteHumo(); 
    }
    static private CCompor ConstructorCasteado_CComporBoteHumo()
    {
        return new CComporBoteHumo(); 
    }

    static private CComporMoribundo Constructor_CComporMoribundo()
    {
        return new CComporMoribundo(); 
    }
    static private CCompor ConstructorCasteado_CComporMoribundo()
    {
        return new CComporMoribundo(); 
    }

    static private CComporGloboAerostatico Constructor_CComporGloboAerostatico()
    {
        return new CComporGloboAerostatico(); 
    }
    static private CCompor ConstructorCasteado_CComporGloboAerostatico()
    {
        return new CComporGloboAerostatico(); 
    }

    static private CComporRodillosEnigma Constructor_CComporRodillosEnigma()
    {
        return new CComporRodillosEnigma(); 
    }
    static private CCompor ConstructorCasteado_CComporRodillosEnigma()
    {
        return new CComporRodillosEnigma(); 
    }

    static private CComporPajaro Constructor_CComporPajaro()
    {
        return new CComporPajaro(); 
    }
    static private CCompor ConstructorCasteado_CComporPajaro()
    {
        return new CComporPajaro(); 
    }

    static private CComporBombaRetardo Constructor_CComporBombaRetardo()
    {
        return new CComporBombaRetardo(); 
    }
    static private CCompor ConstructorCasteado_CComporBombaRetardo()
    {
        return new CComporBombaRetardo(); 
    }

    static private CComporJaulaBambuAcuatica Constructor_CComporJaulaBambuAcuatica()
    {
        return new CComporJaulaBambuAcuatica(); 
    }
    static private CCompor ConstructorCasteado_CComporJaulaBambuAcuatica()
    {
        return new CComporJaulaBambuAcuatica(); 
    }

    static private CComporMonoOro Constructor_CComporMonoOro()
    {
        return new CComporMonoOro(); 
    }
    static private CCompor ConstructorCasteado_CComporMonoOro()
    {
        return new CComporMonoOro(); 
    }

    static private CComporExplosionMolotov Constructor_CComporExplosionMolotov()
    {
        return new CComporExplosionMolotov(); 
    }
    static private CCompor ConstructorCasteado_CComporExplosionMolotov()
    {
        return new CComporExplosionMolotov(); 
    }

    static private CComporFogata Constructor_CComporFogata()
    {
        return new CComporFogata(); 
    }
    static private CCompor ConstructorCasteado_CComporFogata()
    {
        return new CComporFogata(); 
    }

    static private CComporNotificadorImpacto Constructor_CComporNotificadorImpacto()
    {
        return new CComporNotificadorImpacto(); 
    }
    static private CCompor ConstructorCasteado_CComporNotificadorImpacto()
    {
        return new CComporNotificadorImpacto(); 
    }

    static private CComporChichinabo Constructor_CComporChichinabo()
    {
        return new CComporChichinabo(); 
    }
    static private CCompor ConstructorCasteado_CComporChichinabo()
    {
        return new CComporChichinabo(); 
    }

    static private CComporGenerico Constructor_CComporGenerico()
    {
        return new CComporGenerico(); 
    }
    static private CCompor ConstructorCasteado_CComporGenerico()
    {
        return new CComporGenerico(); 
    }

    static private CComporDocsColditz Constructor_CComporDocsColditz()
    {
        return new CComporDocsColditz(); 
    }
    static private CCompor ConstructorCasteado_CComporDocsColditz()
    {
        return new CComporDocsColditz(); 
    }

    static private CComporBoya Constructor_CComporBoya()
    {
        return new CComporBoya(); 
    }
    static private CCompor ConstructorCasteado_CComporBoya()
    {
        return new CComporBoya(); 
    }

    static private CComporDetonadorAlicates Constructor_CComporDetonadorAlicates()
    {
        return new CComporDetonadorAlicates(); 
    }
    static private CCompor ConstructorCasteado_CComporDetonadorAlicates()
    {
        return new CComporDetonadorAlicates(); 
    }

    static private CComporZeroMovil Constructor_CComporZeroMovil()
    {
        return new CComporZeroMovil(); 
    }
    static private CCompor ConstructorCasteado_CComporZeroMovil()
    {
        return new CComporZeroMovil(); 
    }

    static private CComporTimonZeroSaboteable Constructor_CComporTimonZeroSaboteable()
    {
        return new CComporTimonZeroSaboteable(); 
    }
    static private CCompor ConstructorCasteado_CComporTimonZeroSaboteable()
    {
        return new CComporTimonZeroSaboteable(); 
    }
#endif // !COMPORCREACP

    private static Dictionary<string, TipoRegistroCCompor> s_dictionary = null;
}
