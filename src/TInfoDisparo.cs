/*
 * Bundles the settings of one disparo into a plain mutable record: its type, weapon and impact,
 * which range, angle, cone and obstacle tests apply, a source side and a mirrored destination
 * side, sound and explosion switches, and a raw flags word. Nothing here computes or validates
 * anything. Instances are filled by direct field assignment, by the 52-argument constructor, or by
 * CopyFrom from another instance. CopyFrom transfers all 55 fields, while the long constructor
 * sets 52 and leaves bEsAnonimo, bEsDisparoDeTest and flags at their defaults. The field list,
 * CopyFrom and the constructor all follow the same order, so a new field has to be added in each
 * place that should carry it.
 */
using UnityEngine;

/// <summary>
/// Every field is public and writable, so any holder of a reference can change a setting after
/// construction or copying, and the class enforces no relation between fields.
/// </summary>
public class TInfoDisparo
{
    /*-------------------------------------
    | TIPO DE DISPARO
    .-------------------------------------*/
    public TTipoDisparo            TipoDisparo             ; //Elegir el que use
    public TTipoArmaShoot        TipoArma                ; //El arma de la que ha salido el disparo
    public CImpacto.TTipoImpacto    TipoImpacto            ; //Decal que ponemos el impacar
    public bool                    bDanioEspecifico        ; //indica si el da?o lo especifica el usuario
    public int                    iCantidadDanioEspecifico; //Si el ?o lo especifica el usuario.
    public bool                    bTestAlcance_Test        ; //Se hara test de alcance? 
    public bool                    bTestAlcance_Disparo    ; //Se hara test de alcance? 
    public bool                    bTestObstaculos            ; //Se hara test de visibilidad?
    public bool                    bTestObstaculosConDestinoElevado;//El destino del test de vision estara mas alla del target del tipo de disparo
    /// <summary>
    /// Has no comment of its own and is set by the constructor from aF01, the first float
    /// parameter.
    /// </summary>
    public float                fElevacionDestinoEnTestObstaculos;
    public bool                    bTestAngular            ; //Se hara test angular? 
    public bool                    bTestAlcanceConico        ; //Sera un cono el alcance? 
    public TTipoTestObstaculos    enmTipoTestObstaculos    ; //es la variable int del test de visibilidad
    public float                fPendienteCono            ; //La pendiente del con del test alcance conico
    public float                fMaxAnguloTestAngular    ; //El grado T'ngular del cono del test angular
    public float                fAlcanceMinimo            ; //No probar obstaculos si estoy mas cerca que asto
    /// <summary>
    /// The source block runs from here through bSonidoLogicoSrc, and the destination block below
    /// mirrors it type for type: two uint values, a CBicho, a primary and a duplicate TVector3, a
    /// primary and a duplicate TSector, and two sound bools; pBichoVentana has no destination
    /// counterpart.
    /// </summary>
    public uint                    uFLIFisicoFuente        ;
    public uint                    uFLILogicoFuente        ;
    public CBicho                pSrcBicho                ;
    public TVector3                vec3SrcPos                ;
    /// <summary>
    /// The duplicate position and sector are stored independently of vec3SrcPos and pSrcSector, and
    /// nothing in this class keeps the pairs equal or derives one from the other.
    /// </summary>
    public TVector3                vec3SrcPosDuplicada        ;
    public TSector                pSrcSector                ;
    public TSector                pSrcSectorDuplicado        ;
    public CBicho                pBichoVentana            ; //bicho cuya ventana de fuego se usara o NULL si es IA
    public bool                    bSonidoFisicoSrc        ;
    public bool                    bSonidoLogicoSrc        ;
    /// <summary>
    /// Destination counterpart of the source block above, in the same order, which the constructor
    /// also follows with aU03, aU04, aBicho03, aV03, aV04, aSec03, aSec04, aB10 and aB11.
    /// </summary>
    public uint                    uFLIFisicoDestino        ;
    public uint                    uFLILogicoDestino        ;
    public CBicho                pDestBicho                ;
    public TVector3                vec3DestPos                ;
    public TVector3                vec3DestPosDuplicada    ;
    public TSector                pDestSector                ;
    public TSector                pDestSectorDuplicado    ;
    public bool                    bSonidoFisicoDest        ;
    public bool                    bSonidoLogicoDest        ;
    public bool                    bDisparoFogueo            ;
    public bool                    bCreaGraficoEnDestino    ;
    public bool                    bSonidoSrcDuplicado        ;
    public bool                    bSonidoDestDuplicado    ;
    public bool                    bHaceDanioMiBala        ;
    public bool                    bCreaExplosionLogica    ;
    public bool                    bCreaExplosionGrafica    ;
    /// <summary>
    /// With the parameterless constructor these two enum fields, like the other enum-typed fields,
    /// start at the enum value whose underlying number is 0.
    /// </summary>
    public TTipoExplosion        TipoExplosionLogica        ;
    public TTipoExplosionGrafica TipoExplosionGrafica    ;
    public bool                    bDisparoADistancia        ;
    public uint                    uEscenarioDestino        ;
    /// <summary>
    /// Unlike the other Tipo fields this is a bare uint rather than an enum, so any number can be
    /// stored here without a cast.
    /// </summary>
    public uint                    TipoSonFis                ;
    public bool                    bObviarEsquibableEnDestino;
    public bool                    bTestDistanciaConExtra    ;
    public float                fExtraDistancia ;
    public bool                    bTestDeLimiteAngular    ;
    public bool                    bTestAlDisparar            ;
    public bool                    bEsAnonimo                ;
    public bool                    bEsDisparoDeTest        ; // Como bEsAnonimo pero el camera offset se deja a cero
    /// <summary>
    /// A raw uint that only CopyFrom or direct assignment sets; the long constructor has no
    /// parameter for it, so it stays 0 there.
    /// </summary>
    public uint                    flags                    ;

