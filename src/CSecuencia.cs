using System;
using TPoderInt32 = System.Int32;

public class TFramesRepresentativos
{
    public uint	uFrameInicial;
	public uint	uFrameFinal;

	/// <summary>
	/// Serializacion
	/// </summary>
	/// <param name="_pRW"></param>
	/// <returns></returns>
	public int Serialise(ISavRW _pRW)
	{
		uFrameInicial = _pRW.savType(uFrameInicial);
		uFrameFinal   = _pRW.savType(uFrameFinal);

		return(0);
	}

}

//==========================================================================

public class TKeyAnclaje : ISavRWSerialise 
{
    public float fOffset;
    public float fOffsetSec;
    public bool bCambioPie;
    public float fDistChange;

    /// <summary>
    /// All anchor values start at zero so a key that is never loaded has no offset.
    /// </summary>
    public TKeyAnclaje()
    {
        fOffset = fOffsetSec = fDistChange = 0.0f;
        bCambioPie = false;
    }

    public int Serialise(ISavRW _pRW)
    {
        fOffset = _pRW.savType(fOffset);
        fOffsetSec = _pRW.savType(fOffsetSec);
        bCambioPie = _pRW.savType(bCambioPie);
        fDistChange = _pRW.savType(fDistChange);

        return (0);
    }
}
//================================================
public class TInfoAnclajes : ISavRWSerialise  
{
    public uint uCantKeysAnclajes;
    public TKeyAnclaje[] paKeysAnclajes;

    public TInfoAnclajes()
    {
        uCantKeysAnclajes = 0;
        paKeysAnclajes = null;
    }

    public int Serialise(ISavRW _pRW)
    {
        // The stored count is saved separately from the array, which carries its own length.
        uCantKeysAnclajes = _pRW.savType(uCantKeysAnclajes);

        paKeysAnclajes = _pRW.savSerialiseArray<TKeyAnclaje>(paKeysAnclajes);

        return (0);
    }

};

//==========================================

public class TSonidoAnim : ISavRWSerialise 
{
    public uint uFli;
    public uint uFrame;
    public bool bLogico;
    public float fVol;

    public int Serialise(ISavRW _pRW)
    {
        uFli = _pRW.savType(uFli);
        uFrame = _pRW.savType(uFrame);
        bLogico = _pRW.savType(bLogico);
        fVol = _pRW.savType(fVol);

        return (0);
    }
};

public class TMarcaTiempo : ISavRWSerialise  
{
    public string szNombre;
    public uint uFrame;

    public int Serialise(ISavRW _pRW)
    {
        szNombre = _pRW.savStandardSerialise(szNombre);
        uFrame = _pRW.savType(uFrame);

        return (0);
    }
};

public class TMarcaTiempoPasos : ISavRWSerialise 
{
    public uint uFrame;
    public float fVolumen;
    public bool  bCorriendo;

    public int Serialise(ISavRW _pRW)
    {
        uFrame = _pRW.savType(uFrame);
        fVolumen = _pRW.savType(fVolumen);
        bCorriendo = _pRW.savType(bCorriendo);

        return (0);
    }
};

//para cuando se quiera hacer transiciones de unas secuencias a otras
public class TAnimTransicion : ISavRWSerialise 
{
    /// <summary>
    /// nSecuencia identifies which sequence the transition belongs to.
    /// </summary>
    public uint nSecuencia;//contieneinfo sobre la secuencia a la que pertenece la transicion (es decir, ataque 1,2, etc)
    public uint uTicks;
    public bool bSincronizada;

    public bool HayTransicion()
    {
        // Zero ticks means no blended transition, only a direct cut.
        return (uTicks != 0);
    }

    public TAnimTransicion()
    {
        bSincronizada = false;
    }


    public int Serialise(ISavRW _pRW)
    {
        nSecuencia = _pRW.savType(nSecuencia);
        uTicks = _pRW.savType(uTicks);
        bSincronizada = _pRW.savType(bSincronizada);

        return (0);
    }

}
//================================================================
public class TTransiciones : ISavRWSerialise 
{

