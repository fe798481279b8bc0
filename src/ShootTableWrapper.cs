/// <summary>
/// Supplies static shot data in three parallel forms: a configuration table with one TInfoDisparo
/// for each TTipoDisparo it lists, a second table giving those same TTipoDisparo values as strings
/// in the same row order, and a three-level grid of float distances. The private constants name
/// numbers that several rows share, so paired rows, such as a shot and its NO_SND_LOG twin, stay
/// equal when one constant changes. The class has no methods and only exposes data. The arrays are
/// built by static field initializers before first use. Being public, static and not readonly, they
/// can be replaced or edited at run time, and every reader then sees the edited values.
/// </summary>
public class ShootTableWrapper
{
  /// <summary>
  /// Passed as the 50th argument, alongside true as the 49th and 51st, in the
  /// ALIADO_DISPARA_CANION_ESTATICO_POS row and its NO_SND_LOG twin, so editing it changes both
  /// rows at once. The light static cannon rows also pass true as the 51st argument, but false and
  /// 0 as the 49th and 50th. Apart from the four LARGURA constants, every row passes 0 in that
  /// slot.
  /// </summary>
  private const float LARGURA_CANION_PESADO = 148.93f;
  /// <summary>
  /// Fills the 50th argument of the ALIADO_DISPARA_CANION_METRALLETA_POS row and of its NO_SND_LOG
  /// twin. Both rows also pass true as the 49th and 51st arguments, the same pattern the other
  /// LARGURA constants follow.
  /// </summary>
  private const float LARGURA_CANION_METRALLETA = 59.9f;
  /// <summary>
  /// Fills the 50th argument of the two ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS rows,
  /// the plain one and the NO_SND_LOG one. Those rows pass false as arguments 6 to 9 and 0 as the
  /// 10th, where the non-anti-aircraft static machine gun rows pass true and 15.
  /// </summary>
  private const float LARGURA_CANION_ANTIAEREO_METRALLETA = 62.29f;
  /// <summary>
  /// Fills the 50th argument of ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS and its NO_SND_LOG
  /// twin. Like the anti-aircraft machine gun rows, these two pass false as arguments 6 to 9 and 0
  /// as the 16th, while the heavy static cannon rows use MIN_DIST_DISPARO_CANION_ESTATICO there.
  /// </summary>
  private const float LARGURA_CANION_ANTIAEREO = 79.73f;
  /// <summary>
  /// Passed as the 16th argument of ALIADO_DISPARA_CANION_ESTATICO_POS and its NO_SND_LOG twin. The
  /// light and anti-aircraft static cannon rows pass 0 in that slot. The only other non-zero values
  /// there are MIN_DIST_DISPARO_AMETRALLADORA_HIELO and a literal 120 in the
  /// ALIADO_DISPARA_GRANADA_POS row and its _DE_OTRO_ESCENARIO row.
  /// </summary>
  private const float MIN_DIST_DISPARO_CANION_ESTATICO = 75f;
  /// <summary>
  /// Passed as the 16th argument of ALIADO_DISPARA_CANION_METRALLETA_POS and its NO_SND_LOG twin.
  /// Those same two rows pass true as the 9th argument and 15 as the 10th. The anti-aircraft static
  /// machine gun rows pass 0 as the 16th argument.
  /// </summary>
  private const float MIN_DIST_DISPARO_AMETRALLADORA_HIELO = 25f;
  /// <summary>
  /// Short alias for false, so each 52-argument row in s_aTablaDisparos fits on one line. As a
  /// const it is substituted at compile time at every use.
  /// </summary>
  private const bool F = false;
  /// <summary>
  /// Short alias for true, paired with F for the same reason. Swapping the two aliases would invert
  /// every flag in the table.
  /// </summary>
  private const bool T = true;
  /// <summary>
  /// Passed as the 14th argument in the rifle rows that also pass true as the 12th: the
  /// RIFLE_MIRILLA and RIFLE rows for BICHO, DUMMY and POS, including their FOGUEO and
  /// _DE_OTRO_ESCENARIO variants. The _A_DISTANCIA rifle rows and every ALIADOSCRIPT rifle row pass
  /// false and 0 in those two slots instead, and no non-rifle row sets the 12th argument.
  /// </summary>
  private const float PendConoRifle = -0.7f;
  private const float ALIADO_GRANADA_ALCANCE_MINIMO = 120f;