    /// <summary>
    /// Overwrites every one of the 55 fields of this instance with the value from aSrc, in
    /// declaration order, and leaves aSrc unchanged; a null aSrc throws NullReferenceException at
    /// the first read, before any field has been changed.
    /// </summary>
    public void    CopyFrom(TInfoDisparo aSrc)
    {

        // Each line here is a plain assignment: value-type fields are copied, while class-type
        // fields end up referring to the same object as in aSrc, so no field is cloned.
        TipoDisparo = aSrc.TipoDisparo                    ;
        TipoArma = aSrc.TipoArma                        ;
        TipoImpacto = aSrc.TipoImpacto                    ;
        bDanioEspecifico = aSrc.bDanioEspecifico                ;
        iCantidadDanioEspecifico = aSrc.iCantidadDanioEspecifico        ;
        bTestAlcance_Test = aSrc.bTestAlcance_Test                ;
        bTestAlcance_Disparo = aSrc.bTestAlcance_Disparo            ;
        bTestObstaculos = aSrc.bTestObstaculos                    ;
        bTestObstaculosConDestinoElevado = aSrc.bTestObstaculosConDestinoElevado;
        fElevacionDestinoEnTestObstaculos = aSrc.fElevacionDestinoEnTestObstaculos;
        bTestAngular = aSrc.bTestAngular                        ;
        bTestAlcanceConico = aSrc.bTestAlcanceConico                ;
        enmTipoTestObstaculos = aSrc.enmTipoTestObstaculos            ;
        fPendienteCono = aSrc.fPendienteCono                    ;
        fMaxAnguloTestAngular = aSrc.fMaxAnguloTestAngular            ;
        fAlcanceMinimo = aSrc.fAlcanceMinimo                    ;
        uFLIFisicoFuente = aSrc.uFLIFisicoFuente                ;
        uFLILogicoFuente = aSrc.uFLILogicoFuente                ;
        // After the copy both instances point at the same source CBicho and, below, the same
        // sectors and window CBicho whenever those types are classes, so a change made through one
        // instance's reference is seen through the other.
        pSrcBicho = aSrc.pSrcBicho                            ;
        vec3SrcPos = aSrc.vec3SrcPos                            ;
        vec3SrcPosDuplicada = aSrc.vec3SrcPosDuplicada            ;
        pSrcSector = aSrc.pSrcSector                            ;
        pSrcSectorDuplicado = aSrc.pSrcSectorDuplicado            ;
        pBichoVentana = aSrc.pBichoVentana                        ;
        bSonidoFisicoSrc = aSrc.bSonidoFisicoSrc                ;
        bSonidoLogicoSrc = aSrc.bSonidoLogicoSrc                ;
        uFLIFisicoDestino = aSrc.uFLIFisicoDestino                ;
        uFLILogicoDestino = aSrc.uFLILogicoDestino                ;
        pDestBicho = aSrc.pDestBicho                            ;
        vec3DestPos = aSrc.vec3DestPos                            ;
        vec3DestPosDuplicada = aSrc.vec3DestPosDuplicada            ;
        pDestSector = aSrc.pDestSector                            ;
        pDestSectorDuplicado = aSrc.pDestSectorDuplicado            ;
        bSonidoFisicoDest = aSrc.bSonidoFisicoDest                ;
        bSonidoLogicoDest = aSrc.bSonidoLogicoDest                ;
        bDisparoFogueo = aSrc.bDisparoFogueo                    ;
        bCreaGraficoEnDestino = aSrc.bCreaGraficoEnDestino        ;
        bSonidoSrcDuplicado = aSrc.bSonidoSrcDuplicado            ;
        bSonidoDestDuplicado = aSrc.bSonidoDestDuplicado            ;
        bHaceDanioMiBala = aSrc.bHaceDanioMiBala                ;
        bCreaExplosionLogica = aSrc.bCreaExplosionLogica            ;
        bCreaExplosionGrafica = aSrc.bCreaExplosionGrafica            ;
        TipoExplosionLogica = aSrc.TipoExplosionLogica                ;
        TipoExplosionGrafica = aSrc.TipoExplosionGrafica            ;
        bDisparoADistancia = aSrc.bDisparoADistancia            ;
        uEscenarioDestino = aSrc.uEscenarioDestino        ;
        TipoSonFis = aSrc.TipoSonFis        ;
        bObviarEsquibableEnDestino = aSrc.bObviarEsquibableEnDestino    ;
        bTestDistanciaConExtra = aSrc.bTestDistanciaConExtra    ;
        fExtraDistancia = aSrc.fExtraDistancia    ;
        bTestDeLimiteAngular = aSrc.bTestDeLimiteAngular    ;
        bTestAlDisparar = aSrc.bTestAlDisparar            ;
        bEsAnonimo = aSrc.bEsAnonimo                    ;
        bEsDisparoDeTest = aSrc.bEsDisparoDeTest        ;
        // Being the last line, this is where a newly declared field would be added; a field left
        // out of this method would silently keep its old value in the copy.
        flags = aSrc.flags                                ;

    }