    public uint uTicksATodas;
    public uint uTicksDeTodas;
    public bool bDeNinguno;

    public uint uCantTransicionesDef;
    public TAnimTransicion[] paTransiciones;

 
    public TTransiciones()
    {
        paTransiciones = null;
        uCantTransicionesDef = 0;
        // uint.MaxValue marks "not defined", which is different from 0, meaning defined with no
        // transition.
        uTicksATodas = uTicksDeTodas = uint.MaxValue;
        bDeNinguno = false;
    }

    public bool EstaDefinidaATodas()
    {
        return (uTicksATodas != uint.MaxValue);
    }

    public bool HayTransicionATodas()
    {
        return (uTicksATodas != 0);
    }

    public bool EstaDefinidaDeTodas()
    {
        return (uTicksDeTodas != uint.MaxValue);
    }

    public bool HayTransicionDeTodas()
    {
        return (uTicksDeTodas != 0);
    }

    public bool PermitesQueTeHaganTransicion()
    {
        return !bDeNinguno;
    }

    public int Serialise(ISavRW _pRW)
    {
        uTicksATodas = _pRW.savType(uTicksATodas);
        uTicksDeTodas = _pRW.savType(uTicksDeTodas);
        bDeNinguno = _pRW.savType(bDeNinguno);
        uCantTransicionesDef = _pRW.savType(uCantTransicionesDef);

        paTransiciones = _pRW.savSerialiseArray<TAnimTransicion>(paTransiciones);

        return (0);
    }


};

//==========
//
public class TJointFlags
{

public TPoderInt32 uJoint;		// joint al que afecta la animacion
public uint uFlags;				// flags sobre el joint

public TJointFlags(){}

public int Serialise( ISavRW _pRW)				// guarda/lee los datos
{
  uJoint= _pRW.savType(uJoint);
  uFlags= _pRW.savType(uFlags);

  return (0);
}

};

public class TTablaNodosPorTick : ISavRWSerialise 
{
    public int iFrame; //con respecto al frame de inicio
    public uint[] auNodosEnciende = new uint[2];
    public uint[] auNodosApaga = new uint[2];

    public int Serialise(ISavRW _pRW)
    {
        auNodosEnciende = _pRW.savStandardSerialise(auNodosEnciende);
        auNodosApaga = _pRW.savStandardSerialise(auNodosApaga);
        // Node tables are saved before iFrame; the reader must follow the same order.
        iFrame = _pRW.savType(iFrame);

        return (0);
    }
};

//
public class TMultiTexturas : ISavRWSerialise  
{
    public int iTexturaOld;
    public int iTexturaNew;

    public int Serialise(ISavRW _pRW)
    {
        iTexturaOld = _pRW.savType(iTexturaOld);
        iTexturaNew = _pRW.savType(iTexturaNew);

        return (0);
    }
};

///////////////////////////////////////////////////////////////////////////////
//
//  TTablaAspectos
//
///////////////////////////////////////////////////////////////////////////////

public class TTablaAspectos
{

public uint[][] aTraduccionMateriales;
public int iNumAspectos;
public int iNumMateriales;
/// <summary>
/// Fixed 51 slots per table.
/// </summary>
public short[] aOffTraducciones= new short[51];
public short[] aGeometrias= new short[51];
};

///////////////////////////////////////////////////////////////////////////////
//
//  CSecuencia
//
///////////////////////////////////////////////////////////////////////////////

