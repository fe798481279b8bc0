/// <summary>
/// Three plain data classes with public fields and no methods hold general numeric stats, movement
/// speeds, and sound ids with a stealth flag. Strings start empty and InfoCuad is created along
/// with its declaration, so it is non-null on a new instance. All other fields start at zero or
/// false.
/// </summary>
public class TInfoGeneralComando
{
  public string szTokenComando = "";
  public uint uFLI;
  public TInfoCuadricula InfoCuad = new TInfoCuadricula();
  public int iRangoDisparoPistola;
  public int iVida;
  public float fOxigeno_ND;
  public float fOxigeno_NM;
  public float fOxigeno_NF;
  public float fEsfuerzo;
  public float fResistenciaFrio;
  public float fPesoEnGramosAntesDeHundirse;
  public uint uNumTicksAtonta;
  public float fAlturaMinimaImpacto;
}

public class TInfoVelComando
{
  public string szTokenComando = "";
  public float fVelocidadAndar;
  public float fVelocidadCorrer;
  public float fVelocidadArrastrarse;
  public float fVelocidadNadar;
  public float fVelocidadNadarRapido;
  public float fVelocidadBucear;
  public float fVelocidadBucearRapido;
  public float fVelocidadTrepar;
}

/// <summary>
/// Unlike the two classes above, it has no szTokenComando field.
/// </summary>
public class TInfoSonidosComando
{
  public uint uFliCorrer;
  public uint uFliAndar;
  public uint uFliNadar;
  public uint uFliNadarRapido;
  public uint uFliArrastrarse;
  public bool bEsSigiloso;
}