    /// <summary>
    /// Leaves every field at its language default: false for bools, zero for numbers, the zero
    /// value for enums and null for class-typed references.
    /// </summary>
    public TInfoDisparo()
    {
    }

    /// <summary>
    /// Arguments bind strictly by position, and many neighbouring parameters share a type, so
    /// swapping two bools or two floats still compiles but sets the wrong fields.
    /// </summary>
    public TInfoDisparo(
        TTipoDisparo        aDisp
        ,TTipoArmaShoot        aArm
        ,CImpacto.TTipoImpacto    aImp
        ,bool                aB01
        ,int                anInt01
        ,bool                aB02
        ,bool                aB03
        ,bool                aB04
        ,bool                aB05
        ,float                aF01
        ,bool                aB06
        ,bool                aB07
        ,TTipoTestObstaculos aVis
        ,float                aF02
        ,float                aF03
        ,float                aF04
        ,uint                aU01
        ,uint                aU02
        ,CBicho                aBicho01
        ,TVector3            aV01
        ,TVector3            aV02
        ,TSector            aSec01
        ,TSector            aSec02
        ,CBicho                aBicho02
        ,bool                aB08
        ,bool                aB09
        ,uint                aU03
        ,uint                aU04
        ,CBicho                aBicho03
        ,TVector3            aV03    
        ,TVector3            aV04    
        ,TSector            aSec03    
        ,TSector            aSec04    
        ,bool                aB10    
        ,bool                aB11    
        ,bool                aB12    
        ,bool                aB13    
        ,bool                aB14    
        ,bool                aB15    
        ,bool                aB16    
        ,bool                aB17    
        ,bool                aB18    
        ,TTipoExplosion        aExp
        ,TTipoExplosionGrafica    aGraf
        ,bool                aB19
        ,uint                aU05
        ,uint                aSon
        ,bool                aB20
        ,bool                aB21
        ,float                aF05
        ,bool                aB22
        ,bool                aB23
        )
    {
        // Each numbered parameter family counts through the fields of its type in declaration
        // order; for example bTestAngular is the sixth bool field, so aB06 sets it, and
        // fMaxAnguloTestAngular is the third float field, so aF03 sets it.
        TipoDisparo                 = aDisp;
        TipoArma                     = aArm;
        TipoImpacto                 = aImp;
        bDanioEspecifico             = aB01;
        iCantidadDanioEspecifico     = anInt01;
        bTestAlcance_Test             = aB02;
        bTestAlcance_Disparo         = aB03;
        bTestObstaculos             = aB04;
        bTestObstaculosConDestinoElevado     = aB05;
        fElevacionDestinoEnTestObstaculos     = aF01;
        bTestAngular                 = aB06;
        bTestAlcanceConico             = aB07;
        enmTipoTestObstaculos         = aVis;
        fPendienteCono                 = aF02;
        fMaxAnguloTestAngular         = aF03;
        fAlcanceMinimo                 = aF04;
        // The uint parameters follow the same rule: aU01 and aU02 feed the source values, aU03 and
        // aU04 the destination values, aU05 the escenario, and aSon the sound type.
        uFLIFisicoFuente             = aU01;
        uFLILogicoFuente             = aU02;
        pSrcBicho                     = aBicho01;
        vec3SrcPos                     = aV01;
        vec3SrcPosDuplicada         = aV02;
        pSrcSector                     = aSec01;
        pSrcSectorDuplicado         = aSec02;
        pBichoVentana                 = aBicho02;
        bSonidoFisicoSrc             = aB08;
        bSonidoLogicoSrc             = aB09;
        uFLIFisicoDestino             = aU03;
        uFLILogicoDestino             = aU04;
        pDestBicho                     = aBicho03;
        vec3DestPos                 = aV03;
        vec3DestPosDuplicada         = aV04;
        pDestSector                 = aSec03;
        pDestSectorDuplicado         = aSec04;
        bSonidoFisicoDest             = aB10;
        bSonidoLogicoDest             = aB11;
        // The bool parameters aB12 to aB18 set seven consecutive bool fields, from bDisparoFogueo
        // to bCreaExplosionGrafica.
        bDisparoFogueo                 = aB12;
        bCreaGraficoEnDestino         = aB13;
        bSonidoSrcDuplicado            = aB14;
        bSonidoDestDuplicado        = aB15;
        bHaceDanioMiBala            = aB16;
        bCreaExplosionLogica        = aB17;
        bCreaExplosionGrafica        = aB18;
        TipoExplosionLogica            = aExp;
        TipoExplosionGrafica        = aGraf;
        bDisparoADistancia            = aB19;
        uEscenarioDestino            = aU05;
        TipoSonFis = aSon;
        bObviarEsquibableEnDestino = aB20    ;
        bTestDistanciaConExtra    = aB21  ;
        fExtraDistancia            = aF05  ;
            bTestDeLimiteAngular    = aB22  ;
    // The last bool parameter, aB23, is the 23rd of the 25 bool fields; the remaining two,
    // bEsAnonimo and bEsDisparoDeTest, stay false after this constructor, as does flags at 0.
    bTestAlDisparar            = aB23    ;

}
}