  /// <summary>
  /// Each row builds one TInfoDisparo from 52 positional arguments. Rows follow the same order as
  /// s_aTablaStringsDisparos, and both tables hold 83 entries, so a row added or moved here is out
  /// of step with the name table unless both are edited. Variants are marked in fixed slots.
  /// _DE_OTRO_ESCENARIO rows set the 38th argument true, except the _A_DISTANCIA rows, which leave
  /// it false and set the 45th instead. DUMMY rows set the 39th, and FOGUEO rows set the 36th.
  /// NO_SND_LOG rows pass 0 as the 18th argument and false as the 26th. Every row passes false and
  /// -1 as its 4th and 5th arguments.
  /// </summary>
  public static TInfoDisparo[] s_aTablaDisparos =
  {
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO,TTipoArmaShoot.TW_ARPON,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('A','R','P','N'),global::Base.STR2FLI('A','R','P','N'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_ARPON,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('A','R','P','N'),global::Base.STR2FLI('A','R','P','N'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO,TTipoArmaShoot.TW_METRALLETA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_TANQUE_BICHO,TTipoArmaShoot.TW_CANION_TANQUE,CImpacto.TTipoImpacto.CANION,F,-1,F,F,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','T','N','K'),global::Base.STR2FLI('T','A','N','K'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO,TTipoArmaShoot.TW_BAZOOKA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,F,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','B','2'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,F,F,T,T,T,TTipoExplosion.EXPLO_BAZOOKA,TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_BAZOOKA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,F,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','B','2'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,T,F,T,T,T,TTipoExplosion.EXPLO_BAZOOKA,TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_METRALLETA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO,TTipoArmaShoot.TW_LANZA_CUCHILLO,CImpacto.TTipoImpacto.CUCHILLO,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_LANZA_CUCHILLO,CImpacto.TTipoImpacto.CUCHILLO,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY,TTipoArmaShoot.TW_ARPON,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('A','R','P','N'),global::Base.STR2FLI('A','R','P','N'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,T,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_ARPON,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('A','R','P','N'),global::Base.STR2FLI('A','R','P','N'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,T,T,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY,TTipoArmaShoot.TW_BAZOOKA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,F,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','B','2'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,F,T,T,T,T,TTipoExplosion.EXPLO_BAZOOKA,TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_BAZOOKA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,F,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','B','2'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,T,T,T,T,T,TTipoExplosion.EXPLO_BAZOOKA,TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY,TTipoArmaShoot.TW_METRALLETA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,global::Base.STR2FLI('D','M','E','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_TANQUE_DUMMY,TTipoArmaShoot.TW_CANION_TANQUE,CImpacto.TTipoImpacto.CANION,F,-1,F,F,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,global::Base.STR2FLI('D','T','N','K'),global::Base.STR2FLI('T','A','N','K'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,T,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,110,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,F,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,T,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,110,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,T,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,T,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,110,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,T,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,110,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_METRALLETA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,F,0,T,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,110,0,global::Base.STR2FLI('D','M','E','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY,TTipoArmaShoot.TW_LANZA_CUCHILLO,CImpacto.TTipoImpacto.CUCHILLO,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,T,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_LANZA_CUCHILLO,CImpacto.TTipoImpacto.CUCHILLO,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,T,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_ARPON_POS,TTipoArmaShoot.TW_ARPON,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('A','R','P','N'),global::Base.STR2FLI('A','R','P','N'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_ARPON_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_ARPON,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('A','R','P','N'),global::Base.STR2FLI('A','R','P','N'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_FOGUEO_POS,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS,TTipoArmaShoot.TW_METRALLETA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS,TTipoArmaShoot.TW_AMETRALLADORA_ESTATICA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,MIN_DIST_DISPARO_AMETRALLADORA_HIELO,global::Base.STR2FLI('D','M','E','P'),global::Base.STR2FLI('M','E','T','E'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_METRALLETA,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS_NO_SND_LOG,TTipoArmaShoot.TW_AMETRALLADORA_ESTATICA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,MIN_DIST_DISPARO_AMETRALLADORA_HIELO,global::Base.STR2FLI('D','M','E','P'),0,null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_METRALLETA,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS,TTipoArmaShoot.TW_AMETRALLADORA_ESTATICA_ANTIAEREO,CImpacto.TTipoImpacto.METRALLETA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','P'),global::Base.STR2FLI('M','E','T','E'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_ANTIAEREO_METRALLETA,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS_NO_SND_LOG,TTipoArmaShoot.TW_AMETRALLADORA_ESTATICA_ANTIAEREO,CImpacto.TTipoImpacto.METRALLETA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','P'),0,null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_ANTIAEREO_METRALLETA,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_PATRULLERA_POS,TTipoArmaShoot.TW_AMETRALLADORA_PATRULLERA,CImpacto.TTipoImpacto.METRALLETA,F,-1,F,F,F,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','P'),global::Base.STR2FLI('M','E','T','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_TANQUE_POS,TTipoArmaShoot.TW_CANION_TANQUE,CImpacto.TTipoImpacto.CANION,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','T','N','K'),global::Base.STR2FLI('T','A','N','K'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,T,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS,TTipoArmaShoot.TW_CANION_ESTATICO,CImpacto.TTipoImpacto.CANION,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,MIN_DIST_DISPARO_CANION_ESTATICO,global::Base.STR2FLI('D','T','N','K'),global::Base.STR2FLI('C','A','N','I'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_PESADO,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS,TTipoArmaShoot.TW_CANION_ESTATICO_LIGERO,CImpacto.TTipoImpacto.CANION,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','T','N','K'),global::Base.STR2FLI('C','A','N','I'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS,TTipoArmaShoot.TW_CANION_ESTATICO_ANTIAEREO,CImpacto.TTipoImpacto.CANION,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','T','N','K'),global::Base.STR2FLI('C','A','N','I'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_ANTIAEREO,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS_NO_SND_LOG,TTipoArmaShoot.TW_CANION_ESTATICO,CImpacto.TTipoImpacto.CANION,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,MIN_DIST_DISPARO_CANION_ESTATICO,global::Base.STR2FLI('D','T','N','K'),0,null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_PESADO,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS_NO_SND_LOG,TTipoArmaShoot.TW_CANION_ESTATICO_LIGERO,CImpacto.TTipoImpacto.CANION,F,-1,T,T,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','T','N','K'),0,null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS_NO_SND_LOG,TTipoArmaShoot.TW_CANION_ESTATICO_ANTIAEREO,CImpacto.TTipoImpacto.CANION,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','T','N','K'),0,null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,T,LARGURA_CANION_ANTIAEREO,T,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,T,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,T,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_POS,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,T,T,T,F,0,F,T,TTipoTestObstaculos.TTO_VISIBILIDAD,PendConoRifle,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_METRALLETA,CImpacto.TTipoImpacto.METRALLETA,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,global::Base.STR2FLI('D','M','E','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_GRANADA_POS,TTipoArmaShoot.TW_GRANADA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,120,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','G','R'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,F,F,T,T,T,TTipoExplosion.EXPLO_GRANADA,TTipoExplosionGrafica.EXPLO_GRA_GRANADA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_GRANADA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,120,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','G','R'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,T,F,T,T,T,TTipoExplosion.EXPLO_GRANADA,TTipoExplosionGrafica.EXPLO_GRA_GRANADA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA,TTipoArmaShoot.TW_GRANADA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,F,F,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,global::Base.STR2FLI('E','X','G','R'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,F,F,F,T,T,TTipoExplosion.EXPLO_GRANADA,TTipoExplosionGrafica.EXPLO_GRA_GRANADA,T,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS,TTipoArmaShoot.TW_BAZOOKA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,F,T,T,15,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','B','2'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,F,F,T,T,T,TTipoExplosion.EXPLO_BAZOOKA,TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_BAZOOKA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,T,F,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,T,global::Base.STR2FLI('E','X','B','2'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,T,F,T,T,T,TTipoExplosion.EXPLO_BAZOOKA,TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS,TTipoArmaShoot.TW_LANZA_CUCHILLO,CImpacto.TTipoImpacto.CUCHILLO,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_LANZA_CUCHILLO,CImpacto.TTipoImpacto.CUCHILLO,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_VISIBILIDAD,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,F,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO_A_DISTANCIA,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,T,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO_A_DISTANCIA,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,F,T,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,T,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA,TTipoArmaShoot.TW_RIFLE_MIRILLA,CImpacto.TTipoImpacto.RIFLE,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','S'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,F,0,0,null,TVector3.Zero,TVector3.Zero,null,null,F,F,F,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,T,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_TABACO_POS,TTipoArmaShoot.TW_TABACO,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,F,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_TABACO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_TABACO,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,F,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADO_LANZA_OBJETO,TTipoArmaShoot.TW_LANZA_OBJETO,CImpacto.TTipoImpacto.ARPON,F,-1,T,T,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,F,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,T,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_PISTOLA,CImpacto.TTipoImpacto.PISTOLA,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('P','I','S','T'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,F,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,F,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO,TTipoArmaShoot.TW_RIFLE_CORTO,CImpacto.TTipoImpacto.RIFLECORTO,F,-1,F,F,F,F,0,F,F,TTipoTestObstaculos.TTO_NONE,0,0,0,global::Base.STR2FLI('D','R','F','L'),global::Base.STR2FLI('D','I','S','P'),null,TVector3.Zero,TVector3.Zero,null,null,null,T,T,0,global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,F,T,T,T,T,F,F,F,F,TTipoExplosion.EXPLO_BOMBA,TTipoExplosionGrafica.EXPLO_GRA_BOMBA,F,0,1,F,F,0,F,F),
    new TInfoDisparo(TTipoDisparo.ANONIMO_DISPARA_GRANADA_POS,TTipoArmaShoot.TW_GRANADA,CImpacto.TTipoImpacto.EXPLOSION,F,-1,F,F,T,F,0,F,F,TTipoTestObstaculos.TTO_SECTOR_HASTATECHO,0,0,0,0,0,null,TVector3.Zero,TVector3.Zero,null,null,null,F,F,global::Base.STR2FLI('E','X','G','R'),global::Base.STR2FLI('P','I','N','G'),null,TVector3.Zero,TVector3.Zero,null,null,T,T,F,T,F,F,T,T,T,TTipoExplosion.EXPLO_GRANADA,TTipoExplosionGrafica.EXPLO_GRA_GRANADA,F,0,1,F,F,0,F,F)
  };

  /// <summary>
  /// Pairs each TTipoDisparo with its member name written as a string literal, row for row with
  /// s_aTablaDisparos, so index i in either table refers to the same shot type. Each pStr is
  /// spelled exactly like the member beside it, including AMERALLADORA, so comparing text against
  /// pStr in a scan finds the matching member. Because these are literals, renaming an enum member
  /// does not update the text here.
  /// </summary>
  public static TStringsTiposDisparo[] s_aTablaStringsDisparos =
  {
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO, pStr="ALIADO_DISPARA_ARPON_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_ARPON_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO, pStr="ALIADO_DISPARA_PISTOLA_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO, pStr="ALIADO_DISPARA_METRALLETA_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_TANQUE_BICHO, pStr="ALIADO_DISPARA_TANQUE_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO, pStr="ALIADO_DISPARA_BAZOOKA_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_BAZOOKA_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO, pStr="ALIADO_DISPARA_RIFLE_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_METRALLETA_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO, pStr="ALIADO_LANZA_CUCHILLO_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADO_LANZA_CUCHILLO_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY, pStr="ALIADO_DISPARA_ARPON_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_ARPON_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY, pStr="ALIADO_DISPARA_BAZOOKA_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_BAZOOKA_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY, pStr="ALIADO_DISPARA_PISTOLA_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY, pStr="ALIADO_DISPARA_METRALLETA_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_TANQUE_DUMMY, pStr="ALIADO_DISPARA_TANQUE_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY, pStr="ALIADO_DISPARA_RIFLE_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_PISTOLA_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_METRALLETA_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY, pStr="ALIADO_LANZA_CUCHILLO_DUMMY" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY_DE_OTRO_ESCENARIO, pStr="ALIADO_LANZA_CUCHILLO_DUMMY_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_ARPON_POS, pStr="ALIADO_DISPARA_ARPON_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_ARPON_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_ARPON_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS, pStr="ALIADO_DISPARA_PISTOLA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_FOGUEO_POS, pStr="ALIADO_DISPARA_PISTOLA_FOGUEO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS, pStr="ALIADO_DISPARA_METRALLETA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS, pStr="ALIADO_DISPARA_CANION_METRALLETA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS_NO_SND_LOG, pStr="ALIADO_DISPARA_CANION_METRALLETA_POS_NO_SND_LOG" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS, pStr="ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS_NO_SND_LOG, pStr="ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS_NO_SND_LOG" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_PATRULLERA_POS, pStr="ALIADO_DISPARA_METRALLETA_PATRULLERA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_TANQUE_POS, pStr="ALIADO_DISPARA_TANQUE_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS, pStr="ALIADO_DISPARA_CANION_ESTATICO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS, pStr="ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS, pStr="ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS_NO_SND_LOG, pStr="ALIADO_DISPARA_CANION_ESTATICO_POS_NO_SND_LOG" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS_NO_SND_LOG, pStr="ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS_NO_SND_LOG" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS_NO_SND_LOG, pStr="ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS_NO_SND_LOG" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_POS, pStr="ALIADO_DISPARA_RIFLE_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_METRALLETA_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_GRANADA_POS, pStr="ALIADO_DISPARA_GRANADA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA, pStr="ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS, pStr="ALIADO_DISPARA_BAZOOKA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_DISPARA_BAZOOKA_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS, pStr="ALIADO_LANZA_CUCHILLO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_LANZA_CUCHILLO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO_A_DISTANCIA, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO_A_DISTANCIA" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO_A_DISTANCIA, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO_A_DISTANCIA" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA, pStr="ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_TABACO_POS, pStr="ALIADO_LANZA_TABACO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_TABACO_POS_DE_OTRO_ESCENARIO, pStr="ALIADO_LANZA_TABACO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADO_LANZA_OBJETO, pStr="ALIADO_LANZA_OBJETO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO, pStr="ALIADOSCRIPT_DISPARA_PISTOLA_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADOSCRIPT_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO, pStr="ALIADOSCRIPT_DISPARA_RIFLE_BICHO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO, pStr="ALIADOSCRIPT_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS, pStr="ALIADOSCRIPT_DISPARA_PISTOLA_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS, pStr="ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO, pStr="ALIADOSCRIPT_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO, pStr="ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS, pStr="ALIADOSCRIPT_DISPARA_RIFLE_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS, pStr="ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO, pStr="ALIADOSCRIPT_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO, pStr="ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO" },
    new TStringsTiposDisparo { TipoDisparo=TTipoDisparo.ANONIMO_DISPARA_GRANADA_POS, pStr="ANONIMO_DISPARA_GRANADA_POS" }
  };

  /// <summary>
  /// Holds 17 blocks of 9 rows of 3 floats, read as [block, row, column]. An index outside 0–16,
  /// 0–8 or 0–2 throws IndexOutOfRangeException. Every block ends with a row of zeros. Several
  /// blocks repeat the same numbers: the 2nd, 3rd and 16th; the 7th and 17th; the 9th and 11th; the
  /// 10th and 12th; and the 13th to 15th. Editing one copy therefore leaves the others unchanged.
  /// Where the three columns differ, values fall from left to right; in the 7th block, for example,
  /// 510, 331.5 and 255, the last two being 65% and 50% of the first.
  /// </summary>
  public static float[,,] s_aTablaAlcancesDisparo = new float[,,]
  {
    {
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 0, 0, 0 }
    },
    {
      { 200, 200, 200 },
      { 250, 250, 250 },
      { 125, 125, 125 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 0, 0, 0 }
    },
    {
      { 200, 200, 200 },
      { 250, 250, 250 },
      { 125, 125, 125 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 0, 0, 0 }
    },
    {
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 800, 800, 800 },
      { 0, 0, 0 }
    },
    {
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 1035, 1035, 1035 },
      { 0, 0, 0 }
    },
    {
      { 413, 331.2f, 276 },
      { 517, 414, 345 },
      { 285.5f, 207, 172.5f },
      { 517, 414, 345 },
      { 517, 414, 345 },
      { 517, 414, 345 },
      { 517, 414, 345 },
      { 517, 414, 345 },
      { 0, 0, 0 }
    },
    {
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 0, 0, 0 }
    },
    {
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 400, 300, 200 },
      { 0, 0, 0 }
    },
    {
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 0, 0, 0 }
    },
    {
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 0, 0, 0 }
    },
    {
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 600, 600, 600 },
      { 0, 0, 0 }
    },
    {
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 1200, 1200, 1200 },
      { 0, 0, 0 }
    },
    {
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 0, 0, 0 }
    },
    {
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 0, 0, 0 }
    },
    {
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 400, 400, 400 },
      { 0, 0, 0 }
    },
    {
      { 200, 200, 200 },
      { 250, 250, 250 },
      { 125, 125, 125 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 250, 250, 250 },
      { 0, 0, 0 }
    },
    {
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 510, 331.5f, 255 },
      { 0, 0, 0 }
    }
  };
};