public class TSecuencia
{
	public const uint SEC_LANZAR_CUCHILLO = 351u;
	public const uint SEC_LANZAR_CUCHILLO_SUELO = 352u;
	public const uint SEC_LANZAR_COMIDA_PERRO = 723u;
	public const uint SEC_LANZAR_COMIDA_PERRO_SUELO = 724u;
public enum TFlags
{
  AVANCEMANUAL					= 0x0001,
  FIJARVISUALDINAMICO_REF		= 0x0002,
  FIJARVISUALDINAMICO_ORD		= 0x0004,
  ACTUALIZAVISUALDINAMICO_ORDWITHPOSFINREL	= 0x0008,
  DESPLAZAMIENTO_ORD			= 0x0010,
  BAZOCA						= 0x0020,
  LANZALLAMAS					= 0x0040,
  SOPLETE						= 0x0080,
  AVANZARCONANIMACIONENGANCHE	= 0x0100,
  BUBBLES						= 0x0200,//son punticos de aire q salen bajo el agua, para la fx de q el personaje está bajo el agua
  BUBBLES_SUPERFICIE			= 0x0400,//son puntitos de aire q salen de la superficie (independientemente de q tengas el scroll bajo el agua o no)
  SOMBRASEPARADA				= 0x0800,
  FIJARANGULOVISUALDINAMICO		= 0x1000,
  PONERYOLVIDAR					= 0x2000,
  CICLICA						= 0x4000,
  APAGASOMBRA					= 0x8000,
  CHAPOTEO						= 0x10000,
  CHAPOTEO_REMAR				= 0x20000,
  CHAPOTEO_ORILLA				= 0x40000,
  ALIASTOTAL					= 0x80000,
  PREFERENTE					= 0x100000,
  HUMOTABACO					= 0x200000,
};


public int	iLongitudSec;		// longitud en segundos de las sec
public TVector3 vDesplazamiento_Ord;//desp en ord y norm
public int	iRadioSoplete;			// rango del soplete
public int iBloodType;				// tipo de sangre en el caso de generar sangre en esta animacion
public uint uNumEnAbi;
public uint uNumAbiSecEncadenada;	// Apunta a la secuencia encadenada, para el caso de multiauxiliares enlazadas
public uint uCantMarcasTiempo;
public uint uCantSonidos;
public TVectorCyl vPosRelGen;		// coordenadas de la aparicion, referidas al eje del objeto
public TAngulo	AngGen;				// Angulo al que se generará el objeto
public int iNumNodosPorTick;
public int iNumMultiTexturas;		// Num de multitexturas

public uint[] auNodosEnciende= new uint[2];	// Nodos que se encienden
public uint[] auNodosApaga= new uint[2];		// Nodos que se apagan

public int iGeometria;						//Geometria que se usará para la animación
public float fPasoAnimAvance;				// Si usamos flag de avance manual, este valor dice cuanto avanza el personaje en cada repetición de la máscara												
									// Si el valor es -1 significa que no hay que sacarlo del mocap									
public bool  bPonFinalTrasHerido;		// Si el personaje está herido este atributo indica si sale de la FInitExp y vuelve donde estaba
public float fFrameEmpieza;				// Si usamos flag de avance manual, este valor dice en que 'frame' de la máscara empieza
public TipoAspecto Aspecto;

public uint uCantMarcasTiempoPasos;	// Las del paseo

public TMarcaTiempo[] paMarcasTiempo;
public TMarcaTiempoPasos[] paMarcasTiempoPasos;
public TTransiciones pInfoTransiciones;
public TSonidoAnim[] paSonidos;
public TInfoAnclajes pInfoAnclajes;
public CFlags Flags= new CFlags();	// Usar las flags del enmum TFlags
public TFramesRepresentativos	FramesRepresentativos= new TFramesRepresentativos();

// cosas solo de lectura
//---------------
public TTablaNodosPorTick[] aNodosPorTick;

public TMultiTexturas[] paMultiTexturas;


///////////////////////////////////////////////////////////////////////////////
//
//	Inicializaciones
//
///////////////////////////////////////////////////////////////////////////////

public TSecuencia()
{
  // -1 means the step length is not taken from the motion capture.
  fPasoAnimAvance= -1.0f;
  bPonFinalTrasHerido= false;

  uCantMarcasTiempo= 0;
  uCantMarcasTiempoPasos= 0;
  uCantSonidos= 0;
  auNodosEnciende[0]= 0;
  auNodosEnciende[1]= 0;
  auNodosApaga[0]= 0;
  auNodosApaga[1]= 0;

  paMarcasTiempo= null;
  paMarcasTiempoPasos= null;

  pInfoTransiciones= null;
  paSonidos= null;
  pInfoAnclajes= null;
  aNodosPorTick= null;
  iNumNodosPorTick= 0;
  paMultiTexturas= null;
  iNumMultiTexturas= 0;
  
  //
  iGeometria= -1;
  iBloodType= -1;
  vDesplazamiento_Ord = TVector3.Zero;
  fFrameEmpieza= -1.0f;
  
  //
  iLongitudSec= 1;
  // 0xffffffff marks no index and no chained sequence.
  uNumEnAbi   = 0xffffffff;
  uNumAbiSecEncadenada = 0xffffffff;
  
  //
  GlobalMembers.SetZero(ref vPosRelGen);
  AngGen.SetZero();

  // Inicializar la flag
  Flags.ClearAll();

  FramesRepresentativos.uFrameFinal= 0;
  FramesRepresentativos.uFrameInicial= 0;
}

///////////////////////////////////////////////////////////////////////////////
//
//	Devuelve true si la sec tiene info de transiciones a otros animaciones
//
///////////////////////////////////////////////////////////////////////////////

public bool TieneInfoTransiciones()
{
  return (pInfoTransiciones != null);
}

///////////////////////////////////////////////////////////////////////////////
//
//	true si la sec tiene sonidos
//
///////////////////////////////////////////////////////////////////////////////

public bool TieneSonidos()
{
  return (paSonidos != null);
}

///////////////////////////////////////////////////////////////////////////////
//
//	true si la sec tiene info de anclaje
//
///////////////////////////////////////////////////////////////////////////////

public bool TieneAnclajes()
{
  return (pInfoAnclajes != null);
}

///////////////////////////////////////////////////////////////////////////////
//
//	true si la sec tiene info de marcas de tiempo
//
///////////////////////////////////////////////////////////////////////////////

public bool TieneMarcaTiempo()
{
  return (paMarcasTiempo != null);
}

///////////////////////////////////////////////////////////////////////////////
//
//	true si la sec tiene info de marcas de tiempo en los pasos
//
///////////////////////////////////////////////////////////////////////////////
public bool TieneMarcaTiempoPasos()
{
  return (paMarcasTiempoPasos != null);
}

///////////////////////////////////////////////////////////////////////////////
//
// Pone el Init/EndFrame en los parametros que te pasan si hay rango definido y devuelve true
//
///////////////////////////////////////////////////////////////////////////////
public bool GetRangoFramesRepresentativos(ref uint _uInitFrame, ref uint _uEndFrame)
{
  // An equal start and end frame, including both zero, means no range; the out parameters are left
  // unchanged.
  bool bHay = (FramesRepresentativos.uFrameInicial != FramesRepresentativos.uFrameFinal);
	if (bHay)
	{
		_uInitFrame = FramesRepresentativos.uFrameInicial; 
		_uEndFrame = FramesRepresentativos.uFrameFinal; 
  }
  return (bHay);
}

///////////////////////////////////////////////////////////////////////////////
//
//	Num de marcas de tiempo en los pasos (en las sectuencias del avance secuencial)
//
///////////////////////////////////////////////////////////////////////////////

public uint GetNumMarcasTiempoPasos()
{
  return (uCantMarcasTiempoPasos);
}

///////////////////////////////////////////////////////////////////////////////
//
//	obtiene puntero a la tabla de marcas de tiempo de pasos
//
///////////////////////////////////////////////////////////////////////////////

public TMarcaTiempoPasos[] GetMarcasTiempoPasos()
{
  return (paMarcasTiempoPasos);
}

///////////////////////////////////////////////////////////////////////////////
//
//	lee/escribe en el fichero de trabajo
//
///////////////////////////////////////////////////////////////////////////////

public int Serialise(ISavRW _pRW)
{
  // The field order below is the file format; reordering or inserting fields breaks existing save
  // files.
  Flags.Serialise(_pRW);
  iLongitudSec= _pRW.savType(iLongitudSec);
  vDesplazamiento_Ord= _pRW.savType(vDesplazamiento_Ord);
  iRadioSoplete= _pRW.savType(iRadioSoplete);
  iBloodType= _pRW.savType(iBloodType);
  uNumEnAbi= _pRW.savType(uNumEnAbi);
  uNumAbiSecEncadenada= _pRW.savType(uNumAbiSecEncadenada);
  uCantMarcasTiempo= _pRW.savType(uCantMarcasTiempo);
  uCantSonidos= _pRW.savType(uCantSonidos);
  vPosRelGen= _pRW.savType(vPosRelGen);
  AngGen= _pRW.savType(AngGen);
  iNumNodosPorTick= _pRW.savType(iNumNodosPorTick);
  iNumMultiTexturas= _pRW.savType(iNumMultiTexturas);
  auNodosEnciende= _pRW.savStandardSerialise(auNodosEnciende);
  auNodosApaga= _pRW.savStandardSerialise(auNodosApaga);
  iGeometria= _pRW.savType(iGeometria);
  fPasoAnimAvance= _pRW.savType(fPasoAnimAvance);
  bPonFinalTrasHerido= _pRW.savType(bPonFinalTrasHerido);
  fFrameEmpieza= _pRW.savType(fFrameEmpieza);
  // The aspect is stored as a single byte, so its values must fit in 0..255.
  Aspecto= (TipoAspecto)_pRW.savType((byte)Aspecto);
  uCantMarcasTiempoPasos= _pRW.savType(uCantMarcasTiempoPasos);

  paMarcasTiempo= _pRW.savSerialiseArray<TMarcaTiempo>(paMarcasTiempo);
  paMarcasTiempoPasos= _pRW.savSerialiseArray<TMarcaTiempoPasos>(paMarcasTiempoPasos);
  aNodosPorTick= _pRW.savSerialiseArray<TTablaNodosPorTick>(aNodosPorTick);
  paMultiTexturas= _pRW.savSerialiseArray<TMultiTexturas>(paMultiTexturas);
  // Optional blocks may be null; their Tiene methods report whether they were loaded.
  _pRW.savSerialiseInstance<TTransiciones>(ref pInfoTransiciones);
  paSonidos= _pRW.savSerialiseArray<TSonidoAnim>(paSonidos);
  _pRW.savSerialiseInstance<TInfoAnclajes>(ref pInfoAnclajes);

  FramesRepresentativos.Serialise(_pRW);

  return (0);
}




};	// fin clase CSecuencia

//==========================================================================

/// <summary>
/// Sequence numbers under the names CMotorPeaton's facade changes use: each name carries its
/// position in CInfoAnim.s_TablaConversionSecuencias (FACHADA_CAMBIO_FACHADA(2)_DRH/_IZQ).
/// </summary>
public static class CSecuencia
{
	public const uint SEC_683_BAJA_SUAVE = (uint)Sequence.SEC_FACHADA_CAMBIO_FACHADA_DRH;
	public const uint SEC_684_SUBE_SUAVE = (uint)Sequence.SEC_FACHADA_CAMBIO_FACHADA_IZQ;
	public const uint SEC_685_BAJA_DERECHA_SUBIENDO_LA_ARISTA = (uint)Sequence.SEC_FACHADA_CAMBIO_FACHADA2_DRH;
	public const uint SEC_686_SUBE_DERECHA_BAJANDO_LA_ARISTA = (uint)Sequence.SEC_FACHADA_CAMBIO_FACHADA2_IZQ;
}
